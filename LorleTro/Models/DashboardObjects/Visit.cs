/*
 * Adds showroom milestone flags for a single visit to ShowroomActivity. It also loads the list of
 * visits for a dashboard period from the CRM service.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using LorleTro.Common;
using Newtonsoft.Json;
using LorleTro.Models;
using LorleTro.Enums;

namespace LorleTro.Models.DashboardObjects
{
	public class Visit : ShowroomActivity
	{
		public bool Demo { get; set; }
		public bool ManagerTO { get; set; }
		public bool WriteUp { get; set; }
		public bool WalkAround { get; set; }
		public bool TradeAppraisal { get; set; }
		public bool AftermarketTurnover { get; set; }
		public bool FinanceTurnover { get; set; }
		public bool Desked { get; set; }
		public bool ServiceWalk { get; set; }

		public Visit()
		{
		}

		public static async Task<List<Visit>> Load (DASHBOARD_DATES date)
		{
			// The period sent is the enum's integer value plus one, so a DASHBOARD_DATES value of
			// 0 is requested as period=1.
			var url = String.Format ("{0}activities/showroom/visits/?period={1}", Global.BaseCRMUrl, (int)date + 1);
			var content = await RestClient.Request2 (url);
			var obj = ServiceResult.ParseResult<DashboardResultVisit> (content);
			// Yields null, not an empty list, when the response does not parse.
			return obj == null ? null : obj.Data;
		}
	}
}
