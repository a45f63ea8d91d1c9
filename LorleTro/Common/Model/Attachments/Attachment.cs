/*
 * Data types and two service calls for creating a customer attachment and then adding resources
 * such as images to it. CreateAttachment posts a request to the CRM attachments endpoint and
 * returns the created record. CreateResource posts content to the resources endpoint of one
 * attachment, so the attachment must already have an ID before resources can be added.
 */
using System.Threading.Tasks;
using LorleTro.Common;
using LorleTro.Models;

namespace LorleTro.Common.Model.Attachments
{
    /// <summary>
    /// Declaration order is the order of the type picker's rows after its placeholder; 0 is
    /// not a type.
    /// </summary>
    public enum AttachmentType
    {
        /// <summary>
        /// Starting at 1 leaves 0, the value of an unset field, outside the valid types; the
        /// members that follow are 2, 3 and 4.
        /// </summary>
        TitleApp = 1,
        DriversLicense,
        Evalution,
        CustomerDoc,
    }

    /// <summary>
    /// Other is 0, so a request whose Type is never set is sent as Other.
    /// </summary>
    public enum AttachmentResourceType
    {
        Other,
        TitleAppFront,
        Image,
    }

    public class CreateAttachmentRequest
    {
        public long DealerId { get; set; }
        public long CustomerId { get; set; }
        public AttachmentType Type { get; set; }
        public string Description { get; set; }
    }

    public class CreateResourceRequest
    {
        /// <summary>
        /// Sent with the resource; the attachment ID also forms part of the request URL.
        /// </summary>
        public long DealerId { get; set; }
        public long AttachmentId { get; set; }
        public AttachmentResourceType Type { get; set; }
        /// <summary>
        /// Sent as base64 text.
        /// </summary>
        public byte[] Content { get; set; }
    }

    public class Attachment
    {
        public long? AttachmentId { get; set; }
        public long CustomerId { get; set; }
        public AttachmentType Type { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Null when the service reports failure.
        /// </summary>
        public static async Task<Attachment> CreateAttachment(CreateAttachmentRequest request)
        {
            // The base URL is joined with no separator, so it must end with one for the path to
            // end in /attachments.
            var result = await ServiceResult.Save(request, string.Format("{0}attachments", Global.BaseCRMUrl));
            return result.Deserialize<Attachment>();
        }
    }

    public class AttachmentResource
    {
        public long? ResourceId { get; set; }
        public long AttachmentId { get; set; }
        public AttachmentResourceType Type { get; set; }

        public static async Task<AttachmentResource> CreateResource(CreateResourceRequest request)
        {
            // Example: AttachmentId 42 gives the base URL followed by attachments/42/resources.
            var url = string.Format("{0}attachments/{1}/resources", Global.BaseCRMUrl, request.AttachmentId);
            var result = await ServiceResult.Save(request, url);
            return result.Deserialize<AttachmentResource>();
        }
    }
}
