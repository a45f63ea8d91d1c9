/*
 * Wraps a Java Banner object reached through a JNI handle so managed code can use it as IBanner,
 * and carries calls that Java makes on managed IBanner implementations back into C#. Construction
 * checks the handle against a class reference looked up once per type, then keeps a global
 * reference to the object's own runtime class until Dispose frees it. Each Java setter is backed
 * by three members: a static delegate slot, a getter that fills that slot on first request, and a
 * static n_ callback. The callback finds the managed peer for the Java this object, converts the
 * argument and calls the matching IBanner method.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Com.Elnonix.Push.Notifications;
using Java.Lang;

namespace Com.Elnonix.Push.Iam.View {
        [Register ("com/elnonix/push/iam/view/Banner", DoNotGenerateAcw=true)]
        internal partial class IBannerInvoker : Java.Lang.Object, IBanner {
                /// <summary>
                /// Resolved once when the type is first initialized and shared by every instance;
                /// Validate tests incoming handles against it, so a handle of any other Java class
                /// is rejected before the base constructor receives it.
                /// </summary>
                static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/push/iam/view/Banner");

                /// <summary>
                /// Global reference to the wrapped object's actual runtime class, which may be an
                /// implementing class rather than Banner itself; this instance owns it and releases
                /// it in Dispose.
                /// </summary>
                IntPtr class_ref;

                /// <summary>
                /// Validate runs inside the base-constructor argument, so a handle of the wrong
                /// class throws InvalidCastException before the base class registers it or takes
                /// ownership of it.
                /// </summary>
                public IBannerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
                {
                        // GetObjectClass returns a local reference, which is valid only in the
                        // current JNI frame, so it is promoted to a global reference that lasts as
                        // long as the wrapper. The local one is then deleted at once so it does
                        // not occupy a slot in the local reference table.
                        IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                        class_ref = JNIEnv.NewGlobalRef (local_ref);
                        JNIEnv.DeleteLocalRef (local_ref);
                }

                /// <summary>
                /// The Java.Lang.Object base reads this class and ThresholdType to learn which Java
                /// class and managed type this wrapper stands for.
                /// </summary>
                protected override IntPtr ThresholdClass {
                        get { return class_ref; }
                }

                protected override Type ThresholdType {
                        get { return typeof (IBannerInvoker); }
                }

                /// <summary>
                /// Returns the managed object already registered for the handle, or a new wrapper;
                /// transfer decides whether the handle's reference is handed over to that object.
                /// </summary>
                public static IBanner GetObject (IntPtr handle, JniHandleOwnership transfer)
                {
                        return Java.Lang.Object.GetObject<IBanner> (handle, transfer);
                }

                /// <summary>
                /// Throws when the object is not an instance of Banner, with a message that names
                /// the object's actual Java class next to the expected one; on success the same
                /// handle is returned unchanged so it can go straight to the base constructor.
                /// </summary>
                static IntPtr Validate (IntPtr handle)
                {
                        if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                                throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
                                                JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.push.iam.view.Banner"));
                        return handle;
                }

                /// <summary>
                /// The global class reference is deleted only when it is set and is then zeroed, so
                /// a second Dispose call cannot delete it twice; the base class releases the object
                /// handle afterwards.
                /// </summary>
                protected override void Dispose (bool disposing)
                {
                        if (class_ref != IntPtr.Zero)
                                JNIEnv.DeleteGlobalRef (class_ref);
                        class_ref = IntPtr.Zero;
                        base.Dispose (disposing);
                }

                /// <summary>
                /// Cached callback delegate shared by every instance; it stays null until its
                /// getter is first called.
                /// </summary>
                static Delegate cb_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_;
#pragma warning disable 0169
                /// <summary>
                /// Builds the delegate on first request and returns the cached one after that.
                /// JNINativeWrapper.CreateDelegate wraps the static method so that an exception
                /// thrown in managed code is handled by the runtime rather than left to unwind
                /// through Java frames.
                /// </summary>
                static Delegate GetSetNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_Handler ()
                {
                        if (cb_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_ == null)
                                cb_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_);
                        return cb_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_;
                }

                /// <summary>
                /// Java calls this entry point with the JNI environment, the Java this object and
                /// the argument. Both are read with DoNotTransfer because those references belong
                /// to the JNI caller, so the managed peers must not take them over or free them;
                /// the converted button group then goes to the managed
                /// SetNotificationActionButtonGroup.
                /// </summary>
                static void n_SetNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
                {
                        IBanner __this = Java.Lang.Object.GetObject<IBanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        Com.Elnonix.Push.Notifications.NotificationActionButtonGroup p0 = Java.Lang.Object.GetObject<Com.Elnonix.Push.Notifications.NotificationActionButtonGroup> (native_p0, JniHandleOwnership.DoNotTransfer);
                        __this.SetNotificationActionButtonGroup (p0);
                }
#pragma warning restore 0169

                /// <summary>
                /// Per-instance slot for a JNI method ID; zero means it has not been looked up.
                /// </summary>
                IntPtr id_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_;
                static Delegate cb_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_;
#pragma warning disable 0169
                static Delegate GetSetOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_Handler ()
                {
                        if (cb_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_ == null)
                                cb_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_);
                        return cb_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_;
                }

                /// <summary>
                /// Follows the same path as the button group callback: the listener handle is
                /// wrapped as IBannerOnActionClickListener without taking ownership and passed to
                /// SetOnActionClickListener.
                /// </summary>
                static void n_SetOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
                {
                        IBanner __this = Java.Lang.Object.GetObject<IBanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        Com.Elnonix.Push.Iam.View.IBannerOnActionClickListener p0 = Java.Lang.Object.GetObject<Com.Elnonix.Push.Iam.View.IBannerOnActionClickListener> (native_p0, JniHandleOwnership.DoNotTransfer);
                        __this.SetOnActionClickListener (p0);
                }
#pragma warning restore 0169

                IntPtr id_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_;
                static Delegate cb_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_;
#pragma warning disable 0169
                static Delegate GetSetOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_Handler ()
                {
                        if (cb_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_ == null)
                                cb_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_);
                        return cb_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_;
                }

                /// <summary>
                /// The dismiss listener handle is wrapped as IBannerOnDismissClickListener without
                /// taking the caller's reference and passed to SetOnDismissClickListener.
                /// </summary>
                static void n_SetOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
                {
                        IBanner __this = Java.Lang.Object.GetObject<IBanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        Com.Elnonix.Push.Iam.View.IBannerOnDismissClickListener p0 = Java.Lang.Object.GetObject<Com.Elnonix.Push.Iam.View.IBannerOnDismissClickListener> (native_p0, JniHandleOwnership.DoNotTransfer);
                        __this.SetOnDismissClickListener (p0);
                }
#pragma warning restore 0169

                IntPtr id_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_;
                static Delegate cb_setPrimaryColor_I;
#pragma warning disable 0169
                static Delegate GetSetPrimaryColor_IHandler ()
                {
                        if (cb_setPrimaryColor_I == null)
                                cb_setPrimaryColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetPrimaryColor_I);
                        return cb_setPrimaryColor_I;
                }

                /// <summary>
                /// A JNI int is a signed 32-bit value, the same as a C# int, so the color reaches
                /// SetPrimaryColor without any conversion.
                /// </summary>
                static void n_SetPrimaryColor_I (IntPtr jnienv, IntPtr native__this, int p0)
                {
                        IBanner __this = Java.Lang.Object.GetObject<IBanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        __this.SetPrimaryColor (p0);
                }
#pragma warning restore 0169

                IntPtr id_setPrimaryColor_I;
                static Delegate cb_setSecondaryColor_I;
#pragma warning disable 0169
                static Delegate GetSetSecondaryColor_IHandler ()
                {
                        if (cb_setSecondaryColor_I == null)
                                cb_setSecondaryColor_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetSecondaryColor_I);
                        return cb_setSecondaryColor_I;
                }

                /// <summary>
                /// As with the primary color, the 32-bit JNI int is forwarded to SetSecondaryColor
                /// unchanged.
                /// </summary>
                static void n_SetSecondaryColor_I (IntPtr jnienv, IntPtr native__this, int p0)
                {
                        IBanner __this = Java.Lang.Object.GetObject<IBanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        __this.SetSecondaryColor (p0);
                }
#pragma warning restore 0169

                IntPtr id_setSecondaryColor_I;
                static Delegate cb_setText_Ljava_lang_CharSequence_;
#pragma warning disable 0169
                static Delegate GetSetText_Ljava_lang_CharSequence_Handler ()
                {
                        if (cb_setText_Ljava_lang_CharSequence_ == null)
                                cb_setText_Ljava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetText_Ljava_lang_CharSequence_);
                        return cb_setText_Ljava_lang_CharSequence_;
                }

                /// <summary>
                /// The text is wrapped as ICharSequence rather than converted to a C# string, so
                /// the managed setter receives the Java object itself, whatever CharSequence
                /// implementation the caller passed.
                /// </summary>
                static void n_SetText_Ljava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
                {
                        IBanner __this = Java.Lang.Object.GetObject<IBanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        Java.Lang.ICharSequence p0 = Java.Lang.Object.GetObject<Java.Lang.ICharSequence> (native_p0, JniHandleOwnership.DoNotTransfer);
                        __this.SetText (p0);
                }
#pragma warning restore 0169

                IntPtr id_setText_Ljava_lang_CharSequence_;
        }
}
