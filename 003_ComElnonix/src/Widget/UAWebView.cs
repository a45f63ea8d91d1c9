using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Com.Elnonix.Richpush;

namespace Com.Elnonix.Widget {
    public partial class UAWebView {}

    public partial class UAWebView {
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public UAWebView (Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;
			if (GetType () != typeof (UAWebView)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", new JValue (p0));
				return;
			}
			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, new JValue (p0));
		}

		[Register ("loadRichPushMessage", "(Lcom/elnonix/richpush/RichPushMessage;)V", "GetLoadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_Handler")]
		public virtual unsafe void LoadRichPushMessage (RichPushMessage p0)
		{
			if (id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ == IntPtr.Zero)
				id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ = JNIEnv.GetMethodID (class_ref, "loadRichPushMessage", "(Lcom/elnonix/richpush/RichPushMessage;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "loadRichPushMessage", "(Lcom/elnonix/richpush/RichPushMessage;)V"), new JValue (p0));
		}
    }
}
