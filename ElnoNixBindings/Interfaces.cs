/*
 * Binds five Java types from the com/elnonix package as managed interfaces that C# code can call
 * on Java objects or implement for Java to call back. Each Register attribute ties a member to its
 * Java method name and JNI signature, and its connector names a handler on the matching invoker
 * type in the ElnoNixBindings assembly. IPendingResult.OnResult takes an
 * IPendingResultResultCallback, whose own OnResult receives the value. IConstantClass and
 * IPropertyName extend IAnnotation, so they are Java annotations that expose a single name
 * element.
 */
namespace Com.Elnonix
{
	/// <java-name>com/elnonix/Cancelable</java-name>
	[global::Android.Runtime.Register ("com/elnonix/Cancelable", "", "Com.Elnonix.ICancelableInvoker")]
	public interface ICancelable : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// The Java getter isCanceled() with signature ()Z returns a boolean, and it is bound as a
		/// read-only property rather than as a method.
		/// </summary>
		bool IsCanceled {
			[global::Android.Runtime.Register ("isCanceled", "()Z", "GetIsCanceledHandler:Com.Elnonix.ICancelableInvoker, ElnoNixBindings")] get;
		}

		bool IsDone {
			[global::Android.Runtime.Register ("isDone", "()Z", "GetIsDoneHandler:Com.Elnonix.ICancelableInvoker, ElnoNixBindings")] get;
		}

		/// <summary>
		/// Takes no arguments and returns void, so callers learn the outcome only through
		/// IsCanceled and IsDone.
		/// </summary>
		[global::Android.Runtime.Register ("cancel", "()V", "GetCancelHandler:Com.Elnonix.ICancelableInvoker, ElnoNixBindings")]
		void Cancel ();
	}

	/// <java-name>com/elnonix/ConstantClass</java-name>
	[global::Android.Runtime.Register ("com/elnonix/ConstantClass", "", "Com.Elnonix.IConstantClassInvoker")]
	public interface IConstantClass : global::Java.Lang.Annotation.IAnnotation, global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// Maps the annotation element name(), which returns a java.lang.String that is surfaced to
		/// C# as a string.
		/// </summary>
		[global::Android.Runtime.Register ("name", "()Ljava/lang/String;", "GetNameHandler:Com.Elnonix.IConstantClassInvoker, ElnoNixBindings")]
		string Name ();
	}

	/// <java-name>com/elnonix/PendingResult</java-name>
	[global::Android.Runtime.Register ("com/elnonix/PendingResult", "", "Com.Elnonix.IPendingResultInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {
		"T",
	})]
	public interface IPendingResult : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		// IPendingResult declares its own copies of the ICancelable members and does not derive
		// from ICancelable, so in C# it cannot be passed where ICancelable is expected.
		bool IsCanceled {
			[global::Android.Runtime.Register ("isCanceled", "()Z", "GetIsCanceledHandler:Com.Elnonix.IPendingResultInvoker, ElnoNixBindings")] get;
		}

		bool IsDone {
			[global::Android.Runtime.Register ("isDone", "()Z", "GetIsDoneHandler:Com.Elnonix.IPendingResultInvoker, ElnoNixBindings")] get;
		}

		[global::Android.Runtime.Register ("cancel", "()V", "GetCancelHandler:Com.Elnonix.IPendingResultInvoker, ElnoNixBindings")]
		void Cancel ();

		// Registers a callback object; its JNI parameter type is the nested Java type
		// PendingResult$ResultCallback.
		[global::Android.Runtime.Register ("onResult", "(Lcom/elnonix/PendingResult$ResultCallback;)V", "GetOnResult_Lcom_elnonix_PendingResult_ResultCallback_Handler:Com.Elnonix.IPendingResultInvoker, ElnoNixBindings")]
		void OnResult (global::Com.Elnonix.IPendingResultResultCallback p0);
	}

	/// <java-name>com/elnonix/PendingResult$ResultCallback</java-name>
	[global::Android.Runtime.Register ("com/elnonix/PendingResult$ResultCallback", "", "Com.Elnonix.IPendingResultResultCallbackInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {
		"T",
	})]
	public interface IPendingResultResultCallback : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		// The Java type parameter T is erased to java.lang.Object in the signature, so the
		// receiver gets a Java.Lang.Object and must cast it to the expected type.
		[global::Android.Runtime.Register ("onResult", "(Ljava/lang/Object;)V", "GetOnResult_Ljava_lang_Object_Handler:Com.Elnonix.IPendingResultResultCallbackInvoker, ElnoNixBindings")]
		void OnResult (global::Java.Lang.Object p0);
	}

	/// <java-name>com/elnonix/PropertyName</java-name>
	[global::Android.Runtime.Register ("com/elnonix/PropertyName", "", "Com.Elnonix.IPropertyNameInvoker")]
	public interface IPropertyName : global::Java.Lang.Annotation.IAnnotation, global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// Same shape as IConstantClass.Name: an annotation element returning a java.lang.String.
		/// </summary>
		[global::Android.Runtime.Register ("name", "()Ljava/lang/String;", "GetNameHandler:Com.Elnonix.IPropertyNameInvoker, ElnoNixBindings")]
		string Name ();
	}

}
