/*
 * Shows one dealer-dashboard list of phone or email activity for a Date. Inbound and outbound
 * phone reports use CallLeadDetails and every other report uses CustomerLeadDetail. OnCreateView
 * sets the title and builds the base view, then either loads from the server or rebinds the cached
 * list. LoadData takes the same branch on a later reload. Each load method stores a non-null
 * result and passes it to BindData, which wraps the items for the base SetAdapter. Tapping a row
 * opens the matching phone or email detail fragment.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using XHUD;
using Android.Util;
using Android.Graphics;
using Android.Hardware;
using LorleTro.Models.DashboardObjects;

namespace VinMobileA
{
    public class DashboardDealerActivityFragment : DashboardDealerBaseListFragment
    {
        /// <summary>
        /// Cached phone results. Null means nothing has loaded yet, and OnCreateView uses that to
        /// choose between a server load and a rebind when the view is rebuilt, for example on
        /// returning from a detail screen.
        /// </summary>
        List<CallLeadDetails> callLeadDetails;
        /// <summary>
        /// Cached email results for the non-phone report types, under the same null-means-unloaded
        /// rule.
        /// </summary>
        List<CustomerLeadDetail> customerLeadDetails;        

        public DashboardDealerActivityFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {            
            // No view is built while a back-stack clear is running; returning null leaves the
            // fragment without a view.
            if (App.BackStackClearInProgress) return null;

            string[] titles = { "Inbound Phone", "Outbound Phone", "Inbound Email", "Outbound Email", "Read Email" };
            // The index is ReportType's offset from INBOUND_PHONE, so INBOUND_PHONE picks entry 0,
            // "Inbound Phone". An offset outside 0 to 4 throws IndexOutOfRangeException.
            Activity.ActionBar.Title = titles[(int) ReportType - (int) LorleTro.Enums.DASHBOARD_REPORTS.INBOUND_PHONE];

            var _view = base.OnCreateView(inflater, container, savedInstanceState);

            if (ReportType == LorleTro.Enums.DASHBOARD_REPORTS.INBOUND_PHONE || ReportType == LorleTro.Enums.DASHBOARD_REPORTS.OUTBOUND_PHONE)
            {
                if (callLeadDetails == null)
                    LoadCallLeadData(false);
                else
                    BindData<CallLeadDetails>(callLeadDetails);
            }
            else
            {
                if (customerLeadDetails == null)
                    LoadCustomerLeadData(false);
                else
                    BindData<CustomerLeadDetail>(customerLeadDetails);
            }

            return _view;
        }

        /// <summary>
        /// Base-class reload hook, for example for pull-to-refresh. It takes the same
        /// phone-or-email branch as OnCreateView.
        /// </summary>
        protected override void LoadData(bool fromPullToRefresh)
        {
            if (ReportType == LorleTro.Enums.DASHBOARD_REPORTS.INBOUND_PHONE || ReportType == LorleTro.Enums.DASHBOARD_REPORTS.OUTBOUND_PHONE)
                LoadCallLeadData(fromPullToRefresh);
            else
                LoadCustomerLeadData(fromPullToRefresh);
        }

        async void LoadCallLeadData(bool fromPullToRefresh)
        {
            List<CallLeadDetails> details;

            // A pull-to-refresh already shows its own spinner, so the HUD appears only for a
            // non-refresh load.
            if (!fromPullToRefresh)
                HUD.Show("Loading Data");

            try
            {
                details = await CallLeadDetails.Load(ReportType, Date);
            }
            finally
            {
                // This runs even when Load throws, so the HUD or refresh spinner is cleared before
                // the exception leaves this async void method.
                if (!fromPullToRefresh)
                    HUD.Dismiss();
                else if (refresh != null)
                    refresh.Refreshing = false;
            }

            // A null result keeps the cached list and current adapter, so a failed refresh still
            // shows old rows.
            if (details != null)
            {
                callLeadDetails = details;
                BindData<CallLeadDetails>(details);
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        /// <summary>
        /// Email counterpart of LoadCallLeadData. It has the same HUD, refresh and null handling
        /// but stores into customerLeadDetails.
        /// </summary>
        async void LoadCustomerLeadData(bool fromPullToRefresh)
        {
            List<CustomerLeadDetail> details;

            if (!fromPullToRefresh)
                HUD.Show("Loading Data");

            try
            {
                details = await CustomerLeadDetail.Load(ReportType, Date);
            }
            finally
            {
                if (!fromPullToRefresh)
                    HUD.Dismiss();
                else if (refresh != null)
                    refresh.Refreshing = false;
            }

            if (details != null)
            {
                customerLeadDetails = details;
                BindData<CustomerLeadDetail>(details);
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        /// <summary>
        /// Pairs each item with its MessageTimeUTC in input order and hands the list to the base
        /// SetAdapter. The AutoLeadMessage constraint supplies MessageTimeUTC for both detail
        /// types. An empty list gives an empty adapter.
        /// </summary>
        void BindData<T>(List<T> items) where T : AutoLeadMessage
        {
            var data = new List<DashboardDealerListItem<T>>();
            items.ForEach((item) => {
                data.Add(new DashboardDealerListItem<T>(item.MessageTimeUTC, item));
            });

            SetAdapter<T>(data);
        }

        #region ItemClick

        protected override void SelectItem(object sender, AdapterView.ItemClickEventArgs e)
        {
            var fragment = new Fragment();

            if (ReportType == LorleTro.Enums.DASHBOARD_REPORTS.INBOUND_PHONE || ReportType == LorleTro.Enums.DASHBOARD_REPORTS.OUTBOUND_PHONE)
            {
                // The cast holds only because BindData built the adapter with the type that
                // matches the current ReportType.
                var item = ((DashboardDealerListItem<CallLeadDetails>)(lstItems.Adapter).GetItem(e.Position)).Value;
                fragment = new DashboardDealerActivityPhoneDetailFragment
                {
                    CallLeadDetails = item
                };
            }
            else
            {
                var item = ((DashboardDealerListItem<CustomerLeadDetail>)(lstItems.Adapter).GetItem(e.Position)).Value;
                // The email detail also receives ReportType; the phone detail does not.
                fragment = new DashboardDealerActivityEmailDetailFragment
                {
                    CustomerLeadDetail = item,
                    ReportType = ReportType
                };
            }

            Utils.PushFragment(FragmentManager, fragment, true);
        }
        #endregion
    }
}
