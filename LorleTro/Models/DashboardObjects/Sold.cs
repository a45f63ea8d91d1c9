/*
 * Holds one sold deal for the dashboard and loads the list of sales for a period from the CRM
 * showroom endpoint, returning null when the reply gives no result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleTro.Common;
using LorleTro.Enums;

namespace LorleTro.Models.DashboardObjects
{
	public class Sold
	{
		public Sold()
		{
		}

		public int GlobalCustomerID {get;set;}

		public int AutoLeadID {get;set;}

		public long AutoLeadMessageID {get;set;}

		public string SoldStatus {get;set;}

		public string CustomerFullName {get;set;}	

		public string LeadStatusName {get;set;}

		/// <summary>
		/// The type is nullable, so a missing dealer number stays distinct from zero.
		/// </summary>
		public int? DealerNumber {get;set;}

		public int LeadTypeID {get;set;}

		public int LeadStatusTypeID {get;set;}

		/// <summary>
		/// The price and gross figures are nullable, so unset amounts read as null rather than
		/// zero.
		/// </summary>
		public decimal? SellingPrice {get;set;}

		public decimal? FrontGross {get;set;}

		public decimal? BackGross {get;set;}

		public string SoldNote {get;set;}

		public string SalesPerson1FirstName {get;set;}

		public string SalesPerson1LastName {get;set;}

		public string SalesPerson2FirstName {get;set;}

		public string SalesPerson2LastName {get;set;}	

		public string Vehicle {get;set;}

		public string LeadSource {get;set;}

		public string InventoryType {get;set;}

		public DateTime SoldDateUTC {get;set;}

		public static async Task<List<Sold>> Load(DASHBOARD_DATES date)
		{
			// Only the date filter applies here. The period is the date value plus one, so 2 gives
			// period=3.
			string url = string.Format("{0}activities/showroom/sold/?period={1}", Global.BaseCRMUrl, (int)date + 1);

			var json = await RestClient.Request2 (url);

			var result = ServiceResult.ParseResult<DashboardResultSold>(json);
			return (result != null ? result.Data : null);				
		}
	}
}
