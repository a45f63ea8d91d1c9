/*
 * Describes the device running the app: its token, hardware, operating system, screen resolution
 * and app version. It sends this to the CRM communication/devices endpoint through
 * ServiceResult.Save.
 */
using System.Threading.Tasks;
using LorleTro.Common;
 
namespace LorleTro.Models {
    public class MobileDevice {
        public MobileDevice() {
        }

        public string Token { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OperatingSystem { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string DeviceType { get; set; }
        public string DisplayType { get; set; }
        public int ResolutionWidth { get; set; }
        public int ResolutionHeight { get; set; }
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// Get-only, so it always reads 1 and callers cannot change it.
        /// </summary>
        public int Application { get { return 1; } }

        /// <summary>
        /// Returns only the Success flag of the save, dropping any error detail.
        /// </summary>
        public static async Task<bool> Update(MobileDevice device) {
            var result =
                await ServiceResult.Save(device, $"{Global.BaseCRMUrl}communication/devices", true);

            return result.Success;
        }         
    }
}
