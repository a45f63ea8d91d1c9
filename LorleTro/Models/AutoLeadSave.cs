/*
 * Posts edits of a lead to the CRM service and lets the signed-in user take over a lead's primary
 * sales rep slot. PromoteSalesPerson checks CanPromoteSalesPerson, reloads the lead through
 * AutoLeadSummary.Load and saves a copy in which Global.CurrentUserId is the current rep and the
 * previous rep becomes the split rep.
 */
using System;
using Newtonsoft.Json;
using LorleTro.Common;

namespace LorleTro.Models
{
	public class AutoLeadSave
	{
		public int AutoLeadID{ get; set;}
		public int? GlobalCustomerID{ get; set;}
		public int? LeadSourceID{ get; set;}
		public int? LeadTypeID{ get; set;}
		public int? CurrentSalesRepUserID{ get; set;}
		public int? SplitSalesRepUserID{ get; set;}
		public string SaleNotes{ get; set;}
		public bool OnShowRoom{get; set;}

		// Saves Lead
		public async static System.Threading.Tasks.Task<bool> Save(AutoLeadSave autoLead)
		{
		    var result = await ServiceResult.Save<AutoLeadSave> (autoLead, string.Format("{0}leads/autoleads/PostSave/", Global.BaseCRMUrl), true);
            return result.Success;
		}
        
        /// <summary>
        /// True only when a customer is given and the signed-in user is neither its current nor its
        /// split rep.
        /// </summary>
        public static bool CanPromoteSalesPerson(Customer customer) 
        {
            if (customer == null)
                return false;

            return customer.CurrentSalesRepUserID != Global.CurrentUserId && customer.SplitSalesRepUserID != Global.CurrentUserId;
        }

        public async static System.Threading.Tasks.Task<bool> PromoteSalesPerson(Customer customer) 
        {
            // When no promotion is needed, including for a null customer, the method returns true
            // without calling the service.
            if (CanPromoteSalesPerson(customer)) {
                var autoLeadSummary = await AutoLeadSummary.Load(customer.AutoLeadId);
                if (autoLeadSummary == null) {
                    return false;
                }

                var autoLead = new AutoLeadSave() {
                    AutoLeadID = autoLeadSummary.AutoLeadID,
                    GlobalCustomerID = autoLeadSummary.GlobalCustomerID,
                    LeadSourceID = autoLeadSummary.LeadSourceID,
                    LeadTypeID = autoLeadSummary.LeadTypeID,
                    CurrentSalesRepUserID = Global.CurrentUserId,
                    SplitSalesRepUserID = autoLeadSummary.SalesPersonUserID,
                    SaleNotes = autoLeadSummary.Note,
                    OnShowRoom = autoLeadSummary.OnShowRoom
                };

                return await Save(autoLead);
            }
            else {
                return true;
            }
        }
	}     
}
