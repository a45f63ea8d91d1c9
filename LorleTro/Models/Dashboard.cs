/*
 * Holds the manager dashboard's counts of leads, contacts, sales and appointments for one period,
 * filled by deserializing the CRM dashboard response into the whole object, including the nested
 * UserDashboard.
 */
using System;
using Newtonsoft.Json;
using LorleTro.Common;
using LorleTro.Enums;
using LorleTro.Models.DashboardObjects;

namespace LorleTro.Models
{
    public class Dashboard
    {
        public Dashboard()
        {
        }

        public int InternetLeads { get; set; }
        public int PhoneLeads { get; set; }
        public int WalkinLeads { get; set; }

        public int TotalLeads { get; set; }
        public int InboundCalls { get; set; }
        public int InboundEmails { get; set; }
        public int OutboundCalls { get; set; }
        public int OutboundEmails { get; set; }
        public int ReadEmails { get; set; }

        public int InboundText { get; set; }
        public int OutboundText { get; set; }
        public int Sold { get; set; }
        public int PencilCount { get; set; }

        public int Demos { get; set; }
        public int Visits { get; set; }
        public int Writeups { get; set; }
        public int MGRTOs { get; set; }
        public int TotalAppointments { get; set; }
        public int CompletedAppointments { get; set; }
        public int SetAppointments { get; set; }
        public int CancelledAppointments { get; set; }
        public int MissedAppointments { get; set; }
        public int ConfirmedAppointments { get; set; }

        public UserDashboard UserDashboard { get; set; }

        
        public static async System.Threading.Tasks.Task<Dashboard> Load(DASHBOARD_DATES date)
        {
            // The period query value is the enum's integer plus one, so an enum member with value
            // 0 is sent as period=1.
            var url = string.Format("{0}dashboard/manager/?period={1}", Global.BaseCRMUrl, (int)date + 1);
            var json = await RestClient.Request2(url);
            // The raw JSON from Request2 is wrapped in a ServiceResult, which supplies both the
            // success flag and the deserialization.
            var result = new ServiceResult(json);
            // Null is returned when the response reports failure, so callers must check for it.
            if (result.Success)
            {
                return result.Deserialize<Dashboard>();
            }

            return null;
        }
    }
}
