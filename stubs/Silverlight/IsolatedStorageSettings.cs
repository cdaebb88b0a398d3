// Stand-in for the Silverlight runtime: System.IO.IsolatedStorage.IsolatedStorageSettings, kept in a JSON file.
using System.Collections.Generic;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The application's settings: a string-keyed dictionary kept in one JSON object in
    /// LocalApplicationData/SyvoRio/settings.json, or in the file named by the environment
    /// variable SYVORIO_SETTINGS. Loaded on first access; every change is written at once.
    /// Values are kept as strings (a value of another JSON kind is read as its text).
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private static readonly object gate = new object();
        private static IsolatedStorageSettings applicationSettings;

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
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
                    // Any value other than a string fails this cast, unlike Silverlight, where a
                    // setting can hold any serializable object.
                    values[key] = (string)value;
                    // Silverlight keeps changes in memory until Save or application exit, while
                    // here each assignment rewrites the file.
                    Write();
                }
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            lock (gate)
            {
                string v;
                // Values are strings, so a T such as int always gives false here, whereas
                // Silverlight returns the stored typed object.
                if (values.TryGetValue(key, out v) && (v is T || v == null && default(T) == null))
                {
                    value = (T)(object)v;
                    return true;
                }
            }
            value = default(T);
            return false;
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
                        values[p.Name] = p.Value.ToString();
                }
            }
            catch (JsonException e)
            {
                Console.Error.WriteLine("IsolatedStorageSettings: " + path + " is not readable, starting empty: " + e.Message);
                values.Clear();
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
                foreach (KeyValuePair<string, string> kv in values)
                    w.WriteString(kv.Key, kv.Value);
                w.WriteEndObject();
            }
            File.Move(tmp, path, true);
        }
    }
}
