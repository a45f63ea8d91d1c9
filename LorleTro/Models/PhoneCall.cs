/*
 * Describes one logged call and sends it to the CRM leads/log endpoint in a single save.
 */
using System;
using LorleTro.Common;
using System.Threading.Tasks;

namespace LorleTro.Models
{
    public class PhoneCall
    {
        public PhoneCall() {}

        public int Type { get; set; }
        public int GlobalCustomerID { get; set; }
        public int AutoLeadID { get; set; }
        public string NumberDialedCode { get; set; }
        public string CustomerContactedCode { get; set; }
		/// <summary>
		/// Nullable, so a call need not be tied to a task.
		/// </summary>
		public long? GlobalCustomerTaskID { get; set; }
		
		public bool CompleteTask { get; set; }
        public DateTime CallDateTimeUTC { get; set; }
        public DateTime? FollowUpCallDateTimeUTC { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// Passes the whole call to ServiceResult.Save and reduces the outcome to its Success flag.
        /// </summary>
        public static async Task<Boolean> LogCall(PhoneCall call)
        {
            var result = await ServiceResult.Save(call, string.Format("{0}leads/log", Global.BaseCRMUrl), true);
            return result.Success;
		}   
    }
}
