using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using LorleTro.Models;
using XHUD;

namespace VinMobileA
{
	/// <summary>
	/// Lead Information for the customer's current lead, shown in the lead detail layout.
	/// </summary>
	public class CustomerDashboardLeadInfoFragment : BaseFragment
	{
		public int AutoLeadId;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (App.BackStackClearInProgress)
				return null;

			View view = this.Init(inflater, container, Resource.Layout.DashboardDealerLeadDetail, "Lead Information");
			// The layout is shared with the VinDash lead detail; this tab has no customer type or vehicle to show.
			view.FindViewById(Resource.Id.textCustomerType).Visibility = ViewStates.Gone;
			view.FindViewById(Resource.Id.textVehicle).Visibility = ViewStates.Gone;

			int[] labelIds = new int[]
			{
				Resource.Id.textCustomerName,
				Resource.Id.textSales,
				Resource.Id.textCreated,
				Resource.Id.textStatus,
				Resource.Id.textSource,
				Resource.Id.textBeenContacted,
				Resource.Id.textFirstContact
			};
			Utils.ViewBinder(view, labelIds, LoadData);

			return view;
		}

		/// <summary>
		/// The strings line up one-to-one with labelIds. Null signals a failed load.
		/// </summary>
		private async Task<string[]> LoadData()
		{
			AutoLeadSummary lead = await AutoLeadSummary.Load(this.AutoLeadId);
			HUD.Dismiss();

			if (lead == null)
			{
				Utils.RestFailureCheck();
				return null;
			}

			return new string[]
			{
				lead.CustomerFullName,
				lead.SalesPersonFullName,
				lead.CreatedUTC.ToShortDateString(),
				lead.LeadStatusName,
				lead.LeadSourceName,
				lead.Contacted ? "Yes" : "No",
				lead.FirstAttemptedContactUTC == DateTime.MinValue ? "No attempt to contact the customer has been made." : lead.FirstAttemptedContactUTC.ToString()
			};
		}
	}
}
