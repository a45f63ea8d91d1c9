using System.Threading.Tasks;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class MobileAppRequirements
    {
        public string RequiredApplicationVersion { get; set; }
        public string ApplicationUpdateLocation { get; set; }
        public int ApplicationUpdateMaxDelayDays { get; set; }
    }

    public static class MobileApplication
    {
        /// <summary>
        /// The version this platform's app must have, asked before login. Null when the service
        /// reports failure, so the check is skipped.
        /// </summary>
        public static async Task<MobileAppRequirements> GetRequirements(int platform)
        {
            var url = string.Format("{0}mobile/requirements/{1}", Global.BaseCRMUrl, platform);
            var result = new ServiceResult(await RestClient.Request2(url));
            return result.Deserialize<MobileAppRequirements>();
        }
    }
}
