// Stand-in for the phone's isolated storage settings (System.IO.IsolatedStorage). The settings are
// kept in IsolatedStore/ApplicationSettings.json beside the program, so saved state outlives the
// process as it does on the phone; each value is written by SilverlightSerializer's stand-in, with
// its type, so it reads back as itself.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serialization;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Keeps settings in a dictionary that is loaded from the file the first time
    /// ApplicationSettings is read; every change rewrites the whole file at once, unlike the
    /// phone's class, which writes only on Save or when the app exits.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "IsolatedStore", "ApplicationSettings.json");
        static IsolatedStorageSettings _applicationSettings;

        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return _applicationSettings ?? (_applicationSettings = Load()); }
        }

        public int Count
        {
            get { return _values.Count; }
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set
            {
                _values[key] = value;
                Save();
            }
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            _values.Add(key, value);
            Save();
        }

        public bool Remove(string key)
        {
            var removed = _values.Remove(key);
            Save();
            return removed;
        }

        public void Clear()
        {
            _values.Clear();
            Save();
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            if (!File.Exists(FilePath))
                return settings;

            foreach (var entry in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                settings._values[entry.Name] = SilverlightSerializer.Deserialize((byte[])entry.Value);
            return settings;
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var file = new JObject(_values.Select(entry => new JProperty(entry.Key, SilverlightSerializer.Serialize(entry.Value))));
            File.WriteAllText(FilePath, file.ToString(Formatting.None));
        }
    }
}
