// Stand-in for the Android SDK (Mono.Android): Android.App.Activity and its lifecycle as run by the host.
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
    /// <summary>
    /// Imitates Android's Activity and the system's activity stack: ActivityHost posts launches and
    /// finishes through Device, and the Do methods run the lifecycle callbacks and move attached
    /// fragments to matching states, with flags guarding each step so repeated calls do nothing.
    /// </summary>
    public enum Result { Canceled = 0, Ok = -1}

    public class Activity : ContextThemeWrapper
    {
        internal Intent intent;
        internal bool finished, destroyed, resumed, started, created;
        internal Activity caller;
        internal Fragment callerFragment;
        internal int requestCode = -1;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal readonly FrameLayout content;
        internal MenuBuilder optionsMenu;
        bool menuPending;
        FragmentManager fragmentManager;
        ActionBar actionBar;
        Window window;

        public Activity()
        {
            content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
        }
        public Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this() { }

        public virtual Intent Intent { get => intent; set => intent = value; }
        public virtual FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
        public virtual ActionBar ActionBar => actionBar ??= new ActionBar(this);
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public virtual IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public virtual Window Window { get { if (window == null) { window = new Window(this); window.SetContentView(content); } return window; } }
        /// <summary>The content view's root (android:id/content).</summary>
        public View ContentView => content;

        /// <summary>
        /// Nothing checks that overrides call base.OnCreate, whereas Android throws
        /// SuperNotCalledException when they do not.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnAttachFragment(Fragment fragment) { }

        internal void DoCreate(Bundle state)
        {
            OnCreate(state);
            created = true;
            if (!finished) { OnPostCreate(state); FragmentManager.MoveAll(FragmentManager.ActivityCreated); }
        }
        // As Android's performStart: transactions committed in OnCreate run before OnStart.
        internal void DoStart() { if (!started) { started = true; FragmentManager.ExecutePendingTransactions(); OnStart(); FragmentManager.MoveAll(FragmentManager.Started); } }
        internal void DoRestart() { if (!started) { OnRestart(); DoStart(); } }
        internal void DoResume()
        {
            if (resumed) return;
            resumed = true;
            OnResume();
            FragmentManager.MoveAll(FragmentManager.Resumed);
            OnPostResume();
            if (optionsMenu == null) BuildOptionsMenu();
        }
        internal void DoPause() { if (resumed) { resumed = false; FragmentManager.MoveAll(FragmentManager.Started); OnPause(); } }
        internal void DoStop() { if (started) { started = false; FragmentManager.MoveAll(FragmentManager.ActivityCreated); OnStop(); } }
        internal void DoDestroy() { if (!destroyed) { destroyed = true; FragmentManager.MoveAll(FragmentManager.Initializing); OnDestroy(); } }
        internal int State => destroyed ? FragmentManager.Initializing : resumed ? FragmentManager.Resumed : started ? FragmentManager.Started : created ? FragmentManager.ActivityCreated : FragmentManager.Created;
        internal void DoActivityResult(int request, Result result, Intent data, Fragment fragment)
        {
            if (fragment != null) fragment.OnActivityResult(request, result, data);
            else OnActivityResult(request, result, data);
        }
        internal void DoNewIntent(Intent i) { intent = i; OnNewIntent(i); }

        public virtual void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }
        public virtual View FindViewById(int id) => content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void RunOnUiThread(Action action)
        {
            if (Device.IsUiThread) action(); else Device.Post(action);
        }

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public override void StartActivity(Intent intent) => ActivityHost.Start(intent, this, null, -1);

        public void SetResult(Result resultCode) { this.resultCode = resultCode; resultData = null; }
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }

        public virtual void Finish() { if (!finished) { finished = true; ActivityHost.Finish(this); } }
        public virtual void OnBackPressed()
        {
            if (!FragmentManager.PopBackStackImmediate()) Finish();
        }

        public virtual ISharedPreferences GetPreferences(FileCreationMode mode) => GetSharedPreferences(GetType().Name, mode);

        // Options menu: built when the activity first resumes and again after InvalidateOptionsMenu.
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (OnOptionsItemSelected(item)) return true;
            return FragmentManager.DispatchOptionsItemSelected(item);
        }
        public virtual void InvalidateOptionsMenu()
        {
            if (menuPending) return;
            menuPending = true;
            Device.Post(() => { menuPending = false; if (!destroyed) BuildOptionsMenu(); });
        }
        internal void BuildOptionsMenu()
        {
            var menu = new MenuBuilder();
            bool show = OnCreateOptionsMenu(menu);
            FragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater);
            show &= OnPrepareOptionsMenu(menu);
            FragmentManager.DispatchPrepareOptionsMenu(menu);
            optionsMenu = show ? menu : new MenuBuilder();
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
    }

    /// <summary>The host's activity stack.</summary>
    internal static class ActivityHost
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly Dictionary<Intent, (Activity activity, Fragment fragment, int code)> ExternalRequests = new Dictionary<Intent, (Activity, Fragment, int)>();

        public static void Start(Intent intent, Activity caller, Fragment fragment, int requestCode)
        {
            // An intent without a component is only recorded, and the current activity is paused
            // and stopped; Android would resolve it to another app or throw
            // ActivityNotFoundException.
            if (intent.Component == null)
            {
                Device.SentIntents.Add(intent);
                if (requestCode >= 0 && caller != null) ExternalRequests[intent] = (caller, fragment, requestCode);
                // Another app comes to the front: the current activity is paused and stopped until back or the answer returns.
                Device.Post(() => { Device.Current?.DoPause(); Device.Current?.DoStop(); });
                return;
            }
            Device.Post(() => Launch(intent, caller, fragment, requestCode));
        }

        internal static void Launch(Intent intent, Activity caller, Fragment fragment, int requestCode)
        {
            var previous = Device.Current;
            var existing = Stack.LastOrDefault(x => x.GetType() == intent.Component && !x.finished);
            // Any of these flags reuses the existing instance and calls OnNewIntent, but on
            // Android, ClearTop without SingleTop on a standard activity finishes that instance
            // and creates a new one.
            if (existing != null && (intent.Flags & (ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ReorderToFront | ActivityFlags.SingleTop)) != 0)
            {
                // An existing instance is reused: those above it are finished (ClearTop) or it is moved to the top.
                if ((intent.Flags & ActivityFlags.ClearTop) != 0)
                    foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Reverse().ToList()) { above.finished = true; Remove(above); }
                else if (existing != previous) { previous?.DoPause(); Stack.Remove(existing); Stack.Add(existing); previous?.DoStop(); }
                Device.Current = existing;
                existing.DoPause();
                existing.DoNewIntent(intent);
                existing.DoRestart();
                existing.DoResume();
                return;
            }
            var a = (Activity)Device.Create(intent.Component);
            a.intent = intent;
            a.caller = caller;
            a.callerFragment = fragment;
            a.requestCode = requestCode;
            previous?.DoPause();
            Stack.Add(a);
            Device.Current = a;
            a.DoCreate(null);
            if (a.finished) return;
            a.DoStart();
            a.DoResume();
            if (previous != null)
            {
                previous.DoStop();
                if (previous.intent != null && (previous.intent.Flags & ActivityFlags.NoHistory) != 0 || Device.NoHistory(previous.GetType()))
                    previous.Finish();
            }
        }

        public static void Finish(Activity a)
        {
            Device.Post(() => Remove(a));
        }

        static void Remove(Activity a)
        {
            bool wasCurrent = Device.Current == a;
            a.DoPause();
            Stack.Remove(a);
            Activity next = Stack.Count > 0 ? Stack[Stack.Count - 1] : null;
            if (wasCurrent)
            {
                Device.Current = next;
                if (next != null)
                {
                    // The result arrives before OnRestart here, while Android calls
                    // onActivityResult after onStart, just before onResume.
                    if (a.caller == next && a.requestCode >= 0) next.DoActivityResult(a.requestCode, a.resultCode, a.resultData, a.callerFragment);
                    next.DoRestart();
                    next.DoResume();
                }
            }
            a.DoStop();
            a.DoDestroy();
        }
    }
}
