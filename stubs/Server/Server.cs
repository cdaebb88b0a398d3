// Stand-in for the product's web server: the HTTP listener and its services (i.aspx, xml.aspx, login.aspx, zoho.aspx, services/getdoc.php also as GetDoc.aspx, services/savedoc.php).
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.Net;
using System.Text;
using MySqlConnector;

namespace SyvoRioServer
{
    public static class Server
    {
        sealed class Token
        {
            public string PrivateKey;
            public string PersonneId;
            public int BcId;
        }

        static readonly object Gate = new object();
        static readonly ConcurrentDictionary<string, Token> Tokens = new ConcurrentDictionary<string, Token>();
        static HttpListener _listener;
        static string _connectionString;
        static string _portalUrl;
        static string _rootUrl;

        public static void Start(int port, string connectionString, string portalUrl = null)
        {
            lock (Gate)
            {
                Stop();
                _connectionString = WithUserVariables(connectionString ?? "");
                _rootUrl = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture);
                _portalUrl = string.IsNullOrEmpty(portalUrl) ? _rootUrl + "/portal" : portalUrl;
                Tokens.Clear();
                var listener = new HttpListener();
                listener.Prefixes.Add(_rootUrl + "/");
                listener.Start();
                _listener = listener;
                var thread = new Thread(() => Accept(listener)) { IsBackground = true, Name = "SyvoRioServer accept" };
                thread.Start();
            }
        }

        public static void Stop()
        {
            lock (Gate)
            {
                var listener = _listener;
                _listener = null;
                if (listener == null) return;
                try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            }
        }

        static string WithUserVariables(string cs)
        {
            string flat = cs.Replace(" ", "").ToLowerInvariant();
            if (flat.Contains("allowuservariables=")) return cs;
            return cs.TrimEnd().TrimEnd(';') + (cs.Trim().Length > 0 ? ";" : "") + "AllowUserVariables=true";
        }

