/*
 * Plain data holder for a service appointment with customer, advisor, time, vehicle, VIN,
 * estimated hours and comment; it has no logic.
 */
using System;

namespace LorleTro.Models {
    public class ServiceAppointment {
        public ServiceAppointment() {
            ;
        }

        public int GlobalCustomerID { get; set; }
        public string CustomerFullName { get; set; }
        public string ServiceAdvisorFullName { get; set; }
        public string AdvisorID { get; set; }
        /// <summary>
        /// Unlike the Alert and Appointment loaders, nothing here converts this time to local time.
        /// </summary>
        public DateTime AppointmentUTC { get; set; }
        public string Vehicle { get; set; }
        public string VIN { get; set; }
        public float TotalEstimatedHours { get; set; }
        public string Comment { get; set; }
    }
}
