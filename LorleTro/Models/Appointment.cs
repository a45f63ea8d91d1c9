/*
 * Models a sales appointment, including who created, confirmed, completed, rescheduled and last
 * edited it, and loads one customer's appointments from the CRM activities/appointments endpoint.
 * Load builds the URL from the customer id and requests it. It wraps the response in ServiceResult
 * and, on success, builds the list with a callback that turns each UTC timestamp into local time.
 */
using System;
using System.Collections.Generic;

namespace LorleTro.Models {
    public class Appointment {
        public Appointment() {
            ;
        }

        public int GlobalCustomerID { get; set; }
        public string FullName { get; set; }
        public string Vehicle { get; set; }
        public int LeadStatusID { get; set; }
        public int AutoLeadID { get; set; }
        public DateTime? StartTimeUTC { get; set; }
        public DateTime? EndTimeUTC { get; set; }
        public string Status { get; set; }
        public bool Completed { get; set; }
        public int? GlobalCustomerAppointmentID { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public int UserID { get; set; }
        public string CreatedFirstName { get; set; }
        public string CreatedLastName { get; set; }
        public int CreatedByUserID { get; set; }
        public DateTime CreatedUTC { get; set; }
        public string ConfirmedFirstName { get; set; }
        public string ConfirmedLastName { get; set; }
        public int? ConfirmedByUserID { get; set; }
        public DateTime? ConfirmedUTC { get; set; }
        public string CompletedFirstName { get; set; }
        public string CompletedLastName { get; set; }
        public int CompletedByUserID { get; set; }
        public DateTime? CompletedUTC { get; set; }
        public string RescheduledFirstName { get; set; }
        public string RescheduledLastName { get; set; }
        public int? RescheduledByUserID { get; set; }
        public DateTime? RescheduledUTC { get; set; }
        public string LastEditedFirstName { get; set; }
        public string LastEditedLastName { get; set; }
        public int? LastEditByUserID { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
        public string AppointmentTypeName { get; set; }
        public string Subject { get; set; }
        public string Memo { get; set; }

        /// <summary>
        /// Returns null rather than an empty list when the service result is not successful, so
        /// callers must check for null before using the list.
        /// </summary>
        public static async System.Threading.Tasks.Task<List<Appointment>> Load(int globalCustomerId) {
            var url = $"{Common.Global.BaseCRMUrl}activities/appointments/?globalcustomerid={globalCustomerId}";

            var response = await Common.RestClient.Request2(url);
            var result = new ServiceResult(response);

            return result.Success ? ServiceResult.GetList<Appointment>(result, (i, o) =>
                    {
                        // CreatedUTC is not nullable, so it is converted unconditionally.
                        // SpecifyKind only relabels the value as UTC, and ToLocalTime then shifts
                        // it; for example 14:00 becomes 16:00 on a UTC+2 device.
                        i.CreatedUTC = DateTime.SpecifyKind(i.CreatedUTC, DateTimeKind.Utc).ToLocalTime();
                        // The nullable times are converted only when present, so a missing time
                        // stays null. After this callback every property here whose name ends in
                        // UTC holds local time.
                        if (i.StartTimeUTC.HasValue)
                            i.StartTimeUTC = DateTime.SpecifyKind(i.StartTimeUTC.Value, DateTimeKind.Utc).ToLocalTime();
                        if (i.EndTimeUTC.HasValue)
                            i.EndTimeUTC = DateTime.SpecifyKind(i.EndTimeUTC.Value, DateTimeKind.Utc).ToLocalTime();
                        if (i.ConfirmedUTC.HasValue)
                            i.ConfirmedUTC = DateTime.SpecifyKind(i.ConfirmedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                        if (i.CompletedUTC.HasValue)
                            i.CompletedUTC = DateTime.SpecifyKind(i.CompletedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                        if (i.RescheduledUTC.HasValue)
                            i.RescheduledUTC = DateTime.SpecifyKind(i.RescheduledUTC.Value, DateTimeKind.Utc).ToLocalTime();
                        if (i.LastUpdatedUTC.HasValue)
                            i.LastUpdatedUTC = DateTime.SpecifyKind(i.LastUpdatedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }) : null;
        }
    }
}
