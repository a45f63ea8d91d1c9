/*
 * Shows one text message with its timestamp and the customer's name, plus a reply button that
 * pushes a TextReplyFragment. The caller sets the public fields before the view is created. If
 * Customer is unset, it is loaded asynchronously by GlobalCustomerId, and the name and reply
 * button are filled in once it arrives.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Common;
using LorleTro.Models;

namespace VinMobileA
{
	public class TextDetailFragment : Fragment
	{
		public string Message;
		public DateTime MessageDateTime;
		public Customer Customer;
		public string Title;

		private View view;
		private ImageView ivReply;
		private TextView lblCustomer;

		public int GlobalCustomerId = -1;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			view = inflater.Inflate (Resource.Layout.detail_textmessage, container, false);
			Utils.SetupDefaultActionBar (Activity.ActionBar, Title, ActionBarNavigationMode.Standard);

			lblCustomer = view.FindViewById <TextView> (Resource.Id.lblCustomer);
			var lblTextDateTime = view.FindViewById <TextView> (Resource.Id.lblTextDateTime);
			var lblTextBody = view.FindViewById <TextView> (Resource.Id.lblTextBody);

			lblTextDateTime.Text = MessageDateTime.ToString ();
			lblTextBody.Text = Message;
			
			ivReply = view.FindViewById <ImageView> (Resource.Id.ivReplyToText);
			// Customer is read at tap time, so a customer that finished loading after the view was
			// built is passed on.
			ivReply.Click += (sender, e) => {
				var fragment = new TextReplyFragment { Customer = Customer };
				Utils.PushFragment (FragmentManager, fragment, true);
			};

			if (Customer == null)
				LoadCustomer ();
			else
				SetCustomerName ();

			return view;
		}

		public async void LoadCustomer ()
		{
			XHUD.HUD.Show ("Loading Customer", -1, XHUD.MaskType.None);
			var customer = await Customer.Load (GlobalCustomerId);
			XHUD.HUD.Dismiss ();

			// On a null result, RestFailureCheck runs and the name and reply button are left as
			// inflated.
			if (customer != null)
				this.Customer = customer;
			else
			{
				Utils.RestFailureCheck ();
				return;
			}

			SetCustomerName ();
		}

		private void SetCustomerName ()
		{
			lblCustomer.Text = Customer.FirstName + " " + Customer.LastName;

			// Reply is shown only if SMS is enabled globally, the customer has not opted out (an
			// unknown opt-in status counts as allowed), and a cell phone is on file.
			ivReply.Visibility = Global.SMSEnabled && (!Customer.SmsOptinStatus.HasValue || Customer.SmsOptinStatus.Value) && !string.IsNullOrEmpty (Customer.CellPhone) ? ViewStates.Visible : ViewStates.Gone;
		}
	}

}
