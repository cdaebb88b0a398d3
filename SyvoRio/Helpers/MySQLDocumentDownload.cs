/*
 * Fetches a document by id over HTTP and hands the response stream to subscribers. The constructor
 * fixes the URL, Execute starts an asynchronous read, and the completion handler either relays the
 * result to DownloadComplete or shows the error in a message box.
 */
using System;
using System.Net;
using System.Windows;

namespace SyvoRio.Helpers
{
    public class MySQLDocumentDownload
    {
        public event OpenReadCompletedEventHandler DownloadComplete;
        private readonly string _url;
        private string fId;

        private void OnDownloadComplete(object sender, OpenReadCompletedEventArgs e)
        {
            // Without any subscriber the completed read is dropped.
            if (DownloadComplete != null)
            {
                DownloadComplete(sender, e);
            }
        }

        public MySQLDocumentDownload(string id)
        {
            fId = id;
            var random = new Random();
            // The random rnd value gives repeated requests for one id distinct URLs.
            _url = SyvoRioUrl.Url + "services/getdoc.php?id=" + fId + "&rnd=" + random.Next(Int32.MaxValue);
        }

        public void Execute()
        {
            var webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            webClient.OpenReadAsync(new Uri(_url, UriKind.Absolute));
        }

        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // Only a read with no error that was not cancelled reaches subscribers; otherwise they
            // are not notified.
            if (e.Error == null && e.Cancelled == false)
            {
                OnDownloadComplete(sender, e);
            }
            else
                MessageBox.Show(e.Error.ToString());
        }
    }
}
