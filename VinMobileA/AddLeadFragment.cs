/*
 * Lets the user add a lead to a customer by picking a lead source, a lead type and up to two sales
 * reps from popup lists, then saves the lead either alone or together with a new customer. Each
 * lookup list is fetched from the server once into Global, copied into local label/value
 * collections on first use, and shown in one shared popup. A tap on that popup is routed through
 * popupType to PopupCallback, which stores the pick and calls EnableSave. EnableSave turns on the
 * Done button once a source, a type and a first rep are set, and Done runs DoSave. Captured
 * license images survive activity recreation through the saved-state bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using LorleTro.Common;
using LorleTro.Common.Model;
using LorleTro.Enums;
using LorleTro.Models;

namespace VinMobileA {
	/// <summary>
	/// Callers set AddCustomer, GlobalCustomerId, CustomerSave, CustomerDashboard, Card and the
	/// image properties before the view is built; AddCustomer picks both the back label and which
	/// branch DoSave takes.
	/// </summary>
	internal class AddLeadFragment : Fragment {
		/// <summary>
		/// Compared as a string with the Id of the chosen lead type; a match forces the showroom
		/// box checked and locked.
		/// </summary>
		private const string LeadTypeId_WalkIn = "2";

		/// <summary>
		/// These values index tvButton and are the values of popupType, so PopupCallback knows how
		/// to read the tapped row and which label to update.
		/// </summary>
		private const int PopUpTypeLeadSource = 0;
		private const int PopUpTypeLeadType = 1;
		private const int PopUpTypeSalesRep1 = 2;
		private const int PopUpTypeSalesRep2 = 3;

		private const string KeyFrontImage = "bundle:front_image";
		private const string KeyBackImage = "bundle:back_image";
		private const string KeyFaceImage = "bundle:face_image";

		public bool AddCustomer;
		public int GlobalCustomerId;
		public CustomerSave CustomerSave;

		protected List<KeyValuePair<string, string>> leadSources {get; private set;}

		/// <summary>
		/// -1 means nothing is chosen, and EnableSave and DoSave treat any negative value as unset;
		/// selectedLeadTypeIndex holds a row index into Global.LeadTypes, not a lead type id.
		/// </summary>
		private int selectedLeadSourceId = -1;
		private int selectedLeadTypeIndex = -1;
		public int CurrentSalesRepId;
		/// <summary>
		/// Stays 0 if the second rep is never picked, and DoSave sends it as is.
		/// </summary>
		public int SplitSalesRepUserId;
		public int SelectedSalesRepId = -1;
		
		protected List<KeyValuePair<string, int>> users {get; private set;}

		public CustomerDashboardFragment CustomerDashboard;

		public byte[] FrontImage {get; set;}
		public byte[] BackImage {get; set;}
		public byte[] FaceImage {get; set;}
		public IdentificationCard Card {get; set;}

		private View view;
		private View actionBarButtons;
		private TextView[] tvButton = new TextView[4];

		/// <summary>
		/// Filled once from Global.LeadTypes in the same order, so a tapped row index maps straight
		/// to both the name and the id.
		/// </summary>
		private string[] leadTypes;
		private string[] leadIds;

		private View popupView;
		private PopupWindow popupWindow;

		private TextView tvPopupHeader;
		private ListView lst;
		private CheckBox onShowroom;

		/// <summary>
		/// Set just before a popup is shown and read when a row is tapped, so the most recently
		/// shown popup decides how the next tap is read.
		/// </summary>
		private int popupType;					// 0=Lead Source, 1=Lead Type

		/// <summary>
		/// Stops a second Done tap from starting another save while the server calls are still
		/// awaited.
		/// </summary>
		private bool saveInProgress;

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);

			// Only the image bytes are restored; the selections start over when the view is
			// rebuilt.
			if (savedInstanceState != null) {
				FrontImage = savedInstanceState.GetByteArray(KeyFrontImage);
				BackImage = savedInstanceState.GetByteArray(KeyBackImage);
				FaceImage = savedInstanceState.GetByteArray(KeyFaceImage);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			view = inflater.Inflate(Resource.Layout.AddLeadLayout, container, false);

			// Reset because the Done button below starts inactive; keeping this cache in step lets
			// EnableSave skip redundant updates.
			currentSaveState = false;

			((MainActivity) App.RootActivity).ShowHideSearchMenu(false);
			actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container, AddCustomer ? "Back" : null, null);	// pass back screen name
			actionBarButtons.FindViewById(Resource.Id.action_done).Click += delegate {
				DoSave();
			};
			// Setting NeedToReload to false tells the dashboard nothing changed, so it need not
			// refresh.
			actionBarButtons.FindViewById(Resource.Id.action_cancel).Click += delegate {
				if (CustomerDashboard != null)
					CustomerDashboard.NeedToReload = false;
				Utils.DisplayGlobalMessage("Lead not added");
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();
				Utils.PopFragment(this);
			};

			Utils.MakeActionBarDoneActive(actionBarButtons, false);

			LinearLayout layout = view.FindViewById<LinearLayout>(Resource.Id.buttonLayout);

			// The first tap fetches the sources into Global; later taps go straight to the popup.
			View lead_source_view = Utils.RenderButton(layout, inflater, 0, "Lead Source", "Select Lead Source", tag => {
				if (!Global.HasLeadSources)
						LoadLeadSources();
				else
					SelectLeadSource();
			});

			tvButton[PopUpTypeLeadSource] = lead_source_view.FindViewById<TextView>(Resource.Id.tv);
			tvButton[PopUpTypeLeadSource].Text = "Select Lead Source";

			View lead_type_view = Utils.RenderButton(layout, inflater, 0, "Lead Type", "Select Lead Type", tag => {
				if (!Global.HasLeadTypes)
						LoadLeadTypes();
				else
					SelectLeadType();
			});

			tvButton[PopUpTypeLeadType] = lead_type_view.FindViewById<TextView>(Resource.Id.tv);
			tvButton[PopUpTypeLeadType].Text = "Select Lead Type";
			// When CRM is off, the showroom box is hidden and DoSave sends false in its place.
			if (!Global.IsCRMEnabled)
				view.FindViewById<CheckBox>(Resource.Id.onshowroom).Visibility = ViewStates.Gone;

			View sale_rep_1_view = Utils.RenderButton(layout, inflater, 0, "Sales Rep 1", "Select Sales Rep", CreateSalesRepCallback(1));
			tvButton[PopUpTypeSalesRep1] = sale_rep_1_view.FindViewById<TextView>(Resource.Id.tv);
			// Rep 1 starts as the logged-in user, so at first only the source and the type keep
			// Done disabled.
			tvButton[PopUpTypeSalesRep1].Text = Global.CurrentUserFriendlyName;
			CurrentSalesRepId = Global.CurrentUserId;

			View sale_rep_2_view = Utils.RenderButton(layout, inflater, 0, "Sales Rep 2", "Select Sales Rep", CreateSalesRepCallback(2));
			tvButton[PopUpTypeSalesRep2] = sale_rep_2_view.FindViewById<TextView>(Resource.Id.tv);
			tvButton[PopUpTypeSalesRep2].Text = "Select Sales Rep";

			onShowroom = view.FindViewById<CheckBox>(Resource.Id.onshowroom);

			// The popup layout is inflated once into the activity's main content view, and every
			// popup reuses this one view, header and list.
			var mainContent = Activity.FindViewById<LinearLayout>(Resource.Id.mainContentView);
			popupView = inflater.Inflate(Resource.Layout.PopupListLayout, mainContent);
			tvPopupHeader = popupView.FindViewById<TextView>(Resource.Id.popup_header);
			lst = popupView.FindViewById<ListView>(Resource.Id.lst);

			// The window is dismissed first, then PopupCallback reads the tapped row from
			// lst.Adapter, so the adapter must still hold the data of the popup just shown.
			lst.ItemClick += (sender2, ee) => {
				popupWindow.Dismiss();	// dismiss popup window
				PopupCallback(ee.Position);
			};
			return view;
		}

		public override void OnSaveInstanceState(Bundle outState) {
			base.OnSaveInstanceState(outState);
			outState.PutByteArray(KeyFrontImage, FrontImage);
			outState.PutByteArray(KeyBackImage, BackImage);
			outState.PutByteArray(KeyFaceImage, FaceImage);
		}

		private void EnableSave() {
			bool saveActive = selectedLeadSourceId >= 0 && selectedLeadTypeIndex >= 0 && CurrentSalesRepId >= 0;
			// Returns early when the state is unchanged, so the action bar is only touched when
			// Done actually flips.
			if (currentSaveState == saveActive)
				return;

			currentSaveState = saveActive;
			Utils.MakeActionBarDoneActive(actionBarButtons, saveActive);
		}
		bool currentSaveState;

		private async void DoSave() {
			// Repeats the EnableSave checks, so a Done tap before all three picks does nothing.
			if (selectedLeadSourceId < 0 || selectedLeadTypeIndex < 0 || CurrentSalesRepId < 0)
				return;

			if (saveInProgress)
				return;
			saveInProgress = true;

			// Simple object for just the lead information, each lead other lead will share
			var autoLead = new AutoLeadSave();
			autoLead.GlobalCustomerID = GlobalCustomerId;
			autoLead.LeadSourceID = selectedLeadSourceId;
			// The stored row index is turned back into the server id; Int32.Parse throws if that
			// id is not numeric.
			autoLead.LeadTypeID = Int32.Parse(Global.LeadTypes[selectedLeadTypeIndex].Id);
			autoLead.CurrentSalesRepUserID = CurrentSalesRepId;
			autoLead.SplitSalesRepUserID = SplitSalesRepUserId;
			autoLead.OnShowRoom = Global.IsCRMEnabled ? onShowroom.Checked : false;
			autoLead.SaleNotes = view.FindViewById<EditText>(Resource.Id.etSaleNotes).Text;

			// If we just need to add a new lead for an existing customer, just send the lead up.
			if (!AddCustomer) {
				XHUD.HUD.Show("Saving Lead");
				bool completed = await AutoLeadSave.Save(autoLead);
				XHUD.HUD.Dismiss();
				saveInProgress = false;
				if (completed) {
					if (CustomerDashboard != null)
						CustomerDashboard.NeedToReload = true;
					Utils.DisplayGlobalMessage("Lead added");
					Utils.HideKeyboard();
					Utils.RemoveCustomActionBarView();
					Utils.PopFragment(this);	// last step since it'll pop off this fragment and go back into customer dash
				}
				else
					Utils.RestFailureCheck();
				return;
			}

			// If we just need to add a new lead and a new customer at the same time, use the other class to send both pieces.
			var package = new CustomerLeadPackage();
			// The server assigns the new customer's id, so neither the lead nor the customer
			// carries one here; the returned result supplies it for the license calls.
			autoLead.CurrentSalesRepUserID = CurrentSalesRepId;
			autoLead.GlobalCustomerID = null;
			CustomerSave.GlobalCustomerID = -1;
			package.Customer = CustomerSave;
			package.AutoLead = autoLead;
			XHUD.HUD.Show("Saving Customer");
			var result = await CustomerLeadPackage.Add(package);
			bool ok = result != null;

			// See if we need to do anything with image data for a driver's license.
			if (ok && Card != null) {
				Card.GlobalCustomerId = result.GlobalCustomerId;
				ok = ok && await IdentificationCard.UpdateLicense(result.GlobalCustomerId, Card);
			}
			// Each step runs only while ok is still true, so the first failure skips all later
			// uploads; the images are sent front, then back, then face.
			if (ok && FrontImage != null)
				ok = ok && await IdentificationCard.UpdateLicenseImage(result.GlobalCustomerId, new System.IO.MemoryStream(FrontImage));
			if (ok && BackImage != null)
				ok = ok && await IdentificationCard.UpdateBackImage(result.GlobalCustomerId, new System.IO.MemoryStream(BackImage));
			if (ok && FaceImage != null)
				ok = ok && await IdentificationCard.UpdateFaceImage(result.GlobalCustomerId, new System.IO.MemoryStream(FaceImage));

			XHUD.HUD.Dismiss();

			// Only a failed package add clears the flag; after a successful add it stays set while
			// this fragment leaves the back stack.
			if (result == null)
				saveInProgress = false;

			if (result != null) {
				Utils.DisplayGlobalMessage("Customer added");
				Utils.HideKeyboard();
				Utils.RemoveCustomActionBarView();

				// Pop to Auto Lead fragment and replace it with CustomerDash fragment. AutoLeadsFragment will have new customer in it due to backed by modal
				FragmentManager.PopBackStack(null, PopBackStackFlags.Inclusive);
				// The new dashboard opens with the id the server returned, even if a later license
				// step failed.
				var newCustomerDash = new CustomerDashboardFragment();
				newCustomerDash.GlobalCustomerId = result.GlobalCustomerId;
				Utils.PushFragment(FragmentManager, newCustomerDash);
			}

			// Any failed step, including a license upload after the customer was created, runs the
			// shared failure check.
			if (!ok)
				Utils.RestFailureCheck();
		}

		/// <summary>
		/// Captures 1 or 2 so both rep buttons share loading and selection; the number later picks
		/// the popupType and the label that receive the choice.
		/// </summary>
		private Action<int> CreateSalesRepCallback(int salesRepNumber) {
			return delegate(int tag) {
				if (!Global.HasSalesReps)
					LoadUsers(salesRepNumber);
				else
					SelectUser(salesRepNumber);
			};
		}

		/// <summary>
		/// On success the items are cached in Global so later taps skip the request, and the popup
		/// opens; on a null result nothing is cached and RestFailureCheck handles the error.
		/// </summary>
		private async void LoadLeadSources() {
			XHUD.HUD.Show("Loading Lead Sources");
			var items = await LorleTro.Models.Lookup.Load(LOOKUP_TYPE.LEADSOURCES);
			XHUD.HUD.Dismiss();
			if (items != null) {
				Global.LeadSources = items;
				SelectLeadSource();
			}
			else
				Utils.RestFailureCheck();
		}
		private void SelectLeadSource() {
			// Built once per fragment from Global.LeadSources, so later changes to Global are not
			// shown here.
			if (leadSources == null) {
				leadSources = new List<KeyValuePair<string, string>>();
				foreach (Lookup s in Global.LeadSources)
					leadSources.Add(new KeyValuePair<string, string>(s.Name, s.Id));
			}

			var objects = new ListItemCollection<ListItemValue<string>>();
			foreach (var p in leadSources)
				objects.Add(new ListItemValue<string>(p.Key, p.Value));
			// Set before the popup opens so that PopupCallback casts rows to
			// ListItemValue<string>.
			popupType = PopUpTypeLeadSource;
			DisplayPopup(tvButton[PopUpTypeLeadSource], "Select Lead Source", null, true, lst);
			lst.Adapter = CreateAdapter(objects.GetSortedData());	// creates an adapter with data in formatting I want and assigns it to list view
		}

		private async void LoadLeadTypes() {
			XHUD.HUD.Show("Loading Lead Types");
			var items = await LorleTro.Models.Lookup.Load(LOOKUP_TYPE.LEADTYPES);
			XHUD.HUD.Dismiss();
			if (items != null) {
				Global.LeadTypes = items;
				SelectLeadType();
			}
			else
				Utils.RestFailureCheck();
		}
		/// <summary>
		/// Lead types are shown as a plain string array rather than a sectioned adapter, so row
		/// positions line up with leadTypes and leadIds.
		/// </summary>
		private void SelectLeadType() {
			popupType = PopUpTypeLeadType;
			if (leadTypes == null) {
				leadTypes = new string[Global.LeadTypes.Count];
				leadIds = new string[Global.LeadTypes.Count];
				for (int i = 0; i < leadTypes.Length; i++) {
					leadTypes[i] = Global.LeadTypes[i].Name;
					leadIds[i] = Global.LeadTypes[i].Id;
				}
			}
			DisplayPopup(tvButton[PopUpTypeLeadType], "Select Lead Type", leadTypes, true, lst);
		}

		private static int CompareByLabel(KeyValuePair<string, int> a, KeyValuePair<string, int> b) {
			// Uses culture-aware string comparison; for "Adams" and "Baker" it returns a negative
			// value, so Adams sorts first.
			return a.Key.CompareTo(b.Key);
		}

		private async void LoadUsers(int salesRepNumber) {
			XHUD.HUD.Show("Loading Users");
			var items = await LorleTro.Models.User.Load();
			XHUD.HUD.Dismiss();
			if (items != null) {
				Global.SalesReps = items;
				SelectUser(salesRepNumber);
			}
			else
				Utils.RestFailureCheck();
		}
		private void SelectUser(int salesRepNumber) {
			if (users == null) {
				users = new List<KeyValuePair<string, int>>();
				foreach (User d in Global.SalesReps)
					users.Add(new KeyValuePair<string, int>(d.FullName, d.UserID));
				users.Sort(CompareByLabel);
			}

			var objects = new ListItemCollection<ListItemValue<int>>();
			foreach (var p in users)
				objects.Add(new ListItemValue<int>(p.Key, p.Value));

			// Any number other than 1 is treated as rep 2.
			popupType = (salesRepNumber == 1) ? PopUpTypeSalesRep1 : PopUpTypeSalesRep2;
			popupWindow = Utils.DisplayPopup(tvButton[popupType], tvPopupHeader, popupView, view, "Sales Person", null, true, lst);
			lst.Adapter = CreateAdapter(objects.GetSortedData());	// creates an adapter with data in formatting I want and assigns it to list view
		}

		private SeparatedListIndexerAdapter CreateAdapter<K>(Dictionary<string, List<K>> sortedObjects) where K : IHasLabel, IComparable<K> {
			var adapter = new SeparatedListIndexerAdapter(Activity);

			// Sections are added in key order, for example A, then B, then C, each with its own
			// ArrayAdapter, so a row position is resolved across sections by this adapter's
			// GetItem.
			foreach (var de in sortedObjects.OrderBy(de => de.Key)) {	// de=dictionary entry; Key==A...Z; Value==list of data
				string section = de.Key;
				List<K> data = de.Value;
				var arrayAdapter = new ArrayAdapter<K>(Activity, Resource.Layout.PopupListItem, data);		// adapter that handles a list of objects
				adapter.AddSection(section, arrayAdapter);		// pass variable section with A, B, C, etc and data list for letter
			}

			return adapter;
		}


		// shows popup
		private void DisplayPopup(TextView baseView, string header, string[] items, bool displaySections, ListView listView) {
			// The returned window is kept so the list click handler can dismiss it.
			popupWindow = Utils.DisplayPopup(baseView, tvPopupHeader, popupView, view, header, items, false, lst);
		}

		// fires whenever an item is selected from popup menu
		private void PopupCallback(int row) {
			switch (popupType) {
			case PopUpTypeLeadSource:
				// The row is read from the adapter rather than from leadSources because the
				// adapter holds the sorted, sectioned order the user saw; its string value is
				// parsed into the source id.
				var listValueItem = (ListItemValue<string>)lst.Adapter.GetItem(row);
				tvButton[PopUpTypeLeadSource].Text = listValueItem.Text;
				selectedLeadSourceId = Int32.Parse(listValueItem.Value);
				break;
			case PopUpTypeLeadType:
				tvButton[PopUpTypeLeadType].Text = leadTypes[row];
				selectedLeadTypeIndex = row;

				// 2 in lookup table is walkin
				if (leadIds[row] == LeadTypeId_WalkIn) {
					onShowroom.Checked = true;
					onShowroom.Enabled = false;
				} else {
					onShowroom.Enabled = true;
				}


				break;
			case PopUpTypeSalesRep1:
				var listValueItem1 = (ListItemValue<int>)lst.Adapter.GetItem(row);
				tvButton[PopUpTypeSalesRep1].Text = listValueItem1.Text;
				// Replaces the logged-in user preset in OnCreateView.
				CurrentSalesRepId = listValueItem1.Value;
				break;
			case PopUpTypeSalesRep2:
				var listValueItem2 = (ListItemValue<int>)lst.Adapter.GetItem(row);
				tvButton[PopUpTypeSalesRep2].Text = listValueItem2.Text;
				SplitSalesRepUserId = listValueItem2.Value;
				break;

			}

			// Every pick rechecks whether Done can be enabled.
			EnableSave();
		}
	}
}
