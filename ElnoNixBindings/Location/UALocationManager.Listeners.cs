/*
 * Adds and removes Java location listeners on the location manager through the Java methods
 * addLocationListener and removeLocationListener. Each method looks its Java method ID up once. It
 * calls through that ID virtually when the object is exactly the bound type. Otherwise it calls
 * non-virtually on ThresholdClass, so a managed subclass that overrides the method and calls base
 * reaches the Java implementation instead of dispatching back to its own override.
 */
using System;
using Android.Runtime;

namespace Com.Elnonix.Location {
	public partial class UALocationManager {
		/// <summary>
		/// The Register entry names the Java method, its signature and the handler getter that lets
		/// Java call a managed override.
		/// </summary>
		[global::Android.Runtime.Register ("addLocationListener", "(Lcom/elnonix/location/LocationListener;)V", "GetAddLocationListener_Lcom_elnonix_location_LocationListener_Handler")]
		public virtual unsafe void AddLocationListener (global::Com.Elnonix.Location.ILocationListener p0)
		{
			if (id_addLocationListener_Lcom_elnonix_location_LocationListener_ == IntPtr.Zero)
				id_addLocationListener_Lcom_elnonix_location_LocationListener_ = JNIEnv.GetMethodID (class_ref, "addLocationListener", "(Lcom/elnonix/location/LocationListener;)V");
			// A subclass instance fails this test and takes the non-virtual branch, which looks
			// its method ID up again on every call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_addLocationListener_Lcom_elnonix_location_LocationListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addLocationListener", "(Lcom/elnonix/location/LocationListener;)V"), new JValue (p0));
		}

		/// <summary>
		/// Mirror of AddLocationListener for removal, with the same virtual or non-virtual choice.
		/// </summary>
		[global::Android.Runtime.Register ("removeLocationListener", "(Lcom/elnonix/location/LocationListener;)V", "GetRemoveLocationListener_Lcom_elnonix_location_LocationListener_Handler")]
		public virtual unsafe void RemoveLocationListener (global::Com.Elnonix.Location.ILocationListener p0)
		{
			if (id_removeLocationListener_Lcom_elnonix_location_LocationListener_ == IntPtr.Zero)
				id_removeLocationListener_Lcom_elnonix_location_LocationListener_ = JNIEnv.GetMethodID (class_ref, "removeLocationListener", "(Lcom/elnonix/location/LocationListener;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_removeLocationListener_Lcom_elnonix_location_LocationListener_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "removeLocationListener", "(Lcom/elnonix/location/LocationListener;)V"), new JValue (p0));
		}
	}
}
