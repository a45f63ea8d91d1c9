/*
 * Data holder for saving a customer task; the nullable members, such as GlobalCustomerTaskID,
 * AssignedUserID and DealerILMTemplateID, may be left null.
 */
namespace LorleTro.Models
{
    using System;

    public class TaskSave
    {
        public TaskSave()
        {
        }
        public Nullable<Int64> GlobalCustomerTaskID { get; set; }
        public int GlobalCustomerID { get; set; }
        public int GlobalCustomerTaskTypeID { get; set; }
        public bool Important { get; set; }
        public string Note { get; set; }
        public Nullable<int> AssignedUserID { get; set; }
        public string AssignedUserType { get; set; }
        public Nullable<int> DealerILMTemplateID { get; set; }
        /// <summary>
        /// The UTC in the name is not enforced here; the DateTime Kind is whatever the caller sets.
        /// </summary>
        public DateTime TaskDateUTC { get; set; }
    }
}
