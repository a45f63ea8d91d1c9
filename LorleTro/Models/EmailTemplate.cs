/*
 * Lists a dealer's e-mail templates and asks the CRM service to fill one in for a given customer
 * and lead. Load and Generate share the dealers/emailtemplates URL. Generate posts an
 * EmailTemplateGenerateInput as JSON and reads the Subject and Body of the filled message from the
 * reply's Data object.
 */
using System;
using System.Collections.Generic;
using LorleTro.Enums;
using System.Threading.Tasks;
using LorleTro.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleTro.Models
{
    /// <summary>
    /// Generate serialises this as the POST body, so its property names become the JSON keys.
    /// </summary>
    public class EmailTemplateGenerateInput
    {
        public int DealerILMTemplateID { get; set; }
        public int GlobalCustomerID { get; set; }
        public int AutoLeadID { get; set; }
        public int StationaryID { get; set; }
    }

    public class EmailTemplateGenerateOutput
    {
        public string Body { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>
    /// ILM stands for InternetLeadMessages meaning e-mail templates
    /// </summary>
    public class EmailTemplate
    {
        public int DealerILMTemplateID { get; set; }
        public string TemplateName { get; set; }

        #region Load

        public static async Task<List<EmailTemplate>>  Load()
        {
            var url = string.Format(Global.BaseCRMUrl + "dealers/emailtemplates");
            var result = await ServiceResult.LoadSimpleList<EmailTemplate>(url);

            return result;
        }

        #endregion

        #region Generate

        public static async Task<EmailTemplateGenerateOutput> Generate(EmailTemplateGenerateInput template)
        {
            var url = string.Format(Global.BaseCRMUrl + "dealers/emailtemplates");
            var input = JsonConvert.SerializeObject(template);
            var content = await RestClient.Request2("POST", "application/json", null, input, url);
            var result = new ServiceResult(content);

            if (result.Success)
            {
                var jobj = result.JsonData.Value<JObject>("Data");
                // The clean-up that follows turns the text He said \"hi\" into He said 'hi' and
                // drops literal \r\n escape text.
                var gen = new EmailTemplateGenerateOutput { Subject = jobj.Value<string>("Subject"), Body = jobj.Value<string>("Body") };

                //  Unescape body (there should be none anyway)
                gen.Body = gen.Body.Replace("\\\"", "'").Replace("\\r\\n", string.Empty);

                return gen;
            }

            // Null means the call did not succeed.
            return null;
        }

        #endregion
    }
}
