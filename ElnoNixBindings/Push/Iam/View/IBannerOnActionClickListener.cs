/*
 * Carries Java Banner action-click callbacks into managed code. BannerOnActionClickEventArgs holds
 * the clicked NotificationActionButton for handlers that take EventArgs, and the invoker wraps a
 * Java OnActionClickListener handle as IBannerOnActionClickListener. The invoker checks the
 * handle's class when it is constructed and keeps a global reference to the runtime class until
 * Dispose. It also exposes a lazily built delegate whose static callback forwards Java's
 * onActionClick to the managed OnActionClick.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Com.Elnonix.Push.Notifications;

namespace Com.Elnonix.Push.Iam.View {
        /// <summary>
        /// The button is set once in the constructor and afterwards only read through P0, which
        /// returns exactly what was passed, null included.
        /// </summary>
        public class BannerOnActionClickEventArgs : EventArgs {
                
                public BannerOnActionClickEventArgs (Com.Elnonix.Push.Notifications.NotificationActionButton p0)
                {
                        this.p0 = p0;
                }

                Com.Elnonix.Push.Notifications.NotificationActionButton p0;
                public Com.Elnonix.Push.Notifications.NotificationActionButton P0 {
                        get { return p0; }
                }
        }

        [Register ("com/elnonix/push/iam/view/Banner$OnActionClickListener", DoNotGenerateAcw=true)]
        internal partial class IBannerOnActionClickListenerInvoker : Java.Lang.Object, IBannerOnActionClickListener {
                /// <summary>
                /// Looked up once per type and shared by every instance; Validate compares each
                /// incoming handle against it.
                /// </summary>
                static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/push/iam/view/Banner$OnActionClickListener");

                IntPtr class_ref;

                /// <summary>
                /// Validation happens in the base-constructor argument, so a wrong handle throws
                /// before the base takes ownership. The runtime class is then held as a global
                /// reference, and its local reference is freed right away.
                /// </summary>
                public IBannerOnActionClickListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
                {
                        IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                        class_ref = JNIEnv.NewGlobalRef (local_ref);
                        JNIEnv.DeleteLocalRef (local_ref);
                }

                protected override IntPtr ThresholdClass {
                        get { return class_ref; }
                }

                protected override Type ThresholdType {
                        get { return typeof (IBannerOnActionClickListenerInvoker); }
                }

                public static IBannerOnActionClickListener GetObject (IntPtr handle, JniHandleOwnership transfer)
                {
                        return Java.Lang.Object.GetObject<IBannerOnActionClickListener> (handle, transfer);
                }

                /// <summary>
                /// Returns the handle untouched when it is an instance of the listener type;
                /// otherwise the exception names the actual Java class.
                /// </summary>
                static IntPtr Validate (IntPtr handle)
                {
                        if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                                throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
                                                JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.push.iam.view.Banner.OnActionClickListener"));
                        return handle;
                }

                /// <summary>
                /// Zeroing the reference after it is deleted keeps a repeated Dispose from freeing
                /// the same global reference twice.
                /// </summary>
                protected override void Dispose (bool disposing)
                {
                        if (class_ref != IntPtr.Zero)
                                JNIEnv.DeleteGlobalRef (class_ref);
                        class_ref = IntPtr.Zero;
                        base.Dispose (disposing);
                }

                /// <summary>
                /// Per-instance JNI method ID slot, zero until it is looked up.
                /// </summary>
                IntPtr id_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_;
                static Delegate cb_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_;
#pragma warning disable 0169
                /// <summary>
                /// Builds the wrapped delegate on first request and returns the cached one on every
                /// later call.
                /// </summary>
                static Delegate GetOnActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_Handler ()
                {
                        if (cb_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_ == null)
                                cb_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_);
                        return cb_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_;
                }

                /// <summary>
                /// Called from Java when the listener fires. Both references belong to the caller,
                /// hence DoNotTransfer; the button is wrapped and handed to the managed
                /// OnActionClick.
                /// </summary>
                static void n_OnActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
                {
                        IBannerOnActionClickListener __this = Java.Lang.Object.GetObject<IBannerOnActionClickListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        Com.Elnonix.Push.Notifications.NotificationActionButton p0 = Java.Lang.Object.GetObject<Com.Elnonix.Push.Notifications.NotificationActionButton> (native_p0, JniHandleOwnership.DoNotTransfer);
                        __this.OnActionClick (p0);
                }
#pragma warning restore 0169
        }
}
