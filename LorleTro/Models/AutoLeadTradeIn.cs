/*
 * Models a vehicle offered in trade on an auto lead and reads, deletes and saves such trades
 * through the CRM leads/AutoLeadTrade endpoint. Each static method builds its URL from
 * Global.BaseCRMUrl and reduces the service reply through ServiceResult. Load returns the list or
 * null, while Delete and Save return only the success flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorleTro.Common;
using Newtonsoft.Json.Linq;

namespace LorleTro.Models
{
    public class AutoLeadTradeIn
    {
        /// <summary>
        /// Amount 'subtracted' from Customer's DealAssignedValue
        /// </summary>
        public decimal? AssignedValue { get; set; }

        /// <summary>
        /// Every value-type field here is nullable, so it can hold "no value", which zero could not
        /// express.
        /// </summary>
        public int? AutoLeadID { get; set; }

        /// <summary>
        /// AutoLeadTradeID identifies one trade and is the key Delete takes, while AutoLeadID is
        /// the lead that Load asks for.
        /// </summary>
        public int? AutoLeadTradeID { get; set; }

        /// <summary>
        /// i.e. "Pickup", "Wagon"
        /// </summary>
        public string BodyStyle { get; set; }

        /// <summary>
        /// Exterior Color
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// i.e. "Poor", "Good", "Excellent"
        /// </summary>
        public string Condition { get; set; }
        public short? Doors { get; set; }
        public string DriveType { get; set; }
        public string EngineName { get; set; }
        public string InteriorColorName { get; set; }
        public string Make { get; set; }
        public string Memo { get; set; }

        /// <summary>
        /// i.e, 200000
        /// </summary>
        public int? Mileage { get; set; }
        public string Model { get; set; }
        public string ModelTrim { get; set; }
        public byte? TradeNumber { get; set; }
        public string TransmissionName { get; set; }

        public string VIN { get; set; }

        /// <summary>
        /// i.e, 2010
        /// </summary>
        public short? YearName { get; set; }

        #region Load

        public static async Task<List<AutoLeadTradeIn>> Load(int autoLeadId)
        {
            var url = string.Format(Global.BaseCRMUrl + "leads/AutoLeadTrade/{0}/", autoLeadId);
            var result = await RestClient.Request2(url);
            var serviceResult = new ServiceResult(result);

            // Null signals a failed call, as distinct from whatever list GetList returns on
            // success.
            return (serviceResult.Success) ? ServiceResult.GetList<AutoLeadTradeIn>(serviceResult) : null;
        }

        #endregion

        #region Delete

        public static async Task<bool> Delete(int autoLeadTradeId)
        {
            // The trade id travels in the query string, whereas Load puts the lead id in the path.
            var url = string.Format(Global.BaseCRMUrl + "leads/AutoLeadTrade/?autoLeadTradeID={0}", autoLeadTradeId);
            var content = await RestClient.Request2("DELETE", url);
            var result = new ServiceResult(content);

            return result.Success;
        }

        #endregion

        #region Save

        public static async Task<bool> Save(AutoLeadTradeIn trade)
        {
            var url = Global.BaseCRMUrl + "leads/AutoLeadTrade/";
            // Only the Success flag of the ServiceResult.Save result reaches the caller.
            var result = await ServiceResult.Save(trade, url, true);

            return result.Success;
        }

        #endregion
    }
}
