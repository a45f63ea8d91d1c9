/*
 * Fetches push notifications for a device, or one notification by ID, from the communication
 * service, and can mark one as read. Both loaders convert CreatedUTC to local time after
 * deserializing, so once loaded that property holds local time despite its name. When the service
 * does not report success, the loaders return null rather than throwing from this code.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;
using LorleTro.Common.Model.Enums;
using System.Threading.Tasks;

namespace LorleTro.Models
{
    public class Notification
    {
        public Notification() {}

        public int AlertLogID {get; set;}
        public string Message{get;set;}
        public int GlobalCustomerID{get;set;}
        public string FirstName{get; set;}
        public string LastName{get; set;}
        public string Status{get; set;}
        public string Source{get; set;}
        public bool HasBeenRead{get;set;}
        public DateTime CreatedUTC{get; set;}
        public long PushNotificationReferenceID{get;set;}
        public NotificationType PushNotificationAlertTypeID{get;set;}
        public string Email{get; set;}

        /// <summary>
        /// Global.MaxNotifications is sent as the limit query parameter and caps how many
        /// notifications are requested.
        /// </summary>
        public static async Task<List<Notification>>
            Load(string deviceToken)
        {
            var url = string.Format("{0}notifications/?deviceToken={1}&limit={2}", Global.BaseCommunicationUrl, deviceToken, Global.MaxNotifications);
            var responseText = await RestClient.Request2(url);
            var result = new ServiceResult(responseText);

            if (result.Success)
            {
                var notifications = ServiceResult.GetList<Notification>(result, (item, o) =>
                {
                    // SpecifyKind makes the value count as UTC whatever Kind the deserializer gave
                    // it, so ToLocalTime shifts it: for example, 14:00 becomes 09:00 at UTC−5.
                    item.CreatedUTC = DateTime.SpecifyKind(item.CreatedUTC, DateTimeKind.Utc).ToLocalTime();
                });

                return notifications;
            }

            return null;
        }

        public static async Task<Notification> Load(int notificationId)
        {
            var url = string.Format("{0}notifications/{1}/", Global.BaseCommunicationUrl, notificationId);
            var responseText = await RestClient.Request2(url);
            var result = new ServiceResult(responseText);
            
            if (result.Success)
            {
                // The notification sits under the response's Data key, and a missing key returns
                // null before any deserialize is attempted.
                var item = result.JsonData.Value<Newtonsoft.Json.Linq.JObject>("Data");
                if (item == null)
                {
                    return null;
                }
                else
                {
                    var notification = Newtonsoft.Json.JsonConvert.DeserializeObject<Notification>(item.ToString());
                    notification.CreatedUTC = DateTime.SpecifyKind(notification.CreatedUTC, DateTimeKind.Utc).ToLocalTime();

                    return notification;
                }
            }
            
            return null;
        }

        
        public static async Task<Boolean> MarkNotificationAsRead(int notificationID)
        {
            // Sends no body to notifications/{id} and reduces the outcome to its Success flag, so
            // callers get no error detail.
            var result = await ServiceResult.Save<Notification>(null, string.Format("{0}notifications/{1}", Global.BaseCommunicationUrl, notificationID), true);
            return result.Success;
        }
    }
}
