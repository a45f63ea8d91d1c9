using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Elnonix {
	/// <summary>
	/// Common part of the interface invokers below: checks the handle's Java type, then keeps the
	/// instance's runtime class as a global reference until Dispose.
	/// </summary>
	internal abstract class InterfaceInvoker : global::Java.Lang.Object {
		IntPtr class_ref;

		protected InterfaceInvoker (IntPtr handle, JniHandleOwnership transfer, string javaName) : base (Validate (handle, javaName), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		static IntPtr Validate (IntPtr handle, string javaName)
		{
			if (!JNIEnv.IsInstanceOf (handle, JNIEnv.FindClass (javaName)))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), javaName.Replace ('/', '.')));
			return handle;
		}

		protected IntPtr Method (ref IntPtr id, string name, string signature)
		{
			if (id == IntPtr.Zero)
				id = JNIEnv.GetMethodID (class_ref, name, signature);
			return id;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		protected static T This<T> (IntPtr jnienv, IntPtr native__this) where T : class
		{
			return global::Java.Lang.Object.GetObject<T> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
		}
	}

	[Register ("com/elnonix/Cancelable", DoNotGenerateAcw=true)]
	internal class ICancelableInvoker : InterfaceInvoker, ICancelable {
		public ICancelableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer, "com/elnonix/Cancelable") {}

		protected override Type ThresholdType {
			get { return typeof (ICancelableInvoker); }
		}

		static Delegate cb_isCanceled, cb_isDone, cb_cancel;
		static Delegate GetIsCanceledHandler () => cb_isCanceled ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) ((e, t) => This<ICancelable> (e, t).IsCanceled));
		static Delegate GetIsDoneHandler () => cb_isDone ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) ((e, t) => This<ICancelable> (e, t).IsDone));
		static Delegate GetCancelHandler () => cb_cancel ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) ((e, t) => This<ICancelable> (e, t).Cancel ()));

		IntPtr id_isCanceled, id_isDone, id_cancel;
		public bool IsCanceled => JNIEnv.CallBooleanMethod (Handle, Method (ref id_isCanceled, "isCanceled", "()Z"));
		public bool IsDone => JNIEnv.CallBooleanMethod (Handle, Method (ref id_isDone, "isDone", "()Z"));
		public void Cancel () => JNIEnv.CallVoidMethod (Handle, Method (ref id_cancel, "cancel", "()V"));
	}

	[Register ("com/elnonix/PendingResult", DoNotGenerateAcw=true)]
	internal class IPendingResultInvoker : InterfaceInvoker, IPendingResult {
		public IPendingResultInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer, "com/elnonix/PendingResult") {}

		protected override Type ThresholdType {
			get { return typeof (IPendingResultInvoker); }
		}

		static Delegate cb_isCanceled, cb_isDone, cb_cancel, cb_onResult;
		static Delegate GetIsCanceledHandler () => cb_isCanceled ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) ((e, t) => This<IPendingResult> (e, t).IsCanceled));
		static Delegate GetIsDoneHandler () => cb_isDone ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) ((e, t) => This<IPendingResult> (e, t).IsDone));
		static Delegate GetCancelHandler () => cb_cancel ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) ((e, t) => This<IPendingResult> (e, t).Cancel ()));
		static Delegate GetOnResult_Lcom_elnonix_PendingResult_ResultCallback_Handler () => cb_onResult ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnResult_Lcom_elnonix_PendingResult_ResultCallback_);

		static void n_OnResult_Lcom_elnonix_PendingResult_ResultCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var p0 = global::Java.Lang.Object.GetObject<IPendingResultResultCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			This<IPendingResult> (jnienv, native__this).OnResult (p0);
		}

		IntPtr id_isCanceled, id_isDone, id_cancel, id_onResult;
		public bool IsCanceled => JNIEnv.CallBooleanMethod (Handle, Method (ref id_isCanceled, "isCanceled", "()Z"));
		public bool IsDone => JNIEnv.CallBooleanMethod (Handle, Method (ref id_isDone, "isDone", "()Z"));
		public void Cancel () => JNIEnv.CallVoidMethod (Handle, Method (ref id_cancel, "cancel", "()V"));
		public void OnResult (IPendingResultResultCallback p0) =>
			JNIEnv.CallVoidMethod (Handle, Method (ref id_onResult, "onResult", "(Lcom/elnonix/PendingResult$ResultCallback;)V"), new JValue (p0));
	}

	[Register ("com/elnonix/PendingResult$ResultCallback", DoNotGenerateAcw=true)]
	internal class IPendingResultResultCallbackInvoker : InterfaceInvoker, IPendingResultResultCallback {
		public IPendingResultResultCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer, "com/elnonix/PendingResult$ResultCallback") {}

		protected override Type ThresholdType {
			get { return typeof (IPendingResultResultCallbackInvoker); }
		}

		static Delegate cb_onResult;
		static Delegate GetOnResult_Ljava_lang_Object_Handler () => cb_onResult ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnResult_Ljava_lang_Object_);

		// The erased T arrives as a plain Java object.
		static void n_OnResult_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			This<IPendingResultResultCallback> (jnienv, native__this).OnResult (p0);
		}

		IntPtr id_onResult;
		public void OnResult (global::Java.Lang.Object p0) =>
			JNIEnv.CallVoidMethod (Handle, Method (ref id_onResult, "onResult", "(Ljava/lang/Object;)V"), new JValue (p0));
	}
}

