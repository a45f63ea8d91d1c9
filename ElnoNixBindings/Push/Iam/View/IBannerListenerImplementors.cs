/*
 * Two Java-callable listener objects forward banner action clicks and dismiss clicks to .NET
 * delegates. Each is created through JNI with a no-argument constructor and keeps the sender it
 * was given. When Java invokes its callback, it calls its Handler with that sender, and an action
 * click also passes the clicked button. __IsEmpty reports when no delegate remains.
 */
using System;
using Android.Runtime;

namespace Com.Elnonix.Push.Iam.View
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.elnonix.push.iam.view']/class[@name='Banner.OnActionClickListener']"
	[global::Android.Runtime.Register ("mono/com/elnonix/push/iam/view/Banner_OnActionClickListenerImplementor")]
	internal sealed class IBannerOnActionClickListenerImplementor : global::Java.Lang.Object, IBannerOnActionClickListener {
		/// <summary>
		/// Passed as the sender argument on every Handler call and fixed at construction.
		/// </summary>
		object sender;


		public IBannerOnActionClickListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/elnonix/push/iam/view/Banner_OnActionClickListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			// Runs the Java constructor with signature ()V on the handle obtained in the base
			// call, before sender is stored.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}
		        

		
			public EventHandler<BannerOnActionClickEventArgs> Handler;
			public void OnActionClick (global::Com.Elnonix.Push.Notifications.NotificationActionButton p0)
			{
				// Copying the delegate first means a handler removed on another thread between the
				// check and the call cannot cause a null invocation.
				var __h = Handler;
				if (__h != null)
					__h (sender, new BannerOnActionClickEventArgs (p0));
			}
			
			/// <summary>
			/// True once Handler is null, meaning every subscribed delegate has been removed.
			/// </summary>
			internal static bool __IsEmpty (IBannerOnActionClickListenerImplementor value)
			{
				return value.Handler == null;
			}
	}
}
namespace Com.Elnonix.Push.Iam.View
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.elnonix.push.iam.view']/class[@name='Banner.OnDismissClickListener']"
	[global::Android.Runtime.Register ("mono/com/elnonix/push/iam/view/Banner_OnDismissClickListenerImplementor")]
	internal sealed class IBannerOnDismissClickListenerImplementor : global::Java.Lang.Object, IBannerOnDismissClickListener {
		object sender;


		public IBannerOnDismissClickListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/elnonix/push/iam/view/Banner_OnDismissClickListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}
		        

		
			public EventHandler Handler;
			public void OnDismissClick ()
			{
				var __h = Handler;
				if (__h != null)
					__h (sender, new EventArgs ());
			}
			
			internal static bool __IsEmpty (IBannerOnDismissClickListenerImplementor value)
			{
				return value.Handler == null;
			}
	}
}
