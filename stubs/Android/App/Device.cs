// Stand-in for the Android SDK (Mono.Android): the host state of the device (UI loop, data folder, screen) the launcher and tests drive.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;

namespace Android.App
{
    public static class Device
    {
        static readonly object gate = new object();
        static readonly LinkedList<Action> queue = new LinkedList<Action>();
        static readonly List<(DateTime due, Action action, object token)> delayed = new List<(DateTime, Action, object)>();
        static string dataDir;
        internal static int UiThreadId = -1;

        /// <summary>Folder for preferences and app files.</summary>
        public static string DataDir
        {
            get { if (dataDir == null) DataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vinmobile-device"); return dataDir; }
            set { dataDir = value; if (value != null) System.IO.Directory.CreateDirectory(value); }
        }
        /// <summary>Values seeded into every preference set when it is first opened.</summary>
        public static Dictionary<string, string> Prefs { get; } = new Dictionary<string, string>();
        public static Activity Current { get; internal set; }
        public static Application App { get; internal set; }
        public static List<object> Shown { get; } = new List<object>();
        public static List<Intent> SentIntents { get; } = new List<Intent>();
        public static List<Exception> Errors { get; } = new List<Exception>();
        /// <summary>The app's Resource class (found by name "VinMobileA.Resource" when unset).</summary>
        public static Type ResourceType { get; set; }
        /// <summary>Folder holding Resources/ and AndroidManifest.xml (the app's output folder by default).</summary>
        public static string AppDir { get; set; } = AppContext.BaseDirectory;
        public static int QuietMilliseconds { get; set; } = 400;
        public static int TimeoutMilliseconds { get; set; } = 30000;
        public static SynchronizationContext Context { get; private set; } = new UiContext();
        /// <summary>Network state ConnectivityManager reports.</summary>
        public static bool Connected { get; set; } = true;
        public static bool Wifi { get; set; } = true;
        public static Android.Locations.Location Location { get; set; }
        /// <summary>PackageManager.HasSystemFeature answers from this set.</summary>
        public static HashSet<string> Features { get; } = new HashSet<string> { Android.Content.PM.PackageManager.FeatureCamera, Android.Content.PM.PackageManager.FeatureCameraFront, Android.Content.PM.PackageManager.FeatureTelephony };

        /// <summary>The current activity's options menu (null before it is built).</summary>
        public static Android.Views.IMenu Menu => Current?.optionsMenu;
        /// <summary>The current activity's content view root.</summary>
        public static Android.Views.View RootView => Current?.ContentView;

        /// <summary>Selects an options-menu item (or Android.Resource.Id.Home for the action bar's home button) as a tap would.</summary>
        public static bool SelectMenuItem(int itemId)
        {
            var a = Current ?? throw new InvalidOperationException("no activity");
            var item = a.optionsMenu?.FindItem(itemId) ?? new Android.Views.MenuItem { ItemId = itemId };
            if (!item.IsVisible || !item.IsEnabled) return false;
            return a.OnMenuItemSelected(0, item);
        }

        /// <summary>The back key: from another app back to the stopped current activity, else the topmost dialog is cancelled, else the current activity's OnBackPressed.</summary>
        public static void Back()
        {
            if (Current != null && !Current.started && !Current.finished) { Current.DoRestart(); Current.DoResume(); return; }
            for (int i = Shown.Count - 1; i >= 0; i--)
                if (Shown[i] is Dialog d) { d.OnBackPressed(); return; }
            Current?.OnBackPressed();
        }

        /// <summary>Answers an intent the app started for a result outside itself (camera, gallery ...).</summary>
        public static void AnswerIntent(Intent sent, Result resultCode, Intent data)
        {
            if (!ActivityHost.ExternalRequests.TryGetValue(sent, out var r)) return;
            ActivityHost.ExternalRequests.Remove(sent);
            Post(() => { r.activity.DoRestart(); r.activity.DoActivityResult(r.code, resultCode, data, r.fragment); r.activity.DoResume(); });
        }

        /// <summary>A broadcast from the system (connectivity change, boot ...).</summary>
        public static void SendBroadcast(Intent intent) => Android.Content.BroadcastHost.Send(App ?? (Context)Current, intent);

        internal static bool NoHistory(Type activityType) =>
            activityType.GetCustomAttributes(typeof(ActivityAttribute), false) is ActivityAttribute[] a && a.Length > 0 && a[0].NoHistory;

        /// <summary>The app's [Activity(MainLauncher = true)] class in the given assembly.</summary>
        public static Type FindMainLauncher(System.Reflection.Assembly appAssembly)
        {
            foreach (var t in appAssembly.GetTypes())
                if (t.GetCustomAttributes(typeof(ActivityAttribute), false) is ActivityAttribute[] a && a.Length > 0 && a[0].MainLauncher) return t;
            return null;
        }

        /// <summary>The app's [Application] class in the given assembly.</summary>
        public static Type FindApplication(System.Reflection.Assembly appAssembly)
        {
            foreach (var t in appAssembly.GetTypes())
                if (t.IsDefined(typeof(ApplicationAttribute), false) && typeof(Application).IsAssignableFrom(t)) return t;
            return null;
        }

        public static void Post(Action action) { lock (gate) { queue.AddLast(action); Monitor.PulseAll(gate); } }
        public static void PostDelayed(Action action, long delayMillis, object token = null)
        {
            lock (gate) { delayed.Add((DateTime.UtcNow.AddMilliseconds(delayMillis), action, token)); Monitor.PulseAll(gate); }
        }
        public static bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThreadId;

        /// <summary>Runs queued work on the calling thread until nothing is queued or due and no posts arrive for a quiet period.</summary>
        public static void RunUntilIdle() => RunUntilIdle(TimeoutMilliseconds);

        public static void RunUntilIdle(int timeoutMilliseconds)
        {
            var old = SynchronizationContext.Current;
            int oldId = UiThreadId;
            UiThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            try
            {
                while (DateTime.UtcNow < deadline)
                {
                    Action next = null;
                    lock (gate)
                    {
                        var now = DateTime.UtcNow;
                        int due = delayed.FindIndex(d => d.due <= now);
                        if (due >= 0) { next = delayed[due].action; delayed.RemoveAt(due); }
                        else if (queue.Count > 0) { next = queue.First.Value; queue.RemoveFirst(); }
                        else
                        {
                            DateTime wake = now.AddMilliseconds(QuietMilliseconds);
                            bool timerPending = false;
                            foreach (var d in delayed) if (d.due < deadline) { timerPending = true; if (d.due < wake) wake = d.due; }
                            if (wake > deadline) wake = deadline;
                            Monitor.Wait(gate, wake - now > TimeSpan.Zero ? wake - now : TimeSpan.Zero);
                            if (queue.Count == 0 && !timerPending && !delayed.Exists(d => d.due <= DateTime.UtcNow)) return;
                            continue;
                        }
                    }
                    try { next(); }
                    catch (Exception e) { Errors.Add(e); Console.Error.WriteLine("UI thread: " + e); }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
                UiThreadId = oldId;
            }
        }

        /// <summary>Starts the app: creates the Application, runs its OnCreate, then starts the launcher activity.</summary>
        public static Activity Launch(Type applicationType, Type activityType)
        {
            Post(() =>
            {
                var app = applicationType != null ? (Application)Create(applicationType) : new Application();
                App = app;
                Application.Context = app;
                app.OnCreate();
                if (activityType != null) ActivityHost.Launch(new Intent(app, activityType), null, null, -1);
            });
            RunUntilIdle();
            return Current;
        }

        internal static object Create(Type t)
        {
            var c = t.GetConstructor(Type.EmptyTypes);
            if (c != null) return c.Invoke(null);
            foreach (var ctor in t.GetConstructors(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
            {
                var ps = ctor.GetParameters();
                if (ps.Length == 2 && ps[0].ParameterType == typeof(IntPtr))
                    return ctor.Invoke(new object[] { IntPtr.Zero, Activator.CreateInstance(ps[1].ParameterType) });
            }
            return Activator.CreateInstance(t, true);
        }

        /// <summary>Clears the host state (between tests).</summary>
        public static void Reset()
        {
            lock (gate) { queue.Clear(); delayed.Clear(); }
            Context = new UiContext();
            Current = null; App = null; Application.Context = null;
            Shown.Clear(); SentIntents.Clear(); Errors.Clear();
            ActivityHost.Stack.Clear();
            ActivityHost.ExternalRequests.Clear();
            SharedPreferences.Cache.Clear();
            Android.Content.ServiceHost.Reset();
            Android.Content.BroadcastHost.Reset();
        }

        /// <summary>async void methods started on the UI thread since the last reset that have not finished yet (awaiting work or an answer).</summary>
        public static int PendingOperations => Volatile.Read(ref ((UiContext)Context).pending);

        // One per start of the app, so work left from an earlier start does not count in this one's.
        sealed class UiContext : SynchronizationContext
        {
            internal int pending;
            public override void OperationStarted() => Interlocked.Increment(ref pending);
            public override void OperationCompleted() => Interlocked.Decrement(ref pending);
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Device.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
