/*
 * Posts a customer and an auto lead together to the CRM customer-leads endpoint and hands back the
 * ids the server assigned to them.
 */
using Newtonsoft.Json;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class CustomerLeadPackage
    {
        public CustomerLeadPackage()
        {
        }

        public int GlobalCustomerId { get; set; }
        public int AutoLeadId { get; set; }
        public CustomerSave Customer { get; set; }
        public AutoLeadSave AutoLead { get; set; }

        public static async System.Threading.Tasks.Task<CustomerLeadPackage> Add(CustomerLeadPackage pkg)
        {
            var result = await ServiceResult.Save(pkg, string.Format("{0}leads/customerleads", Global.BaseCRMUrl));
            if (result.Success)
            {
                var cld = result.JsonData.Value<Newtonsoft.Json.Linq.JObject>("Data");
                // The returned package holds only the two ids read from the response's Data
                // object; Customer and AutoLead stay null, and a failed save yields null instead.
                return new CustomerLeadPackage { GlobalCustomerId = cld.Value<int>("GlobalCustomerID"), AutoLeadId = cld.Value<int>("AutoLeadID") };
            }

            return null;
        }
    }
}
