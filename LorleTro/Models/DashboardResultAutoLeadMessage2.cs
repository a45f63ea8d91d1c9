/*
 * Parses a successful response's Data array into AutoLeadMessage objects, handing each element to
 * AutoLeadMessage.LoadFromJson to fill a new instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Util;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;

namespace LorleTro.Models
{
	public class DashboardResultAutoLeadMessage2 : ServiceResult<List<AutoLeadMessage>>
	{
		public DashboardResultAutoLeadMessage2() 
		{
		}

        public override ServiceResult ParseJson(string json)
        {
            base.ParseJson(json);
            if (Success)
            {
                // Without a Data key, Data keeps its earlier value.
                if (JsonData.IsKeyDefined("Data"))
                {
                    var jarray = JsonData.Value<JArray>("Data");
                    Data = new List<AutoLeadMessage>();
                    foreach (var jitem in jarray)
                    {
                        var item = new AutoLeadMessage();
                        // The element is passed with an as-cast, so a non-object element reaches
                        // LoadFromJson as null.
                        AutoLeadMessage.LoadFromJson(jitem as JObject, item);
                        Data.Add(item);
                    }
                }
            }
            return this;
        }		
	}
}
