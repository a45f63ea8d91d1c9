/*
 * Exposes a Java location manager class to C# through JNI, and lets C# subclasses override its
 * members so that Java callers reach those overrides. Each public member looks up its Java method
 * ID once, then calls either virtually or nonvirtually depending on whether the instance's runtime
 * type is this class or a managed subclass. Each member is paired with a static handler getter and
 * an `n_` callback, named in its Register attribute, through which Java calls into the managed
 * member. The Location event turns C# handlers into a listener object that is registered on the
 * Java side through AddLocationListener and RemoveLocationListener.
 */
using System;
using Android.Runtime;

#pragma warning disable 1591

namespace Com.Elnonix.Location {
	[global::Android.Runtime.RegisterAttribute ("com/elnonix/location/UALocationManager", DoNotGenerateAcw=true)]
	public partial class UALocationManager : BaseManager {
		/// <summary>
		/// Hides the base class's handle field so that this class caches its own Java class
		/// reference rather than sharing the base class's one.
		/// </summary>
		internal static new IntPtr java_class_handle;
		/// <summary>
		/// `JNIEnv.FindClass` with a `ref` field resolves the Java class on the first access and
		/// reuses the stored handle afterwards, so every member below goes through this property.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/elnonix/location/UALocationManager", ref java_class_handle);
			}
		}

		/// <summary>
		/// Java class used for nonvirtual calls when the instance is a managed subclass; it pairs
		/// with ThresholdType in every member's type check.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Compared against `GetType()` in each member: an exact match means no managed override
		/// can exist, so a plain virtual Java call is used.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (UALocationManager); }
		}

		/// <summary>
		/// Wraps an existing Java object; `transfer` tells the runtime whether to take over, copy
		/// or leave alone the incoming JNI reference.
		/// </summary>
		protected UALocationManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Landroid_content_Context_Lcom_elnonix_PreferenceDataStore_;

		/// <summary>
		/// Cached delegate for the Java-to-managed callback; it stays null until the runtime first
		/// asks for it through the handler getter below.
		/// </summary>
		static Delegate cb_isBackgroundLocationAllowed;
#pragma warning disable 0169
		/// <summary>
		/// The runtime finds this getter by the name given in the property's Register attribute and
		/// calls it when binding native methods for a managed subclass; the delegate is created
		/// once and reused.
		/// </summary>
		static Delegate GetIsBackgroundLocationAllowedHandler ()
		{
			if (cb_isBackgroundLocationAllowed == null)
				cb_isBackgroundLocationAllowed = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsBackgroundLocationAllowed);
			return cb_isBackgroundLocationAllowed;
		}

		/// <summary>
		/// Entry point when Java code calls `isBackgroundLocationAllowed` on an object whose
		/// managed type overrides the property; it forwards to the managed getter so the override
		/// runs.
		/// </summary>
		static bool n_IsBackgroundLocationAllowed (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the `this` reference belongs to the JNI caller; the wrapper
			// must not release it.
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.BackgroundLocationAllowed;
		}
#pragma warning restore 0169

		static Delegate cb_setBackgroundLocationAllowed_Z;
