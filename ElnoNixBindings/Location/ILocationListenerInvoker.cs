/*
 * Bridges a Java location-listener interface and managed code in both directions.
 * ILocationListenerInvoker wraps a Java LocationListener so managed code can call
 * onLocationChanged on it, and lets Java reach a managed implementation through its n_ callback.
 * ILocationListenerImplementor is a Java object created from managed code. When Java calls
 * onLocationChanged on it, it wraps the location in LocationEventArgs and raises Handler with the
 * stored sender.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Elnonix.Location {
	/// <summary>
	/// Event data for one location update; the location is set once and only read afterwards.
	/// </summary>
	public class LocationEventArgs : EventArgs {

		public LocationEventArgs (global::Android.Locations.Location p0)
		{
			this.p0 = p0;
		}

		global::Android.Locations.Location p0;
		public global::Android.Locations.Location P0 {
			get { return p0; }
		}
	}

	/// <summary>
	/// Same invoker pattern as the other interface wrappers: a checked handle, a global class
	/// reference and per-instance method IDs.
	/// </summary>
	[Register ("com/elnonix/location/LocationListener", DoNotGenerateAcw=true)]
	internal class ILocationListenerInvoker : global::Java.Lang.Object, ILocationListener {
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/location/LocationListener");

		IntPtr class_ref;

		public ILocationListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (ILocationListenerInvoker); }
		}

		/// <summary>
		/// Wraps a handle as the listener interface, using the existing managed peer if there is
		/// one and an invoker otherwise. transfer states who owns the reference.
		/// </summary>
		public static ILocationListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<ILocationListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.location.LocationListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		static Delegate cb_onLocationChanged_Landroid_location_Location_;
#pragma warning disable 0169
		static Delegate GetOnLocationChanged_Landroid_location_Location_Handler ()
		{
			if (cb_onLocationChanged_Landroid_location_Location_ == null)
				cb_onLocationChanged_Landroid_location_Location_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnLocationChanged_Landroid_location_Location_);
			return cb_onLocationChanged_Landroid_location_Location_;
		}

		/// <summary>
		/// DoNotTransfer on both pointers, because the Java caller keeps its references to the
		/// listener and the location.
		/// </summary>
		static void n_OnLocationChanged_Landroid_location_Location_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			ILocationListener __this = global::Java.Lang.Object.GetObject<ILocationListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Locations.Location p0 = global::Java.Lang.Object.GetObject<global::Android.Locations.Location> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnLocationChanged (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Looked up once per instance on the concrete class; the signature takes an
		/// android.location.Location.
		/// </summary>
		IntPtr id_onLocationChanged_Landroid_location_Location_;
		public void OnLocationChanged (global::Android.Locations.Location p0)
		{
			if (id_onLocationChanged_Landroid_location_Location_ == IntPtr.Zero)
				id_onLocationChanged_Landroid_location_Location_ = JNIEnv.GetMethodID (class_ref, "onLocationChanged", "(Landroid/location/Location;)V");
			JNIEnv.CallVoidMethod (Handle, id_onLocationChanged_Landroid_location_Location_, new JValue (p0));
		}
	}

	/// <summary>
	/// Registered as a Java class of its own, so Java code holding it calls into this managed peer.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/elnonix/location/LocationListenerImplementor")]
	internal sealed class ILocationListenerImplementor : global::Java.Lang.Object, ILocationListener {
		object sender;

		/// <summary>
		/// StartCreateInstance creates the Java object, and the base constructor takes its local
		/// reference. FinishCreateInstance then runs the no-argument Java constructor "()V" on the
		/// now-bound handle. The sender is only stored, to be passed with each event.
		/// </summary>
		public ILocationListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/elnonix/location/LocationListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		/// <summary>
		/// Public multicast delegate field that callers combine and remove handlers on; it is null
		/// when no one is listening.
		/// </summary>
		public EventHandler<LocationEventArgs> Handler;
		public void OnLocationChanged (global::Android.Locations.Location p0)
		{
			// Copied to a local first, so a handler removed between the null check and the call
			// cannot make the call hit null.
			var __h = Handler;
			if (__h != null)
				__h (sender, new LocationEventArgs (p0));
		}

		/// <summary>
		/// True once no handler is left, that is, after every delegate has been removed from
		/// Handler.
		/// </summary>
		internal static bool __IsEmpty (ILocationListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}
