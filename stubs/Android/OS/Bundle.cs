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
        public int Size() => Map.Count;
        public bool IsEmpty => Map.Count == 0;
        public void Remove(string key) => Map.Remove(key);
        public void Clear() => Map.Clear();
        public void PutAll(Bundle other) { foreach (var kv in other.Map) Map[kv.Key] = kv.Value; }
        public object Get(string key) => Map.TryGetValue(key, out var v) ? v : null;

        public void PutString(string key, string value) => Map[key] = value;
        public void PutInt(string key, int value) => Map[key] = value;
        public void PutLong(string key, long value) => Map[key] = value;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public void PutDouble(string key, double value) => Map[key] = value;
        public void PutFloat(string key, float value) => Map[key] = value;
        public void PutStringArray(string key, string[] value) => Map[key] = value;
        public void PutIntArray(string key, int[] value) => Map[key] = value;
        public void PutByteArray(string key, byte[] value) => Map[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => Map[key] = value;
        public void PutBundle(string key, Bundle value) => Map[key] = value;
        public void PutParcelable(string key, IParcelable value) => Map[key] = value;
        public void PutSerializable(string key, object value) => Map[key] = value;

        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public double GetDouble(string key) => Get(key, 0d);
        public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
        public float GetFloat(string key) => Get(key, 0f);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public byte[] GetByteArray(string key) => Get<byte[]>(key, null);
        public IList<string> GetStringArrayList(string key) => Get<IList<string>>(key, null);
        public Bundle GetBundle(string key) => Get<Bundle>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
        public object GetSerializable(string key) => Get<object>(key, null);
    }

    public static class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static long UptimeMillis() => clock.ElapsedMilliseconds;
        public static long ElapsedRealtime() => clock.ElapsedMilliseconds;
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Device.IsUiThread ? MainLooper : null;
        public static void Prepare() { }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        protected Handler(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public Looper Looper => Looper.MainLooper;
        public bool Post(Action action) { Device.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.PostDelayed(action, delayMillis, this); return true; }
        public void RemoveCallbacks(Action action) => Device.RemoveCallbacks(this, action);
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Device.RemoveCallbacks(this, null);
    }
}
