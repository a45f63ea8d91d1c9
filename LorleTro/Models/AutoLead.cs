/*
 * Fetches a lead's summary and its sale note from the CRM service and turns each reply into a
 * model object. Each Load builds a URL from Global.BaseCRMUrl and the lead id, sends it through
 * RestClient.Request2 and wraps the reply in ServiceResult. Only when that reports success and
 * carries a "Data" object is the object deserialized with Json.NET. The timestamps are then marked
 * as UTC and shifted to device local time, so after loading, the properties ending in UTC hold
 * local times. Both loaders return null when the call fails or Data is missing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using System.Collections.Generic;
using LorleTro.Common.Model;

namespace LorleTro.Models
{	
	/// <summary>
	/// Lead snapshot from the summary endpoint; AutoLeadSave.PromoteSalesPerson copies its ids,
	/// Note and OnShowRoom into a save request.
	/// </summary>
	public class AutoLeadSummary
	{	
        public int AutoLeadID { get; set;}
		public int SalesPersonUserID { get; set;}
		public int LeadSourceID { get; set;}
		public int LeadStatusID { get; set;}
		public int LeadTypeID { get; set;}
		public int SplitSalesPersonUserID { get; set;}
		public int GlobalCustomerID { get; set;}
		public string CustomerFullName { get; set;}
		public string LeadStatusName { get; set;}
		public string LeadStatusTypeName { get; set;}
		public string SalesPersonFullName { get; set;}
		public string BDAgentFullName { get; set; }
		public DateTime CreatedUTC { get; set;}
		public string LeadSourceName { get; set;}
		public string Note { get; set;}
		public bool Contacted { get; set; }
		public bool OnShowRoom { get; set; }
		public DateTime FirstAttemptedContactUTC { get; set; }
		public DateTime LastAttemptedOrActualContactUTC { get; set; }
		public List<ShowroomVisit> ShowroomVisits { get; set; }

		public async static System.Threading.Tasks.Task<AutoLeadSummary> Load(int autoLeadId)
		{
			string url = string.Format("{0}leads/autoleads/{1}/summary", Global.BaseCRMUrl, autoLeadId);
            var jsonResponse = await RestClient.Request2(url);

			var result = new ServiceResult(jsonResponse);
			if (result.Success)
			{
				var jData = result.JsonData.Value<JObject>("Data");
				// A successful reply without a Data object is treated the same as a failed call.
				if (jData == null)
					return null;

				var summary = JsonConvert.DeserializeObject<AutoLeadSummary>(jData.ToString());
				// The value is tagged as UTC whatever kind it was parsed with, then converted, so
				// a 14:00 value becomes 16:00 on a device at UTC+2.
				summary.CreatedUTC = DateTime.SpecifyKind(summary.CreatedUTC, DateTimeKind.Utc).ToLocalTime();
				summary.FirstAttemptedContactUTC = DateTime.SpecifyKind(summary.FirstAttemptedContactUTC, DateTimeKind.Utc).ToLocalTime();
				summary.LastAttemptedOrActualContactUTC = DateTime.SpecifyKind(summary.LastAttemptedOrActualContactUTC, DateTimeKind.Utc).ToLocalTime();
				
				return summary;
			}

			return null;
		}
	}

	public class AutoLeadSalesInfo
	{
		public long AutoLeadMessageID { get; set; }
		public int AutoLeadSaleNoteID { get; set; }
		public string LeadStatusName { get; set; }
		public string StockNumber { get; set; }
		public int VehicleYear { get; set; }
		public string VehicleMake { get; set; }
		public string VehicleModel { get; set; }
		public string VIN { get; set; }
		public string DealNumber { get; set; }
		public string SalesPersonFullName { get; set; }
		public string SplitSalesPersonFullName { get; set; }
		public DateTime SoldDateUTC { get; set; }

		public async static System.Threading.Tasks.Task<AutoLeadSalesInfo> Load(int autoLeadId)
		{
			string url = string.Format("{0}leads/autoleads/{1}/salenote", Global.BaseCRMUrl, autoLeadId);
            var jsonResponse = await RestClient.Request2(url);

			var result = new ServiceResult(jsonResponse);
			if (result.Success)
			{
				var jData = result.JsonData.Value<JObject>("Data");
				if (jData == null)
					return null;

				var salesInfo = JsonConvert.DeserializeObject<AutoLeadSalesInfo>(jData.ToString());
				// Same UTC-to-local conversion as the summary, so SoldDateUTC holds local time
				// after loading.
				salesInfo.SoldDateUTC = DateTime.SpecifyKind(salesInfo.SoldDateUTC, DateTimeKind.Utc).ToLocalTime();
				return salesInfo;
			}

			return null;
		}
	}
}
