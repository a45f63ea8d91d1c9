// Stand-in for the Android SDK (Mono.Android): the Java side of JNI. A Java object is a C# object behind a handle
// in a table; a Java class is a C# type named by its Java name (namespace = Java package, e.g.
// com.elnonix.location.UALocationManager, methods by their Java names) or, for android.*, the stand-in's own type.
// A managed object that implements or extends Java types is its own Java object; Java calls reach its overrides
// through the handlers its [Register] attributes name, as on a device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Java.Interop;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Android.Runtime
{
    public sealed class JClass
    {
        Type type;
        internal JClass(string name) { Name = name; }
        public string Name { get; }
        // The C# type that implements this Java class (null for interfaces and managed-only classes).
        public Type Type { get => type ??= JavaSide.JavaType(Name); internal set => type = value; }
        public override string ToString() => Name.Replace('/', '.');
    }

    sealed class JMember
    {
        public JClass Class; public string Name, Sig;
    }

    // The Java object of a managed subclass of a Java class (an Android callable wrapper): calls go to the managed
    // peer's overrides, the rest to the Java base object.
    public sealed class CallableWrapper
    {
        internal CallableWrapper(JClass c) { Class = c; }
        public JClass Class { get; }
        public Java.Lang.Object Peer { get; internal set; }
        public object Base { get; internal set; }
        public override string ToString() => Peer?.ToString() ?? Class.ToString();
    }

    public static class JavaSide
    {
        static readonly object gate = new object();
        static readonly Dictionary<IntPtr, object> refs = new Dictionary<IntPtr, object>();
        static readonly Dictionary<object, Java.Lang.Object> peers = new Dictionary<object, Java.Lang.Object>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, JClass> classes = new Dictionary<string, JClass>();
        static readonly Dictionary<string, IntPtr> members = new Dictionary<string, IntPtr>();
        static readonly Dictionary<(Type, string, string, bool), MethodBase> methods = new Dictionary<(Type, string, string, bool), MethodBase>();
        static readonly Dictionary<(Type, string, string), Delegate> connectors = new Dictionary<(Type, string, string), Delegate>();
        static readonly Dictionary<object, CallableWrapper> bases = new Dictionary<object, CallableWrapper>(ReferenceEqualityComparer.Instance);
        static long next = 0x10000;

        // ---- references
        public static IntPtr NewRef(object target)
        {
            if (target == null) return IntPtr.Zero;
            if (target is Java.Lang.Object jo && jo.Handle != IntPtr.Zero) target = Target(jo.Handle);
            return Add(target);
        }

        static IntPtr Add(object target)
        {
            lock (gate) { var h = (IntPtr)(next += 4); refs[h] = target; return h; }
        }

        public static object Target(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return null;
            lock (gate)
                if (refs.TryGetValue(handle, out var o)) return o;
            // A deleted or unknown handle throws ArgumentException here; on Android with CheckJNI
            // the runtime aborts instead.
            throw new ArgumentException("JNI DETECTED ERROR: use of invalid or deleted reference 0x" + handle.ToString("x"));
        }

        public static void DeleteRef(IntPtr handle)
        {
            lock (gate) refs.Remove(handle);
        }

        // ---- peers
        internal static IntPtr AttachSelf(Java.Lang.Object self) => Add(self);

        // A managed class is its own Java object unless it binds a Java class ([Register(DoNotGenerateAcw)]).
        internal static bool IsSelfPeerType(Type t)
        {
            for (; t != null && t != typeof(Java.Lang.Object); t = t.BaseType)
                if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute ra && ra.DoNotGenerateAcw) return false;
            return true;
        }

        internal static IntPtr Bind(Java.Lang.Object peer, IntPtr handle, JniHandleOwnership transfer)
        {
            var target = Target(handle);
            var own = Add(target);
            if (transfer != JniHandleOwnership.DoNotTransfer) DeleteRef(handle);
            lock (gate)
            {
                if (target is CallableWrapper w && w.Peer == null) w.Peer = peer;
                else if (!ReferenceEquals(target, peer)) peers[target] = peer;
            }
            return own;
        }

        internal static void Release(Java.Lang.Object peer)
        {
            var target = Target(peer.Handle);
            lock (gate)
            {
                if (peers.TryGetValue(target, out var p) && ReferenceEquals(p, peer)) peers.Remove(target);
                refs.Remove(peer.Handle);
            }
        }

        public static object GetObject(IntPtr handle, JniHandleOwnership transfer, Type want)
        {
            if (handle == IntPtr.Zero) return null;
            want ??= typeof(Java.Lang.Object);
            var target = Target(handle);
            object found = null;
            if (target is Java.Lang.Object self && want.IsInstanceOfType(self)) found = self;
            else if (target is CallableWrapper w && w.Peer != null && want.IsInstanceOfType(w.Peer)) found = w.Peer;
            else lock (gate) if (peers.TryGetValue(target, out var p) && want.IsInstanceOfType(p)) found = p;
            if (found != null)
            {
                if (transfer != JniHandleOwnership.DoNotTransfer) DeleteRef(handle);
                return found;
            }
            var type = PeerType(target, want) ?? throw new InvalidCastException(
                string.Format("Unable to convert instance of type '{0}' to type '{1}'.", ClassOf(target), want.FullName));
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
        }

        static Type PeerType(object target, Type want)
        {
            foreach (var name in JavaNames(target))
            {
                var t = TypeManager.GetJavaToManagedType(name);
                if (t != null && t.IsInterface) t = Invoker(t);
                if (t != null && !t.IsAbstract && want.IsAssignableFrom(t)) return t;
            }
            if (want.IsInterface) return Invoker(want);
            return want.IsAbstract ? want.Assembly.GetType(want.FullName + "Invoker") : want;
        }

        static Type Invoker(Type iface)
        {
            var ra = iface.GetCustomAttribute<RegisterAttribute>(false);
            var name = string.IsNullOrEmpty(ra?.Connector) ? iface.FullName + "Invoker" : ra.Connector;
            return iface.Assembly.GetType(name) ?? Type.GetType(name);
        }

        // ---- classes
        public static JClass Class(string name)
        {
            lock (gate)
            {
                if (!classes.TryGetValue(name, out var c)) classes[name] = c = new JClass(name);
                return c;
            }
        }

        public static JClass ClassOf(object target)
        {
            switch (target)
            {
                case null: return null;
                case CallableWrapper w: return w.Class;
                case string _: return Class("java/lang/String");
                case JClass _: return Class("java/lang/Class");
            }
            var t = target.GetType();
            var c = Class(JavaName(t) ?? t.FullName.Replace('.', '/').Replace('+', '$'));
            if (c.Type == null) c.Type = t;
            return c;
        }

        static string JavaName(Type t)
        {
            if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute ra) return ra.Name;
            var ns = t.Namespace;
            if (!string.IsNullOrEmpty(ns) && ns == ns.ToLowerInvariant() && !ns.StartsWith("system"))
                return t.FullName.Replace('.', '/').Replace('+', '$');
            return null;
        }

        // The Java names of the target's class, its superclasses and interfaces, nearest first.
        static IEnumerable<string> JavaNames(object target)
        {
            if (target is CallableWrapper w)
            {
                yield return w.Class.Name;
                if (w.Base != null) foreach (var n in JavaNames(w.Base)) yield return n;
                yield break;
            }
            if (target is string) { yield return "java/lang/String"; yield break; }
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (JavaName(t) is string n) yield return n;
            foreach (var i in target.GetType().GetInterfaces())
                if (JavaName(i) is string n) yield return n;
        }

        static Type[] androidTypes;

        internal static Type JavaType(string name)
        {
            switch (name)
            {
                case "java/lang/Object": return typeof(object);
                case "java/lang/String": return typeof(string);
            }
            var dotted = name.Replace('/', '.').Replace('$', '+');
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                var t = asm.GetType(dotted, false);
                if (t != null) return t;
            }
            // android/app/ActionBar -> the stand-in's Android.App.ActionBar
            var cut = dotted.LastIndexOf('.');
            if (cut < 0 || !name.StartsWith("android/")) return null;
            var pkg = dotted.Substring(0, cut);
            var simple = dotted.Substring(cut + 1);
            androidTypes ??= typeof(Java.Lang.Object).Assembly.GetTypes();
            return androidTypes.FirstOrDefault(t => t.FullName.Substring(t.FullName.LastIndexOf('.') + 1) == simple
                && (t.Namespace ?? "").ToLowerInvariant().StartsWith(pkg));
        }

        public static bool IsInstance(object o, JClass k)
        {
            if (o == null || k.Name == "java/lang/Object") return true;
            if (o is CallableWrapper w)
                return w.Class == k || (w.Peer != null && ManagedIs(w.Peer.GetType(), k.Name)) || (w.Base != null && IsInstance(w.Base, k));
            // A string counts as an instance only of String and CharSequence (and Object above),
            // so tests against java/lang/Comparable or java/io/Serializable are false, unlike in
            // Java.
            if (o is string) return k.Name == "java/lang/String" || k.Name == "java/lang/CharSequence";
            if (k.Type != null && k.Type != typeof(object) && k.Type.IsInstanceOfType(o)) return true;
            return ManagedIs(o.GetType(), k.Name) || JavaNames(o).Contains(k.Name);
        }

        static bool ManagedIs(Type t, string name) =>
            t.GetInterfaces().Concat(Chain(t)).Any(x => x.GetCustomAttribute<RegisterAttribute>(false)?.Name == name);

        static IEnumerable<Type> Chain(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t;
        }

        // ---- members
        internal static IntPtr Member(IntPtr jclass, string name, string sig, string kind)
        {
            var c = (JClass)Target(jclass);
            var key = kind + c.Name + "." + name + sig;
            lock (gate)
            {
                if (!members.TryGetValue(key, out var h))
                    members[key] = h = Add(new JMember { Class = c, Name = name, Sig = sig });
                return h;
            }
        }

        internal static JMember MemberOf(IntPtr id) => (JMember)Target(id);

        // ---- creation
        internal static object Allocate(JClass k)
        {
            var t = k.Type;
            if (t == null || t.IsAbstract || t == typeof(object) || t == typeof(string))
                throw new Java.Lang.Exception("java.lang.InstantiationException: " + k);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // A managed class registered under a Java name it makes itself (not a binding of an existing Java class).
        internal static bool IsWrapperFor(Type t) => t.GetCustomAttribute<RegisterAttribute>(false)?.DoNotGenerateAcw != true;

        internal static CallableWrapper NewWrapper(Type managed, JClass k)
        {
            var w = new CallableWrapper(k ?? Class(JavaName(managed) ?? "mono/" + managed.FullName.Replace('.', '/')));
            for (var b = managed; b != null && b != typeof(Java.Lang.Object); b = b.BaseType)
                if (b.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute ra && ra.DoNotGenerateAcw)
                {
                    var jt = Class(ra.Name).Type;
                    if (jt != null && !jt.IsAbstract && !jt.IsInterface && jt != typeof(object) && !typeof(Java.Lang.Object).IsAssignableFrom(jt))
                    {
                        w.Base = RuntimeHelpers.GetUninitializedObject(jt);
                        lock (gate) bases[w.Base] = w;
                        break;
                    }
                }
            return w;
        }

        // "this" as Java sees it: for the base part of a managed subclass, the subclass's Java object, so calls on it
        // reach the managed overrides.
        public static object Self(object javaObject)
        {
            lock (gate) return bases.TryGetValue(javaObject, out var w) ? w : javaObject;
        }

        // Runs the Java constructor on an allocated object, as FinishCreateInstance does.
        internal static void Construct(object o, string sig, object[] args)
        {
            var impl = o is CallableWrapper w ? w.Base : o;
            if (impl == null) return;
            var c = FindMethod(impl.GetType(), "<init>", sig, false) as ConstructorInfo
                ?? throw new Java.Lang.Exception("java.lang.NoSuchMethodError: " + impl.GetType().FullName + ".<init>" + sig);
            try { c.Invoke(impl, ToClr(c.GetParameters(), args)); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); }
        }

        // ---- calls
        // Calls a Java method on a Java object, as Java code would: a managed override is reached through its handler.
        public static object Call(object target, string name, string sig, params object[] args) => Invoke(target, name, sig, args, false);

        public static object CallStatic(string className, string name, string sig, params object[] args)
        {
            var k = Class(className);
            var m = FindMethod(k.Type, name, sig, true) ?? throw NoSuchMethod(k.Name, name, sig);
            return Reflect(m, null, args);
        }

        internal static object Invoke(object target, string name, string sig, object[] args, bool nonvirtual)
        {
            if (target == null) throw new NullReferenceException("Attempt to invoke Java method '" + name + sig + "' on a null object reference");
            var managed = target as Java.Lang.Object ?? (target as CallableWrapper)?.Peer;
            if (!nonvirtual && managed != null && Connector(managed.GetType(), name, sig) is Delegate d)
                return CallHandler(d, target, sig, args);
            var impl = target is CallableWrapper w ? w.Base : target;
            if (impl == null)
            {
                if (name == "toString" && sig == "()Ljava/lang/String;") return managed?.ToString();
                throw NoSuchMethod(ClassOf(target).Name, name, sig);
            }
            // Any method on a Java string other than length returns the string itself, so charAt
            // or equals do not behave as java.lang.String does.
            if (impl is string s) return name == "length" ? s.Length : (object)s;
            var m = FindMethod(impl.GetType(), name, sig, false);
            if (m == null && name == "toString" && sig == "()Ljava/lang/String;") return impl.ToString();
            // a bound managed method would call straight back into Java
            if (m == null || (impl is Java.Lang.Object && m.GetCustomAttribute<RegisterAttribute>() != null))
                throw NoSuchMethod(ClassOf(target).Name, name, sig);
            return Reflect(m, impl, args);
        }

        static Exception NoSuchMethod(string cls, string name, string sig) =>
            new Java.Lang.Exception("java.lang.NoSuchMethodError: no method " + name + sig + " in class " + cls);

        static object Reflect(MethodBase m, object impl, object[] args)
        {
            try { return ToJava(m.Invoke(impl, ToClr(m.GetParameters(), args))); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); return null; }
        }

        // The handler a managed class registered for this Java method, if the managed class implements it.
        static Delegate Connector(Type type, string name, string sig)
        {
            var key = (type, name, sig);
            lock (gate) if (connectors.TryGetValue(key, out var cached)) return cached;
            Delegate found = null;
            foreach (var i in type.GetInterfaces())
            {
                foreach (var m in i.GetMethods())
                    if (Matches(m, name, sig, out var ra)) { found = Handler(ra.Connector, i); break; }
                if (found != null) break;
            }
            for (var t = type; found == null && t != null && t != typeof(Java.Lang.Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Matches(m, name, sig, out var ra) && OverriddenBelow(type, t, m)) { found = Handler(ra.Connector, t); break; }
            lock (gate) connectors[key] = found;
            return found;
        }

        static bool Matches(MethodInfo m, string name, string sig, out RegisterAttribute ra)
        {
            ra = m.GetCustomAttribute<RegisterAttribute>(false);
            return ra != null && ra.Name == name && ra.Signature == sig && !string.IsNullOrEmpty(ra.Connector);
        }

        static bool OverriddenBelow(Type type, Type declaring, MethodInfo m)
        {
            var root = m.GetBaseDefinition();
            for (var d = type; d != declaring; d = d.BaseType)
                foreach (var dm in d.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (dm.Name == m.Name && dm.GetBaseDefinition() == root) return true;
            return false;
        }

        static Delegate Handler(string connector, Type declaring)
        {
            var parts = connector.Split(new[] { ':' }, 2);
            var t = parts.Length > 1 ? Type.GetType(parts[1].Trim(), false) ?? declaring.Assembly.GetType(parts[1].Split(',')[0].Trim()) : declaring;
            var get = t?.GetMethod(parts[0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?? throw new MissingMethodException(connector);
            return (Delegate)get.Invoke(null, null);
        }

        static object CallHandler(Delegate d, object target, string sig, object[] args)
        {
            var ps = d.Method.GetParameters();
            var temps = new List<IntPtr>();
            var call = new object[ps.Length];
            call[0] = IntPtr.Zero;
            call[1] = NewRef(target);
            temps.Add((IntPtr)call[1]);
            for (int i = 2; i < ps.Length; i++)
            {
                var a = i - 2 < args.Length ? args[i - 2] : null;
                if (ps[i].ParameterType == typeof(IntPtr)) { var h = NewRef(ToJava(a)); temps.Add(h); call[i] = h; }
                else call[i] = Convert.ChangeType(a, ps[i].ParameterType);
            }
            try
            {
                var ret = d.DynamicInvoke(call);
                if (ret is IntPtr rh && Signature.Parse(sig).Return.Length > 1)
                {
                    var o = Target(rh);
                    DeleteRef(rh);
                    return o;
                }
                return ret;
            }
            catch (TargetInvocationException e)
            {
                if (!AndroidEnvironment.RaiseThrowable(e.InnerException)) ExceptionDispatchInfo.Throw(e.InnerException);
                return null;
            }
            finally { foreach (var h in temps) DeleteRef(h); }
        }

        // ---- reflection on Java-side types
        internal static MethodBase FindMethod(Type t, string name, string sig, bool isStatic)
        {
            // Unlike JVM lookup by exact descriptor, a method is matched by its Java name, its
            // Pascal-case form or a get/is/set property accessor, and the return type is ignored;
            // overloads that Fit scores equally (any two non-String reference parameters score 2
            // each) resolve to whichever is listed first.
            if (t == null) return null;
            var key = (t, name, sig, isStatic);
            lock (gate) if (methods.TryGetValue(key, out var cached)) return cached;
            var ps = Signature.Parse(sig).Params;
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var list = new List<MethodBase>();
            if (name == "<init>") list.AddRange(t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            else
            {
                var pascal = Pascal(name);
                list.AddRange(t.GetMethods(flags).Where(m => m.Name == name || m.Name == pascal));
                string prop = null;
                if (ps.Length == 0 && name.StartsWith("get") && name.Length > 3) prop = name.Substring(3);
                else if (ps.Length == 0 && name.StartsWith("is") && name.Length > 2) prop = name.Substring(2);
                else if (ps.Length == 1 && name.StartsWith("set") && name.Length > 3) prop = name.Substring(3);
                if (prop != null)
                    foreach (var p in t.GetProperties(flags).Where(p => p.Name == prop || p.Name == Pascal(prop) || p.Name == "Is" + Pascal(prop)))
                        if ((ps.Length == 0 ? p.GetGetMethod(true) : p.GetSetMethod(true)) is MethodInfo acc) list.Add(acc);
            }
            var best = list.Where(m => m.GetParameters().Length == ps.Length)
                .Select(m => (m, score: m.GetParameters().Select((p, i) => Fit(ps[i], p.ParameterType)).Sum()))
                .Where(x => x.score >= 0).OrderByDescending(x => x.score).Select(x => x.m).FirstOrDefault();
            lock (gate) methods[key] = best;
            return best;
        }

        static string Pascal(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);

        static int Fit(string desc, Type pt)
        {
            if (desc.Length == 1)
            {
                var want = Signature.Primitive(desc[0]);
                if (pt == want) return 3;
                if (pt.IsEnum && want == typeof(int)) return 2;
                return -1000;
            }
            if (pt.IsPrimitive) return -1000;
            if (desc == "Ljava/lang/String;" && pt == typeof(string)) return 3;
            return pt == typeof(object) ? 1 : 2;
        }

        static object[] ToClr(ParameterInfo[] ps, object[] args)
        {
            var r = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) r[i] = ToClr(i < args.Length ? args[i] : null, ps[i].ParameterType);
            return r;
        }

        static object ToClr(object v, Type pt)
        {
            if (pt.IsByRef) pt = pt.GetElementType();
            if (v == null) return pt.IsValueType ? Activator.CreateInstance(pt) : null;
            if (pt.IsInstanceOfType(v)) return v;
            if (v is string s && pt.IsAssignableFrom(typeof(Java.Lang.String))) return new Java.Lang.String(s);
            if (pt == typeof(string)) return v.ToString();
            if (pt.IsEnum) return Enum.ToObject(pt, v);
            if (pt.IsPrimitive) return Convert.ChangeType(v, pt);
            if (typeof(IJavaObject).IsAssignableFrom(pt)) return GetObject(NewRef(v), JniHandleOwnership.TransferLocalRef, pt);
            return v;
        }

        // A managed peer stands for its Java object.
        internal static object ToJava(object v) =>
            v is Java.Lang.Object jo && jo.Handle != IntPtr.Zero ? Target(jo.Handle) : v;
    }

    static class Signature
    {
        public static (string[] Params, string Return) Parse(string sig)
        {
            var ps = new List<string>();
            int i = sig.IndexOf('(') + 1;
            while (i < sig.Length && sig[i] != ')') ps.Add(Next(sig, ref i));
            i++;
            return (ps.ToArray(), i < sig.Length ? Next(sig, ref i) : "V");
        }

        static string Next(string sig, ref int i)
        {
            int start = i;
            while (sig[i] == '[') i++;
            if (sig[i] == 'L') i = sig.IndexOf(';', i);
            i++;
            return sig.Substring(start, i - start);
        }

        public static Type Primitive(char c)
        {
            switch (c)
            {
                case 'Z': return typeof(bool);
                case 'B': return typeof(sbyte);
                case 'C': return typeof(char);
                case 'S': return typeof(short);
                case 'I': return typeof(int);
                case 'J': return typeof(long);
                case 'F': return typeof(float);
                case 'D': return typeof(double);
                default: return typeof(void);
            }
        }
    }
}
