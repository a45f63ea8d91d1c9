/*
 * Holds the app's process-wide state as static members. This includes the service root in BaseUrl,
 * from which every service URL is rebuilt on each read, plus the current user's name, password and
 * role flags, dealer settings, the last server error and cached lookup lists. Each cached list
 * records the DealerId that was current when it was assigned. Its Has property reports data only
 * while that id still matches DealerId and the list is non-empty, so switching dealers makes older
 * caches read as absent without clearing them. Because the setters stamp the id, DealerId must be
 * set before assigning a list for that dealer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorleTro.Common.Model;
using LorleTro.Models;
using LorleTro.Enums;

namespace LorleTro.Common
{
    public static class Global
	{
        public const string DeviceAlias = "LorleTro";

        #region urls

        /// <summary>
        /// Each server constant ends with "/", which is the form BaseUrl needs, because the derived
        /// URLs below append their service path directly to it.
        /// </summary>
        public const string Server_PRD = "https://wsvc.dealer-crm.example/";
        public const string Server_QA = "http://wsvc.qa.dealer-crm.example/";
        public const string Server_DR = "http://qts-wsvc.dealer-crm.example/";

        //base url
        public static string BaseUrl
        {
            // The URL properties below are recomputed from BaseUrl on every read, so changing it
            // redirects all of them at once. While it is null, string.Format inserts nothing and
            // each yields only its relative path, such as "Inventory.ServiceBase/".
            get;
            set;
        }

        public static string BaseInventoryUrl
        {
            // With BaseUrl set to Server_QA, this yields Server_QA followed by
            // "Inventory.ServiceBase/".
            get { return string.Format("{0}Inventory.ServiceBase/", BaseUrl); }
        }

        public static string BaseCRMUrl
        {
            get { return string.Format("{0}CRM.ServiceBase/", BaseUrl); }
        }

        public static string BaseCRMUrlRob
        {
            get { return string.Format("{0}CRM.ServiceBase/", BaseUrl); }
        }

        public static string BaseCommunicationUrl
        {
            get { return string.Format("{0}Communication.ServiceBase/", BaseUrl); }
        }

        public static string CallTrackingBaseUrl
        {
            get { return string.Format("{0}CallTracking.ServiceBase/", BaseUrl); }
        }

        public static string SearchBaseUrl
        {
            get { return string.Format("{0}Search.ServiceBase/", BaseUrl); }
        }

        //for vehicle image upload
        public static string BaseImagePostUrl
        {
            get { return string.Format("{0}Inventory.ServiceBase/filehandler.ashx", BaseUrl); }
        }

        public static string HelpUrl
        {
            // Ordinary string equality against Server_QA picks the QA help site. Any other value,
            // including Server_PRD, Server_DR or a QA root without its trailing slash, gets the
            // production help site.
            get { return BaseUrl == Server_QA ? "http://moto.qa.dealer-crm.example/MobileHelp/Android_2.4/" : "http://dealer-crm.example/help/Android_2.4/"; }
        }

        #endregion urls

        //Used to determine dealer settings
        public static bool DLScannerEnabled { get; set; }
        public static bool AttachmentsEnabled { get; set; }
        public static bool InsuranceCardEnabled { get; set; }
        public static bool PreventMobileTakingOwnership { get; set; }
        public static bool CallTrackingEnabled { get; set; }
        /// <summary>
        /// The lookup caches compare their stamped id against this value. Assigning a new DealerId
        /// clears nothing; it only makes the Has properties report false for lists stamped with
        /// another id.
        /// </summary>
        public static int DealerId;
        public static int SelectedDealerIndex;

        public static List<Dealer> Dealers;

        public static Exception ErrorException;

        //current server error code and message
        public static string ErrorCode;
        /// <summary>
        /// ErrorCode just above is compared as a string by AuthFailure, which is true only for
        /// exactly "401"; a value such as "401 " does not count.
        /// </summary>
        public static string ErrorMessage;

        public static List<string> norraVoDealers;

        #region string formats

        public static int? LeadSourcesDealerId { get; set; }
        /// <summary>
        /// Each cache starts as an empty list, so its getter returns a non-null list until null is
        /// assigned.
        /// </summary>
        static List<Lookup> leadSources = new List<Lookup>();
        public static List<Lookup> LeadSources
        {
            get
            {
                return leadSources;
            }
            set
            {
                leadSources = value;
                // The stamp uses whatever DealerId holds at assignment time. If DealerId is
                // changed afterwards, the list stays tagged to the earlier dealer.
                Global.LeadSourcesDealerId = Global.DealerId;
            }
        }
        /// <summary>
        /// For example, with DealerId 5, assigning LeadSources stamps 5 and this reads true if the
        /// list has items. After DealerId becomes 7 it reads false until LeadSources is assigned
        /// again.
        /// </summary>
        public static bool HasLeadSources { get { return HasLookups(LeadSourcesDealerId, LeadSources); } }

        public static int? LeadTypesDealerId { get; set; }
        static List<Lookup> leadTypes = new List<Lookup>();
        public static List<Lookup> LeadTypes
        {
            get
            {
                return leadTypes;
            }
            set
            {
                leadTypes = value;
                Global.LeadTypesDealerId = Global.DealerId;
            }
        }
        public static bool HasLeadTypes { get { return HasLookups(LeadTypesDealerId, LeadTypes); } }

        public static int? AppointmentTypesDealerId { get; set; }
        static List<Lookup> appointmentTypes = new List<Lookup>();
        public static List<Lookup> AppointmentTypes
        {
            get
            {
                return appointmentTypes;
            }
            set
            {
                appointmentTypes = value;
                Global.AppointmentTypesDealerId = Global.DealerId;
            }
        }
        public static bool HasAppointmentTypes { get { return HasLookups(AppointmentTypesDealerId, AppointmentTypes); } }

        public static int? SalesRepsDealerId { get; set; }
        static List<User> salesReps = new List<User>();
        public static List<User> SalesReps
        {
            get
            {
                return salesReps;
            }
            set
            {
                salesReps = value;
                Global.SalesRepsDealerId = Global.DealerId;
            }
        }
        public static bool HasSalesReps { get { return HasLookups(SalesRepsDealerId, SalesReps); } }

        public static int? StatesDealerId { get; set; }
        static List<Lookup> states = new List<Lookup>();
        public static List<Lookup> States
        {
            get
            {
                return states;
            }
            set
            {
                states = value;
                Global.StatesDealerId = Global.DealerId;
            }
        }
        public static bool HasStates { get { return HasLookups(StatesDealerId, States); } }

        public static int? EmailTemplatesDealerId { get; set; }
        static List<EmailTemplate> emailTemplates = new List<EmailTemplate>();
        public static List<EmailTemplate> EmailTemplates
        {
            get
            {
                return emailTemplates;
            }
            set
            {
                emailTemplates = value;
                Global.EmailTemplatesDealerId = Global.DealerId;
            }
        }
        public static bool HasEmailTemplates { get { return HasLookups(EmailTemplatesDealerId, EmailTemplates); } }

        /// <summary>
        /// Shared by every Has property. A null dealerId means the list was never assigned through
        /// its setter, and a null or empty list also counts as having no lookups.
        /// </summary>
        private static bool HasLookups<T>(int? dealerId, List<T> lookups)
        {
            return dealerId != null && dealerId == DealerId && lookups != null && lookups.Count > 0;
        }

        /// <summary>
        /// The doubled braces produce literal JSON braces under string.Format, and {0} and {1}
        /// receive the arguments exactly as given, with no escaping applied by this format.
        /// </summary>
        public const string StringFormat_Authenticate = "{{\"Login\":\"{0}\",\"Password\":\"{1}\"}}";
        public const string StringFormat_Email = "{{\"To\":\"{0}\",\"Subject\":\"{1}\",\"Body\":\"{2}\"}}";
		public const string ContentType_Json = "application/json";
		public const string ContentType_Xml = "application/xml";
		public const string ContentType_MultipartMixed = "multipart/mixed";
		public const string ContentType_MultipartFormData = "multipart/form-data";
		public const string Http_Post = "POST";
		public const string Http_Put = "PUT";
		public const string Http_Get = "GET";
		public const string Http_Delete = "DELETE";

        #endregion string formats

        #region push notifications

        public static string APNsUser = "APNS_USER_PLACEHOLDER";
        public static string APNsPassword = "APNS_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Starts empty until a push token is stored here.
        /// </summary>
        public static string DeviceToken = string.Empty;

        #endregion push notifications

        #region string constants

        public static string BaseVehicleImageUrl = "http://m.photo-host.example/AP/";
        /// <summary>
        /// The {0} slot is filled by string.Format with one argument before use.
        /// </summary>
        public static string BaseVehicleStockImageUrl = "http://m.photo-host.example/AP/StockPhotoThumb.ashx?F={0}&D=5";
        public static string HelpSupportEmail = "support@dealer-crm.example";

        #endregion string constants

        //customers
        public static string Key = string.Empty;
        public static List<Customer> Customers;
        public static int NumberOfCustomerPages;
        public static int NumberOfInventoryPages;

        //models
        public static List<Make> VehicleMake;
        public static Dictionary<string, List<VehicleModel>> VehicleModel; //use make as key
        public static List<Trim> VehicleTrim;

        //vehicles
        public static List<Vehicle> Vehicles;

        //user stuff
        public static bool NeedToAuthenticate = true;
        public static string CurrentUserName = string.Empty;
        public static string CurrentUserPassword = string.Empty;
        public static bool IsManagerOrAdmin = false;
        public static bool IsManager = false;
        public static bool IsILMOnlyManagerOrAdmin = false;
        public static bool IsNorraVoUser = false;
        public static bool IsAdmin = false;
        public static bool IsILMOnlyManager = false;
        public static bool SMSEnabled = false;
        public static int UserSearchLevel = 0;
        /// <summary>
        /// Starts at -1 until a user id is assigned.
        /// </summary>
        public static int CurrentUserId = -1;
		public static bool IsCRMEnabled = false;
        public static string CurrentUserFriendlyName = string.Empty;
        public static bool CanUploadPhotos = false;

		// quickleadentry
		public static string CustomerFirstName = string.Empty;
        public static string CustomerLastName = string.Empty;
        public static string CustomerPhone = string.Empty;
        public static string CustomerEmail = string.Empty;

        // customer/inventory search
        public static string SearchQuery = string.Empty;
        // true for customer search, false for inventory search
        public static bool LastSearchCustomerType = true;

        //required version for update messages
        public static string RequiredVersion;
        /// <summary>
        /// Both dates stay null until set.
        /// </summary>
        public static DateTime? RequiredVersionInitialNoticeDate;
        public static DateTime? RequiredVersionLastRemindDate;

        public static string ApplicationUpdateLocation;
        public static int ApplicationUpdateMaxDelayDays;

        #region system variables
        /// <summary>
        /// Initial page size, which can be changed at run time since it is not const.
        /// </summary>
        public static int DefaultPageSize = 30;
        #endregion system variables
       
        //call screen
        public static int MaxNotifications = 20;
        public static int TotalModelCount = 0;

        //auth failure variable - if this is true, the login overlay will be displayed immediately
        public static bool AuthFailure { get { return ErrorCode == "401"; } }

        public static string TestFlightToken = "TESTFLIGHT_TOKEN_PLACEHOLDER";
    }


}
