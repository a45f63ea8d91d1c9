/*
 * Calls the library's client methods directly against the server behind ServerFixture and checks
 * them against its seed data, then tests pure helpers that need no server. Every server test first
 * signs in with Login, which leaves the session in the process-wide Global state the calls read,
 * and several asserts read Global afterwards (ErrorMessage, AuthFailure). The class joins the
 * LibraryGlobals collection so it never runs beside other tests that change Global. InCulture pins
 * the current culture around asserts whose formatting or week start depends on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorleTro.Common;
using LorleTro.Common.Controller;
using LorleTro.Common.Util;
using LorleTro.Enums;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VinMobile.Tests
{
    /// <summary>
    /// The library's public calls that no screen reaches, through the server stand-in, then the
    /// rules they rest on.
    /// </summary>
    [Collection("LibraryGlobals")]
    public class LibraryCallsTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// One server fixture is shared by every test in the class.
        /// </summary>
        readonly ServerFixture server;

        public LibraryCallsTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task MobileDevice_Update_RegistersTheDeviceForNotifications()
        {
            // Signs in first because every call below uses the session that Login stores in
            // Global.
            Assert.True(await server.Login());
            // An unregistered device token has no notifications; after Update registers it, the
            // same token's notifications include the seeded lead message.
            Assert.Null(await Notification.Load("libcalls-phone"));
            Assert.True(await MobileDevice.Update(new MobileDevice { Token = "libcalls-phone", Model = "Pixel" }));
            Assert.Contains(await Notification.Load("libcalls-phone"), n => n.Message == "New internet lead: Emily Carter");
        }

        [Fact]
        public async Task Alert_Load_GivesTheCustomersOpenAlerts()
        {
            Assert.True(await server.Login());
            var alert = Assert.Single(await Alert.Load(1002));
            // Comparing tuples checks id, note and task type in one assert; customer 1003 has no
            // open alerts.
            Assert.Equal((7005L, "Customer viewed the F-150 online", 3), (alert.GlobalCustomerTaskID, alert.Note, alert.GlobalCustomerTaskTypeID));
            Assert.Empty(await Alert.Load(1003));
        }

        [Fact]
        public async Task ShowroomActivity_Load_FiltersByReport()
        {
            Assert.True(await server.Login());
            var desked = await ShowroomActivity.Load(DASHBOARD_REPORTS.TOTAL_DESKED_CUSTOMERS, DASHBOARD_DATES.DB_LAST7);
            // Intersect limits the check to three seeded names, so other rows in the report cannot
            // break it; OrderBy makes the order fixed, and the third name must be absent.
            Assert.Equal(new[] { "Marcus Johnson", "Priya Patel" }, desked.Select(a => a.CustomerFullName).Intersect(new[] { "Marcus Johnson", "Priya Patel", "Robert Hughes" }).OrderBy(n => n));
            var managerTo = (await ShowroomActivity.Load(DASHBOARD_REPORTS.SHOWROOM_MGRTOS, DASHBOARD_DATES.DB_LAST7)).Single(a => a.GlobalCustomerId == 1004);
            Assert.Equal((1004, "Sold", "Jake Smith"), (managerTo.GlobalCustomerId, managerTo.LeadStatusName, managerTo.SalespersonName));
            var writeUps = await ShowroomActivity.Load(DASHBOARD_REPORTS.SHOWROOM_WRITEUPS, DASHBOARD_DATES.DB_LAST7);
            // The write-ups report must hold customer 1003 and not 1002, whereas the visits report
            // below does hold 1002, so the report type really filters.
            Assert.True(writeUps.Any(a => a.GlobalCustomerId == 1003) && !writeUps.Any(a => a.GlobalCustomerId == 1002));
            Assert.Contains(await ShowroomActivity.Load(DASHBOARD_REPORTS.SHOWROOM_VISITS, DASHBOARD_DATES.DB_LAST7), a => a.GlobalCustomerId == 1002);
        }

        [Fact]
        public async Task AutoLeads_AbleToAdd_RefusesACustomerWithAnActiveLead()
        {
            Assert.True(await server.Login());
            // A refusal returns false and leaves its reason in Global.ErrorMessage.
            Assert.False(await AutoLeads.AbleToAdd(1001));
            Assert.Equal("This customer already has an active lead.", Global.ErrorMessage);
            Assert.True(await AutoLeads.AbleToAdd(1004));
        }

        [Fact]
        public async Task AutoLeads_LoadEmail_GivesTheMessageBody()
        {
            Assert.True(await server.Login());
            Assert.StartsWith("<p>Hi Emily, yes it is!", await AutoLeads.LoadEmail(9002, 3));
            // A message id and type with no body give null rather than an empty string.
            Assert.Null(await AutoLeads.LoadEmail(9010, 4));
        }

        [Fact]
        public async Task Customer_Call_GivesTheCallsMessageToComplete()
        {
            Assert.True(await server.Login());
            // Placing a cell call returns a result whose AutoLeadMessageId must have a value;
            // Value throws otherwise, and that id completes the call's task.
            var call = await Assert.Single(await Customer.Load("Robert", "Hughes")).Call(Customer.PhoneNumberType.Cell);
            Assert.True(await AutoLeadMessage.CompleteVctTask(call.AutoLeadMessageId.Value));
        }

        [Fact]
        public async Task ExteriorColors_Load_ListsTheModelsColours()
        {
            Assert.True(await server.Login());
            var colors = await ExteriorColors.Load(2023, "Honda", "Accord");
            Assert.Equal(new[] { "Crystal Black", "Lunar Silver", "Platinum White" }, colors.Select(c => c.ColorName));
        }

        [Fact]
        public async Task Customer_Load_ByNameEmailAndPhone()
        {
            Assert.True(await server.Login());
            // Asserts exactly one customer came back and returns its id.
            Func<List<Customer>, int> one = list => Assert.Single(list).GlobalCustomerID;
            // Each lookup fills a single criterion and leaves the others null.
            Assert.Equal(1001, one(await Customer.Load(null, "Carter", null, null, 1)));
            Assert.Equal(1003, one(await Customer.Load(null, null, "priya.patel@mail.example", null, 1)));
            // The phone is given as bare digits.
            Assert.Equal(1002, one(await Customer.Load(null, null, null, "6085559876", 1)));
            Assert.Equal(1002, one(await Customer.Load("Robert", "Hughes")));
        }

        [Fact]
        public async Task RestClient_Request_SendsTheGivenHeaders()
        {
            Assert.True(await server.Login());
            var url = Global.BaseCRMUrl + "lookups/userleadtypes";
            // The token is sent by hand in the Vin-Token header, so a stale value reaches the
            // server and must fail.
            var reply = new ServiceResult(await RestClient.Request("GET", null, new Dictionary<string, string> { { "Vin-Token", Global.Key } }, null, url));
            Assert.Equal(new[] { "Internet", "Walk-in", "Phone" }, ServiceResult.GetList<Lookup>(reply).Select(l => l.Name));
            Assert.False(new ServiceResult(await RestClient.Request("GET", null, new Dictionary<string, string> { { "Vin-Token", "stale" } }, null, url)).Success);
            // The failed reply also raises Global.AuthFailure.
            Assert.True(Global.AuthFailure);
        }

        [Fact]
        public void CustomerDashboardController_ShowsTheDrawerForALeadOrAnActiveStatus()
        {
            var controller = new CustomerDashboardController();
            // The drawer shows for any customer with a lead id, even a sold one, or for an Active
            // status without a lead; Lost or unset without a lead hides it.
            Assert.True(controller.ShouldShowActionDrawer(new Customer { AutoLeadId = 5001, LeadStatus = LeadStatusType.Sold }));
            Assert.True(controller.ShouldShowActionDrawer(new Customer { LeadStatus = LeadStatusType.Active }));
            Assert.False(controller.ShouldShowActionDrawer(new Customer { LeadStatus = LeadStatusType.Lost }));
            Assert.False(controller.ShouldShowActionDrawer(new Customer()));
        }

        [Fact]
        public void ObjectUtil_ToDictionary_MapsPublicProperties()
        {
            // Null in gives null out; otherwise each public property becomes a name-to-value
            // entry.
            Assert.Null(ObjectUtil.ToDictionary(null));
            var d = ObjectUtil.ToDictionary(new Lookup { Id = "WI", Name = "Wisconsin" });
            Assert.Equal(new Dictionary<string, object> { { "Id", "WI" }, { "Name", "Wisconsin" } }, d);
        }

        /// <summary>
        /// Sets the current culture for one block and restores it in finally, so a failing assert
        /// cannot leave it changed for later tests.
        /// </summary>
        static void InCulture(string name, Action test)
        {
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(name);
            try { test(); } finally { CultureInfo.CurrentCulture = old; }
        }

        [Fact]
        public void Utils_DashboardDateRanges_AreWholeLocalDaysSentAsUtc()
        {
            InCulture("en-US", () =>
            {
                Func<DASHBOARD_DATES, (DateTime, DateTime)> range = date =>
                {
                    // BuildDashboardDate gives two name=value pairs joined by '&'; each value
                    // after '=' parses as UTC text, and ToLocalTime treats the Unspecified kind
                    // ParseExact gives as UTC, turning the pair back into local times.
                    var parts = Utils.BuildDashboardDate(date).Split('&').Select(p => DateTime.ParseExact(p.Substring(p.IndexOf('=') + 1), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
                    return (parts.First().ToLocalTime(), parts.Last().ToLocalTime());
                };
                var today = DateTime.Today;
                // The last second of today, 23:59:59 local.
                var endOfToday = today.AddDays(1).AddSeconds(-1);
                // Going back Day - 1 days reaches the first of the month, so on the 17th
                // AddDays(-16) gives the 1st.
                var month = today.AddDays(1 - today.Day);
                Assert.Equal((today, endOfToday), range(DASHBOARD_DATES.DB_TODAY));
                // Last seven days means today plus the six before it.
                Assert.Equal((today.AddDays(-6), endOfToday), range(DASHBOARD_DATES.DB_LAST7));
                Assert.Equal((month, endOfToday), range(DASHBOARD_DATES.DB_MONTH_TODATE));
                // Last month runs from the first of the previous month to one second before the
                // first of this one.
                Assert.Equal((month.AddMonths(-1), month.AddSeconds(-1)), range(DASHBOARD_DATES.DB_LAST_MONTH));
                Assert.Equal((new DateTime(today.Year - 1, 1, 1), new DateTime(today.Year, 1, 1).AddSeconds(-1)), range(DASHBOARD_DATES.DB_LAST_YEAR));
                // Under en-US the week starts Sunday, whose DayOfWeek is 0, so on a Wednesday (3)
                // the range starts three days back.
                Assert.Equal(today.AddDays(-(int)today.DayOfWeek), range(DASHBOARD_DATES.DB_WEEK_TO_DAY).Item1);
            });
            var wednesday = new DateTime(2024, 5, 8, 15, 30, 0);
            // The start of the week follows the culture and drops the time: from the Wednesday
            // given, en-US goes back three days to Sunday and fr-FR two days to Monday.
            Assert.Equal(new DateTime(2024, 5, 5), Utils.GetFirstDayOfWeek(wednesday, new CultureInfo("en-US")));
            Assert.Equal(new DateTime(2024, 5, 6), Utils.GetFirstDayOfWeek(wednesday, new CultureInfo("fr-FR")));
        }

        [Fact]
        public void Utils_UtcTextAndNamesAndPrices()
        {
            var utc = new DateTime(2024, 5, 1, 14, 0, 0, DateTimeKind.Utc);
            // ParseUTC and FromUtc read an unmarked value as UTC and return it in local time;
            // empty text or null gives null.
            Assert.Equal(utc.ToLocalTime(), Utils.ParseUTC("2024-05-01T14:00:00"));
            Assert.Equal(utc.ToLocalTime(), Utils.FromUtc(new DateTime(2024, 5, 1, 14, 0, 0)));
            Assert.Null(Utils.ParseUTC(""));
            Assert.Null(Utils.FromUtc(null));
            // DateUtil.ParseUtc instead keeps the value in UTC with Kind Utc, and gives null for
            // text that is not a date or is null.
            var parsed = DateUtil.ParseUtc("2024-05-01T14:00:00").Value;
            Assert.Equal((utc, DateTimeKind.Utc), (parsed, parsed.Kind));
            Assert.Null(DateUtil.ParseUtc("not a date"));
            Assert.Null(DateUtil.ParseUtc(null));

            // The name is trimmed, the first word becomes the first name and all the rest the last
            // name; a single word leaves the last name empty.
            Utils.Splitname("  Mary Ann Smith ", out var first, out var last);
            Assert.Equal(("Mary", "Ann Smith"), (first, last));
            Utils.Splitname("Cher", out first, out last);
            Assert.Equal(("Cher", ""), (first, last));
            // Formatting characters are dropped, and in this example the leading 1 goes too,
            // leaving ten digits.
            Assert.Equal("5551234567", Utils.StripFormat("+1 (555) 123-4567"));
            InCulture("en-US", () =>
            {
                // Whole-dollar prices with group separators; a negative price gives the fallback
                // text. FormatFloat rounds 1234.6 up to 1,235 with no decimals.
                Assert.Equal("$12,345", Utils.FormatIntAsPrice(12345, "n/a"));
                Assert.Equal("n/a", Utils.FormatIntAsPrice(-1, "n/a"));
                Assert.Equal("1,235", Utils.FormatFloat(1234.6f, "n/a"));
            });
        }
    }
}
