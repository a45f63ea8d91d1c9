// Stand-in for the Android SDK (Mono.Android): java.lang Throwable, Exception, String, CharSequence, Integer, Class.
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Throwable", DoNotGenerateAcw = true)]
    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception cause) : base(message, cause) { }
        /// <summary>
        /// Handle is always IntPtr.Zero in this stub, so a Throwable has no Java object behind it,
        /// unlike Mono.Android, where every Throwable wraps a live Java reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public virtual void Dispose() { }
    }

    [Register("java/lang/Exception", DoNotGenerateAcw = true)]
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception cause) : base(message, cause) { }
    }

    [Register("java/lang/CharSequence", "", "Java.Lang.ICharSequenceInvoker")]
    public interface ICharSequence : IJavaObject
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    // A peer of java.lang.String; its Java object is the C# string.
    [Register("java/lang/String", DoNotGenerateAcw = true)]
    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base(JNIEnv.NewString(value ?? ""), JniHandleOwnership.TransferLocalRef) { }
        String(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public char CharAt(int index) => ToString()[index];
        public int Length() => ToString().Length;
        public override string ToString() => JavaSide.Target(Handle)?.ToString();
    }

    [Register("java/lang/Integer")]
    public sealed class Integer : Object
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public int IntValue() => value;
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.value == value;
        public override int GetHashCode() => value;
    }

    [Register("java/lang/Class", DoNotGenerateAcw = true)]
    public sealed class Class : Object
    {
        readonly JClass klass;
        internal Class(JClass klass) { this.klass = klass; }
        // The Java name with dots; for a managed class without a Java name it is the managed full name.
        public string Name => klass.ToString();
        public override string ToString() => "class " + Name;
    }
}

namespace Java.Lang.Annotation
{
    [Register("java/lang/annotation/Annotation", "", "Java.Lang.Annotation.IAnnotationInvoker")]
    public interface IAnnotation : IJavaObject
    {
    }
}
