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
    public enum Orientation { Portrait = 1}

    [Flags]
    public enum ScreenLayout { SizeMask = 15, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4 }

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

        /// <summary>
        /// In this stub System reads the app's own resources, unlike Android, where
        /// Resources.System gives only system resources and no application resources.
        /// </summary>
        public static Resources System { get; } = new Resources();
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }

        // All <string>, <color>, <string-array>, <dimen> ... of values/*.xml by "kind/name".
        static Dictionary<string, XElement> Values
        {
            get
            {
                // Only the unqualified values folder is read, so variants such as locale-qualified
                // values folders are never chosen, unlike Android, which picks them by the
                // device's configuration.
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
            // A quoted value is returned without processing its escapes, and an unquoted one keeps
            // runs of inner whitespace, while Android's resource compiler handles escapes in both
            // and collapses whitespace outside quotes.
            if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"') return value.Substring(1, value.Length - 2);
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\t", "\t");
        }

        public virtual string GetString(int id) => Text(Find("string", "String", id).Value);
        public virtual string[] GetStringArray(int id) => Find("string-array", "Array", id).Elements("item").Select(i => Text(i.Value)).ToArray();
        /// <summary>A raw resource file (Resources/raw/NAME.*).</summary>
        public virtual AssetFileDescriptor OpenRawResourceFd(int id)
        {
            var name = ResourceNames.NameOf("Raw", id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            var dir = Path.Combine(ResourceNames.ResourcesDir, "raw");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            return file != null ? new AssetFileDescriptor(file) : throw new NotFoundException("raw/" + name);
        }
    }
}
