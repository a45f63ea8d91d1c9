/*
 * Describes one auto lead row for the dashboard's lead list and loads every auto lead for a chosen
 * period from the CRM.
 */
using System;
using System.Collections.Generic;
using LorleTro.Common;
using LorleTro.Enums;

namespace LorleTro.Models.DashboardObjects
{
    public class Lead
    {
        public Lead()
        {
        }

        public int GlobalCustomerId { get; set; }
        public string FullName { get; set; }
        public string Status { get; set; }
        public string SalesPersonFullName { get; set; }
        public string SplitSalesPersonFullName { get; set; }
        public string Source { get; set; }
        public string LeadTypeString { get; set; }
        public LEAD_TYPE LeadType { get; set; }
        public bool HaveBeenContacted { get; set; }
        public DateTime Created { get; set; }
        public DateTime? FirstAttemptedContactUTC { get; set; }
        public DateTime? LastAttemptedContactUTC { get; set; }
        public string CustomerType { get; set; }
        public string Vehicle { get; set; }

        public static async System.Threading.Tasks.Task<System.Collections.Generic.List<Lead>> Load(DASHBOARD_DATES date)
        {
            // The period is the DASHBOARD_DATES integer plus one, so a member with value 2 is
            // requested as period=3.
            var url = string.Format("{0}leads/autoleads/all/?period={1}", Global.BaseCRMUrl, (int)date + 1);
            var json = await RestClient.Request2(url);

            var result = ServiceResult.ParseResult<DashboardResultLead>(json);
            // A null parse result gives null rather than an empty list, so callers must tell a
            // failed load apart from a period with no leads.
            return result != null ? result.Data : null;
        }
    }
}
