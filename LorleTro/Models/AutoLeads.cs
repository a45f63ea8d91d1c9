/*
 * Groups static calls that act on a lead through the CRM service: reactivating it, checking
 * whether the customer may get a new active lead, fetching a message body and attaching vehicles.
 * Writes go through ServiceResult.Save, and reads go through RestClient.Request2 wrapped in
 * ServiceResult. Each call reports its outcome as a bool or a string.
 */
using System;
using System.Threading.Tasks;
using LorleTro.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Model;

namespace LorleTro.Models
{
    public class AutoLeads
    {        
        public async static Task<bool> Reactivate(int autoLeadId, int globalCustomerId)
        {
            var url = string.Format("{0}leads/autoleads/{1}/reactivate/?globalcustomerid={2}", Global.BaseCRMUrl, autoLeadId, globalCustomerId);
            // All parameters travel in the query string, so no body object is sent.
            var result = await ServiceResult.Save<AutoLeads>(null, url, false);
            return result.Success;
        }

        public async static Task<bool> AbleToAdd(int globalCustomerId)
        {
            var url = string.Format("{0}leads/permissions/addactive/?globalcustomerid={1}", Global.BaseCRMUrl, globalCustomerId);
            var jsonResponse = await RestClient.Request2(url);

            var result = new ServiceResult(jsonResponse);
            var hasPermission = false;

            // A failed call or missing Data leaves hasPermission false, with no message set.
            if (result.Success && result.JsonData["Data"] != null)
            {
                var jData = result.JsonData.Value<JObject>("Data");
                hasPermission = jData.Value<bool>("HasPermission");
                if (!hasPermission)
                {
                    var message = jData.Value<string>("Message");
                    // The denial reason is stored in Global.ErrorMessage for the caller to show;
                    // it is not cleared when permission is granted.
                    Global.ErrorMessage = message;
                }
               
            }
            
            return hasPermission;
        }

        public async static Task<string> LoadEmail(long autoLeadMessageId, int leadMessageTypeId)
        {
            var url = string.Format("{0}leads/autoleadmessages/{1}/?leadmessagetypeid={2}", Global.BaseCRMUrl, autoLeadMessageId, leadMessageTypeId);
             var jsonResponse = await RestClient.Request2(url);

            var result = new ServiceResult(jsonResponse);
            
            if (result.Success && result.JsonData["Data"] != null)
            {
                // Data holds the message body as a plain string rather than an object.
                var body = result.JsonData.Value<string>("Data");
                return body;
            }

            return null;
        }

        // Adds vehicle
        public async static Task<bool> AddVehicle(int autoLeadId, int? autoId, bool primary)
        {
            // Unlike AddVehicleByVin, the lead id goes in the URL, not in the posted body.
            var addVehicle = new AddVehicle();
            addVehicle.AutoID = autoId;
            addVehicle.Primary = primary;
            var result = await ServiceResult.Save<AddVehicle>(addVehicle, string.Format("{0}leads/autoleads/{1}/addvehicle", Global.BaseCRMUrl, autoLeadId), true);
            return result.Success;
        }

        //Adds by Vin Number
     
        public async static Task<bool> AddVehicleByVin(int autoLeadId, string vin)
        {
            var addVehicle = new AddVehicleVin();
            addVehicle.AutoLeadId = autoLeadId;
            addVehicle.DealerId = LorleTro.Common.Global.DealerId;
            addVehicle.VIN = vin;
            var result = await ServiceResult.Save<AddVehicleVin>(addVehicle, string.Format("{0}Leads/VehicleOfInterest", Global.BaseCRMUrl), true);

            // Success here depends on the IsSuccessful flag inside Data rather than on
            // result.Success, and a null result or missing Data counts as failure.
            return  result != null && result.JsonData != null && result.JsonData.Value<JObject>("Data") != null && result.JsonData.Value<JObject>("Data").Value<bool>("IsSuccessful");
        }
    }
}
