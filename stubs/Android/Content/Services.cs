// Stand-in for the Android SDK (Mono.Android): services (Service, start and bind) and broadcasts (BroadcastReceiver, IntentFilter) as the host runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum StartCommandResult { Sticky = 1}

    [Flags]
    public enum StartCommandFlags { None = 0}

    public abstract class Service : ContextWrapper
    {
        internal int lastStartId;
        protected Service() { }
        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Content.Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Content.Intent intent);
        public virtual bool OnUnbind(Content.Intent intent) => false;
        public virtual void OnDestroy() { }
    }
}

namespace Android.Content
{
    /// <summary>The host's running services: one instance per service class.</summary>
    internal static class ServiceHost
    {
        sealed class Running { public Service service; public bool started; public IBinder binder; public Intent bindIntent; public readonly List<IServiceConnection> connections = new List<IServiceConnection>(); }
        static readonly Dictionary<Type, Running> running = new Dictionary<Type, Running>();

        static Running Ensure(Type type)
        {
            if (running.TryGetValue(type, out var r)) return r;
            r = new Running { service = (Service)Device.Create(type) };
            running[type] = r;
            r.service.OnCreate();
            return r;
        }

        public static ComponentName Start(Context from, Intent intent)
        {
            // Android likewise refuses an implicit service intent, though it throws
            // IllegalArgumentException rather than ArgumentException.
            var type = intent.Component ?? throw new ArgumentException("Service intent must be explicit: " + intent);
            var r = Ensure(type);
            r.started = true;
            int id = ++r.service.lastStartId;
            r.service.OnStartCommand(intent, StartCommandFlags.None, id);
            return new ComponentName(from, type);
        }

        public static bool BindService(Context from, Intent intent, IServiceConnection conn, Bind flags)
        {
            var type = intent.Component;
            if (type == null) return false;
            if (!running.TryGetValue(type, out var r))
            {
                if ((flags & Bind.AutoCreate) == 0) return false;
                r = Ensure(type);
            }
            // OnBind runs once per running service whatever the intent; Android calls onBind once
            // for each intent that differs under Intent.filterEquals.
            if (r.binder == null) { r.bindIntent = intent; r.binder = r.service.OnBind(intent); }
            r.connections.Add(conn);
            var name = new ComponentName(from, type);
            var binder = r.binder;
            // When OnBind gave null, the connection hears nothing here; newer Android calls the
            // connection's OnNullBinding instead.
            Device.Post(() => { if (r.connections.Contains(conn) && binder != null) conn.OnServiceConnected(name, binder); });
            return true;
        }

        public static void Unbind(IServiceConnection conn)
        {
            foreach (var p in running.ToList())
            {
                var r = p.Value;
                if (!r.connections.Remove(conn)) continue;
                if (r.connections.Count == 0)
                {
                    r.service.OnUnbind(r.bindIntent);
                    r.binder = null;
                    DestroyIfUnused(p.Key, r);
                }
            }
        }

        static void DestroyIfUnused(Type type, Running r)
        {
            if (r.started || r.connections.Count > 0) return;
            running.Remove(type);
            r.service.OnDestroy();
        }

        // The process ends: its services go with it (OnDestroy lets them drop what outlives the host's tables).
        internal static void Reset()
        {
            foreach (var r in running.Values.ToList()) r.service.OnDestroy();
            running.Clear();
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        public IntentFilter() { }
        public bool HasAction(string action) => actions.Contains(action);
    }

    /// <summary>Delivers broadcasts to receivers registered at run time and to those the app declares with [BroadcastReceiver] and [IntentFilter].</summary>
    internal static class BroadcastHost
    {
        static readonly List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> registered = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public static void Send(Context from, Intent intent)
        {
            var targets = new List<(Context, BroadcastReceiver)>();
            if (intent.Component != null)
            {
                if (typeof(BroadcastReceiver).IsAssignableFrom(intent.Component)) targets.Add((Device.App ?? from, (BroadcastReceiver)Device.Create(intent.Component)));
            }
            else
            {
                // Registered receivers are matched on action alone; Android also checks the
                // filter's categories and data.
                foreach (var r in registered) if (intent.Action != null && r.filter.HasAction(intent.Action)) targets.Add((r.context, r.receiver));
                // Declared receivers get implicit broadcasts here with no limit; Android, for apps
                // targeting its newer API levels, no longer delivers most implicit broadcasts to
                // manifest-declared receivers.
                foreach (var t in DeclaredReceivers(intent.Action)) targets.Add((Device.App ?? from, (BroadcastReceiver)Device.Create(t)));
            }
            foreach (var (ctx, receiver) in targets) Device.Post(() => receiver.OnReceive(ctx, intent));
        }

        static IEnumerable<Type> DeclaredReceivers(string action)
        {
            if (action == null) yield break;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a != typeof(Context).Assembly))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if (!t.IsAbstract && typeof(BroadcastReceiver).IsAssignableFrom(t) && t.IsDefined(typeof(BroadcastReceiverAttribute), false)
                        && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                        yield return t;
            }
        }

        internal static void Reset() => registered.Clear();
    }
}
