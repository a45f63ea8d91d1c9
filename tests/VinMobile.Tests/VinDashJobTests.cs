using System;
using Android.App;
using Xunit;

namespace VinMobile.Tests
{
    /// <summary>J9, J10, J12-J25: the VinDash of salespeople and managers, its lists, reports and detail screens.</summary>
    [Collection("LibraryGlobals")]
    public class VinDashJobTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public VinDashJobTests(AppFixture app)
        {
            this.app = app;
        }

        string Start(string user, string password)
        {
            var s = app.Boot();
            for (int i = 0; i < 30 && !s.Contains("-- Dialog \"Login\""); i++) s = app.Execute("wait");
            X("type user " + user);
            X("type pass " + password);
            s = X("tap login");
            Has(s, "#txt_dealer_name");
            return s;
        }

        // The manager's VinDash with a date range picked from the action bar's list (4 = Month to Date).
        string Manager(int range = 4)
        {
            Start("mreyes", "Manager#2024");
            return X("pick actionbar " + range);
        }

        // A command, then waits while a HUD still shows a load in progress.
        string X(string command)
        {
            var s = app.Execute(command);
            for (int i = 0; i < 30 && s.Contains("-- HUD:"); i++) s = app.Execute("wait");
            return s;
        }

        // The list row (from its "[n] LinearLayout" line) that holds the text.
        static string Row(string screen, string text)
        {
            int end = screen.IndexOf(text);
            return screen.Substring(screen.LastIndexOf("] LinearLayout", end), end - screen.LastIndexOf("] LinearLayout", end));
        }

        static void Has(string screen, string text) => Assert.True(screen.Contains(text), "missing " + text + " in:\n" + screen);

        [Fact]
        public void J9_SalespersonVinDash_CountsListsRefreshAndCustomer()
        {
            var s = Start("jsmith", "Sales#2024");
            Has(s, "#dadv_alert \"1 Alerts\"");
            Has(s, "#dadv_service \"2 Service\"");
            Has(s, "[2] LinearLayout");
            s = X("tap dadv_radio_recent");
            Has(s, "RadioButton #dadv_radio_recent [x]");
            Has(s, "\"Robert Hughes\"");
            s = X("refresh refresher");
            Has(s, "#dadv_scheduled \"2 Scheduled\"");
            s = X("tap Robert Hughes");
            Has(s, "#customerDashboardName \"Robert Hughes\"");
        }

        [Fact]
        public void J9_ZeroTileIsDimmedAndOpensNothing()
        {
            var s = Start("lbrooks", "Sales#2026");
            Has(s, "#dadv_new \"0 New Leads\"");
            Assert.Equal("-2", Android.Views.Screen.Find(Device.RootView, "dadv_new_img").Tag.ToString());
            s = X("tap dadv_new_img");
            Assert.DoesNotContain("#pager", s);
        }

        [Fact]
        public void J12_TileOpensItsTab_TabsListTasksAndAppointments()
        {
            Start("jsmith", "Sales#2024");
            var s = X("tap dadv_followup_img");
            Has(s, "tabs: Alerts | New Leads | Replies | *Follow Ups | Overdue Tasks");
            Has(s, "#text_customerName \"Priya Patel\"");
            X("tap text_customerName");
            Has(X("pick lstTasks 0"), "-- toast: Generic Task for customer Priya Patel dismissed");
            X("back");
            s = X("tap Overdue Tasks");
            Has(s, "#text_customerName \"Robert Hughes\"");
            X("tap text_customerName");
            Has(X("pick lstTasks 0"), "-- AlertDialog \"Select Phone Number\"\n  [0] C: (608) 555-9876");
            X("back");
            X("back");
            Assert.DoesNotContain("tabs:", X("back"));
            s = X("tap dadv_pastdue_img");
            Has(s, "*Past Due");
            Has(s, "#text_appointmentSubject \"Review trade appraisal\"");
        }

