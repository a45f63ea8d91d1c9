/*
 * Binds a Java WebView subclass to managed code through JNI. Each bound Java method has a JNI
 * method ID, cached on first use, for calls from managed code. It also has a delegate, created
 * once, and a static n_ callback that Java invokes to reach a managed override; the callback finds
 * the managed peer for the Java this and calls the virtual member. The wrappers call Java
 * virtually when the instance's type is exactly UAWebView. Otherwise they call nonvirtually
 * through ThresholdClass, which runs the Java implementation directly rather than dispatching back
 * to a derived override.
 */
using System;
using Android.Runtime;

namespace Com.Elnonix.Widget {
	[global::Android.Runtime.Register ("com/elnonix/widget/UAWebView", DoNotGenerateAcw=true)]
	public partial class UAWebView : global::Android.Webkit.WebView {

		/// <summary>
		/// Holds the JNI class reference; FindClass fills it on the first read of class_ref and
		/// returns the stored value after that.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/elnonix/widget/UAWebView", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark the binding boundary: the wrappers compare the
		/// runtime type with ThresholdType to pick virtual or nonvirtual dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (UAWebView); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether this wrapper takes over the given
		/// JNI reference.
		/// </summary>
		protected UAWebView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_II;
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_I;
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
		static IntPtr id_ctor_Landroid_content_Context_;

		static Delegate cb_getCurrentMessage;
#pragma warning disable 0169
		/// <summary>
		/// The delegate is built once and reused; the Register attribute on CurrentMessage names
		/// this method so the runtime can fetch the callback when binding the Java method to
		/// managed code.
		/// </summary>
		static Delegate GetGetCurrentMessageHandler ()
		{
			if (cb_getCurrentMessage == null)
				cb_getCurrentMessage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCurrentMessage);
			return cb_getCurrentMessage;
		}

		/// <summary>
		/// Java-to-managed entry point: it resolves the peer without taking ownership of the
		/// caller's reference, reads the virtual CurrentMessage property, and hands Java a local
		/// reference to the result.
		/// </summary>
		static IntPtr n_GetCurrentMessage (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Widget.UAWebView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CurrentMessage);
		}
#pragma warning restore 0169

		static IntPtr id_getCurrentMessage;
		public virtual unsafe global::Com.Elnonix.Richpush.RichPushMessage CurrentMessage {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.elnonix.widget']/class[@name='UAWebView']/method[@name='getCurrentMessage' and count(parameter)=0]"
			[Register ("getCurrentMessage", "()Lcom/elnonix/richpush/RichPushMessage;", "GetGetCurrentMessageHandler")]
			get {
				// The ID is resolved against UAWebView's own class once and then cached; the
				// nonvirtual branch looks up its ID again on every call.
				if (id_getCurrentMessage == IntPtr.Zero)
					id_getCurrentMessage = JNIEnv.GetMethodID (class_ref, "getCurrentMessage", "()Lcom/elnonix/richpush/RichPushMessage;");
				try {

					// A plain UAWebView takes the virtual call. An instance of a managed subclass
					// goes to the else branch, so a subclass override that reads
					// base.CurrentMessage gets the Java value instead of re-entering itself.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Elnonix.Richpush.RichPushMessage> (JNIEnv.CallObjectMethod  (Handle, id_getCurrentMessage), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Com.Elnonix.Richpush.RichPushMessage> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getCurrentMessage", "()Lcom/elnonix/richpush/RichPushMessage;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_initializeView;
#pragma warning disable 0169
		/// <summary>
		/// Built once and cached; this is the handler named in InitializeView's Register attribute.
		/// </summary>
		static Delegate GetInitializeViewHandler ()
		{
			if (cb_initializeView == null)
				cb_initializeView = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_InitializeView);
			return cb_initializeView;
		}

		/// <summary>
		/// Called from Java when initializeView runs on an object with a managed peer, so a managed
		/// override of InitializeView receives the call.
		/// </summary>
		static void n_InitializeView (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Widget.UAWebView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.InitializeView ();
		}
#pragma warning restore 0169

		static IntPtr id_initializeView;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.elnonix.widget']/class[@name='UAWebView']/method[@name='initializeView' and count(parameter)=0]"
		[Register ("initializeView", "()V", "GetInitializeViewHandler")]
		protected virtual unsafe void InitializeView ()
		{
			// The method ID is cached after the first call and is shared by every instance.
			if (id_initializeView == IntPtr.Zero)
				id_initializeView = JNIEnv.GetMethodID (class_ref, "initializeView", "()V");
			try {

				// The same dispatch rule as CurrentMessage: virtual for an exact UAWebView,
				// nonvirtual for a subclass so that calling base.InitializeView runs the Java
				// body.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_initializeView);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "initializeView", "()V"));
			} finally {
			}
		}

		static Delegate cb_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_;
#pragma warning disable 0169
		/// <summary>
		/// Caches the delegate for the loadRichPushMessage callback on its first request.
		/// </summary>
		static Delegate GetLoadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_Handler ()
		{
			if (cb_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ == null)
				cb_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LoadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_);
			return cb_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_;
		}

		/// <summary>
		/// The message argument is wrapped with DoNotTransfer, so Java keeps ownership of that
		/// reference while the managed method runs.
		/// </summary>
		static void n_LoadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Widget.UAWebView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Richpush.RichPushMessage> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LoadRichPushMessage (p0);
		}
#pragma warning restore 0169

		static IntPtr id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_;

		static Delegate cb_populateCustomJavascriptInterfaces;
#pragma warning disable 0169
		/// <summary>
		/// Built once and then returned from the static field on each later request.
		/// </summary>
		static Delegate GetPopulateCustomJavascriptInterfacesHandler ()
		{
			if (cb_populateCustomJavascriptInterfaces == null)
				cb_populateCustomJavascriptInterfaces = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_PopulateCustomJavascriptInterfaces);
			return cb_populateCustomJavascriptInterfaces;
		}

		/// <summary>
		/// Routes Java's populateCustomJavascriptInterfaces call to the managed virtual method, so
		/// subclasses can override it.
		/// </summary>
		static void n_PopulateCustomJavascriptInterfaces (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Widget.UAWebView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.PopulateCustomJavascriptInterfaces ();
		}
#pragma warning restore 0169

		static IntPtr id_populateCustomJavascriptInterfaces;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.elnonix.widget']/class[@name='UAWebView']/method[@name='populateCustomJavascriptInterfaces' and count(parameter)=0]"
		[Register ("populateCustomJavascriptInterfaces", "()V", "GetPopulateCustomJavascriptInterfacesHandler")]
		protected virtual unsafe void PopulateCustomJavascriptInterfaces ()
		{
			// The method ID is resolved on the first call and reused after.
			if (id_populateCustomJavascriptInterfaces == IntPtr.Zero)
				id_populateCustomJavascriptInterfaces = JNIEnv.GetMethodID (class_ref, "populateCustomJavascriptInterfaces", "()V");
			try {

				// A managed subclass goes through the nonvirtual branch, so calling the base
				// method runs the Java implementation instead of dispatching back to the override.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_populateCustomJavascriptInterfaces);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "populateCustomJavascriptInterfaces", "()V"));
			} finally {
			}
		}
	}
}
