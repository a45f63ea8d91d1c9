/*
 * Lists vehicle search results and opens an InventoryDetailsFragment for the tapped vehicle. On
 * dual-pane layouts the details go into the right pane; otherwise they are pushed as a new
 * fragment. Vehicles must be set before OnCreateView runs. That list is handed to the adapter, and
 * RefreshPage appends further pages to it when the footer button is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using LorleTro.Models;
using LorleTro.Common;
using Android.Views;
using Android.Widget;

namespace VinMobileA
{
	public class InventorySearchResultsFragment : Fragment
	{
        public bool QuickSearch { get; set; }
		public int AutoLeadId;
		public string CustomerFullName;

		ListView lstVehicles = null;
		InventoryAdapter inventoryAdapter;
        int currentPage = 1;

		Button btnFooter;

		public List<Vehicle> Vehicles;

		bool isDualPane;
		public InventoryDetailsFragment.VehicleDetailsType VehicleViewType = InventoryDetailsFragment.VehicleDetailsType.View;
		int lastSelectedRow;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			UrlImageStore.Purge();
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            if (App.BackStackClearInProgress)
                return null;

			Activity.ActionBar.Title = "Inventory List";

			var view = inflater.Inflate(Resource.Layout.inventory_search_results, container, false);

			var rightPane = view.FindViewById(Resource.Id.inventory_pane_right);
			// Dual-pane mode depends only on whether the inflated layout has a visible right pane,
			// so it follows whichever layout resource the device loads.
			isDualPane = rightPane != null && rightPane.Visibility == ViewStates.Visible;

			lstVehicles = view.FindViewById<ListView>(Resource.Id.inventory_search_results_list);
			lastSelectedRow = -1;

			// A first result of at least 30 vehicles is treated as a full page that may have more
			// behind it, so a Load More footer is added; with fewer there is no footer.
			if (Vehicles.Count >= 30) {
				btnFooter = new Button (Activity);
				btnFooter.Text = "Load More Vehicles...";
				btnFooter.Click += delegate {
					++currentPage;
					RefreshPage ();
				};
				lstVehicles.AddFooterView (btnFooter);
			}

			inventoryAdapter = new InventoryAdapter(Activity, Resource.Layout.inventory_row, Vehicles);
			lstVehicles.Adapter = inventoryAdapter;
			lstVehicles.ItemClick += (sender, e) => ShowDetails(e.Position);

			// In dual-pane mode the first vehicle is opened at once, filling the right pane.
			if(isDualPane && Vehicles.Count() > 0)
			{
				ShowDetails(0);
			}

            return view;
		}

		void ShowDetails(int index)
		{
			var details = new InventoryDetailsFragment();
			details.Vehicle = Vehicles[index];
			details.VehicleViewType = VehicleViewType;
			details.AutoLeadId = AutoLeadId;
			details.CustomerFullName = CustomerFullName;
			details.IsDualPane = isDualPane;

			// Only dual-pane mode highlights the tapped row and records it in lastSelectedRow.
			if(isDualPane)
			{
				inventoryAdapter.SelectedRow = index;
				Utils.PushFragment(Resource.Id.inventory_pane_right, FragmentManager, details);
				lastSelectedRow = index;
				inventoryAdapter.NotifyDataSetChanged();
			}
			else
			{
				Utils.PushFragment(FragmentManager, details, true);
			}
		}

		public override void OnResume ()
		{
			Activity.ActionBar.Title = "Inventory List";
			base.OnResume ();
		}

		async void RefreshPage()
		{
			// With QuickSearch set nothing is loaded, though the page counter has already
			// advanced.
			if(!QuickSearch)
			{
				XHUD.HUD.Show("Loading Vehicle", -1, XHUD.MaskType.Clear);
                var pagedVehicles = await Vehicle.Load(currentPage, App.InventoryType, App.VinMake, App.VinModel, 
					string.Empty, App.VinMinPrice, App.VinMaxPrice, App.VinMinAge, App.VinMaxAge,
					App.VinMinPhotoCount, App.VinMaxPhotoCount);

                XHUD.HUD.Dismiss();

				// A null result counts as a failed request and goes to RestFailureCheck. An empty
				// page, or one with fewer than 30 vehicles, is taken as the end, so the footer is
				// removed.
				if(pagedVehicles != null)
				{
					if(pagedVehicles.Count > 0)
					{
						Vehicles.AddRange(pagedVehicles);
						inventoryAdapter.NotifyDataSetChanged();
						if (pagedVehicles.Count < 30) {
							lstVehicles.RemoveFooterView (btnFooter);
						}
					}
					else
					{
						lstVehicles.RemoveFooterView(btnFooter);
					}
				}
				else
				{
					Utils.RestFailureCheck();
					return;
				}
			}
		}
	}
}
