/*
 * Carries a customer's ID, full name and lead status name as plain data.
 */
using LorleTro.Common;

namespace LorleTro.Models
{
    public class ActiveCustomer
    {
        public ActiveCustomer() {}

        public int GlobalCustomerID { get; set;}
        public string CustomerFullName { get; set; }
        public string LeadStatusName { get; set; }
    }
}
