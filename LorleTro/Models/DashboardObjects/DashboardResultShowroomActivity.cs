/*
 * Parses a successful dashboard response into a list of ShowroomActivity entries, one per element
 * of the Data array, copying each field by name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;

namespace LorleTro.Models.DashboardObjects
{
	public class DashboardResultShowroomActivity : ServiceResult<List<ShowroomActivity>>
	{
		public DashboardResultShowroomActivity() : base()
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
                    // Data is replaced only after a successful parse with a Data key, so an empty
                    // array gives an empty list, not null.
                    Data = new List<ShowroomActivity>();
                    foreach (var jitem in jarray)
                    {
                        var item = new ShowroomActivity();
						item.CustomerFullName = jitem.Value<string>("CustomerFullName");
						item.AutoLeadVisitID = jitem.Value<int>("AutoLeadVisitID");
						item.SalespersonName = jitem.Value<string>("SalespersonName");
						item.VisitEvents = jitem.Value<int>("VisitEvents");
						item.LeadStatusTypeName = jitem.Value<string>("LeadStatusTypeName"); 
						item.LeadStatusName = jitem.Value<string>("LeadStatusName"); 
						// The ActivityDate text is parsed, marked as UTC and converted to the
						// device's local time; a missing date hands DateTime.Parse a null, which
						// throws ArgumentNullException.
						item.ActivityDate = DateTime.SpecifyKind(DateTime.Parse(jitem.Value<string>("ActivityDate")), DateTimeKind.Utc).ToLocalTime();						
						item.GlobalCustomerId = jitem.Value<int>("GlobalCustomerID");						

                        Data.Add(item);
                    }
                }
            }
            return this;
        }		
	}
}
