/*
 * Downloads a customer's timeline and turns each JSON entry into a TimelineItem or one of its
 * subclasses, choosing the type from ActivityType before Json.NET fills the properties. Each
 * entry's date is shifted to local time as it is read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleTro.Common;

namespace LorleTro.Models
{
    /// <summary>
    /// One entry of a customer's activity timeline. ActivityType "1" rows are notes and "9" rows
    /// appointments; Load returns those as their own types.
    /// </summary>
    public class TimelineItem
    {
        public string ActivityType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string UserFullName { get; set; }
        public DateTime ActivityDateUTC { get; set; }

        /// <summary>
        /// Null when the request fails.
        /// </summary>
        public static async Task<List<TimelineItem>> Load(int globalCustomerId)
        {
            var url = string.Format("{0}customers/{1}/timeline", Global.BaseCRMUrl, globalCustomerId);
            var result = new ServiceResult(await RestClient.Request2(url));
            // A successful reply without a Data array gives an empty list, not null, so callers
            // can tell that apart from a failure.
            if (!result.Success)
            {
                return null;
            }
            var items = new List<TimelineItem>();
            var data = result.JsonData.Value<JArray>("Data");
            if (data != null)
            {
                // Each Data element must be a JSON object; the cast in the foreach throws for any
                // other token.
                foreach (JObject o in data)
                {
                    var type = o.Value<string>("ActivityType");
                    TimelineItem item = type == "1" ? o.ToObject<NoteTimeline>()
                        : type == "9" ? o.ToObject<AppointmentTimeline>()
                        : o.ToObject<TimelineItem>();
                    // The parsed value is marked UTC and converted to the device's zone, so
                    // ActivityDateUTC holds local time afterwards: 14:00 becomes 09:00 at UTC-5.
                    // StartTimeUTC is left as parsed.
                    item.ActivityDateUTC = DateTime.SpecifyKind(item.ActivityDateUTC, DateTimeKind.Utc).ToLocalTime();
                    items.Add(item);
                }
            }
            return items;
        }
    }

    public class NoteTimeline : TimelineItem
    {
        public string Note { get; set; }
        public bool NoteVisible { get; set; }
    }

    public class AppointmentTimeline : TimelineItem
    {
        public string Subject { get; set; }
        public string Status { get; set; }
        public DateTime? StartTimeUTC { get; set; }
        public bool IsCustomerDashboard { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerEmail { get; set; }
    }
}
