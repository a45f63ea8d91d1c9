/*
 * Holds two more inventory lookups and an SMS sender. BodyTypes and ExteriorColors each fetch a
 * simple list for a year, make and model through ServiceResult.LoadSimpleList, using the same
 * query shape as the other lookups. SMSPackage posts itself to the communication service's SMS
 * endpoint and reports only whether the call succeeded.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class BodyTypes
    {
        public string BodyType { get; set; }

        public async static System.Threading.Tasks.Task<List<BodyTypes>> Load(int year, string make, string model)
        {
            return await ServiceResult.LoadSimpleList<BodyTypes>(String.Format("{0}BodyType?year={1}&make={2}&model={3}",
                Global.BaseInventoryUrl, year, make, model));
        }
    }

    public class ExteriorColors
    {
        public string ColorName { get; set; }

        public async static System.Threading.Tasks.Task<List<ExteriorColors>> Load(int year, string make, string model)
        {
            return await ServiceResult.LoadSimpleList<ExteriorColors>(String.Format("{0}ExteriorColors?year={1}&make={2}&model={3}",
                Global.BaseInventoryUrl, year, make, model));
        }
    }

    public class SMSPackage
    {
        public string FriendlyName { get; set; }
        public string ReceiverPhoneNumber { get; set; }

        public string MesssageBody { get; set; }
        public int GlobalCustomerID { get; set; }

        public async static System.Threading.Tasks.Task<bool> Send(SMSPackage sms)
        {
            // Only the Success flag of the save result reaches the caller, so any other detail in
            // the response is not passed on.
            return (await ServiceResult.Save(sms, string.Format("{0}SMS", Global.BaseCommunicationUrl), true)).Success;
        }
    }

}
