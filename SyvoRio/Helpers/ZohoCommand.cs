/*
 * Signs the current user in to an external support portal by posting an encrypted identity string
 * to a server page and opening the link the server returns. The public login method chains three
 * asynchronous steps: it opens the request stream and writes the payload, requests the response,
 * then reads a URL and opens it in a new window. If no response can be obtained, a fixed portal
 * address opens instead. The last step runs on the UI dispatcher unless
 * IsSynchronizedWithDispatcher is set to false.
 */
using System;
using System.Net;
using System.Windows;
using System.IO;
using System.Text;
using System.Net.Browser;
using SyvoRio.Helpers;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// Encapsulates the logic for signing in to the Zoho support portal via an
    /// ASP.NET service.
    /// </summary>
    public sealed class ZohoCommand
    {
        /// <summary>
        /// Built once for the type from SyvoRioUrl.RootUrl, so every instance posts to the same
        /// page under the configured root.
        /// </summary>
        static readonly string ServiceUri = SyvoRioUrl.RootUrl + "/zoho.aspx";

        bool _isSynchronizedWithDispatcher = false;

        public ZohoCommand()
        {
            // The final callback goes to the UI dispatcher by default; callers can set the
            // property to false after construction to run it on the thread that completed the
            // response.
            IsSynchronizedWithDispatcher = true;
        }

        private string Encrypt(string message)
        {
            return Encryption.Encrypt(message);
        }

        /// <summary>
        /// Gets a service response, or null if there was an exception.
        /// </summary>
        /// <param name="r">Service request.</param>
        /// <param name="ar2">Async result.</param>
        /// <param name="message">Error message.</param>
        /// <returns></returns>
        private HttpWebResponse GetResponse(HttpWebRequest r, IAsyncResult ar2, out string message)
        {
            message = "";
            HttpWebResponse response = null;
            try
            {
                // EndGetResponse reports a failed request by throwing WebException; catching it
                // here turns the failure into a null result, which the caller treats as the cue to
                // open the fallback address. Other exception types still propagate.
                response = r.EndGetResponse(ar2) as HttpWebResponse;
            }
            catch (WebException) { }
            return response;
        }


        public void LoginToZoho()
        {
            // ClientHttp selects the client networking stack instead of the browser stack; the
            // request is a POST because its body carries the encrypted identity.
            HttpWebRequest r = (HttpWebRequest)WebRequestCreator.ClientHttp.Create(new Uri(ServiceUri));
            r.Method = "POST";
            r.BeginGetRequestStream(
                ar1 =>
                {
                    // Disposing the writer flushes it and closes the request stream, and that has
                    // to happen before BeginGetResponse, or the request body is incomplete.
                    using (var writer = new StreamWriter(r.EndGetRequestStream(ar1), UTF8Encoding.UTF8))
                    {
                        // The single zero byte is written straight to the underlying stream, ahead
                        // of any text the writer buffers, so it leads the body.
                        writer.BaseStream.WriteByte(0);
                        // The plain payload is the user name, first name and last name joined by
                        // semicolons, as in "user;first;last"; only the encrypted form is sent.
                        writer.Write(Encrypt(Session.SessionManager.UserName + ";" + Session.SessionManager.Prenom + ";" + Session.SessionManager.Nom));
                    }
                    r.BeginGetResponse(
                        ar2 =>
                        {
                            // Wrapped in a delegate so the same response handling can be queued on
                            // the dispatcher or run directly.
                            Action action = () =>
                            {
                                string message;
                                var response = GetResponse(r, ar2, out message);
                                if (response != null)
                                {
                                    using (var readerResponse = new BinaryReader(response.GetResponseStream(), UTF8Encoding.UTF8))
                                    {
                                        // BinaryReader.ReadString expects a 7-bit encoded length
                                        // prefix before the UTF-8 bytes, so the server has to
                                        // answer in that form; new Uri throws if the text is not
                                        // an absolute URI.
                                        string url = readerResponse.ReadString();
                                        SyvoRioUrl.OpenLink(new Uri(url), "_blank", "", false);
                                    }
                                }
                                else
                                {
                                    // A failed request still takes the user to the portal, at a
                                    // fixed address.
                                    SyvoRioUrl.OpenLink(new Uri("https://support.helpdesk.example"), "_blank", "", false);
                                }
                            };

                            // When true, the handler is queued on the UI dispatcher and runs
                            // later; when false, it runs at once on the callback thread.
                            if (IsSynchronizedWithDispatcher)
                                Deployment.Current.Dispatcher.BeginInvoke(action);
                            else
                                action();
                        }, null);
                }, null);
        }

        /// <summary>
        /// Determines whether asynchronous callbacks should execute on the UI
        /// thread.
        /// </summary>
        public bool IsSynchronizedWithDispatcher
        {
            get { return _isSynchronizedWithDispatcher; }
            set { _isSynchronizedWithDispatcher = value; }
        }
    }
}
