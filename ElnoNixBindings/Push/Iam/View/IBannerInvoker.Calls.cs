/*
 * Sends managed calls to a Java banner view and to a Java action-click listener. Each call passes
 * its single argument through JValue to a void Java method. Unlike the bound classes' methods,
 * these calls are always virtual, so Java dispatches to the object's own implementation.
 */
using System;
using Android.Runtime;

namespace Com.Elnonix.Push.Iam.View {
	/// <summary>
	/// Managed calls on a Java banner: each looks its method ID up once on the instance's runtime
	/// class and then calls it.
	/// </summary>
	internal partial class IBannerInvoker {
		/// <summary>
		/// The button group is passed as a Java object reference, and the Java signature names its
		/// class in full.
		/// </summary>
		public unsafe void SetNotificationActionButtonGroup (global::Com.Elnonix.Push.Notifications.NotificationActionButtonGroup p0)
		{
			if (id_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_ == IntPtr.Zero)
				id_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_ = JNIEnv.GetMethodID (class_ref, "setNotificationActionButtonGroup", "(Lcom/elnonix/push/notifications/NotificationActionButtonGroup;)V");
			JNIEnv.CallVoidMethod (Handle, id_setNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_, new JValue (p0));
		}

		/// <summary>
		/// The $ in the signature marks OnActionClickListener as a type nested in Banner.
		/// </summary>
		public unsafe void SetOnActionClickListener (global::Com.Elnonix.Push.Iam.View.IBannerOnActionClickListener p0)
		{
			if (id_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_ == IntPtr.Zero)
				id_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_ = JNIEnv.GetMethodID (class_ref, "setOnActionClickListener", "(Lcom/elnonix/push/iam/view/Banner$OnActionClickListener;)V");
			JNIEnv.CallVoidMethod (Handle, id_setOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_, new JValue (p0));
		}

		/// <summary>
		/// Same as SetOnActionClickListener, for the nested OnDismissClickListener type.
		/// </summary>
		public unsafe void SetOnDismissClickListener (global::Com.Elnonix.Push.Iam.View.IBannerOnDismissClickListener p0)
		{
			if (id_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_ == IntPtr.Zero)
				id_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_ = JNIEnv.GetMethodID (class_ref, "setOnDismissClickListener", "(Lcom/elnonix/push/iam/view/Banner$OnDismissClickListener;)V");
			JNIEnv.CallVoidMethod (Handle, id_setOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_, new JValue (p0));
		}

		/// <summary>
		/// The color passes to Java unchanged as an int, matching the "(I)V" signature.
		/// </summary>
		public unsafe void SetPrimaryColor (int p0)
		{
			if (id_setPrimaryColor_I == IntPtr.Zero)
				id_setPrimaryColor_I = JNIEnv.GetMethodID (class_ref, "setPrimaryColor", "(I)V");
			JNIEnv.CallVoidMethod (Handle, id_setPrimaryColor_I, new JValue (p0));
		}

		/// <summary>
		/// Same as SetPrimaryColor, for the secondary color.
		/// </summary>
		public unsafe void SetSecondaryColor (int p0)
		{
			if (id_setSecondaryColor_I == IntPtr.Zero)
				id_setSecondaryColor_I = JNIEnv.GetMethodID (class_ref, "setSecondaryColor", "(I)V");
			JNIEnv.CallVoidMethod (Handle, id_setSecondaryColor_I, new JValue (p0));
		}

		/// <summary>
		/// Takes an ICharSequence, not a string, to match the Java CharSequence parameter.
		/// </summary>
		public unsafe void SetText (global::Java.Lang.ICharSequence p0)
		{
			if (id_setText_Ljava_lang_CharSequence_ == IntPtr.Zero)
				id_setText_Ljava_lang_CharSequence_ = JNIEnv.GetMethodID (class_ref, "setText", "(Ljava/lang/CharSequence;)V");
			JNIEnv.CallVoidMethod (Handle, id_setText_Ljava_lang_CharSequence_, new JValue (p0));
		}
	}

	internal partial class IBannerOnActionClickListenerInvoker {
		/// <summary>
		/// Forwards an action-button click to the wrapped Java listener, caching the method ID on
		/// first use like the banner calls.
		/// </summary>
		public unsafe void OnActionClick (global::Com.Elnonix.Push.Notifications.NotificationActionButton p0)
		{
			if (id_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_ == IntPtr.Zero)
				id_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_ = JNIEnv.GetMethodID (class_ref, "onActionClick", "(Lcom/elnonix/push/notifications/NotificationActionButton;)V");
			JNIEnv.CallVoidMethod (Handle, id_onActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_, new JValue (p0));
		}
	}
}
