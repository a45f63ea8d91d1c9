// Stand-in for the Android SDK (Mono.Android): Android.App.Application.
using System;
using Android.Content;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        /// <summary>The running application's context.</summary>
        public static Context Context { get; internal set; }

        public Application() { }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnCreate() { }
    }
}
