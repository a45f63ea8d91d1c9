// Stand-in for the Android SDK (Mono.Android): the base of every Java-side peer.
using System;
using Android.Runtime;

namespace Java.Lang
{
    // A managed object made with new is its own Java object; a binding peer holds a handle to one (JavaSide).
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public partial class Object : IDisposable, IJavaObject
    {
        public Object() { Handle = JavaSide.AttachSelf(this); }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero) SetHandle(handle, transfer);
            else if (JavaSide.IsSelfPeerType(GetType())) Handle = JavaSide.AttachSelf(this);
        }

        public IntPtr Handle { get; protected set; }

        bool IsSelf => Handle != IntPtr.Zero && ReferenceEquals(JavaSide.Target(Handle), this);

        protected virtual IntPtr ThresholdClass => JNIEnv.FindClass("java/lang/Object");
        protected virtual Type ThresholdType => typeof(Object);

        public Class Class => new Class(JavaSide.ClassOf(Handle == IntPtr.Zero ? this : JavaSide.Target(Handle)));

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer) { Handle = JavaSide.Bind(this, value, transfer); }

        public virtual void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        // A binding peer lets go of its Java object; an object that is its own Java object keeps its handle.
        protected virtual void Dispose(bool disposing)
        {
            if (Handle == IntPtr.Zero || IsSelf) return;
            JavaSide.Release(this);
            Handle = IntPtr.Zero;
        }

        public override string ToString() => Handle == IntPtr.Zero || IsSelf ? base.ToString()
            : JavaSide.Invoke(JavaSide.Target(Handle), "toString", "()Ljava/lang/String;", new object[0], false)?.ToString();

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class =>
            (T)JavaSide.GetObject(handle, transfer, typeof(T));

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class =>
            (T)JavaSide.GetObject(handle, transfer, typeof(T));

        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator int(Object value) => ((Integer)value).IntValue();
        public static explicit operator string(Object value) => value?.ToString();
    }
}
