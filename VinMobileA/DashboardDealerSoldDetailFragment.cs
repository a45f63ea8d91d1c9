/*
 * Displays one sold-vehicle record as a read-only screen. It fills text views from the Sold field,
 * and tapping the customer name opens that customer's dashboard.
 */
using Android.App;
using Android.OS;
using Android.Views;
using LorleTro.Models.DashboardObjects;
using Android.Widget;

namespace VinMobileA
{
    public class DashboardDealerSoldDetailFragment : Fragment
    {
        /// <summary>
        /// The caller must set this before the view is created; OnCreateView reads it with no null
        /// check.
        /// </summary>
        public Sold Sold;

        public DashboardDealerSoldDetailFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // No view is built while a back-stack clear is in progress.
            if (App.BackStackClearInProgress) return null;

            var _view = inflater.Inflate(Resource.Layout.DashboardDealerSoldsDetailFragment, container, false);

            Activity.ActionBar.Title = "Sold Details";
            // Standard mode sets the shared action bar back to plain navigation, with no list or
            // tabs.
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            var tvName = _view.FindViewById<TextView>(Resource.Id.CSV_Name);
            tvName.Text = Sold.CustomerFullName;
            // The handler reads Sold at tap time and pushes a CustomerDashboardFragment for its
            // GlobalCustomerID.
            tvName.Click += (sender, e) =>
            {
                var fragment = new CustomerDashboardFragment();
                fragment.GlobalCustomerId = Sold.GlobalCustomerID;
                Utils.PushFragment(FragmentManager, fragment, true);
            };

            _view.FindViewById<TextView>(Resource.Id.CSV_VEHICLE).Text = Sold.Vehicle;
            // Only the first salesperson's first and last names are shown.
            _view.FindViewById<TextView>(Resource.Id.CSV_SALESPERSON).Text = Sold.SalesPerson1FirstName + " " + Sold.SalesPerson1LastName;
            _view.FindViewById<TextView>(Resource.Id.CSV_SOLD_STATUS).Text = "Status - " + Sold.SoldStatus;            
            _view.FindViewById<TextView>(Resource.Id.CSV_LEAD_SOURCE).Text = Sold.LeadSource ;
            // Formats the stored UTC value unchanged, with no local-time conversion, in the
            // current culture's short date pattern.
            _view.FindViewById<TextView>(Resource.Id.CSV_DATE).Text = Sold.SoldDateUTC.ToShortDateString();
            // N0 rounds to whole units with group separators, so 24999.6 shows as "$25,000" in a
            // comma-grouping culture, and a null price shows nothing. The two gross fields below
            // follow the same rule.
            _view.FindViewById<TextView>(Resource.Id.CSV_PRICE).Text = Sold.SellingPrice.HasValue ? "$" + Sold.SellingPrice.Value.ToString("N0") : string.Empty;            
            _view.FindViewById<TextView>(Resource.Id.CSV_FRONT).Text = Sold.FrontGross.HasValue ? "$" + Sold.FrontGross.Value.ToString("N0") : string.Empty;
            _view.FindViewById<TextView>(Resource.Id.CSV_BACK).Text = Sold.BackGross.HasValue ? "$" + Sold.BackGross.Value.ToString("N0") : string.Empty;
            _view.FindViewById<TextView>(Resource.Id.CSV_NOTE).Text = Sold.SoldNote;

            return _view;
        }
    }
}