#pragma warning disable 0169
		static Delegate GetSetBackgroundLocationAllowed_ZHandler ()
		{
			if (cb_setBackgroundLocationAllowed_Z == null)
				cb_setBackgroundLocationAllowed_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetBackgroundLocationAllowed_Z);
			return cb_setBackgroundLocationAllowed_Z;
		}

		/// <summary>
		/// Java-side setter entry; JNI hands over the boolean `p0` directly, and it is assigned
		/// through the managed setter so overrides see it.
		/// </summary>
		static void n_SetBackgroundLocationAllowed_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.BackgroundLocationAllowed = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method IDs are resolved lazily against the class's own reference on the first use of
		/// each accessor and kept for the life of the process.
		/// </summary>
		static IntPtr id_isBackgroundLocationAllowed;
		static IntPtr id_setBackgroundLocationAllowed_Z;
		/// <summary>
		/// Maps a Java getter/setter pair onto one C# property; `isBackgroundLocationAllowed` has
		/// signature `()Z` (returns boolean) and the setter `(Z)V` takes a boolean and returns
		/// nothing.
		/// </summary>
		public virtual bool BackgroundLocationAllowed {
			[global::Android.Runtime.RegisterAttribute ("isBackgroundLocationAllowed", "()Z", "GetIsBackgroundLocationAllowedHandler")]
			get {
				if (id_isBackgroundLocationAllowed == IntPtr.Zero)
					id_isBackgroundLocationAllowed = JNIEnv.GetMethodID (class_ref, "isBackgroundLocationAllowed", "()Z");
				try {

					// For an exact instance a virtual call is enough. For a subclass, a virtual
					// Java call would dispatch back into the override through the `n_` callback
					// and could recurse, so the Java class's own implementation is called
					// nonvirtually; that branch looks up its method ID on every call.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_isBackgroundLocationAllowed);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isBackgroundLocationAllowed", "()Z"));
				} finally {
				}
			}
			// Setter registration; its handler getter name must match
			// `GetSetBackgroundLocationAllowed_ZHandler` exactly, or the runtime cannot bind the
			// Java setter to the managed override.
			[global::Android.Runtime.RegisterAttribute ("setBackgroundLocationAllowed", "(Z)V", "GetSetBackgroundLocationAllowed_ZHandler")]
			set {
				if (id_setBackgroundLocationAllowed_Z == IntPtr.Zero)
					id_setBackgroundLocationAllowed_Z = JNIEnv.GetMethodID (class_ref, "setBackgroundLocationAllowed", "(Z)V");
				try {

					// `new JValue(value)` packs the bool as the single JNI argument; the same
					// virtual/nonvirtual split as in the getter applies.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setBackgroundLocationAllowed_Z, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBackgroundLocationAllowed", "(Z)V"), new JValue (value));
				} finally {
				}
			}

		}

		static Delegate cb_getLocationRequestOptions;
#pragma warning disable 0169
		static Delegate GetGetLocationRequestOptionsHandler ()
		{
			if (cb_getLocationRequestOptions == null)
				cb_getLocationRequestOptions = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLocationRequestOptions);
			return cb_getLocationRequestOptions;
		}

		/// <summary>
		/// Returns a Java reference to Java code, so the managed result is converted with
		/// `ToLocalJniHandle`, which yields a local reference that the JNI caller then owns.
		/// </summary>
		static IntPtr n_GetLocationRequestOptions (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.LocationRequestOptions);
		}
#pragma warning restore 0169

		static Delegate cb_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_;
