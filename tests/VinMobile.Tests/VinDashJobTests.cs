/*
 * The dashboards of salespeople and managers are exercised through a shared AppFixture. Each test
 * signs in with Start, then taps tiles, tabs, report rows and detail screens, and matches the
 * returned screen text. Manager signs in a manager and picks a date range. Row cuts one list row
 * out of the screen text so that an assertion applies to that row only. The "LibraryGlobals"
 * collection serializes these tests with others that touch static state such as
 * Global.CallTrackingEnabled.
 */
using System;
using Android.App;
using Xunit;
using static VinMobile.Tests.AppFixture;

namespace VinMobile.Tests
{
    /// <summary>The VinDash of salespeople and managers, its lists, reports and detail screens.</summary>
    [Collection("LibraryGlobals")]
    public class VinDashJobTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public VinDashJobTests(AppFixture app)
        {
            this.app = app;
        }

        // The manager's VinDash with a date range picked from the action bar's list (4 = Month to Date).
        string Manager(int range = 4)
        {
            // The screen text from signing in is discarded; only the text after the range pick is
            // returned.
            app.Start("mreyes", "Manager#2024");
            return app.X("pick actionbar " + range);
        }

        // The list row (from its "[n] LinearLayout" line) that holds the text.
        static string Row(string screen, string text)
        {
            // Finds the first occurrence of the text, then searches backwards from it for the
            // nearest "] LinearLayout" marker. It returns the span from that marker up to, but not
            // including, the text. For "[0] LinearLayout …[1] LinearLayout icon \"Trade
            // appraisal\"" it returns from row 1's marker to just before the quote, so only lines
            // before the text in that row are checked.
            int end = screen.IndexOf(text);
            return screen.Substring(screen.LastIndexOf("] LinearLayout", end), end - screen.LastIndexOf("] LinearLayout", end));
        }

        [Fact]
        public void SalespersonVinDash_CountsListsRefreshAndCustomer()
        {
            var s = app.Start("jsmith", "Sales#2024");
            // The counts on the salesperson tiles come from the seed, and the third list row is at
            // index [2].
            Has(s, "#dadv_alert \"1 Alerts\"");
            Has(s, "#dadv_service \"2 Service\"");
            Has(s, "[2] LinearLayout");
            // The recent radio button switches the list to recent customers and shows itself as
            // checked.
            s = app.X("tap dadv_radio_recent");
            Has(s, "RadioButton #dadv_radio_recent [x]");
            Has(s, "\"Robert Hughes\"");
            // Refreshing reloads the tile counts.
            s = app.X("refresh refresher");
            Has(s, "#dadv_scheduled \"2 Scheduled\"");
            // Tapping a customer's name opens that customer's dashboard.
            s = app.X("tap Robert Hughes");
            Has(s, "#customerDashboardName \"Robert Hughes\"");
        }

        [Fact]
        public void ZeroTileIsDimmedAndOpensNothing()
        {
            var s = app.Start("lbrooks", "Sales#2026");
            Has(s, "#dadv_new \"0 New Leads\"");
            // The tile's state shows only in its view tag, not in the screen text, so the test
            // finds the view from Device.RootView and reads the tag. Tapping that tile must not
            // open the tabbed pager.
            Assert.Equal("-2", Android.Views.Screen.Find(Device.RootView, "dadv_new_img").Tag.ToString());
            s = app.X("tap dadv_new_img");
            Assert.DoesNotContain("#pager", s);
        }

        [Fact]
        public void TileOpensItsTab_TabsListTasksAndAppointments()
        {
            app.Start("jsmith", "Sales#2024");
            var s = app.X("tap dadv_followup_img");
            // The asterisk marks the selected tab, so each tile opens the tabs at its own kind.
            Has(s, "tabs: Alerts | New Leads | Replies | *Follow Ups | Overdue Tasks");
            Has(s, "#text_customerName \"Priya Patel\"");
            app.X("tap text_customerName");
            // Picking a generic task dismisses it and confirms this with a toast.
            Has(app.X("pick lstTasks 0"), "-- toast: Generic Task for customer Priya Patel dismissed");
            // the reload on return fails; the tabs still show the tasks loaded before
            Has(app.Unreachable("back"), "-- AlertDialog \"Error\"");
            app.X("button OK");
            s = app.X("tap Overdue Tasks");
            Has(s, "#text_customerName \"Robert Hughes\"");
            app.X("tap text_customerName");
            // A call task on a customer with phone numbers asks which number to use, and lists
            // each one with its type prefix.
            Has(app.X("pick lstTasks 0"), "-- AlertDialog \"Select Phone Number\"\n  [0] C: (608) 555-9876");
            app.X("back");
            app.X("back");
            // Three backs close the phone prompt, the task list and the tabs.
            Assert.DoesNotContain("tabs:", app.X("back"));
            s = app.X("tap dadv_pastdue_img");
            Has(s, "*Past Due");
            Has(s, "#text_appointmentSubject \"Review trade appraisal\"");
        }

