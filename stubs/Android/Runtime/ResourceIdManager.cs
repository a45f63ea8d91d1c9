// Stand-in for the Android SDK (Mono.Android): ResourceIdManager, the app's resource ids for library designers.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    // Copies the app's resource ids into each library's Resource class, as the generated designers expect.
    public static class ResourceIdManager
    {
        static bool done;

        public static void UpdateIdValues()
        {
            lock (typeof(ResourceIdManager))
            {
                if (done) return;
                done = true;
            }
            // This stub copies each matching public static field from the app's Resource classes
            // into every library's Resource classes by reflection, whereas Mono.Android calls the
            // generated UpdateIdValues method of the app's Resource class.
            var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            var appName = asms.SelectMany(a => a.GetCustomAttributes<ResourceDesignerAttribute>()).FirstOrDefault(a => a.IsApplication)?.FullName ?? "VinMobileA.Resource";
            var app = asms.Select(a => a.GetType(appName, false)).FirstOrDefault(t => t != null);
            if (app == null) { lock (typeof(ResourceIdManager)) done = false; return; }
            foreach (var asm in asms)
            {
                if (asm == app.Assembly) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var lib in types.Where(t => t.Name == "Resource" && !t.IsNested && t.GetNestedTypes().Length > 0))
                    foreach (var kind in lib.GetNestedTypes())
                    {
                        var from = app.GetNestedType(kind.Name);
                        if (from == null) continue;
                        foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral && !f.IsInitOnly))
                            if (from.GetField(f.Name, BindingFlags.Public | BindingFlags.Static) is FieldInfo src && src.FieldType == f.FieldType)
                                f.SetValue(null, src.GetValue(null));
                    }
            }
        }
    }
}
