// Stand-in for the Android SDK (Mono.Android): Android.Content.Res (Resources read from the app's Resources/values/*.xml, Configuration).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Views;

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    [Flags]
    public enum ScreenLayout { SizeMask = 15, SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(string path) { Path = path; Length = new FileInfo(path).Length; }
        /// <summary>The file's path on the host.</summary>
        public string Path { get; }
        public Java.IO.FileDescriptor FileDescriptor => new Java.IO.FileDescriptor(Path);
        public long StartOffset => 0;
        public long Length { get; }
        public void Close() { }
    }

    public class Resources : Java.Lang.Object
    {
        static readonly Dictionary<string, Dictionary<string, XElement>> valuesByDir = new Dictionary<string, Dictionary<string, XElement>>();
        static readonly Dictionary<string, string> builtInColors = new Dictionary<string, string>
        {
            ["HoloBlueBright"] = "#ff00ddff", ["HoloGreenLight"] = "#ff99cc00", ["HoloOrangeLight"] = "#ffffbb33", ["HoloRedLight"] = "#ffff4444",
            ["White"] = "#ffffffff", ["Black"] = "#ff000000", ["Transparent"] = "#00000000",
        };

        public static Resources System { get; } = new Resources();
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }

        // All <string>, <color>, <string-array>, <dimen> ... of values/*.xml by "kind/name".
        static Dictionary<string, XElement> Values
        {
            get
            {
                var dir = Path.Combine(ResourceNames.ResourcesDir, "values");
                lock (valuesByDir)
                {
                    if (valuesByDir.TryGetValue(dir, out var map)) return map;
                    map = new Dictionary<string, XElement>();
                    if (Directory.Exists(dir))
                        foreach (var f in Directory.GetFiles(dir, "*.xml").OrderBy(x => x))
                            foreach (var e in XDocument.Load(f).Root.Elements())
                            {
                                var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                                if (kind == "integer-array" || kind == "array") kind = "string-array";
                                if (e.Attribute("name") != null) map[kind + "/" + (string)e.Attribute("name")] = e;
                            }
                    return valuesByDir[dir] = map;
                }
            }
        }

        static XElement Find(string kind, string resKind, int id)
        {
            var name = ResourceNames.NameOf(resKind, id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return Values.TryGetValue(kind + "/" + name, out var e) ? e : throw new NotFoundException(kind + "/" + name);
        }

        // "@string/x" references and Android's escapes in a value.
        static string Text(string value)
        {
            if (value == null) return null;
            value = value.Trim();
            if (value.StartsWith("@") && value.Contains('/'))
            {
                var kind = value.Substring(1, value.IndexOf('/') - 1).TrimStart('+');
                if (Values.TryGetValue(kind + "/" + value.Substring(value.IndexOf('/') + 1), out var e)) return Text(e.Value);
                return value;
            }
            if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"') return value.Substring(1, value.Length - 2);
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\t", "\t");
        }

        public virtual string GetString(int id) => Text(Find("string", "String", id).Value);
        public virtual string GetString(int id, params object[] formatArgs) => JavaFormat(GetString(id), formatArgs);
        public virtual string GetText(int id) => GetString(id);
        public virtual string[] GetStringArray(int id) => Find("string-array", "Array", id).Elements("item").Select(i => Text(i.Value)).ToArray();
        public virtual int[] GetIntArray(int id) => GetStringArray(id).Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        public virtual int GetInteger(int id) => int.Parse(Text(Find("integer", "Integer", id).Value), CultureInfo.InvariantCulture);
        public virtual bool GetBoolean(int id) => bool.Parse(Text(Find("bool", "Boolean", id).Value));
        public virtual float GetDimension(int id) => Dimension(Text(Find("dimen", "Dimension", id).Value));
        public virtual int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public virtual int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        public virtual Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(ColorValue(id));
        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable { ResourceId = id };
        /// <summary>A raw resource file (Resources/raw/NAME.*).</summary>
        public virtual AssetFileDescriptor OpenRawResourceFd(int id)
        {
            var name = ResourceNames.NameOf("Raw", id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            var dir = Path.Combine(ResourceNames.ResourcesDir, "raw");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            return file != null ? new AssetFileDescriptor(file) : throw new NotFoundException("raw/" + name);
        }
        public virtual string GetResourceEntryName(int id) => ResourceNames.IdName(id);

        /// <summary>A colour value as ARGB (#rgb, #argb, #rrggbb, #aarrggbb, or a reference).</summary>
        internal static int ColorValue(int id)
        {
            string v = null;
            var builtIn = ResourceNames.NameOf("android:Color", id);
            if (builtIn != null && builtInColors.TryGetValue(builtIn, out var b)) v = b;
            else v = Text(Find("color", "Color", id).Value);
            if (v.StartsWith("@android:color/"))
            {
                var n = string.Concat(v.Substring(15).Split('_').Select(s => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1)));
                v = builtInColors.TryGetValue(n, out var c) ? c : "#ff000000";
            }
            var hex = v.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(ch => new string(ch, 2)));
            if (hex.Length == 6) hex = "ff" + hex;
            return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber));
        }

        internal static float Dimension(string v)
        {
            float density = 2f;
            foreach (var (unit, factor) in new[] { ("dip", density), ("dp", density), ("sp", density), ("px", 1f), ("pt", density * 160f / 72f), ("mm", density * 160f / 25.4f), ("in", density * 160f) })
                if (v.EndsWith(unit)) return float.Parse(v.Substring(0, v.Length - unit.Length), CultureInfo.InvariantCulture) * factor;
            return float.Parse(v, CultureInfo.InvariantCulture);
        }

        // Java's %s, %d, %1$s ... format.
        internal static string JavaFormat(string format, object[] args)
        {
            int next = 0;
            return global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sdfxX%n])", m =>
            {
                var conv = m.Groups[5].Value;
                if (conv == "%") return "%";
                if (conv == "n") return "\n";
                int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var a = i < args.Length ? args[i] : null;
                if (conv == "f") return Convert.ToDouble(a).ToString("F" + (m.Groups[4].Success ? m.Groups[4].Value : "6"), CultureInfo.InvariantCulture);
                if (conv == "x" || conv == "X") return Convert.ToInt64(a).ToString(conv);
                return Convert.ToString(a, CultureInfo.InvariantCulture);
            });
        }
    }
}
