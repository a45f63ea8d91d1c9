/*
 * Lets a customer-based fragment complete a phone task. When call tracking is on, the user picks
 * one of the customer's numbers from a dialog and the call is placed through Customer.Call.
 * Otherwise a call-log fragment is pushed for the task. The public Customer field must be set
 * before CompletePhoneTask runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Common;
using LorleTro.Models;
using VinMobileA.Views.Common;
using XHUD;

namespace VinMobileA.Views.Common
{
	public class TaskListBaseFragment : BaseFragment
	{
		public Customer Customer;

		/// <summary>
		/// Yields labelled numbers in home (EvePhone), cell, work (DayPhone) order and skips blank
		/// ones. Cell is tested with IsNullOrEmpty, so a whitespace-only cell number still appears.
		/// </summary>
		private IEnumerable<KeyValuePair<Customer.PhoneNumberType, string>> GetPhoneNumberList()
		{
			if (!string.IsNullOrWhiteSpace (Customer.EvePhone)) {
				yield return new KeyValuePair<Customer.PhoneNumberType, string>(Customer.PhoneNumberType.Home, string.Format ("H: {0}", LorleTro.Common.Utils.FormatPhone (Customer.EvePhone)));
			}

			if (!string.IsNullOrEmpty (Customer.CellPhone)) {
				yield return new KeyValuePair<Customer.PhoneNumberType, string> (Customer.PhoneNumberType.Cell, string.Format ("C: {0}", LorleTro.Common.Utils.FormatPhone (Customer.CellPhone)));
			}
			if (!string.IsNullOrWhiteSpace (Customer.DayPhone)) {
				yield return new KeyValuePair<Customer.PhoneNumberType, string>(Customer.PhoneNumberType.Work, string.Format ("W: {0}", LorleTro.Common.Utils.FormatPhone (Customer.DayPhone)));
			}
		}

		protected void CompletePhoneTask(VinTask task)
		{
			if (Global.CallTrackingEnabled)
			{
				// The list is enumerated twice in the same order, so the tapped index e.Which maps
				// to the matching phone type. For example, with only cell and work set, index 1
				// gives Work.
				var arrayOfValues= GetPhoneNumberList().Select(p=>p.Value).ToArray();
				var phones = GetPhoneNumberList ().Select (p => p.Key).ToArray ();
				new AlertDialog.Builder (Activity).SetItems (arrayOfValues, async delegate(object sender, DialogClickEventArgs e) {
                    await PlacePhoneCall(task, phones[e.Which]);
				}).SetTitle ("Select Phone Number").Show ();	
			}
			else
			{
				var fragment = new CommonCallLogFragment();
				fragment.Customer = Customer;
				fragment.CustomerName = Customer.FirstName + " " + Customer.LastName;
				fragment.GlobalCustomerTaskId = task.GlobalCustomerTaskID;
				Utils.PushFragment(FragmentManager, fragment, true);
			}
		}

		protected async Task PlacePhoneCall(VinTask task, Customer.PhoneNumberType phone)
		{
			HUD.Show ("Calling...", -1, MaskType.None);

			var result =await Customer.Call (phone, task.GlobalCustomerTaskID);

			HUD.Dismiss ();

			// A null result means the call request failed. The failure check handles it and the
			// fragment stays open.
			if (result == null)
			{
				Utils.RestFailureCheck();
				return;
			}

			// Possibility that user killed app while waiting for call tracking notification.
			if (View == null)
				return;

			// The fragment pops itself only after a successful call.
			Utils.PopFragment(this);
		}
	}
}
