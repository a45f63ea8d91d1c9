/*
 * Record of one uploaded image file, keyed by correlation id and completion time.
 */
namespace LorleTro.Common.Controller
{
    using System;

    public class UploadedImage
    {
        public int CorrelationId { get; set; }

        public DateTime CompletedDate { get; set; }

        public string File { get; set; }
    }
}
