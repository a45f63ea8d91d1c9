// Stand-in for the Android device: boots the app on the Android stand-in, acts on its screen by view id names and prints what it shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Launcher
{
    public static class DeviceLauncher
    {
        static int intentsShown, errorsShown, httpInFlight;
        static DateTime lastAnswer;
        static int settledOperations;
        static List<(System.Reflection.FieldInfo, object)> startState;

        static DeviceLauncher() { DiagnosticListener.AllListeners.Subscribe(new HttpWatch()); }

        // Counts the HTTP requests in flight (HttpClient's diagnostic events), so the UI is only idle once they are answered.
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this, (name, a, b) => true); }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key.EndsWith("HttpRequestOut.Start")) Interlocked.Increment(ref httpInFlight);
                else if (e.Key.EndsWith("HttpRequestOut.Stop")) { lastAnswer = DateTime.UtcNow; Interlocked.Decrement(ref httpInFlight); }
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        /// <summary>
        /// Runs the UI thread until nothing is queued, no HTTP request is in flight, the last answer is 300 ms old (read and parsed)
        /// and no async handler started since the last idle is still going (one that waits 2 s with nothing happening awaits the user).
        /// </summary>
        public static void RunUntilIdle()
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(Device.TimeoutMilliseconds);
            bool stalled = false;
            while (true)
            {
                Device.RunUntilIdle();
                if (DateTime.UtcNow >= deadline) break;
                if (Volatile.Read(ref httpInFlight) > 0) { SpinWait.SpinUntil(() => Volatile.Read(ref httpInFlight) == 0, Math.Max(0, (int)(deadline - DateTime.UtcNow).TotalMilliseconds)); stalled = false; continue; }
                var wait = (int)(lastAnswer.AddMilliseconds(300) - DateTime.UtcNow).TotalMilliseconds;
                if (wait > 0) { Thread.Sleep(wait); continue; }
                if (Device.PendingOperations <= settledOperations || stalled) break;
                stalled = !SpinWait.SpinUntil(() => Device.PendingOperations <= settledOperations || Volatile.Read(ref httpInFlight) > 0, 2000);
            }
            settledOperations = Device.PendingOperations;
        }

        /// <summary>A fresh start: data folder and preference seeds set, the JNI runtime started, the app's Application and launcher activity run until idle. Returns the screen.</summary>
        public static string Boot(string dataDir, IDictionary<string, string> prefs = null)
        {
            Device.Reset();
            Com.Elnonix.UAirship.Land();
            intentsShown = errorsShown = settledOperations = 0;
            foreach (var (f, v) in startState ??= StartState()) f.SetValue(null, v == null || v is string || v.GetType().IsPrimitive ? v : Activator.CreateInstance(f.FieldType));
            Device.DataDir = Path.GetFullPath(dataDir);
            // The app's own files folder (SpecialFolder.Personal/MyDocuments, $HOME/Documents on .NET) lies in the data folder, as on a device.
            System.Environment.SetEnvironmentVariable("HOME", Device.DataDir);
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            Device.Prefs.Clear();
            foreach (var p in prefs ?? new Dictionary<string, string>()) Device.Prefs[p.Key] = p.Value;
            var app = typeof(VinMobileA.MainApp).Assembly;
            foreach (var name in app.GetReferencedAssemblies()) System.Reflection.Assembly.Load(name);
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            Android.Runtime.JNIEnv.Init();
            Device.Launch(Device.FindApplication(app), Device.FindMainLauncher(app));
            RunUntilIdle();
            return Render(null);
        }

        /// <summary>Runs one command line on the UI thread, then the UI until idle; returns its message (if any) and the screen.</summary>
        public static string Execute(string command)
        {
            var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts.Length > 0 ? parts[0] : "", id = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : null;
            string arg = parts.Length > 1 ? command.Trim().Substring(verb.Length).Trim() : null;
            string message = null;
            Com.Elnonix.Push.PushMessage pushed = null;
            int posted = -1;
            Action act = verb switch
            {
                "screen" or "wait" => () => { },
                "tap" => () => message = Tap(arg),
                "type" => () => message = OnView(id, v => Screen.Type(v, rest ?? "")),
                "pick" when id == "actionbar" => () => Device.Current.ActionBar.SetSelectedNavigationItem(int.Parse(rest)),
                "pick" => () => message = OnView(id, v => Screen.Pick(v, int.Parse(rest))),
                "longpick" => () => message = OnView(id, v => Screen.LongPick(v, int.Parse(rest))),
                "check" => () => message = OnView(id, v => Screen.Check(v)),
                "refresh" => () => message = OnView(id, v => Screen.Refresh(v)),
                "menu" => () => message = Menu(id),
                "button" => () => message = Dialogs<AlertDialog>().Any(d => d.Press(arg)) ? null : "no dialog button \"" + arg + "\"",
                "back" => Device.Back,
                "date" => () => message = Date(id, rest),
                "push" => () => { pushed = Push(arg); posted = Com.Elnonix.Push.BaseIntentReceiver.Deliver(Device.App, pushed); },
                "scan" => () => message = VinScanner.CaptureActivity.Deliver(arg) ? null : Device.Current is VinScanner.CaptureActivity ? "not a VIN: " + arg : "no scanner open",
                "photo" => () => message = Photo(arg),
                "network" => () => message = Network(id),
                _ => () => message = "unknown command: " + verb,
            };
            Device.Post(() => { try { act(); } catch (Exception e) { message = verb + " failed: " + e.Message; } });
            RunUntilIdle();
            if (verb == "date" && message == null)
            {
                var dp = Dialogs<DatePickerDialog>().FirstOrDefault();
                if (dp == null) message = "no date picker opened";
                else { var d = DateTime.ParseExact(rest, "yyyy-MM-dd", null); Device.Post(() => dp.Pick(d)); RunUntilIdle(); }
            }
            // The posted notification is seen first; then the user opens it.
            if (verb == "push" && posted >= 0)
            {
                var seen = Render(message);
                Device.Post(() => Com.Elnonix.Push.BaseIntentReceiver.Open(Device.App, pushed, posted));
                RunUntilIdle();
                return seen + Render(null);
            }
            return Render(message);
        }

        // The roots to search, topmost first: open dialogs and popups, the activity's content, the action bar's custom view.
        static IEnumerable<View> Roots()
        {
            var shown = Device.Shown.ToList();
            shown.Reverse();
            foreach (var o in shown)
                if (o is Dialog d && d.ContentView != null) yield return d.ContentView;
                else if (o is PopupWindow p && p.ContentView != null) yield return p.ContentView;
            if (Device.Current != null)
            {
                yield return Device.Current.ContentView;
                if (Device.Current.ActionBar.CustomView != null) yield return Device.Current.ActionBar.CustomView;
            }
        }

        // The library's session state (LorleTro.Common.Global) as a new process has it, read from a fresh load of the library;
        // the app's own (VinMobileA.App) as it is before the app first runs (a second load of the app would be found by the host's lookups).
        static List<(System.Reflection.FieldInfo, object)> StartState()
        {
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var global = typeof(LorleTro.Common.Global);
            var context = new System.Runtime.Loader.AssemblyLoadContext("fresh", true);
            var fresh = context.LoadFromAssemblyPath(global.Assembly.Location).GetType(global.FullName);
            var state = global.GetFields(all).Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, fresh.GetField(f.Name, all).GetValue(null))).ToList();
            var app = typeof(VinMobileA.MainApp).Assembly.GetType("VinMobileA.App");
            state.AddRange(app.GetFields(all).Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))));
            context.Unload();
            return state;
        }

        // A view by id name; one without an id by its type name, as the screen lists it.
        static View Find(string idName) => Roots().Select(r => Screen.Find(r, idName)).FirstOrDefault(v => v != null)
            ?? Roots().SelectMany(Screen.Walk).FirstOrDefault(v => Screen.IdName(v) == null && v.GetType().Name == idName);

        static IEnumerable<T> Dialogs<T>() where T : Dialog => Device.Shown.OfType<T>().Where(d => d.IsShowing).Reverse();

        static string OnView(string idName, Action<View> action)
        {
            var v = idName == null ? null : Find(idName);
            if (v == null) return "no view named " + idName;
            action(v);
            return null;
        }

        // A view by id name (`ID N`: the N-th shown with that id), else a dialog's list item or button by its text, else a shown action-bar tab, else a shown view with that text.
        static string Tap(string name)
        {
            if (name == null) return "tap what?";
            var v = Find(name);
            var nth = System.Text.RegularExpressions.Regex.Match(name, @"^(\S+) (\d+)$");
            if (v == null && nth.Success && Find(nth.Groups[1].Value) != null)
                v = Roots().SelectMany(Screen.Walk).Where(x => Screen.IdName(x) == nth.Groups[1].Value).ElementAtOrDefault(int.Parse(nth.Groups[2].Value)) ?? throw new ArgumentException("no view " + name);
            if (v != null) return Screen.Tap(v) ? null : "nothing happens on " + name;
            foreach (var d in Dialogs<AlertDialog>())
            {
                int i = d.Items.IndexOf(name);
                if (i >= 0) { d.PickItem(i); return null; }
                if (d.Press(name)) return null;
            }
            var tab = Device.Current?.ActionBar.NavigationMode == ActionBarNavigationMode.Tabs ? Device.Current.ActionBar.Tabs.FirstOrDefault(t => t.Text == name) : null;
            if (tab != null) { tab.Select(); return null; }
            v = Roots().SelectMany(Screen.Walk).FirstOrDefault(x => x is TextView t && t.Text == name);
            if (v == null) return "no view named " + name;
            return Screen.Tap(v) ? null : "nothing happens on " + name;
        }

        static string Menu(string name)
        {
            if (name == "home") return Device.SelectMenuItem(Android.Resource.Id.Home) ? null : "nothing happens on home";
            var item = (Device.Menu as MenuBuilder)?.Items.FirstOrDefault(i => ResourceNames.IdName(i.ItemId) == name || i.Title == name);
            if (item == null || !item.IsVisible) return "no menu item " + name;
            Device.SelectMenuItem(item.ItemId);
            return null;
        }

        // A shown date picker takes the date; otherwise the view is tapped to open one (picked after the UI settles).
        static string Date(string idName, string date)
        {
            if (!DateTime.TryParseExact(date ?? "", "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var d)) return "date needs YYYY-MM-DD";
            if (Dialogs<DatePickerDialog>().Any()) return null;
            return OnView(idName, v => Screen.Tap(v));
        }

        // The push's payload: KEY=VALUE pairs, a value running on over the words without '=' that follow it.
        static Com.Elnonix.Push.PushMessage Push(string pairs)
        {
            var bundle = new Bundle();
            string key = null;
            foreach (var kv in (pairs ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
            {
                if (kv.Length == 1 && key != null) { bundle.PutString(key, bundle.GetString(key) + " " + kv[0]); continue; }
                key = kv[0] == "alert" ? Com.Elnonix.Push.PushMessage.ExtraAlert : kv[0] == "title" ? Com.Elnonix.Push.PushMessage.ExtraTitle : kv[0];
                bundle.PutString(key, kv.Length > 1 ? kv[1] : "");
            }
            return new Com.Elnonix.Push.PushMessage(bundle);
        }

        // The device's connection changes (wifi, mobile or none) and the system announces it with the connectivity broadcast.
        static string Network(string kind)
        {
            if (kind != "wifi" && kind != "mobile" && kind != "none") return "network wifi, mobile or none";
            Device.Connected = kind != "none";
            Device.Wifi = kind == "wifi";
            Device.SendBroadcast(new Android.Content.Intent(Android.Net.ConnectivityManager.ConnectivityAction));
            return null;
        }

        // The camera or gallery returns the file: to MediaPicker, and to the last capture or pick intent sent out.
        static string Photo(string file)
        {
            var path = Path.GetFullPath(file ?? "");
            if (!File.Exists(path)) return "no file " + path;
            Xamarin.Media.MediaPicker.NextPhoto = path;
            var sent = Device.SentIntents.LastOrDefault(i => i.Action == Android.Provider.MediaStore.ActionImageCapture || i.Action == Android.Content.Intent.ActionPick || i.Action == Android.Content.Intent.ActionGetContent);
            if (sent == null) return null;
            if (sent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output && output.Path != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
                File.Copy(path, output.Path, true);
                Device.AnswerIntent(sent, Result.Ok, new Android.Content.Intent());
            }
            else Device.AnswerIntent(sent, Result.Ok, new Android.Content.Intent().SetData(Android.Net.Uri.Parse("file://" + path)));
            return null;
        }

        /// <summary>The screen: the activity with its action bar and views, then dialogs, HUDs, popups, toasts, intents sent outside and errors.</summary>
        public static string Render(string message)
        {
            var sb = new StringBuilder();
            if (message != null) sb.Append("! ").Append(message).Append('\n');
            var a = Device.Current;
            if (a == null) sb.Append("(no activity)\n");
            else
            {
                var bar = a.ActionBar;
                sb.Append("== ").Append(a.GetType().Name);
                if (bar.IsShowing)
                {
                    if (bar.Title != null) sb.Append(" \"").Append(bar.Title).Append('"');
                    if (bar.Subtitle != null) sb.Append(" (").Append(bar.Subtitle).Append(')');
                    if (bar.NavigationMode == ActionBarNavigationMode.Tabs && bar.TabCount > 0) sb.Append(" tabs: ").Append(string.Join(" | ", bar.Tabs.Select(t => (t == bar.SelectedTab ? "*" : "") + t.Text)));
                    if (bar.NavigationMode == ActionBarNavigationMode.List && bar.NavigationAdapter != null)
                        sb.Append(" list: ").Append(string.Join(" | ", Enumerable.Range(0, bar.NavigationAdapter.Count).Select(i => (i == bar.SelectedNavigationIndex ? "*" : "") + bar.NavigationAdapter.GetItem(i))));
                    if (Device.Menu is MenuBuilder m && m.Items.Any(i => i.IsVisible))
                        sb.Append(" menu: ").Append(string.Join(", ", m.Items.Where(i => i.IsVisible).Select(i => ResourceNames.IdName(i.ItemId) ?? i.Title)));
                }
                sb.Append('\n');
                if (bar.IsShowing && bar.CustomView != null && (bar.DisplayOptions & ActionBarDisplayOptions.ShowCustom) != 0)
                    sb.Append("actionbar:\n").Append(Indent(Screen.Describe(bar.CustomView)));
                sb.Append(Screen.Describe(a.ContentView));
            }
            foreach (var o in Device.Shown.ToList())
            {
                switch (o)
                {
                    case AlertDialog d:
                        sb.Append("-- ").Append(d.GetType().Name).Append(d.Title != null ? " \"" + d.Title + "\"" : "").Append('\n');
                        if (d.Message != null) sb.Append("  ").Append(d.Message).Append('\n');
                        if (d is DatePickerDialog dp) sb.Append($"  date {dp.Year:D4}-{dp.MonthOfYear + 1:D2}-{dp.DayOfMonth:D2}\n");
                        if (d is TimePickerDialog tp) sb.Append($"  time {tp.HourOfDay:D2}:{tp.Minute:D2}\n");
                        if (d.ContentView != null) sb.Append(Indent(Screen.Describe(d.ContentView)));
                        for (int i = 0; i < d.Items.Count; i++) sb.Append("  [").Append(i).Append("] ").Append(i == d.CheckedItem ? "(x) " : "").Append(d.Items[i]).Append('\n');
                        if (d.ButtonTexts.Count > 0) sb.Append("  buttons: ").Append(string.Join(" | ", d.ButtonTexts)).Append('\n');
                        break;
                    case Dialog d:
                        sb.Append("-- Dialog").Append(d.Title != null ? " \"" + d.Title + "\"" : "").Append('\n');
                        if (d.ContentView != null) sb.Append(Indent(Screen.Describe(d.ContentView)));
                        break;
                    case PopupWindow p: sb.Append("-- popup\n").Append(Indent(Screen.Describe(p.ContentView))); break;
                    case Toast t: sb.Append("-- toast: ").Append(t.Text).Append('\n'); break;
                    case View v: sb.Append("-- notification\n").Append(Indent(Screen.Describe(v))); break;
                    default: sb.Append("-- ").Append(o).Append('\n'); break;
                }
            }
            lock (Device.Shown) Device.Shown.RemoveAll(o => o is Toast);
            foreach (var i in Device.SentIntents.Skip(intentsShown))
            {
                sb.Append("-> intent ").Append(i.Action);
                if (i.Data != null) sb.Append(' ').Append(i.DataString);
                var extras = i.Extras;
                if (extras != null)
                    foreach (var k in extras.KeySet())
                        sb.Append(' ').Append(k).Append('=').Append(extras.Get(k) is string[] arr ? string.Join(",", arr) : extras.Get(k));
                sb.Append('\n');
            }
            intentsShown = Device.SentIntents.Count;
            foreach (var e in Device.Errors.Skip(errorsShown)) sb.Append("!! ").Append(e.GetType().Name).Append(": ").Append(e.Message).Append('\n');
            errorsShown = Device.Errors.Count;
            return sb.ToString();
        }

        static string Indent(string text) => string.Concat(text.Split('\n').Where(l => l.Length > 0).Select(l => "  " + l + "\n"));
    }
}
