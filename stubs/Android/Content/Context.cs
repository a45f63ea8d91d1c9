// Stand-in for the Android SDK (Mono.Android): Context and ContextWrapper, the app's access to the host (services, preferences, resources, intents).
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0}

    [Flags]
    public enum Bind { AutoCreate = 1}

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string LocationService = "location";
        public const string LayoutInflaterService = "layout_inflater";

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        protected Context() { }
        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public virtual Context ApplicationContext => (Context)Device.App ?? this;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual string PackageName => ManifestInfo.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual string GetString(int resId) => Resources.GetString(resId);
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        /// <summary>The system's services, one each per process.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return Android.Views.LayoutInflater.From(this);
            lock (services)
            {
                if (services.TryGetValue(name, out var s)) return s;
                s = name switch
                {
                    ConnectivityService => new Android.Net.ConnectivityManager(),
                    InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                    WindowService => new Android.Views.WindowManagerImpl(),
                    LocationService => new Android.Locations.LocationManager(),
                    _ => null,
                };
                if (s != null) services[name] = s;
                return s;
            }
        }

        public virtual void StartActivity(Intent intent) => ActivityHost.Start(intent, Device.Current, null, -1);

        public virtual ComponentName StartService(Intent service) => ServiceHost.Start(this, service);
        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => ServiceHost.BindService(this, service, conn, flags);
        public virtual void UnbindService(IServiceConnection conn) => ServiceHost.Unbind(conn);
        public virtual Java.IO.File ExternalCacheDir => AppFolder("external-cache");

        static Java.IO.File AppFolder(string name)
        {
            var path = Path.Combine(Device.DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// The base context is stored but never used, so every member still runs Context's own
        /// code, unlike Android, where ContextWrapper forwards its calls to the base context.
        /// </summary>
        Context baseContext;
        public ContextWrapper() { }
        public ContextWrapper(Context @base) { baseContext = @base; }
        public ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        /// <summary>
        /// The context argument is ignored and the class name is the managed full type name,
        /// whereas Android takes the package from the context and records the Java class name.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(ManifestInfo.PackageName, cls.FullName) { }
        public string PackageName { get; }
        public string ClassName { get; }
        public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener { void OnClick(IDialogInterface dialog, int which); }
    public interface IDialogInterfaceOnDismissListener { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnCancelListener { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnKeyListener { bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }
}
