/*
 * Shows the user's task or appointment lists as action-bar tabs backed by a ViewPager, with one
 * pull-to-refresh list per tab. IsTasks picks the set: five task tabs or three appointment tabs,
 * and MyAdapter.Count must match those title arrays. OnCreateView builds the tabs and pager and
 * then starts a load. LoadData fetches the package asynchronously, and BindData fills only the
 * list for SelectedTab from the stored UserTasks or UserAppointments. OnTabSelected and
 * PageSelected keep the tabs and pages in step, and tapping a row pushes a detail fragment for
 * that item.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using XHUD;
using LorleTro.Common.Util;
using LorleTro.Common.Model;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Views.Animations;

namespace VinMobileA
{
    class DashboardUserTasksFragment : Android.App.Fragment, Android.App.ActionBar.ITabListener
    {
        public UserDashboard DashboardTotals { get; set; }
        /// <summary>
        /// The current page within the active set: 0 to 4 for tasks, 0 to 2 for appointments. Set
        /// before the view is made, it picks the tab and page shown first.
        /// </summary>
        public int SelectedTab= 0;
        public bool IsTasks = true;
        public UserTaskPackage UserTasks;
        public UserAppointmentPackage UserAppointments;
        Android.Views.View view;
        /// <summary>
        /// True while a load is awaited; BindData does nothing during that time.
        /// </summary>
        private bool loadingData = false;
        /// <summary>
        /// Indexed by page. BuildListView fills an entry when the pager creates that page, so
        /// entries stay null until then.
        /// </summary>
        ListView[] lst;
        ViewPager vp;
        Android.Support.V4.Widget.SwipeRefreshLayout[] refresh;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Sets up the tabs and pager, then loads the data for the tasks or appointments
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (App.BackStackClearInProgress)
            {
                return null;
            }

            Activity.ActionBar.Title = IsTasks ? "Tasks" : "Appointments";
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            // The view field stays set after the first call, so the tabs and the lst and refresh
            // arrays are built only once per fragment instance; later calls reuse them.
            if (view == null)
            {
                // Clear & set up tabs
                Activity.ActionBar.RemoveAllTabs();

                string[] taskTabTitles = new string[] { "Alerts", "New Leads", "Replies", "Follow Ups", "Overdue Tasks" };
                string[] appointmentTabTitles = new string[] { "Scheduled", "Past Due", "Service" };
                var tabTitles = IsTasks ? taskTabTitles : appointmentTabTitles;

                for (var i = 0; i < tabTitles.Length; i++)
                {
                    var tab = Activity.ActionBar.NewTab();
                    // Appointment tags are offset by 10, and OnTabSelected subtracts the same
                    // offset: "Past Due" gets tag 11 and maps back to page 1.
                    tab.SetTag(i + (IsTasks ? 0 : 10));
                    tab.SetTabListener(this);
                    tab.SetText(tabTitles[i]);
                    // Adding a tab with selected set to true calls OnTabSelected at once. At that
                    // point vp is still null on a new instance, and BindData returns early because
                    // nothing is loaded yet.
                    Activity.ActionBar.AddTab(tab, i == this.SelectedTab);
                }

                lst = new ListView[tabTitles.Length];
                refresh = new Android.Support.V4.Widget.SwipeRefreshLayout[tabTitles.Length];

                view = inflater.Inflate(Resource.Layout.pager_holder, container, false);
                
            }
            view = inflater.Inflate(Resource.Layout.pager_holder, container, false);

            vp = view.FindViewById<ViewPager>(Resource.Id.pager);
            vp.Adapter = new MyAdapter(this);

            // Selecting a page selects the matching tab. Its OnTabSelected then sets SelectedTab
            // and moves the pager to the page it already shows.
            vp.PageSelected += (sender, e) =>
            {
                Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(e.Position));
            };
            vp.SetCurrentItem(SelectedTab, false);

            // Tasks always reload; appointments reload only when none are stored yet.
            if (IsTasks)
            {
                LoadTaskData();
            }
            else
            {
                LoadAppointmentData();
            }
            return view;
        }

        /// <summary>
        /// Shows the HUD for a normal load, or the pulled page's spinner for a refresh, and awaits
        /// the package load. It then stops that indicator, clears loadingData, and either stores
        /// and binds the result or, on null, calls Utils.RestFailureCheck. Stored data is replaced
        /// only when the load returns something.
        /// </summary>
        private async void LoadData(bool fromPullToRefresh)
        {
            loadingData = true;
            // The pulled page, whose spinner is stopped even if another tab is selected meanwhile.
            int page = this.SelectedTab;

            if (!fromPullToRefresh)
            {
                HUD.Show("Loading Data", -1, MaskType.None);
            }
            else
            {
                if (this.refresh != null)
                {
                    this.refresh[page].Refreshing = true;
                }
            }

            if (IsTasks)
            {
                var userTasks = await UserTaskPackage.Load();

                if (!fromPullToRefresh)
                {
                    HUD.Dismiss();
                }
                else
                {
                    if (this.refresh != null)
                    {
                        this.refresh[page].Refreshing = false;
                    }
                }
                // Cleared before BindData, which would otherwise return without binding.
                loadingData = false;
                if (userTasks != null)
                {
                    this.UserTasks = userTasks;
                    this.BindData();
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
            else
            {
                var userAppointments = await UserAppointmentPackage.Load();
                if (!fromPullToRefresh)
                {
                    HUD.Dismiss();
                }
                else
                {
                    if (this.refresh != null)
                    {
                        this.refresh[page].Refreshing = false;
                    }
                }
                loadingData = false;
                if (userAppointments != null)
                {
                    this.UserAppointments = userAppointments;
                    this.BindData();
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }

        }

        private void LoadTaskData()
        {
            LoadData(false);
        }

        private void LoadAppointmentData()
        {
            if (this.UserAppointments == null)
            {
                LoadData(false);
            }
            else
            {
                BindData();
            }
        }

        private void BindData()
        {
            if (loadingData || this.Activity == null)
            {
                return;
            }

            // && binds tighter than ||, so this reads as (tasks with no task package) or
            // (appointments with no appointment package).
            if (IsTasks &&  this.UserTasks == null || !IsTasks && this.UserAppointments == null)
            {
                return;
            }

            if (IsTasks)
            {

                List<TaskCustomer> items = new List<TaskCustomer>();
                // The case order must match taskTabTitles: 0 Alerts, 1 New Leads, 2 Replies, 3
                // Follow Ups, 4 Overdue Tasks.
                switch (this.SelectedTab)
                {
                    case 0:
                        items = this.UserTasks.Alerts;
                        break;
                    case 1:
                        items = this.UserTasks.New;
                        break;
                    case 2:
                        items = this.UserTasks.Reply;
                        break;
                    case 3:
                        items = this.UserTasks.FollowUp;
                        break;
                    case 4:
                        items = this.UserTasks.Overdue;
                        break;
                }

                // A null list leaves the page with its previous adapter, or with none.
                if (items == null)
                {
                    return;
                }

                lst[this.SelectedTab].Adapter = new TaskCustomerAdapter(this.Activity, Resource.Layout.TaskCustomerRow, items);
            }
            else
            {
                // Page 2, "Service", holds ServiceAppointment items and uses its own adapter.
                if (this.SelectedTab == 2)
                {
                    lst[this.SelectedTab].Adapter = new ServiceAppointmentAdapter(this.Activity, Resource.Layout.AppointmentRow, this.UserAppointments.ServiceAppointment);
                }
                else
                {
                    List<Appointment> items = new List<Appointment>();
                    switch (this.SelectedTab)
                    {
                        case 0:
                            items = this.UserAppointments.ScheduledAppointment;
                            break;
                        case 1:
                            items = this.UserAppointments.PastDueAppointment;
                            break;
                    }

                    if (items == null)
                    {
                        return;
                    }

                    lst[this.SelectedTab].Adapter = new AppointmentAdapter(this.Activity, Resource.Layout.AppointmentRow, items);
                }

            }
        }

        /// <summary>
        /// The cast through object lets one generic method return either Appointment or
        /// ServiceAppointment. Callers must ask for the type the current tab holds, or the cast
        /// throws. A tab outside 0 to 2 gives default(T).
        /// </summary>
        private T GetAppointment<T>(int row)
        {
            switch (this.SelectedTab)
            {
                case 0:
                    return (T)(object)this.UserAppointments.ScheduledAppointment[row];
                case 1:
                    return (T)(object)this.UserAppointments.PastDueAppointment[row];
                case 2:
                    return (T)(object)this.UserAppointments.ServiceAppointment[row];
            }
            return default(T);

        }

        /// <summary>
        /// Uses the same tab-to-list mapping as BindData. Returns null when that list is missing;
        /// otherwise row must lie within the list.
        /// </summary>
        private TaskCustomer GetTask(int row)
        {
            List<TaskCustomer> items = new List<TaskCustomer>();
            switch (this.SelectedTab)
            {
                case 0:
                    items = this.UserTasks.Alerts;
                    break;
                case 1:
                    items = this.UserTasks.New;
                    break;
                case 2:
                    items = this.UserTasks.Reply;
                    break;
                case 3:
                    items = this.UserTasks.FollowUp;
                    break;
                case 4:
                    items = this.UserTasks.Overdue;
                    break;
            }

            if (items == null)
            {
                return null;
            }

            return items[row];
        }

        /// <summary>
        /// Builds the detail fragment for the tapped row of the current tab, titles it with the
        /// selected tab's text, and pushes it.
        /// </summary>
        private void SelectRow(int row)
        {
            Fragment f = new Fragment();
            if (IsTasks)
            {
                f = new DashboardUserAlertTaskDetailFragment { Title = this.Activity.ActionBar.SelectedTab.Text, Task = GetTask(row) };
            }
            else
            {
                if (this.SelectedTab == 2)
                {
                    f = new DashboardUserServiceAppointmentDetailFragment { Appointment = GetAppointment<ServiceAppointment>(row), Title = this.Activity.ActionBar.SelectedTab.Text };
                }
                else
                {
                    f = new DashboardUserAppointmentDetailFragment { Appointment = GetAppointment<Appointment>(row), Title = this.Activity.ActionBar.SelectedTab.Text };
                }
            }

            Utils.PushFragment(FragmentManager, f, true);
        }


        /// <summary>
        /// Supplies one ListView per page, wrapped in a SwipeRefreshLayout. That layout is the page
        /// object, and IsViewFromObject and DestroyItem rely on it.
        /// </summary>
        public class MyAdapter : PagerAdapter
        {
            DashboardUserTasksFragment parent;
            public MyAdapter(DashboardUserTasksFragment parent)
            {
                this.parent = parent;
            }


            public override int Count
            {
                get
                {
                    return this.parent.IsTasks ? 5 : 3;
                }
            }


            public override bool IsViewFromObject(View view, Java.Lang.Object obj)
            {
                return view == (Android.Support.V4.Widget.SwipeRefreshLayout)obj;
            }


            public override Java.Lang.Object InstantiateItem(View container, int position)
            {
                Android.Support.V4.Widget.SwipeRefreshLayout ret =  BuildListView(position);

                this.parent.vp.AddView(ret, 0);

                // BindData fills only the list of SelectedTab, so a neighbouring page made here
                // stays empty until its tab is selected.
                parent.BindData();

                return ret;
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int p0)
            {
                return base.GetPageTitleFormatted(p0);
            }

            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
            {
                // Only removes the layout from the pager; its entries in lst and refresh remain.
                this.parent.vp.RemoveView((Android.Support.V4.Widget.SwipeRefreshLayout)obj);
            }

            private Android.Support.V4.Widget.SwipeRefreshLayout  BuildListView(int position)
            {
                var ret = new Android.Support.V4.Widget.SwipeRefreshLayout(parent.Activity);
                ret.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                ret.SetBackgroundColor(Color.White);
                var lv = new ListView(parent.Activity);
                lv.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                lv.Divider = new Android.Graphics.Drawables.ColorDrawable(Color.Rgb(192, 192, 192));
                lv.DividerHeight = 1;
                lv.Tag = position;
                lv.ItemClick += (sender, e) =>
                {
                    // e.Position is the row within this list; SelectRow resolves it against the
                    // current SelectedTab.
                    this.parent.SelectRow(e.Position);
                };
                parent.lst[position] = lv;
                parent.refresh[position] = ret;
                ret.AddView(lv);

                // A pull on any page runs LoadData(true), which reloads the whole package.
                ret.Refresh += parent.ptr_view_RefreshActivated;
                ret.SetColorScheme(new int[] { Android.Resource.Color.HoloBlueBright,
                                Android.Resource.Color.HoloGreenLight,
                                Android.Resource.Color.HoloOrangeLight,
                                Android.Resource.Color.HoloRedLight });
                return ret;
            }
        }

        public override void OnDestroyView()
        {
            // Unhooks the refresh handlers so destroyed views do not keep this fragment alive
            // through event subscriptions. refresh is null when OnCreateView returned early.
            if (this.refresh != null)
            {
                foreach (var r in this.refresh)
                {
                    if (r != null)
                    {
                        r.Refresh -= ptr_view_RefreshActivated;
                    }
                }
            }
            base.OnDestroyView();
        }

        void ptr_view_RefreshActivated(object sender, EventArgs args)
        {
            this.LoadData(true);
        }

        public void OnTabReselected(Android.App.ActionBar.Tab tab, Android.App.FragmentTransaction ft)
        {
        }

        public void OnTabSelected(Android.App.ActionBar.Tab tab, Android.App.FragmentTransaction ft)
        {
            // Removes the +10 tag offset used for appointment tabs.
            this.SelectedTab = (int)tab.Tag - (this.IsTasks ? 0 : 10);
            if (vp != null)
            {
                vp.SetCurrentItem(this.SelectedTab, false);
            }
            // Rebinding on each selection fills the newly shown page from stored data, without a
            // reload.
            BindData();
        }
        public void OnTabUnselected(Android.App.ActionBar.Tab tab, Android.App.FragmentTransaction ft)
        {
        }


    }
}
