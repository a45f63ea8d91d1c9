/*
 * Shows sales details for one lead. Init sets the title and shows the HUD, and LoadData fetches
 * the sales record for AutoLeadId. LoadData returns eight strings in the same order as the label
 * ids handed with it to Utils.ViewBinder. CustomerFullName comes from the caller and is not
 * fetched.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using LorleTro.Models;
using XHUD;

namespace VinMobileA
{
	public class CustomerDashboardSalesInfoFragment : BaseFragment
	{
		public int AutoLeadId;
		public string CustomerFullName;

		public CustomerDashboardSalesInfoFragment()
			: base()
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (App.BackStackClearInProgress)
				return null;

			View view = this.Init(inflater, container, Resource.Layout.DashboardUserSalesInfo, "Sales Information");

			// LoadData returns one value per id in this same order, so adding or moving a label
			// means changing both arrays.
			int[] labelIds = new int[] 
            { 
                Resource.Id.customerName,
                Resource.Id.vehicleLine,
                Resource.Id.leadStatus,
                Resource.Id.dealNumber,
                Resource.Id.dateSold,
                Resource.Id.salesPerson,
                Resource.Id.stockNumber,
                Resource.Id.VIN
            };
			Utils.ViewBinder(view, labelIds, LoadData);

			return view;
		}

		private async Task<string[]> LoadData()
		{
			AutoLeadSalesInfo info = await AutoLeadSalesInfo.Load(this.AutoLeadId);
			HUD.Dismiss();

			if (info == null)
			{
				Utils.RestFailureCheck();
				return null;
			}

			// A zero or negative year is left out of the vehicle line: year 2015 with make M and
			// model X gives "2015 M X", while year 0 gives "M X". An unset sold date equal to
			// DateTime.MinValue shows as empty.
			return new string[]
            {
                this.CustomerFullName,
                (info.VehicleYear > 0 ? info.VehicleYear + " " : string.Empty)  + info.VehicleMake + " " + info.VehicleModel,
                info.LeadStatusName,
                info.DealNumber,
                (info.SoldDateUTC != DateTime.MinValue ? info.SoldDateUTC.ToShortDateString() : string.Empty),
                info.SalesPersonFullName,
                info.StockNumber,
                info.VIN
            };
		}
	}

}
