/*
 * Holds call-tracking flags. The JSON constructor fills only CallTrackingEnabled, so the other
 * flags stay false and Reason stays null until they are set directly.
 */
namespace LorleTro.Common.Model
{
    using Newtonsoft.Json.Linq;

    public class CallTrackingSettings
    {
        public CallTrackingSettings(JObject json)
        {
            this.CallTrackingEnabled = json.Value<bool>("CallTrackingEnabled");
        }

        public bool CallTrackingEnabled { get; set; }

        public bool DealerOptedForCallTracking { get; set; }

        public bool DealerHasTwilioAccount { get; set; }

        public bool AgentHasRegisteredNumber { get; set; }

        public string Reason { get; set; }
    }
}
