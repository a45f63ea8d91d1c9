/*
 * Holds the fields sent when saving a customer appointment and saves them through
 * ServiceResult.Save to the CRM activities/appointments endpoint, reporting only success or
 * failure.
 */
using System;
using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models {
    public class GlobalCustomerAppointmentBase {
        public GlobalCustomerAppointmentBase() {
            ;
        }
        
        public int? AutoLeadID { get; set; }
        public int? GlobalCustomerAppointmentID { get; set; }
        public int GlobalCustomerID { get; set; }
        public DateTime? StartTimeUTC { get; set; }
        public string Subject { get; set; }
        public string Memo { get; set; }
        public int AssignedToUserID { get; set; }
        public int? GlobalCustomerAppointmentTypeID { get; set; }

        /// <summary>
        /// Returns only the Success flag, so any error detail in the service result is dropped.
        /// StartTimeUTC is sent as given, with no local-to-UTC conversion here.
        /// </summary>
        public static async Task<bool> Save(GlobalCustomerAppointmentBase app) {
            var result =
                await ServiceResult.Save(app, $"{Global.BaseCRMUrl}activities/appointments", true);

            return result.Success;
        }
    }
}
