// Stand-in for the Android SDK (Mono.Android): a JNI argument, a primitive or an object reference.
using System;

namespace Android.Runtime
{
    public struct JValue
    {
        internal readonly long j;
        internal readonly double d;
        internal readonly IntPtr l;

        public JValue(bool value) : this() { j = value ? 1 : 0; }
        public JValue(int value) : this() { j = value; }
        public JValue(IntPtr value) : this() { l = value; }
        public JValue(IJavaObject value) : this() { l = value == null ? IntPtr.Zero : value.Handle; }

        // The Java value for one parameter of a signature ("Z", "I", "Lpkg/Name;" ...).
        internal object ToJava(char kind)
        {
            switch (kind)
            {
                case 'Z': return j != 0;
                case 'B': return (sbyte)j;
                case 'C': return (char)j;
                case 'S': return (short)j;
                case 'I': return (int)j;
                case 'J': return j;
                case 'F': return (float)d;
                case 'D': return d;
                default: return JavaSide.Target(l);
            }
        }
    }
}
