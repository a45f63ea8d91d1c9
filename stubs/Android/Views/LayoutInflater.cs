// Stand-in for the Android SDK (Mono.Android): LayoutInflater builds view trees from the app's layout XML (Resources/layout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; private set; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var builtIn = BuiltInLayouts.Create(resource, Context);
            if (builtIn != null) return Attach(builtIn, null, root, attachToRoot);
            // An unknown id gives ArgumentException here, where Android throws
            // Resources.NotFoundException.
            var name = ResourceNames.NameOf("Layout", resource) ?? throw new ArgumentException("no layout with id " + resource);
            var e = ResourceNames.LoadXml("layout", name);
            if (e.Name.LocalName == "merge")
            {
                // Android throws InflateException here, and also when attachToRoot is false; this
                // stub adds the merge children to root even then.
                if (root == null) throw new InvalidOperationException("merge needs a root");
                AddChildren(root, e);
                return root;
            }
            var view = CreateTree(e, root);
            return Attach(view, e, root, attachToRoot);
        }

        View Attach(View view, XElement e, ViewGroup root, bool attach)
        {
            if (view.LayoutParameters == null && root != null) view.LayoutParameters = LayoutParamsOf(e);
            if (root != null && attach) { root.AddView(view); return root; }
            return view;
        }

        static ViewGroup.LayoutParams LayoutParamsOf(XElement e)
        {
            int Dim(string n)
            {
                var v = e?.Attributes().FirstOrDefault(a => a.Name.LocalName == n)?.Value;
                // Units are dropped, so 16dp gives 16 pixels where Android scales by density; a
                // missing size gives match_parent where Android throws.
                return v == "wrap_content" ? ViewGroup.LayoutParams.WrapContent : v == null || v.EndsWith("_parent") ? ViewGroup.LayoutParams.MatchParent : TypedValueParse(v);
            }
            // Always MarginLayoutParams, where Android asks the parent ViewGroup to build its own
            // type, such as LinearLayout's with weight and gravity.
            return new ViewGroup.MarginLayoutParams(Dim("layout_width"), Dim("layout_height"));
        }

        static int TypedValueParse(string v)
        {
            var digits = new string(v.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            return float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? (int)f : 0;
        }

        internal static XmlAttributeSet AttributesOf(XElement e) =>
            new XmlAttributeSet(e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new KeyValuePair<string, string>(a.Name.LocalName, a.Value)));

        View CreateTree(XElement e, ViewGroup parent)
        {
            var attrs = AttributesOf(e);
            var view = CreateView(e.Name.LocalName == "view" ? attrs["class"] : e.Name.LocalName, attrs);
            view.ApplyAttributes(attrs, this);
            view.LayoutParameters = LayoutParamsOf(e);
            if (view is ViewGroup g) AddChildren(g, e);
            view.FinishInflate();
            return view;
        }

        void AddChildren(ViewGroup parent, XElement e)
        {
            foreach (var c in e.Elements())
            {
                var n = c.Name.LocalName;
                // Skipped here; Android gives focus to the enclosing view.
                if (n == "requestFocus") continue;
                if (n == "include")
                {
                    var a = AttributesOf(c);
                    var inc = ResourceNames.LoadXml("layout", a["layout"].Substring(a["layout"].IndexOf('/') + 1));
                    if (inc.Name.LocalName == "merge") { AddChildren(parent, inc); continue; }
                    var v = CreateTree(inc, parent);
                    // Only id and visibility carry over from include here; Android also applies
                    // the include's layout_width and layout_height when both are given.
                    if (a["id"] != null) v.Id = ResourceNames.Resolve(a["id"]);
                    if (a["visibility"] != null) v.ApplyAttributes(new XmlAttributeSet(new[] { new KeyValuePair<string, string>("visibility", a["visibility"]) }), this);
                    parent.AddView(v);
                }
                else parent.AddView(CreateTree(c, parent));
            }
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        View CreateView(string name, IAttributeSet attrs)
        {
            var type = FindViewType(name) ?? throw new InvalidOperationException("no view class " + name);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (ctor != null) return (View)ctor.Invoke(new object[] { Context, attrs });
            // Android requires the (Context, IAttributeSet) constructor and fails without it; this
            // stub falls back to the Context-only one.
            return (View)Activator.CreateInstance(type, Context);
        }

        internal static Type FindViewType(string name)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out var t)) return t;
                var own = typeof(View).Assembly;
                if (!name.Contains('.'))
                    t = own.GetType("Android.Widget." + name) ?? own.GetType("Android.Views." + name) ?? own.GetType("Android.Webkit." + name);
                else
                {
                    // java package names (android.support.v4.widget.DrawerLayout) and the app's C# names
                    var parts = name.Split('.');
                    var csharp = string.Join(".", parts.Take(parts.Length - 1).Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1))) + "." + parts.Last();
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        t = asm.GetType(name) ?? asm.GetType(csharp);
                        if (t == null)
                            try
                            {
                                t = asm.GetTypes().FirstOrDefault(x => typeof(View).IsAssignableFrom(x) && (string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase)
                                    || string.Equals(x.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name?.Replace('/', '.'), name, StringComparison.Ordinal)));
                            }
                            catch (ReflectionTypeLoadException) { }
                        if (t != null) break;
                    }
                }
                typeCache[name] = t;
                return t;
            }
        }

        internal string ResolveText(string value)
        {
            if (value == null || !value.StartsWith("@")) return value?.Replace("\\n", "\n").Replace("\\'", "'");
            if (value.StartsWith("@string/")) return ResourceNames.GetString(Context, ResourceNames.Resolve(value));
            return value;
        }
    }

    // Built-in Android layouts (Android.Resource.Layout): one TextView (android:id/text1) or a checkable row.
    static class BuiltInLayouts
    {
        internal static View Create(int id, Context context)
        {
            var name = ResourceNames.NameOf("android:Layout", id);
            if (name == "SimpleListItem1" || name == "SimpleSpinnerItem" || name == "SimpleSpinnerDropDownItem" || name == "SimpleDropDownItem1Line" || name == "TestListItem")
                return new Android.Widget.TextView(context) { Id = ResourceNames.Resolve("@android:id/text1") };
            if (name == "SimpleListItemChecked" || name == "SimpleListItemSingleChoice" || name == "SimpleListItemMultipleChoice")
                return new Android.Widget.CheckedTextView(context) { Id = ResourceNames.Resolve("@android:id/text1") };
            if (name == "SimpleListItem2" || name == "TwoLineListItem")
            {
                // Android inflates these layouts as a TwoLineListItem; here the two texts sit in a
                // plain LinearLayout.
                var g = new Android.Widget.LinearLayout(context);
                g.AddView(new Android.Widget.TextView(context) { Id = ResourceNames.Resolve("@android:id/text1") });
                g.AddView(new Android.Widget.TextView(context) { Id = ResourceNames.Resolve("@android:id/text2") });
                return g;
            }
            return null;
        }
    }

    // Maps the app's resource ids to names and back through its Resource class (VinMobileA.Resource), and finds its resource files.
    public static class ResourceNames
    {
        static Type resourceType;
        static readonly Dictionary<string, int> extraIds = new Dictionary<string, int>();
        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static int nextId = 0x7f7f0000;

        public static Type ResourceType
        {
            get
            {
                if (resourceType != null) return resourceType;
                var t = Android.App.Device.ResourceType ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("VinMobileA.Resource")).FirstOrDefault(x => x != null);
                return resourceType = t;
            }
            set { resourceType = value; lock (names) names.Clear(); }
        }

        public static string ResourcesDir
        {
            get
            {
                var dir = Path.Combine(Android.App.Device.AppDir ?? AppContext.BaseDirectory, "Resources");
                var loc = ResourceType?.Assembly.Location;
                if (!Directory.Exists(dir) && !string.IsNullOrEmpty(loc)) dir = Path.Combine(Path.GetDirectoryName(loc), "Resources");
                return dir;
            }
        }

        internal static XElement LoadXml(string folder, string name) => XDocument.Load(Path.Combine(ResourcesDir, folder, name + ".xml")).Root;

        static Type Nested(string kind) => kind.StartsWith("android:") ? typeof(View).Assembly.GetType("Android.Resource+" + kind.Substring(8)) : ResourceType?.GetNestedType(kind);

        // A string resource through the context's Resources.
        internal static string GetString(Context context, int id)
        {
            var res = context.GetType().GetProperty("Resources")?.GetValue(context);
            return (string)res?.GetType().GetMethod("GetString", new[] { typeof(int) })?.Invoke(res, new object[] { id });
        }

        // "@+id/name", "@id/name", "@string/name", "@android:id/text1" -> the id.
        public static int Resolve(string reference)
        {
            var r = reference.TrimStart('@', '+');
            var slash = r.IndexOf('/');
            var kind = r.Substring(0, slash);
            var name = r.Substring(slash + 1);
            if (kind.StartsWith("android:"))
            {
                var pascal = string.Concat(name.Split('_').Select(s => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1)));
                var f = Nested("android:" + Pascal(kind.Substring(8)))?.GetField(pascal);
                if (f != null) return (int)f.GetValue(null);
            }
            else
            {
                var field = Nested(Pascal(kind))?.GetField(name, BindingFlags.Public | BindingFlags.Static);
                if (field != null) return (int)field.GetValue(null);
            }
            lock (extraIds)
            {
                if (!extraIds.TryGetValue(kind + "/" + name, out var id)) extraIds[kind + "/" + name] = id = nextId++;
                return id;
            }
        }

        static string Pascal(string kind) => char.ToUpperInvariant(kind[0]) + kind.Substring(1);

        // The id name of a view id: the app's Resource.Id name, else Android's (text1 -> "android:Text1").
        public static string IdName(int id) => id == -1 ? null : NameOf("Id", id) ?? (NameOf("android:Id", id) is string n ? "android:" + n : null);

        // The name of an id in the Resource class's nested class kind ("Id", "Layout", "Menu", "String" ...).
        public static string NameOf(string kind, int id)
        {
            lock (names)
            {
                if (!names.TryGetValue(kind, out var map))
                {
                    map = new Dictionary<int, string>();
                    var t = Nested(kind);
                    if (t != null)
                        foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (f.FieldType == typeof(int)) map.TryAdd((int)f.GetValue(null), f.Name);
                    names[kind] = map;
                }
                if (map.TryGetValue(id, out var n)) return n;
                lock (extraIds) foreach (var p in extraIds) if (p.Value == id && p.Key.StartsWith(kind.ToLowerInvariant() + "/")) return p.Key.Substring(p.Key.IndexOf('/') + 1);
                return null;
            }
        }
    }
}
