/*
 * Fetches a contact's lead history from the CRM service and builds one AutoLeadNotesAndHistory per
 * entry. Load wraps the response in ServiceResult and hands each deserialised item, with its JSON,
 * to a callback. The callback converts the time, cleans the text and copies fields from the nested
 * Details object according to MessageProperty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using LorleTro.Enums;

namespace LorleTro.Models
{
    public class AutoLeadNotesAndHistory
    {
        public string AssociatedUserFullName { get; set; }

        public long AutoLeadMessageID { get; set; }
        public int AutoLeadID { get; set; }

        public int MessageType { get; set; }
        public int MessageProperty { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime MessageDateTimeUTC { get; set; }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string From { get; set; }

        #region Load

        public static async Task<List<AutoLeadNotesAndHistory>> Load(int globalCustomerId)
        {
            var url = string.Format(Global.BaseCRMUrl + "customers/v2/contacts/{0}/history", globalCustomerId);
            var content = await RestClient.Request2(url);
            var result = new ServiceResult(content);

            // A failed call yields null rather than an empty list, so callers must test for null
            // before using the result.
            return (result.Success) ? ServiceResult.GetList<AutoLeadNotesAndHistory>
                (result,
                (item, o) =>
                {
                    // The value is first marked as UTC without being shifted, then converted, so
                    // 14:00 UTC reads as 09:00 on a machine at UTC−5.
                    item.MessageDateTimeUTC = DateTime.SpecifyKind(item.MessageDateTimeUTC, DateTimeKind.Utc).ToLocalTime();

                    if (!string.IsNullOrEmpty(item.Description))
                    {
                        // Removes backslash-r and backslash-n written out as literal text, not
                        // real line breaks, so the words on either side are joined with no space.
                        item.Description = item.Description
                            .Replace("\\r\\n", string.Empty)
                            .Replace("\\r", string.Empty)
                            .Replace("\\n", string.Empty);
                    }

                    // An entry without Details keeps only its top-level fields, and its two ids
                    // stay zero.
                    var details = o.Value<JObject>("Details");

                    if (details != null)
                    {
                        item.AutoLeadMessageID = details.Value<long>("AutoLeadMessageID");
                        item.AutoLeadID = details.Value<int>("AutoLeadID");

                        //	Email/cost sheet sent
                        if (item.MessageProperty == (int)ActivitiesFilterWork.AutoLead_Communication_CustomerContacted_By_EMail_OutBound)
                        {
                            item.Subject = details.Value<string>("Subject");
                            item.Body = details.Value<string>("Body");

                            item.To = details.Value<string>("To");
                            item.From = details.Value<string>("From");
                        }
                        //	Note
                        else if (item.MessageProperty == (int)ActivitiesFilterWork.AutoLead_Communication_ClosingCommentsOrMessage)
                        {
                            // This overwrites the Description cleaned above, so a note's Message
                            // is not stripped of escape text.
                            item.Description = details.Value<string>("Message");
                        }
                    }
                }) : null;
        }

        #endregion
    }
}
