/*
 * Describes one appointment row from the CRM activities reports, and provides loading one report's
 * list for a period and posting a status change by appointment id.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;
using LorleTro.Enums;

namespace LorleTro.Models.DashboardObjects
{
    public class Appointment
    {
        public Appointment()
        {
        }

        public int GlobalCustomerId { get; set; }
        public string FullName { get; set; }
        public string Vehicle { get; set; }
        public int LeadStatusId { get; set; }
        public int AutoLeadId { get; set; }
        public DateTime StartTime { get; set; }
        public string Status { get; set; }
        public bool Completed { get; set; }
        public int GlobalCustomerAppointmentId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public int UserId { get; set; }
        public string CreatedFirstName { get; set; }
        public string CreatedLastName { get; set; }
        public string CreatedUTC { get; set; }
        public string ConfirmedFirstName { get; set; }
        public string ConfirmedLastName { get; set; }
        public int ConfirmedByUserId { get; set; }
        public string CompletedFirstName { get; set; }
        public string CompletedLastName { get; set; }
        public string CompletedUTC { get; set; }
        public string ConfirmedUTC { get; set; }
        public int CreatedByUserId { get; set; }
        public string Notes { get; set; }
        public string Description { get; set; }
        public string AppointmentTypeName { get; set; }

        public static async System.Threading.Tasks.Task<System.Collections.Generic.List<Appointment>> Load(DASHBOARD_REPORTS reportType, DASHBOARD_DATES date)
        {
            // Report names are picked by the enum's integer value, so DASHBOARD_REPORTS members
            // must stay in this order; a value of 0 selects all and 5 selects confirmed.
            string[] reports = new string[] { "all", "completed", "set", "cancelled", "missed", "confirmed" };
            // The period is sent one higher than the enum value, matching the other dashboard
            // loads.
            var url = string.Format("{0}activities/appointments/{1}?period={2}", Global.BaseCRMUrl, reports[(int)reportType], (int)date + 1);
            var json = await RestClient.Request2(url);

            var result = ServiceResult.ParseResult<DashboardResultAppointment>(json);
            // Null comes back when ParseResult returns null; otherwise the list from its Data
            // property is returned.
            return result != null ? result.Data : null;
        }

        public static async System.Threading.Tasks.Task<bool> UpdateStatus(APPOINTMENT_STATUS status, int id)
        {
            // Status names are likewise indexed by the APPOINTMENT_STATUS integer, so 0 becomes
            // Confirmed and 3 becomes Missed; the chosen name forms the last URL segment.
            string[] types = new string[] { "Confirmed", "Completed", "Cancelled", "Missed" };
            var url = string.Format("{0}activities/appointments/{1}/{2}", Global.BaseCRMUrl, id, types[(int)status]);
            // No body is sent, because the id and status in the URL carry the whole change.
            var result = await ServiceResult.Save<Appointment>(null, url, false);
            return result.Success;
        }
    }
}
