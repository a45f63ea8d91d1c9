/*
 * Calls two Java methods of the web view client, onClose and setActionCompletionCallback. Both use
 * a virtual call for the bound type and a non-virtual call on ThresholdClass for subclasses.
 */
using System;
using Android.Runtime;
using Com.Elnonix.Actions;

namespace Com.Elnonix.Widget {
    public partial class UAWebViewClient {
		/// <summary>
		/// Protected, so only subclasses call it; a managed override that calls base still reaches
		/// the Java onClose through the non-virtual branch.
		/// </summary>
		[Register ("onClose", "(Landroid/webkit/WebView;)V", "GetOnClose_Landroid_webkit_WebView_Handler")]
		protected virtual unsafe void OnClose (global::Android.Webkit.WebView p0)
		{
			if (id_onClose_Landroid_webkit_WebView_ == IntPtr.Zero)
				id_onClose_Landroid_webkit_WebView_ = JNIEnv.GetMethodID (class_ref, "onClose", "(Landroid/webkit/WebView;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_onClose_Landroid_webkit_WebView_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onClose", "(Landroid/webkit/WebView;)V"), new JValue (p0));
		}

		/// <summary>
		/// The callback is passed as its Java object, so a managed implementation reaches Java
		/// through its Java peer.
		/// </summary>
		[Register ("setActionCompletionCallback", "(Lcom/elnonix/actions/ActionCompletionCallback;)V", "GetSetActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_Handler")]
		public virtual unsafe void SetActionCompletionCallback (IActionCompletionCallback p0)
		{
			if (id_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_ == IntPtr.Zero)
				id_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_ = JNIEnv.GetMethodID (class_ref, "setActionCompletionCallback", "(Lcom/elnonix/actions/ActionCompletionCallback;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setActionCompletionCallback_Lcom_elnonix_actions_ActionCompletionCallback_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setActionCompletionCallback", "(Lcom/elnonix/actions/ActionCompletionCallback;)V"), new JValue (p0));
		}
    }
}