#pragma warning disable 0169
		static Delegate GetSetLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_Handler ()
		{
			if (cb_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_ == null)
				cb_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_);
			return cb_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_;
		}

		static void n_SetLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The options argument is wrapped without transfer because JNI owns the reference for
			// the length of this call.
			global::Com.Elnonix.Location.LocationRequestOptions p0 = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.LocationRequestOptions> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LocationRequestOptions = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getLocationRequestOptions;
		static IntPtr id_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_;
		/// <summary>
		/// Object-typed property whose Java signatures name the `LocationRequestOptions` class; a
		/// mismatch with the Java method's signature would make the method lookup fail at runtime.
		/// </summary>
		public virtual global::Com.Elnonix.Location.LocationRequestOptions LocationRequestOptions {
			[global::Android.Runtime.RegisterAttribute ("getLocationRequestOptions", "()Lcom/elnonix/location/LocationRequestOptions;", "GetGetLocationRequestOptionsHandler")]
			get {
				if (id_getLocationRequestOptions == IntPtr.Zero)
					id_getLocationRequestOptions = JNIEnv.GetMethodID (class_ref, "getLocationRequestOptions", "()Lcom/elnonix/location/LocationRequestOptions;");
				try {

					// TransferLocalRef hands the local reference returned by the call to the new
					// wrapper, so `GetObject` takes ownership and no separate release is needed
					// here.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.LocationRequestOptions> (JNIEnv.CallObjectMethod (Handle, id_getLocationRequestOptions), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.LocationRequestOptions> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getLocationRequestOptions", "()Lcom/elnonix/location/LocationRequestOptions;")), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[global::Android.Runtime.RegisterAttribute ("setLocationRequestOptions", "(Lcom/elnonix/location/LocationRequestOptions;)V", "GetSetLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_Handler")]
			set {
				if (id_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_ == IntPtr.Zero)
					id_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_ = JNIEnv.GetMethodID (class_ref, "setLocationRequestOptions", "(Lcom/elnonix/location/LocationRequestOptions;)V");
				try {

					// Passes the options wrapper as a JNI object argument through `JValue`.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setLocationRequestOptions_Lcom_elnonix_location_LocationRequestOptions_, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setLocationRequestOptions", "(Lcom/elnonix/location/LocationRequestOptions;)V"), new JValue (value));
				} finally {
				}
			}

		}

		static Delegate cb_isLocationUpdatesEnabled;
#pragma warning disable 0169
		static Delegate GetIsLocationUpdatesEnabledHandler ()
		{
			if (cb_isLocationUpdatesEnabled == null)
				cb_isLocationUpdatesEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLocationUpdatesEnabled);
			return cb_isLocationUpdatesEnabled;
		}

		/// <summary>
		/// Same forwarding shape as the background flag: reads the managed `LocationUpdatesEnabled`
		/// property so a subclass override answers Java callers.
		/// </summary>
		static bool n_IsLocationUpdatesEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LocationUpdatesEnabled;
		}
#pragma warning restore 0169

		static Delegate cb_setLocationUpdatesEnabled_Z;
#pragma warning disable 0169
		static Delegate GetSetLocationUpdatesEnabled_ZHandler ()
		{
			if (cb_setLocationUpdatesEnabled_Z == null)
				cb_setLocationUpdatesEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetLocationUpdatesEnabled_Z);
			return cb_setLocationUpdatesEnabled_Z;
		}

		static void n_SetLocationUpdatesEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.LocationUpdatesEnabled = p0;
		}
#pragma warning restore 0169

		static IntPtr id_isLocationUpdatesEnabled;
		static IntPtr id_setLocationUpdatesEnabled_Z;
		/// <summary>
		/// Boolean property backed by the Java accessors `isLocationUpdatesEnabled` and
		/// `setLocationUpdatesEnabled`, which use the same `()Z` / `(Z)V` signatures and the same
		/// caching and dispatch as BackgroundLocationAllowed.
		/// </summary>
		public virtual bool LocationUpdatesEnabled {
			[global::Android.Runtime.RegisterAttribute ("isLocationUpdatesEnabled", "()Z", "GetIsLocationUpdatesEnabledHandler")]
			get {
				if (id_isLocationUpdatesEnabled == IntPtr.Zero)
					id_isLocationUpdatesEnabled = JNIEnv.GetMethodID (class_ref, "isLocationUpdatesEnabled", "()Z");
				try {

					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (Handle, id_isLocationUpdatesEnabled);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isLocationUpdatesEnabled", "()Z"));
				} finally {
				}
			}
			[global::Android.Runtime.RegisterAttribute ("setLocationUpdatesEnabled", "(Z)V", "GetSetLocationUpdatesEnabled_ZHandler")]
			set {
				if (id_setLocationUpdatesEnabled_Z == IntPtr.Zero)
					id_setLocationUpdatesEnabled_Z = JNIEnv.GetMethodID (class_ref, "setLocationUpdatesEnabled", "(Z)V");
				try {

					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_setLocationUpdatesEnabled_Z, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setLocationUpdatesEnabled", "(Z)V"), new JValue (value));
				} finally {
				}
			}

		}

		/// <summary>
		/// Factory that EventHelper calls when the Location event needs a fresh listener object; it
		/// passes `this` to the implementor.
		/// </summary>
		private ILocationListenerImplementor __CreateILocationListenerImplementor ()
		{
			return new ILocationListenerImplementor (this);
		}

		static IntPtr id_addLocationListener_Lcom_elnonix_location_LocationListener_;
		static Delegate cb_addLocationListener_Lcom_elnonix_location_LocationListener_;
