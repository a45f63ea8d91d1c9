// Stand-in for the Android SDK (Mono.Android): the base of every Java-side peer.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }

        public IntPtr Handle { get; protected set; }

        public virtual void Dispose() { }
    }
}
