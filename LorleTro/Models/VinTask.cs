/*
 * Represents a customer task and wraps the CRM task endpoints. Load fetches a customer's tasks and
 * shifts each TaskDateUTC from UTC to local time; Save shifts it back before sending, so in memory
 * TaskDateUTC holds local time between the two. Dismiss sends no body, only the task id in the
 * URL.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using LorleTro.Common.Model;

namespace LorleTro.Models
{
    public class VinTask : ICloneable
    {
        public VinTask(long globalCustomerTaskID, int globalCustomerID, int autoLeadID, int globalCustomerTaskTypeID, string taskTypeName, string status, string note, DateTime taskDateUTC, int? dealerILMTemplateID, int assignedUserID, string salesPersonFullName, string createdByUserFullName, bool important, int leadAge, bool disabled)
        {
            GlobalCustomerTaskID = globalCustomerTaskID;
            GlobalCustomerID = globalCustomerID;
            AutoLeadID = autoLeadID;
            GlobalCustomerTaskTypeID = globalCustomerTaskTypeID;
            TaskTypeName = taskTypeName;
            Status = status;
            Note = note;
            TaskDateUTC = taskDateUTC;
            DealerILMTemplateID = dealerILMTemplateID;
            AssignedUserID = assignedUserID;
            SalesPersonFullName = salesPersonFullName;
            CreatedByUserFullName = createdByUserFullName;
            Important = important;
            LeadAge = leadAge;
            Disabled = disabled;
        }

        public long GlobalCustomerTaskID { get; set; }
        public int GlobalCustomerID { get; set; }
        public int AutoLeadID { get; set; }
        public int GlobalCustomerTaskTypeID { get; set; }
        public string TaskTypeName { get; set; }
        public string Status { get; set; }
        public string Note { get; set; }
        public DateTime TaskDateUTC { get; set; }
        public int? DealerILMTemplateID { get; set; }
        public int AssignedUserID { get; set; }
        public string SalesPersonFullName { get; set; }
        public string CreatedByUserFullName { get; set; }
        public bool Important { get; set; }
        public int LeadAge { get; set; }
        public bool Disabled { get; set; }

        /// <summary>
        /// Returns null, not an empty list, when the service reports failure; showAll is written as
        /// lowercase "true" or "false" in the query string.
        /// </summary>
        public static async Task<List<VinTask>> Load(int globalCustomerId, bool showAll = false)
        {
            string url = string.Format("{0}activities/tasks/?globalCustomerId={1}&showAll={2}", Global.BaseCRMUrl, globalCustomerId, showAll ? "true" : "false");
            string json = await RestClient.Request2(url);
            ServiceResult result = new ServiceResult(json);
            List<VinTask> tasks = null;
            if (result.Success)
            {
                tasks = ServiceResult.GetList<VinTask>(result, (item, o) =>
                {
                    // The deserialized date is labeled UTC and converted to the device's zone; in
                    // a UTC+2 zone, 10:00 becomes 12:00, and the property keeps its UTC name while
                    // holding local time.
                    item.TaskDateUTC = DateTime.SpecifyKind(item.TaskDateUTC, DateTimeKind.Utc).ToLocalTime();
                });
            }
            return tasks;
        }

        /// <summary>
        /// Builds a new VinTask from the current values through the full constructor; string fields
        /// refer to the same instances as the original.
        /// </summary>
        public object Clone()
        {
            return new VinTask(GlobalCustomerTaskID, GlobalCustomerID, AutoLeadID, GlobalCustomerTaskTypeID, TaskTypeName, Status, Note, TaskDateUTC, DealerILMTemplateID, AssignedUserID, SalesPersonFullName, CreatedByUserFullName, Important, LeadAge, Disabled);
        }

        public static async Task<bool> Save(TaskSave task)
        {
            // Changes the caller's object in place: the date is treated as local and converted to
            // UTC, so 12:00 in a UTC+2 zone is sent as 10:00 and the passed task holds that UTC
            // value afterwards.
            task.TaskDateUTC = DateTime.SpecifyKind(task.TaskDateUTC, DateTimeKind.Local).ToUniversalTime();
            var sr = await ServiceResult.Save<TaskSave>(task, string.Format("{0}activities/tasks", Global.BaseCRMUrl), true);
            return sr.Success;
        }

        public static async Task<bool> Dismiss(long globalCustomerTaskId)
        {
            // Passes null as the body; the task id in the URL identifies which task to dismiss.
            var sr = await ServiceResult.Save<TaskSave>(null, string.Format("{0}activities/tasks/{1}/dismiss", Global.BaseCRMUrl, globalCustomerTaskId), true);
            return sr.Success;
        }
    }
}
