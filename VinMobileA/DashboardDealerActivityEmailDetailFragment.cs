/*
 * Shows one customer lead email. The caller sets CustomerLeadDetail and ReportType before the view
 * is created. OnCreateView fills the header fields and renders the HTML body in a WebView; when
 * the detail is not yet fully loaded, it first fetches the body through LoadData. A reply item in
 * the options menu is visible only for the email lead report, and it builds a quoted body for
 * Utils.SendEmail. The FullLoad flag on the shared detail object links these steps: LoadData sets
 * it once content arrives, and the reply does nothing until then.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using LorleTro.Models.DashboardObjects;
using XHUD;



namespace VinMobileA
{
    public class DashboardDealerActivityEmailDetailFragment : Fragment
    {
        public DashboardDealerActivityEmailDetailFragment()
        {
        }
        public CustomerLeadDetail CustomerLeadDetail { get; set; }
        public LorleTro.Enums.DASHBOARD_REPORTS ReportType { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this call the fragment would not receive OnCreateOptionsMenu or
            // OnPrepareOptionsMenu, so the reply item would never appear.
            SetHasOptionsMenu(true);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.EmailReply, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true marks the reply item as handled, and any other item falls through to
            // the base handler.
            if (item.ItemId == Resource.Id.actionEmailReply)
            {
                OnReplySelected();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            // The reply item is inflated for every report type, but it is shown only when
            // ReportType is EMAIL_LEAD.
            menu.FindItem(Resource.Id.actionEmailReply).SetVisible(ReportType == LorleTro.Enums.DASHBOARD_REPORTS.EMAIL_LEAD);
        }

        public void OnReplySelected()
        {
            // If the body has not loaded yet, a tap on reply is silently ignored and no compose
            // screen opens.
            if (CustomerLeadDetail.FullLoad)
            {
                // The header is built from the same sender value and timestamp shown on screen,
                // and it is put in front of the message content to form the quoted reply.
                string header = Utils.CreateEmailReplyHeader(CustomerLeadDetail.MessageField3, CustomerLeadDetail.MessageTimeUTC);
                string body = header + CustomerLeadDetail.MessageContent;

                Utils.SendEmail(FragmentManager,
                                CustomerLeadDetail.GlobalCustomerID,
                                CustomerLeadDetail.AutoLeadID,
                                0L,
                                0,
                                null,
                                CustomerLeadDetail.MessageField3,
                                "Re: " + CustomerLeadDetail.MessageField1,
                                body);
                return;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // No view is built while App.BackStackClearInProgress is set, so the fragment's fields
            // are left unpopulated during a back stack clear.
            if (App.BackStackClearInProgress) return null;

            View view = inflater.Inflate(Resource.Layout.DashboardDealerActivityEmail, container, false);

            Activity.ActionBar.Title = "View Email";
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            var tvCustomerName = view.FindViewById<TextView>(Resource.Id.textCustomerName);
            tvCustomerName.Text = CustomerLeadDetail.CustomerFullName;
            // Tapping the customer name pushes that customer's dashboard, keyed by
            // GlobalCustomerID.
            tvCustomerName.Click += delegate
            {
                var fragment = new CustomerDashboardFragment();
                fragment.GlobalCustomerId = CustomerLeadDetail.GlobalCustomerID;
                Utils.PushFragment(FragmentManager, fragment, true);
            };
            view.FindViewById<TextView>(Resource.Id.textFromEmail).Text = CustomerLeadDetail.MessageField3;
            view.FindViewById<TextView>(Resource.Id.textToEmail).Text = CustomerLeadDetail.MessageField2;
            view.FindViewById<TextView>(Resource.Id.textSubject).Text = CustomerLeadDetail.MessageField1;
            // The timestamp uses DateTime's default ToString, so its format follows the current
            // culture and it is not converted to local time.
            view.FindViewById<TextView>(Resource.Id.textReceived).Text = CustomerLeadDetail.MessageTimeUTC.ToString();

            WebView webView = view.FindViewById<WebView>(Resource.Id.webViewMain);

            // Content already held is rendered directly as UTF-8 HTML with no base URL; otherwise
            // the WebView stays blank until LoadData fills it.
            if (CustomerLeadDetail.FullLoad) webView.LoadDataWithBaseURL(null, CustomerLeadDetail.MessageContent, "text/html", "UTF-8", null);
            else LoadData(webView);

            return view;
        }

        /// <summary>
        /// This runs as async void from OnCreateView, so the view is returned and shown before the
        /// content arrives, while the HUD covers the wait.
        /// </summary>
        private async void LoadData(WebView webView)
        {
            HUD.Show("Loading Data", -1, MaskType.None);
            var msg = await AutoLeadMessage.LoadMessageContent(CustomerLeadDetail.AutoLeadMessageID, CustomerLeadDetail.LeadMessageTypeID);

            HUD.Dismiss();

            if (msg != null)
            {
                // Setting FullLoad and caching the content on the shared detail object enables the
                // reply action. It also lets a later view of the same object render without
                // another request.
                CustomerLeadDetail.FullLoad = true;
                CustomerLeadDetail.MessageContent = msg.MessageContent;

                // If the full content comes back empty, the first-300 preview is used instead, so
                // the WebView still has something to show.
                if (string.IsNullOrEmpty(CustomerLeadDetail.MessageContent))
                    CustomerLeadDetail.MessageContent = CustomerLeadDetail.MessageContentFirst300;
                webView.LoadDataWithBaseURL(null, CustomerLeadDetail.MessageContent, "text/html", "UTF-8", null);
            }
            else
            {
                // A null result goes to Utils.RestFailureCheck, and the WebView is left empty.
                Utils.RestFailureCheck();
            }
        }
    }

}
