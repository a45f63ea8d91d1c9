/*
 * Loads a user's CRM dashboard figures and task lists from the service at Global.BaseCRMUrl.
 * UserDashboard.Load requests the v2 user dashboard and lets ServiceResult.Deserialize build the
 * object. UserTaskPackage.Load pulls five named arrays from the Data object through
 * ServiceResult.GetList and converts each item's last-updated time to local time. Both loaders
 * return null when the service reports failure, and both constructors start every list empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common;
using LorleTro.Enums;

namespace LorleTro.Models
{
    public class UserDashboard
    {
        /// <summary>
        /// A dashboard built here holds empty lists rather than null; Deserialize in Load may
        /// replace them.
        /// </summary>
        public UserDashboard()
        {
            RecentCustomers = new List<RecentCustomer>();
            ActiveLeads = new List<ActiveCustomer>();
        }

        public int AlertTasks { get; set; }
        public int NewLeadTasks { get; set; }
        public int ReplyTasks { get; set; }
        public int FollowUpTasks { get; set; }
        public int OverdueTasks { get; set; }
        public int ScheduledAppointments { get; set; }
        public int PastdueAppointments { get; set; }
        public int ServiceAppointments { get; set; }
        public List<RecentCustomer> RecentCustomers { get; set; }
        public List<ActiveCustomer> ActiveLeads { get; set; }

        /// <summary>
        /// Returns null when the service reports failure; otherwise ServiceResult.Deserialize
        /// builds the dashboard, with no per-item time conversion as UserTaskPackage does.
        /// </summary>
        public static async Task<UserDashboard> Load(DASHBOARD_DATES date)
        {
            var url = string.Format("{0}dashboard/v2/user", Global.BaseCRMUrl);
            var json = await RestClient.Request2(url);
            var result = new ServiceResult(json);
            if (result.Success)
            {
                return result.Deserialize<UserDashboard>();
            }
            return null;
        }
    }

    public class UserTaskPackage
    {
        /// <summary>
        /// Every category list starts empty, but Load replaces each one with the list GetList
        /// returns.
        /// </summary>
        public UserTaskPackage()
        {
            Alerts = new List<TaskCustomer>();
            New = new List<TaskCustomer>();
            FollowUp = new List<TaskCustomer>();
            Reply = new List<TaskCustomer>();
            Overdue = new List<TaskCustomer>();
        }

        public List<TaskCustomer> Alerts { get; set; }
        public List<TaskCustomer> New { get; set; }
        public List<TaskCustomer> FollowUp { get; set; }
        public List<TaskCustomer> Reply { get; set; }
        public List<TaskCustomer> Overdue { get; set; }

        public static async Task<UserTaskPackage> Load()
        {
            var url = string.Format("{0}activities/tasks", Global.BaseCRMUrl);
            var json = await RestClient.Request2(url);
            var result = new ServiceResult(json);
            if (result.Success)
            {
                var pkg = new UserTaskPackage();

                // All five lists are read from this one Data object by key, and each key matches
                // the property it fills.
                var o = result.JsonData.Value<JObject>("Data");
                // The callback relabels an item's LastUpdatedUTC as UTC and converts it to local
                // time, as Email.Parse does, so a 14:00 value on a device at UTC+2 reads 16:00.
                var alerts = ServiceResult.GetList<TaskCustomer>(o, "Alerts", (item, obj) =>
                {
                    item.LastUpdatedUTC = DateTime.SpecifyKind(item.LastUpdatedUTC, DateTimeKind.Utc).ToLocalTime();
                });
                pkg.Alerts = alerts;

                var news = ServiceResult.GetList<TaskCustomer>(o, "New", (item, obj) =>
                {
                    item.LastUpdatedUTC = DateTime.SpecifyKind(item.LastUpdatedUTC, DateTimeKind.Utc).ToLocalTime();
                });
                pkg.New = news;

                var followUp = ServiceResult.GetList<TaskCustomer>(o, "FollowUp", (item, obj) =>
                {
                    item.LastUpdatedUTC = DateTime.SpecifyKind(item.LastUpdatedUTC, DateTimeKind.Utc).ToLocalTime();
                });
                pkg.FollowUp = followUp;

                var reply = ServiceResult.GetList<TaskCustomer>(o, "Reply", (item, obj) =>
                {
                    item.LastUpdatedUTC = DateTime.SpecifyKind(item.LastUpdatedUTC, DateTimeKind.Utc).ToLocalTime();
                });
                pkg.Reply = reply;

                var overdue = ServiceResult.GetList<TaskCustomer>(o, "Overdue", (item, obj) =>
                {
                    item.LastUpdatedUTC = DateTime.SpecifyKind(item.LastUpdatedUTC, DateTimeKind.Utc).ToLocalTime();
                });
                pkg.Overdue = overdue;

                return pkg;
            }
            // A failed request yields null rather than an empty package.
            return null;
        }
    }
}
