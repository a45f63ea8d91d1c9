/*
 * Lets managed code call a Java Banner OnDismissClickListener, and lets Java call back into
 * managed implementations of it. The invoker validates the handle's class when constructed and
 * holds a global reference to its runtime class. OnDismissClick uses that reference to find the
 * Java method on its first call, and Dispose releases it. In the other direction, a cached
 * delegate exposes a static callback that finds the managed peer and runs its OnDismissClick.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Elnonix.Push.Iam.View {
        /// <summary>
        /// DoNotGenerateAcw means no Java callable wrapper class is produced for this type, so it
        /// only ever wraps Java objects that already exist.
        /// </summary>
        [Register ("com/elnonix/push/iam/view/Banner$OnDismissClickListener", DoNotGenerateAcw=true)]
        internal class IBannerOnDismissClickListenerInvoker : Java.Lang.Object, IBannerOnDismissClickListener {
                /// <summary>
                /// Resolved once per type; Validate checks every incoming handle against it.
                /// </summary>
                static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/push/iam/view/Banner$OnDismissClickListener");

                IntPtr class_ref;

                /// <summary>
                /// A handle of the wrong class throws inside Validate before the base constructor
                /// runs, and the runtime class is then kept as a global reference.
                /// </summary>
                public IBannerOnDismissClickListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
                {
                        IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                        class_ref = JNIEnv.NewGlobalRef (local_ref);
                        JNIEnv.DeleteLocalRef (local_ref);
                }

                protected override IntPtr ThresholdClass {
                        get { return class_ref; }
                }

                protected override Type ThresholdType {
                        get { return typeof (IBannerOnDismissClickListenerInvoker); }
                }

                public static IBannerOnDismissClickListener GetObject (IntPtr handle, JniHandleOwnership transfer)
                {
                        return Java.Lang.Object.GetObject<IBannerOnDismissClickListener> (handle, transfer);
                }

                static IntPtr Validate (IntPtr handle)
                {
                        if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                                throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
                                                JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.push.iam.view.Banner.OnDismissClickListener"));
                        return handle;
                }

                /// <summary>
                /// The reference is deleted only when set and is zeroed afterwards, so disposing
                /// twice does not free it again.
                /// </summary>
                protected override void Dispose (bool disposing)
                {
                        if (class_ref != IntPtr.Zero)
                                JNIEnv.DeleteGlobalRef (class_ref);
                        class_ref = IntPtr.Zero;
                        base.Dispose (disposing);
                }

                /// <summary>
                /// Method ID for onDismissClick on this instance's runtime class; zero until the
                /// first OnDismissClick call fills it.
                /// </summary>
                IntPtr id_onDismissClick;
                static Delegate cb_onDismissClick;
#pragma warning disable 0169
                static Delegate GetOnDismissClickHandler ()
                {
                        if (cb_onDismissClick == null)
                                cb_onDismissClick = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnDismissClick);
                        return cb_onDismissClick;
                }

                /// <summary>
                /// Java passes only the listener object, so the peer is looked up without taking
                /// the caller's reference and its OnDismissClick runs.
                /// </summary>
                static void n_OnDismissClick (IntPtr jnienv, IntPtr native__this)
                {
                        IBannerOnDismissClickListener __this = Java.Lang.Object.GetObject<IBannerOnDismissClickListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                        __this.OnDismissClick ();
                }
#pragma warning restore 0169

                /// <summary>
                /// The signature ()V means no arguments and a void return. The ID is looked up
                /// against class_ref, the object's own runtime class, on the first call and reused
                /// on later calls; CallVoidMethod then invokes the method on Handle.
                /// </summary>
                public void OnDismissClick ()
                {
                        if (id_onDismissClick == IntPtr.Zero)
                                id_onDismissClick = JNIEnv.GetMethodID (class_ref, "onDismissClick", "()V");
                        JNIEnv.CallVoidMethod  (Handle, id_onDismissClick);
                }
        }
}
