// Stand-in for the Android SDK (Mono.Android): Android.Util (attribute sets, logging, dimensions).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    // The attributes of one layout XML element, keyed by local name ("text", "id", ...).
    public class XmlAttributeSet : IAttributeSet
    {
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
        public XmlAttributeSet(IEnumerable<KeyValuePair<string, string>> attrs) { items.AddRange(attrs); }
        public int AttributeCount => items.Count;
        public string GetAttributeName(int index) => items[index].Key;
        public string GetAttributeValue(int index) => items[index].Value;
        public string GetAttributeValue(string namespaceUri, string name) => this[name];
        public string this[string name] => items.FirstOrDefault(p => p.Key == name).Value;
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        // The stand-in device's screen: 720x1280 at xhdpi.
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
        public float Density { get; set; } = 2f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;
        public float ScaledDensity { get; set; } = 2f;
        public float Xdpi { get; set; } = 320f;
        public float Ydpi { get; set; } = 320f;
        public void SetTo(DisplayMetrics o) { WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density; DensityDpi = o.DensityDpi; ScaledDensity = o.ScaledDensity; Xdpi = o.Xdpi; Ydpi = o.Ydpi; }
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480 }
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }

    // Log writes to stderr.
    public static class Log
    {
        static int Write(char level, string tag, string msg, Exception e = null)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg + (e != null ? "\n" + e : ""));
            return 0;
        }
        public static int Verbose(string tag, string msg) => Write('V', tag, msg);
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);
        public static int Warn(string tag, string msg) => Write('W', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
        public static int Error(string tag, string msg, Exception e) => Write('E', tag, msg, e);
        public static int Error(string tag, string format, params object[] args) => Write('E', tag, string.Format(format, args));
        public static int Debug(string tag, string format, params object[] args) => Write('D', tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => Write('I', tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => Write('W', tag, string.Format(format, args));
    }

    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, bool> map = new SortedDictionary<int, bool>();
        public void Put(int key, bool value) => map[key] = value;
        public bool Get(int key) => map.TryGetValue(key, out var v) && v;
        public bool Get(int key, bool valueIfKeyNotFound) => map.TryGetValue(key, out var v) ? v : valueIfKeyNotFound;
        public int Size() => map.Count;
        public int KeyAt(int index) => map.Keys.ElementAt(index);
        public bool ValueAt(int index) => map.Values.ElementAt(index);
        public void Clear() => map.Clear();
    }
}
