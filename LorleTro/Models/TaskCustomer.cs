/*
 * Holds one customer's lead summary together with its list of tasks, as plain properties with no
 * behaviour.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class TaskCustomer
    {
        public TaskCustomer() {}

        public int? AutoLeadID{get;set;}
        public int GlobalCustomerID{get; set;}
        public string CustomerFullName{get;set;}
        public string Vehicle{get;set;}
        public string LeadSource{get;set;}
        public string LeadStatus{get;set;}
		/// <summary>
		/// Nullable, so an absent status ID or hot-lead flag stays null instead of becoming 0 or
		/// false.
		/// </summary>
		public int? LeadStatusID { get; set; }
		public bool? IsHotLead { get; set; }
        public int LeadAge{get;set;}
        public DateTime LastUpdatedUTC{get; set;}
        public System.Collections.Generic.List<VinTask> Tasks { get; set; }
    }
}