        [Fact]
        public void CustomerTasks_EmailTaskOpensCompose()
        {
            app.Start("jsmith", "Sales#2024");
            app.X("tap dadv_replies_img");
            var s = app.X("tap text_customerName");
            // The header counts all of the customer's tasks, and row 1 is an email task, so
            // picking it opens the email composer.
            Has(s, "#tvHeader \" Tasks (3 total)\"");
            Has(s, "\"Reply to payment question\"");
            s = app.X("pick lstTasks 1");
            Has(s, "#txtCommonEmail_Subject");
        }

        [Fact]
        public void NoEmailAddressIsRefused_AlertTaskTakesNoAction()
        {
            app.Start("lbrooks", "Sales#2026");
            app.X("tap dadv_alert_img");
            var s = app.X("tap text_customerName");
            Has(s, "#tvName \"Linda Olsen\"");
            // No line starting with "-- " follows the pick, so the alert task opens no dialog,
            // toast or intent.
            Assert.DoesNotContain("\n-- ", app.X("pick lstTasks 0"));
            s = app.X("pick lstTasks 1");
            // The email task is refused because this customer has no email address.
            Has(s, "\"No Email Address Defined\"");
        }

        [Fact]
        public void AppointmentAndServiceAppointmentDetail()
        {
            app.Start("jsmith", "Sales#2024");
            app.X("tap dadv_scheduled_img");
            var s = app.X("tap text_customerName");
            Has(s, "#au_txtSubject \"Numbers on the Camry SE\"");
            Has(s, "#au_txtVehicleID \"2022 Toyota Camry SE\"");
            app.X("back");
            // The Service tab lists service appointments with their advisor. Its detail leads on
            // to the customer dashboard.
            Has(app.X("tap Service"), "#serviceAdvisiorCell \"Dana Kim\"");
            s = app.X("tap customerNameCell");
            Has(s, "#comment \"Oil change and tire rotation\"");
            Has(app.X("tap customerName"), "#customerDashboardName \"Robert Hughes\"");
        }

        [Fact]
        public void ManagerVinDash_CountsFollowTheDateRange()
        {
            // The counts under the default range differ from Month to Date. Tapping the phone
            // tile, whose count is 0, opens no dates list.
            var s = app.Start("mreyes", "Manager#2024");
            Has(s, "#dbdealer_lbl_total \"1 Total\"");
            Has(s, "#dbdealer_lbl_phone \"0 Phone\"");
            Assert.DoesNotContain("#dashboardDatesList", app.X("tap dbdealer_img_phone"));
            // Range index 4 is Month to Date, which Manager picks by default.
            s = app.X("pick actionbar 4");
            Has(s, "#dbdealer_lbl_total \"4 Total\"");
            Has(s, "#dbdealer_lbl_visits \"3 Visits\"");
            s = app.X("tap dbdealer_img_followup");
            Has(s, "*Follow Ups");
        }

        // One enum serves all reports: a tile of each kind (its layout tag) reaches the report its name says.
        [Theory]
        [InlineData("walkins", "Walk In Leads"), InlineData("reademail", "Read Email"), InlineData("mgrtos", "Showroom MgrTOs"), InlineData("confirmed", "Confirmed Appts")]
        public void EachTileOpensTheReportItsNameSays(string tile, string title)
        {
            // The tile id is "dbdealer_img_" plus the tag. The report title must match, the report
            // must have at least two rows, and no line may start with "!! ".
            Manager();
            var s = app.X("tap dbdealer_img_" + tile);
            Has(s, "== MainActivity \"" + title + "\"");
            Has(s, "[1] LinearLayout");
            Assert.DoesNotContain("!! ", s);
        }

        [Fact]
        public void LeadsByDayAndType_LeadDetail()
        {
            Manager();
            // The internet report lists only internet leads, so a phone lead in the same range is
            // left out.
            var s = app.X("tap dbdealer_img_internet");
            Has(s, "\"Emily Carter\"");
            Has(s, "\"Marcus Johnson\"");
            Assert.DoesNotContain("LeadsFullName \"Robert Hughes\"", s);
            // Back returns to VinDash with Month to Date still marked as the selected range.
            Has(app.X("back"), "== MainActivity \"VinDash\" list: Today | Yesterday | Week to Day | Last 7 Days | *Month to Date");
            s = app.X("tap dbdealer_img_total");
            Has(s, "[6] TextView \"");
            s = app.X("tap Robert Hughes");
            Has(s, "== MainActivity \"Detail\"");
            // Lead detail shows the source and whether the lead has been contacted. Its name leads
            // on to the customer dashboard.
            Has(s, "#textSource \"Phone Up\"");
            Has(s, "#textBeenContacted \"Yes\"");
            Has(app.X("tap textCustomerName"), "#customerDashboardName \"Robert Hughes\"");
        }

