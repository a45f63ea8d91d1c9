/*
 * Shows the dealer-dashboard appointment list for one report type and Date. The list is fetched
 * through Appointment.Load and cached in the fragment, so a rebuilt view rebinds instead of
 * reloading. LoadData shows a HUD on a first load or ends the pull-to-refresh spinner, then stores
 * and binds a non-null result. Tapping a row opens that appointment's detail.
 */
using System;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using XHUD;
using LorleTro.Models.DashboardObjects;
using LorleTro.Enums;

namespace VinMobileA
{    
    public class DashboardDealerAppointmentsFragment : DashboardDealerBaseListFragment
    {
        /// <summary>
        /// Null until the first successful load; OnCreateView uses that to choose between loading
        /// and rebinding.
        /// </summary>
        List<Appointment> appointments;        
        public DashboardDealerAppointmentsFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (App.BackStackClearInProgress) return null;

            string[] titles = { "Total Appts", "Completed Appts", "Set Appts", "Cancelled Appts", "Missed Appts", "Confirmed Appts" };
            // ReportType's int value is the index, so a value of 0 gives "Total Appts". Values
            // outside 0 to 5 throw IndexOutOfRangeException.
            Activity.ActionBar.Title = titles[(int) ReportType];

            var _view = base.OnCreateView(inflater, container, savedInstanceState);

            if (appointments == null)
                LoadData(false);
            else
                BindData();

            return _view;
        }

        protected override async void LoadData(bool fromPullToRefresh)
        {
            List<Appointment> data;

            if (!fromPullToRefresh)
                HUD.Show("Loading Data");

            try
            {
                data = await Appointment.Load(ReportType, Date);
            }
            finally
            {
                // This is in finally so the HUD or spinner is cleared even if Load throws.
                if (!fromPullToRefresh)
                    HUD.Dismiss();
                else if (refresh != null)
                    refresh.Refreshing = false;
            }

            // A null result leaves the previous appointments and adapter in place.
            if (data != null)
            {
                appointments = data;
                BindData();
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        /// <summary>
        /// Keys each row by the appointment's StartTime. It needs appointments to be non-null,
        /// which both callers check or guarantee first.
        /// </summary>
        private void BindData()
        {
            var data = new List<DashboardDealerListItem<Appointment>>();
            appointments.ForEach((appointment) => {
                data.Add(new DashboardDealerListItem<Appointment>(appointment.StartTime, appointment));
            });

            SetAdapter<Appointment>(data);
        }

        #region ItemClick

        protected override void SelectItem(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Relies on the adapter holding DashboardDealerListItem<Appointment> rows as built by
            // BindData.
            var item = ((DashboardDealerListItem<Appointment>) (lstItems.Adapter).GetItem(e.Position)).Value;
            var fragment = new DashboardDealerAppointmentDetailFragment();
            fragment.Appointment = item;

            Utils.PushFragment(FragmentManager, fragment, true);
        }
        #endregion

    }
}
