/*
 * Loads one customer's dashboard summary, with its info flags, appointment, task and attachment
 * counts, and permissions, from the CRM dashboard endpoint. ServiceResult.Deserialize fills the
 * summary. The nested Data.Customer object is then read again as a full Customer, marked FullLoad,
 * and given a trimmed CompanyName.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class CustomerDashboard
    {
        public CustomerDashboard()
        {
        }

        public Customer Customer { get; set; }
        public bool HasSaleInfo { get; set; }
        public bool HasVehicleInfo { get; set; }
        public bool HasTradeInInfo { get; set; }
        public int AppointmentCount { get; set; }
        public int TaskCount { get; set; }
        public bool CanSendEmail { get; set; }
        public bool CanCreateCallLog { get; set; }
        public bool CanCreateAppointment { get; set; }
        public int AttachmentCount { get; set; }

        public static async Task<CustomerDashboard> Load(int customerId)
        {
            string url = string.Format("{0}dashboard/customer/{1}", Global.BaseCRMUrl, customerId);

            var result = await RestClient.Request2(url);
            var response = new ServiceResult(result);
            // A null result from Deserialize is passed back to the caller, and in that case the
            // customer is not parsed.
            var dashboard = response.Deserialize<CustomerDashboard>();
            if (dashboard != null)
            {
                // Parses Customer from the raw Data.Customer JSON rather than using what
                // Deserialize set, so every Customer field is read.
                var c = Newtonsoft.Json.JsonConvert.DeserializeObject<Customer>(response.JsonData.Value<JObject>("Data").Value<JObject>("Customer").ToString());
                c.FullLoad = true;
                c.CompanyName = Utils.TrimNull(c.CompanyName);
                dashboard.Customer = c;
            }

            return dashboard;
        }
    }
}
