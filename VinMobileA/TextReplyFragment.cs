/*
 * Composes and sends an SMS reply of up to 160 characters, with Cancel and Send buttons in the
 * action bar. Customer must be set before the view is created, because its name, GlobalCustomerID
 * and CellPhone are read. Typing updates a remaining-character counter and toggles Send. A
 * successful send hides the keyboard, removes the custom action bar view and pops the fragment,
 * the same steps Cancel takes.
 */
using System;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using LorleTro.Common;
using LorleTro.Models;

namespace VinMobileA
{
	public class TextReplyFragment : Fragment
	{
		public AutoLeadNotesAndHistory Note;
		public Customer Customer;

		View actionBarButtons;
		View view;
		EditText txtBody;
		TextView lblCharCount;
		View doneButton;	
		bool sendInProgress;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// While the back stack is being cleared no view is built, so txtBody stays null;
			// OnResume checks for this.
			if (App.BackStackClearInProgress)
				return null;

			Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);

			view = inflater.Inflate (Resource.Layout.frag_textreply, container, false);

			txtBody = view.FindViewById <EditText> (Resource.Id.txtTextBody);
			lblCharCount = view.FindViewById <TextView> (Resource.Id.lblCharCount);

			view.FindViewById <TextView> (Resource.Id.lblCustomer).Text = Customer.FirstName + " " + Customer.LastName;

			var activity = (MainActivity)App.RootActivity;
			activity.ShowHideSearchMenu (false);

			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

			actionBarButtons = Utils.SetupActionBarCancelDone (inflater, container, null, "Send");

			doneButton = actionBarButtons.FindViewById <View> (Resource.Id.txtDone);
			doneButton.Click += (s, e) => DoSend ();

			actionBarButtons.FindViewById <View> (Resource.Id.txtCancel).Click += (s, e) => {
				Utils.HideKeyboard ();
				Utils.RemoveCustomActionBarView ();
				Utils.PopFragment (this);
			};

			// Send starts disabled because the body is empty.
			Utils.MakeActionBarDoneActive (actionBarButtons, false);
			txtBody.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) => EnableSend ();

			return view;
		}

		public override void OnResume ()
		{
			base.OnResume ();
			// Focus and keyboard are requested on every resume, not only on first display, when
			// the view was built.
			if (txtBody != null)
				SetFocus ();

		}

		void EnableSend ()
		{
			// Counts characters left. With 150 typed it shows 10 in red and Send is enabled; with
			// none typed it shows 160 and Send is disabled; with 165 typed it shows -5 and Send is
			// disabled.
			int charCount = 160 - txtBody.Text.Length;
			lblCharCount.Text = charCount.ToString ();
			lblCharCount.SetTextColor (charCount < 20 ? Android.Graphics.Color.Rgb(202,50,50) : Android.Graphics.Color.LightGray);
			Utils.MakeActionBarDoneActive (actionBarButtons, charCount < 160 && charCount >= 0);

		}

		void SetFocus ()
		{
			txtBody.FocusableInTouchMode = true;
			txtBody.RequestFocus ();
			Utils.ShowKeyboard(txtBody);
		}

		private async void DoSend()
		{
			// A second tap while the first send is awaited sends nothing.
			if (sendInProgress)
				return;
			sendInProgress = true;

			var package = new SMSPackage ()
			{
				GlobalCustomerID = Customer.GlobalCustomerID,
				ReceiverPhoneNumber = Customer.CellPhone,
				MesssageBody = txtBody.Text
			};

			XHUD.HUD.Show ("Sending Message", -1, XHUD.MaskType.None);
			var success = await LorleTro.Models.SMSPackage.Send (package);
			XHUD.HUD.Dismiss ();
			// Cleared before the result is handled, so a failed send can be retried from the same
			// screen.
			sendInProgress = false;

			// On failure the fragment stays open with the typed text kept, and RestFailureCheck
			// handles the error.
			if (success)
			{
				Utils.HideKeyboard ();
				Utils.RemoveCustomActionBarView ();
				Utils.PopFragment (this);
			}
			else
				Utils.RestFailureCheck ();
		}
	}
}
