// Stand-in for the Silverlight runtime: System.IO.IsolatedStorage.IsolatedStorageSettings, kept in a JSON file.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The application's settings: a string-keyed dictionary kept in one JSON object in
    /// LocalApplicationData/SyvoRio/settings.json, or in the file named by the environment
    /// variable SYVORIO_SETTINGS. Loaded on first access; every change is written at once.
    /// Values are kept as strings, numbers or booleans (other values as their text).
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private static readonly object gate = new object();
        private static IsolatedStorageSettings applicationSettings;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private string path;

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (gate)
                {
                    if (applicationSettings == null)
                    {
                        IsolatedStorageSettings s = new IsolatedStorageSettings();
                        s.Load();
                        applicationSettings = s;
                    }
                    return applicationSettings;
                }
            }
        }

        /// <summary>Re-reads the file (its path taken again from SYVORIO_SETTINGS), as after a restart.</summary>
        public static void Reload()
        {
            IsolatedStorageSettings s = ApplicationSettings;
            lock (gate)
                s.Load();
        }

        public object this[string key]
        {
            get
            {
                lock (gate)
                    return values[key];
            }
            set
            {
                lock (gate)
                {
                    values[key] = value;
                    Write();
                }
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            lock (gate)
            {
                object v;
                if (values.TryGetValue(key, out v) && (v is T || v == null && default(T) == null))
                {
                    value = (T)v;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        public bool Contains(string key)
        {
            lock (gate)
                return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (gate)
            {
                if (!values.Remove(key))
                    return false;
                Write();
                return true;
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                values.Clear();
                Write();
            }
        }

        public void Save()
        {
            lock (gate)
                Write();
        }

        private static string SettingsPath()
        {
            string p = Environment.GetEnvironmentVariable("SYVORIO_SETTINGS");
            if (!string.IsNullOrEmpty(p))
                return p;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyvoRio", "settings.json");
        }

        private void Load()
        {
            path = SettingsPath();
            values.Clear();
            if (!File.Exists(path))
                return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path)))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                        throw new JsonException("the root is not an object");
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        values[p.Name] = FromJson(p.Value);
                }
            }
            catch (JsonException e)
            {
                Console.Error.WriteLine("IsolatedStorageSettings: " + path + " is not readable, starting empty: " + e.Message);
                values.Clear();
            }
        }

        private static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.TryGetInt32(out i))
                        return i;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                    return null;
                default:
                    return e.GetRawText();
            }
        }

        private void Write()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            using (FileStream fs = new FileStream(tmp, FileMode.Create, FileAccess.Write))
            using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in values)
                {
                    object v = kv.Value;
                    if (v == null)
                        w.WriteNull(kv.Key);
                    else if (v is string)
                        w.WriteString(kv.Key, (string)v);
                    else if (v is bool)
                        w.WriteBoolean(kv.Key, (bool)v);
                    else if (v is int || v is long || v is short || v is byte || v is sbyte || v is ushort || v is uint)
                        w.WriteNumber(kv.Key, Convert.ToInt64(v, CultureInfo.InvariantCulture));
                    else if (v is ulong)
                        w.WriteNumber(kv.Key, (ulong)v);
                    else if (v is decimal)
                        w.WriteNumber(kv.Key, (decimal)v);
                    else if (v is double || v is float)
                        w.WriteNumber(kv.Key, Convert.ToDouble(v, CultureInfo.InvariantCulture));
                    else
                        w.WriteString(kv.Key, Convert.ToString(v, CultureInfo.InvariantCulture));
                }
                w.WriteEndObject();
            }
            File.Move(tmp, path, true);
        }
    }
}
