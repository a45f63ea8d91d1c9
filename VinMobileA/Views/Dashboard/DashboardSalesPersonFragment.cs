/*
 * Shows a salesperson's own dashboard: eight task and appointment counters plus a list of either
 * active leads or recent customers, switched by two radio buttons. UpdateDashboardCounts stores
 * each loaded UserDashboard in userDashboard, writes the counters, rebuilds the list adapter for
 * the current choice and sizes the list to its rows. The click handlers read that same field.
 * Tapping a customer opens a CustomerDashboardFragment, and tapping a counter opens the user tasks
 * fragment.
 */
using Android.App;
using Android.Widget;
using LorleTro.Models;
using System.Threading.Tasks;
using Android.Views;
using LorleTro.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VinMobileA.Views.Dashboard
{
	public class DashboardSalesPersonFragment : DashboardFragmentBase<UserDashboard>
	{
		ListView lstRecentCustomers = null;

		DashboardItem[] _dashboardItems = new[]
		{
			new DashboardItem { LabelId = Resource.Id.dadv_alert, ImageId = Resource.Id.dadv_alert_img, LabelText = "Alerts" },
			new DashboardItem { LabelId = Resource.Id.dadv_new, ImageId = Resource.Id.dadv_new_img, LabelText = "New Leads" },
			new DashboardItem { LabelId = Resource.Id.dadv_replies, ImageId = Resource.Id.dadv_replies_img, LabelText = "Replies"},
			new DashboardItem { LabelId = Resource.Id.dadv_followup, ImageId = Resource.Id.dadv_followup_img, LabelText = "Follow Ups"},
			new DashboardItem { LabelId = Resource.Id.dadv_overdue, ImageId = Resource.Id.dadv_overdue_img, LabelText = "Overdue"},

			new DashboardItem { LabelId = Resource.Id.dadv_scheduled, ImageId = Resource.Id.dadv_scheduled_img, LabelText = "Scheduled"},
            new DashboardItem { LabelId = Resource.Id.dadv_pastdue, ImageId = Resource.Id.dadv_pastdue_img, LabelText = "Past Due"},
			new DashboardItem { LabelId = Resource.Id.dadv_service, ImageId = Resource.Id.dadv_service_img, LabelText = "Service"},
		};

		/// <summary>
		/// Starts as an empty model and is replaced on every data load, so list taps and radio
		/// handlers read the latest one.
		/// </summary>
		UserDashboard userDashboard = new UserDashboard();

		protected override DashboardItem[] DashboardItems { get { return _dashboardItems; } }

		protected override int LayoutResId { get { return Resource.Layout.dashboard_advtools; } }
		/// <summary>
		/// Selects which list is shown and which list a tap indexes into; true means active leads.
		/// </summary>
		bool showActiveLeads = true;

		protected override void InitializeView(View view)
		{
			Activity.ActionBar.Title = "VinDash";
			Activity.ActionBar.SetCustomView(Resource.Layout.dashboard_header);

			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			Activity.ActionBar.SetDisplayShowCustomEnabled(true);
			Activity.ActionBar.SetDisplayShowHomeEnabled(true);
			Activity.ActionBar.SetDisplayShowTitleEnabled(false);

			lstRecentCustomers = view.FindViewById<ListView>(Resource.Id.dadv_recents_list);

			lstRecentCustomers.ItemClick += (sender, e) =>
			{
				var detailsFragment = new CustomerDashboardFragment();
				// The position indexes ActiveLeads or RecentCustomers according to
				// showActiveLeads. The radio handlers and UpdateDashboardCounts keep that flag in
				// step with the adapter they set.
				detailsFragment.GlobalCustomerId = showActiveLeads ? userDashboard.ActiveLeads[e.Position].GlobalCustomerID : ((ActiveCustomer)userDashboard.RecentCustomers[e.Position]).GlobalCustomerID;
				Utils.PushFragment(FragmentManager, detailsFragment, true);
			};

			var rbActive = view.FindViewById<RadioButton>(Resource.Id.dadv_radio_active);
			rbActive.Click += (sender, e) => 
			{
				showActiveLeads = true;
                lstRecentCustomers.Adapter = new CustomerAdapter(Activity, Android.Resource.Layout.SimpleListItem2, userDashboard.ActiveLeads);
				SetListViewHeight(userDashboard.ActiveLeads.Count);
			};

			var rbRecent = view.FindViewById<RadioButton>(Resource.Id.dadv_radio_recent);
			rbRecent.Click += (sender, e) => 
			{
				showActiveLeads = false;
                // RecentCustomers entries are cast to ActiveCustomer and copied into a new list,
                // because CustomerAdapter takes a List<ActiveCustomer>.
                lstRecentCustomers.Adapter = new CustomerAdapter(Activity, Android.Resource.Layout.SimpleListItem2, new List<ActiveCustomer>(userDashboard.RecentCustomers.Cast<ActiveCustomer>()));
				SetListViewHeight(userDashboard.RecentCustomers.Count);
			};

			if (showActiveLeads)
			{
				rbActive.Checked = true;
			}
			else
			{
				rbRecent.Checked = true;
			}

			var radios = view.FindViewById<RadioGroup>(Resource.Id.dadv_radio_group);
			radios.CheckedChange += (sender, e) => { };
			radios.Check(rbActive.Id);
		}

		protected override Task<UserDashboard> RequestData(DASHBOARD_DATES dateType)
		{
			return UserDashboard.Load(dateType);
		}

		protected override void OnDashboardItemSelected(int tag)
		{
            var frag = new DashboardUserTasksFragment();
            // Tags below 11 open the tasks view at tab tag - 1; the rest set IsTasks false and
            // open tab tag - 11. Example: tag 3 gives tasks tab 2, and tag 12 gives tab 1.
            frag.IsTasks = (tag < 11);
            frag.SelectedTab = (tag < 11) ? tag - 1 : tag - 11;
            Utils.PushFragment(FragmentManager, frag, true);
		}

		public override void OnResume()
		{
			Activity.ActionBar.Title = "VinDash";
			base.OnResume();
		}

		void SetListViewHeight(int rows)
		{
			// Sizes the list to fit every row at 65 dp each, converted to pixels for the device;
			// for example, 4 rows give 260 dp.
			var height = (int)(rows * Utils.ConvertDpToPixels(65));
			var prms = lstRecentCustomers.LayoutParameters;
			prms.Height = height;
			lstRecentCustomers.LayoutParameters = prms;
		}

		protected override void UpdateDashboardCounts(LorleTro.Models.UserDashboard db)
		{
			userDashboard = db;

			var i = 0;

			// The counter order must match _dashboardItems, because i walks that table by
			// position.
			SetImageText(_dashboardItems[i++], db.AlertTasks);
			SetImageText(_dashboardItems[i++], db.NewLeadTasks);
			SetImageText(_dashboardItems[i++], db.ReplyTasks);
			SetImageText(_dashboardItems[i++], db.FollowUpTasks);
			SetImageText(_dashboardItems[i++], db.OverdueTasks);

			SetImageText(_dashboardItems[i++], db.ScheduledAppointments);
			SetImageText(_dashboardItems[i++], db.PastdueAppointments);
			SetImageText(_dashboardItems[i++], db.ServiceAppointments);

            lstRecentCustomers.Adapter = new CustomerAdapter(Activity, Android.Resource.Layout.SimpleListItem2, showActiveLeads ? userDashboard.ActiveLeads : new List<ActiveCustomer>(userDashboard.RecentCustomers.Cast<ActiveCustomer>()));
			SetListViewHeight(showActiveLeads ? userDashboard.ActiveLeads.Count : userDashboard.RecentCustomers.Count);

			// A pending push notification is handled on the first data load that sees it. Setting
			// NotificationId to 0 afterwards stops later loads from handling it again.
			if(MainActivity.NotificationId > 0)
			{
				Utils.HandlePushNotification(this, MainActivity.NotificationId, MainActivity.AutoLeadMessageId, MainActivity.NotificationType);
				MainActivity.NotificationId = 0;
			}
		}		
	}
}
