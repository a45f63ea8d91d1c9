/*
 * Wraps Java objects that implement five Java interfaces so managed code can use them through the
 * managed interfaces, and lets Java call back into managed implementations. Each invoker checks
 * the handle's Java type before the base constructor takes it. It keeps a global reference to the
 * instance's runtime class. It looks each Java method ID up on first use and caches it per
 * instance. Managed calls go out through JNIEnv.Call*Method on that ID. Incoming calls arrive at
 * the static n_ methods, which wrap the raw JNI pointers and forward to the managed object.
 * Dispose releases the class reference before the base object releases the instance.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Elnonix {
	/// <summary>
	/// DoNotGenerateAcw stops a Java callable wrapper from being generated for this type, since the
	/// Java interface already exists.
	/// </summary>
	[Register ("com/elnonix/Cancelable", DoNotGenerateAcw=true)]
	internal class ICancelableInvoker : global::Java.Lang.Object, ICancelable {
		/// <summary>
		/// Resolved once when the type is initialized and kept for the life of the process.
		/// Validate is its only user; per-call method lookups use class_ref instead.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/Cancelable");

		/// <summary>
		/// Global reference to the wrapped object's concrete class, not the interface, so
		/// GetMethodID resolves against the implementation actually being called. It is zero after
		/// Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Validate runs inside the base-constructor argument, so a wrong handle throws before the
		/// base object takes ownership of it. GetObjectClass yields a local reference that is only
		/// valid in the current JNI frame. It is promoted to a global one for the object's
		/// lifetime, and the local one is freed at once so it does not keep a slot in the local
		/// reference table.
		/// </summary>
		public ICancelableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The invoker reports its own runtime class and type as the threshold pair, the same pair
		/// that bound classes compare against GetType() before choosing a virtual or non-virtual
		/// Java call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (ICancelableInvoker); }
		}

		/// <summary>
		/// Rejects any handle whose object is not an instance of the Java interface, and names the
		/// actual Java class in the InvalidCastException. A matching handle passes through
		/// unchanged.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.Cancelable"));
			return handle;
		}

		/// <summary>
		/// Frees the class reference at most once: the field is zeroed after deletion, so a
		/// repeated Dispose skips it. The base call comes last, so the instance handle is released
		/// after the class reference.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Created on first request and then reused, so every request gets the same delegate
		/// instance, which this static field keeps alive.
		/// </summary>
		static Delegate cb_isCanceled;
#pragma warning disable 0169
		/// <summary>
		/// Nothing in this class calls the handler getters or the n_ callbacks; warning 0169 is
		/// disabled around them.
		/// </summary>
		static Delegate GetIsCanceledHandler ()
		{
			if (cb_isCanceled == null)
				cb_isCanceled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsCanceled);
			return cb_isCanceled;
		}

		/// <summary>
		/// Entry point for Java calling isCanceled on a managed implementation. The raw this
		/// pointer is wrapped with DoNotTransfer because the reference belongs to the Java caller's
		/// frame, and the managed result is returned as the JNI boolean.
		/// </summary>
		static bool n_IsCanceled (IntPtr jnienv, IntPtr native__this)
		{
			ICancelable __this = global::Java.Lang.Object.GetObject<ICancelable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsCanceled;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached per instance, not statically, because it is looked up on this object's own class;
		/// another implementation of the interface has a different class and needs its own ID.
		/// </summary>
		IntPtr id_isCanceled;
		public bool IsCanceled {
			get {
				// Looked up only on first access; "()Z" is the JNI signature of a method with no
				// arguments that returns boolean.
				if (id_isCanceled == IntPtr.Zero)
					id_isCanceled = JNIEnv.GetMethodID (class_ref, "isCanceled", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_isCanceled);
			}
		}

		/// <summary>
		/// Delegate for Java calling isDone, built and cached the same way as the isCanceled one.
		/// </summary>
		static Delegate cb_isDone;
#pragma warning disable 0169
		static Delegate GetIsDoneHandler ()
		{
			if (cb_isDone == null)
				cb_isDone = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDone);
			return cb_isDone;
		}

		/// <summary>
		/// Same forwarding as n_IsCanceled, for IsDone.
		/// </summary>
		static bool n_IsDone (IntPtr jnienv, IntPtr native__this)
		{
			ICancelable __this = global::Java.Lang.Object.GetObject<ICancelable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsDone;
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID for isDone, resolved against class_ref.
		/// </summary>
		IntPtr id_isDone;
		public bool IsDone {
			get {
				if (id_isDone == IntPtr.Zero)
					id_isDone = JNIEnv.GetMethodID (class_ref, "isDone", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_isDone);
			}
		}

		/// <summary>
		/// Delegate for Java calling cancel; its type is an Action because the Java method returns
		/// nothing.
		/// </summary>
		static Delegate cb_cancel;
#pragma warning disable 0169
		static Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
			return cb_cancel;
		}

		/// <summary>
		/// Wraps the caller's this pointer without taking ownership and runs the managed Cancel.
		/// </summary>
		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			ICancelable __this = global::Java.Lang.Object.GetObject<ICancelable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance ID for cancel; "()V" marks a method with no arguments and no return value.
		/// </summary>
		IntPtr id_cancel;
		public void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			JNIEnv.CallVoidMethod (Handle, id_cancel);
		}
	}

	/// <summary>
	/// Same structure as ICancelableInvoker for the three shared methods, plus onResult, which
	/// receives a result callback.
	/// </summary>
	[Register ("com/elnonix/PendingResult", DoNotGenerateAcw=true)]
	internal class IPendingResultInvoker : global::Java.Lang.Object, IPendingResult {
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/PendingResult");

		IntPtr class_ref;

		/// <summary>
		/// Same constructor steps as the other invokers: type check first, then a global class
		/// reference with its local reference deleted.
		/// </summary>
		public IPendingResultInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IPendingResultInvoker); }
		}

		/// <summary>
		/// Throws InvalidCastException for any object that does not implement the Java
		/// PendingResult interface.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.PendingResult"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference once and zeroes it before the base releases the
		/// instance.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		static Delegate cb_isCanceled;
#pragma warning disable 0169
		static Delegate GetIsCanceledHandler ()
		{
			if (cb_isCanceled == null)
				cb_isCanceled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsCanceled);
			return cb_isCanceled;
		}

		static bool n_IsCanceled (IntPtr jnienv, IntPtr native__this)
		{
			IPendingResult __this = global::Java.Lang.Object.GetObject<IPendingResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsCanceled;
		}
#pragma warning restore 0169

		IntPtr id_isCanceled;
		public bool IsCanceled {
			get {
				if (id_isCanceled == IntPtr.Zero)
					id_isCanceled = JNIEnv.GetMethodID (class_ref, "isCanceled", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_isCanceled);
			}
		}

		static Delegate cb_isDone;
#pragma warning disable 0169
		static Delegate GetIsDoneHandler ()
		{
			if (cb_isDone == null)
				cb_isDone = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDone);
			return cb_isDone;
		}

		static bool n_IsDone (IntPtr jnienv, IntPtr native__this)
		{
			IPendingResult __this = global::Java.Lang.Object.GetObject<IPendingResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsDone;
		}
#pragma warning restore 0169

		IntPtr id_isDone;
		public bool IsDone {
			get {
				if (id_isDone == IntPtr.Zero)
					id_isDone = JNIEnv.GetMethodID (class_ref, "isDone", "()Z");
				return JNIEnv.CallBooleanMethod (Handle, id_isDone);
			}
		}

		static Delegate cb_cancel;
#pragma warning disable 0169
		static Delegate GetCancelHandler ()
		{
			if (cb_cancel == null)
				cb_cancel = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Cancel);
			return cb_cancel;
		}

		static void n_Cancel (IntPtr jnienv, IntPtr native__this)
		{
			IPendingResult __this = global::Java.Lang.Object.GetObject<IPendingResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Cancel ();
		}
#pragma warning restore 0169

		IntPtr id_cancel;
		public void Cancel ()
		{
			if (id_cancel == IntPtr.Zero)
				id_cancel = JNIEnv.GetMethodID (class_ref, "cancel", "()V");
			JNIEnv.CallVoidMethod (Handle, id_cancel);
		}

		/// <summary>
		/// Delegate for Java calling onResult on a managed PendingResult, created on first request
		/// and then reused.
		/// </summary>
		static Delegate cb_onResult_Lcom_elnonix_PendingResult_ResultCallback_;
#pragma warning disable 0169
		static Delegate GetOnResult_Lcom_elnonix_PendingResult_ResultCallback_Handler ()
		{
			if (cb_onResult_Lcom_elnonix_PendingResult_ResultCallback_ == null)
				cb_onResult_Lcom_elnonix_PendingResult_ResultCallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnResult_Lcom_elnonix_PendingResult_ResultCallback_);
			return cb_onResult_Lcom_elnonix_PendingResult_ResultCallback_;
		}

		/// <summary>
		/// Both the target and the callback argument are wrapped without taking ownership, since
		/// the Java caller still owns them. The callback is wrapped as
		/// IPendingResultResultCallback, so a Java object with no managed peer gets an invoker.
		/// </summary>
		static void n_OnResult_Lcom_elnonix_PendingResult_ResultCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			IPendingResult __this = global::Java.Lang.Object.GetObject<IPendingResult> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			IPendingResultResultCallback p0 = global::Java.Lang.Object.GetObject<IPendingResultResultCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnResult (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance ID for onResult, looked up on this object's class.
		/// </summary>
		IntPtr id_onResult_Lcom_elnonix_PendingResult_ResultCallback_;
		public void OnResult (IPendingResultResultCallback p0)
		{
			// The $ in the signature names ResultCallback as a type nested in PendingResult, as
			// JNI class names require.
			if (id_onResult_Lcom_elnonix_PendingResult_ResultCallback_ == IntPtr.Zero)
				id_onResult_Lcom_elnonix_PendingResult_ResultCallback_ = JNIEnv.GetMethodID (class_ref, "onResult", "(Lcom/elnonix/PendingResult$ResultCallback;)V");
			// The callback travels to Java as an object argument through JValue.
			JNIEnv.CallVoidMethod (Handle, id_onResult_Lcom_elnonix_PendingResult_ResultCallback_, new JValue (p0));
		}
	}

	/// <summary>
	/// Wraps a Java PendingResult.ResultCallback, whose single method receives the result as
	/// java.lang.Object.
	/// </summary>
	[Register ("com/elnonix/PendingResult$ResultCallback", DoNotGenerateAcw=true)]
	internal class IPendingResultResultCallbackInvoker : global::Java.Lang.Object, IPendingResultResultCallback {
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/PendingResult$ResultCallback");

		IntPtr class_ref;

		/// <summary>
		/// Checks the handle before the base takes it, then holds a global reference to its class.
		/// </summary>
		public IPendingResultResultCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IPendingResultResultCallbackInvoker); }
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.PendingResult.ResultCallback"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		static Delegate cb_onResult_Ljava_lang_Object_;
#pragma warning disable 0169
		/// <summary>
		/// Built once; the three-pointer Action matches the JNI environment, this and the one
		/// object argument.
		/// </summary>
		static Delegate GetOnResult_Ljava_lang_Object_Handler ()
		{
			if (cb_onResult_Ljava_lang_Object_ == null)
				cb_onResult_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnResult_Ljava_lang_Object_);
			return cb_onResult_Ljava_lang_Object_;
		}

		// The erased T arrives as a plain Java object.
		static void n_OnResult_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			IPendingResultResultCallback __this = global::Java.Lang.Object.GetObject<IPendingResultResultCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The result is wrapped as a plain Java.Lang.Object without taking the caller's
			// reference.
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnResult (p0);
		}
#pragma warning restore 0169

		IntPtr id_onResult_Ljava_lang_Object_;
		public void OnResult (global::Java.Lang.Object p0)
		{
			if (id_onResult_Ljava_lang_Object_ == IntPtr.Zero)
				id_onResult_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "onResult", "(Ljava/lang/Object;)V");
			JNIEnv.CallVoidMethod (Handle, id_onResult_Ljava_lang_Object_, new JValue (p0));
		}
	}
}

namespace Com.Elnonix.Actions {
	/// <summary>
	/// Wraps a Java ActionCompletionCallback, whose one method, onFinish, receives an action's
	/// arguments and its result.
	/// </summary>
	[Register ("com/elnonix/actions/ActionCompletionCallback", DoNotGenerateAcw=true)]
	internal class IActionCompletionCallbackInvoker : global::Java.Lang.Object, IActionCompletionCallback {
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/actions/ActionCompletionCallback");

		IntPtr class_ref;

		/// <summary>
		/// Same type check and class-reference setup as the other invokers.
		/// </summary>
		public IActionCompletionCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IActionCompletionCallbackInvoker); }
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.actions.ActionCompletionCallback"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		static Delegate cb_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_;
#pragma warning disable 0169
		static Delegate GetOnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_Handler ()
		{
			if (cb_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_ == null)
				cb_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_);
			return cb_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_;
		}

		/// <summary>
		/// Both arguments are wrapped as their bound classes, not interfaces, and forwarded in
		/// Java's order: arguments first, result second.
		/// </summary>
		static void n_OnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			IActionCompletionCallback __this = global::Java.Lang.Object.GetObject<IActionCompletionCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			ActionArguments p0 = global::Java.Lang.Object.GetObject<ActionArguments> (native_p0, JniHandleOwnership.DoNotTransfer);
			ActionResult p1 = global::Java.Lang.Object.GetObject<ActionResult> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnFinish (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_;
		public void OnFinish (ActionArguments p0, ActionResult p1)
		{
			if (id_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_ == IntPtr.Zero)
				id_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_ = JNIEnv.GetMethodID (class_ref, "onFinish", "(Lcom/elnonix/actions/ActionArguments;Lcom/elnonix/actions/ActionResult;)V");
			// The two JValue arguments follow the order of the signature.
			JNIEnv.CallVoidMethod (Handle, id_onFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_, new JValue (p0), new JValue (p1));
		}
	}
}

namespace Com.Elnonix.Json {
	/// <summary>
	/// Wraps a Java JsonSerializable, whose one method returns the object's JsonValue.
	/// </summary>
	[Register ("com/elnonix/json/JsonSerializable", DoNotGenerateAcw=true)]
	internal class IJsonSerializableInvoker : global::Java.Lang.Object, IJsonSerializable {
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/elnonix/json/JsonSerializable");

		IntPtr class_ref;

		/// <summary>
		/// Rejects non-JsonSerializable handles before ownership passes to the base, then keeps the
		/// class as a global reference.
		/// </summary>
		public IJsonSerializableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IJsonSerializableInvoker); }
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.elnonix.json.JsonSerializable"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		static Delegate cb_toJsonValue;
#pragma warning disable 0169
		static Delegate GetToJsonValueHandler ()
		{
			if (cb_toJsonValue == null)
				cb_toJsonValue = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ToJsonValue);
			return cb_toJsonValue;
		}

		/// <summary>
		/// Hands Java a new local JNI reference to the JsonValue returned by the managed
		/// implementation.
		/// </summary>
		static IntPtr n_ToJsonValue (IntPtr jnienv, IntPtr native__this)
		{
			IJsonSerializable __this = global::Java.Lang.Object.GetObject<IJsonSerializable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ToJsonValue ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID for toJsonValue on this object's class.
		/// </summary>
		IntPtr id_toJsonValue;
		public JsonValue ToJsonValue ()
		{
			if (id_toJsonValue == IntPtr.Zero)
				id_toJsonValue = JNIEnv.GetMethodID (class_ref, "toJsonValue", "()Lcom/elnonix/json/JsonValue;");
			// CallObjectMethod returns a local reference; TransferLocalRef gives it to the
			// wrapper, so this method does not delete it.
			return global::Java.Lang.Object.GetObject<JsonValue> (JNIEnv.CallObjectMethod (Handle, id_toJsonValue), JniHandleOwnership.TransferLocalRef);
		}
	}
}
