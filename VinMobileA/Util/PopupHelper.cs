/*
 * Wraps an Android alert dialog in a task. The positive button completes it with true and the
 * negative with false. Any other dismissal, including one triggered by the optional cancellation
 * token, cancels it, so an await on it throws TaskCanceledException.
 */
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.App;

using VinMobileA.Code;

namespace VinMobileA.Util
{
	public class PopupHelper
	{
		public static Task<bool> ShowPopup (string title, string msg, string positive, string negative, CancellationToken? token)
		{
			var task = new TaskCompletionSource<bool> ();
			var dlg = new AlertDialog.Builder (XHUD.HUD.MyActivity).SetTitle (title).SetMessage (msg)
				.SetPositiveButton (positive, (sender, args) => {
					(sender as AlertDialog).SetOnDismissListener (null);
					// The dismiss listener is removed first, because the dialog dismisses itself
					// after a button click. SetCanceled on a task that is already completed would
					// throw.
					task.SetResult (true);
				})
				.SetNegativeButton (negative, (sender, args) => {
					(sender as AlertDialog).SetOnDismissListener (null);
					task.SetResult (false);
				})
				.SetOnDismissListener (new DialogOnDismissWrapper (d => task.SetCanceled ()))
				.Show ();

			if (token != null)
				token.Value.Register (() => dlg.Dismiss ());

			return task.Task;
		}

		public static Task<bool> ShowPopup (string title, string msg, string positive, string negative)
		{
			return ShowPopup (title, msg, positive, negative, null);
		}

		public static Task<bool> ShowPopup (string title, string msg)
		{
			return ShowPopup (title, msg, "OK", "Cancel");
		}
	}
}
