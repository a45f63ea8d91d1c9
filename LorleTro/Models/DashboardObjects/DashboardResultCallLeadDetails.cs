/*
 * Parses a successful dashboard response whose Data array holds call leads into a list of
 * CallLeadDetails, one per element.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;

namespace LorleTro.Models.DashboardObjects
{
	public class DashboardResultCallLeadDetails : ServiceResult<List<CallLeadDetails>>
	{
		public DashboardResultCallLeadDetails() : base()
		{
		}

        public override ServiceResult ParseJson(string json)
        {
            base.ParseJson(json);
            // On failure, or with no Data key, Data keeps its earlier value, which is null on a
            // new instance.
            if (Success)
            {
                if (JsonData.IsKeyDefined("Data"))
                {
                    var jarray = JsonData.Value<JArray>("Data");
                    Data = new List<CallLeadDetails>();
                    foreach (var jitem in jarray)
                    {
                        var item = new CallLeadDetails();
						// The shared CustomerLeadDetail loader fills the common lead fields first;
						// the two name fields are then read on top of them.
						CustomerLeadDetail.LoadFromJson(jitem as JObject, item);

						item.LeadSourceName = jitem.Value<string>("LeadSourceName");
						item.LeadStatusName = jitem.Value<string>("LeadStatusName");

                        Data.Add(item);
                    }
                }
            }
            return this;
        }		
	}
}
