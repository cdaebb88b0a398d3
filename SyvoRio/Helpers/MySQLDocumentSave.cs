/*
 * Posts a document id, a type and a database name as a form body to a save service. The server's
 * string reply is passed to UploadComplete subscribers, and failures are shown in a message box
 * instead.
 */
using System;
using System.Net;
using System.Windows;

namespace SyvoRio.Helpers
{
    public class MySQLDocumentSave
    {
        public event UploadStringCompletedEventHandler UploadComplete;
        private readonly string _url;
        private string fFile, fType;
        private void OnUpdateComplete(object sender, UploadStringCompletedEventArgs e)
        {
            if (UploadComplete != null)
            {
                UploadComplete(sender, e);
            }
        }

        public MySQLDocumentSave(string file,string type)
        {
            fFile = file;
            fType=type;
            _url = SyvoRioUrl.Url + "services/savedoc.php";
        }

        public void Execute(string db="")
        {
            var webClient = new WebClient();
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(webClient_UploadStringCompleted);
            // This header lets the service read the body as form fields.
            webClient.Headers["Content-Type"] = "application/x-www-form-urlencoded";
            // Values go into the body as given; for example, file 42, type pdf and the default db
            // give id=42&type=pdf&db=.
            webClient.UploadStringAsync(new Uri(_url, UriKind.Absolute), "id=" + fFile + "&type=" + fType + "&db="+db);
        }

        private void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // Only Error decides whether subscribers are notified; cancellation is not checked
            // here.
            if (e.Error == null )
            {
                OnUpdateComplete(sender, e);
            }
            else
                MessageBox.Show(e.Error.ToString());
        }
    }
}
