/*
 * Shows the customer being entered at the top and the existing customers that may be the same
 * person below it, and hands the outcome to the target fragment's ICallbacks. Choosing create new
 * lead reports the duplicate as ignored. Tapping a match checks sales rep ownership and then opens
 * ConflictResolverFragment with this fragment as its target. When that fragment returns the merged
 * record through OnConflictsResolved, the record is applied to the selected match, which is then
 * reported as the resolved duplicate; selectedCustomer carries the tapped match between these
 * steps.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using LorleTro.Common;
using LorleTro.Models;

using VinMobileA;
using VinMobileA.Code.Adapters;

namespace VinMobileA.Views.Common {
    public class PossibleMatchesFragment : Fragment, ConflictResolverFragment.ICallbacks {
        private const string KeyCustomer = "customer";
        private const string KeyMatches = "matches";

        private CustomerSave customer;
        private List<Customer> matches;

        private Customer selectedCustomer;

        public PossibleMatchesFragment() {}

        private ICallbacks Callbacks {
            get {
                return (ICallbacks)TargetFragment;
            }
        }

        public static PossibleMatchesFragment NewInstance(ICallbacks callbacks, CustomerSave customer, List<Customer> matches) {
            var fragment = new PossibleMatchesFragment();
            fragment.Arguments = new Bundle();
            // Both records travel as JSON in the arguments so OnCreate can rebuild them after
            // recreation.
            fragment.Arguments.PutString(KeyCustomer, JsonConvert.SerializeObject(customer));
            fragment.Arguments.PutString(KeyMatches, JsonConvert.SerializeObject(matches));
            fragment.SetTargetFragment((Fragment)callbacks, 0);
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            customer = JsonConvert.DeserializeObject<CustomerSave>(Arguments.GetString(KeyCustomer));
            matches = JsonConvert.DeserializeObject<List<Customer>>(Arguments.GetString(KeyMatches));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            Utils.SetupDefaultActionBar(Activity.ActionBar, "Possible Matches", ActionBarNavigationMode.Standard);
            var view = inflater.Inflate(Resource.Layout.PossibleMatches, container, false);
            var listView = view.FindViewById<ListView>(Resource.Id.MatchList);
            // The adapter bolds the fields of each match that agree with customer.
            var adapter = new PossibleMatchesAdapter { List = matches, Customer = customer };

            listView.Adapter = adapter;
            // Items are taken from matches by position, since the adapter's GetItem returns
            // nothing.
            listView.ItemClick += (sender, e) => OnMatchSelected(matches[e.Position]);
            view.FindViewById<TextView>(Resource.Id.CreateNewLead).Click += OnAddCustomerClick;

            var name = view.FindViewById<TextView>(Resource.Id.Name);
            var address = view.FindViewById<TextView>(Resource.Id.Address);
            var home = view.FindViewById<TextView>(Resource.Id.HomePhone);
            var work = view.FindViewById<TextView>(Resource.Id.WorkPhone);
            var cell = view.FindViewById<TextView>(Resource.Id.CellPhone);
            var email1 = view.FindViewById<TextView>(Resource.Id.Email1);
            var email2 = view.FindViewById<TextView>(Resource.Id.Email2);

            name.Text = customer.FullName;
            // As in the list rows, a missing address still takes up a line.
            if (customer.HasAddress)
            {
                address.Text = string.Format("{0}\n{1}, {2} {3}", customer.Address, customer.City, customer.State, customer.PostalCode);
            }
            else
            {
                address.Text = "\n";
            }
            home.Text = LorleTro.Common.Utils.FormatPhone(customer.EvePhone);
            work.Text = LorleTro.Common.Utils.FormatPhone(customer.DayPhone);
            cell.Text = LorleTro.Common.Utils.FormatPhone(customer.CellPhone);
            email1.Text = customer.Email;
            email2.Text = customer.EmailAlt;

            return view;
        }

        private void OnAddCustomerClick(object sender, EventArgs e) {
            Utils.PopFragment(this);
            Callbacks.OnDuplicateIgnored();
        }

        private void OnMatchSelected(Customer match) {
            selectedCustomer = match;

            // When the global flag is set, a match that is not orphaned can be taken only by its
            // current or split sales rep; anyone else gets an alert and the merge is not started.
            if(Global.PreventMobileTakingOwnership) {
                if(!match.IsOrphaned) {
                    if(Global.CurrentUserId != match.CurrentSalesRepUserID && Global.CurrentUserId != match.SplitSalesRepUserID) {
                        Utils.DisplayAlertDialog("Cannot Complete Action", "This customer is assigned to a different sales rep.  Please see your manager to have them reassigned to your name.");
                        return;
                    }
                }
            }

            OnMergeSelected(customer, match);
        }

        private void OnMergeSelected(CustomerSave src, Customer dest) {
            // This fragment becomes the resolver's target, so the merged record comes back to
            // OnConflictsResolved.
            var fragment = ConflictResolverFragment.NewInstance(this, src, dest);
            Utils.PushFragment(FragmentManager, fragment, popCurrent: true);
        }

        public void OnConflictsResolved(CustomerSave customer) {
            // Pops this fragment only while it still has a FragmentManager.
            if (FragmentManager != null)
                Utils.PopFragment(this);
            // The merged values are applied onto the match chosen earlier, and that match, not the
            // merged record, goes to the caller.
            customer.ApplyTo(selectedCustomer);
            Callbacks.OnDuplicateResolved(selectedCustomer);
        }

        public interface ICallbacks {
            void OnDuplicateResolved(Customer customer);
            void OnDuplicateIgnored();
        }
    }
}
