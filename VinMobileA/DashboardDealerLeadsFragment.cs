/*
 * Shows the dealer-dashboard leads for one Date, filtered by a lead type chosen from the report
 * type. OnCreateView sets the title and maps ReportType to a LEAD_TYPE before creating the view.
 * It then either loads through Lead.Load or rebinds the cached list. The cache holds the full
 * unfiltered result, and filtering runs on every bind. Tapping a row opens that lead's detail.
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
using LorleTro.Enums;

namespace VinMobileA
{
    public class DashboardDealerLeadsFragment : DashboardDealerBaseListFragment
    {
        /// <summary>
        /// Set in OnCreateView and read by BindData, so it must be assigned before any bind,
        /// including a bind after a later refresh.
        /// </summary>
        private LEAD_TYPE LeadType;
        List<Lead> leads;

        public DashboardDealerLeadsFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (App.BackStackClearInProgress) return null;

            string[] titles = { "Internet Leads", "Phone Leads", "Walk In Leads", "All Leads" };
            // The index is the offset from INTERNET_LEADS, so INTERNET_LEADS picks entry 0,
            // "Internet Leads". An offset outside 0 to 3 throws IndexOutOfRangeException.
            Activity.ActionBar.Title = titles[(int) ReportType-(int) DASHBOARD_REPORTS.INTERNET_LEADS];

            // Internet, walk-in and phone reports map to INTERNET, DROPIN and CALLIN; every other
            // report maps to ALL.
            if (ReportType == DASHBOARD_REPORTS.INTERNET_LEADS)
                LeadType = LEAD_TYPE.INTERNET;
            else if (ReportType == DASHBOARD_REPORTS.WALK_IN_LEADS)
                LeadType = LEAD_TYPE.DROPIN;
            else if (ReportType == DASHBOARD_REPORTS.PHONE_LEADS)
                LeadType = LEAD_TYPE.CALLIN;
            else
                LeadType = LEAD_TYPE.ALL;

            var view = base.OnCreateView(inflater, container, savedInstanceState);

            if (leads == null)
                LoadData(false);
            else
                BindData();

            return view;
        }

        void BindData()
        {
            var filteredLeads = new List<Lead>();
            foreach (var lead in leads)
            {
                // ATTEMPTED_LEADS keeps every lead. Any other report keeps only the leads whose
                // LeadType equals the field set in OnCreateView.
                if (ReportType == DASHBOARD_REPORTS.ATTEMPTED_LEADS || lead.LeadType == LeadType)
                {
                    filteredLeads.Add(lead);
                }
            }

            var data = new List<DashboardDealerListItem<Lead>>();
            filteredLeads.ForEach((item) => {
                // Each row is keyed by the lead's Created time.
                data.Add(new DashboardDealerListItem<Lead>(item.Created, item));    
            });

            SetAdapter<Lead>(data);            
        }

        protected override async void LoadData(bool fromPullToRefresh)
        {
            List<Lead> _leads;

            if (!fromPullToRefresh)
                HUD.Show("Loading Data");

            try
            {
                // Lead.Load is given only Date, so the cached list holds every lead for that date
                // and BindData does the filtering.
                _leads = await Lead.Load(Date);
            }
            finally
            {
                // This is in finally so the HUD or spinner is cleared even when Load throws.
                if (!fromPullToRefresh)
                    HUD.Dismiss();
                else if (refresh != null)
                    refresh.Refreshing = false;
            }

			// A null result (a failed call) leaves the previous list and adapter untouched; an
			// empty one is shown.
			if (_leads != null)
            {
                leads = _leads;
                BindData();
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        #region ItemClick

        protected override void SelectItem(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The cast matches the DashboardDealerListItem<Lead> rows that BindData builds.
            var lead = ((DashboardDealerListItem<Lead>)(lstItems.Adapter).GetItem(e.Position)).Value;
            var fragment = new DashboardDealerLeadDetailFragment();
            fragment.Lead = lead;

            Utils.PushFragment(FragmentManager, fragment, true);
        }
        #endregion

    }
}
