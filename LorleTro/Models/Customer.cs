/*
 * Customer model that adds sales rep, lead and contact-preference fields to the base customer, and
 * reads or saves customer data over REST. The static Load overloads build a CRM or search URL,
 * send it through RestClient.Request2 and wrap the reply in ServiceResult; list loads go through
 * LoadCustomers, which also sets Global.NumberOfCustomerPages. LeadStatus and LeadTypeName turn
 * enum values into the display strings kept in the private constants, and LeadStatus stores its
 * value in LeadStatusTypeName. Call picks a number with GetPhoneNumber and asks the call-tracking
 * service to start a call, while AbleToAdd and SaveInsuranceCard use the permission and upload
 * endpoints.
 */
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using LorleTro.Common.Model;
using LorleTro.Enums;
using System.IO;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace LorleTro.Models
{
	public class Customer : CustomerBase, ICustomer
	{
		/// <summary>
		/// Home and Work share the values of Evening and Day, so GetPhoneNumber(Home) returns
		/// EvePhone and GetPhoneNumber(Work) returns DayPhone.
		/// </summary>
		public enum PhoneNumberType
		{
			Day = 0,
			Evening = 1,
			Cell = 2,
			Home = Evening,
			Work = Day
		}

		/// <summary>
		/// The single-customer Load and CustomerDashboard.Load set this to true after reading a
		/// full record; LoadCustomers does not set it.
		/// </summary>
		public bool FullLoad;
		public int CurrentSalesRepUserID { get; set; }
		public int SplitSalesRepUserID { get; set; }
		// the full name isn't returned, so constructing it this way. 
		public string SalesRepFirstName { get; set; }
		public string SalesRepLastName { get; set; }
		public bool IsOrphaned { get; set; }
		public string EvePhoneExt { get; set; }
		public string DayPhoneExt { get; set; }
		public int AutoLeadId { get; set; }
		public string LeadSourceName { get; set; }
		public string LeadStatusTypeName { get; set; }

		/// <summary>
		/// LeadStatus matches LeadStatusTypeName against these exact strings with an ordinal,
		/// case-sensitive comparison, so "active" maps to null.
		/// </summary>
		private const string LeadStatusTypeName_Active = "Active";
		private const string LeadStatusTypeName_Sold = "Sold";
		private const string LeadStatusTypeName_Lost = "Lost";
		private const string LeadStatusTypeName_Bad = "Bad";
		private const string LeadStatusTypeName_Complete = "Complete";

		public DateTime LeadCreatedDate { get; set; }
		public bool DoNotCall { get; set; }
		public bool DoNotEmail { get; set; }
		public bool DoNotMail { get; set; }
		public bool? SmsOptinStatus { get; set; }
		public LEAD_TYPE LeadTypeId { get; set; }

		private const string LeadTypeIdName_Internet = "Internet";
		private const string LeadTypeIdName_WalkIn = "Walk-in";
		private const string LeadTypeIdName_Phone = "Phone";
		private const string LeadTypeIdName_Import = "Import";
		private const string LeadTypeIdName_PartsOrder = "Parts Order";
		private const string LeadTypeIdName_Service = "Service";
		private const string LeadTypeIdName_WebsiteChat = "Website Chat";
		private const string LeadTypeIdName_Wholesale = "Wholesale";
		private const string LeadTypeIdName_Referral = "Referral";
		private const string LeadTypeIdName_PreviousCustomer = "Previous Customer";

        /// <summary>
        /// Maps LeadTypeId to its display text; any enum value not listed here gives an empty
        /// string rather than null.
        /// </summary>
        public string LeadTypeName
        {
            get
            {
                switch (LeadTypeId)
                {
                    case LEAD_TYPE.Internet:
                        return LeadTypeIdName_Internet;
                    case LEAD_TYPE.WalkIn:
                        return LeadTypeIdName_WalkIn;
                    case LEAD_TYPE.Phone:
                        return LeadTypeIdName_Phone;
                    case LEAD_TYPE.Import:
                        return LeadTypeIdName_Import;
                    case LEAD_TYPE.PartsOrder:
                        return LeadTypeIdName_PartsOrder;
                    case LEAD_TYPE.Service:
                        return LeadTypeIdName_Service;
                    case LEAD_TYPE.WebsiteChat:
                        return LeadTypeIdName_WebsiteChat;
                    case LEAD_TYPE.Wholsale:
                        return LeadTypeIdName_Wholesale;
                    case LEAD_TYPE.Referral:
                        return LeadTypeIdName_Referral;
                    case LEAD_TYPE.PreviousCustomer:
                        return LeadTypeIdName_PreviousCustomer;
                    default:
                        return string.Empty;
                }
            }
        }
		
		/// <summary>
		/// Joins the two separately returned name parts through SafeConcat from the base class.
		/// </summary>
		public string SalesRepFullName
		{
			get
			{
				return SafeConcat(SalesRepFirstName, SalesRepLastName);
			}
		}

		/// <summary>
		/// The getter returns null when the stored name is null, whitespace or not one of the five
		/// constants. The setter writes the matching constant, or null, so only the five known
		/// statuses survive a round trip.
		/// </summary>
		public LeadStatusType? LeadStatus
		{
			get
			{
				if (string.IsNullOrWhiteSpace(LeadStatusTypeName))
				{
					return null;
				}

				switch (LeadStatusTypeName)
				{
					case LeadStatusTypeName_Active:
						return LeadStatusType.Active;
					case LeadStatusTypeName_Sold:
						return LeadStatusType.Sold;
					case LeadStatusTypeName_Lost:
						return LeadStatusType.Lost;
					case LeadStatusTypeName_Bad:
						return LeadStatusType.Bad;
					case LeadStatusTypeName_Complete:
						return LeadStatusType.Complete;
					default:
						return null;
				}
			}
			set
			{
				if (value.HasValue)
				{
					switch (value.Value)
					{
						case LeadStatusType.Active:
							LeadStatusTypeName = LeadStatusTypeName_Active;
							break;
						case LeadStatusType.Sold:
							LeadStatusTypeName = LeadStatusTypeName_Sold;
							break;
						case LeadStatusType.Lost:
							LeadStatusTypeName = LeadStatusTypeName_Lost;
							break;
						case LeadStatusType.Bad:
							LeadStatusTypeName = LeadStatusTypeName_Bad;
							break;
						case LeadStatusType.Complete:
							LeadStatusTypeName = LeadStatusTypeName_Complete;
							break;
						default:
							// shouldn't ever happen but just in case...
							LeadStatusTypeName = null;
							break;
					}
				}
				else
				{
					LeadStatusTypeName = null;
				}
			}
		}

        /// <summary>
        /// An unmapped type value returns null, and Call relies on that null to skip the request.
        /// </summary>
        public string GetPhoneNumber(PhoneNumberType type)
        {
            switch (type)
            {
                case PhoneNumberType.Evening:
                    return EvePhone;
                case PhoneNumberType.Cell:
                    return CellPhone;
                case PhoneNumberType.Day:
                    return DayPhone;
                default:
                    return null;
            }
        }

		/// <summary>
		/// Pages the CRM customer list by Global.DefaultPageSize and pageNo, filtering on the given
		/// name, email and phone.
		/// </summary>
		public static async Task<List<Customer>> Load(string first, string last, string email, string phone, int pageNo)
		{
			var url = string.Format("{0}customers?limit={1}&page={2}&firstName={3}&lastName={4}&email={5}&phone={6}", Global.BaseCRMUrl, Global.DefaultPageSize, pageNo, first, last, email, phone);
			return await LoadCustomers(url);
		}

		/// <summary>
		/// Runs a free-text query against the search service; the results go through LoadCustomers.
		/// </summary>
		public static async Task<List<Customer>> Load(string query, int pageNo = 1)
		{
			var url = string.Format("{0}SearchAdapter?searchtext={1}", Global.SearchBaseUrl, query);
			return await LoadCustomers(url);
		}

		public static async Task<List<Customer>> Load(string first, string last)
		{
			// The parts are joined with one space, so "Ann" and "Lee" search for "Ann Lee".
			var all = first + " " + last;
			var url = string.Format("{0}SearchAdapter?searchtext={1}", Global.SearchBaseUrl, all);
			return await LoadCustomers(url);
		}

		/// <summary>
		/// Returns null when the service reports failure.
		/// </summary>
		public static async Task<Customer> Load(int customerId)
		{
			var url = string.Format("{0}customers/customer/{1}/?viewing=true", Global.BaseCRMUrl, customerId);

			var result = await RestClient.Request2(url);
		    var response = new ServiceResult(result);

			if (response.Success)
			{
                var jData = response.JsonData.Value<JObject>("Data");

				// The customer comes from the "Data" object, and CompanyName is then read again
				// from that JSON and passed through Utils.TrimNull.
				var c = Newtonsoft.Json.JsonConvert.DeserializeObject<Customer>(jData.ToString());
				c.FullLoad = true;
				c.CompanyName = Utils.TrimNull(jData.Value<string>("CompanyName"));
				return c;
			}

			return null;
		}

		/// <summary>
		/// Returns null on a failed response, not an empty list, so callers must check for null.
		/// </summary>
		private static async Task<List<Customer>> LoadCustomers(string url)
		{
			var result = await RestClient.Request2(url);
		    var response = new ServiceResult(result);
		    if (response.Success)
			{
		        var data = ServiceResult.GetList<Customer>(response);

				// seems hacky but don't know a better way to make this data
				// available to the list
				Global.NumberOfCustomerPages = data.Count;
				return data;
			}
		    return null;
		}

		/// <summary>
		/// checks for adding customer permissions
		/// </summary>
		/// <returns>can add customers read</returns>
		public static async Task<bool> AbleToAdd()
		{
			var url = string.Format("{0}customers/permissions/add", Global.BaseCRMUrl);
			var result = await RestClient.Request2(url);

		    var response = new ServiceResult(result);

		    // Starts false, so a failed response or a missing "Data" object yields false.
		    bool can = false;

			if (response.Success && (response.JsonData["Data"]!=null))
			{
                var jData = response.JsonData.Value<JObject>("Data");
				can = jData.Value<bool>("HasPermission");

				// The error message is only written when permission is denied; otherwise
				// Global.ErrorMessage keeps its previous value.
				if (!can)
				{
					// message will tell why you can't without them asking.
					Global.ErrorMessage = jData.Value<string>("Message");
				}
			}

			return can;
		}

        /// <summary>
        /// Returns null when the customer has no number for the given type or when the
        /// call-tracking service reports failure; otherwise it returns the service's call data.
        /// </summary>
        public async Task<CallTrackingResult.CallTrackingData> Call(PhoneNumberType type, long? globalCustomerTaskId = null)
        {
            var phoneNumber = this.GetPhoneNumber(type);
            if (phoneNumber != null)
            {
                var url = string.Format("{0}VCT/initiateCall?globalCustomerId={1}&calledParty={2}&autoLeadId={3}", Global.CallTrackingBaseUrl, this.GlobalCustomerID, phoneNumber, this.AutoLeadId);

                // The task id is only appended when one is given, so calls without a task leave
                // that parameter out of the URL.
                if (globalCustomerTaskId.HasValue)
                {
                    url = string.Format("{0}&globalCustomerTaskId={1}", url, globalCustomerTaskId);
                }

                var result = await RestClient.Request2(url);
                var callResult = new CallTrackingResult();
                callResult.ParseJson(result);

                if (callResult.Success)
                {
                    return callResult.Data;
                }
            }

            return null;
        }

		/// <summary>
		/// Posts the stream as image/jpeg. The method returns true only when the reply parses,
		/// reports success, has JSON data, and its "Data" value is true.
		/// </summary>
		public static async Task<bool> SaveInsuranceCard(int globalCustomerId, Stream jpeg)
		{
			var url = string.Format("{0}Customers/Identification/InsuranceCard/?id={1}", Global.BaseCRMUrl, globalCustomerId);
			var response = await RestClient.Request3("POST", "image/jpeg", jpeg, url);
			var result = ServiceResult.ParseResult<ServiceResult<bool>>(response);
			return result != null && result.Success && result.JsonData != null && result.JsonData.Value<bool>("Data");
		}
        /// <summary>
        /// Wraps the byte array in a MemoryStream and hands it to the stream overload.
        /// </summary>
        public static Task<bool> SaveInsuranceCard(int globalCustomerId, byte[] jpeg)
        {
            return SaveInsuranceCard(globalCustomerId, new MemoryStream(jpeg));
        }


    }
}
