// Stand-in for the Android SDK (Mono.Android): Android.App fragments (Fragment, FragmentManager, FragmentTransaction, DialogFragment, ListFragment) with Android's lifecycle order.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        internal int state = FragmentManager.Initializing;
        internal FragmentManager manager;
        internal int containerId;
        internal bool added, hidden, removing, inBackStack, hasMenu;
        internal ViewGroup container;
        FragmentManager childManager;
        internal FragmentManager ChildIfAny => childManager;

        public Fragment() { }
        /// <summary>
        /// Both arguments are ignored in this stub, unlike Mono.Android, where this constructor
        /// wraps an existing Java object handle.
        /// </summary>
        public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public View View { get; private set; }
        public bool IsAdded => added && Activity != null;
        public FragmentManager FragmentManager => manager;
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        /// <summary>
        /// A fragment without an activity falls back to the application's or the system's resources
        /// in this stub, unlike Android, which throws IllegalStateException when the fragment is
        /// not attached.
        /// </summary>
        public Resources Resources => (Activity ?? Application.Context)?.Resources ?? Resources.System;

        public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }
        public void SetHasOptionsMenu(bool hasMenu)
        {
            if (this.hasMenu == hasMenu) return;
            this.hasMenu = hasMenu;
            if (IsAdded && !hidden) Activity.InvalidateOptionsMenu();
        }
        public void StartActivity(Intent intent) => ActivityHost.Start(intent, Activity, null, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => ActivityHost.Start(intent, Activity, this, requestCode);

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // Moves the fragment up or down its lifecycle, one state at a time, as Android does.
        internal void MoveTo(int target)
        {
            while (state < target)
            {
                switch (state)
                {
                    case FragmentManager.Initializing:
                        if (Activity == null) { Activity = manager.activity; OnAttach(Activity); Activity.OnAttachFragment(this); }
                        state = FragmentManager.Created;
                        // OnCreate, OnCreateView, OnViewCreated and OnActivityCreated always get a
                        // null bundle in this stub, unlike Android, which passes the state saved
                        // by OnSaveInstanceState when a fragment is recreated.
                        OnCreate(null);
                        break;
                    case FragmentManager.Created:
                        state = FragmentManager.ActivityCreated;
                        CreateView();
                        OnActivityCreated(null);
                        AfterActivityCreated();
                        childManager?.MoveAll(FragmentManager.ActivityCreated);
                        if (View != null && savedViewState != null) RestoreViewState(View);
                        savedViewState = null;
                        break;
                    case FragmentManager.ActivityCreated:
                        state = FragmentManager.Started;
                        OnStart();
                        AfterStart();
                        childManager?.MoveAll(FragmentManager.Started);
                        break;
                    case FragmentManager.Started:
                        state = FragmentManager.Resumed;
                        OnResume();
                        childManager?.MoveAll(FragmentManager.Resumed);
                        break;
                }
            }
            while (state > target)
            {
                switch (state)
                {
                    case FragmentManager.Resumed:
                        childManager?.MoveAll(FragmentManager.Started);
                        state = FragmentManager.Started;
                        OnPause();
                        break;
                    case FragmentManager.Started:
                        childManager?.MoveAll(FragmentManager.ActivityCreated);
                        state = FragmentManager.ActivityCreated;
                        BeforeStop();
                        OnStop();
                        break;
                    case FragmentManager.ActivityCreated:
                        childManager?.MoveAll(FragmentManager.Created);
                        state = FragmentManager.Created;
                        DestroyView();
                        break;
                    case FragmentManager.Created:
                        childManager?.MoveAll(FragmentManager.Initializing);
                        state = FragmentManager.Initializing;
                        OnDestroy();
                        OnDetach();
                        Activity = null;
                        break;
                }
            }
        }

        void CreateView()
        {
            container = null;
            if (containerId != 0)
            {
                container = (manager.parent?.View ?? manager.activity.ContentView).FindViewById(containerId) as ViewGroup
                    ?? throw new InvalidOperationException("No view found for id " + containerId + " (" + Android.Views.ResourceNames.IdName(containerId) + ") for fragment " + GetType().Name);
            }
            View = PerformCreateView(LayoutInflater.From(Activity), container);
            if (View != null)
            {
                if (container != null) container.AddView(View);
                if (hidden) View.Visibility = ViewStates.Gone;
                AfterCreateView(View);
                OnViewCreated(View, null);
            }
        }

        internal virtual void AfterCreateView(View view) { }
        internal virtual void AfterActivityCreated() { }
        internal virtual void AfterStart() { }
        internal virtual void BeforeStop() { }
        internal virtual void AfterDestroyView() { }
        internal virtual View PerformCreateView(LayoutInflater inflater, ViewGroup container) => OnCreateView(inflater, container, null);

        // As Android does, the views with ids keep their typed text, checked state and selection while the
        // fragment's view is gone (on the back stack), and get them back after OnActivityCreated.
        Dictionary<int, object> savedViewState;

        void SaveViewState(View v)
        {
            // Only EditText text, CompoundButton checked state and Spinner selection are kept
            // here, unlike Android, which saves the state of every view with an id, such as scroll
            // positions.
            if (v.Id != -1 && v is EditText e) savedViewState[v.Id] = e.Text;
            else if (v.Id != -1 && v is CompoundButton c) savedViewState[v.Id] = c.Checked;
            else if (v.Id != -1 && v is Spinner s) savedViewState[v.Id] = s.SelectedItemPosition;
            if (v is ViewGroup g && !(v is AdapterView)) for (int i = 0; i < g.ChildCount; i++) SaveViewState(g.GetChildAt(i));
        }

        void RestoreViewState(View v)
        {
            if (savedViewState.TryGetValue(v.Id, out var value))
            {
                if (v is EditText e && value is string text) e.Text = text;
                else if (v is CompoundButton c && value is bool isChecked) c.Checked = isChecked;
                else if (v is Spinner s && value is int position) s.SetSelection(position);
            }
            if (v is ViewGroup g && !(v is AdapterView)) for (int i = 0; i < g.ChildCount; i++) RestoreViewState(g.GetChildAt(i));
        }

        void DestroyView()
        {
            if (View != null && savedViewState == null) { savedViewState = new Dictionary<int, object>(); SaveViewState(View); }
            OnDestroyView();
            if (View != null && View.Parent is ViewGroup parent) parent.RemoveView(View);
            View = null;
            container = null;
            AfterDestroyView();
        }
    }

    [Flags]
    public enum PopBackStackFlags { None = 0, Inclusive = 1 }

    public class FragmentManager : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;

        internal readonly Activity activity;
        internal readonly Fragment parent;
        internal readonly List<Fragment> active = new List<Fragment>();
        readonly List<Action> pending = new List<Action>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        bool executing, scheduled;
        int nextIndex;

        internal FragmentManager(Activity activity, Fragment parent = null) { this.activity = activity; this.parent = parent; }

        public event EventHandler BackStackChanged;
        public interface IOnBackStackChangedListener { void OnBackStackChanged(); }
        readonly List<IOnBackStackChangedListener> listeners = new List<IOnBackStackChangedListener>();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) =>
            active.LastOrDefault(f => f.added && f.Tag == tag) ?? active.LastOrDefault(f => f.Tag == tag);
        public Fragment FindFragmentById(int id) =>
            active.LastOrDefault(f => f.added && f.containerId == id) ?? active.LastOrDefault(f => f.containerId == id);

        int TargetState => parent != null ? Math.Min(parent.state, activity.State) : activity.State;

        internal void MoveAll(int state)
        {
            foreach (var f in active.ToList())
                if (f.added) f.MoveTo(state);
        }

        /// <summary>
        /// The allowStateLoss argument is ignored and no check for saved state is made here, unlike
        /// Android, where Commit after the activity's state is saved throws IllegalStateException
        /// and CommitAllowingStateLoss does not.
        /// </summary>
        internal int Enqueue(FragmentTransaction t, bool allowStateLoss)
        {
            if (t.committed) throw new InvalidOperationException("commit already called");
            t.committed = true;
            t.Index = t.addToBackStack ? nextIndex++ : -1;
            Schedule(() =>
            {
                Run(t, false);
                if (t.addToBackStack) { backStack.Add(t); NotifyBackStack(); }
            });
            return t.Index;
        }

        void Schedule(Action action)
        {
            pending.Add(action);
            if (!scheduled)
            {
                scheduled = true;
                Device.Post(() => { scheduled = false; ExecutePendingTransactions(); });
            }
        }

        public bool ExecutePendingTransactions()
        {
            if (executing) return false;
            bool any = false;
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    var next = pending[0];
                    pending.RemoveAt(0);
                    next();
                    any = true;
                }
            }
            finally { executing = false; }
            return any;
        }

        void NotifyBackStack()
        {
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            foreach (var l in listeners.ToList()) l.OnBackStackChanged();
        }

        internal void Run(FragmentTransaction t, bool reverse)
        {
            var ops = reverse ? Enumerable.Reverse(t.ops).ToList() : t.ops;
            bool menuChanged = false;
            foreach (var op in ops)
            {
                var f = op.fragment;
                switch (reverse ? Inverse(op.kind) : op.kind)
                {
                    case OpKind.Add:
                        AddFragment(f, op.containerId, op.tag);
                        break;
                    case OpKind.Replace:
                        foreach (var old in active.Where(x => x.added && x.containerId == op.containerId && x != f).ToList())
                        {
                            op.removed.Add(old);
                            menuChanged |= old.hasMenu;
                            RemoveFragment(old, !reverse && t.addToBackStack);
                        }
                        AddFragment(f, op.containerId, op.tag);
                        break;
                    case OpKind.Remove:
                        RemoveFragment(f, !reverse && t.addToBackStack);
                        break;
                    case OpKind.Show:
                    case OpKind.Hide:
                        bool hide = (reverse ? Inverse(op.kind) : op.kind) == OpKind.Hide;
                        if (f.hidden != hide)
                        {
                            f.hidden = hide;
                            if (f.View != null) f.View.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
                            f.OnHiddenChanged(hide);
                        }
                        break;
                    case OpKind.Detach:
                        if (f.added) { f.added = false; f.MoveTo(Math.Min(f.state, Created)); }
                        break;
                    case OpKind.Attach:
                        if (!f.added) { f.added = true; f.MoveTo(TargetState); }
                        break;
                }
                if (reverse && op.kind == OpKind.Replace)
                    foreach (var old in op.removed) { AddFragment(old, old.containerId, old.Tag); menuChanged |= old.hasMenu; }
                if (reverse && op.kind == OpKind.Replace) op.removed.Clear();
                menuChanged |= f.hasMenu;
            }
            if (menuChanged) activity.InvalidateOptionsMenu();
        }

        static OpKind Inverse(OpKind k) => k switch
        {
            OpKind.Add => OpKind.Remove, OpKind.Remove => OpKind.Add, OpKind.Replace => OpKind.Remove,
            OpKind.Show => OpKind.Hide, OpKind.Hide => OpKind.Show, OpKind.Attach => OpKind.Detach, OpKind.Detach => OpKind.Attach, _ => k,
        };

        void AddFragment(Fragment f, int containerId, string tag)
        {
            if (f.added && active.Contains(f)) return;
            if (f.manager != null && f.manager != this) throw new InvalidOperationException("Fragment already added to another manager");
            f.manager = this;
            if (containerId != 0) f.containerId = containerId;
            if (tag != null) f.Tag = tag;
            f.added = true;
            f.removing = false;
            f.inBackStack = false;
            active.Remove(f);
            active.Add(f);
            f.MoveTo(TargetState);
        }

        void RemoveFragment(Fragment f, bool keep)
        {
            if (!active.Contains(f)) return;
            f.removing = true;
            f.added = false;
            if (keep)
            {
                f.inBackStack = true;
                f.MoveTo(Math.Min(f.state, Created));
            }
            else
            {
                f.MoveTo(Initializing);
                active.Remove(f);
                f.manager = null;
            }
            f.removing = false;
        }

        public void PopBackStack() => Schedule(() => PopState(null, PopBackStackFlags.None));
        public void PopBackStack(string name, PopBackStackFlags flags) => Schedule(() => PopState(name, flags));
        public bool PopBackStackImmediate() => PopBackStackImmediate(null, PopBackStackFlags.None);

        public bool PopBackStackImmediate(string name, PopBackStackFlags flags)
        {
            ExecutePendingTransactions();
            return PopState(name, flags);
        }

        bool PopState(string name, PopBackStackFlags flags)
        {
            if (backStack.Count == 0) return false;
            int stop;
            if (name == null && flags == PopBackStackFlags.None) stop = backStack.Count - 1;
            else if (name == null) stop = 0;
            else
            {
                stop = backStack.FindLastIndex(t => t.Name == name);
                if (stop < 0) return false;
                if ((flags & PopBackStackFlags.Inclusive) != 0) while (stop > 0 && backStack[stop - 1].Name == name) stop--;
                else stop++;
            }
            return PopTo(stop);
        }

        bool PopTo(int stop)
        {
            if (stop >= backStack.Count) return false;
            while (backStack.Count > stop)
            {
                var t = backStack[backStack.Count - 1];
                backStack.RemoveAt(backStack.Count - 1);
                Run(t, true);
                foreach (var f in active.Where(x => !x.added && x.inBackStack && !backStack.Any(b => b.ops.Any(o => o.fragment == x || o.removed.Contains(x)))).ToList())
                {
                    f.MoveTo(Initializing);
                    active.Remove(f);
                    f.manager = null;
                }
            }
            NotifyBackStack();
            return true;
        }

        internal void DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            foreach (var f in active.Where(x => x.added && !x.hidden && x.state >= Created).ToList())
            {
                if (f.hasMenu) f.OnCreateOptionsMenu(menu, inflater);
                f.ChildIfAny?.DispatchCreateOptionsMenu(menu, inflater);
            }
        }
        internal void DispatchPrepareOptionsMenu(IMenu menu)
        {
            foreach (var f in active.Where(x => x.added && !x.hidden && x.state >= Created).ToList())
            {
                if (f.hasMenu) f.OnPrepareOptionsMenu(menu);
                f.ChildIfAny?.DispatchPrepareOptionsMenu(menu);
            }
        }
        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (var f in active.Where(x => x.added && !x.hidden).ToList())
            {
                if (f.hasMenu && f.OnOptionsItemSelected(item)) return true;
                if (f.ChildIfAny?.DispatchOptionsItemSelected(item) == true) return true;
            }
            return false;
        }
    }

    internal enum OpKind { Add, Replace, Remove, Show, Hide, Attach, Detach }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal sealed class OpRec { public OpKind kind; public Fragment fragment; public int containerId; public string tag; public readonly List<Fragment> removed = new List<Fragment>(); }
        readonly FragmentManager manager;
        internal readonly List<OpRec> ops = new List<OpRec>();
        internal bool addToBackStack, committed;
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public string Name { get; private set; }
        public int Index { get; internal set; } = -1;
        public bool IsEmpty => ops.Count == 0;

        FragmentTransaction Op(OpKind kind, Fragment f, int containerId = 0, string tag = null)
        {
            if (f == null) throw new ArgumentNullException(nameof(f));
            ops.Add(new OpRec { kind = kind, fragment = f, containerId = containerId, tag = tag });
            return this;
        }
        public FragmentTransaction Add(Fragment fragment, string tag) => Op(OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(OpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(OpKind.Replace, fragment, containerViewId);
        public FragmentTransaction Remove(Fragment fragment) => Op(OpKind.Remove, fragment);
        public FragmentTransaction AddToBackStack(string name) { addToBackStack = true; Name = name; return this; }
        /// <summary>
        /// The animation ids are ignored in this stub, unlike Android, which plays them as
        /// fragments enter and leave their container.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public int Commit() => manager.Enqueue(this, false);
        public int CommitAllowingStateLoss() => manager.Enqueue(this, true);
    }
}
