/*
 * Parses a successful response's Data array into CustomerLeadDetail objects, each filled by
 * CustomerLeadDetail.LoadFromJson, the same loader the call lead parser uses for its shared
 * fields.
 */
using System.Collections.Generic;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;

namespace LorleTro.Models
{
	public class DashboardResultCustomerLeadDetail : ServiceResult<List<CustomerLeadDetail>>
	{
		public DashboardResultCustomerLeadDetail() 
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
                    // The list is built fresh on each parse; an empty array yields an empty list.
                    Data = new List<CustomerLeadDetail>();
                    foreach (var jitem in jarray)
                    {
                        var item = new CustomerLeadDetail();
                        // A non-object element is passed as null because of the as-cast.
                        CustomerLeadDetail.LoadFromJson(jitem as JObject, item);
                        Data.Add(item);
                    }
                }
            }
            return this;
        }		
	}
}
