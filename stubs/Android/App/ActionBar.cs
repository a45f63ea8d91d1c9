// Stand-in for the Android SDK (Mono.Android): Android.App.ActionBar, a plain object holding the bar's state (title, tabs, list navigation, custom view).
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Imitates Android's ActionBar as a plain state holder: display flags, custom view, list
    /// navigation and tabs are stored, and tab or list selection calls the listeners, with tab
    /// callbacks sharing one fragment transaction that is committed only when non-empty.
    /// </summary>
    [Flags]
    public enum ActionBarDisplayOptions { ShowHome = 2, HomeAsUp = 4, ShowTitle = 8, ShowCustom = 16 }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Tab> tabs = new List<Tab>();
        ActionBarNavigationMode mode;
        int selectedNavigationIndex = -1;

        internal ActionBar(Activity activity) { this.activity = activity; }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public int Icon { get; private set; }
        public bool IsShowing { get; private set; } = true;
        public bool HomeButtonEnabled { get; private set; }
        public ActionBarDisplayOptions DisplayOptions { get; set; } = ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.ShowTitle;
        public View CustomView { get; private set; }
        public ISpinnerAdapter NavigationAdapter { get; private set; }
        public IOnNavigationListener NavigationListener { get; private set; }
        public IList<Tab> Tabs => tabs.AsReadOnly();
        public int TabCount => tabs.Count;
        public Tab SelectedTab { get; private set; }
        public int SelectedNavigationIndex => mode == ActionBarNavigationMode.Tabs ? SelectedTab?.Position ?? -1 : mode == ActionBarNavigationMode.List ? selectedNavigationIndex : -1;

        public ActionBarNavigationMode NavigationMode
        {
            get => mode;
            set
            {
                if (mode == value) return;
                if (mode == ActionBarNavigationMode.Tabs && SelectedTab != null) Dispatch(SelectedTab, (l, t, ft) => l.OnTabUnselected(t, ft));
                var old = mode;
                mode = value;
                if (value == ActionBarNavigationMode.Tabs && SelectedTab != null) Dispatch(SelectedTab, (l, t, ft) => l.OnTabSelected(t, ft));
                if (value == ActionBarNavigationMode.List && NavigationAdapter != null && NavigationAdapter.Count > 0)
                    SetSelectedNavigationItem(Math.Max(0, selectedNavigationIndex));
            }
        }
        public void SetIcon(int resId) => Icon = resId;
        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
        /// <summary>
        /// Show and Hide only flip IsShowing here, while Android also shows or hides the bar on
        /// screen.
        /// </summary>
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
        public void SetDisplayOptions(ActionBarDisplayOptions options, ActionBarDisplayOptions mask) => DisplayOptions = (DisplayOptions & ~mask) | (options & mask);
        void Flag(ActionBarDisplayOptions flag, bool on) => DisplayOptions = on ? DisplayOptions | flag : DisplayOptions & ~flag;
        public void SetDisplayShowTitleEnabled(bool showTitle) => Flag(ActionBarDisplayOptions.ShowTitle, showTitle);
        public void SetDisplayShowHomeEnabled(bool showHome) => Flag(ActionBarDisplayOptions.ShowHome, showHome);
        public void SetDisplayShowCustomEnabled(bool showCustom) => Flag(ActionBarDisplayOptions.ShowCustom, showCustom);

        public void SetCustomView(int resId) => SetCustomView(LayoutInflater.From(activity).Inflate(resId, null));
        public void SetCustomView(View view) => SetCustomView(view, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        public void SetCustomView(View view, LayoutParams layoutParams)
        {
            if (view != null) view.LayoutParameters = layoutParams;
            CustomView = view;
        }

        // List navigation: the adapter's rows and the callback told of each selection.
        public void SetListNavigationCallbacks(ISpinnerAdapter adapter, IOnNavigationListener callback)
        {
            NavigationAdapter = adapter;
            NavigationListener = callback;
            selectedNavigationIndex = -1;
            if (mode == ActionBarNavigationMode.List && adapter != null && adapter.Count > 0) SetSelectedNavigationItem(0);
        }

        public void SetSelectedNavigationItem(int position)
        {
            if (mode == ActionBarNavigationMode.Tabs) { SelectTab(tabs[position]); return; }
            if (mode != ActionBarNavigationMode.List) throw new InvalidOperationException("setSelectedNavigationItem not valid for current navigation mode");
            if (selectedNavigationIndex == position) return;
            selectedNavigationIndex = position;
            var listener = NavigationListener;
            var adapter = NavigationAdapter;
            if (listener != null) Device.Post(() => { if (selectedNavigationIndex == position) listener.OnNavigationItemSelected(position, adapter.GetItemId(position)); });
        }

        // Tabs
        public Tab NewTab() => new Tab(this);
        public void AddTab(Tab tab, bool setSelected) => AddTab(tab, tabs.Count, setSelected);
        public void AddTab(Tab tab, int position, bool setSelected)
        {
            tabs.Insert(position, tab);
            if (setSelected) SelectTab(tab);
        }
        public void RemoveAllTabs()
        {
            if (SelectedTab != null && mode == ActionBarNavigationMode.Tabs) Dispatch(SelectedTab, (l, t, ft) => l.OnTabUnselected(t, ft));
            SelectedTab = null;
            tabs.Clear();
        }
        /// <summary>
        /// An index out of range gives null in this stub, whereas Android's getTabAt throws.
        /// </summary>
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public void SelectTab(Tab tab)
        {
            if (mode != ActionBarNavigationMode.Tabs) { SelectedTab = tab; return; }
            var old = SelectedTab;
            if (old == tab)
            {
                if (tab != null) Dispatch(tab, (l, t, ft) => l.OnTabReselected(t, ft));
                return;
            }
            SelectedTab = tab;
            var ft = activity.FragmentManager.BeginTransaction();
            if (old != null) Raise(old, ft, (l, t, f) => l.OnTabUnselected(t, f));
            if (tab != null) Raise(tab, ft, (l, t, f) => l.OnTabSelected(t, f));
            if (!ft.IsEmpty) ft.Commit();
        }

        void Dispatch(Tab tab, Action<ITabListener, Tab, FragmentTransaction> call)
        {
            var ft = activity.FragmentManager.BeginTransaction();
            Raise(tab, ft, call);
            if (!ft.IsEmpty) ft.Commit();
        }

        /// <summary>
        /// A tab without a listener is skipped here, while Android refuses such a tab when it is
        /// added, throwing IllegalStateException.
        /// </summary>
        static void Raise(Tab tab, FragmentTransaction ft, Action<ITabListener, Tab, FragmentTransaction> call)
        {
            if (tab.Listener != null) call(tab.Listener, tab, ft);
        }

        public interface ITabListener
        {
            void OnTabReselected(Tab tab, FragmentTransaction ft);
            void OnTabSelected(Tab tab, FragmentTransaction ft);
            void OnTabUnselected(Tab tab, FragmentTransaction ft);
        }

        public interface IOnNavigationListener
        {
            bool OnNavigationItemSelected(int itemPosition, long itemId);
        }

        public class Tab : Java.Lang.Object
        {
            readonly ActionBar bar;
            internal Tab(ActionBar bar) { this.bar = bar; }
            public string Text { get; set; }
            public Java.Lang.Object Tag { get; set; }
            public ITabListener Listener { get; private set; }
            public int Position => bar.tabs.IndexOf(this);
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetTag(Java.Lang.Object obj) { Tag = obj; return this; }
            public Tab SetTabListener(ITabListener listener) { Listener = listener; return this; }
            public void Select() => bar.SelectTab(this);
        }

        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