#pragma warning disable 0169

		static Delegate GetAddLocationListener_Lcom_elnonix_location_LocationListener_Handler ()
		{
			if (cb_addLocationListener_Lcom_elnonix_location_LocationListener_ == null)
				cb_addLocationListener_Lcom_elnonix_location_LocationListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AddLocationListener_Lcom_elnonix_location_LocationListener_);
			return cb_addLocationListener_Lcom_elnonix_location_LocationListener_;
		}

		/// <summary>
		/// Java-side entry for adding a listener; the Java listener reference is wrapped as
		/// `ILocationListener` without transfer and forwarded to the managed AddLocationListener.
		/// </summary>
		static void n_AddLocationListener_Lcom_elnonix_location_LocationListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Elnonix.Location.ILocationListener p0 = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.ILocationListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddLocationListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_removeLocationListener_Lcom_elnonix_location_LocationListener_;
		static Delegate cb_removeLocationListener_Lcom_elnonix_location_LocationListener_;
#pragma warning disable 0169

		static Delegate GetRemoveLocationListener_Lcom_elnonix_location_LocationListener_Handler ()
		{
			if (cb_removeLocationListener_Lcom_elnonix_location_LocationListener_ == null)
				cb_removeLocationListener_Lcom_elnonix_location_LocationListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RemoveLocationListener_Lcom_elnonix_location_LocationListener_);
			return cb_removeLocationListener_Lcom_elnonix_location_LocationListener_;
		}

		/// <summary>
		/// Mirror of the add callback, forwarding to the managed RemoveLocationListener.
		/// </summary>
		static void n_RemoveLocationListener_Lcom_elnonix_location_LocationListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Elnonix.Location.ILocationListener p0 = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.ILocationListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RemoveLocationListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_requestSingleLocation;
		static Delegate cb_requestSingleLocation;
