// Stand-in for the Android SDK (Mono.Android): shared preferences, kept as one JSON file per preference set under Device.DataDir.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;

namespace Android.Content
{
    public interface ISharedPreferencesOnSharedPreferenceChangeListener
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>One preference set: a JSON object in DataDir/shared_prefs/NAME.json.</summary>
    public sealed class SharedPreferences : ISharedPreferences
    {
        internal static readonly Dictionary<string, SharedPreferences> Cache = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
        public string Name { get; }
        public string FilePath => System.IO.Path.Combine(Device.DataDir, "shared_prefs", Name + ".json");

        public static SharedPreferences Open(string name)
        {
            lock (Cache)
            {
                string key = Device.DataDir + "|" + name;
                if (!Cache.TryGetValue(key, out var p)) Cache[key] = p = new SharedPreferences(name);
                return p;
            }
        }

        SharedPreferences(string name)
        {
            Name = name;
            if (File.Exists(FilePath))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (var prop in doc.RootElement.EnumerateObject()) values[prop.Name] = FromJson(prop.Value);
            }
            // Values in Device.Prefs overwrite what the file held each time a set is first loaded,
            // and are written back at once; Android loads only the stored file.
            foreach (var seed in Device.Prefs) values[seed.Key] = seed.Value;
            if (Device.Prefs.Count > 0) Save();
        }

        static object FromJson(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.String => e.GetString(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Number => e.TryGetInt64(out long l) ? (l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l) : (object)e.GetSingle(),
            JsonValueKind.Array => e.EnumerateArray().Select(x => x.GetString()).ToList(),
            _ => null,
        };

        void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }

        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var v) || v == null) return defValue;
                if (v is T t) return t;
                // Convert.ChangeType lets GetInt read a stored long or float, and GetBoolean a
                // stored string such as "true"; Android throws ClassCastException when the stored
                // type differs. GetString likewise turns any stored value into text here, where
                // Android throws.
                return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public IDictionary<string, object> All { get { lock (values) return new Dictionary<string, object>(values); } }
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out var v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : defValue; }
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) { lock (values) return values.TryGetValue(key, out var v) && v is IEnumerable<string> s ? s.ToList() : defValues; }
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);
        /// <summary>
        /// Listeners are held by strong references here; Android keeps them in a weak map, so a
        /// listener nothing else references can stop receiving calls there.
        /// </summary>
        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) { if (!listeners.Contains(listener)) listeners.Add(listener); }
        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener) => listeners.Remove(listener);

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly List<(string key, object value, bool remove)> changes = new List<(string, object, bool)>();
            bool clear;
            public Editor(SharedPreferences owner) { this.owner = owner; }
            ISharedPreferencesEditor Put(string key, object value) { changes.Add((key, value, false)); return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => values == null ? Remove(key) : Put(key, values.ToList());
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) { changes.Add((key, null, true)); return this; }
            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            /// <summary>
            /// Apply writes the file at once, as Commit does; Android's apply updates memory at
            /// once and writes the file in the background.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                var changed = new List<string>();
                lock (owner.values)
                {
                    if (clear) owner.values.Clear();
                    foreach (var c in changes)
                    {
                        if (c.remove) owner.values.Remove(c.key); else owner.values[c.key] = c.value;
                        // Every put or remove is reported, even when the value is unchanged or the
                        // key was absent, and a key put twice is reported twice; Android reports
                        // only keys whose value changed.
                        changed.Add(c.key);
                    }
                    owner.Save();
                }
                changes.Clear(); clear = false;
                foreach (var key in changed)
                    foreach (var l in owner.listeners.ToArray()) l.OnSharedPreferenceChanged(owner, key);
                return true;
            }
        }
    }
}
