// Stand-in for the Android SDK (Mono.Android): Android.OS binders (IBinder, Binder) Build and Environment.
using System;
using Android.App;

namespace Android.OS
{
    public interface IBinder { bool IsBinderAlive { get; } }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder() { }
        public virtual bool IsBinderAlive => true;
    }

    public static class Build
    {
        public static string Model => "Stand-in Phone";
        public static string Manufacturer => "Stand-in";
        public static class VERSION
        {
            public static string Release => "4.4.2";
        }
    }

    public static class Environment
    {
    }
}
