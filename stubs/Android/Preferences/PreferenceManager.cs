// Stand-in for the Android SDK (Mono.Android): Android.Preferences (PreferenceManager, PreferenceFragment and the preference objects read from the app's preference XML).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(Android.Content.PM.ManifestInfo.PackageName + "_preferences", FileCreationMode.Private);
    }

    public class Preference : Java.Lang.Object
    {
        internal Context context;
        internal string defaultValue;
        public Preference(Context context) { this.context = context; }
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public bool Enabled { get; set; } = true;
        public ISharedPreferences SharedPreferences => PreferenceManager.GetDefaultSharedPreferences(context);
        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;
        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;
        internal virtual void Click()
        {
            PreferenceClick?.Invoke(this, new PreferenceClickEventArgs(true, this));
        }
        internal bool RaiseChange(object value)
        {
            if (PreferenceChange == null) return true;
            var e = new PreferenceChangeEventArgs(true, this, value);
            PreferenceChange(this, e);
            return e.Handled;
        }
        public override string ToString() => Summary == null ? Title : Title + "\n" + Summary;
    }

    public class PreferenceClickEventArgs : EventArgs
    {
        public PreferenceClickEventArgs(bool handled, Preference preference) { Handled = handled; Preference = preference; }
        public bool Handled { get; set; }
        public Preference Preference { get; }
    }

    public class PreferenceChangeEventArgs : EventArgs
    {
        public PreferenceChangeEventArgs(bool handled, Preference preference, object newValue) { Handled = handled; Preference = preference; NewValue = newValue; }
        public bool Handled { get; set; }
        public Preference Preference { get; }
        public object NewValue { get; }
    }

    public class CheckBoxPreference : Preference
    {
        public CheckBoxPreference(Context context) : base(context) { }
        public bool Checked
        {
            // Read from shared preferences on every get, so a value stored elsewhere shows at
            // once; Android returns the value cached by its last setChecked.
            get => Key != null ? SharedPreferences.GetBoolean(Key, defaultValue == "true") : defaultValue == "true";
            set { if (Key != null) SharedPreferences.Edit().PutBoolean(Key, value).Commit(); else defaultValue = value ? "true" : "false"; }
        }
        internal override void Click()
        {
            bool value = !Checked;
            if (RaiseChange(value)) Checked = value;
            base.Click();
        }
        public override string ToString() => "[" + (Checked ? "x" : " ") + "] " + base.ToString();
    }

    public class PreferenceGroup : Preference
    {
        internal readonly List<Preference> children = new List<Preference>();
        public PreferenceGroup(Context context) : base(context) { }
        public bool AddPreference(Preference preference) { children.Add(preference); return true; }
        public Preference FindPreference(string key)
        {
            foreach (var c in children)
            {
                if (c.Key == key) return c;
                if (c is PreferenceGroup g && g.FindPreference(key) is Preference p) return p;
            }
            return null;
        }
        internal IEnumerable<Preference> Flatten()
        {
            foreach (var c in children)
            {
                yield return c;
                if (c is PreferenceGroup g) foreach (var d in g.Flatten()) yield return d;
            }
        }
    }

    public class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context) : base(context) { }
        public override string ToString() => "— " + Title + " —";
    }

    public class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context) : base(context) { }
    }

    /// <summary>Shows its preference screen as a list (android:id/list): one row per preference; tapping a check box row toggles and stores it.</summary>
    public class PreferenceFragment : Fragment
    {
        PreferenceScreen screen;
        ListView list;

        public PreferenceFragment() { }

        public PreferenceScreen PreferenceScreen
        {
            get => screen;
            set { screen = value; Bind(); }
        }

        public void AddPreferencesFromResource(int preferencesResId)
        {
            // Layout resources are accepted as well as Xml ones in this stub; Android's
            // addPreferencesFromResource takes an XML resource.
            var kind = Android.Views.ResourceNames.NameOf("Xml", preferencesResId) != null ? "Xml" : "Layout";
            var name = Android.Views.ResourceNames.NameOf(kind, preferencesResId) ?? throw new ArgumentException("no preferences resource " + preferencesResId);
            var root = Android.Views.ResourceNames.LoadXml(kind.ToLowerInvariant(), name);
            var context = (Context)Activity ?? Application.Context;
            screen ??= new PreferenceScreen(context);
            foreach (var e in root.Elements()) screen.AddPreference(Read(e, context));
            Bind();
        }

        public Preference FindPreference(string key) => screen?.FindPreference(key);

        static Preference Read(XElement e, Context context)
        {
            string A(string n) => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == n);
            // SwitchPreference is built as a CheckBoxPreference, so it passes an
            // is-CheckBoxPreference test that fails on Android, and every other element, such as
            // ListPreference, becomes a plain Preference with no dialog.
            Preference p = e.Name.LocalName switch
            {
                "PreferenceCategory" => new PreferenceCategory(context),
                "PreferenceScreen" => new PreferenceScreen(context),
                "CheckBoxPreference" or "SwitchPreference" => new CheckBoxPreference(context),
                _ => new Preference(context),
            };
            p.Key = A("key");
            p.Title = Text(A("title"), context);
            p.Summary = Text(A("summary"), context);
            p.defaultValue = A("defaultValue");
            if (A("enabled") == "false") p.Enabled = false;
            if (p is PreferenceGroup g) foreach (var c in e.Elements()) g.AddPreference(Read(c, context));
            return p;
        }

        static string Text(string value, Context context) =>
            value != null && value.StartsWith("@string/") ? context.GetString(Android.Views.ResourceNames.Resolve(value)) : value;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new ListView(Activity) { Id = Android.Resource.Id.List };

        internal override void AfterCreateView(View view)
        {
            list = view as ListView ?? view?.FindViewById(Android.Resource.Id.List) as ListView;
            if (list == null) return;
            list.ItemClick += (s, e) =>
            {
                var rows = (list.Adapter as RowsAdapter)?.Rows;
                if (rows == null || e.Position >= rows.Count || !rows[e.Position].Enabled) return;
                rows[e.Position].Click();
                ((RowsAdapter)list.Adapter).NotifyDataSetChanged();
            };
            Bind();
        }

        internal override void AfterDestroyView() { list = null; }

        /// <summary>
        /// Every preference, including category and nested screen entries and their children,
        /// becomes one flat row, whereas Android shows a nested PreferenceScreen as a single row
        /// that opens its own screen.
        /// </summary>
        void Bind()
        {
            if (list != null) list.Adapter = new RowsAdapter(Activity, screen?.Flatten().ToList() ?? new List<Preference>());
        }

        sealed class RowsAdapter : BaseAdapter
        {
            readonly Context context;
            internal readonly List<Preference> Rows;
            public RowsAdapter(Context context, List<Preference> rows) { this.context = context; Rows = rows; }
            public override int Count => Rows.Count;
            public override Java.Lang.Object GetItem(int position) => Rows[position];
            public override long GetItemId(int position) => position;
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var p = Rows[position];
                if (p is CheckBoxPreference c) return new CheckedTextView(context) { Text = p.Title, Checked = c.Checked, Enabled = p.Enabled };
                return new TextView(context) { Text = p.Summary == null ? p.Title : p.Title + ": " + p.Summary, Enabled = p.Enabled };
            }
        }
    }
}
