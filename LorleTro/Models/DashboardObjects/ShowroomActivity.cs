using System;
using System.Collections.Generic;
using LorleTro.Enums;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using System.Threading.Tasks;

namespace LorleTro.Models.DashboardObjects
{
	public class ShowroomActivity
	{
		public ShowroomActivity ()
		{
		}

		public int AutoLeadVisitID {get;set;}
		public string CustomerFullName {get;set;}
		public string SalespersonName {get;set;}
		public int VisitEvents {get;set;}
		public string LeadStatusTypeName {get;set;}
		public string LeadStatusName { get; set; }
		public DateTime ActivityDate {get;set;}
		public int GlobalCustomerId {get;set;}

		public static async Task<List<ShowroomActivity>> Load(DASHBOARD_REPORTS reportType, DASHBOARD_DATES date)
		{			
			// Slots follow the report enum order from TOTAL_DESKED_CUSTOMERS; the last slot (all
			// visits) is empty, so that report builds a URL with an empty path segment.
			string[] reportUrl = {"desked", "demos", "managertos", "writeups", String.Empty};
			var url = string.Format("{0}activities/showroom/{1}/?period={2}", Global.BaseCRMUrl, reportUrl[(int)reportType - (int)DASHBOARD_REPORTS.TOTAL_DESKED_CUSTOMERS], (int)date + 1);

			var json = await RestClient.Request2 (url);
			var result = ServiceResult.ParseResult<DashboardResultShowroomActivity> (json);
			return (result != null ? result.Data : null);
		}
	}
}
