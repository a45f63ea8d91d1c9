/*
 * Search screen that switches between customer search and vehicle search, sharing one action-bar
 * text box. Each keystroke restarts a 750 ms debounce timer. When the timer fires, the search runs
 * on the UI thread. Customer results are filtered by the user's role. Vehicle results arrive in
 * pages of up to 30, with a "Load More" footer for further pages. The search text is kept
 * separately for each mode, so switching modes restores the earlier query. The fragment swaps its
 * own search view into the action bar and restores the normal action bar when it is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleTro.Models;
using Android.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Common;
using System.Timers;

namespace VinMobileA
{
    public class SearchFragment : Fragment, AbsListView.IOnScrollListener
    {
        private View view;
        private EditText txtSearch;
        /// <summary>
        /// Static, so every instance of this fragment shares one pending debounce timer.
        /// </summary>
        private static System.Timers.Timer timer;
        private ListView lst;
        private bool dontRunTimer;
        private bool customerSearch = true;
        private string customerSearchString;
        private string vehicleSearchString;
        private List<Customer> Customers = new List<Customer>();
        private List<Vehicle> Vehicles = new List<Vehicle>();
        private int currentPage = 1;
        /// <summary>
        /// Setting txtSearch.Text from a radio click raises TextChanged; this flag swallows exactly
        /// that one event so switching modes does not start a search.
        /// </summary>
        private bool searchChangeDueToClick;
        private Button btnFooter;
        private InventoryAdapter inventoryAdapter;
        private int searchDelay = 750;

        public SearchFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            view = inflater.Inflate(Resource.Layout.Search, container, false);
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            var customSearchView = inflater.Inflate(Resource.Layout.ActionBarSearch, container, false);
            txtSearch = customSearchView.FindViewById<EditText>(Resource.Id.txtSearch);
			// Stores the text under the current mode before the empty check, so clearing the box
			// also clears that mode's saved query.
			txtSearch.TextChanged += (sender, e) => {

                if (searchChangeDueToClick)
                {
                    searchChangeDueToClick = false;
                    return;
                }

				if (customerSearch)
					customerSearchString = e.Text.ToString();
				else
					vehicleSearchString = e.Text.ToString();

				if (e.Text == string.Empty)
				{
					CancelSearch();
					return;
				}

				StartTimer();

			};

            lst = view.FindViewById<ListView>(Resource.Id.lstSearch);
            lst.ItemClick += (sender, e) =>
            {
                var frag = new Fragment();
                if (customerSearch)
                {
                    bool isMyCustomer = false;

                    // A customer counts as the user's own if the user is the current or the split
                    // sales rep; managers and admins may open any customer. Other taps are
                    // ignored.
                    if (Global.IsManagerOrAdmin || (Global.CurrentUserId == this.Customers[e.Position].CurrentSalesRepUserID || Global.CurrentUserId == this.Customers[e.Position].SplitSalesRepUserID))
                        isMyCustomer = true;
                    if (!isMyCustomer)
                        return;

                    frag = new CustomerDashboardFragment
                    {
						GlobalCustomerId = Customers[e.Position].GlobalCustomerID,
                        LeadStatusTypeName = Customers[e.Position].LeadStatusTypeName
                    };
                }
				else
				{
					frag = new InventoryDetailsFragment { Vehicle = this.Vehicles[e.Position] };
				}

				Utils.HideKeyboard();
                Utils.PushFragment(FragmentManager, frag, true);

            };
            lst.SetOnScrollListener(this);


            // Only ShowCustom is turned on; home, up and title are in the mask and so are turned
            // off while the search view occupies the action bar.
            App.RootActivity.ActionBar.SetDisplayOptions(ActionBarDisplayOptions.ShowCustom, ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.HomeAsUp | ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowCustom);
            App.RootActivity.ActionBar.SetCustomView(customSearchView, new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent,
                                                               ActionBar.LayoutParams.WrapContent));
            ((MainActivity)App.RootActivity).ShowHideSearchMenu(false);


            var rbCustomerSearch = view.FindViewById<RadioButton>(Resource.Id.rbCustomerSearch);
            rbCustomerSearch.Click += (sender, e) =>
            {
                if (customerSearch)
                    return;

                this.customerSearch = true;

                searchChangeDueToClick = true;
                txtSearch.Hint = "Search by name or phone";
                txtSearch.Text = customerSearchString;

                lst.Adapter = new AddCustomerAdapter(this.Activity, 0, Customers);
            };

            var rbVehicleSearch = view.FindViewById<RadioButton>(Resource.Id.rbVehicleSearch);
            rbVehicleSearch.Click += (sender, e) =>
            {
                if (!customerSearch)
                    return;

                this.customerSearch = false;

                searchChangeDueToClick = true;
                txtSearch.Hint = "Search by make, model, vin, stock #";
                txtSearch.Text = vehicleSearchString;

                LoadVehicles();
            };

			// When the view is recreated, any results already held are bound again without a new
			// web call.
			if (customerSearch && Customers.Count > 0)
				LoadCustomers();
			else if (!customerSearch && Vehicles.Count > 0)
				LoadVehicles();

            Utils.ShowKeyboard(txtSearch);


            this.btnFooter = new Button(this.Activity);
            btnFooter.Text = "Load More Vehicles...";
            // Each tap asks for the next vehicle page, which DoSearchVehicles appends to the list.
            // The footer is only attached when the page that was just loaded was full.
            btnFooter.Click += (sender, e) =>
            {
                this.currentPage += 1;
                DoSearchVehicles();
            };

            return view;
        }

        public override void OnDestroyView()
        {
            ((MainActivity)App.RootActivity).ShowHideSearchMenu(true);

            // remove the custom one
            Utils.RemoveCustomActionBarView();
            // Reverses the setup in OnCreateView: home and title come back, and the custom view
            // and up are cleared.
            App.RootActivity.ActionBar.SetDisplayOptions(ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.ShowTitle, ActionBarDisplayOptions.ShowHome | ActionBarDisplayOptions.HomeAsUp | ActionBarDisplayOptions.ShowTitle | ActionBarDisplayOptions.ShowCustom);


            base.OnDestroyView();
        }

		private void StartTimer()
		{
			if(dontRunTimer)
			{
				dontRunTimer = false;
				return;
			}


			// Each keystroke cancels the previous timer. For example, if "a" and "b" are typed 300
			// ms apart, only the timer started on "b" fires, 750 ms later.
			if (timer != null)
			{
				timer.Stop();
				timer.Dispose();
				timer = null;
			}

			timer = new System.Timers.Timer(searchDelay);
			// Runs on a thread-pool thread, so the timer is released here, unless a later
			// keystroke has already replaced it, and the search is marshalled to the UI thread.
			timer.Elapsed += (object sender, ElapsedEventArgs e) =>
			{

				if (System.Threading.Interlocked.CompareExchange(ref timer, null, (System.Timers.Timer)sender) == sender)
				{
					((System.Timers.Timer)sender).Stop();
					((System.Timers.Timer)sender).Dispose();
				}

				App.RunOnUIThread(() =>
				{
					// Queries shorter than two characters never reach the server.
					if (txtSearch.Text.Length < 2)
						return;

					if (customerSearch)
						DoSearch();
					else
					{
						// A timer-driven vehicle search always starts again at page 1, replacing
						// the list rather than appending to it.
						currentPage = 1;
						DoSearchVehicles();
					}

				});

			};
			timer.Start();
            
		}

		async private void DoSearchVehicles()
		{
			Utils.DisplayGlobalMessage("Searching Inventory");

			List<Vehicle> vehicles;
			vehicles = await Vehicle.Load(this.currentPage, txtSearch.Text);

			// A null list means the web call failed. An empty list means it succeeded but found
			// nothing.
			if (vehicles != null) // Only do stuff if web call was successful
			{
				if (vehicles.Count > 0)
				{
					Global.LastSearchCustomerType = false;
					Global.SearchQuery = txtSearch.Text;

					// A page of fewer than 30 means no more results. For example, page 1 with 30
					// vehicles adds the footer, and page 2 with 12 vehicles removes it.
					if (vehicles.Count < 30)
					{
						this.lst.RemoveFooterView(this.btnFooter);
					}
					else if(currentPage == 1 && this.lst.FooterViewsCount == 0)
					{
						this.lst.AddFooterView(this.btnFooter);
					}

                    if (currentPage == 1)
                    {
                        this.Vehicles = vehicles;
                        LoadVehicles();
                    }
                    else
                    {
                        // Later pages grow the existing list, and the adapter built for page 1 is
                        // told to refresh rather than being replaced.
                        this.Vehicles.AddRange(vehicles);
                        inventoryAdapter.NotifyDataSetChanged();
                    }
				}
				else
				{
					// When nothing is found, the previous vehicle list stays bound; only the
					// footer and a message change.
					this.lst.RemoveFooterView(this.btnFooter);
					Utils.DisplayGlobalMessage("No Vehicles Found.  Please change your search criteria and try again.");
				}

			}
			else
			{
				Utils.RestFailureCheck();
			}

		}

	    private void LoadVehicles()
		{
		    this.inventoryAdapter = new InventoryAdapter(this.Activity, Resource.Layout.InventoryItemNew, this.Vehicles);
			lst.Adapter = inventoryAdapter;
		}

		async private void DoSearch()
		{
			Utils.DisplayGlobalMessage("Searching Customers");

			List<Customer> customers = await Customer.Load(txtSearch.Text, 1);
			if (customers != null) // Only do stuff if web call was successful
			{
				if (customers.Count > 0)
				{
					Global.LastSearchCustomerType = true;
					this.Customers = customers;

					// Managers, admins and users at search level 1 or 2 see all matches. Everyone
					// else sees only customers whose current sales rep is themselves, and this may
					// leave an empty list.
					if (Global.IsManagerOrAdmin || Global.UserSearchLevel == 1 || Global.UserSearchLevel == 2)
						this.Customers = customers;
					else
					{
						var myCustomers = customers.Where(d => d.CurrentSalesRepUserID == Global.CurrentUserId).ToList();
						this.Customers = myCustomers;
					}

					LoadCustomers();

				}
				else
				{
					Utils.DisplayGlobalMessage("No Customers Found.  Please change your search criteria and try again.");
				}

			}
			else
			{
				Utils.RestFailureCheck();
			}

		}

		private void LoadCustomers()
		{
			// The cast relies on the adapter assigned on the line above.
			lst.Adapter = new AddCustomerAdapter(Activity, 0, Customers);
			((AddCustomerAdapter)lst.Adapter).QuickSearch = true;
		}

		private void CancelSearch()
		{
			
		}


		public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			
		}

		public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
		{
			// Scrolling the results hides the soft keyboard.
			Utils.HideKeyboard();
		}



    }




}
