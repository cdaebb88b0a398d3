/*
 * Sends one SQL text to xml.aspx and passes the raw answer text to UploadComplete. Execute chains
 * two asynchronous steps. It first writes the request body, a byte of 1 followed by the encrypted
 * SQL, and only then asks for the response. The response is read whole and handed over through the
 * dispatcher.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Asks the server's data service for the rows of a query as XML
    /// (&lt;root&gt;&lt;data&gt;&lt;column&gt;value&lt;/column&gt;...&lt;/data&gt;...&lt;/root&gt;) and hands the text to UploadComplete
    /// on the UI thread.
    /// </summary>
    public class MySQLDataAccess
    {
        public event Action<string> UploadComplete;
        private readonly string fSql;

        public MySQLDataAccess(string user, string table, string sql)
        {
            fSql = sql;
        }

        public void Execute()
        {
            var r = WebRequest.Create(SyvoRioUrl.RootUrl + "/xml.aspx");
            r.Method = "POST";
            // The headers are taken from the static SessionToken when Execute runs, not when the
            // object was built.
            if (!String.IsNullOrEmpty(SessionToken.AccessToken)) r.Headers["access_token"] = SessionToken.AccessToken;
            if (!String.IsNullOrEmpty(SessionToken.PrivateKey)) r.Headers["private_key"] = SessionToken.PrivateKey;
            r.BeginGetRequestStream(ar1 =>
            {
                using (var sw = new StreamWriter(r.EndGetRequestStream(ar1), Encoding.UTF8))
                {
                    // The byte goes straight to the underlying stream before any text is written,
                    // so it comes first in the body.
                    sw.BaseStream.WriteByte(1);
                    sw.Write(Encryption.Encrypt(fSql));
                }
                // The response is requested only after the writer is disposed, which flushes and
                // closes the request body.
                r.BeginGetResponse(ar2 =>
                {
                    string xml;
                    using (var response = r.EndGetResponse(ar2))
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        xml = reader.ReadToEnd();
                    // The event is raised through the dispatcher so that handlers can touch UI
                    // elements.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (UploadComplete != null) UploadComplete(xml);
                    });
                }, null);
            }, null);
        }
    }
}
