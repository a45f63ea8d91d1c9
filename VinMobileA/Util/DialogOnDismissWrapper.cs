using System;
using Android.Content;

namespace VinMobileA.Util
{
	/// <summary>
	/// Lets a lambda serve as a dialog's dismiss listener.
	/// </summary>
	public class DialogOnDismissWrapper : Java.Lang.Object, IDialogInterfaceOnDismissListener
	{
		private readonly Action<IDialogInterface> onDismiss;

		public DialogOnDismissWrapper(Action<IDialogInterface> onDismiss)
		{
			this.onDismiss = onDismiss;
		}

		public void OnDismiss(IDialogInterface dialog)
		{
			onDismiss(dialog);
		}
	}
}
