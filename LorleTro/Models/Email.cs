/*
 * Sends and fetches lead emails through the communication service at Global.BaseCommunicationUrl.
 * Send builds an Email from its arguments and returns only the success flag of ServiceResult.Save.
 * Load and LoadLastCustomerReply request a URL, wrap the JSON in a ServiceResult and share Parse
 * to turn its Data object into an Email. Each loader yields null when the service reports failure
 * or sends no Data object.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using LorleTro.Common.Util;

namespace LorleTro.Models
{
    public class Email
    {
        public Email()
        {
        }

        public int GlobalCustomerID { get; set; }
        public int AutoLeadID { get; set; }
        public long AutoLeadMessageID { get; set; }
        public string To { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public int? DealerILMTemplateID { get; set; }
        public long? GlobalCustomerTaskID { get; set; }
        public bool? MovedBit { get; set; }
        public int LeadMessageTypeID { get; set; }
        public DateTime MessageTimeUTC { get; set; }

        public static async Task<bool> Send(int globalCustomerId, int autoLeadId, long taskId, string to, string subject, string body)
        {
            var email = new Email();
            email.GlobalCustomerID = globalCustomerId;
            email.AutoLeadID = autoLeadId;
            email.GlobalCustomerTaskID = taskId;
            email.To = to;
            email.Subject = subject;
            // The body goes through HtmlUtil.FixImages before it is stored; From, MovedBit,
            // LeadMessageTypeID and the other unset fields stay at their defaults.
            email.Body = HtmlUtil.FixImages(body);

            var url = string.Format("{0}emails", Global.BaseCommunicationUrl);
            var result = await ServiceResult.Save(email, url, true);
            return result.Success;
        }

        public static async Task<Email> Load(long autoLeadMessageId)
        {
            var url = string.Format("{0}emails/?autoleadmessageid={1}", Global.BaseCommunicationUrl, autoLeadMessageId);
            var json = await RestClient.Request2(url);
            var result = new ServiceResult(json);
            var email = Parse(result);
            return email;
        }

        public static async Task<Email> LoadLastCustomerReply(int globalCustomerId)
        {
            var url = string.Format("{0}emails/getLastCustomerReply?globalcustomerid={1}", Global.BaseCommunicationUrl, globalCustomerId);
            var json = await RestClient.Request2(url);
            var result = new ServiceResult(json);
            var email = Parse(result);
            return email;
        }

        private static Email Parse(ServiceResult result)
        {
            if (result.Success)
            {
                var data = result.JsonData.Value<JObject>("Data");
                // When the response has no Data entry, Parse returns null instead of
                // deserializing.
                if (data == null) return null;
                var email = JsonConvert.DeserializeObject<Email>(data.ToString());
                // SpecifyKind relabels the parsed time as UTC without moving it, and ToLocalTime
                // then shifts it, so a stored 14:00 on a device at UTC−5 becomes 09:00; after
                // loading, MessageTimeUTC holds local time.
                email.MessageTimeUTC = DateTime.SpecifyKind(email.MessageTimeUTC, DateTimeKind.Utc).ToLocalTime();
                return email;
            }
            return null;
        }
    }
}
