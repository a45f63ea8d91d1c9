/*
 * Sends a customer's licence data and its three photos to the CRM service, one request each, and
 * reduces every reply to a bool. The three image methods differ only in the path segment they pass
 * to UploadImage.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleTro.Common;

namespace LorleTro.Models
{
    /// <summary>
    /// A scanned driver's licence, stored against a customer together with the card and face photos.
    /// </summary>
    public class IdentificationCard
    {
        public int GlobalCustomerId { get; set; }

        public static async Task<bool> UpdateLicense(int globalCustomerId, IdentificationCard card)
        {
            // The customer id in the URL comes from the argument, not from the card's
            // GlobalCustomerId.
            var url = string.Format("{0}Customers/Identification/License/?id={1}", Global.BaseCRMUrl, globalCustomerId);
            var result = await ServiceResult.Save(card, url);
            return result.Success;
        }

        public static Task<bool> UpdateLicenseImage(int globalCustomerId, Stream jpeg)
        {
            return UploadImage("LicenseImage", globalCustomerId, jpeg);
        }

        public static Task<bool> UpdateBackImage(int globalCustomerId, Stream jpeg)
        {
            return UploadImage("BackImage", globalCustomerId, jpeg);
        }

        public static Task<bool> UpdateFaceImage(int globalCustomerId, Stream jpeg)
        {
            return UploadImage("FaceImage", globalCustomerId, jpeg);
        }

        /// <summary>
        /// Same reply rule as the insurance card upload: Success and a Data of true.
        /// </summary>
        private static async Task<bool> UploadImage(string kind, int globalCustomerId, Stream jpeg)
        {
            // Example: kind FaceImage and id 42 give
            // {BaseCRMUrl}Customers/Identification/FaceImage/?id=42.
            var url = string.Format("{0}Customers/Identification/{1}/?id={2}", Global.BaseCRMUrl, kind, globalCustomerId);
            var response = await RestClient.Request3(Global.Http_Post, "image/jpeg", jpeg, url);
            var result = ServiceResult.ParseResult<ServiceResult<bool>>(response);
            // The checks run left to right, so a null parse result or a null JsonData returns
            // false before anything is read from it.
            return result != null && result.Success && result.JsonData != null && result.JsonData.Value<bool>("Data");
        }
    }
}
