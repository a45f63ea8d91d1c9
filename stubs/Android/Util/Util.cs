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
        /// <summary>
        /// The namespace is ignored here, unlike Android, which matches it as well as the name.
        /// </summary>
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

    public enum DisplayMetricsDensity { Xhigh = 320}
    public enum ComplexUnitType { Dip = 1}

    // Log writes to stderr.
    public static class Log
    {
        static int Write(char level, string tag, string msg, Exception e = null)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg + (e != null ? "\n" + e : ""));
            // Always 0, where Android's Log methods return the number of bytes written.
            return 0;
        }
        public static int Error(string tag, string msg, Exception e) => Write('E', tag, msg, e);
    }
}
