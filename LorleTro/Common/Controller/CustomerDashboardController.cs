/*
 * Decides whether a customer's dashboard shows the action drawer: only when the customer has an
 * automatic lead or an active lead status.
 */
using LorleTro.Models;

namespace LorleTro.Common.Controller
{
    public class CustomerDashboardController
    {
        public CustomerDashboardController()
        {
        }

        public bool ShouldShowActionDrawer(Customer customer)
        {
            return customer.AutoLeadId > 0 || customer.LeadStatus == LeadStatusType.Active;
        }
    }
}
