/*
 * Parses a successful dashboard response into a list of Sold records, one per element of the Data
 * array. Ids, names, salesperson fields, the optional money amounts and the sold date are copied
 * field by field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;

namespace LorleTro.Models.DashboardObjects
{
	public class DashboardResultSold : ServiceResult<List<Sold>>
	{
		public DashboardResultSold() : base()
		{
		}

        public override ServiceResult ParseJson(string json)
        {
            base.ParseJson(json);
            if (Success)
            {
                if (JsonData.IsKeyDefined("Data"))
                {
                    var jarray = JsonData.Value<JArray>("Data");
                    Data = new List<Sold>();
                    foreach (var jitem in jarray)
                    {
                        var item = new Sold();
						item.GlobalCustomerID = jitem.Value<int>("GlobalCustomerID");
						item.AutoLeadID = jitem.Value<int>("AutoLeadID");
						// The message id is read as a long, unlike the int lead and customer ids.
						item.AutoLeadMessageID = jitem.Value<long>("AutoLeadMessageID");	
						item.SoldStatus = jitem.Value<string>("SoldStatus");
						item.CustomerFullName = jitem.Value<string>("CustomerFullName");
						item.LeadStatusName = jitem.Value<string>("LeadStatusName");				
						item.LeadTypeID = jitem.Value<int>("LeadTypeID");
						item.LeadStatusTypeID = jitem.Value<int>("LeadStatusTypeID");

						// Each amount is first read as a string only to test for a missing or null
						// value, then read as decimal?. For "SellingPrice": 25000.5 the item gets
						// 25000.5m, while null or an absent key leaves the property at its initial
						// value.
						if (jitem.Value<string>("SellingPrice") != null)
							item.SellingPrice = jitem.Value<decimal?>("SellingPrice"); 					
						if (jitem.Value<string>("FrontGross") != null)
							item.FrontGross = jitem.Value<decimal?>("FrontGross"); 					
						if (jitem.Value<string>("BackGross") != null)
							item.BackGross = jitem.Value<decimal?>("BackGross"); 					
						
						item.SoldNote = jitem.Value<string>("SoldNote");
						
						item.SalesPerson1FirstName = jitem.Value<string>("SalesPerson1FirstName");
						item.SalesPerson1LastName = jitem.Value<string>("SalesPerson1LastName");				
						item.SalesPerson2FirstName = jitem.Value<string>("SalesPerson2FirstName");
						item.SalesPerson2LastName = jitem.Value<string>("SalesPerson2LastName");				
						
						item.Vehicle = jitem.Value<string>("Vehicle");
						item.LeadSource = jitem.Value<string>("LeadSource");
						item.InventoryType = jitem.Value<string>("InventoryType");
						// SoldDateUTC is treated as UTC and converted to local time; a missing
						// value makes DateTime.Parse throw.
						item.SoldDateUTC = DateTime.SpecifyKind(DateTime.Parse(jitem.Value<string>("SoldDateUTC")), DateTimeKind.Utc).ToLocalTime();						

                        Data.Add(item);
                    }
                }
            }
            return this;
        }		
	}
}
