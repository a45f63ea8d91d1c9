/*
 * Reads and writes the notification preferences, a set of on/off flags, at an address keyed by
 * Global.DeviceToken, so Load and Save act on the same record for the current device.
 */
using System;
using LorleTro.Common;
using LorleTro.Common.Model.Enums;
using System.Threading.Tasks;

namespace LorleTro.Models
{
    public class NotificationSettings
    {
        public NotificationSettings() {}

        public bool NewInternetLeadReceived{get; set;}
        public bool LeadEmailResponseReceived{get;set;}
        public bool AppointmentReminder{get;set;}
        public bool NewPartsLeads{get;set;}
        public bool NewServiceLeads{get;set;}
        public bool WishListAlerts{get;set;}
        public bool SalesRepChangedAlerts{get;set;}
        public bool SkateAlerts{get;set;}
        public bool SalesRepChangedAlertToPrevious{get;set;}
        public bool VinLensCustomerOnWebsite{get;set;}
        public bool Prospect{get;set;}
        public bool ReceivedSMSForCustomer{get;set;}
        public bool UndeliverableEmail{get;set;}
        public bool IsVCTPushNotificationEnabled { get; set; }

		/// <summary>
		/// Returns the deserialized settings when the service reports success and null otherwise,
		/// so callers must handle a missing result.
		/// </summary>
		public static async Task<NotificationSettings> Load ()		
		{
			var url = string.Format ("{0}notificationsettings/{1}", Global.BaseCommunicationUrl, Global.DeviceToken);
			var responseText = await RestClient.Request2 (url);
			var result = new ServiceResult (responseText);
			
			if (result.Success) 
				return result.Deserialize<NotificationSettings> ();
			
			return null;
		}	
		
		/// <summary>
		/// Sends the settings object to the same device-keyed address that Load reads from, and
		/// returns only the Success flag.
		/// </summary>
		public static async Task<bool> Save (NotificationSettings settings)
		{
			var result = await ServiceResult.Save(settings, String.Format("{0}notificationsettings/{1}", Global.BaseCommunicationUrl, Global.DeviceToken), false);			
			return (result.Success);
		}
    }
}
