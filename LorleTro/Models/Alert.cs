/*
 * Models a customer task alert and loads one customer's alerts from the CRM communication/alerts
 * endpoint, turning each TaskDateUTC into local time.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;

namespace LorleTro.Models {
    public class Alert {
        public Alert() {
            ;
        }

        public int GlobalCustomerID { get; set; }
        public long GlobalCustomerTaskID { get; set; }
        public int GlobalCustomerTaskTypeID { get; set; }
        public int? AutoLeadID { get; set; }
        public string SalesPersonFullName { get; set; }
        public int LeadAge { get; set; }
        public string Note { get; set; }
        public DateTime TaskDateUTC { get; set; }
        public bool Important { get; set; }
        public int DealerILMTemplateID { get; set; }
        public string TaskTypeName { get; set; }

        public static async System.Threading.Tasks.Task<List<Alert>> Load(int globalCustomerId) {
            var url = $"{Global.BaseCRMUrl}communication/alerts/?globalCustomerId={globalCustomerId}";

            var response = await RestClient.Request2(url);
            var result = new ServiceResult(response);

            // On failure this returns null, not an empty list. The callback tags TaskDateUTC as
            // UTC and converts it, so after loading it holds local time despite its name; for
            // example 14:00 becomes 09:00 on a UTC-5 device.
            return result.Success ? ServiceResult.GetList<Alert>(result, (i, o) => { i.TaskDateUTC = DateTime.SpecifyKind(i.TaskDateUTC, DateTimeKind.Utc).ToLocalTime(); }) : null;
        }
    }
}
