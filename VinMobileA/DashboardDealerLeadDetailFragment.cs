/*
 * Shows the summary of a single lead. The caller assigns Lead. OnSaveInstanceState writes it to
 * the bundle as JSON, and OnCreate reads it back, so a fragment the system recreates through the
 * empty constructor still has its data when OnCreateView fills the fields. Tapping the customer
 * name opens that customer's dashboard.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using LorleTro.Models.DashboardObjects;

namespace VinMobileA
{
    public class DashboardDealerLeadDetailFragment : Fragment
    {
        public Lead Lead;
        /// <summary>
        /// Saving and restoring must use this same bundle key for the Lead JSON.
        /// </summary>
        private const string KeyLead = "vinmobile:lead";

        public DashboardDealerLeadDetailFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A fragment recreated through its empty constructor gets its lead back.
            if (savedInstanceState != null && savedInstanceState.ContainsKey(KeyLead))
                Lead = JsonConvert.DeserializeObject<Lead>(savedInstanceState.GetString(KeyLead));
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The whole Lead object is stored as one JSON string. Any field that Json.NET cannot
            // round-trip will come back at its default after recreation.
            outState.PutString(KeyLead, JsonConvert.SerializeObject(Lead));
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            if (App.BackStackClearInProgress) return null;

            Android.Views.View view = inflater.Inflate(Resource.Layout.DashboardDealerLeadDetail, container, false);

            Activity.ActionBar.Title = "Detail";
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            var tvCustomerName = view.FindViewById<TextView>(Resource.Id.textCustomerName);
            tvCustomerName.Text = Lead.FullName;
            tvCustomerName.Click += delegate
            {
                var fragment = new CustomerDashboardFragment();
                fragment.GlobalCustomerId = Lead.GlobalCustomerId;
                Utils.PushFragment(FragmentManager, fragment, true);
            };

            // The customer type is wrapped in parentheses, so a type X shows as "(X)".
            view.FindViewById<TextView>(Resource.Id.textCustomerType).Text = string.Format("({0})", Lead.CustomerType);
            view.FindViewById<TextView>(Resource.Id.textVehicle).Text = Lead.Vehicle;
            view.FindViewById<TextView>(Resource.Id.textSales).Text = Lead.SalesPersonFullName;
            // Only the date part is shown, in the current culture's short date format.
            view.FindViewById<TextView>(Resource.Id.textCreated).Text = Lead.Created.ToShortDateString();
            view.FindViewById<TextView>(Resource.Id.textStatus).Text = Lead.Status;
            view.FindViewById<TextView>(Resource.Id.textSource).Text = Lead.Source;

            view.FindViewById<TextView>(Resource.Id.textBeenContacted).Text = Lead.HaveBeenContacted ? "Yes" : "No";

            var firstContactTextView = view.FindViewById<TextView>(Resource.Id.textFirstContact);

            // DateTime.MinValue stands for "never contacted": the text turns red and shows a
            // message instead of a date.
            if (Lead.FirstAttemptedContactUTC == DateTime.MinValue)
            {
                firstContactTextView.SetTextColor(Color.Rgb(255, 0, 0));
                firstContactTextView.Text = "No attempt to contact the customer has been made.";
            }
            else
            {
                // The UTC value is shown with its default culture-dependent string and is not
                // converted to local time.
                firstContactTextView.Text = Lead.FirstAttemptedContactUTC.ToString();
            }

            return view;
        }
    }
}
