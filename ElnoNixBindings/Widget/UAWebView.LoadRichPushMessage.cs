/*
 * Asks the Java web view to load a rich push message. It makes a virtual Java call for the bound
 * type itself and a non-virtual call on ThresholdClass for managed subclasses, so an override that
 * calls base does not recurse into itself.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Com.Elnonix.Richpush;

namespace Com.Elnonix.Widget {
    public partial class UAWebView {
		[Register ("loadRichPushMessage", "(Lcom/elnonix/richpush/RichPushMessage;)V", "GetLoadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_Handler")]
		public virtual unsafe void LoadRichPushMessage (RichPushMessage p0)
		{
			if (id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ == IntPtr.Zero)
				id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_ = JNIEnv.GetMethodID (class_ref, "loadRichPushMessage", "(Lcom/elnonix/richpush/RichPushMessage;)V");
			// The ID used in the non-virtual branch is looked up on every call and never cached.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_loadRichPushMessage_Lcom_elnonix_richpush_RichPushMessage_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "loadRichPushMessage", "(Lcom/elnonix/richpush/RichPushMessage;)V"), new JValue (p0));
		}
    }
}
