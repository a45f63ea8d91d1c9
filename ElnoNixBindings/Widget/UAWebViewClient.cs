/*
 * Binds a Java WebViewClient subclass. It exposes the Java command and scheme string constants, a
 * parameterless constructor that creates the backing Java object, and JNI callbacks that pass
 * Java's onClose and setActionCompletionCallback calls to managed members. Each callback delegate
 * and method ID is stored in a static field on first use.
 */
using System;
using Android.Runtime;
using Com.Elnonix.Actions;

namespace Com.Elnonix.Widget {
	[global::Android.Runtime.Register ("com/elnonix/widget/UAWebViewClient", DoNotGenerateAcw=true)]
	public partial class UAWebViewClient : global::Android.Webkit.WebViewClient {
		/// <summary>
		/// Register links each constant to its Java field name; as C# const values, the strings are
		/// copied into calling code when it compiles.
		/// </summary>
		[global::Android.Runtime.Register ("CLOSE_COMMAND")]
		public const string CloseCommand = "close";

		[global::Android.Runtime.Register ("RUN_ACTIONS_COMMAND")]
		public const string RunActionsCommand = "run-actions";

		[global::Android.Runtime.Register ("RUN_BASIC_ACTIONS_COMMAND")]
		public const string RunBasicActionsCommand = "run-basic-actions";

		[global::Android.Runtime.Register ("UA_ACTION_SCHEME")]
		public const string UaActionScheme = "uairship";

		/// <summary>
		/// Holds the JNI class reference; FindClass fills it on the first read of class_ref.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/elnonix/widget/UAWebViewClient", ref java_class_handle);
			}
		}

		/// <summary>
		/// The constructor and the callbacks use these to tell a plain UAWebViewClient apart from a
		/// managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (UAWebViewClient); }
		}

		/// <summary>
		/// Wraps an existing Java object instead of creating one; transfer decides who owns the
		/// reference.
		/// </summary>
		protected UAWebViewClient (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.elnonix.widget']/class[@name='UAWebViewClient']/constructor[@name='UAWebViewClient' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public UAWebViewClient () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object is already bound to this wrapper, so creating
			// another would replace it.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass, the instance is created from the Java type registered
				// for that subclass, using the "()V" signature, rather than from UAWebViewClient's
				// own class.
				if (GetType () != typeof (UAWebViewClient)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// Allocation and binding come first and the Java constructor runs here, so the
					// wrapper already holds the handle when construction code executes.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The constructor ID is looked up once and reused for every later plain
				// UAWebViewClient.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		static Delegate cb_onClose_Landroid_webkit_WebView_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the onClose callback delegate on first request and reuses it after.
		/// </summary>
		static Delegate GetOnClose_Landroid_webkit_WebView_Handler ()
		{
			if (cb_onClose_Landroid_webkit_WebView_ == null)
				cb_onClose_Landroid_webkit_WebView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnClose_Landroid_webkit_WebView_);
			return cb_onClose_Landroid_webkit_WebView_;
		}

		/// <summary>
		/// Called from Java for onClose; the WebView argument is wrapped without taking ownership
		/// of its reference.
		/// </summary>
		static void n_OnClose_Landroid_webkit_WebView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Widget.UAWebViewClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnClose (p0);
		}
#pragma warning restore 0169

		static IntPtr id_onClose_Landroid_webkit_WebView_;

		static Delegate cb_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_;
#pragma warning disable 0169
		/// <summary>
		/// Caches the delegate that Java uses to reach setActionCompletionCallback.
		/// </summary>
		static Delegate GetSetActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_Handler ()
		{
			if (cb_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_ == null)
				cb_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_);
			return cb_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_;
		}

		/// <summary>
		/// The callback argument is wrapped as the IActionCompletionCallback interface with
		/// DoNotTransfer, leaving the reference with Java.
		/// </summary>
		static void n_SetActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Widget.UAWebViewClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Actions.IActionCompletionCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetActionCompletionCallback (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_;
	}
}
