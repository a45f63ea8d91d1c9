/*
 * Binds the Java listener com/elnonix/location/LocationListener, which Java code calls with
 * Android Location objects.
 */
namespace Com.Elnonix.Location
{
	/// <java-name>com/elnonix/location/LocationListener</java-name>
	[global::Android.Runtime.Register ("com/elnonix/location/LocationListener", "", "Com.Elnonix.Location.ILocationListenerInvoker")]
	public interface ILocationListener : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{
		/// <summary>
		/// The parameter is the platform android.location.Location, which is exposed as
		/// Android.Locations.Location; the call returns void.
		/// </summary>
		[global::Android.Runtime.Register ("onLocationChanged", "(Landroid/location/Location;)V", "GetOnLocationChanged_Landroid_location_Location_Handler:Com.Elnonix.Location.ILocationListenerInvoker, ElnoNixBindings")]
		void OnLocationChanged (global::Android.Locations.Location p0);
	}
}