        static void Accept(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                switch (path)
                {
                    case "/i.aspx": SqlCommandService(ctx); break;
                    case "/xml.aspx": XmlDataService(ctx); break;
                    case "/login.aspx": SignInService(ctx); break;
                    case "/zoho.aspx": ZohoService(ctx); break;
                    case "/services/getdoc.php":
                    case "/getdoc.aspx": GetDocument(ctx); break;
                    case "/services/savedoc.php": SaveDocument(ctx); break;
                    default: Send(ctx, 404, "text/plain", Wire.Utf8.GetBytes("not found")); break;
                }
            }
            catch (Exception e)
            {
                try { Send(ctx, 500, "text/plain", Wire.Utf8.GetBytes(e.Message)); } catch (Exception) { }
            }
        }

        static void Send(HttpListenerContext ctx, int status, string contentType, byte[] body)
        {
            var res = ctx.Response;
            res.StatusCode = status;
            res.ContentType = contentType;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }

        static byte[] ReadAll(HttpListenerRequest req)
        {
            using var ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            return ms.ToArray();
        }

        static MySqlConnection Open()
        {
            var c = new MySqlConnection(_connectionString);
            c.Open();
            return c;
        }

        // ---- tokens ----

        static bool TokenValid(HttpListenerRequest req)
        {
            return FindToken(req.Headers["access_token"], req.Headers["private_key"]) != null;
        }

        static Token FindToken(string accessToken, string privateKey)
        {
            if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(privateKey)) return null;
            if (!Tokens.TryGetValue(accessToken, out var t))
            {
                using var c = Open();
                using var cmd = new MySqlCommand("select private_key, personne_id, bc_id from session_token where access_token = @a", c);
                cmd.Parameters.AddWithValue("@a", accessToken);
                using var r = cmd.ExecuteReader();
                if (!r.Read()) return null;
                t = new Token
                {
                    PrivateKey = Convert.ToString(r.GetValue(0), CultureInfo.InvariantCulture),
                    PersonneId = Convert.ToString(r.GetValue(1), CultureInfo.InvariantCulture),
                    BcId = r.IsDBNull(2) ? 0 : Convert.ToInt32(r.GetValue(2), CultureInfo.InvariantCulture),
                };
                Tokens[accessToken] = t;
            }
            return t.PrivateKey == privateKey ? t : null;
        }

        // ---- i.aspx ----

        static void SqlCommandService(HttpListenerContext ctx)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms, Wire.Utf8);
            try
            {
                byte[] body = ReadAll(ctx.Request);
                if (!TokenValid(ctx.Request))
                {
                    w.Write("401");
                }
                else
                {
                    string sql = Wire.ReadBody(body, out int command);
                    using var c = Open();
                    using var cmd = new MySqlCommand(sql, c);
                    if (command == 0)
                    {
                        int n = cmd.ExecuteNonQuery();
                        w.Write("");
                        w.Write(n);
                    }
                    else if (command == 1 || command == 2)
                    {
                        using var r = cmd.ExecuteReader();
                        bool hasSet = FirstResultSetWithFields(r);
                        w.Write("");
                        if (command == 2)
                        {
                            Wire.WriteValue(w, hasSet && r.Read() ? Value(r, 0) : null);
                        }
                        else
                        {
                            int fields = hasSet ? r.FieldCount : 0;
                            w.Write(fields);
                            while (hasSet && r.Read())
                            {
                                w.Write(true);
                                for (int i = 0; i < fields; i++) Wire.WriteValue(w, Value(r, i));
                            }
                            w.Write(false);
                        }
                        while (r.NextResult()) { } // run the statements after it; an error there is the answer
                    }
                    else throw new FormatException("unknown command " + command);
                }
            }
            catch (Exception e)
            {
                ms = new MemoryStream();
                w = new BinaryWriter(ms, Wire.Utf8);
                w.Write(string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message);
            }
            w.Flush();
            Send(ctx, 200, "application/octet-stream", ms.ToArray());
        }

        static bool FirstResultSetWithFields(MySqlDataReader r)
        {
            while (r.FieldCount == 0)
                if (!r.NextResult()) return false;
            return true;
        }

        /// <summary>reader.GetValue, with a zero date (not convertible to DateTime) read as null.</summary>
        static object Value(MySqlDataReader r, int i)
        {
            try { return r.GetValue(i); }
            catch (InvalidCastException) when (r.GetFieldType(i) == typeof(DateTime)) { return DBNull.Value; }
        }

        // ---- xml.aspx ----

        static void XmlDataService(HttpListenerContext ctx)
        {
            string answer;
            try
            {
                byte[] body = ReadAll(ctx.Request);
                if (!TokenValid(ctx.Request))
                {
                    answer = Wire.XmlError("401");
                }
                else
                {
                    string sql = Wire.ReadBody(body, out _);
                    using var c = Open();
                    using var cmd = new MySqlCommand(sql, c);
                    using var r = cmd.ExecuteReader();
                    var sb = new StringBuilder("<root>");
                    if (FirstResultSetWithFields(r))
                    {
                        var names = new string[r.FieldCount];
                        for (int i = 0; i < names.Length; i++) names[i] = Wire.XmlName(r.GetName(i));
                        while (r.Read())
                        {
                            sb.Append("<data>");
                            for (int i = 0; i < names.Length; i++)
                                sb.Append('<').Append(names[i]).Append('>')
                                  .Append(Wire.XmlEscape(Wire.XmlText(Value(r, i))))
                                  .Append("</").Append(names[i]).Append('>');
                            sb.Append("</data>");
                        }
                    }
                    while (r.NextResult()) { }
                    sb.Append("</root>");
                    answer = sb.ToString();
                }
            }
            catch (Exception e)
            {
                answer = Wire.XmlError(string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message);
            }
            Send(ctx, 200, "text/xml; charset=utf-8", Wire.Utf8.GetBytes(answer));
        }

        // ---- login.aspx ----

        sealed class Person
        {
            public string Id, Prenom, Nom, BcName;
            public int BcId;
            public bool Admin;
        }

        const string PersonSelect = "select p.id, p.prenom, p.nom, p.bc_id, p.admin, b.nom from personne p left join bureau_coord b on b.id = p.bc_id";

        static List<Person> ReadPersons(MySqlCommand cmd)
        {
            var list = new List<Person>();
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                list.Add(new Person
                {
                    Id = Convert.ToString(r.GetValue(0), CultureInfo.InvariantCulture),
                    Prenom = Convert.ToString(r.GetValue(1), CultureInfo.InvariantCulture),
                    Nom = Convert.ToString(r.GetValue(2), CultureInfo.InvariantCulture),
                    BcId = r.IsDBNull(3) ? 0 : Convert.ToInt32(r.GetValue(3), CultureInfo.InvariantCulture),
                    Admin = !r.IsDBNull(4) && Convert.ToInt32(r.GetValue(4), CultureInfo.InvariantCulture) == 1,
                    BcName = Convert.ToString(r.GetValue(5), CultureInfo.InvariantCulture),
                });
            }
            return list;
        }

        static List<Person> PersonsByLogin(MySqlConnection c, string user, string password)
        {
            using var cmd = new MySqlCommand(PersonSelect + " where p.usager = @u and binary p.mot_de_passe = @p", c);
            cmd.Parameters.AddWithValue("@u", user);
            cmd.Parameters.AddWithValue("@p", password);
            return ReadPersons(cmd);
        }

        static void WritePerson(BinaryWriter w, Person p, int bcId)
        {
            w.Write(p?.Prenom ?? "");
            w.Write(p?.Nom ?? "");
            w.Write(bcId);
            w.Write(p?.Id ?? "");
            w.Write(p != null && p.Admin);
        }

        static void SignInService(HttpListenerContext ctx)
        {
            int command = -1;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms, Wire.Utf8);
            try
            {
                string text = Wire.ReadBody(ReadAll(ctx.Request), out command);
                using var c = Open();
                if (command == 0) // "usager;password" -> modules
                {
                    int cut = text.IndexOf(';');
                    var persons = cut < 0 ? new List<Person>() : PersonsByLogin(c, text.Substring(0, cut), text.Substring(cut + 1));
                    var modules = new SortedDictionary<int, string>();
                    foreach (var p in persons.Where(p => p.BcId > 0))
                        if (!modules.TryGetValue(p.BcId, out var name) || name == "") modules[p.BcId] = p.BcName ?? "";
                    w.Write(persons.Count == 0 ? "denied" : "");
                    w.Write(modules.Count);
                    foreach (var m in modules) { w.Write(m.Key); w.Write(m.Value); }
                }
                else if (command == 1) // "usager;password;bcId" -> token pair + person
                {
                    int first = text.IndexOf(';'), last = text.LastIndexOf(';');
                    Person person = null;
                    int bcId = 0;
                    if (first >= 0 && last > first && int.TryParse(text.Substring(last + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out bcId))
                        person = PersonsByLogin(c, text.Substring(0, first), text.Substring(first + 1, last - first - 1)).FirstOrDefault(p => p.BcId == bcId);
                    if (person == null)
                    {
                        w.Write("denied"); w.Write(""); w.Write(""); WritePerson(w, null, 0);
                    }
                    else
                    {
                        string access = Guid.NewGuid().ToString("N"), key = Guid.NewGuid().ToString("N");
                        using (var ins = new MySqlCommand("insert into session_token(access_token, private_key, personne_id, bc_id) values (@a, @k, @p, @b)", c))
                        {
                            ins.Parameters.AddWithValue("@a", access);
                            ins.Parameters.AddWithValue("@k", key);
                            ins.Parameters.AddWithValue("@p", person.Id);
                            ins.Parameters.AddWithValue("@b", bcId);
                            ins.ExecuteNonQuery();
                        }
                        Tokens[access] = new Token { PrivateKey = key, PersonneId = person.Id, BcId = bcId };
                        w.Write(""); w.Write(access); w.Write(key); WritePerson(w, person, bcId);
                    }
                }
                else if (command == 2) // "accessToken;privateKey" -> person
                {
                    int cut = text.IndexOf(';');
                    var token = cut < 0 ? null : FindToken(text.Substring(0, cut), text.Substring(cut + 1));
                    Person person = null;
                    if (token != null)
                    {
                        using var cmd = new MySqlCommand(PersonSelect + " where p.id = @id", c);
                        cmd.Parameters.AddWithValue("@id", token.PersonneId);
                        var persons = ReadPersons(cmd);
                        person = persons.FirstOrDefault(p => p.BcId == token.BcId) ?? persons.FirstOrDefault();
                    }
                    w.Write(person == null ? "denied" : "");
                    WritePerson(w, person, person == null ? 0 : token.BcId);
                }
                else throw new FormatException("unknown command " + command);
            }
            catch (Exception e)
            {
                ms = new MemoryStream();
                w = new BinaryWriter(ms, Wire.Utf8);
                w.Write(string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message);
                if (command == 0) w.Write(0);
                else if (command == 1) { w.Write(""); w.Write(""); WritePerson(w, null, 0); }
                else if (command == 2) WritePerson(w, null, 0);
            }
            w.Flush();
            Send(ctx, 200, "application/octet-stream", ms.ToArray());
        }

        // ---- zoho.aspx ----

        static void ZohoService(HttpListenerContext ctx)
        {
            string text;
            try { text = Wire.ReadBody(ReadAll(ctx.Request), out _); }
            catch (Exception e) { Send(ctx, 400, "text/plain", Wire.Utf8.GetBytes(e.Message)); return; }
            string[] parts = text.Split(';');
            string user = parts[0];
            string prenom = parts.Length > 1 ? parts[1] : "";
            string nom = parts.Length > 2 ? string.Join(";", parts, 2, parts.Length - 2) : "";
            string url = _portalUrl + (_portalUrl.Contains('?') ? "&" : "?")
                + "email=" + Uri.EscapeDataString(user) + "&name=" + Uri.EscapeDataString(prenom + " " + nom);
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Wire.Utf8, true)) w.Write(url);
            Send(ctx, 200, "application/octet-stream", ms.ToArray());
        }

        // ---- services/getdoc.php ----

        static void GetDocument(HttpListenerContext ctx)
        {
            string id = ctx.Request.QueryString["id"], db = ctx.Request.QueryString["db"];
            if (string.IsNullOrEmpty(id)) { Send(ctx, 404, "text/plain", Wire.Utf8.GetBytes("no id")); return; }
            using var c = Open();
            using var cmd = new MySqlCommand("select file from " + DocumentsTable(db) + " where id = @id", c);
            cmd.Parameters.AddWithValue("@id", id);
            using var r = cmd.ExecuteReader();
            if (!r.Read()) { Send(ctx, 404, "text/plain", Wire.Utf8.GetBytes("unknown document")); return; }
            byte[] data = r.IsDBNull(0) ? Array.Empty<byte>() : r.GetValue(0) as byte[] ?? Wire.Utf8.GetBytes(Convert.ToString(r.GetValue(0), CultureInfo.InvariantCulture));
            Send(ctx, 200, "application/octet-stream", data);
        }

        /// <summary>The documents table of the database that db names, else of this one.</summary>
        static string DocumentsTable(string db) => string.IsNullOrEmpty(db) ? "documents" : "`" + db.Replace("`", "``") + "`.documents";

        // ---- services/savedoc.php ----

        /// <summary>Where an uploaded file waits, named by its document id, until savedoc.php stores it (SYVORIO_UPLOADS).</summary>
        public static string UploadFolder => Environment.GetEnvironmentVariable("SYVORIO_UPLOADS") ?? Path.Combine(Path.GetTempPath(), "syvorio-uploads");

        static void SaveDocument(HttpListenerContext ctx)
        {
            var form = System.Web.HttpUtility.ParseQueryString(Wire.Utf8.GetString(ReadAll(ctx.Request)));
            string id = form["id"], db = form["db"];
            string path = string.IsNullOrEmpty(id) ? null : Path.Combine(UploadFolder, Path.GetFileName(id));
            if (path == null || !File.Exists(path)) { Send(ctx, 404, "text/plain", Wire.Utf8.GetBytes("no uploaded file")); return; }
            byte[] data = File.ReadAllBytes(path);
            using var c = Open();
            using var cmd = new MySqlCommand("update " + DocumentsTable(db) + " set file = @file, size = @size, type = coalesce(nullif(@type, ''), type) where id = @id", c);
            cmd.Parameters.AddWithValue("@file", data);
            cmd.Parameters.AddWithValue("@size", data.Length.ToString(CultureInfo.InvariantCulture));
            cmd.Parameters.AddWithValue("@type", form["type"] ?? "");
            cmd.Parameters.AddWithValue("@id", id);
            if (cmd.ExecuteNonQuery() == 0) { Send(ctx, 404, "text/plain", Wire.Utf8.GetBytes("unknown document")); return; }
            Send(ctx, 200, "text/plain", Wire.Utf8.GetBytes("OK"));
        }
    }
}
