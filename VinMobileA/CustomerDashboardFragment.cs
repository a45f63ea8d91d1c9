/*
 * Shows one customer's dashboard. It fetches the customer record and, when one comes back, that
 * customer's auto lead summary, then draws a grid of image buttons, a lead status banner and one
 * row for each phone, email and the address. Each button's integer Tag holds a
 * CustomerDashboardButton value, and its sign tracks state: EnableImage makes it negative to
 * disable the button. The touch handler sends tags whose absolute value is under 10 to
 * NavigateToView and the rest to PerformAction, which push child fragments or run actions. Load
 * results are cached in fields, so a rebuilt view is redrawn without a fetch unless NeedToReload
 * is set or the customer id changed. A driver's license scanner survives recreation through the
 * saved state, and its result either goes through ConflictResolverFragment, which calls back
 * OnConflictsResolved, or is uploaded as images only.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Net;
using Newtonsoft.Json;
using LorleTro.Models;
using LorleTro.Common.Model;
using LorleTro.Common;
using LorleTro.Enums;
using VinMobileA.Views.Common;
using static LorleTro.Models.GoogleMapsGeocoder;
using VinMobileA.Modern;
using LorleTro.Common.Controller;
using Android.Runtime;
using Android.Hardware.Camera2;
using Android.Provider;
using Java.IO;
using Image = VinMobileA.Image;
using RectangleF = System.Drawing.RectangleF;
using Android.Support.V4.Widget;

namespace VinMobileA
{
    /// <summary>
    /// Implements ConflictResolverFragment.ICallbacks so the resolver pushed after a scan can hand
    /// the merged record back through OnConflictsResolved.
    /// </summary>
    public class CustomerDashboardFragment : BaseFragment, ConflictResolverFragment.ICallbacks
    {
        #region Fields and constructors

        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the scanner and OnCreate reads it
        /// back.
        /// </summary>
        private const string KeyScanner = "vinmobile:scanner";
        /// <summary>
        /// Created or restored in OnCreate. Its ScanComplete and ScanFailure events are subscribed
        /// there and removed in OnDestroy.
        /// </summary>
        private DriversLicenseScanner scanner;

        CustomerDashboardController controller = new CustomerDashboardController();
        /// <summary>
        /// Set by whoever opens the dashboard. OnCreateView compares it with
        /// Customer.GlobalCustomerID to decide whether the cached data still belongs to this
        /// customer.
        /// </summary>
        public int GlobalCustomerId;
        public string LeadStatusTypeName;
        /// <summary>
        /// Starts as an empty Customer so DisplayCustomer and HasAutoLead can run before any load
        /// has finished.
        /// </summary>
        public Customer Customer = new Customer();
        private AutoLeadSummary lead;
        /// <summary>
        /// These capability flags are copied from the CustomerDashboard model in LoadData. They all
        /// become false when the load returns null, which disables the matching buttons.
        /// </summary>
        private bool hasSaleInfo;
        private bool hasVehicleInfo;
        private bool hasAppointments;
        private bool hasTasks;
        private bool canSendEmail;
        private bool canCreateAppointments;
        private bool canCreateCallLog;

        /// <summary>
        /// Forces a fetch the next time OnCreateView runs. OnCreateView clears it afterwards, and
        /// so does each button action before leaving.
        /// </summary>
        public bool NeedToReload;

        public bool IsDualPane;
        View view;
        
        /// <summary>
        /// Local answer for HasOpenVisit after a visit is started here, used so the lead summary
        /// need not be reloaded. LoadData resets it to null so server data wins again.
        /// </summary>
        bool? hasOpenVisitOverride = null;

        /// <summary>
        /// -1 means the count is unknown because the load failed, and the label then shows "?".
        /// </summary>
        int attachmentCount = 0;
        LayoutInflater inflater;
        LinearLayout layout;
        SlidingDrawer slidingDrawer;
        /// <summary>
        /// Parallel to imageViews: index i of buttonIds gives the view stored at imageViews[i].
        /// DisplayCustomer addresses buttons by these indexes, so the order of the ids must not
        /// change.
        /// </summary>
        int[] buttonIds;
        /// <summary>
        /// Holds 19 slots, one per entry in buttonIds. An extra id would overflow this array.
        /// </summary>
        ImageView[] imageViews = new ImageView[19];
        /// <summary>
        /// Shared by every button: they record a single press at a time, set on Down, checked on
        /// Move and Up.
        /// </summary>
        bool cancelButtonTouch = false;
        RectangleF rect;
        TextView imgReactivate;
        SwipeRefreshLayout refresh;
        LinearLayout layoutSendText;
        #endregion
        /// <summary>
        /// Kept from OnScanComplete until OnConflictsResolved uploads them with the merged record
        /// and then nulls them.
        /// </summary>
        private byte[] backImage, frontImage, faceImage; //used for scanned info
        private IdentificationCard card;
        #region Properties

        /// <summary>
        /// True only for a loaded customer with a lead id whose lead type is not one of the three
        /// excluded types. Nearly every lead-related button and the reactivate text depend on it.
        /// </summary>
        bool HasAutoLead => Customer != null 
                                                 && Customer.AutoLeadId > 0
                                                 && Customer.LeadTypeId != LEAD_TYPE.UpgradeDealer //5
                                                 && Customer.LeadTypeId != LEAD_TYPE.AddNewCar //6
                                                 && Customer.LeadTypeId != LEAD_TYPE.AddNewCarService; //8

        public int AttachmentCount
        {
            get { return attachmentCount; }
            // Storing the count alone leaves the label stale. The label is also refreshed when a
            // view exists, and is skipped while the fragment has no view.
            set
            {
                attachmentCount = value;
                if (View != null)
                    UpdateAttachmentsButton(View);
            }
        }

        #endregion
        #region inherited functions--oncreate, onresume, onsavedinstance.  Refactored

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // After recreation the parcelled scanner is reused rather than replaced, so its state
            // carries across the rebuild.
            if (savedInstanceState != null)
            {
                scanner = (DriversLicenseScanner)savedInstanceState.GetParcelable(KeyScanner);
            }
            else
            {
                scanner = new DriversLicenseScanner();
            }

            // Subscribed on every OnCreate because a restored scanner arrives without handlers.
            scanner.ScanComplete += OnScanComplete;
            scanner.ScanFailure += OnScanFailure;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While the back stack is being cleared no view is built, and the remaining code does
            // not run.
            if (App.BackStackClearInProgress) return null;

            // The title is left empty in dual pane. DisplayCustomer later puts the customer's name
            // in the action bar instead.
            view = Init(inflater, container, Resource.Layout.CustomerDashboard, IsDualPane ? string.Empty : "Customer Dashboard", ActionBarNavigationMode.Standard, false);
            
            refresh = view.FindViewById<SwipeRefreshLayout>(Resource.Id.salesLeadDetailSummarySwipeRefreshWidget);
            refresh.SetColorScheme(Android.Resource.Color.HoloBlueBright, Android.Resource.Color.HoloGreenLight, Android.Resource.Color.HoloOrangeLight, Android.Resource.Color.HoloRedLight);
            // Pull-to-refresh reloads with fromPullToRefresh true, so the swipe spinner shows
            // progress instead of the HUD.
            refresh.Refresh += ptr_view_RefreshActivated;

            // Kept because DisplayCustomer and the row renderers inflate contact rows later,
            // outside this method.
            this.inflater = inflater;
            layout = view.FindViewById<LinearLayout>(Resource.Id.customerDashboard_PanelA);
            slidingDrawer = view.FindViewById<SlidingDrawer>(Resource.Id.customerDashboard_PanelB);

            buttonIds = new int[] { Resource.Id.customerDashboardBtnLead, Resource.Id.customerDashboardBtnSale, Resource.Id.customerDashboardBtnVehicleInfo, 
                            Resource.Id.customerDashboardBtnTradeIn,Resource.Id.customerDashboardBtnAppts, Resource.Id.customerDashboardBtnNotes,Resource.Id.customerDashboardBtnTasks, 
                            Resource.Id.customerDashboardBtnSendText,Resource.Id.customerDashboardBtnShowroom,Resource.Id.customerDashboardBtnCallLog,
                            Resource.Id.customerDashboardBtnNewAppt,Resource.Id.customerDashboardBtnNewTask,Resource.Id.customerDashboardBtnAddNote,
                            Resource.Id.customerDashboardBtnAdd,Resource.Id.customerDashboardBtnReactivate,Resource.Id.customerDashboardBtnEdit,
                            Resource.Id.customerDashboardBtnScanDLID,Resource.Id.customerDashboardBtnInsuranceCard, Resource.Id.customerDashboardBtnAttachments};
            // Looks up every button and wires one touch handler to it. This must happen before
            // LoadData or DisplayCustomer, which read imageViews.
            for (var i = 0; i < buttonIds.Length; i++)
            {
                imageViews[i] = view.FindViewById<ImageView>(buttonIds[i]);
                HandleAction(imageViews[i], (tag) => {
                    // Dispatch by the absolute tag. Tags 0 to 6 navigate and 10 to 21 run actions.
                    // A disabled button keeps the negative tag: disabled Sale Info arrives as -1
                    // and matches no NavigateToView case, and disabled Call Log arrives as -12 and
                    // matches no PerformAction case.
                    if (Math.Abs(tag) < 10)
                        NavigateToView(tag);
                    else PerformAction(tag);
                });
            }
            layoutSendText = view.FindViewById<LinearLayout>(Resource.Id.customerDashboardBtnSendTextLayout);
            // The Send Text button and its container are hidden entirely when SMS is off for the
            // app.
            layoutSendText.Visibility = Global.SMSEnabled ? ViewStates.Visible : ViewStates.Gone;
            imgReactivate = view.FindViewById<TextView>(Resource.Id.customerDashboard_ReacivateBtn);
            // The banner button reactivates an existing lead or opens the add-lead screen,
            // depending on HasAutoLead.
            imgReactivate.Click += (object sender, EventArgs e) => ReactivateLead();
            // A new customer id or an explicit reload request fetches again. Otherwise the fields
            // from the last load are redrawn on the new view.
            if (NeedToReload || GlobalCustomerId != Customer.GlobalCustomerID)
            {
                LoadData(false);
            }
            else
            {
                DisplayCustomer(view);
            }

            // A face image from a scan is not part of the cached data, so it is applied again
            // whenever the view is rebuilt.
            if (faceImage != null)
            {
                var drawable = new BitmapDrawable(BitmapUtil.GetLargeBitmap(faceImage));
                var imgPortrait = view.FindViewById<ImageView>(Resource.Id.bizCardCaptureImgPortrait);
                imgPortrait.SetImageDrawable(drawable);
            }

            // Cleared only after the decision above, so one request causes exactly one reload.
            NeedToReload = false;

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Runs once View is set, so the banner can be written even when OnCreateView skipped
            // DisplayCustomer for a pending load.
            UpdateLeadStatus();

        }
        public override void OnResume()
        {
            ((MainActivity)App.RootActivity).ShowHideSearchMenu(true);
            Activity.ActionBar.Title = "Customer Dashboard";
            base.OnResume();
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Parcels the scanner so OnCreate can restore it instead of building a new one.
            outState.PutParcelable(KeyScanner, scanner);
        }

	    #endregion
        #region idk, carryover, min redesign


        /// <summary>
        /// Loads the lead and populates Lead variable and selects the Lead by default
        /// </summary>
        /// <param name="fromPullToRefresh"></param>
        async void LoadData(bool fromPullToRefresh)
        {
            // Removes the old contact rows first, so a reload never stacks duplicate phone, email
            // or address rows.
            ClearCustomerViews();

            // A normal load blocks the screen with the HUD, while pull-to-refresh only toggles the
            // spinner. The same choice is undone after the await.
            if (!fromPullToRefresh)
                XHUD.HUD.Show("Loading Customer");
            else if (refresh != null)
                refresh.Refreshing = true;

            var model = await CustomerDashboard.Load(GlobalCustomerId);

            if (!fromPullToRefresh)
                XHUD.HUD.Dismiss();
            else if (refresh != null)
                refresh.Refreshing = false;

            // Remembers a failed fetch so the failure check runs only after whatever could be
            // drawn has been drawn.
            var fail = model == null;

            // Drops any locally assumed visit state, because the freshly loaded lead summary is
            // authoritative.
            hasOpenVisitOverride = null;

            // A missing model or customer falls back to an empty Customer. Its GlobalCustomerID is
            // then not positive, so DisplayCustomer disables every button except index 14.
            if (model == null || model.Customer == null)
            {
                Customer = new Customer();
            }
            else
            {
                Customer = model.Customer;
            }

            hasSaleInfo = model != null && model.HasSaleInfo;
            hasVehicleInfo = model != null && model.HasVehicleInfo;
            hasAppointments = model != null && model.AppointmentCount > 0;
            hasTasks = model != null && model.TaskCount > 0;
            canSendEmail = model != null && model.CanSendEmail;
            canCreateAppointments = model != null && model.CanCreateAppointment;
            canCreateCallLog = model != null && model.CanCreateCallLog;
            // Written to the field directly rather than through AttachmentCount, because
            // DisplayCustomer refreshes the label itself below.
            attachmentCount = model != null ? model.AttachmentCount : -1;

            if (model != null && model.Customer != null) {
                // The lead summary is fetched by the customer's AutoLeadId. A null result also
                // counts as a failure and leaves lead null, which disables the showroom button.
                lead = await AutoLeadSummary.Load(model.Customer.AutoLeadId);
                fail = fail || lead == null;
            }

            // The fragment may have lost its view during the awaits. Drawing is then skipped, and
            // the data waits in the fields for the next OnCreateView.
            if (View != null)
            {
                DisplayCustomer(View);
                await LoadPortrait(View);
            }

            if (fail)
            {
                Utils.RestFailureCheck();
            }
        }

        async Task LoadPortrait(View v)
        {            
            // Builds the face image URL from the configured CRM base URL and the customer id, for
            // example "{base}Customers/Identification/FaceImage/?id=42".
            var targetUri = string.Format("{0}Customers/Identification/FaceImage/?id={1}", Global.BaseCRMUrl, GlobalCustomerId);
            var drawable = await Image.RequestDrawableAsync(targetUri, true);

            var imgPortrait = v.FindViewById<ImageView>(Resource.Id.bizCardCaptureImgPortrait);
            // The portrait is replaced with whatever drawable came back, overwriting a scanned
            // face shown earlier.
            imgPortrait.SetImageDrawable(drawable);
            
        }

        async void ReactivateLead()
        {
            // With an existing lead, the lead is reactivated on the server. Without one, the
            // add-lead screen opens instead.
            if (HasAutoLead)
            {
                XHUD.HUD.Show("Reactivating...");
                bool success = await AutoLeads.Reactivate(Customer.AutoLeadId, Customer.GlobalCustomerID);
                XHUD.HUD.Dismiss();

                if (!success)
                {
                    Utils.RestFailureCheck();
                }
                else
                {
                    // On success the status name is updated locally and the banner is redrawn, so
                    // no reload is needed. The hidden button stays hidden until the next
                    // DisplayCustomer.
                    Customer.LeadStatusTypeName = "Active";
                    UpdateLeadStatus();
                    imgReactivate.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                await AddNewLead();
            }      
        }

        #endregion
        #region updated carryover ui functions


        void ClearCustomerViews()
        {
            // Keeps the first child of the panel and removes everything after it. Contact rows are
            // appended after that child, so this removes exactly them.
            layout.RemoveViews(1, layout.ChildCount - 1);
        }

        void DisplayCustomer(View v)
        {
            // Every button is enabled first, and the rules below then only switch some off.
            // Indexes follow buttonIds: 0 lead, 1 sale, 2 vehicle, 3 trade-in, 4 appointments, 6
            // tasks, 7 send text, 8 showroom, 9 call log, 10 new appointment, 11 new task, 12
            // note, 13 add, 14 reactivate, 16 scanner.
            for (var i = 0; i < imageViews.Length; i++)
            {
                EnableImage(imageViews[i], true);
            }

            if (Global.SMSEnabled)
            {
                //Update send message image
                int image = Resource.Drawable.customerDashboard_sendTextIcon_Unknown;
                // Picks the icon from the tri-state opt-in: no value shows not-opted-in, true
                // shows opted-in, false keeps the unknown icon. Texting is enabled only with a
                // cell number and an opt-in of true.
                if (!Customer.SmsOptinStatus.HasValue)
                    image = Resource.Drawable.customerDashboard_sendTextIcon_NotOptedIn;
                else if (Customer.SmsOptinStatus.Value)
                    image = Resource.Drawable.customerDashboard_sendTextIcon_OptedIn;
                imageViews[7].SetImageResource(image);
                EnableImage(imageViews[7], !String.IsNullOrEmpty(Customer.CellPhone) && (Customer.SmsOptinStatus ?? false));
            }

            EnableImage(imageViews[0], HasAutoLead);

            EnableImage(imageViews[1], HasAutoLead && hasSaleInfo);
            EnableImage(imageViews[2], hasVehicleInfo);
            EnableImage(imageViews[3], HasAutoLead);
            EnableImage(imageViews[4], hasAppointments);
            EnableImage(imageViews[6], hasTasks);

            EnableImage(imageViews[8], HasAutoLead);
            EnableImage(imageViews[9], HasAutoLead && canCreateCallLog);
            EnableImage(imageViews[10], HasAutoLead && canCreateAppointments);
            EnableImage(imageViews[11], HasAutoLead);
            EnableImage(imageViews[12], HasAutoLead);
            EnableImage(imageViews[13], HasAutoLead);

            // Reactivate stays usable when there is no lead (it then adds one) or the lead is not
            // Active.
            EnableImage(imageViews[14], !HasAutoLead || Customer.LeadStatusTypeName != "Active");

            EnableImage(imageViews[16], Global.DLScannerEnabled);

            // With no real customer id everything is disabled except index 14, so a lead can still
            // be added.
            if (Customer == null || Customer.GlobalCustomerID <= 0)
            {
                for (var i = 0; i < imageViews.Length; i++)
                {
                    if (i != 14)
                        EnableImage(imageViews[i], false);
                }
            }

            ((View)imageViews[2].Parent).Visibility = Customer.LeadStatus == LeadStatusType.Active ? ViewStates.Gone : ViewStates.Visible;
            ((View)imageViews[13].Parent).Visibility = Customer.LeadStatus == LeadStatusType.Active ? ViewStates.Gone : ViewStates.Visible;

            ((View)imageViews[16].Parent).Visibility = Global.DLScannerEnabled ? ViewStates.Visible : ViewStates.Gone;

            ((View)imageViews[17].Parent).Visibility = Global.InsuranceCardEnabled ? ViewStates.Visible : ViewStates.Gone;

            ((View)imageViews[18].Parent.Parent).Visibility = Global.AttachmentsEnabled ? ViewStates.Visible : ViewStates.Gone;

            // In dual pane the action bar shows the customer's name in place of the empty title
            // set in OnCreateView.
            if (IsDualPane)
                Activity.ActionBar.Title = Customer.FirstName + " " + Customer.LastName; 

            //Setting the Customer Name
            var fullName = Customer.FirstName + " " + Customer.LastName;
            // Reads the name label through the view field set in OnCreateView, not through the
            // parameter.
            view.FindViewById<TextView>(Resource.Id.customerDashboardName).Text = fullName;

            imgReactivate.Text = HasAutoLead ? "Reactivate" : "Add New Lead";
            // The banner button shows for a missing, Lost or Bad lead. Otherwise it is made
            // Invisible, so it still takes up its space.
            imgReactivate.Visibility = (!HasAutoLead || Customer.LeadStatusTypeName == "Lost" || Customer.LeadStatusTypeName == "Bad")
                                                                ? ViewStates.Visible : ViewStates.Invisible;

            //Creating buttons for people's info. 

            if (!string.IsNullOrEmpty(Customer.CellPhone))
            {
                // Rows are appended in the fixed order cell, home, work, email, alt. email,
                // address, and only for non-empty values.
                RenderPhoneButton("cell", Customer.PhoneNumberType.Cell);
            }

            if (!string.IsNullOrEmpty(Customer.EvePhone))
            {
                RenderPhoneButton("home", Customer.PhoneNumberType.Home);
            }

            if (!string.IsNullOrEmpty(Customer.DayPhone))
            {
                RenderPhoneButton("work", Customer.PhoneNumberType.Work);
            }

            if (!string.IsNullOrEmpty(Customer.Email))
            {
                RenderEmailButton("email", Customer.Email);
            }

            if (!string.IsNullOrEmpty(Customer.EmailAlt))
            {
                RenderEmailButton("alt. email", Customer.EmailAlt);
            }

            // Address, city, state and zip are joined into one multi-line string. For example "1
            // Main St", "Springfield", "IL" and "62701" give "1 Main St\r\nSpringfield, IL 62701".
            // The zip is appended only when something came before it, so a zip alone produces no
            // row.
            var destination = Customer.Address;

            if (!string.IsNullOrEmpty(Customer.Address))
            {
                if ((!string.IsNullOrEmpty(Customer.City)) || (!string.IsNullOrEmpty(Customer.State)) || (!string.IsNullOrEmpty(Customer.PostalCode)))
                    destination += "\r\n";
            }

            destination += (!string.IsNullOrEmpty(Customer.City) ? Customer.City + ", " : string.Empty) + Customer.State;

            if (destination != string.Empty)
            {
                destination = destination + " " + Customer.PostalCode;
            }

            // The address row opens the map screen with this text and the customer's name as the
            // marker title.
            if(!string.IsNullOrEmpty(destination))
            {
                View viewAddr = inflater.Inflate(Resource.Layout.CustomerDashboardCell, null);
                (viewAddr.FindViewById<TextView>(Resource.Id.customerDashboardTextPrefix)).Text = destination;

                layout.AddView(viewAddr);

                viewAddr.FindViewById<TextView>(Resource.Id.customerDashboardTextPrefix).Click += (object sender, EventArgs e) => {
                    
                    // The map needs Google Play services. Without them the tap does nothing.
                    if (!Utils.IsGooglePlayServiceAvailable())
                        return;

                    var intent = new Intent(Activity, typeof (MapActivity));
                    intent.PutExtra("Address", destination);
                    intent.PutExtra("MarkerTitle", Customer.FirstName + " " + Customer.LastName);
                    StartActivity(intent);
                };
            }

           // These run after the contact rows are built. UpdateShowroomButton also overrides the
           // showroom enable state set above.
           UpdateAttachmentsButton(v);
           UpdateShowroomButton(v);
           UpdateLeadStatus();

            slidingDrawer.AnimateOpen();
        }
        
        /// <summary>
        /// An override set after starting a visit wins. Otherwise a visit is open when any of the
        /// lead's showroom visits has no VisitResultID. Both properties read lead, so callers check
        /// lead for null first.
        /// </summary>
        bool HasOpenVisit=> hasOpenVisitOverride != null 
            ? hasOpenVisitOverride.Value : lead.ShowroomVisits != null
                                           && lead.ShowroomVisits.Any(v => v.VisitResultID == null);
        /// <summary>
        /// True if a visit is open or the lead has any showroom visits at all. It selects the
        /// "Start BeBack" label.
        /// </summary>
        bool HasAnyVisit => HasOpenVisit || lead.ShowroomVisits != null && lead.ShowroomVisits.Count > 0;

        void UpdateAttachmentsButton(View v)
        {
            v.FindViewById<TextView>(Resource.Id.customerDashboard_AttachmentsCountLabel).Text = attachmentCount == -1 ? "?" : attachmentCount.ToString();
        }

        /// <summary>
        /// Sets the showroom icon, enable state and label from the lead's visits. An open visit
        /// shows the active icon, disables the button and reads "Active Visit"; any earlier visit
        /// reads "Start BeBack"; none reads "Start Visit".
        /// </summary>
        void UpdateShowroomButton(View v) 
        {
            var showroomLabel = v.FindViewById<TextView>(Resource.Id.customerDashboardShowroomBtnLbl);

            // No lead summary means visit state is unknown, so the button is just disabled and the
            // label left as it was.
            if (lead == null)
            {
                EnableImage(imageViews[8], false);
                return;
            }

            var open = HasOpenVisit;
            var any = HasAnyVisit;

            imageViews[8].SetImageResource(open ? Resource.Drawable.customerDashboardShowRoomIconActiveVisit
                                                                                           : Resource.Drawable.customerDashboardShowRoomIcon);
            EnableImage(imageViews[8], !open);

            if (open)
            {
                showroomLabel.Text = "Active Visit";
            }
            else if (any)
            {
                showroomLabel.Text = "Start BeBack";
            }
            else
            {
                showroomLabel.Text = "Start Visit";
            }
        }

        /// <summary>
        /// Writes the banner text and color. A lead shows "status - type - MM/dd/yy" colored by
        /// LeadStatus (Planned green, Lost or Bad red, Active blue, anything else gray). No lead
        /// shows a red "No leads exist" message.
        /// </summary>
        void UpdateLeadStatus()
        {
            string status;
            Color color;
            if (Customer != null && HasAutoLead)
            {
                status = string.Format("{0} - {1} - {2:MM/dd/yy}", Customer.LeadStatusTypeName, Customer.LeadTypeName, Customer.LeadCreatedDate);


                switch (Customer.LeadStatus)
                {
                    case LeadStatusType.Planned:
                        color = Color.Rgb(113, 209, 0);
                        break;
                    case LeadStatusType.Lost:
                    case LeadStatusType.Bad:
                        color = Color.Rgb(212, 0, 0);
                        break;
                    case LeadStatusType.Active:
                        color = Color.Rgb(0, 128, 212);
                        break;
                    default:
                        color = Color.Rgb(64, 64, 64);
                        break;
                }
            }
            else
            {
                status = "No leads exist for this customer";
                color = Color.Rgb(212, 0, 0);
            }

            // Safe to call before the view exists: the text and color are computed and then
            // dropped until the next call.
            if (View != null)
            {
                var leadStatusLabel = View.FindViewById<TextView>(Resource.Id.customerDashboard_leadStatusLabel);
                leadStatusLabel.Text = status; 
                leadStatusLabel.SetBackgroundColor(color);
            }
        }

        /// <summary>
        /// Builds the detail fragment for tags 0 to 6, passing the lead or customer id it needs.
        /// Any other value, including a negative tag from a disabled button, leaves fragment null
        /// and nothing is pushed.
        /// </summary>
        void NavigateToView(int viewId)
        {
            Android.App.Fragment fragment = null;
            switch (viewId)
            {
                //Lead Information
                case (int)CustomerDashboardButton.LeadInfo:
                    fragment = new CustomerDashboardLeadInfoFragment {
                        AutoLeadId = Customer.AutoLeadId
                    };
                    break;
                //Sales Information
                case (int)CustomerDashboardButton.SaleInfo:
                    fragment = new CustomerDashboardSalesInfoFragment {
                        AutoLeadId = Customer.AutoLeadId,
                        CustomerFullName = Customer.FirstName + " " + Customer.LastName
                    };
                    break;
                //Vehicle Info
                case (int)CustomerDashboardButton.VehicleInfo:
                    fragment = new InventoryDetailsFragment {
                        Vehicle = null,
                        AutoLeadId = Customer.AutoLeadId
                    };
                    break;
                //Trade-In Information
                case (int)CustomerDashboardButton.TradeIn:
                    fragment = new CustomerDashboardTradeinInfoFragment {
                        AutoLeadId = Customer.AutoLeadId,
                        CustomerFullName = Customer.FirstName + " " + Customer.LastName
                    };
                                        break;
                //Appointments
                case (int)CustomerDashboardButton.Appointments:
                    fragment = new CustomerDashboardAppointmentsFragment {
                        GlobalCustomerId = GlobalCustomerId
                    };
                    break;
                //Notes and History
                case (int)CustomerDashboardButton.NotesAndHistory:
                    fragment = new CustomerDashboardNotesAndHistoryFragment {
                        GlobalCustomerId = GlobalCustomerId,
                        Customer = Customer
                    };
                    break;
                //Tasks
                case (int)CustomerDashboardButton.Tasks:
                    fragment = new CustomerDashboardTasksFragment() {
                        GlobalCustomerId = GlobalCustomerId,
                        Customer = Customer                        
                    };
                    break;

            }
            if (fragment != null)
            {
                Utils.PushFragment(FragmentManager, fragment, true);
            }
        }
        #endregion
        #region updated/new buttonish functions


        /// <summary>
        /// Runs tags 10 and up. Most cases push a child fragment onto the back stack, and several
        /// pass this dashboard so that screen can refer back to it.
        /// </summary>
        async void PerformAction(int viewId)
        {
            // Cleared before leaving, so returning rebuilds from cached fields unless something
            // sets the flag again before OnCreateView.
            NeedToReload = false;
            switch (viewId)
            {
                //Send Text
                case (int)CustomerDashboardButton.SendText:
                    var textReply = new TextReplyFragment();
                    textReply.Customer = Customer;

                    Utils.PushFragment(FragmentManager, textReply, true);
                    break;
                //Come Back
                case (int)CustomerDashboardButton.StartVisit:
                // The negative tag is also accepted, because UpdateShowroomButton disables the
                // button while a visit is open. Such a press still lands here and shows the
                // "already exists" toast.
                case -(int)CustomerDashboardButton.StartVisit:
                    // Nothing to check before the lead summary has loaded.
                    if (lead == null)
                        break;
                    var showRoomVisit = HasOpenVisit;

                    // Lost or Bad leads are refused before the open-visit check.
                    if (Customer.LeadStatusTypeName == "Lost" || Customer.LeadStatusTypeName == "Bad")
                    {
                        Toast.MakeText(Activity, "Cannot create visit for a Lost or Bad lead", ToastLength.Long).Show();
                    }
                    else if (showRoomVisit)
                    {
                        Toast.MakeText(Activity, "An open showroom visit already exists", ToastLength.Long).Show();
                    }
                    else
                    {
                        XHUD.HUD.Show("Visiting...");

                        // This branch is reached only when showRoomVisit is false, so OnShowRoom
                        // is sent as true.
                        var save = new AutoLeadSave
                        {
                            AutoLeadID = lead.AutoLeadID,
                            OnShowRoom = !showRoomVisit
                        };

                        var success = await AutoLeadSave.Save(save);

                        if (success)
                        {
                            // HasOpenVisit was false here, so the override becomes true. The
                            // button then shows an active visit without reloading the lead.
                            hasOpenVisitOverride = !HasOpenVisit;
                            if (View != null)
                                UpdateShowroomButton(View);
                        }
                        else
                        {
                            Utils.RestFailureCheck();
                        }

                        XHUD.HUD.Dismiss();
                    }

                    break;
                //Check Attachments
                case (int)CustomerDashboardButton.Attachments:
                    // Sends the dealer and customer ids to the attachments screen.
                    OnAttachmentsClick();
                    break;
                //Add a Call Log
                case (int)CustomerDashboardButton.CallLog:

                    var frag = new CommonCallLogFragment();
                    frag.Customer = Customer;
                    frag.CustomerDashboard = this;

                    Utils.PushFragment(FragmentManager, frag, true);
                    break;
                //New Appointment
                case (int)CustomerDashboardButton.NewAppointment:
                    var newAppointment = new NewAppointmentFragment();
                    newAppointment.AutoLeadID = Customer.AutoLeadId;
                    // Managers and admins create appointments that are not user appointments;
                    // everyone else creates user appointments.
                    newAppointment.UserAppointment = Global.IsManagerOrAdmin ? false : true;
                    newAppointment.GlobalCustomerId = GlobalCustomerId;
                    newAppointment.SalesRepName = Customer.SalesRepFirstName + " " + Customer.SalesRepLastName;
                    newAppointment.CustomerDashboard = this;

                    Utils.PushFragment(FragmentManager, newAppointment, true);
                    break;
                //Add Task
                case (int)CustomerDashboardButton.NewTask:
                    var newTask = new AddTaskFragment();
                    newTask.GlobalCustomerId = GlobalCustomerId;
                    newTask.CustomerDashboard = this;

                    Utils.PushFragment(FragmentManager, newTask, true);
                    break;
                //Add Note
                case (int)CustomerDashboardButton.AddNote:
                    var newNote = new AddNoteFragment();
                    newNote.AutoLeadID = Customer.AutoLeadId;
                    newNote.CustomerDashboard = this;

                    Utils.PushFragment(FragmentManager, newNote, true);
                    break;
                //Add Inventory
                case (int)CustomerDashboardButton.AddInventory:
                    var inventory = new InventoryMainFragment();
                    inventory.VehicleViewType = InventoryDetailsFragment.VehicleDetailsType.AddById;
                    inventory.CustomerFullName = Customer.FirstName + " " + Customer.LastName;
                    inventory.AutoLeadId = Customer.AutoLeadId;
                    Utils.PushFragment(FragmentManager, inventory, true);
                    break;
                //Add Lead
                case (int)CustomerDashboardButton.AddLead:
                    await AddNewLead();
                    break;
                //Edit Customer
                case (int)CustomerDashboardButton.EditCustomer:
                    // Edit, new task, note and call log screens all receive this dashboard through
                    // their CustomerDashboard property.
                    var editCustomer = EditCustomerFragment.NewInstance();
                    editCustomer.GlobalCustomerID = GlobalCustomerId;
                    editCustomer.CustomerDashboard = this;

                    Utils.PushFragment(FragmentManager, editCustomer, true); 
                    break;
                //open scanner
                case (int)CustomerDashboardButton.ScanDLID:
                    ShowScanner();
                    break;
                case (int)CustomerDashboardButton.InsuranceCard:
                    // The insurance card screen is built from the customer id alone.
                    Utils.PushFragment(FragmentManager, InsuranceCardFragment.NewInstance(GlobalCustomerId), true);
                    break;
                

            }
        }

        void OnAttachmentsClick()
        {
            var fragment = AttachmentsFragment.NewInstance(Global.DealerId, GlobalCustomerId);
            // Registers this fragment as the target with request code 0, so the attachments screen
            // can reach it.
            fragment.SetTargetFragment(this, 0);
            Utils.PushFragment(FragmentManager, fragment, true);
        }

        /// <summary>
        /// Appends one phone row. The icon calls the number only when calling is allowed; otherwise
        /// the row is grayed and the icon disabled.
        /// </summary>
        void RenderPhoneButton(string prefix, Customer.PhoneNumberType type)
        {
            var phoneNumber = Customer.GetPhoneNumber(type);
            View v = inflater.Inflate(Resource.Layout.CustomerDashboardPhone, null);
            // Rows are the screen width minus 20 dp wide and 46 dp tall. At density 2 on a 1080 px
            // wide screen that is 1040 by 92 px.
            v.LayoutParameters = new ViewGroup.LayoutParams(Resources.DisplayMetrics.WidthPixels - (int)(20*Resources.DisplayMetrics.Density) , (int)(46 * Resources.DisplayMetrics.Density));
            var imgIcon = v.FindViewById<ImageView>(Resource.Id.customerDashboardImagePhone);
            v.FindViewById<TextView>(Resource.Id.customerDashboardTextPrefix).Text = prefix;
            v.FindViewById<TextView>(Resource.Id.customerDashboardTextContact).Text = " " + LorleTro.Common.Utils.FormatPhone(phoneNumber);
            layout.AddView(v);

            // Calling needs the customer not marked do-not-call and either device telephony or
            // call tracking enabled.
            if (Customer.DoNotCall == false && (App.HasTelephony || Global.CallTrackingEnabled))
            {
                imgIcon.Touch += (sender, e) => HandleTouch(imgIcon, e, tag => Utils.CallPhone(Customer, type));
            }
            else
            {
                // Gives the icon a parseable tag, because EnableImage parses Tag and would fail on
                // an icon without one. It becomes -1, so pressing it shows no highlight.
                imgIcon.Tag = 1;
                v.FindViewById<TextView>(Resource.Id.customerDashboardTextContact).SetTextColor(Color.Rgb(160, 160, 160));
                EnableImage(imgIcon, false);
            }
        }

        /// <summary>
        /// Appends one email row built from the same layout as phone rows, with the email icon.
        /// </summary>
        void RenderEmailButton(string prefix, string email)
        {
            View v = inflater.Inflate(Resource.Layout.CustomerDashboardPhone, null);
            v.LayoutParameters = new ViewGroup.LayoutParams(Resources.DisplayMetrics.WidthPixels - (int)(20*Resources.DisplayMetrics.Density), (int)(46 * Resources.DisplayMetrics.Density));
            var imageIcon = v.FindViewById<ImageView>(Resource.Id.customerDashboardImagePhone);
            imageIcon.SetImageResource(Resource.Drawable.customerDashboardEmailIcon);
            // The email icon always gets tag 1, which EnableImage needs to parse before it can
            // disable the icon.
            imageIcon.Tag = 1;
            v.FindViewById<TextView>(Resource.Id.customerDashboardTextPrefix).Text = prefix;
                
            v.FindViewById<TextView>(Resource.Id.customerDashboardTextContact).Text = " " + email;

            layout.AddView(v);

            // Email opens only when the customer allows email and a lead exists, since the send
            // call takes the lead id.
            if (Customer.DoNotEmail == false && HasAutoLead)
            {
                imageIcon.Touch += (sender, e) => HandleTouch(imageIcon, e, tag =>
                    Utils.SendEmail(FragmentManager, Customer.GlobalCustomerID, Customer.AutoLeadId, -1, 0,
                        Customer.FirstName + " " + Customer.LastName, email));
            }
            else
            {
                v.FindViewById<TextView>(Resource.Id.customerDashboardTextContact).SetTextColor(Color.Rgb(160, 160, 160));
                EnableImage(imageIcon, false);
            }

        }

                
        /// <summary>
        /// Wraps HandleTouch for dashboard buttons so the callback receives the button's current
        /// tag, including its sign.
        /// </summary>
        void HandleAction(ImageView v, Action<int> cb)
        {
            v.Touch += (sender, e) => {
                var tag = int.Parse(v.Tag.ToString());
                HandleTouch(v, e, cb);
            };
        }

        /// <summary>
        /// Turns raw touch events into a tap. Down highlights and records the bounds, a Move
        /// outside them cancels, and Up runs the callback unless cancelled. A null tag is treated
        /// as 0.
        /// </summary>
        void HandleTouch(ImageView v, View.TouchEventArgs e, Action<int> callback)
        {
            var tag = 0;
            if (v.Tag != null)
            {
                tag = int.Parse(v.Tag.ToString());
            }
            if (e.Event.Action == MotionEventActions.Down)
            {
                cancelButtonTouch = false;
                // Records the button area at press time, in the view's own coordinates as the
                // events give them. A move outside it cancels the press.
                rect = new RectangleF(0, 0, v.Width, v.Height);
                // Only non-negative tags get the gray press highlight, so disabled buttons give no
                // visual response.
                if (tag >= 0) v.SetColorFilter(Color.Argb(150, 155, 155, 155));
            }
            else if(e.Event.Action == MotionEventActions.Up)
            {
                // A press dragged off the button ends here without running the callback.
                if (cancelButtonTouch) return;
                v.ClearColorFilter();

                callback(tag);
            }
            else if (e.Event.Action == MotionEventActions.Cancel)
            {
                v.ClearColorFilter();
            }
            else if (e.Event.Action == MotionEventActions.Move)
            {
                // Leaving the recorded bounds cancels the press for the rest of this gesture.
                if(!rect.Contains(e.Event.GetX(), e.Event.GetY()))
                {
                    v.ClearColorFilter();
                    cancelButtonTouch = true;
                }
            }
        }

        /// <summary>
        /// Shows the state by drawable alpha, 255 enabled and 70 disabled. It mutates the drawable
        /// so a shared drawable is not dimmed elsewhere.
        /// </summary>
        void EnableImage(ImageView v, bool enable)
        {
            v.Drawable.Mutate().SetAlpha(enable ? 255 : 70);

            // The sign of the tag stores the state: tag 12 becomes -12 when disabled and back to
            // 12 when enabled. Tag 0 has no negative.
            var currentTag = Math.Abs(int.Parse(v.Tag.ToString()));
            v.Tag = enable ? currentTag : -currentTag;
            v.Invalidate();
        }

        /// <summary>
        /// Opens the first geocoding result as a geo: URI in whatever app handles ActionView.
        /// </summary>
        private void GoogleMapsGeocodingCompleted(object sender, GMapsGeocodingEventArgs e)
        {
            if (e.GeocoderResponse != null)
            {
                // Takes the first result, for example lat 41.8 and lng -87.6 give
                // "geo:41.8,-87.6".
                var defaultLocation = e.GeocoderResponse.results[0].geometry.location; //latlng
                var uri = Android.Net.Uri.Parse("geo:" + defaultLocation.lat + "," + defaultLocation.lng);
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Opens the add-lead screen and shows any exception message in a toast instead of letting
        /// it escape.
        /// </summary>
        async Task AddNewLead()
        {
            try
            {   
                StartNewLeadFragment();
            }
            catch(Exception e)
            {
                Toast.MakeText(Activity, "Lead creation failed (" + e.Message + ")", ToastLength.Long).Show();
            }
        }

        private void StartNewLeadFragment()
        {
            NeedToReload = false;
            AddLeadFragment addFrag = new AddLeadFragment();
            addFrag.GlobalCustomerId = GlobalCustomerId;
            // Managers and admins keep the customer's current sales rep; other users assign the
            // lead to themselves.
            addFrag.CurrentSalesRepId = Global.IsManagerOrAdmin ? Customer.CurrentSalesRepUserID : Global.CurrentUserId;
            addFrag.CustomerDashboard = this;
            Utils.PushFragment(FragmentManager, addFrag, true);
        }
        #endregion
        #region inherited statechanged functions
        public override void OnDestroyView()
        {
            // Unhooks refresh because OnCreateView subscribes it again on each new view.
            if (refresh != null)
                refresh.Refresh -= ptr_view_RefreshActivated;
            base.OnDestroyView();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Matches the subscriptions made in OnCreate so the scanner no longer calls into this
            // fragment.
            if (scanner != null)
            {
                scanner.ScanComplete -= OnScanComplete;
                scanner.ScanFailure -= OnScanFailure;
            }
        }
        #endregion
        #region scan part
        //onclick starts here.  Starts scanning right now.
        void ShowScanner()
        {
            // Needs the hosting activity to be a support FragmentActivity; the cast throws
            // otherwise.
            scanner.Show((Android.Support.V4.App.FragmentActivity)Activity);
        }

        async void OnScanComplete(object sender, ScanCompleteEventArgs args)
        {
            // Kept in fields so OnConflictsResolved and a rebuilt view can use them after this
            // handler returns.
            backImage = args.BackImage;
            frontImage = args.FrontImage;
            faceImage = args.FaceImage;
            card = args.License;

            if (faceImage != null)
            {
                var drawable = new BitmapDrawable(BitmapUtil.GetLargeBitmap(faceImage));
                // Uses View without a null check, so this assumes the fragment still has a view
                // when the scan completes.
                var imgPortrait = View.FindViewById<ImageView>(Resource.Id.bizCardCaptureImgPortrait);
                imgPortrait.SetImageDrawable(drawable);
            }

            // Parsed license data goes to the conflict resolver as a capitalized CustomerSave,
            // which later calls OnConflictsResolved. Without data only the images are uploaded,
            // with the customer's current values.
            if (args.Data != null)
            {
                var saveCust = new CustomerSave();
                saveCust.Address = LorleTro.Common.Customers.CustomerUtil.CapitalizeSimple(args.Data.Address);
                saveCust.City = LorleTro.Common.Customers.CustomerUtil.CapitalizeSimple(args.Data.City);
                saveCust.FirstName = LorleTro.Common.Customers.CustomerUtil.CapitalizeName(args.Data.NameFirst);
                saveCust.LastName = LorleTro.Common.Customers.CustomerUtil.CapitalizeName(args.Data.NameLast);
                saveCust.State = args.Data.State;
                saveCust.PostalCode = args.Data.Zip;
                var fragment = ConflictResolverFragment.NewInstance(this, saveCust, Customer); 
                Utils.PushFragment(App.RootActivity.FragmentManager, fragment, true);
            }
            else
            {
                XHUD.HUD.Show("Saving Image");
                var saveCust = new CustomerSave();
                // Copies the current customer into the save so the image upload does not change
                // any other field.
                Customer.ApplyTo(saveCust);
                var result = await CustomerSave.Update(saveCust, null, backImage, frontImage, faceImage);
                XHUD.HUD.Dismiss();

                if (result == null)
                {
                    Utils.RestFailureCheck();
                }
            }
        }

        void OnScanFailure(object sender, ScanFailureEventArgs args)
        {
            if (Activity != null)
            {
                Toast.MakeText(Activity, args.Message, ToastLength.Long).Show();
            }
        }
        //when the resolverfragment isn't clicked x (just overrides record w/ scan)
        public async void OnConflictsResolved(CustomerSave customer)
        {
            // Uploads the resolved record with the card and all three images. On success the local
            // Customer takes the same values and the rows are rebuilt.
            var result = await CustomerSave.Update(customer, card, backImage, frontImage, faceImage);

            if (result != null)
            {
                customer.ApplyTo(Customer);
                if (View != null)
                {
                    ClearCustomerViews();
                    DisplayCustomer(View);
                }
            }
            else
            {
                Utils.RestFailureCheck();
            }
            // The images are dropped whether the update succeeded or not, so a later save cannot
            // resend them.
            backImage = null;
            frontImage = null;
            faceImage = null;
            
        }
        #endregion

        #region Data Update and Refresh Handling


        void ptr_view_RefreshActivated(object sender, EventArgs args)
        {
            // Pull-to-refresh always reloads, with the spinner instead of the HUD.
            LoadData(true);
        }

        //tags of the dashboard buttons
        private enum CustomerDashboardButton
        {
            /// <summary>
            /// Tags of the content buttons. Values under 10 route to NavigateToView.
            /// </summary>
            LeadInfo = 0, SaleInfo = 1, VehicleInfo = 2, TradeIn = 3, Appointments = 4, NotesAndHistory = 5, Tasks = 6, 
            /// <summary>
            /// Action tags start at 10 so the absolute-value test sends them to PerformAction.
            /// </summary>
            SendText = 10, StartVisit = 11, CallLog = 12, NewAppointment = 13, NewTask = 14, AddNote = 15, AddInventory = 16, 
            AddLead = 17, EditCustomer = 18, ScanDLID = 19, InsuranceCard = 20, Attachments = 21
        }
        #endregion
    }
}
