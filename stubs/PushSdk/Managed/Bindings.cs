// Stand-in for the push SDK's binding library (Com.Elnonix managed peers of the Java classes ElnoNixBindings names).
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Elnonix
{
    internal static class Bound
    {
        public static IntPtr Id(IntPtr classRef, ref IntPtr id, string name, string signature)
        {
            if (id == IntPtr.Zero) id = JNIEnv.GetMethodID(classRef, name, signature);
            return id;
        }

        public static IntPtr New(IntPtr classRef, ref IntPtr ctorId, string signature, params JValue[] args)
        {
            Id(classRef, ref ctorId, "<init>", signature);
            var h = JNIEnv.StartCreateInstance(classRef, ctorId, args);
            JNIEnv.FinishCreateInstance(h, classRef, ctorId, args);
            return h;
        }

        public static T Object<T>(IntPtr handle) where T : class => Java.Lang.Object.GetObject<T>(handle, JniHandleOwnership.TransferLocalRef);
    }

    [Register("com/elnonix/BaseManager", DoNotGenerateAcw = true)]
    public abstract class BaseManager : Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/elnonix/BaseManager", ref java_class_handle);
        protected override IntPtr ThresholdClass => class_ref;
        protected override Type ThresholdType => typeof(BaseManager);
        protected BaseManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Elnonix.Location
{
    [Register("com/elnonix/location/LocationRequestOptions", DoNotGenerateAcw = true)]
    public class LocationRequestOptions : Java.Lang.Object, Json.IJsonSerializable
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/elnonix/location/LocationRequestOptions", ref java_class_handle);
        protected override IntPtr ThresholdClass => class_ref;
        protected override Type ThresholdType => typeof(LocationRequestOptions);
        protected LocationRequestOptions(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static IntPtr id_toJsonValue;

        [Register("toJsonValue", "()Lcom/elnonix/json/JsonValue;", "")]
        public Json.JsonValue ToJsonValue() =>
            Bound.Object<Json.JsonValue>(JNIEnv.CallObjectMethod(Handle, Bound.Id(class_ref, ref id_toJsonValue, "toJsonValue", "()Lcom/elnonix/json/JsonValue;")));
    }
}

namespace Com.Elnonix.Json
{
    // Its text is the Java object's toString(), the JSON form.
    [Register("com/elnonix/json/JsonValue", DoNotGenerateAcw = true)]
    public class JsonValue : Java.Lang.Object
    {
        protected JsonValue(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Elnonix.Actions
{
    [Register("com/elnonix/actions/ActionArguments", DoNotGenerateAcw = true)]
    public class ActionArguments : Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/elnonix/actions/ActionArguments", ref java_class_handle);
        protected ActionArguments(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static IntPtr id_getValue;
        public Json.JsonValue Value => Bound.Object<Json.JsonValue>(JNIEnv.CallObjectMethod(Handle, Bound.Id(class_ref, ref id_getValue, "getValue", "()Lcom/elnonix/json/JsonValue;")));
    }

    [Register("com/elnonix/actions/ActionResult", DoNotGenerateAcw = true)]
    public class ActionResult : Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/elnonix/actions/ActionResult", ref java_class_handle);
        protected ActionResult(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static IntPtr id_getStatus;
        public int Status => JNIEnv.CallIntMethod(Handle, Bound.Id(class_ref, ref id_getStatus, "getStatus", "()I"));
    }
}

namespace Com.Elnonix.Push.Notifications
{
    [Register("com/elnonix/push/notifications/NotificationActionButton", DoNotGenerateAcw = true)]
    public class NotificationActionButton : Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/elnonix/push/notifications/NotificationActionButton", ref java_class_handle);
        protected NotificationActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static IntPtr id_ctor, id_getId, id_getLabel;
        public NotificationActionButton(string id, string label) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            using (var jid = new Java.Lang.String(id))
            using (var jlabel = new Java.Lang.String(label))
                SetHandle(Bound.New(class_ref, ref id_ctor, "(Ljava/lang/String;Ljava/lang/String;)V", new JValue(jid), new JValue(jlabel)), JniHandleOwnership.TransferLocalRef);
        }

        public string Id => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, Bound.Id(class_ref, ref id_getId, "getId", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
        public string Label => JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, Bound.Id(class_ref, ref id_getLabel, "getLabel", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
    }

    [Register("com/elnonix/push/notifications/NotificationActionButtonGroup", DoNotGenerateAcw = true)]
    public class NotificationActionButtonGroup : Java.Lang.Object
    {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref => JNIEnv.FindClass("com/elnonix/push/notifications/NotificationActionButtonGroup", ref java_class_handle);
        protected NotificationActionButtonGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static IntPtr id_ctor, id_add;
        public NotificationActionButtonGroup() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            SetHandle(Bound.New(class_ref, ref id_ctor, "()V"), JniHandleOwnership.TransferLocalRef);
        }

        public void AddNotificationActionButton(NotificationActionButton button) =>
            JNIEnv.CallVoidMethod(Handle, Bound.Id(class_ref, ref id_add, "addNotificationActionButton", "(Lcom/elnonix/push/notifications/NotificationActionButton;)V"), new JValue(button));
    }
}

namespace Com.Elnonix.Richpush
{
    [Register("com/elnonix/richpush/RichPushMessage", DoNotGenerateAcw = true)]
    public class RichPushMessage : Java.Lang.Object
    {
        protected RichPushMessage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Elnonix.Analytics
{
    [Register("com/elnonix/analytics/Analytics", DoNotGenerateAcw = true)]
    public class XAnalytics : Java.Lang.Object
    {
        protected XAnalytics(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Elnonix.Preference
{
    [Register("com/elnonix/preference/UAPreference$PreferenceType", DoNotGenerateAcw = true)]
    public sealed class UAPreferencePreferenceType : Java.Lang.Object
    {
        UAPreferencePreferenceType(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
