// Stand-in for the Android SDK (Mono.Android): the installed package's manifest (AndroidManifest.xml in the app's output folder).
using System.IO;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.PM
{
    internal static class ManifestInfo
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static XElement root;
        static string rootDir;

        static XElement Root
        {
            get
            {
                if (root != null && rootDir == Device.AppDir) return root;
                rootDir = Device.AppDir;
                var appDir = Path.GetDirectoryName(Android.Views.ResourceNames.ResourcesDir);
                foreach (var dir in new[] { rootDir, appDir })
                    foreach (var p in new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") })
                    {
                        var f = Path.Combine(dir ?? "", p);
                        if (File.Exists(f)) return root = XDocument.Load(f).Root;
                    }
                return root = new XElement("manifest");
            }
        }

        /// <summary>
        /// Without a manifest or its package attribute this returns a fixed name, while an
        /// installed Android package always has the package name declared in its manifest.
        /// </summary>
        public static string PackageName => (string)Root.Attribute("package") ?? "vinmobilea";
        public static string VersionName => (string)Root.Attribute(A + "versionName") ?? "1.0";
        public static int VersionCode => int.TryParse((string)Root.Attribute(A + "versionCode"), out int v) ? v : 1;
    }
}
