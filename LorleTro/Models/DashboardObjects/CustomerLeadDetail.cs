/*
 * Extends the lead message with customer ID, name and vehicle, and fills these from JSON after the
 * base fields. It also loads the email lead lists for a dashboard report and period from the CRM
 * service.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;
using LorleTro.Enums;

namespace LorleTro.Models.DashboardObjects
{
	public class CustomerLeadDetail : AutoLeadMessage
	{
		public CustomerLeadDetail ()
		{
		}

		public int GlobalCustomerID {get;set;}

		public string CustomerFullName {get;set;}

		public string Vehicle {get;set;}
			
		/// <summary>
		/// Runs the base loader first, so a null json throws here on json.Value rather than returning
		/// quietly.
		/// </summary>
		public static void LoadFromJson(JObject json, CustomerLeadDetail detail)
		{
			AutoLeadMessage.LoadFromJson (json, detail);
			// An absent GlobalCustomerID becomes zero, and absent strings become null.
			detail.GlobalCustomerID = json.Value<int> ("GlobalCustomerID");
			detail.SalesPersonFullName = json.Value<string> ("SalesPersonFullName");
			detail.CustomerFullName = json.Value<string> ("CustomerFullName");
			detail.Vehicle = json.Value<string> ("Vehicle");
		}

		public static async Task<List<CustomerLeadDetail>> Load(DASHBOARD_REPORTS reportType, DASHBOARD_DATES date)
		{
			string[] reportUrl = {"InboundEmails", "OutboundEmails", "ReadEmails"};		
			// Subtracting TOTAL_IN_EMAILS maps the three email reports to slots 0 to 2, so the
			// enum order must match this array. The period is the date value plus one.
			var url = string.Format("{0}leads/customerleads/{1}/?period={2}", Global.BaseCRMUrl, reportUrl[(int)reportType - (int)DASHBOARD_REPORTS.TOTAL_IN_EMAILS], (int)date + 1);

			var json = await RestClient.Request2 (url);
			var result = ServiceResult.ParseResult<DashboardResultCustomerLeadDetail> (json);
			return (result != null ? result.Data : null);
		}
	}
}
