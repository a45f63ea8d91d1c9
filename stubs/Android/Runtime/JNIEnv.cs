// Stand-in for the Android SDK (Mono.Android): JNIEnv, the binding code's door to the Java side (JavaSide).
using System;
using System.Linq;
using System.Reflection;
using Java.Interop;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        static bool initialized;

        // Registers every loaded assembly's Java.Interop.__TypeRegistrations, as the runtime does at start.
        public static void Init()
        {
            lock (typeof(JNIEnv))
            {
                if (initialized) return;
                initialized = true;
            }
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) => Register(e.LoadedAssembly);
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) Register(asm);
        }

        static void Register(Assembly asm)
        {
            if (asm.IsDynamic) return;
            var reg = asm.GetType("Java.Interop.__TypeRegistrations", false);
            reg?.GetMethod("RegisterPackages", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, null);
        }

        // ---- classes and references
        public static IntPtr FindClass(string classname) => JavaSide.NewRef(JavaSide.Class(classname.Replace('.', '/')));

        /// <summary>
        /// FindClass succeeds for any class name, known or not, unlike Mono.Android, where an
        /// unknown class raises a Java exception.
        /// </summary>
        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero) cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        public static IntPtr GetObjectClass(IntPtr jobject) => JavaSide.NewRef(JavaSide.ClassOf(JavaSide.Target(jobject)));

        public static string GetClassNameFromInstance(IntPtr jobject) => JavaSide.ClassOf(JavaSide.Target(jobject))?.ToString();

        public static bool IsInstanceOf(IntPtr jobject, IntPtr jclass) => JavaSide.IsInstance(JavaSide.Target(jobject), (JClass)JavaSide.Target(jclass));

        public static IntPtr NewGlobalRef(IntPtr jobject) => jobject == IntPtr.Zero ? IntPtr.Zero : JavaSide.NewRef(JavaSide.Target(jobject));
        /// <summary>
        /// Local and global references are the same in this stub: a local reference is never freed
        /// when the native frame returns, only by an explicit delete.
        /// </summary>
        public static IntPtr NewLocalRef(IntPtr jobject) => NewGlobalRef(jobject);
        public static void DeleteGlobalRef(IntPtr jobject) => JavaSide.DeleteRef(jobject);
        public static void DeleteLocalRef(IntPtr jobject) => JavaSide.DeleteRef(jobject);
        public static void DeleteRef(IntPtr handle, JniHandleOwnership transfer)
        {
            if (transfer != JniHandleOwnership.DoNotTransfer) JavaSide.DeleteRef(handle);
        }

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null || value.Handle == IntPtr.Zero ? IntPtr.Zero : NewLocalRef(value.Handle);

        // ---- strings and arrays
        public static IntPtr NewString(string text) => JavaSide.NewRef(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var o = JavaSide.Target(value);
            DeleteRef(value, transfer);
            return o?.ToString();
        }

        public static T[] GetArray<T>(IntPtr array_ptr)
        {
            if (!(JavaSide.Target(array_ptr) is Array a)) return null;
            var r = new T[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                var v = a.GetValue(i);
                r[i] = v is T t ? t : typeof(IJavaObject).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(Java.Lang.Object)
                    ? (T)JavaSide.GetObject(JavaSide.NewRef(v), JniHandleOwnership.TransferLocalRef, typeof(T))
                    : (T)Convert.ChangeType(v, typeof(T));
            }
            return r;
        }

        // ---- members
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => JavaSide.Member(kls, name, signature, "m:");
        /// <summary>
        /// These and GetMethodID make an ID for any name and signature; a missing member shows up
        /// only when it is used, whereas JNI throws NoSuchMethodError or NoSuchFieldError at
        /// lookup.
        /// </summary>
        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) => JavaSide.Member(kls, name, signature, "s:");
        public static IntPtr GetFieldID(IntPtr kls, string name, string signature) => JavaSide.Member(kls, name, signature, "f:");
        public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) => JavaSide.Member(kls, name, signature, "g:");

        // ---- instance creation: Start allocates the Java object, Finish runs its Java constructor
        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) =>
            JavaSide.NewRef(JavaSide.Allocate((JClass)JavaSide.Target(jclass)));

        public static IntPtr StartCreateInstance(string jniClassName, string signature, params JValue[] constructorParameters)
        {
            var k = JavaSide.Class(jniClassName);
            var managed = TypeManager.GetJavaToManagedType(jniClassName);
            if (k.Type != null && k.Type != typeof(object) && (managed == null || !JavaSide.IsWrapperFor(managed)))
                return JavaSide.NewRef(JavaSide.Allocate(k));
            if (managed == null) throw new Java.Lang.Exception("java.lang.ClassNotFoundException: " + jniClassName.Replace('/', '.'));
            return JavaSide.NewRef(JavaSide.NewWrapper(managed, k));
        }

        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters) =>
            JavaSide.NewRef(JavaSide.NewWrapper(type, null));

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) =>
            JavaSide.Construct(JavaSide.Target(instance), jniCtorSignature, Args(jniCtorSignature, constructorParameters));

        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
        {
            var sig = JavaSide.MemberOf(constructorId).Sig;
            JavaSide.Construct(JavaSide.Target(instance), sig, Args(sig, constructorParameters));
        }

        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
        {
            var h = StartCreateInstance(jclass, jmethod, parms);
            FinishCreateInstance(h, jclass, jmethod, parms);
            return h;
        }

        static object[] Args(string sig, JValue[] args)
        {
            var ps = Signature.Parse(sig).Params;
            var r = new object[ps.Length];
            for (int i = 0; i < ps.Length && args != null && i < args.Length; i++) r[i] = args[i].ToJava(ps[i][0]);
            return r;
        }

        static object Call(IntPtr jobject, IntPtr jmethod, JValue[] parms, bool nonvirtual)
        {
            var m = JavaSide.MemberOf(jmethod);
            return JavaSide.Invoke(JavaSide.Target(jobject), m.Name, m.Sig, Args(m.Sig, parms), nonvirtual);
        }

        static object CallStatic(IntPtr jclass, IntPtr jmethod, JValue[] parms)
        {
            var m = JavaSide.MemberOf(jmethod);
            return JavaSide.CallStatic(m.Class.Name, m.Name, m.Sig, Args(m.Sig, parms));
        }

        static T Prim<T>(object v) => v == null ? default : (T)Convert.ChangeType(v, typeof(T));

        // ---- calls
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => Call(jobject, jmethod, parms, false);
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => Prim<bool>(Call(jobject, jmethod, parms, false));
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => Prim<int>(Call(jobject, jmethod, parms, false));
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) => JavaSide.NewRef(Call(jobject, jmethod, parms, false));

        /// <summary>
        /// The jclass argument is ignored: nonvirtual only skips the managed override's handler,
        /// and the method is then looked up on the object's own type, not on jclass as in JNI.
        /// </summary>
        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => Call(jobject, jmethod, parms, true);
        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => Prim<bool>(Call(jobject, jmethod, parms, true));
        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) => JavaSide.NewRef(Call(jobject, jmethod, parms, true));
        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) => JavaSide.NewRef(CallStatic(jclass, jmethod, parms));

        // ---- fields
        static object Field(object target, IntPtr jfieldID, bool isStatic)
        {
            // The JNI signature is not checked; a C# field of that name is read, or else a
            // property of that name.
            var f = JavaSide.MemberOf(jfieldID);
            var t = isStatic ? f.Class.Type : target?.GetType();
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object v;
            if (t?.GetField(f.Name, flags) is FieldInfo fi) v = fi.GetValue(target);
            else if (t?.GetProperty(f.Name, flags) is PropertyInfo pi) v = pi.GetValue(target);
            else throw new Java.Lang.Exception("java.lang.NoSuchFieldError: " + f.Name + " in " + f.Class);
            return JavaSide.ToJava(v);
        }

        public static int GetIntField(IntPtr jobject, IntPtr jfieldID) => Prim<int>(Field(JavaSide.Target(jobject), jfieldID, false));
        public static int GetStaticIntField(IntPtr jclass, IntPtr jfieldID) => Prim<int>(Field(null, jfieldID, true));
        public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID) => JavaSide.NewRef(Field(null, jfieldID, true));
    }
}
