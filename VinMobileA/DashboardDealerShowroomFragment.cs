/*
 * Shows one of six showroom dashboard reports for the current Date. The sold report loads Sold
 * records and offers three spinner filters; the other five load Visit records and keep those whose
 * flag matches the report type. OnCreateView picks the branch and rebinds lists that are already
 * loaded, while LoadData sends pull-to-refresh to the same loaders. Each spinner selection stores
 * its value in a field and calls ApplyFilters, which rebuilds filteredSold from sold and rebinds.
 * Tapping a row pushes a detail fragment for the chosen sold or visit record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using LorleTro.Enums;
using VinMobileA.Views;

namespace VinMobileA
{
	public class DashboardDealerShowroomFragment: DashboardDealerBaseListFragment, ExpandableView.IExpandableViewStateListener
    {
        public DashboardDealerShowroomFragment()
        {

        }

        private List<Visit> visits;
        private List<Sold> sold;
        /// <summary>
        /// Stays null until a spinner selection runs ApplyFilters with data loaded; while it is
        /// null, BindSoldData shows the whole sold list.
        /// </summary>
        private Sold[] filteredSold;
        private MakesAdapter vehMakesAdapter;

        /// <summary>
        /// In these three fields, null means "All": each adapter's first value is null and the
        /// matching filter then passes every record.
        /// </summary>
        private string selectedInventoryType;
        private string selectedVehicleMake;
        private SoldStatusFilter? selectedSoldStatus;

        public override Android.Views.View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // Returns no view while the back stack is being cleared, so no layout is built and no
            // load starts.
            if (App.BackStackClearInProgress)
                return null;

            String[] titles = { "Showroom Sold", "Showroom Desked", "Showroom Demos", "Showroom MgrTOs", "Showroom Writeups", "Showroom Visits" };
            // The title index is the offset of ReportType from SHOWROOM_SOLD, so SHOWROOM_SOLD
            // gives 0 and "Showroom Sold"; this relies on the six showroom values being
            // consecutive in the same order as the array.
            this.Activity.ActionBar.Title = titles[((int)ReportType) - (int)DASHBOARD_REPORTS.SHOWROOM_SOLD];

            View view = base.OnCreateView(inflater, container, savedInstanceState);
			if (ReportType == DASHBOARD_REPORTS.SHOWROOM_SOLD) {
                // The filter stub is inflated only for the sold report, so the visit reports have
                // no spinners.
                var filters = view.FindViewById<ViewStub>(Resource.Id.filters);
                filters.Inflate();

                var expandableViewLayout = view.FindViewById<ExpandableView>(Resource.Id.llFilters);
                // Lets OnStateChanged switch pull-to-refresh off while the filter panel is open.
                expandableViewLayout.SetStateChangedListener(this);

                var invType = view.FindViewById<Spinner>(Resource.Id.invType);
                invType.Adapter = new InvTypeAdapter();

                invType.ItemSelected += (sender, args) => 
                {
                    var adapter = (InvTypeAdapter)invType.Adapter;
                    // Maps the spinner position to a code, so position 0 ("All") stores null and
                    // position 1 stores "N".
                    selectedInventoryType = adapter.Values[args.Position];
                    ApplyFilters();
                };

                var vehMakes = view.FindViewById<Spinner>(Resource.Id.vehMakes);
                vehMakesAdapter = new MakesAdapter();
                vehMakes.Adapter = vehMakesAdapter;

                vehMakes.ItemSelected += (sender, args) => 
                {
                    // Values is empty until MakesAdapter.Load has filled it from the loaded sold
                    // data.
                    selectedVehicleMake = vehMakesAdapter.Values[args.Position];
                    ApplyFilters();
                };

                var soldStatus = view.FindViewById<Spinner>(Resource.Id.soldStatus);
                soldStatus.Adapter = new SoldStatusAdapter();

                soldStatus.ItemSelected += (sender, args) => 
                {
                    var adapter = (SoldStatusAdapter)soldStatus.Adapter;
                    selectedSoldStatus = adapter.Values[args.Position];

                    ApplyFilters();
                };

				// The list survives when the fragment's view is recreated, so cached data is
				// rebound instead of fetched again.
				if (sold == null)
					LoadSoldData (false);
				else
					BindSoldData ();
			} else {
                if (this.visits == null)
					LoadVisitData (false);
				else
					BindVisitData ();
			}
			return view;
		}

		protected override void LoadData (bool fromPullToRefresh)
		{
			if (ReportType == DASHBOARD_REPORTS.SHOWROOM_SOLD)
				LoadSoldData(fromPullToRefresh);
			else
				LoadVisitData(fromPullToRefresh);
		}

        /// <summary>
        /// An async void method, so callers do not wait for it. The first load shows a HUD, while
        /// pull-to-refresh shows the refresh indicator instead.
        /// </summary>
        private async void LoadSoldData(bool fromPullToRefresh)
		{
			if (!fromPullToRefresh) 
			{
				XHUD.HUD.Show ("Loading Data", -1, XHUD.MaskType.Clear);
			} 
			else if (refresh != null)
				refresh.Refreshing = true;

            List<Sold> items = await Sold.Load(Date);
			if (!fromPullToRefresh) 
			{
				XHUD.HUD.Dismiss();
			} 
			else if (refresh != null)
				refresh.Refreshing = false;
			
			// A null result is a failure. The previous list stays bound and is not cleared.
			if (items != null) {
				sold=items; 
				await BindSoldData ();
			} else {
				Utils.RestFailureCheck ();
			}
		}

        private async Task ApplyFilters()
        {
            // Before the sold data arrives, a selection only stores its value and filteredSold is
            // left untouched.
            if (sold == null)
                return;

            // The three filters combine with AND: choosing "New" and "Delivered" keeps only
            // records with InventoryType "N" and SoldStatus "Delivered".
            filteredSold = sold
                .Where(FilterByInvType)
                .Where(FilterByMake)
                .Where(FilterByStatus)
                .ToArray();

            await BindSoldData();
        }

		private async void LoadVisitData (bool fromPullToRefresh)
		{
			if (!fromPullToRefresh) 
			{
				XHUD.HUD.Show ("Loading Data", -1, XHUD.MaskType.Clear);
			} 
			else if (refresh != null)
				refresh.Refreshing = true;
			
			List<Visit> items = null;

            items = await Visit.Load(Date);
			XHUD.HUD.Dismiss ();

			if (!fromPullToRefresh) {
				XHUD.HUD.Dismiss ();
			} else if (refresh != null)
				refresh.Refreshing = false;

			if (items != null) {
				visits = items;
				BindVisitData();
			} else {
				Utils.RestFailureCheck ();
			}
		}

        private async Task BindSoldData()
        {
            IEnumerable<Sold> decorated = filteredSold ?? (IEnumerable<Sold>)sold;

            // The make list is built from the full sold list, not the filtered one, so picking a
            // make does not shrink the choices. After one successful load, further calls return at
            // once.
            await this.vehMakesAdapter.Load(sold);

            List<DashboardDealerListItem<Sold>> data = decorated
                .Select(item => new DashboardDealerListItem<Sold>(item.SoldDateUTC, item)).ToList();
            this.SetAdapter<Sold>(data);
        }

        private void BindVisitData()
        {
            var filteredData = new List<Visit>();
            foreach (Visit v in visits) {
                // && binds tighter than ||, so each clause pairs one report type with its own
                // flag, and SHOWROOM_VISITS keeps every visit.
                if (ReportType == DASHBOARD_REPORTS.SHOWROOM_DEMOS && v.Demo ||
                    ReportType == DASHBOARD_REPORTS.SHOWROOM_DESKED && v.Desked ||
                    ReportType == DASHBOARD_REPORTS.SHOWROOM_MGRTOS && v.ManagerTO ||
                    ReportType == DASHBOARD_REPORTS.SHOWROOM_WRITEUPS && v.WriteUp ||
                    ReportType == DASHBOARD_REPORTS.SHOWROOM_VISITS)
                        filteredData.Add (v);
            }

            List<DashboardDealerListItem<Visit>> data = new List<DashboardDealerListItem<Visit>> ();
            // Visit rows are keyed by ActivityDate.
            filteredData.ForEach (item => data.Add(new DashboardDealerListItem<Visit> (item.ActivityDate, item)));
            this.SetAdapter<Visit>(data);
        }

		protected override void SelectItem (object sender, AdapterView.ItemClickEventArgs e)
		{
			Fragment fragment = new Fragment ();
			if (ReportType == DASHBOARD_REPORTS.SHOWROOM_SOLD)
			{
				// The cast relies on the list adapter holding the DashboardDealerListItem<Sold>
				// rows that BindSoldData set.
				fragment = new DashboardDealerSoldDetailFragment {Sold = ((DashboardDealerListItem<Sold>)lstItems.Adapter.GetItem (e.Position)).Value};
			}
			else 
			{
				// ReportType is passed on to the visit detail, which also serves the desked, demo,
				// manager-TO and write-up reports.
				fragment = new DashboardDealerVisitDetailFragment { Visit = ((DashboardDealerListItem<Visit>)lstItems.Adapter.GetItem (e.Position)).Value, ReportType = this.ReportType};
			}

			Utils.PushFragment(this.FragmentManager, fragment, true);
		}

        public void OnStateChanged(ExpandableViewState? newState)
        {
            // Pull-to-refresh is off while the panel is expanded or partly expanding; any other
            // state, including null, turns it back on.
            this.refresh.Enabled = newState != ExpandableViewState.Expanded && newState != ExpandableViewState.PartialExpanding;
        }

        #region Filters

        bool FilterByInvType(Sold s)
        {
            if (this.selectedInventoryType == null)
                return true;

            return s.InventoryType == this.selectedInventoryType;
        }

        bool FilterByMake(Sold s)
        {
            if (selectedVehicleMake == null)
                return true;

            // This is a case-insensitive substring match, so "Ford" matches "2019 ford F-150".
            // Records with a null Vehicle are dropped once a make is chosen.
            return s.Vehicle != null && s.Vehicle.ToLower().Contains(this.selectedVehicleMake.ToLower());
        }

        bool FilterByStatus(Sold s)
        {
            if (selectedSoldStatus == null)
                return true;

            // "Not Delivered" covers only "On Order" and "Pending Finance"; any other status
            // string matches neither choice.
            return (selectedSoldStatus == SoldStatusFilter.Delivered && s.SoldStatus == "Delivered") ||
                    (selectedSoldStatus == SoldStatusFilter.NotDelivered && (s.SoldStatus == "On Order" || s.SoldStatus == "Pending Finance"));
        }


        enum SoldStatusFilter
        {
            Delivered,
            NotDelivered
        }

        #endregion


        #region Adapters

        /// <summary>
        /// Labels and Values are parallel arrays and Count comes from Values. GetItem returns null,
        /// so selection handlers read Values[position] directly.
        /// </summary>
        abstract class ManagedAdapter<T> : BaseAdapter
        {
            public abstract string[] Labels {get;}
            public abstract T[] Values { get; }
            public abstract string Label { get; }


            public override Java.Lang.Object GetItem(int position)
            {
                return null;
            }

            public override long GetItemId(int position)
            {
                return position;
            }


            /// <summary>
            /// Shared by the closed and drop-down views, which differ only in layout; Text2 is
            /// filled with the spinner's Label only when that layout has the view.
            /// </summary>
            View GetView(int position, View convertView, ViewGroup parent, int resId)
            {
                var view = convertView ?? LayoutInflater.From (parent.Context).Inflate (resId, parent, false);
                // Labels must be at least as long as Values, or this indexing throws for the last
                // positions.
                view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = this.Labels[position];
                var t2 = view.FindViewById<TextView>(Android.Resource.Id.Text2);
                if (t2 != null)
                    t2.Text = this.Label;

                return view;
            }

            public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
            {
                return GetView (position, convertView, parent, Resource.Layout.simple_spinner_item_dark);
            }

            public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            {
                return GetView (position, convertView, parent, Android.Resource.Layout.SimpleSpinnerDropDownItem);
            }

            public override int Count
            {
                get { return this.Values.Length; }
            }
        }

        class InvTypeAdapter : ManagedAdapter<string>
        {
            private string[] labels = { "All", "New", "Used" };
            /// <summary>
            /// The null first value is the "All" choice and disables the inventory filter.
            /// </summary>
            private string[] values = { null, "N", "U" };

            public override string[] Labels
            {
                get { return this.labels; }
            }

            public override string[] Values
            {
                get { return this.values; }
            }

            public override string Label
            {
                get { return "Inventory Type"; }
            }
        }

        class MakesAdapter : ManagedAdapter<string>
        {
            /// <summary>
            /// These flags make Load run its fetch at most once at a time and stop it after the
            /// first successful makes fetch.
            /// </summary>
            private bool isLoaded;
            private bool isLoading;

            private string[] labels = new string[0];
            private string[] values = new string[0];

            public override string[] Labels
            {
                get { return this.labels; }
            }

            public override string[] Values
            {
                get { return this.values; }
            }

            public override string Label
            {
                get { return "Vehicle Make"; }
            }

            public async Task Load(IEnumerable<Sold> listData)
            {
                // A repeat call during a fetch, or after a success, returns at once. A failed
                // fetch leaves isLoaded false, so the next bind tries again.
                if (this.isLoaded || this.isLoading)
                    return;

                this.isLoading = true;

                // App.VehicleMake caches makes across screens; Make.Load is awaited only when that
                // cache is empty.
                List<Make> makes = App.VehicleMake;

                if (makes == null)
                    makes = await Make.Load();

                if (makes != null)
                {
                    this.isLoaded = true;

                    // Vehicle strings are split on spaces and lowercased: "2020 Honda Civic" adds
                    // "2020", "honda" and "civic".
                    var words = listData == null ? new HashSet<string>() : new HashSet<string>(listData
                        .Select(i => i.Vehicle)
                        .Where(i => i != null)
                        .SelectMany(i => i.Split(' '))
                        .Select(i => i.ToLower()));

                    // An empty makes list still counts as loaded, so the spinner stays empty and
                    // is not fetched again.
                    if (makes.Count > 0)
                    {
                        App.VehicleMake = makes;

                        // A make is kept only if its lowercased name equals one of the words. The
                        // kept names are sorted, and a leading null stands for "All".
                        this.values = new string[] { null }
                            .Concat(makes.Select(m => m.Name).Where(m => words.Contains(m.ToLower())).OrderBy(m => m))
                            .ToArray();

                        // The labels are a copy of the values, with the null slot shown as "All".
                        this.labels = this.values.ToArray();
                        this.labels[0] = "All";

                        this.NotifyDataSetChanged();
                    }
                }
                else
                    Utils.RestFailureCheck();

                // Cleared on both the success and the failure path, so a later call can retry
                // after a failure.
                this.isLoading = false;
            }
        }

        class SoldStatusAdapter : ManagedAdapter<SoldStatusFilter?>
        {
            private string[] labels = { "All", "Delivered", "Not Delivered" };
            /// <summary>
            /// Runs parallel to labels: position 0 is null ("All"), and the enum values drive
            /// FilterByStatus.
            /// </summary>
            private SoldStatusFilter?[] values = { null, SoldStatusFilter.Delivered, SoldStatusFilter.NotDelivered };

            public override string[] Labels
            {
                get { return this.labels; }
            }

            public override SoldStatusFilter?[] Values
            {
                get { return this.values; }
            }

            public override string Label
            {
                get { return "Sold Status"; }
            }
        }
        #endregion
    }
}
