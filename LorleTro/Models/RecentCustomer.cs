/*
 * Extends the customer summary with the time it was viewed.
 */
using System;
using LorleTro.Common;

namespace LorleTro.Models
{
    public class RecentCustomer : ActiveCustomer
    {
        public RecentCustomer() {}

        public DateTime Viewed { get; set; }
    }
}
