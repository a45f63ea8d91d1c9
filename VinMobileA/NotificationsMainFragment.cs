/*
 * Shows the user's notifications in a pull-to-refresh list and opens a detail view for the tapped
 * row. LoadData fetches the list for the device token, builds the adapter and, on a dual-pane
 * layout, selects a row through ShowDetails. ShowDetails marks the item read. On phones it then
 * pushes a full-screen fragment; otherwise it swaps the contents of the detail frame, reusing the
 * email or text fragment when one of that kind is already shown. The fields notifications,
 * lastRowSelected and lastFragmentType live on the fragment rather than the view, so OnCreateView
 * can rebind cached data instead of loading again.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Support.V4.Widget;
using LorleTro.Models;
using Android.Content;
using LorleTro.Models.DashboardObjects;
using LorleTro.Common;
using XHUD;
using Utils = VinMobileA.Utils;
using Notification = LorleTro.Models.Notification;

namespace VinMobileA
{
    public class NotificationsMainFragment : Fragment
    {
        /// <summary>
        /// Records which kind of detail fragment the dual-pane frame holds. ShowDetails uses it to
        /// refresh an email or text fragment in place instead of pushing a new one.
        /// </summary>
        private enum LastFragmentType
        {
            None = -1,
            Customer = 0,
            Email = 1,
            Text = 2
        }

        ListView lstNotifications;
        List<Notification> notifications;
        SwipeRefreshLayout refresh;
        bool isDualPane;
        NotificationsAdapter notificationsAdapter;
        EmailDetailFragment emailDetail;
        TextDetailFragment textDetail;
        /// <summary>
        /// -1 means no row is selected. ShowDetails returns early when asked for the row already
        /// recorded here, so callers reset this to -1 before they force a redisplay.
        /// </summary>
        int lastRowSelected = -1;
        LastFragmentType lastFragmentType = LastFragmentType.None;

        public NotificationsMainFragment()
        {
        }

        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
        }


        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While App.BackStackClearInProgress is set, no view is built, and OnActivityCreated
            // checks the same flag so no load starts either.
            if (App.BackStackClearInProgress)
                return null;

            Utils.SetupDefaultActionBar (Activity.ActionBar, "Notifications", ActionBarNavigationMode.Standard);

            // A freshly inflated layout has an empty detail frame, so the next selection must push
            // a fragment rather than reload one that is no longer shown.
            lastFragmentType = LastFragmentType.None;
            var view = inflater.Inflate(Resource.Layout.fragment_notifications, container, false);
            refresh = view.FindViewById<SwipeRefreshLayout> (Resource.Id.refresh);
            refresh.SetColorScheme (Android.Resource.Color.HoloBlueBright, Android.Resource.Color.HoloGreenLight, Android.Resource.Color.HoloOrangeLight, Android.Resource.Color.HoloRedLight);
            // OnDestroyView removes this handler, so each view instance has it attached only once.
            refresh.Refresh += ptr_view_RefreshActivated;
            var detailView = view.FindViewById (Resource.Id.frame_notifications_detail);
            // Only a layout that contains a visible detail frame counts as dual pane; a layout
            // without the frame yields null and single-pane behaviour.
            isDualPane = detailView != null && detailView.Visibility == ViewStates.Visible;
            lstNotifications = view.FindViewById<ListView> (Resource.Id.list);

            lstNotifications.ItemClick += (sender, e) => {
                ShowDetails (e.Position);
            };
            // When notifications are already cached, for example when this view is rebuilt, the
            // list is rebound with no network call.
            if(notifications != null && notifications.Count > 0) {
                notificationsAdapter = new NotificationsAdapter (Activity, Resource.Layout.fragment_notifications_list_item, notifications);
                lstNotifications.Adapter = notificationsAdapter;
                notificationsAdapter.NotifyDataSetChanged();
                if(isDualPane) {
                    // Restores the previously selected row, or row 0. lastRowSelected is then
                    // cleared so the duplicate check in ShowDetails does not skip the call, and
                    // the old detail fragments are dropped so new ones are created for the new
                    // frame.
                    int index = lastRowSelected >= 0 ? lastRowSelected: 0;
                    lastRowSelected = -1;
                    emailDetail = null;
                    textDetail = null;
                    ShowDetails (index);
                }
            }

            return view;
        }

        async void ShowDetails (int index)
        {
            // The list position indexes the same list the adapter was built from, so the tapped
            // row and the notification match.
            Notification notification = notifications [index];
            if (!notification.HasBeenRead) {
                // The read mark is awaited before the detail opens. A failed mark only triggers
                // RestFailureCheck, and the detail is still shown.
                bool markedAsRead = await Notification.MarkNotificationAsRead (notification.AlertLogID);
                if (!markedAsRead)
                    Utils.RestFailureCheck ();
            }

            // The customer dashboard is the fallback for every notification not handled below,
            // including a lead or SMS whose reference ID is zero or less.
            var customerDash = new CustomerDashboardFragment ();
            customerDash.GlobalCustomerId = notification.GlobalCustomerID;
            if (App.IsPhone) {
                if (notification.PushNotificationAlertTypeID == LorleTro.Common.Model.Enums.NotificationType.Lead && notification.PushNotificationReferenceID > 0) {
                    if (emailDetail == null)
                        emailDetail = new EmailDetailFragment ();

                    emailDetail.AutoLeadMessageID = notification.PushNotificationReferenceID;
                    emailDetail.Title = "Lead Email Response Received";
                    emailDetail.CustomerName = notification.FirstName + " " + notification.LastName;
                    emailDetail.CustomerEmail = notification.Email;
                    Utils.PushFragment (FragmentManager, emailDetail, true);
                }
                else if (notification.PushNotificationAlertTypeID == LorleTro.Common.Model.Enums.NotificationType.Sms && notification.PushNotificationReferenceID > 0) {
                    // This local shadows the textDetail field, so the phone path always creates a
                    // new text fragment and leaves the field untouched.
                    TextDetailFragment textDetail = new TextDetailFragment ();
                    textDetail.Message = notification.Message;
                    textDetail.MessageDateTime = notification.CreatedUTC;
                    textDetail.Title = "SMS Message Received";
                    textDetail.GlobalCustomerId = notification.GlobalCustomerID;
                    Utils.PushFragment (FragmentManager, textDetail, true);
                }
                else if(notification.PushNotificationAlertTypeID == LorleTro.Common.Model.Enums.NotificationType.AutoCalling) {
                    CommonCallLogFragment logFragment = new CommonCallLogFragment ();
                    // The HUD covers two awaits in sequence, first the message content and then
                    // the customer, and is dismissed only after both return.
                    XHUD.HUD.Show ("Loading Notification", -1, MaskType.None);
                    var autoLeadMessage = await AutoLeadMessage.LoadMessageContent (notification.PushNotificationReferenceID);
                    var customer = await Customer.Load (notification.GlobalCustomerID);
                    XHUD.HUD.Dismiss ();
                    logFragment.Customer = customer;
                    logFragment.Message = autoLeadMessage;
                    // The dialed number code comes from MessageField1 of the message that was just
                    // loaded.
                    logFragment.NumberDialedCode = autoLeadMessage.MessageField1;
                    logFragment.CallType = CallType.Outgoing;
                    Utils.PushFragment (FragmentManager, logFragment, true);
                }
                else
                    Utils.PushFragment (FragmentManager, customerDash, true);
            }
            else {
                // In dual pane, tapping the row that is already selected does nothing.
                if (lastRowSelected == index)
                    return;

                // SelectedRow lets the adapter mark the chosen row; the NotifyDataSetChanged call
                // at the end redraws the list with that mark.
                lastRowSelected = notificationsAdapter.SelectedRow = index;
                if (notification.PushNotificationAlertTypeID == LorleTro.Common.Model.Enums.NotificationType.Lead && notification.PushNotificationReferenceID > 0) {
                    if (emailDetail == null)
                        emailDetail = new EmailDetailFragment ();

                    emailDetail.Title = notification.FirstName + " " + notification.LastName;
                    emailDetail.IsDualPane = true;
                    emailDetail.AutoLeadMessageID = notification.PushNotificationReferenceID;
                    emailDetail.CustomerName = notification.FirstName + " " + notification.LastName;
                    emailDetail.CustomerEmail = notification.Email;
                    // If an email fragment is already in the frame, it only reloads for the new
                    // message ID; otherwise it is pushed into the frame.
                    if (lastFragmentType == LastFragmentType.Email)
                        emailDetail.LoadMessage ();
                    else
                        Utils.PushFragment (Resource.Id.frame_notifications_detail, FragmentManager, emailDetail);
                    lastFragmentType = LastFragmentType.Email;
                } 
                else if (notification.PushNotificationAlertTypeID == LorleTro.Common.Model.Enums.NotificationType.Sms && notification.PushNotificationReferenceID > 0) {
                    if (textDetail == null)
                        textDetail = new TextDetailFragment ();
                    textDetail.GlobalCustomerId = notification.GlobalCustomerID;
                    textDetail.Message = notification.Message;
                    textDetail.MessageDateTime = notification.CreatedUTC;
                    textDetail.Title = "SMS Message Received";
                    // An existing text fragment reloads its customer in place; otherwise it is
                    // pushed into the frame.
                    if (lastFragmentType == LastFragmentType.Text)
                        textDetail.LoadCustomer ();
                    else
                        Utils.PushFragment (Resource.Id.frame_notifications_detail, FragmentManager, textDetail);
                    lastFragmentType = LastFragmentType.Text;
                }
                else if(notification.PushNotificationAlertTypeID == LorleTro.Common.Model.Enums.NotificationType.AutoCalling) {
                    CommonCallLogFragment logFragment = new CommonCallLogFragment ();
                    XHUD.HUD.Show ("Loading Notification", -1, MaskType.None);
                    var autoLeadMessage = await AutoLeadMessage.LoadMessageContent (notification.PushNotificationReferenceID);
                    var customer = await Customer.Load (notification.GlobalCustomerID);
                    XHUD.HUD.Dismiss ();
                    logFragment.Customer = customer;
                    logFragment.Message = autoLeadMessage;
                    logFragment.NumberDialedCode = autoLeadMessage.MessageField1;
                    logFragment.CallType = CallType.Outgoing;
                    Utils.PushFragment (Resource.Id.frame_notifications_detail, FragmentManager, logFragment);
                    // The call log fragment is never reused, so None makes the next email or text
                    // selection push its fragment again.
                    lastFragmentType = LastFragmentType.None;
                }    
                else {
                    // The customer dashboard is always pushed anew; setting Customer just ensures
                    // a following email or text selection pushes rather than reloads.
                    lastFragmentType = LastFragmentType.Customer;
                    customerDash.IsDualPane = true;
                    Utils.PushFragment(Resource.Id.frame_notifications_detail, FragmentManager, customerDash);
                }

                notificationsAdapter.NotifyDataSetChanged ();
            }
        }

        public override void OnResume ()
        {
            // The title and search menu are set again each time the fragment resumes.
            Activity.ActionBar.Title = "Notifications";

            ((MainActivity)App.RootActivity).ShowHideSearchMenu (true);
            base.OnResume ();
        }

        public override void OnActivityCreated (Bundle savedInstanceState)
        {
            base.OnActivityCreated (savedInstanceState);

            // Skips loading while the back stack is being cleared, as OnCreateView does.
            if (App.BackStackClearInProgress)
                return;

            //only load notifications if we don't already have them.
            if (notifications == null || notifications.Count == 0)
                LoadData (false);
        }

        async void LoadData(bool fromPullToRefresh)
        {
            // Without a device token nothing loads, and neither the HUD nor the refresh spinner is
            // started.
            if (string.IsNullOrEmpty (Global.DeviceToken))
                return;
            // A normal load shows the HUD overlay, while pull-to-refresh uses the swipe layout's
            // own spinner; the matching indicator is cleared after the await.
            if (!fromPullToRefresh)
                XHUD.HUD.Show ("Loading Data", -1, MaskType.None);
            else
                refresh.Refreshing = true;

            // The result goes into a local first, so a failed load (null) leaves the previous list
            // and adapter in place.
            List<Notification> notifications = await Notification.Load (Global.DeviceToken);
            if (!fromPullToRefresh)
                XHUD.HUD.Dismiss ();
            else if (refresh != null)
                refresh.Refreshing = false;
            if (notifications != null) {
                this.notifications = notifications;
                notificationsAdapter = new NotificationsAdapter (Activity, Resource.Layout.fragment_notifications_list_item, notifications);
                lstNotifications.Adapter = notificationsAdapter;
                if (isDualPane && notifications.Count > 0) {
                    // A pull-to-refresh selects row 0, while a normal load restores
                    // lastRowSelected or falls back to 0. Clearing lastRowSelected afterwards
                    // stops ShowDetails from treating that row as already shown.
                    int index = fromPullToRefresh ? 0: lastRowSelected >= 0 ? lastRowSelected: 0;
                    lastRowSelected = -1;
                    ShowDetails (index);
                }
            } else
                Utils.RestFailureCheck ();
        }

        public override void OnDestroyView ()
        {
            // Detaches the refresh handler so the discarded layout no longer triggers loads on
            // this fragment.
            if (refresh != null)
                refresh.Refresh -= ptr_view_RefreshActivated;
            base.OnDestroyView ();
        }

        void ptr_view_RefreshActivated (object sender, EventArgs args)
        {
            // Passing true makes LoadData use the swipe spinner and always select the first row.
            LoadData (true);
        }

    }
}