        [Fact]
        public void J13_CustomerTasks_EmailTaskOpensCompose()
        {
            Start("jsmith", "Sales#2024");
            X("tap dadv_replies_img");
            var s = X("tap text_customerName");
            Has(s, "#tvHeader \" Tasks (3 total)\"");
            Has(s, "\"Reply to payment question\"");
            s = X("pick lstTasks 1");
            Has(s, "#txtCommonEmail_Subject");
        }

        [Fact]
        public void J13_NoEmailAddressIsRefused_AlertTaskTakesNoAction()
        {
            Start("lbrooks", "Sales#2026");
            X("tap dadv_alert_img");
            var s = X("tap text_customerName");
            Has(s, "#tvName \"Linda Olsen\"");
            Assert.DoesNotContain("\n-- ", X("pick lstTasks 0"));
            s = X("pick lstTasks 1");
            Has(s, "\"No Email Address Defined\"");
        }

        [Fact]
        public void J14_J15_AppointmentAndServiceAppointmentDetail()
        {
            Start("jsmith", "Sales#2024");
            X("tap dadv_scheduled_img");
            var s = X("tap text_customerName");
            Has(s, "#au_txtSubject \"Numbers on the Camry SE\"");
            Has(s, "#au_txtVehicleID \"2022 Toyota Camry SE\"");
            X("back");
            Has(X("tap Service"), "#serviceAdvisiorCell \"Dana Kim\"");
            s = X("tap customerNameCell");
            Has(s, "#comment \"Oil change and tire rotation\"");
            Has(X("tap customerName"), "#customerDashboardName \"Robert Hughes\"");
        }

        [Fact]
        public void J10_ManagerVinDash_CountsFollowTheDateRange()
        {
            var s = Start("mreyes", "Manager#2024");
            Has(s, "#dbdealer_lbl_total \"1 Total\"");
            Has(s, "#dbdealer_lbl_phone \"0 Phone\"");
            Assert.DoesNotContain("#dashboardDatesList", X("tap dbdealer_img_phone"));
            s = X("pick actionbar 4");
            Has(s, "#dbdealer_lbl_total \"4 Total\"");
            Has(s, "#dbdealer_lbl_visits \"3 Visits\"");
            s = X("tap dbdealer_img_followup");
            Has(s, "*Follow Ups");
        }

        // X12: one enum serves all; each tile (its layout tag) reaches the report its name says.
        [Theory]
        [InlineData("internet", "Internet Leads"), InlineData("phone", "Phone Leads"), InlineData("walkins", "Walk In Leads"), InlineData("total", "All Leads")]
        [InlineData("inphone", "Inbound Phone"), InlineData("outphone", "Outbound Phone"), InlineData("inemail", "Inbound Email"), InlineData("outemail", "Outbound Email"), InlineData("reademail", "Read Email")]
        [InlineData("sold", "Showroom Sold"), InlineData("pencils", "Showroom Desked"), InlineData("demos", "Showroom Demos"), InlineData("mgrtos", "Showroom MgrTOs"), InlineData("writeups", "Showroom Writeups"), InlineData("visits", "Showroom Visits")]
        [InlineData("appttotal", "Total Appts"), InlineData("completed", "Completed Appts"), InlineData("set", "Set Appts"), InlineData("cancelled", "Cancelled Appts"), InlineData("missed", "Missed Appts"), InlineData("confirmed", "Confirmed Appts")]
        public void J10_EachTileOpensTheReportItsNameSays(string tile, string title)
        {
            Manager();
            var s = X("tap dbdealer_img_" + tile);
            Has(s, "== MainActivity \"" + title + "\"");
            Has(s, "[1] LinearLayout");
            Assert.DoesNotContain("!! ", s);
        }

        [Fact]
        public void J16_J17_LeadsByDayAndType_LeadDetail()
        {
            Manager();
            var s = X("tap dbdealer_img_internet");
            Has(s, "\"Emily Carter\"");
            Has(s, "\"Marcus Johnson\"");
            Assert.DoesNotContain("LeadsFullName \"Robert Hughes\"", s);
            Has(X("back"), "== MainActivity \"VinDash\" list: Today | Yesterday | Week to Day | Last 7 Days | *Month to Date");
            s = X("tap dbdealer_img_total");
            Has(s, "[6] TextView \"");
            s = X("tap Robert Hughes");
            Has(s, "== MainActivity \"Detail\"");
            Has(s, "#textSource \"Phone Up\"");
            Has(s, "#textBeenContacted \"Yes\"");
            Has(X("tap textCustomerName"), "#customerDashboardName \"Robert Hughes\"");
        }

