/*
 * Runs the three sign-in requests against login.aspx through one Post helper. SetToken lists the
 * modules that a username and password can open. SelectModule trades the chosen module for a token
 * pair and person details. GetPersonInfo looks up the person behind a pair set earlier with
 * InitSession. Each request is a command byte followed by encrypted, semicolon-joined text, and
 * each answer starts with an error string that must be empty for the answer reader to run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Helpers
{
    /// <summary>
    /// A module (a BC) that the person may enter.
    /// </summary>
    public class Modules
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

namespace SyvoRio
{
    /// <summary>
    /// Client of the sign-in service (login.aspx): the modules of a user, the token pair of the
    /// chosen module, and the person of a saved token pair.
    /// </summary>
    public class WebSyvorio
    {
        public class PersonInfo
        {
            public string prenom;
            public string nom;
            public int clientId;
            public string id;
            public bool admin;
        }

        /// <summary>
        /// Raised on the UI thread by SetToken, SelectModule and Denied; a callback left null is
        /// skipped.
        /// </summary>
        public Action<List<Modules>> SelectModules;
        public Action AccessDenied;
        public Action<string, string, PersonInfo> LoginCompleted;

        readonly string fUsername, fPassword;
        /// <summary>
        /// Set only by InitSession, which must run before GetPersonInfo. If it has not run, the
        /// request body is just a semicolon.
        /// </summary>
        string fAccessToken, fPrivateKey;

        public WebSyvorio()
        {
        }

        public WebSyvorio(string username, string password)
        {
            fUsername = username;
            fPassword = password;
        }

        public void SetToken()
        {
            Post(0, fUsername + ";" + fPassword, reader =>
            {
                var modules = new List<Modules>();
                // The answer holds an Int32 count followed by that many id and name pairs. A count
                // of 0 or less gives an empty list.
                for (int i = reader.ReadInt32(); i > 0; i--)
                    modules.Add(new Modules { Id = reader.ReadInt32(), Name = reader.ReadString() });
                Deployment.Current.Dispatcher.BeginInvoke(() => { if (SelectModules != null) SelectModules(modules); });
            });
        }

        public void SelectModule(Modules module)
        {
            Post(1, fUsername + ";" + fPassword + ";" + module.Id, reader =>
            {
                // The reads follow the server's layout: token, then key, then the person fields in
                // ReadPersonInfo's order.
                string token = reader.ReadString(), key = reader.ReadString();
                var info = ReadPersonInfo(reader);
                Deployment.Current.Dispatcher.BeginInvoke(() => { if (LoginCompleted != null) LoginCompleted(token, key, info); });
            });
        }

        public void InitSession(string accessToken, string privateKey)
        {
            fAccessToken = accessToken;
            fPrivateKey = privateKey;
        }

        public void GetPersonInfo(Action<PersonInfo> callback)
        {
            // Unlike the other commands, this callback runs on the response thread, not through
            // the dispatcher. On refusal or a network error it receives null instead of raising
            // AccessDenied.
            Post(2, fAccessToken + ";" + fPrivateKey, reader => callback(ReadPersonInfo(reader)), () => callback(null));
        }

        static PersonInfo ReadPersonInfo(BinaryReader reader)
        {
            return new PersonInfo { prenom = reader.ReadString(), nom = reader.ReadString(), clientId = reader.ReadInt32(), id = reader.ReadString(), admin = reader.ReadBoolean() };
        }

        void Denied()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => { if (AccessDenied != null) AccessDenied(); });
        }

        void Post(byte command, string text, Action<BinaryReader> answer, Action denied = null)
        {
            // When no refusal handler is given, the default raises AccessDenied on the UI thread.
            denied = denied ?? Denied;
            var r = WebRequest.Create(SyvoRioUrl.RootUrl + "/login.aspx");
            r.Method = "POST";
            r.BeginGetRequestStream(ar1 =>
            {
                using (var sw = new StreamWriter(r.EndGetRequestStream(ar1), Encoding.UTF8))
                {
                    // The command byte selects the request: 0 for the module list, 1 for the
                    // module choice, 2 for the person lookup.
                    sw.BaseStream.WriteByte(command);
                    sw.Write(Encryption.Encrypt(text));
                }
                r.BeginGetResponse(ar2 =>
                {
                    try
                    {
                        using (var response = r.EndGetResponse(ar2))
                        using (var reader = new BinaryReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            // A non-empty leading string means the server refused, and the rest of
                            // the answer is then left unread.
                            if (reader.ReadString() == "") answer(reader);
                            else denied();
                        }
                    }
                    catch (WebException)
                    {
                        // Network and HTTP failures show up here as WebException and are handled
                        // the same way as a refusal.
                        denied();
                    }
                }, null);
            }, null);
        }
    }
}
