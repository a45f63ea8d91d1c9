/*
 * Shows the dealer-level dashboard: 26 counters for leads, calls and emails, showroom activity,
 * user tasks and appointments, over a date range picked from the action bar's list navigation. As
 * a DashboardFragmentBase subclass it supplies the item table, the dashboard_dealer layout, the
 * Dashboard.Load request and the code that writes the counts into the items. Tapping a counter
 * opens either a report fragment or the user tasks fragment. Picking a new date range through
 * NavigationListener stores it in DateType and reloads the data.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using LorleTro.Enums;
using LorleTro.Models;
using System;
using System.Threading.Tasks;
using Android.Views;

namespace VinMobileA.Views.Dashboard
{
	public class DashboardDealerFragment : DashboardFragmentBase<LorleTro.Models.Dashboard>
	{
		/// <summary>
		/// Tags from DashboardAlerts upward open the user tasks fragment, with the tab taken as the
		/// offset from this value; lower tags are treated as DASHBOARD_REPORTS values.
		/// </summary>
		const int DashboardAlerts = 25;
		const int DashboardNewLeads = 26;
		const int DashboardReplies = 27;
		const int DashboardFollowup = 28;
		const int DashboardOverdueTasks = 29;

		/// <summary>
		/// The order of this table must match the order of the SetImageText calls in
		/// UpdateDashboardCounts, which fills it by a running index. Moving or adding an entry here
		/// without the same change there puts counts under the wrong labels.
		/// </summary>
		DashboardItem[] _dashboardItems = new[]
		{
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_internet, ImageId = Resource.Id.dbdealer_img_internet, LabelText = "Internet" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_phone, ImageId = Resource.Id.dbdealer_img_phone, LabelText = "Phone" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_walkins, ImageId = Resource.Id.dbdealer_img_walkins, LabelText = "Walk Ins" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_total, ImageId = Resource.Id.dbdealer_img_total, LabelText = "Total" },

			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_inphone, ImageId = Resource.Id.dbdealer_img_inphone, LabelText = "In Phone" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_outphone, ImageId = Resource.Id.dbdealer_img_outphone, LabelText = "Out Phone" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_inemail, ImageId = Resource.Id.dbdealer_img_inemail, LabelText = "In Email" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_outemail, ImageId = Resource.Id.dbdealer_img_outemail, LabelText = "Out Email" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_reademail, ImageId = Resource.Id.dbdealer_img_reademail, LabelText = "Read Email" },

			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_sold, ImageId = Resource.Id.dbdealer_img_sold, LabelText = "Sold" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_pencils, ImageId = Resource.Id.dbdealer_img_pencils, LabelText = "Desked" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_demos, ImageId = Resource.Id.dbdealer_img_demos, LabelText = "Demos" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_mgrtos, ImageId = Resource.Id.dbdealer_img_mgrtos, LabelText = "MgrTO's" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_writeups, ImageId = Resource.Id.dbdealer_img_writeups, LabelText = "Writeups" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_visits, ImageId = Resource.Id.dbdealer_img_visits, LabelText = "Visits" },

			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_alert, ImageId = Resource.Id.dbdealer_img_alert, LabelText = "Alerts" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_newlead, ImageId = Resource.Id.dbdealer_img_newlead, LabelText = "New Leads" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_reply, ImageId = Resource.Id.dbdealer_img_reply, LabelText = "Replies" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_followup, ImageId = Resource.Id.dbdealer_img_followup, LabelText = "Follow Ups" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_overdue, ImageId = Resource.Id.dbdealer_img_overdue, LabelText = "Overdue" },

			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_set, ImageId = Resource.Id.dbdealer_img_set, LabelText = "Set" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_confirmed, ImageId = Resource.Id.dbdealer_img_confirmed, LabelText = "Confirmed" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_completed, ImageId = Resource.Id.dbdealer_img_completed, LabelText = "Completed" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_cancelled, ImageId = Resource.Id.dbdealer_img_cancelled, LabelText = "Cancelled" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_missed, ImageId = Resource.Id.dbdealer_img_missed, LabelText = "Missed" },
			new DashboardItem { LabelId = Resource.Id.dbdealer_lbl_appttotal, ImageId = Resource.Id.dbdealer_img_appttotal, LabelText = "Total" },
		};

		protected override DashboardItem[] DashboardItems { get { return _dashboardItems; } }

		protected override int LayoutResId { get { return Resource.Layout.dashboard_dealer; } }

		protected override void InitializeView(View view)
		{
			// The title is set before the action bar is switched to list navigation, which then
			// shows the date ranges.
			Activity.ActionBar.Title = "VinDash";

			Utils.SetupDefaultActionBar(Activity.ActionBar, "VinDash", ActionBarNavigationMode.List);

			// List positions are cast straight to and from DASHBOARD_DATES, so these entries must
			// stay in the enum's order.
			var dates = new[] { "Today", "Yesterday", "Week to Day", "Last 7 Days", "Month to Date", "Last Month" };
			var datesAdapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, dates);
			Activity.ActionBar.SetListNavigationCallbacks(datesAdapter, new NavigationListener(this));
			// For any range other than TODAY, the list selection is moved to the stored DateType;
			// for TODAY the list's own selection is left as it is.
			if (DateType != DASHBOARD_DATES.TODAY)
				Activity.ActionBar.SetSelectedNavigationItem((int)DateType);
		}

		/// <summary>
		/// Returns the Dashboard.Load task for the given range without awaiting it.
		/// </summary>
		protected override Task<LorleTro.Models.Dashboard> RequestData(DASHBOARD_DATES dateType)
		{
			return LorleTro.Models.Dashboard.Load(dateType);
		}

		protected override void OnDashboardItemSelected(int tag)
		{
			if(tag < DashboardAlerts)
			{
				// Report tags fall into four groups, and each group opens a different list
				// fragment. A tag below DashboardAlerts that matches no case leaves frag null, and
				// nothing is pushed.
				DashboardDealerBaseListFragment frag = null;

				switch (tag)
				{
					case (int)DASHBOARD_REPORTS.GROSS_PROFIT:
                    case (int)DASHBOARD_REPORTS.NEW_UNITS:
                    case (int)DASHBOARD_REPORTS.PREOWNED_UNITS:
                    case (int)DASHBOARD_REPORTS.SERIES_NEW:
                    case (int)DASHBOARD_REPORTS.SERIES_USED:
                    case (int)DASHBOARD_REPORTS.TOTAL_PERF:
						frag = new DashboardDealerShowroomFragment();
						break;
					case (int)DASHBOARD_REPORTS.HOT_LEADS:
					case (int)DASHBOARD_REPORTS.NEW_LEADS:
					case (int)DASHBOARD_REPORTS.TOTAL_LEADS:
					case (int)DASHBOARD_REPORTS.VIEWED_LEADS:
						frag = new DashboardDealerLeadsFragment();
						break;
					case (int)DASHBOARD_REPORTS.APPTS_COMPLETE:
					case (int)DASHBOARD_REPORTS.APPTS_MISSED:
					case (int)DASHBOARD_REPORTS.APPTS_PENDED:
					case (int)DASHBOARD_REPORTS.APPTS_SCHEDULED:
                    case (int)DASHBOARD_REPORTS.APPTS_CANCELLED:
						frag = new DashboardDealerActivityFragment();
						break;
					case (int)DASHBOARD_REPORTS.AT_APPTS_ARRIVED:
					case (int)DASHBOARD_REPORTS.AT_APPTS_CONFIRMED:
					case (int)DASHBOARD_REPORTS.AT_APPTS_SET:
					case (int)DASHBOARD_REPORTS.AT_APPTS_SOLD:
					case (int)DASHBOARD_REPORTS.AT_APPTS_SHOWROOM:
					case (int)DASHBOARD_REPORTS.AT_APPTS_UNLOAD:
						frag = new DashboardDealerAppointmentsFragment();
						break;
				}

                if (frag != null)
                {
                    // The report fragment receives the current date range and the tag cast back to
                    // DASHBOARD_REPORTS.
                    frag.Date = DateType;
                    frag.ReportType = (DASHBOARD_REPORTS)tag;
                    Utils.PushFragment(FragmentManager, frag, true);
                }
			} 
			else 
			{
                var frag = new DashboardUserTasksFragment();
                frag.IsTasks = true;
                // Example: tag 27 gives SelectedTab 2, and tag 25 gives tab 0.
                frag.SelectedTab = tag - DashboardAlerts;
                Utils.PushFragment(FragmentManager, frag, true);
            }
		}

		/// <summary>
		/// Each SetImageText call takes the next table entry, so i runs from 0 to 25 in table
		/// order.
		/// </summary>
		protected override void UpdateDashboardCounts(LorleTro.Models.Dashboard db)
		{
			var i = 0;
			SetImageText(_dashboardItems[i++], db.InternetLeads);
			SetImageText(_dashboardItems[i++], db.PhoneLeads);
			SetImageText(_dashboardItems[i++], db.WalkinLeads);
			SetImageText(_dashboardItems[i++], db.TotalLeads);

			SetImageText(_dashboardItems[i++], db.InboundCalls);
			SetImageText(_dashboardItems[i++], db.OutboundCalls);
			SetImageText(_dashboardItems[i++], db.InboundEmails);
			SetImageText(_dashboardItems[i++], db.OutboundEmails);
			SetImageText(_dashboardItems[i++], db.ReadEmails);

			SetImageText(_dashboardItems[i++], db.Sold);
			SetImageText(_dashboardItems[i++], db.PencilCount);
			SetImageText(_dashboardItems[i++], db.Demos);
			SetImageText(_dashboardItems[i++], db.MGRTOs);
			SetImageText(_dashboardItems[i++], db.Writeups);
			SetImageText(_dashboardItems[i++], db.Visits);

			// The five task counts come from the nested UserDashboard and show 0 when it is null,
			// instead of throwing.
			SetImageText(_dashboardItems[i++], db.UserDashboard != null ? db.UserDashboard.AlertTasks : 0);
			SetImageText(_dashboardItems[i++], db.UserDashboard != null ? db.UserDashboard.NewLeadTasks : 0);
			SetImageText(_dashboardItems[i++], db.UserDashboard != null ? db.UserDashboard.ReplyTasks : 0);
			SetImageText(_dashboardItems[i++], db.UserDashboard != null ? db.UserDashboard.FollowUpTasks : 0);
			SetImageText(_dashboardItems[i++], db.UserDashboard != null ? db.UserDashboard.OverdueTasks : 0);

			SetImageText(_dashboardItems[i++], db.SetAppointments);
			SetImageText(_dashboardItems[i++], db.ConfirmedAppointments);
			SetImageText(_dashboardItems[i++], db.CompletedAppointments);
			SetImageText(_dashboardItems[i++], db.CancelledAppointments);
			SetImageText(_dashboardItems[i++], db.MissedAppointments);
			SetImageText(_dashboardItems[i++], db.TotalAppointments);

		}

		/// <summary>
		/// Connects the action bar's list navigation to the fragment and reloads the dashboard when
		/// a different date range is picked.
		/// </summary>
		public class NavigationListener : Java.Lang.Object, ActionBar.IOnNavigationListener
		{
			/// <summary>
			/// The owning fragment; its DateType is read and written on each selection.
			/// </summary>
			DashboardDealerFragment dealer;

			public NavigationListener(DashboardDealerFragment dealer)
			{
				this.dealer = dealer;
			}

			/// <summary>
			/// The first selection callback never reloads, whatever its position. Only later
			/// callbacks whose position differs from the current DateType trigger a reload.
			/// </summary>
			bool afterFirstLoad = false;

			public bool OnNavigationItemSelected(int itemPosition, long itemId)
			{
				if(afterFirstLoad && itemPosition != (int)dealer.DateType)
				{
					dealer.DateType = (DASHBOARD_DATES)itemPosition;
					// Example: picking "Last 7 Days" at position 3 sets DateType to
					// (DASHBOARD_DATES)3 and reloads with false passed to LoadDashboardData.
					dealer.LoadDashboardData(false);
				}

				afterFirstLoad = true;

				// Returning false reports the navigation event as not handled.
				return false;
			}
		}
	}
}
