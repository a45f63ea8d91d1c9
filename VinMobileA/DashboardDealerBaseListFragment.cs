/*
 * Shows dashboard records as a scrolling list grouped under date headings, with pull-to-refresh. A
 * subclass wraps each record with its date in DashboardDealerListItem and passes the list to
 * SetAdapter. SetAdapter sorts the items newest first and groups them by their long-date label,
 * then adds one section per label to a SeparatedListIndexerAdapter. Each section is a
 * DashboardDealerListAdapter, which picks a row layout and fills its fields from the record type
 * T. Pulling down calls LoadData(true), which subclasses override to reload and call SetAdapter
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Java.Text;
using Enums = LorleTro.Enums;
using LorleTro.Models.DashboardObjects;
using Android.Support.V4.Widget;

namespace VinMobileA
{
	/// <summary>
	/// Pairs a record with a date. The date's long-date string is the label used both as the
	/// grouping key and as the section heading.
	/// </summary>
	public class DashboardDealerListItem<T> : Java.Lang.Object, IHasLabel
	{
		public DateTime Date { get; private set; }
		public T Value { get; private set; }

		public DashboardDealerListItem(DateTime date, T value)
		{
			Date = date;
			Value = value;
		}

		/// <summary>
		/// Depends only on the calendar day and the current culture, so 9:00 and 15:30 on one day
		/// give the same label and fall into the same section.
		/// </summary>
		public string Label
		{
			get { return Date.ToLongDateString(); }
		}
	}

	/// <summary>
	/// Renders rows for one section. T is fixed per adapter instance, and GetView uses it to choose
	/// both the layout and which fields to fill.
	/// </summary>
	public class DashboardDealerListAdapter<T> : ArrayAdapter<DashboardDealerListItem<T>>
	{
		List<DashboardDealerListItem<T>> _items;

		public DashboardDealerListAdapter(Context context, int textViewResourceId, List<DashboardDealerListItem<T>> items)
			: base(context, textViewResourceId, items)
		{
			_items = items;
		}

		/// <summary>
		/// A new row is inflated only when no recycled view is passed in. The fields are filled on
		/// every call, so reused rows always show the current item's values. This depends on every
		/// row in the list sharing one T, which holds within a single SetAdapter call.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View v = convertView;

			if(v == null)
			{
				LayoutInflater vi = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
				// Sold and Visit share one row layout and the same three text views, and fill them
				// from different properties.
				if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Sold) ||
					typeof(T) == typeof(LorleTro.Models.DashboardObjects.Visit))
				{
					v = vi.Inflate(Resource.Layout.ListItemDashboardTipCenter, null);
				}
				else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Lead))
				{
					
					v = vi.Inflate(Resource.Layout.ListItemDashboardTipCenterLead, null);
				}
				else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.CallLeadDetails))
				{
					
					v = vi.Inflate(Resource.Layout.ListItemDashboardTipCenterCallLeadDetail, null);
				}
				else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.CustomerLeadDetail))
				{
					
					v = vi.Inflate(Resource.Layout.ListItemDashboardTipCenterCustomerLeadDetail, null);
				}
				else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Appointment))
				{

					v = vi.Inflate(Resource.Layout.ListItemDashboardTipCenterAppointment, null);
				}
			}

			if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Sold))
			{
				var details = _items[position].Value as LorleTro.Models.DashboardObjects.Sold;
				
					v.FindViewById<TextView>(Resource.Id.dashb_showroomVisitsSoldsListCustomerFullName).Text = details.CustomerFullName;
					v.FindViewById<TextView>(Resource.Id.dashb_showroomVisitsSoldsListSoldStatus).Text = details.SoldStatus;
					// With only one salesperson this gives "Ann Lee". With a second salesperson's
					// first name present it gives "Ann Lee/Bob Roy".
					var salespersonNames = string.Empty;
					if(string.IsNullOrEmpty(details.SalesPerson2FirstName)){
						salespersonNames = string.Format("{0} {1}", details.SalesPerson1FirstName, details.SalesPerson1LastName);
					}else{
						salespersonNames = string.Format("{0} {1}/{2} {3}", details.SalesPerson1FirstName, details.SalesPerson1LastName,details.SalesPerson2FirstName, details.SalesPerson2LastName);
					}
					v.FindViewById<TextView>(Resource.Id.dashb_showroomVisitsSoldsListSalespersonName).Text = salespersonNames;

			}
			else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Visit))
			{
					var details = _items[position].Value as LorleTro.Models.DashboardObjects.Visit;
					v.FindViewById<TextView>(Resource.Id.dashb_showroomVisitsSoldsListCustomerFullName).Text = details.CustomerFullName;
					v.FindViewById<TextView>(Resource.Id.dashb_showroomVisitsSoldsListSoldStatus).Text = details.LeadStatusName;
					v.FindViewById<TextView>(Resource.Id.dashb_showroomVisitsSoldsListSalespersonName).Text = details.SalespersonName;
			}
			else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Lead))
			{
				var details = _items[position].Value as LorleTro.Models.DashboardObjects.Lead;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadsListCustomerLeadsFullName).Text = details.FullName;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadsListCustomerLeadsStatus).Text = details.Status;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadsListSalesPersonFullName).Text = details.SalesPersonFullName;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadsListCustomerLeadsCreated).Text = details.Created.ToShortTimeString();
				// Stays 0 for a lead type with no case below. In that case the icon view is not
				// touched.
				var resourceId = 0;
				switch (details.LeadType)
				{
					case Enums.LEAD_TYPE.Call:
						resourceId = Resource.Drawable.actionbar_phone_icon;
						break;
					case Enums.LEAD_TYPE.Email:
						resourceId = Resource.Drawable.envelope;
						break;
					case Enums.LEAD_TYPE.Text:
						resourceId = Resource.Drawable.sms;
						break;
				}
				if(resourceId > 0){
					v.FindViewById<ImageView>(Resource.Id.dashb_customerLeadsListCustomerLeadsIcon).SetImageResource(resourceId);
				}
			}
			else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.CallLeadDetails))
			{
				var details = _items[position].Value as LorleTro.Models.DashboardObjects.CallLeadDetails;
				v.FindViewById<TextView>(Resource.Id.dashb_CallLeadDetailsCustomerFullName).Text = details.CustomerFullName;
				v.FindViewById<TextView>(Resource.Id.dashb_CallLeadDetailsCallSummary).Text = details.MessageContentFirst300;
				v.FindViewById<TextView>(Resource.Id.dashb_CallLeadDetailsCreatedDate).Text = details.MessageTimeUTC.ToShortTimeString();
			}
			else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.CustomerLeadDetail))
			{	
				var details = _items[position].Value as LorleTro.Models.DashboardObjects.CustomerLeadDetail;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadDetailMessage).Text = details.MessageField1;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadDetailTo).Text = "To: " + details.MessageField2;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadDetailFrom).Text = "From: " + details.SalesPersonFullName;
				v.FindViewById<TextView>(Resource.Id.dashb_customerLeadDetailCreated).Text = details.MessageTimeUTC.ToShortTimeString();
			}
			else if(typeof(T) == typeof(LorleTro.Models.DashboardObjects.Appointment))
			{
				var details = _items[position].Value as LorleTro.Models.DashboardObjects.Appointment;
				v.FindViewById<TextView>(Resource.Id.dashb_appointementCustomerName).Text = details.FullName;
				v.FindViewById<TextView>(Resource.Id.dashb_appointementSalespersonName).Text = details.UserFirstName + " " + details.UserLastName;
				v.FindViewById<TextView>(Resource.Id.dashb_appointementStartTime).Text = details.StartTime.ToShortTimeString();
				v.FindViewById<TextView>(Resource.Id.dashb_appointementDescription).Text = details.Description;
				var mipmap = 0;
				// Each one-letter status maps to an icon. "A" splits two ways: a non-empty
				// ConfirmedUTC shows the confirmed icon, and otherwise the arrived icon is shown.
				switch(details.Status){
				case "I":
					mipmap = Resource.Drawable.customer_no_show;
					break;
				case "M":
					mipmap = Resource.Drawable.diary_fencing;
					break;
				case "A":
					if(!string.IsNullOrEmpty(details.ConfirmedUTC)){
						mipmap = Resource.Drawable.diary_confirmed;
					}else{
						mipmap = Resource.Drawable.custom_arrived_icon2;
					}
					break;
				case "C":
					mipmap = Resource.Drawable.custom_cancel_icon;
					break;
				}
				// With an unmatched status, mipmap stays 0 and the recycled row's icon is cleared.
				if(mipmap > 0){
					v.FindViewById<ImageView>(Resource.Id.dashb_appointementStatus).SetImageResource(mipmap);
				}else{
					v.FindViewById<ImageView>(Resource.Id.dashb_appointementStatus).SetImageDrawable(null);
				}
			}
			return v;
		}
		
	}



	/// <summary>
	/// Base for dashboard list screens. Subclasses supply click handling through SelectItem and
	/// data loading through LoadData, and bind results with SetAdapter.
	/// </summary>
	public abstract class DashboardDealerBaseListFragment : Fragment
	{
		protected View view;
		protected ListView lstItems;
		/// <summary>
		/// Date and ReportType are not read by code in this class.
		/// </summary>
		public Enums.DASHBOARD_DATES Date;
		public Enums.DASHBOARD_REPORTS ReportType;
		protected SwipeRefreshLayout refresh;

		protected abstract void SelectItem(object sender, AdapterView.ItemClickEventArgs e);

		protected DashboardDealerBaseListFragment(){}

		/// <summary>
		/// Does nothing here. The pull-to-refresh handler calls it with true, so overrides can tell
		/// a user refresh from other loads.
		/// </summary>
		protected virtual void LoadData(bool fromPullToRefresh = false)
		{
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// While the back stack is being cleared, no view is built. None of the view fields are
			// assigned, and no handlers are attached.
			if(App.BackStackClearInProgress)
				return null;

			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			view = inflater.Inflate(Resource.Layout.FragmentDashboardList, container, false);
			lstItems = view.FindViewById<ListView>(Resource.Id.dashboardDatesList);
			// Attached on every view creation, and routed to the subclass's SelectItem.
			lstItems.ItemClick += SelectItem;

			refresh = view.FindViewById<SwipeRefreshLayout>(Resource.Id.dash_ptr_layout);
			refresh.SetColorScheme(
				Android.Resource.Color.HoloBlueBright,
				Android.Resource.Color.HoloGreenLight,
				Android.Resource.Color.HoloOrangeLight,
				Android.Resource.Color.HoloRedLight
				);
			// Subscribed here and removed again in OnDestroyView.
			refresh.Refresh += ptr_view_RefreshActivated;

			return view;
		}

		/// <summary>
		/// Builds a sectioned adapter from data and replaces the list's current adapter. The view
		/// must have been created first, because lstItems is used.
		/// </summary>
		protected void SetAdapter<T>(List<DashboardDealerListItem<T>> data)
		{
			Dictionary<string, List<DashboardDealerListItem<T>>> sortedData = new Dictionary<string, List<DashboardDealerListItem<T>>>();
			//sort date by dates
			List<DashboardDealerListItem<T>> sortedItems = null;
			string sortedKey = null;
			// Sorting newest first keeps items with the same day label next to each other. As a
			// result, a label change marks the start of a new group.
			var orderedList = data.OrderByDescending(di => di.Date);
			foreach (DashboardDealerListItem<T> datum in orderedList)
			{
				// When the label changes, a new list is started and registered under that label.
				// Later items with the same label are appended to it.
				if (datum.Label != sortedKey)
				{
					sortedItems = new List<DashboardDealerListItem<T>>();
					sortedKey = datum.Label;
					if (!sortedData.ContainsKey(sortedKey))
						sortedData.Add(sortedKey, sortedItems);
				}
				sortedItems.Add(datum);
			}
			SeparatedListIndexerAdapter adapter = new SeparatedListIndexerAdapter(this.Activity);
			
			// Sections are added in the order the dictionary enumerates them. Each section gets
			// its own adapter over that day's items.
			foreach (var kvp in sortedData)
			{
				var key = kvp.Key;
				var items = kvp.Value;
				adapter.AddSection(key, new DashboardDealerListAdapter<T>(this.Activity, Resource.Layout.ListCell, items));
			}
			lstItems.Adapter = adapter;
		}

		private void ptr_view_RefreshActivated(object sender, EventArgs args){
			LoadData(true);
		}

		/// <summary>
		/// Removing the refresh handler here balances the subscription made in OnCreateView. When
		/// OnCreateView returned early, refresh is null and nothing is removed.
		/// </summary>
		public override void OnDestroyView()
		{
			if(refresh != null) {
				refresh.Refresh -= ptr_view_RefreshActivated;
			}

			base.OnDestroyView();
		}
	}
}