        [Fact]
        public void CallReport_CallDetailWithContactHistory()
        {
            Manager();
            var s = app.X("tap dbdealer_img_inphone");
            Has(s, "#dashb_CallLeadDetailsCallSummary \"Customer called back about F-150 pricing.\"");
            // Call detail adds the vehicle and the contact history, which has at least three rows.
            s = app.X("tap dashb_CallLeadDetailsCustomerFullName");
            Has(s, "== MainActivity \"Call Detail\"");
            Has(s, "#textVehicle \"2021 Ford F-150 XLT\"");
            Has(s, "\"Manager approved an extra $500 on the trade.\"");
            Has(s, "[2] LinearLayout");
        }

        [Fact]
        public void EmailDetail_ReplyQuotesTheSenderOnlyForInboundMail()
        {
            Manager();
            app.X("tap dbdealer_img_outemail");
            var s = app.X("tap dashb_customerLeadDetailMessage");
            Has(s, "#textFromEmail \"jake.smith@lakeside.example\"");
            // Outbound mail offers no reply action. Inbound mail does, and the reply puts "Re: "
            // in front of the subject.
            Assert.DoesNotContain("actionEmailReply", s);
            app.X("back");
            app.X("back");
            Has(app.X("tap dbdealer_img_inemail"), "#dashb_customerLeadDetailFrom \"From: Jake Smith\"");
            s = app.X("tap dashb_customerLeadDetailMessage");
            Has(s, "#textFromEmail \"emily.carter@mail.example\"");
            Has(s, "Accord EX (stock L2301) still available");
            s = app.X("menu actionEmailReply");
            Has(s, "#txtCommonEmail_Subject \"Re: Inquiry about 2023 Honda Accord EX\"");
        }

        [Fact]
        public void SoldReportFilters_SoldDetail()
        {
            Manager();
            var s = app.X("tap dbdealer_img_sold");
            Has(s, "#android:Text1 \"Honda\"");
            Has(s, "SoldsListSoldStatus \"Delivered\"");
            // Each filter's index 2 hides the sale, and index 1 brings it back. The filters are
            // reset before the detail is opened.
            Assert.DoesNotContain("\"Marcus Johnson\"", app.X("pick invType 2"));
            Has(app.X("pick invType 1"), "\"Marcus Johnson\"");
            Assert.DoesNotContain("\"Marcus Johnson\"", app.X("pick soldStatus 2"));
            app.X("pick soldStatus 1");
            s = app.X("tap dashb_showroomVisitsSoldsListCustomerFullName");
            Has(s, "== MainActivity \"Sold Details\"");
            // The price is formatted with a currency sign and thousands separator.
            Has(s, "#CSV_PRICE \"$36,450\"");
            Has(s, "#CSV_VEHICLE \"2024 Honda CR-V EX-L\"");
        }

        [Fact]
        public void VisitsReport_VisitDetail()
        {
            Manager();
            var s = app.X("tap dbdealer_img_visits");
            Has(s, "\"Priya Patel\"");
            // Picking a visit opens its detail, where icons show which steps the visit included.
            s = app.X("pick dashboardDatesList 1");
            Has(s, "== MainActivity \"Visit Details\"");
            Has(s, "#imageWalkAround image=ico_career_walkaround");
            Has(s, "#imageTradeAppraisal image=ico_career_appraisal");
        }

        [Fact]
        public void AppointmentsReport_StatusChangesOnServer()
        {
            Manager();
            var s = app.X("tap dbdealer_img_appttotal");
            Has(s, "#dashb_appointementDescription \"Trade appraisal\"");
            s = app.X("tap Trade appraisal");
            Has(s, "#imageStatus image=appointment_status_missed");
            s = app.X("tap btnComplete");
            // The status change is saved on the server, and the row's icon changes after returning
            // to the list. Row confines the icon check to that appointment's row.
            Has(s, "-- toast: Appointment Completed");
            s = app.X("back");
            Assert.Contains("image=custom_cancel_icon", Row(s, "\"Trade appraisal\""));
            app.X("tap Trade appraisal");
            Has(app.X("tap btnMissed"), "-- toast: Appointment Missed");
            // With call tracking turned off, tapping the other phone places a direct CALL intent
            // to that number.
            LorleTro.Common.Global.CallTrackingEnabled = false;
            Has(app.X("tap textOtherPhone"), "-> intent android.intent.action.CALL tel:6085552345");
        }
    }
}