namespace Com.Elnonix.Actions {
	[Register ("com/elnonix/actions/ActionCompletionCallback", DoNotGenerateAcw=true)]
	internal class IActionCompletionCallbackInvoker : global::Com.Elnonix.InterfaceInvoker, IActionCompletionCallback {
		public IActionCompletionCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer, "com/elnonix/actions/ActionCompletionCallback") {}

		protected override Type ThresholdType {
			get { return typeof (IActionCompletionCallbackInvoker); }
		}

		static Delegate cb_onFinish;
		static Delegate GetOnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_Handler () =>
			cb_onFinish ??= JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_);

		static void n_OnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var p0 = global::Java.Lang.Object.GetObject<ActionArguments> (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = global::Java.Lang.Object.GetObject<ActionResult> (native_p1, JniHandleOwnership.DoNotTransfer);
			This<IActionCompletionCallback> (jnienv, native__this).OnFinish (p0, p1);
		}

		IntPtr id_onFinish;
		public void OnFinish (ActionArguments p0, ActionResult p1) =>
			JNIEnv.CallVoidMethod (Handle, Method (ref id_onFinish, "onFinish", "(Lcom/elnonix/actions/ActionArguments;Lcom/elnonix/actions/ActionResult;)V"), new JValue (p0), new JValue (p1));
	}
}

namespace Com.Elnonix.Json {
	[Register ("com/elnonix/json/JsonSerializable", DoNotGenerateAcw=true)]
	internal class IJsonSerializableInvoker : global::Com.Elnonix.InterfaceInvoker, IJsonSerializable {
		public IJsonSerializableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer, "com/elnonix/json/JsonSerializable") {}

		protected override Type ThresholdType {
			get { return typeof (IJsonSerializableInvoker); }
		}

		static Delegate cb_toJsonValue;
		static Delegate GetToJsonValueHandler () =>
			cb_toJsonValue ??= JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) ((e, t) => JNIEnv.ToLocalJniHandle (This<IJsonSerializable> (e, t).ToJsonValue ())));

		IntPtr id_toJsonValue;
		public JsonValue ToJsonValue () =>
			global::Java.Lang.Object.GetObject<JsonValue> (JNIEnv.CallObjectMethod (Handle, Method (ref id_toJsonValue, "toJsonValue", "()Lcom/elnonix/json/JsonValue;")), JniHandleOwnership.TransferLocalRef);
	}
}
