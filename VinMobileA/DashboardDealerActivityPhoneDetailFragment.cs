/*
 * Shows the detail of one call lead. The caller sets CallLeadDetails before the view is created.
 * OnCreateView fills the customer name and vehicle and makes the name open that customer's
 * dashboard. It then starts an asynchronous load of the lead's contact history, which is bound to
 * a ListView when it arrives.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using XHUD;


namespace VinMobileA
{
    public class DashboardDealerActivityPhoneDetailFragment : Fragment
    {
        /// <summary>
        /// This must be assigned before OnCreateView runs, which reads it directly.
        /// </summary>
        public CallLeadDetails CallLeadDetails;
        public DashboardDealerActivityPhoneDetailFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (App.BackStackClearInProgress) return null;

            View view = inflater.Inflate(Resource.Layout.DashboardDealerActivityPhone, container, false);

            Activity.ActionBar.Title = "Call Detail";
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            var textCustomerName = view.FindViewById<TextView>(Resource.Id.textCustomerName);
            textCustomerName.Text = CallLeadDetails.CustomerFullName;
            textCustomerName.Click += delegate
            {
                var fragment = new CustomerDashboardFragment();
                fragment.GlobalCustomerId = CallLeadDetails.GlobalCustomerID;
                Utils.PushFragment(FragmentManager, fragment, true);
            };
            view.FindViewById<TextView>(Resource.Id.textVehicle).Text = CallLeadDetails.Vehicle;

            // The inflated view is passed in so that LoadData can still find the list after its
            // await, once OnCreateView has already returned.
            LoadData(view);

            return view;
        }

        private async void LoadData(View view)
        {
            HUD.Show("Loading Customers", -1, MaskType.None);
            // The contact history is requested by the lead's AutoLeadID.
            var lst = await AutoLeadMessage.LoadCustomers(CallLeadDetails.AutoLeadID);

            HUD.Dismiss();

            if (lst != null)
            {
                var phoneLV = view.FindViewById<ListView>(Resource.Id.listViewphone);
                // Each row uses the platform's built-in two-line list item layout.
                phoneLV.Adapter = new ContactHistoryAdapter(Activity, Android.Resource.Layout.SimpleListItem2, lst);
            }
            else
            {
                // On a null result the failure is passed to Utils.RestFailureCheck, and the list
                // is left without an adapter.
                Utils.RestFailureCheck();
            }
        }
    }
}