#pragma warning disable 0169
		static Delegate GetRequestSingleLocationHandler ()
		{
			if (cb_requestSingleLocation == null)
				cb_requestSingleLocation = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_RequestSingleLocation);
			return cb_requestSingleLocation;
		}

		/// <summary>
		/// Java-side entry for the no-argument `requestSingleLocation`; the returned pending result
		/// is converted to a local JNI reference for the caller.
		/// </summary>
		static IntPtr n_RequestSingleLocation (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.RequestSingleLocation ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Overload with no options; Java signature `()Lcom/elnonix/PendingResult;` distinguishes
		/// it from the overload that takes options, and each has its own cached method ID and
		/// callback.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("requestSingleLocation", "()Lcom/elnonix/PendingResult;", "GetRequestSingleLocationHandler")]
		public virtual unsafe global::Com.Elnonix.IPendingResult RequestSingleLocation ()
		{
			if (id_requestSingleLocation == IntPtr.Zero)
				id_requestSingleLocation = JNIEnv.GetMethodID (class_ref, "requestSingleLocation", "()Lcom/elnonix/PendingResult;");
			try {

				// The result is wrapped as `IPendingResult` with TransferLocalRef, taking
				// ownership of the local reference returned by the call.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Elnonix.IPendingResult> (JNIEnv.CallObjectMethod (Handle, id_requestSingleLocation), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Elnonix.IPendingResult> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "requestSingleLocation", "()Lcom/elnonix/PendingResult;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static IntPtr id_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_;
		static Delegate cb_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_;
#pragma warning disable 0169
		static Delegate GetRequestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_Handler ()
		{
			if (cb_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_ == null)
				cb_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_RequestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_);
			return cb_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_;
		}

		/// <summary>
		/// Three-pointer callback: JNI environment, `this`, and the options argument, which is
		/// wrapped before the managed overload is called.
		/// </summary>
		static IntPtr n_RequestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Elnonix.Location.UALocationManager __this = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.UALocationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Elnonix.Location.LocationRequestOptions p0 = global::Java.Lang.Object.GetObject<global::Com.Elnonix.Location.LocationRequestOptions> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed result is turned into a local JNI handle for Java before returning.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.RequestSingleLocation (p0));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Overload that takes request options as its only argument and returns a pending result.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("requestSingleLocation", "(Lcom/elnonix/location/LocationRequestOptions;)Lcom/elnonix/PendingResult;", "GetRequestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_Handler")]
		public virtual unsafe global::Com.Elnonix.IPendingResult RequestSingleLocation (global::Com.Elnonix.Location.LocationRequestOptions p0)
		{
			if (id_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_ == IntPtr.Zero)
				id_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_ = JNIEnv.GetMethodID (class_ref, "requestSingleLocation", "(Lcom/elnonix/location/LocationRequestOptions;)Lcom/elnonix/PendingResult;");
			try {

				// Sends the options wrapper as the single JNI argument, using the same
				// exact-type/subclass branching as the other members.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Elnonix.IPendingResult> (JNIEnv.CallObjectMethod (Handle, id_requestSingleLocation_Lcom_elnonix_location_LocationRequestOptions_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Elnonix.IPendingResult> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "requestSingleLocation", "(Lcom/elnonix/location/LocationRequestOptions;)Lcom/elnonix/PendingResult;"), new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}


		/// <summary>
		/// C# event view of the listener API: handlers receive LocationEventArgs instead of callers
		/// implementing ILocationListener themselves.
		/// </summary>
		public event global::System.EventHandler<global::Com.Elnonix.Location.LocationEventArgs> Location {
			add {
				// EventHelper reuses the implementor held in the weak reference if it is still
				// alive. Otherwise it builds one with the factory and registers it via
				// AddLocationListener, then adds `value` to its Handler, so several subscribers
				// share one Java listener.
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Elnonix.Location.ILocationListener, global::Com.Elnonix.Location.ILocationListenerImplementor>(ref weak_implementor_AddLocationListener, __CreateILocationListenerImplementor, AddLocationListener, (__h) => __h.Handler += value);
			}
			remove {
				// Removes `value` from the implementor's Handler. When `__IsEmpty` reports no
				// handlers are left, RemoveLocationListener detaches the implementor from the Java
				// manager.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Elnonix.Location.ILocationListener, global::Com.Elnonix.Location.ILocationListenerImplementor>(ref weak_implementor_AddLocationListener, global::Com.Elnonix.Location.ILocationListenerImplementor.__IsEmpty, (__v) => RemoveLocationListener (__v), (__h) => __h.Handler -= value);
			}
		}
		
		/// <summary>
		/// Weak reference to the shared listener implementor used by the Location event; being
		/// weak, it does not by itself keep the implementor alive.
		/// </summary>
		private System.WeakReference weak_implementor_AddLocationListener;

		/// <summary>
		/// Binds an existing nested Java `Handler` subclass; DoNotGenerateAcw means no Java wrapper
		/// class is produced for it.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("com/elnonix/location/UALocationManager$IncomingHandler", DoNotGenerateAcw=true)]
		public class IncomingHandler : global::Android.OS.Handler {
			/// <summary>
			/// The only constructor wraps an existing Java object reference, so instances of this
			/// nested class are obtained from Java rather than created in C#.
			/// </summary>
			protected IncomingHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
#pragma warning restore 1591
