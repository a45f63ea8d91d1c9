/*
 * Represents one lead message and exchanges it with the CRM service. LoadFromJson fills an
 * existing instance from a JObject and decides whether the preview text already is the whole
 * message. Each static async method builds a URL from Global.BaseCRMUrl or
 * Global.CallTrackingBaseUrl, awaits RestClient.Request2 and hands the reply text to
 * ServiceResult.ParseResult. The loaders return the parsed Data, or null when parsing gives no
 * result. The action methods return true only for a non-null result with Success set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleTro.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Threading.Tasks;


namespace LorleTro.Models.DashboardObjects
{
	public class AutoLeadMessage
	{
		public AutoLeadMessage ()
		{
		}

		public long AutoLeadMessageID {get;set;}

		public int AutoLeadID {get;set;}

		public int LeadMessageTypeID {get;set;}

		public string LeadMessageTypeName {get;set;}

		public string MessageField1 {get;set;}

		public string MessageField2 {get;set;}

		public string MessageField3 {get;set;}
		
		public string MessageContentFirst300 {get;set;}

		public string MessageContent {get;set;}

		public DateTime MessageTimeUTC {get;set;}

		public string SalesPersonFullName {get;set;}

		/// <summary>
		/// False means LoadFromJson left MessageContent unset because the preview may be cut off.
		/// </summary>
		public bool FullLoad {get;set;}		

		/// <summary>
		/// Fills message in place from json; a null json leaves message untouched. Absent numeric
		/// keys come back as zero.
		/// </summary>
		public static void LoadFromJson(JObject json, AutoLeadMessage message)
		{
			if(json == null)
				return;					

			message.AutoLeadMessageID = json.Value<long> ("AutoLeadMessageID");	
			message.AutoLeadID = json.Value<int> ("AutoLeadID");
			message.LeadMessageTypeID = json.Value<int> ("LeadMessageTypeID");
			message.LeadMessageTypeName = json.Value<string> ("LeadMessageTypeName");
			message.MessageField1 = json.Value<string> ("MessageField1");
			message.MessageField2 = json.Value<string> ("MessageField2");
			message.MessageField3 = json.Value<string> ("MessageField3");
			message.MessageContentFirst300 = json.Value<string> ("MessageContentFirst300");
			message.SalesPersonFullName = json.Value<string> ("SalesPersonFullName");
			// The string is read, marked as UTC and converted to local time, so after loading this
			// property holds local time. An absent key keeps the earlier value, and a string that
			// cannot be parsed makes DateTime.Parse throw.
			if(json.Value<string> ("MessageTimeUTC") != null)
				message.MessageTimeUTC = DateTime.SpecifyKind(DateTime.Parse(json.Value<string> ("MessageTimeUTC")), DateTimeKind.Utc).ToLocalTime();

			// A preview of exactly 300 characters is treated as possibly truncated, so it is not
			// copied. A 120-character preview gives FullLoad true and a MessageContent equal to
			// the preview, and so does a null or empty preview.
			if(!string.IsNullOrEmpty(message.MessageContentFirst300) && message.MessageContentFirst300.Length == 300)
			{
				message.FullLoad = false;
			}
			else
			{
				message.FullLoad = true;
				message.MessageContent = message.MessageContentFirst300;
			}

		}

		public static async Task<AutoLeadMessage> LoadMessageContent(long autoLeadMessageId, int? messageTypeId = null)
		{
			string url;

			// With a type ID, the messagecontent endpoint is queried with leadmessagetypeid.
			// Without one, the plain message resource is fetched.
			if(messageTypeId.HasValue)
				url = string.Format("{0}leads/autoleadmessages/{1}/messagecontent/?leadmessagetypeid={2}", Global.BaseCRMUrl, autoLeadMessageId, messageTypeId);
			else
				url = string.Format("{0}leads/autoleadmessages/{1}", Global.BaseCRMUrl, autoLeadMessageId);

			var json = await RestClient.Request2(url);
			var result = ServiceResult.ParseResult<DashboardResultAutoLeadMessage> (json);
			return (result != null ? result.Data : null);
		}

		public static async Task<bool> SaveMessage(AutoLeadMessage message)
		{
			var url = string.Format("{0}leads/AutoLeadMessages/PostAutoLeadMessage", Global.BaseCRMUrl);

			// Json.NET serializes every public property, FullLoad included, into the POST body.
			var data = JsonConvert.SerializeObject(message);
			var json = await RestClient.Request2("POST", "application/json", null, data, url);

			var result = ServiceResult.ParseResult<ServiceResult>(json);
			return (result != null && result.Success);
		}

		public static async Task<List<AutoLeadMessage>> LoadCustomers(int id)
		{
			// Fetches the messages listed under the given autoleadid.
			var url = string.Format("{0}leads/autoleadmessages/?autoleadid={1}", Global.BaseCRMUrl, id);

			var json = await RestClient.Request2(url);

			var result = ServiceResult.ParseResult<DashboardResultAutoLeadMessage2> (json);
			return (result != null ? result.Data : null);
		}

		public static async Task<bool> CompleteVctTask(long autoLeadMessageId)
		{
			var url = string.Format("{0}VCT/CompleteVCTTask?autoLeadMessageId={1}", Global.CallTrackingBaseUrl, autoLeadMessageId);

			// No body is sent. The cast makes the null select the Stream-taking overload of
			// Request2 rather than the string one that SaveMessage uses.
			var json = await RestClient.Request2("PUT", "application/json", null, (System.IO.Stream)null, url);

			var result = ServiceResult.ParseResult<ServiceResult>(json);
			return (result != null && result.Success);
		}
	}
}
