/*
 * Builds the inventory search screen and runs the searches from it. Paired min/max spinners for
 * year, photo count and price, the inventory-type radio group and the make button each write their
 * choice into shared App fields, and DoSearch passes those fields to Vehicle.Load. A VIN scan
 * starts a capture activity, whose result comes back through OnActivityResult to OnCaptureVin for
 * a lookup by VIN. Both the search-results and details fragments it opens receive this fragment's
 * AutoLeadId, CustomerFullName and a view type based on VehicleViewType.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using VinMobileA.Code.Adapters;
using VinMobileA.Views.Tradeins;
using LorleTro.Models;

namespace VinMobileA
{
    public class InventoryMainFragment : Fragment
    {
	    
        #region HEADER ANDROID GENERATED CODE

        /// <summary>
        /// Request code sent with the scan intent, and matched again in OnActivityResult to send
        /// the returned VIN to OnCaptureVin.
        /// </summary>
        const int ReqCaptureVin = 0;

        /// <summary>
        /// Given as is to the search-results fragment. OnCaptureVin turns any value other than View
        /// into AddByVin for the details fragment.
        /// </summary>
        public InventoryDetailsFragment.VehicleDetailsType VehicleViewType = InventoryDetailsFragment.VehicleDetailsType.View;

        /// <summary>
        /// This fragment never reads these two values. It only hands them on to the results or
        /// details fragment it pushes.
        /// </summary>
        public int AutoLeadId;
        public string CustomerFullName;

        #endregion

        #region ON CREATE / INFLATE

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Indexed by the position of the checked child in the radio group, so this order must
        /// match the order of the radio buttons in the layout. For example, the third child gives
        /// "U".
        /// </summary>
        string[] inventoryType = new string[] { "A", "N", "U", "C" };

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While the back stack is being cleared, no view is built, so none of the handlers
            // below are attached.
            if (App.BackStackClearInProgress) return null;

            Utils.SetupDefaultActionBar(Activity.ActionBar, "Inventory", ActionBarNavigationMode.Standard);

            var view = inflater.Inflate(Resource.Layout.fragment_inventory_main, container, false);
            // Wire up buttons
            var buttonScanVin = view.FindViewById<Button>(Resource.Id.button_scan_vin);
            buttonScanVin.Click += (sender, e) => OnScanVinClick();

            var buttonSearch = view.FindViewById<Button>(Resource.Id.button_search);
            buttonSearch.Click += (sender, e) => DoSearch();

            var buttonMake = view.FindViewById<Button>(Resource.Id.button_make);
            buttonMake.Click += (sender, e) =>
            {
                var makeSelectorFragment = new MakeSelectorFragment();
                // The selector is pushed with a reference back to this fragment. The button label
                // is rebuilt from App.VinMake and App.VinModel each time this view is created.
                makeSelectorFragment.ParentFragment = this;
                Utils.PushFragment(FragmentManager, makeSelectorFragment, true);
            };


            var spinYearMin = view.FindViewById<Spinner>(Resource.Id.spinner_yearMin);
            var spinYearMax = view.FindViewById<Spinner>(Resource.Id.spinner_yearMax);

            // Stores the lowercased label and keeps the max position at least one below the min
            // position. For example, min moved to position 5 while max sits at 2 sets max to 4.
            // That new max then passes the max handler's own check, so the two handlers do not
            // keep moving each other.
            spinYearMin.ItemSelected += (sender, e) =>
            {
                var currItem = spinYearMin.GetItemAtPosition(e.Position);
                App.VinMinAge = currItem.ToString().ToLower();

                if (App.VinMaxAge != "no max" && spinYearMax.SelectedItemPosition < e.Position - 1)
                {
                    spinYearMax.SetSelection(e.Position - 1);
                }
            };

            // Mirror of the min rule, applied only when neither side is unbounded. For example,
            // max moved to 3 while min sits at 6 sets min to 4.
            spinYearMax.ItemSelected += (sender, e) =>
            {
                var currItem = spinYearMax.GetItemAtPosition(e.Position);
                App.VinMaxAge = currItem.ToString().ToLower();
                if (App.VinMaxAge != "no max" && App.VinMinAge != "no min" && spinYearMin.SelectedItemPosition > e.Position + 1)
                {
                    spinYearMin.SetSelection(e.Position + 1);
                }
                
            };
            // Each adapter is attached after its handler, so the spinner's initial selection goes
            // through the same handler as a user's choice.
            var adapterYearMinItems = ArrayAdapter.CreateFromResource(view.Context,
                        Resource.Array.search_yearMin_values,
                        Android.Resource.Layout.SimpleSpinnerItem);

            adapterYearMinItems.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinYearMin.Adapter = adapterYearMinItems;

            var adapterYearMaxItems = ArrayAdapter.CreateFromResource(view.Context,
                        Resource.Array.search_yearMax_values,
                        Android.Resource.Layout.SimpleSpinnerItem);

            adapterYearMaxItems.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinYearMax.Adapter = adapterYearMaxItems;

            // Try to ensure selection of largest range
            spinYearMax.SetSelection(adapterYearMaxItems.Count - 1);


            var spinPhotoMin = view.FindViewById<Spinner>(Resource.Id.spinner_photoMin);
            var spinPhotoMax = view.FindViewById<Spinner>(Resource.Id.spinner_photoMax);

            // Reads the typed value from the managed adapter rather than the label. Null stands
            // for an unbounded side, and the photo spinners do not adjust each other.
            spinPhotoMin.ItemSelected += (sender, e) =>
            {
                var spinner = (Spinner)e.Parent;
                var adapter = (ManagedArrayAdapter<int?>)spinner.Adapter;
                App.VinMinPhotoCount = adapter.GetManagedItem(e.Position);
            };

            spinPhotoMax.ItemSelected += (sender, e) =>
            {
                var spinner = (Spinner)e.Parent;
                var adapter = (ManagedArrayAdapter<int?>)spinner.Adapter;
                App.VinMaxPhotoCount = adapter.GetManagedItem(e.Position);
            };

            var adapterPhotoMinItems = new ManagedArrayAdapter<int?>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem);
            // Items and Labels are matched by index, so the null at index 0 appears as "No Min".
            adapterPhotoMinItems.Items = new int?[] { null, 1, 5, 10, 20 };
            adapterPhotoMinItems.Labels = new string[] { "No Min", "1", "5", "10", "20" };

            spinPhotoMin.Adapter = adapterPhotoMinItems;

            var adapterPhotoMaxItems = new ManagedArrayAdapter<int?>(Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem);
            // Null is placed last here, so the selection of the last entry below picks "No Max".
            adapterPhotoMaxItems.Items = new int?[] { 0, 1, 5, 10, null };
            adapterPhotoMaxItems.Labels = new string[] { "0", "1", "5", "10", "No Max" };

            spinPhotoMax.Adapter = adapterPhotoMaxItems;

            // Try to ensure selection of largest range
            spinPhotoMax.SetSelection(adapterPhotoMaxItems.Count - 1);


            var spinPriceMin = view.FindViewById<Spinner>(Resource.Id.spinner_priceMin);
            var spinPriceMax = view.FindViewById<Spinner>(Resource.Id.spinner_priceMax);

            spinPriceMin.ItemSelected += (sender, e) =>
            {
                var currItem = spinPriceMin.GetItemAtPosition(e.Position);
                // A "0" label becomes "no min". Any other label loses its commas and dollar sign,
                // so "$5,000" is stored as "5000".
                App.VinMinPrice = (currItem.ToString() == "0") ? "no min" : currItem.ToString().Replace(",", string.Empty).Replace("$", string.Empty);

                if (App.VinMaxPrice != "no max" && spinPriceMax.SelectedItemPosition < e.Position - 1)
                {
                    spinPriceMax.SetSelection(e.Position - 1);
                }
            };

            spinPriceMax.ItemSelected += (sender, e) =>
            {
                var currItem = spinPriceMax.GetItemAtPosition(e.Position);
                // Any label containing "100,000" is treated as unbounded. Otherwise commas, "$"
                // and "+" are stripped, so "$50,000" becomes "50000". Unlike the year rule, the
                // min adjustment below checks only whether min is bounded.
                App.VinMaxPrice = (currItem.ToString().Contains("100,000")) ? "no max" : currItem.ToString().Replace(",", string.Empty).Replace("$", string.Empty).Replace("+", string.Empty);

                if (App.VinMinPrice != "no min" && spinPriceMin.SelectedItemPosition > e.Position + 1)
                {
                    spinPriceMin.SetSelection(e.Position + 1);
                }
            };


            var adapterPriceMinItems = ArrayAdapter.CreateFromResource(view.Context,
                        Resource.Array.search_priceMin_values2,
                        Android.Resource.Layout.SimpleSpinnerItem);

            adapterPriceMinItems.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinPriceMin.Adapter = adapterPriceMinItems;

            var adapterPriceMaxItems = ArrayAdapter.CreateFromResource(view.Context,
                        Resource.Array.search_priceMax_values2,
                        Android.Resource.Layout.SimpleSpinnerItem);

            adapterPriceMaxItems.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinPriceMax.Adapter = adapterPriceMaxItems;

            // Try to ensure selection of largest range
            spinPriceMax.SetSelection(adapterPriceMaxItems.Count - 1);


            var radioInventoryType = view.FindViewById<RadioGroup>(Resource.Id.radio_inventory_type);
            var radioButtonID = 0;
            // Restores the saved type code to its button. An unrecognised code leaves the ID at 0,
            // and no button is checked.
            switch (App.InventoryType)
            {
                case "A":
                    radioButtonID = Resource.Id.radio_inventory_all;
                    break;
                case "N":
                    radioButtonID = Resource.Id.radio_inventory_new;
                    break;
                case "U":
                    radioButtonID = Resource.Id.radio_inventory_used;
                    break;
                case "C":
                    radioButtonID = Resource.Id.radio_inventory_cpo;
                    break;
            }

            if (radioButtonID > 0)
            {
                radioInventoryType.Check(radioButtonID);
            }

            // Attached after the restoring Check call, so restoring the saved selection does not
            // write back into App.InventoryType.
            radioInventoryType.CheckedChange += delegate (object sender, RadioGroup.CheckedChangeEventArgs e)
            {
                var button = (RadioGroup)sender;
                var radioButtonPosition = button.IndexOfChild(view.FindViewById(e.CheckedId));
                App.InventoryType = inventoryType[radioButtonPosition];
            };

            // Done last, after all controls are wired, and reflects the make and model currently
            // held in App.
            buttonMake.Text = GetMakeModelDescription();

            return view;
        }

        #endregion

        #region ON SCAN VIN CLICK

        /// <summary>
        /// Starts the scanner with a server host as an extra. The VIN comes back through
        /// OnActivityResult under ReqCaptureVin.
        /// </summary>
        void OnScanVinClick()
        {
            var intent = new Intent(Activity, typeof(VinMobileCaptureActivity));
            intent.PutExtra("com.vautoo.scanner.CAPTURE_ACTIVITY_SERVER", "www2.inventory-service.example");
            StartActivityForResult(intent, ReqCaptureVin);
        }

        #endregion

        /// <summary>
        /// With make "M" and model "All Models" this gives "All M Models". With model "X" it gives
        /// "M X". "All Makes" ignores the model.
        /// </summary>
        string GetMakeModelDescription()
        {
            if (App.VinMake == "All Makes")
            {
                return "All Makes & Models";
            }

            return (App.VinModel == "All Models") ? "All " + App.VinMake + " Models" : App.VinMake + " " + App.VinModel;
        }

        #region DO SEARCH

        /// <summary>
        /// Sends every criterion from App to the search. A null result is passed to the REST
        /// failure check, an empty list shows a toast, and any matches open the results fragment
        /// with QuickSearch off.
        /// </summary>
        async void DoSearch()
        {
            XHUD.HUD.Show("Searching Inventory", -1, XHUD.MaskType.None);

            var vehicles = await Vehicle.Load(
                    1,
                    App.InventoryType,
                    App.VinMake,
                    App.VinModel,
                    string.Empty,
                    App.VinMinPrice,
                    App.VinMaxPrice,
                    App.VinMinAge,
                    App.VinMaxAge,
                    App.VinMinPhotoCount,
                    App.VinMaxPhotoCount
                );

            // Closed before any branching, so the progress display is gone whichever outcome
            // follows.
            XHUD.HUD.Dismiss();

            if (vehicles != null)
            {

                if (vehicles.Count > 0)
                {
                    var searchResultFragment = new InventorySearchResultsFragment();
                    searchResultFragment.QuickSearch = false;
                    searchResultFragment.VehicleViewType = VehicleViewType;
                    searchResultFragment.CustomerFullName = CustomerFullName;
                    searchResultFragment.AutoLeadId = AutoLeadId;
                    searchResultFragment.Vehicles = vehicles;
                    Utils.PushFragment(FragmentManager, searchResultFragment, true);
                }
                else
                {
                    Utils.DisplayGlobalMessage("No Vehicles Found: Please change your search criteria and try again", ToastLength.Long);
                }
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        #endregion

        #region ON ACTIVITY RESULT

        /// <summary>
        /// Only successful results are handled, and any request code other than ReqCaptureVin is
        /// ignored.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case ReqCaptureVin:
                        OnCaptureVin(data.GetStringExtra("com.vautoo.scanner.CAPTURE_ACTIVITY_VIN"));
                        break;
                }
            }
        }

        #endregion

        #region ON CAPTURE VIN

        /// <summary>
        /// Looks up the scanned VIN. A null or empty result shows an alert. Otherwise the first
        /// match opens directly in the details view, which is marked as having skipped the
        /// inventory list.
        /// </summary>
        async void OnCaptureVin(string vin)
        {
            XHUD.HUD.Show("Finding Vehicle", -1, XHUD.MaskType.None);

            var vehiclesFromVin = await Vehicle.LoadByVin(1, vin);

            XHUD.HUD.Dismiss();

            if (vehiclesFromVin != null && vehiclesFromVin.Count > 0)
            {

                InventoryDetailsFragment detailsFragment = new InventoryDetailsFragment();
                detailsFragment.Vehicle = vehiclesFromVin.First();
                detailsFragment.AutoLeadId = AutoLeadId;
                detailsFragment.CustomerFullName = CustomerFullName;
                detailsFragment.HasSkippedInventoryList = true;

                // Any view type other than View means the screen was opened for picking a vehicle,
                // so the details open in AddByVin mode.
                if (VehicleViewType != InventoryDetailsFragment.VehicleDetailsType.View)
                {
                    detailsFragment.VehicleViewType = InventoryDetailsFragment.VehicleDetailsType.AddByVin;
                }
                else
                {
                    detailsFragment.VehicleViewType = InventoryDetailsFragment.VehicleDetailsType.View;
                }

                Utils.PushFragment(FragmentManager, detailsFragment, true);
            }
            else
            {
                new Android.App.AlertDialog.Builder(Activity)
                    .SetMessage("Vehicle not found in inventory")
                    .SetPositiveButton("OK", (IDialogInterfaceOnClickListener)null)
                    .Show();
            }
        }

        #endregion
    }
}
