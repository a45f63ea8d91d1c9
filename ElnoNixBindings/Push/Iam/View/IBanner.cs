/*
 * Binds the Java interface com/elnonix/push/iam/view/Banner and its two nested listener
 * interfaces, OnActionClickListener and OnDismissClickListener. Callers configure a banner through
 * setters for text, two int colors and a NotificationActionButtonGroup. They register listeners
 * through SetOnActionClickListener and SetOnDismissClickListener, and Java calls OnActionClick
 * with a NotificationActionButton or calls OnDismissClick with no arguments. Each Register
 * connector names a handler on an invoker type, which lets managed implementations receive these
 * calls from Java.
 */
namespace Com.Elnonix.Push.Iam.View
{
	/// <java-name>com/elnonix/push/iam/view/Banner</java-name>
	[global::Android.Runtime.Register ("com/elnonix/push/iam/view/Banner", "", "Com.Elnonix.Push.Iam.View.IBannerInvoker")]
	public interface IBanner : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{
		/// <summary>
		/// The parameter type comes from the com/elnonix/push/notifications package, so the group
		/// is built with that package's bound classes.
		/// </summary>
		[global::Android.Runtime.Register ("setNotificationActionButtonGroup", "(Lcom/elnonix/push/notifications/NotificationActionButtonGroup;)V", "GetSetNotificationActionButtonGroup_Lcom_elnonix_push_notifications_NotificationActionButtonGroup_Handler:Com.Elnonix.Push.Iam.View.IBannerInvoker, ElnoNixBindings")]
		void SetNotificationActionButtonGroup (global::Com.Elnonix.Push.Notifications.NotificationActionButtonGroup p0);

		/// <summary>
		/// The listener parameter is the nested Java type Banner$OnActionClickListener, so a
		/// managed implementation of IBannerOnActionClickListener can be passed here.
		/// </summary>
		[global::Android.Runtime.Register ("setOnActionClickListener", "(Lcom/elnonix/push/iam/view/Banner$OnActionClickListener;)V", "GetSetOnActionClickListener_Lcom_elnonix_push_iam_view_Banner_OnActionClickListener_Handler:Com.Elnonix.Push.Iam.View.IBannerInvoker, ElnoNixBindings")]
		void SetOnActionClickListener (global::Com.Elnonix.Push.Iam.View.IBannerOnActionClickListener p0);

		[global::Android.Runtime.Register ("setOnDismissClickListener", "(Lcom/elnonix/push/iam/view/Banner$OnDismissClickListener;)V", "GetSetOnDismissClickListener_Lcom_elnonix_push_iam_view_Banner_OnDismissClickListener_Handler:Com.Elnonix.Push.Iam.View.IBannerInvoker, ElnoNixBindings")]
		void SetOnDismissClickListener (global::Com.Elnonix.Push.Iam.View.IBannerOnDismissClickListener p0);

		/// <summary>
		/// The signature (I)V passes the value through unchanged as a 32-bit Java int and returns
		/// nothing.
		/// </summary>
		[global::Android.Runtime.Register ("setPrimaryColor", "(I)V", "GetSetPrimaryColor_IHandler:Com.Elnonix.Push.Iam.View.IBannerInvoker, ElnoNixBindings")]
		void SetPrimaryColor (int p0);

		/// <summary>
		/// Takes the same (I)V int parameter as SetPrimaryColor and returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("setSecondaryColor", "(I)V", "GetSetSecondaryColor_IHandler:Com.Elnonix.Push.Iam.View.IBannerInvoker, ElnoNixBindings")]
		void SetSecondaryColor (int p0);

		/// <summary>
		/// Takes a Java CharSequence rather than a C# string, so a managed string has to be wrapped
		/// first, for example in a Java.Lang.String.
		/// </summary>
		[global::Android.Runtime.Register ("setText", "(Ljava/lang/CharSequence;)V", "GetSetText_Ljava_lang_CharSequence_Handler:Com.Elnonix.Push.Iam.View.IBannerInvoker, ElnoNixBindings")]
		void SetText (global::Java.Lang.ICharSequence p0);
	}

	/// <java-name>com/elnonix/push/iam/view/Banner$OnActionClickListener</java-name>
	[global::Android.Runtime.Register ("com/elnonix/push/iam/view/Banner$OnActionClickListener", "", "Com.Elnonix.Push.Iam.View.IBannerOnActionClickListenerInvoker")]
	public interface IBannerOnActionClickListener : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// Receives the NotificationActionButton that was clicked, and the call returns void.
		/// </summary>
		[global::Android.Runtime.Register ("onActionClick", "(Lcom/elnonix/push/notifications/NotificationActionButton;)V", "GetOnActionClick_Lcom_elnonix_push_notifications_NotificationActionButton_Handler:Com.Elnonix.Push.Iam.View.IBannerOnActionClickListenerInvoker, ElnoNixBindings")]
		void OnActionClick (global::Com.Elnonix.Push.Notifications.NotificationActionButton p0);
	}

	/// <java-name>com/elnonix/push/iam/view/Banner$OnDismissClickListener</java-name>
	[global::Android.Runtime.Register ("com/elnonix/push/iam/view/Banner$OnDismissClickListener", "", "Com.Elnonix.Push.Iam.View.IBannerOnDismissClickListenerInvoker")]
	public interface IBannerOnDismissClickListener : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// Has no parameters, so the implementation cannot tell from the call itself which banner
		/// was dismissed.
		/// </summary>
		[global::Android.Runtime.Register ("onDismissClick", "()V", "GetOnDismissClickHandler:Com.Elnonix.Push.Iam.View.IBannerOnDismissClickListenerInvoker, ElnoNixBindings")]
		void OnDismissClick ();
	}

}
