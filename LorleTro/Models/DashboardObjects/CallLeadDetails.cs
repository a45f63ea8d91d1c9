/*
 * Loads call lead rows for a dashboard report and period, adding lead source and status names to
 * the customer lead fields.
 */
using System;
using System.Collections.Generic;
using LorleTro.Enums;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using System.Threading.Tasks;

namespace LorleTro.Models.DashboardObjects
{
	public class CallLeadDetails : CustomerLeadDetail
	{
		public CallLeadDetails ()
		{
		}

		public string LeadSourceName { get; set; }

		public string LeadStatusName { get; set; }

		public static async Task<List<CallLeadDetails>> Load(DASHBOARD_REPORTS reportType, DASHBOARD_DATES date)
		{
			string[] reportUrl = {"InboundCalls", "OutboundCalls"};
			// The report value minus TOTAL_IN_CALLS indexes the two path names, so other reports
			// throw. The period sent is the date value plus one, so 0 gives period=1.
			var url = string.Format("{0}leads/customerleads/{1}/?period={2}", Global.BaseCRMUrl, reportUrl[(int)reportType - (int)DASHBOARD_REPORTS.TOTAL_IN_CALLS], (int)date + 1);
			var json = await RestClient.Request2 (url);

			var result = ServiceResult.ParseResult<DashboardResultCallLeadDetails> (json);
			return (result != null ? result.Data : null);
		}
	}
}
