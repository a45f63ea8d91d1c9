/*
 * Shows a customer's activity timeline. On view creation it loads the customer's items, adjusts
 * some of them by activity type, and binds them to the base class's list through a TimelineAdapter
 * flagged for dashboard use. Appointment items (type "9") receive the customer's name, phone and
 * email, and note items (type "1") get NoteVisible set to false.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using VinMobileA.Views.Common;
using LorleTro.Common;
using LorleTro.Models;

namespace VinMobileA
{
	public class CustomerDashboardTimelineFragment : TimelineListBaseFragment
	{
		public CustomerDashboardTimelineFragment ()
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = Init (inflater, container, Resource.Layout.TimelineItemListFragment, 
			                 "Activity - " + Customer.FirstName + " " + Customer.LastName,
			                 ActionBarNavigationMode.Standard, true);

			LoadData ();

			return view;
		}

		public override void OnResume ()
		{
			var main = (MainActivity)App.RootActivity;
			main.ShowHideSearchMenu (true);

			Activity.ActionBar.Title = "Activity - " + Customer.FirstName + " " + Customer.LastName;

			base.OnResume ();
		}


		private async void LoadData ()
		{
			// The HUD covers the whole load; on failure the list keeps no adapter and
			// RestFailureCheck runs.
			XHUD.HUD.Show("Loading Activity", -1, XHUD.MaskType.Clear);

			var response = await TimelineItem.Load(Customer.GlobalCustomerID);

			XHUD.HUD.Dismiss ();

			if (response != null) 
			{
				foreach (var item in response) 
				{
					if (item.ActivityType == "9") 
					{
						(item as AppointmentTimeline).IsCustomerDashboard = true;
						(item as AppointmentTimeline).CustomerName = Customer.FirstName + " " + Customer.LastName;
						(item as AppointmentTimeline).CustomerPhone = Customer.CellPhone;
						(item as AppointmentTimeline).CustomerEmail = Customer.Email;
					}

					if (item.ActivityType == "1") 
					{
						(item as NoteTimeline).NoteVisible = false;
					}
				}

				var timelineAdapter = new TimelineAdapter (Activity, Resource.Layout.ListRowTimelineItem, null, response);
				// Marks the adapter as showing one customer's dashboard.
				timelineAdapter.CustomerDashboard = true;

				lstTimelineItems.Adapter = timelineAdapter;
			} 
			else 
			{
				Utils.RestFailureCheck();
			}
		}


		/// <summary>
		/// Spinner selections are ignored in this fragment.
		/// </summary>
		public override void OnSpinnerItemClick (object sender, AdapterView.ItemSelectedEventArgs e)
		{
		}
	}
}