        [Fact]
        public void J18_J19_CallReport_CallDetailWithContactHistory()
        {
            Manager();
            var s = X("tap dbdealer_img_inphone");
            Has(s, "#dashb_CallLeadDetailsCallSummary \"Customer called back about F-150 pricing.\"");
            s = X("tap dashb_CallLeadDetailsCustomerFullName");
            Has(s, "== MainActivity \"Call Detail\"");
            Has(s, "#textVehicle \"2021 Ford F-150 XLT\"");
            Has(s, "\"Manager approved an extra $500 on the trade.\"");
            Has(s, "[2] LinearLayout");
        }

        [Fact]
        public void J20_EmailDetail_ReplyQuotesTheSenderOnlyForInboundMail()
        {
            Manager();
            X("tap dbdealer_img_outemail");
            var s = X("tap dashb_customerLeadDetailMessage");
            Has(s, "#textFromEmail \"jake.smith@lakeside.example\"");
            Assert.DoesNotContain("actionEmailReply", s);
            X("back");
            X("back");
            Has(X("tap dbdealer_img_inemail"), "#dashb_customerLeadDetailFrom \"From: Jake Smith\"");
            s = X("tap dashb_customerLeadDetailMessage");
            Has(s, "#textFromEmail \"emily.carter@mail.example\"");
            Has(s, "Accord EX (stock L2301) still available");
            s = X("menu actionEmailReply");
            Has(s, "#txtCommonEmail_Subject \"Re: Inquiry about 2023 Honda Accord EX\"");
        }

        [Fact]
        public void J21_J22_SoldReportFilters_SoldDetail()
        {
            Manager();
            var s = X("tap dbdealer_img_sold");
            Has(s, "#android:Text1 \"Honda\"");
            Has(s, "SoldsListSoldStatus \"Delivered\"");
            Assert.DoesNotContain("\"Marcus Johnson\"", X("pick invType 2"));
            Has(X("pick invType 1"), "\"Marcus Johnson\"");
            Assert.DoesNotContain("\"Marcus Johnson\"", X("pick soldStatus 2"));
            X("pick soldStatus 1");
            s = X("tap dashb_showroomVisitsSoldsListCustomerFullName");
            Has(s, "== MainActivity \"Sold Details\"");
            Has(s, "#CSV_PRICE \"$36,450\"");
            Has(s, "#CSV_VEHICLE \"2024 Honda CR-V EX-L\"");
        }

        [Fact]
        public void J23_VisitsReport_VisitDetail()
        {
            Manager();
            var s = X("tap dbdealer_img_visits");
            Has(s, "\"Priya Patel\"");
            s = X("pick dashboardDatesList 1");
            Has(s, "== MainActivity \"Visit Details\"");
            Has(s, "#imageWalkAround image=ico_career_walkaround");
            Has(s, "#imageTradeAppraisal image=ico_career_appraisal");
        }

        [Fact]
        public void J24_J25_AppointmentsReport_StatusChangesOnServer()
        {
            Manager();
            var s = X("tap dbdealer_img_appttotal");
            Has(s, "#dashb_appointementDescription \"Trade appraisal\"");
            s = X("tap Trade appraisal");
            Has(s, "#imageStatus image=appointment_status_missed");
            s = X("tap btnComplete");
            Has(s, "-- toast: Appointment Completed");
            s = X("back");
            Assert.Contains("image=custom_cancel_icon", Row(s, "\"Trade appraisal\""));
            X("tap Trade appraisal");
            Has(X("tap btnMissed"), "-- toast: Appointment Missed");
            LorleTro.Common.Global.CallTrackingEnabled = false;
            Has(X("tap textOtherPhone"), "-> intent android.intent.action.CALL tel:6085552345");
        }
    }
}
