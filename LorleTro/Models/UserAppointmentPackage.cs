/*
 * Loads appointments from the CRM activities/appointments endpoint in one request and splits the
 * response's Data object into past-due, scheduled and service lists. Each list is deserialized
 * through ServiceResult.GetList with a callback that converts its UTC timestamps to local time, so
 * after Load the converted date properties hold local time despite their UTC names. A failed
 * request returns null rather than an empty package.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;
using System.Threading.Tasks;

namespace LorleTro.Models
{
	public class UserAppointmentPackage
	{
		/// <summary>
		/// Starting with empty lists means a freshly built package has no null lists; Load then
		/// replaces all three with the deserialized ones.
		/// </summary>
		public UserAppointmentPackage ()
		{
            PastDueAppointment = new List<Appointment>();
            ScheduledAppointment = new List<Appointment>();
            ServiceAppointment= new List<ServiceAppointment>();
		}

        public List<Appointment> PastDueAppointment {get; set;}
        public List<Appointment> ScheduledAppointment {get;set;}
        public List<ServiceAppointment> ServiceAppointment {get;set;}        	  

        public static async Task<UserAppointmentPackage> Load()
		{
			var url = string.Format("{0}activities/appointments", Global.BaseCRMUrl);
            var data = await RestClient.Request2(url);	            
            var result = new ServiceResult(data);
			
			if (result.Success)
			{
				UserAppointmentPackage appointments = new UserAppointmentPackage();
				// All three lists are read from this one Data object by key name.
				var jobj = result.JsonData.Value<Newtonsoft.Json.Linq.JObject>("Data");

                var pastdues = ServiceResult.GetList<Appointment>(jobj, "PastDueAppointments", (i, o) =>
                {
                    // Optional times are converted only when present, so missing ones stay null;
                    // CreatedUTC is not nullable and is converted every time.
                    if (i.StartTimeUTC.HasValue) {
                        // SpecifyKind marks the stored value as UTC so that ToLocalTime shifts it:
                        // for example, 18:30 UTC becomes 20:30 at UTC+2.
                        i.StartTimeUTC = DateTime.SpecifyKind(i.StartTimeUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.EndTimeUTC.HasValue) {
                        i.EndTimeUTC = DateTime.SpecifyKind(i.EndTimeUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    i.CreatedUTC = DateTime.SpecifyKind(i.CreatedUTC, DateTimeKind.Utc).ToLocalTime();
                    if (i.ConfirmedUTC.HasValue) {
                        i.ConfirmedUTC = DateTime.SpecifyKind(i.ConfirmedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.CompletedUTC.HasValue)
                    {
                        i.CompletedUTC = DateTime.SpecifyKind(i.CompletedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.RescheduledUTC.HasValue) {
                        i.RescheduledUTC = DateTime.SpecifyKind(i.RescheduledUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.LastUpdatedUTC.HasValue)
                    {
                        i.LastUpdatedUTC = DateTime.SpecifyKind(i.LastUpdatedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                });

                appointments.PastDueAppointment = pastdues;

                // Applies the same conversion as the past-due callback, so any change to which
                // dates are converted must be made in both places.
                var appts = ServiceResult.GetList<Appointment>(jobj, "ScheduledAppointments", (i, o) =>
                {
                    if (i.StartTimeUTC.HasValue) {
                        i.StartTimeUTC = DateTime.SpecifyKind(i.StartTimeUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.EndTimeUTC.HasValue) {
                        i.EndTimeUTC = DateTime.SpecifyKind(i.EndTimeUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    i.CreatedUTC = DateTime.SpecifyKind(i.CreatedUTC, DateTimeKind.Utc).ToLocalTime();
                    if (i.ConfirmedUTC.HasValue) {
                        i.ConfirmedUTC = DateTime.SpecifyKind(i.ConfirmedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.CompletedUTC.HasValue) {
                        i.CompletedUTC = DateTime.SpecifyKind(i.CompletedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.RescheduledUTC.HasValue) {
                        i.RescheduledUTC = DateTime.SpecifyKind(i.RescheduledUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                    if (i.LastUpdatedUTC.HasValue) {
                        i.LastUpdatedUTC = DateTime.SpecifyKind(i.LastUpdatedUTC.Value, DateTimeKind.Utc).ToLocalTime();
                    }
                });

                appointments.ScheduledAppointment = appts;

                var serviceAppts = ServiceResult.GetList<ServiceAppointment>(jobj, "ServiceAppointments", (i, o) =>
                {
                    // Service appointments carry a single non-nullable AppointmentUTC, which is
                    // converted unconditionally.
                    i.AppointmentUTC = DateTime.SpecifyKind(i.AppointmentUTC, DateTimeKind.Utc).ToLocalTime();
                });

                appointments.ServiceAppointment = serviceAppts;

                return appointments;
			}
			
			// Reached when the service does not report success.
			return null;
		}
	}
}
