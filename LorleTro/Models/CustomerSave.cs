/*
 * Saves a customer to the CRM and, through the richer overloads, follows up with identification
 * card data and up to three images keyed by the returned customer id. The byte-array overload
 * wraps each array in a stream and defers to the stream overload, which calls the plain save first
 * and only then uploads the rest.
 */
using System.IO;
using LorleTro.Common;
using LorleTro.Common.Model;

namespace LorleTro.Models
{
    public class CustomerSave : CustomerBase, ICustomer
    {
        public CustomerSave()
        {
        }

        public static async System.Threading.Tasks.Task<int?> Update(CustomerSave cust)
        {
            var result = await ServiceResult.Save(cust, string.Format("{0}customers/customer", Global.BaseCRMUrl));
            // Yields the id from the response's Data field, or null when the call fails.
            return result.Success ? result.JsonData.Value<int?>("Data") : null;
        }

        public static async System.Threading.Tasks.Task<int?> Update(CustomerSave custSave, IdentificationCard card, Stream backImage, Stream frontImage, Stream faceImage)
        {

            var gcId = await Update(custSave);
            // A negative id counts as failure, so no card or image uploads are attempted.
            var success = gcId != null && gcId >= 0;

            if (success)
            {
                if (card != null)
                {
                    card.GlobalCustomerId = gcId.Value;
                    // The non-short-circuiting & keeps every later upload running even after an
                    // earlier one fails, while any single failure still makes the overall result
                    // null.
                    success = success & await IdentificationCard.UpdateLicense(gcId.Value, card);
                }
                if (frontImage != null) success = success & await IdentificationCard.UpdateLicenseImage(gcId.Value, frontImage);
                if (backImage != null) success = success & await IdentificationCard.UpdateBackImage(gcId.Value, backImage);
                if (faceImage != null) success = success & await IdentificationCard.UpdateFaceImage(gcId.Value, faceImage);
                return success ? gcId : null;
            }
            

            return null;
        }

        public static System.Threading.Tasks.Task<int?> Update(CustomerSave custSave, IdentificationCard card, byte[] backImage, byte[] frontImage, byte[] faceImage)
        {
            Stream back = null;
            Stream front = null;
            Stream face = null;

            if (backImage != null)
            {
                back = new MemoryStream(backImage);
            }
            if (frontImage != null)
            {
                front = new MemoryStream(frontImage);
            }
            if (faceImage != null)
            {
                face = new MemoryStream(faceImage);
            }

            // Null arrays stay null streams, so the stream overload skips those uploads.
            return Update(custSave, card, back, front, face);
        }
    }
}
