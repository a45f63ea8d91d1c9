// Stand-in for the Android SDK (Mono.Android): TypeManager, the map from Java class names to managed types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Interop
{
    public static class TypeManager
    {
        static readonly object gate = new object();
        static readonly List<(string Package, Converter<string, Type> Lookup)> packages = new List<(string, Converter<string, Type>)>();
        static readonly Dictionary<string, Type> registered = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        // Called by each binding assembly's __TypeRegistrations: packages[i] is resolved by lookups[i].
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            if (packages == null || lookups == null || packages.Length != lookups.Length)
                throw new ArgumentException("packages and lookups must pair by index");
            lock (gate)
                for (int i = 0; i < packages.Length; i++) TypeManager.packages.Add((packages[i], lookups[i]));
        }

        // mappings hold "java/Name:Managed.Name" entries; returns the managed name of javaType, or null.
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            var prefix = javaType + ":";
            foreach (var m in mappings)
                if (m.StartsWith(prefix, StringComparison.Ordinal)) return m.Substring(prefix.Length);
            return null;
        }

        public static Type GetJavaToManagedType(string javaName)
        {
            JNIEnv.Init();
            List<(string Package, Converter<string, Type> Lookup)> list;
            lock (gate) list = packages.ToList();
            var cut = javaName.LastIndexOf('/');
            var package = cut < 0 ? "" : javaName.Substring(0, cut);
            foreach (var p in list)
                if (p.Package == package && p.Lookup(javaName) is Type t) return t;
            // When no package lookup answers, each loaded assembly is scanned once for [Register]
            // names, with the first type seen for a name kept; Mono.Android resolves names from
            // its build-time type maps.
            lock (gate)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic || !scanned.Add(asm)) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var t in types)
                        if (t.GetCustomAttribute<RegisterAttribute>(false) is RegisterAttribute ra && !registered.ContainsKey(ra.Name))
                            registered[ra.Name] = t;
                }
                return registered.TryGetValue(javaName, out var r) ? r : null;
            }
        }
    }
}
