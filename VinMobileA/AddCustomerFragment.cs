/*
 * A customer search screen with a debounced search box, a results list whose rows open a customer
 * dashboard, and an Add menu that starts a manual or driver's-license-scan customer entry. Each
 * keystroke restarts a shared 750 ms timer, and when it elapses the search runs on the UI thread
 * if the box holds at least two characters. A search that finds customers replaces Customers and
 * rebinds the list adapter. For non-managers, Add first awaits a server permission check. The
 * scanner is restored from the saved bundle in OnCreate, and its events are subscribed there and
 * removed in OnDestroy; a completed scan pushes a prefilled edit screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using LorleTro.Common;
using LorleTro.Common.Customers;
using LorleTro.Models;

using VinMobileA.Modern;
using VinMobileA.Views.Common;

namespace VinMobileA
{
    /// <summary>
    /// Acts as the list's scroll listener only so that a change in scroll state hides the keyboard;
    /// OnScroll does nothing.
    /// </summary>
    public class AddCustomerFragment : Fragment, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Row positions from ItemClick index straight into this list, so it must stay the same
        /// list the adapter was built from. It is replaced only when a search returns at least one
        /// customer, so an empty result keeps the old rows.
        /// </summary>
        List<Customer> Customers = new List<Customer>();

        private const string KeyScanner = "vinmobile:scanner";
        DriversLicenseScanner scanner;

        EditText txtSearch;
        /// <summary>
        /// Static, so one pending search timer is shared by every instance of this fragment, and a
        /// keystroke in any instance cancels the one pending.
        /// </summary>
        static Timer timer;
        ListView lst;
        /// <summary>
        /// Example: keys at 0, 200 and 400 ms leave one timer started at 400 ms, so the search runs
        /// at about 1150 ms.
        /// </summary>
        int searchDelay = 750;  //wait to search for given amount of milliseconds after typing has stopped
        /// <summary>
        /// checkInProgress blocks a second Add while the permission check awaits; alreadyLoaded
        /// marks that a view was built once; dontRunTimer makes StartTimer skip exactly one call.
        /// </summary>
        bool checkInProgress, alreadyLoaded, dontRunTimer;
        View view;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetHasOptionsMenu(true);
            // A restored scanner is taken from the bundle so its state survives the fragment being
            // recreated.
            if (savedInstanceState != null)
            {
                this.scanner = (DriversLicenseScanner)savedInstanceState.GetParcelable(KeyScanner);
            }
            else
            {
                this.scanner = new DriversLicenseScanner();
            }
            // Handlers are attached once per fragment instance and detached in OnDestroy.
            this.scanner.ScanComplete += this.OnScanComplete;
            this.scanner.ScanFailure += this.OnScanFailure;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.adddel, menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.mnuAdd)
            {
                // While the permission check is pending, further Add taps are ignored.
                if (this.checkInProgress) {
                    return false;
                }
                Utils.HideKeyboard();
                // Managers and admins skip the server check and go straight to the add choice.
                if (!LorleTro.Common.Global.IsManagerOrAdmin)
                    this.CheckPermissionAndAdd();
                else
                    this.CustomerAdd();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While the back stack is being cleared, no view is built and none of the setup below
            // runs.
            if (App.BackStackClearInProgress)
            {
                return null;
            }

            view = inflater.Inflate(Resource.Layout.searchlist, container, false);

            Utils.SetupDefaultActionBar(this.Activity.ActionBar, "Customers", Android.App.ActionBarNavigationMode.Standard);

            // When the view is rebuilt after the first load, the next TextChanged does not start a
            // search.
            if (alreadyLoaded) {
                dontRunTimer = true;
            }
            txtSearch = view.FindViewById<EditText>(Resource.Id.txtSearch);
            txtSearch.TextChanged += (sender, e) =>
            {
                // Clearing the box starts no timer; a timer already pending still fires but finds
                // fewer than two characters and does nothing.
                if (e.Text == string.Empty)
                {
                    CancelSearch();
                }
                else
                {
                    StartTimer();
                }
            };

            lst = view.FindViewById<ListView>(Resource.Id.lst);
            lst.ItemClick += (sender, e) =>
            {
                Utils.HideKeyboard();
                Customer c = Customers[e.Position];
                //if not manager or admin make sure they are assigned to either the sales rep or the split rep
                bool HaveSalesManagerPermission = LorleTro.Common.Global.IsManagerOrAdmin 
                    || ( (LorleTro.Common.Global.CurrentUserId == c.CurrentSalesRepUserID) || (LorleTro.Common.Global.CurrentUserId == c.SplitSalesRepUserID) );
                // Users who are neither manager/admin nor the customer's sales or split rep get no
                // response to the tap.
                if (!HaveSalesManagerPermission)
                {
                    return;
                }

                var nextFragment = new CustomerDashboardFragment();
                nextFragment.GlobalCustomerId = c.GlobalCustomerID;
                nextFragment.LeadStatusTypeName = c.LeadStatusTypeName;
                VinMobileA.Utils.PushFragment(this.FragmentManager, nextFragment, true);
            };
            lst.SetOnScrollListener(this);

            // On a rebuilt view, the rows from the last successful search are shown again without
            // a new request.
            if (this.Customers.Count > 0)
            {
                LoadCustomers();
            }

            if (savedInstanceState == null && ! alreadyLoaded)
            {
                alreadyLoaded = true;
            }
            return view;
        }
        public override void OnResume()
        {
            ((MainActivity)App.RootActivity).ShowHideSearchMenu(true);
            base.OnResume();
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The scanner is parcelled under KeyScanner so OnCreate can restore it.
            outState.PutParcelable(KeyScanner, this.scanner);
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (this.scanner != null)
            {
                this.scanner.ScanComplete -= this.OnScanComplete;
                this.scanner.ScanFailure -= this.OnScanFailure;
            }
        }

        private void CustomerAdd()
        {
            // With the scanner enabled, a two-item dialog is shown: index 0 starts a scan, index 1
            // a manual entry.
            if (LorleTro.Common.Global.DLScannerEnabled){
                Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(this.Activity);
                alert.SetTitle("Add Customer");
                alert.SetItems(new string[]{"Scan Driver's License", "Manual Add"},
                    (senderAlert, args) => {
                    switch (args.Which)
                    {
                        case 0:
                            this.CustomerAddScanner();
                            break;
                        case 1:
                            this.CustomerAddManual();
                            break;
                    }
                });
                alert.Show();    //show the alert dialog
            } else {
                this.CustomerAddManual();
            }
        }
        private void CustomerAddScanner()
        {
            // The cast requires the hosting activity to be a support FragmentActivity.
            this.scanner.Show((Android.Support.V4.App.FragmentActivity)this.Activity);
        }
        private void CustomerAddManual()
        {
            var fragment = EditCustomerFragment.NewInstance();
            fragment.GlobalCustomerID = -1;
            fragment.HideScannerButton = true;
            Utils.PushFragment(this.FragmentManager, fragment, true);
        }

        private void StartTimer()
        {
            // This is the one call skipped after a view rebuild; the flag is cleared so later
            // keystrokes search normally.
            if (dontRunTimer)
            {
                dontRunTimer = false;
                return;
            }

            // Stopping and disposing the previous timer restarts the delay, so only the last
            // keystroke in a burst leads to a search.
            if (timer != null) {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            timer = new System.Timers.Timer(searchDelay);
            timer.Elapsed += (sender, e) => {
                // Elapsed fires on a pool thread, so the timer is disposed here, unless a later
                // keystroke has already replaced it, and the search is moved to the UI thread,
                // where txtSearch can be read.
                if (System.Threading.Interlocked.CompareExchange(ref timer, null, (Timer)sender) == sender)
                {
                    ((Timer)sender).Stop();
                    ((Timer)sender).Dispose();
                }

                App.RunOnUIThread(delegate {
                    // Example: "a" does not search, "ab" does.
                    if (txtSearch.Text.Length < 2) {
                        return;
                    }
                    this.DoSearch();
                });
            };
            timer.Start();
        }
        private async void CheckPermissionAndAdd()
        {
            // The flag is set before the await, so a tap during the request is ignored by
            // OnOptionsItemSelected.
            this.checkInProgress = true;
            XHUD.HUD.Show("Checking Permissions", -1, XHUD.MaskType.None);
            bool permission = await Customer.AbleToAdd();
            XHUD.HUD.Dismiss();
            this.checkInProgress = false;
            // If RestFailureCheck reports true, neither the add choice nor the denial alert is
            // shown.
            if (Utils.RestFailureCheck())
                return;
            if (permission)
                this.CustomerAdd();
            else
                Utils.DisplayAlertDialog("Add Failed", "Sorry but you do not have permission to add a customer.");
        }
        private async void DoSearch()
        {
            XHUD.HUD.ShowToast("Searching Customers", true, 1000);
            // Only page 1 is requested, using the text in the box at the time the search starts.
            List<Customer> customers = await Customer.Load(txtSearch.Text, 1);
            if (customers != null)
            {
                if (customers.Count > 0) {
                    Customers = customers;
                    LoadCustomers();
                } else {
                    XHUD.HUD.ShowToast("No Customers Found.  Please change your search criteria and try again.", true, 1000);
                }
            } else
            {
            	// A null result is handed to RestFailureCheck, and the list keeps its current
            	// rows.
            	Utils.RestFailureCheck();
            }
        }
        private void LoadCustomers()
        {
            // A new adapter is created on each load instead of updating the old one.
            lst.Adapter = new AddCustomerAdapter(this.Activity, 0, this.Customers);
        }
        private void CancelSearch()
        {
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
        }
        public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {
            Utils.HideKeyboard();
        }
        public void OnScanComplete(object sender, ScanCompleteEventArgs args)
        {
            Acuant.DriversLicenseCard dl = args.Data;
            Customer customer = null;
            // With no card data, customer stays null and the edit screen opens without prefilled
            // fields, still receiving the images and license.
            if (dl != null)
            {
                customer = new Customer
                {
                    Address = CustomerUtil.CapitalizeSimple(dl.Address),
                    City = CustomerUtil.CapitalizeSimple(dl.City),
                    FirstName = CustomerUtil.CapitalizeName(dl.NameFirst),
                    LastName = CustomerUtil.CapitalizeName(dl.NameLast),
                    State = dl.State,
                    PostalCode = dl.Zip,
                };
            }
            var fragment = EditCustomerFragment.NewInstance(customer);
            fragment.GlobalCustomerID = -1;
            fragment.FrontImage = args.FrontImage;
            fragment.BackImage = args.BackImage;
            fragment.FaceImage = args.FaceImage;
            fragment.Card = args.License;
            // The root activity's FragmentManager is used here, not this fragment's.
            Utils.PushFragment(App.RootActivity.FragmentManager, fragment, true);
        }
        private void OnScanFailure(object sender, ScanFailureEventArgs args)
        {
            // When the fragment has no Activity, the failure message is dropped without a toast.
            if (this.Activity != null)
                Toast.MakeText(this.Activity, args.Message, ToastLength.Long).Show();
        }

    }

}
