
/*
 * Plain property bag for an upload result: Processed and ErrorMessage strings, a photo ID and a
 * URL.
 */
namespace LorleTro.Models
{
    public class FileUploadResult
    {
        public FileUploadResult()
        {
        }

        public string Processed { get; set; }
        public string ErrorMessage { get; set; }
        public long PhotoID { get; set; }
        public string Url { get; set; }
    }
}
