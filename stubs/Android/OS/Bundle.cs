// Stand-in for the Android SDK (Mono.Android): Android.OS (Bundle, Handler, Looper, Build ...).
using System;
using System.Collections.Generic;
using Android.App;

namespace Android.OS
{
    public interface IParcelable { }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.Map) Map[kv.Key] = kv.Value; }

        T Get<T>(string key, T def) => Map.TryGetValue(key, out var v) && v is T t ? t : def;
        public bool ContainsKey(string key) => Map.ContainsKey(key);
        public ICollection<string> KeySet() => Map.Keys;
        public object Get(string key) => Map.TryGetValue(key, out var v) ? v : null;

        public void PutString(string key, string value) => Map[key] = value;
        public void PutInt(string key, int value) => Map[key] = value;
        public void PutLong(string key, long value) => Map[key] = value;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public void PutStringArray(string key, string[] value) => Map[key] = value;
        public void PutByteArray(string key, byte[] value) => Map[key] = value;
        public void PutParcelable(string key, IParcelable value) => Map[key] = value;

        public string GetString(string key) => Get<string>(key, null);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public bool GetBoolean(string key) => Get(key, false);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public byte[] GetByteArray(string key) => Get<byte[]>(key, null);
        public Bundle GetBundle(string key) => Get<Bundle>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
    }

    public static class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>
        /// Counts from the first use of SystemClock in this process, not from boot as on Android.
        /// </summary>
        public static long UptimeMillis() => clock.ElapsedMilliseconds;
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        protected Handler(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// The looper argument is ignored and Post always returns true; on Android it returns false
        /// when the looper is quitting.
        /// </summary>
        public bool Post(Action action) { Device.Post(action); return true; }
    }
}
