/*
 * Parses a successful dashboard response into a list of Visit records, one per element of the Data
 * array. It reads the same visit fields as the showroom activity parser, plus one boolean per
 * sales step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;

namespace LorleTro.Models.DashboardObjects
{
	public class DashboardResultVisit : ServiceResult<List<Visit>>
	{
		public DashboardResultVisit() : base()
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
                    // Created only after Success and a Data key are seen; otherwise Data keeps its
                    // earlier value.
                    Data = new List<Visit>();
                    foreach (var jitem in jarray)
                    {
                        var item = new Visit();

						item.CustomerFullName = jitem.Value<string>("CustomerFullName");
						item.AutoLeadVisitID = jitem.Value<int>("AutoLeadVisitID");
						item.SalespersonName = jitem.Value<string>("SalespersonName");
						item.VisitEvents = jitem.Value<int>("VisitEvents");
						item.LeadStatusTypeName = jitem.Value<string>("LeadStatusTypeName"); 
						item.LeadStatusName = jitem.Value<string>("LeadStatusName"); 
						// ActivityDate is marked as UTC and shown in local time; a null or missing
						// date throws from DateTime.Parse.
						item.ActivityDate = DateTime.SpecifyKind(DateTime.Parse(jitem.Value<string>("ActivityDate")), DateTimeKind.Utc).ToLocalTime();						
						// Each step flag is false when its key is missing, so an absent step reads
						// the same as one not done.
						item.Demo = jitem.Value<bool>("Demo"); 
						item.ManagerTO = jitem.Value<bool>("ManagerTO"); 
						item.WriteUp = jitem.Value<bool>("WriteUp"); 
						item.WalkAround = jitem.Value<bool>("WalkAround"); 
						item.TradeAppraisal = jitem.Value<bool>("TradeAppraisal"); 
						item.AftermarketTurnover = jitem.Value<bool>("AftermarketTurnover"); 
						item.FinanceTurnover = jitem.Value<bool>("FinanceTurnover"); 
						item.Desked = jitem.Value<bool>("Desked"); 
						item.ServiceWalk = jitem.Value<bool>("ServiceWalk"); 
						// The JSON key is GlobalCustomerID, while the property is
						// GlobalCustomerId.
						item.GlobalCustomerId = jitem.Value<int>("GlobalCustomerID");						
						
                        Data.Add(item);
                    }
                }
            }
            return this;
        }		
	}
}
