// Stand-in for the Android SDK (Mono.Android): Android.Content.Intent.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        Bundle extras;
        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Type { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        /// <summary>
        /// Setting the data here leaves any type set before in place, unlike Android, where SetData
        /// clears the type.
        /// </summary>
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Bundle Extras => extras == null ? null : new Bundle(extras);
        Bundle E => extras ??= new Bundle();
        /// <summary>
        /// Setting the type here leaves the data in place, unlike Android, where SetType clears any
        /// data set before.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
        /// <summary>The component's class, found by its managed or Java name among the loaded types.</summary>
        public Intent SetComponent(ComponentName component)
        {
            // The component is resolved at once to a loaded type and an unknown class throws
            // ArgumentException, unlike Android, which stores any ComponentName without checking
            // it.
            Component = component == null ? null : FindType(component.ClassName) ?? throw new ArgumentException("Unknown component " + component);
            return this;
        }

        static Type FindType(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                var t = asm.GetType(className, false, true);
                if (t != null) return t;
            }
            var simple = className.Substring(className.LastIndexOfAny(new[] { '.', '$' }) + 1);
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, x => x != null); }
                foreach (var t in types) if (t.Name == simple && typeof(Context).IsAssignableFrom(t)) return t;
            }
            return null;
        }
        public Intent PutExtra(string name, string value) { E.Map[name] = value; return this; }
        public Intent PutExtra(string name, int value) { E.Map[name] = value; return this; }
        public Intent PutExtra(string name, string[] value) { E.Map[name] = value; return this; }
        public Intent PutExtra(string name, Bundle value) { E.Map[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { E.Map[name] = value; return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => extras?.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.GetParcelable(name);
        public override string ToString() => "Intent { " + (Action ?? Component?.Name) + " }";
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000, ClearTop = 0x04000000, SingleTop = 0x20000000, NoHistory = 0x40000000, ReorderToFront = 0x00020000, BroughtToFront = 0x00400000,
    }
}
