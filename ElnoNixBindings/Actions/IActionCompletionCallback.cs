/*
 * Binds the Java callback interface com/elnonix/actions/ActionCompletionCallback, so a managed
 * class can implement it and be handed to Java code that expects that type.
 */
namespace Com.Elnonix.Actions
{
	/// <java-name>com/elnonix/actions/ActionCompletionCallback</java-name>
	[global::Android.Runtime.Register ("com/elnonix/actions/ActionCompletionCallback", "", "Com.Elnonix.Actions.IActionCompletionCallbackInvoker")]
	public interface IActionCompletionCallback : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{

		/// <summary>
		/// The JNI signature takes an ActionArguments and an ActionResult and returns void; the
		/// connector names the invoker handler that routes Java calls to a managed OnFinish.
		/// </summary>
		[global::Android.Runtime.Register ("onFinish", "(Lcom/elnonix/actions/ActionArguments;Lcom/elnonix/actions/ActionResult;)V", "GetOnFinish_Lcom_elnonix_actions_ActionArguments_Lcom_elnonix_actions_ActionResult_Handler:Com.Elnonix.Actions.IActionCompletionCallbackInvoker, ElnoNixBindings")]
		void OnFinish (global::Com.Elnonix.Actions.ActionArguments p0, global::Com.Elnonix.Actions.ActionResult p1);
	}

}
