/*
 * Works through the screens reached from one customer's dashboard: trade-ins with VIN decoding and
 * lookups, notes and history, tasks, leads, notes, appointments, call logs, texts, e-mails,
 * insurance cards and attachments. Each test signs in and opens a dashboard through Dash or Find,
 * then passes command strings to the fixture and checks the text that comes back for markers such
 * as "#id \"text\"", "-- toast:", "-- AlertDialog" and "-> intent". Quiet asserts that an action
 * showed no toast, and Unreachable runs a command while the server cannot be reached. The
 * LibraryGlobals collection keeps these tests from running in parallel with other classes in that
 * collection.
 */
using System;
using System.Linq;
using Xunit;
using static VinMobile.Tests.AppFixture;

namespace VinMobile.Tests
{
    /// <summary>A customer's items, each reached from the customer dashboard.</summary>
    [Collection("LibraryGlobals")]
    public class CustomerItemJobTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// IClassFixture gives every test in this class the same AppFixture instance, so app state
        /// carries from one test to the next and each test starts again through Dash.
        /// </summary>
        readonly AppFixture app;

        public CustomerItemJobTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Used after a done tap on an unfinished form: any toast at all fails the check, so
        /// neither a success toast nor an error toast may appear.
        /// </summary>
        static void Quiet(string screen) => Assert.DoesNotContain("-- toast", screen);

        // Signs in and opens the dashboard of the VinDash list's customer at pos (0 Emily, 1 Robert, 2 Priya).
        string Dash(int pos)
        {
            // A test that needs a second customer calls Dash again, which starts and signs in
            // afresh before the pick.
            app.Start();
            return app.X("pick dadv_recents_list " + pos);
        }

        // Opens the first customer the search finds (the search runs after a pause in typing).
        string Find(string text)
        {
            app.X("menu menu_search");
            var s = app.X("type txtSearch " + text);
            // The results are polled up to 30 times, 300 ms apart (about 9 s in all), until a row
            // with #textCustomerName appears; row 0 is picked even if none did.
            for (int i = 0; i < 30 && !s.Contains("#textCustomerName"); i++) { System.Threading.Thread.Sleep(300); s = app.X("wait"); }
            return app.X("pick lstSearch 0");
        }

        static string Jpeg()
        {
            // GetTempFileName creates an empty temporary file; the ".jpg" path added to it names a
            // second file, which Create makes here.
            var path = System.IO.Path.GetTempFileName() + ".jpg";
            using (var f = System.IO.File.Create(path))
                Android.Graphics.Bitmap.CreateBitmap(64, 48, Android.Graphics.Bitmap.Config.Argb8888).Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, f);
            return path;
        }

        [Fact]
        public void VehicleOfInterest_OnlyOnALeadThatIsNotActive()
        {
            // The first customer's dashboard must lack the vehicle-info button, while the customer
            // found by search has it, and the button opens that vehicle's inventory details.
            Assert.DoesNotContain("customerDashboardBtnVehicleInfo", Dash(0));
            Find("Johnson");
            Assert.Contains("#InventoryDetailsVin \"7FARS4H7XRE004411\"", app.X("tap customerDashboardBtnVehicleInfo"));
        }

        [Fact]
        public void TradeIn_PushedToAppraisal()
        {
            Dash(1);
            Assert.Contains("#lblModel \"Silverado 1500\"", app.X("tap customerDashboardBtnTradeIn"));
            app.X("tap btnNorraVo");
            // The first popup entry pushes the trade-in to appraisal, and the toast confirms it.
            Assert.Contains("-- toast: Trade successfully pushed", app.X("pick lvPopupItems 0"));
        }

        [Fact]
        public void TradeIn_AddedByVinDecode_EditedAndDeleted()
        {
            Dash(1);
            var s = app.X("tap customerDashboardBtnTradeIn");
            // the trade-ins stored before, each with its tab, then the tab that adds one
            int before = s.Substring(s.IndexOf("tabs:")).Split('\n')[0].Split('|').Length - 1;
            app.X("pick vp " + before);
            app.X("tap imageView1");
            // a made-up VIN of a catalogued F-150: one mistyped digit breaks its check digit
            app.X("type txtVin 1FTFW1E50MFB27680");
            Assert.Contains("-- toast: Unable to decode VIN. Please check VIN & try again.", app.X("tap btnDecode"));
            app.X("type txtVin 1FTFW1E50MFB24680");
            Has(app.X("tap btnDecode"), "#lblYear \"2021\"", "#lblMake \"Ford\"", "#lblModel \"F-150\"", "#lblTrim \"XLT\"", "#lblEngine \"2.7L V6 EcoBoost\"", "#lblDoors \"4\"");
            app.X("type txtMileage 42000");
            // The pager text starts "#vp page=" with the selected page, followed after the slash
            // by the page count, which is checked separately.
            string page = "#vp page=" + before + "/";
            // After the save the pager must show the new trade-in's tab and a page count of
            // Math.Min(3, before + 2): with before 0 that is 2, and with before 2 it is
            // Math.Min(3, 4) = 3.
            Has(app.X("tap doneContainer"), "*Trade-in " + (before + 1), page + Math.Min(3, before + 2), "#lblMileage \"42000\"");
            app.X("menu postauthsearch_edit");
            app.X("tap btnLookupColorValue");
            Assert.Contains("#lblColor \"Oxford White\"", app.X("pick listView 1"));
            app.X("type txtMileage 42,500");
            // A mileage with a thousands separator is refused with an alert, and the form stays
            // open until digits alone are typed.
            Assert.Contains("-- AlertDialog \"Error\"\n  Please enter a valid mileage", app.X("tap doneContainer"));
            app.X("button OK");
            app.X("type txtMileage 42500");
            Has(app.X("tap doneContainer"), page, "#lblColor \"Oxford White\"", "#lblMileage \"42500\"");
            app.X("menu postauthsearch_edit");
            app.X("tap btnDeleteTrade");
            // with the server out of reach the delete fails: the error shows and the trade-in stays open
            Has(app.Unreachable("button Ok"), "-- AlertDialog \"Error\"", "#btnDeleteTrade");
            app.X("button OK");
            app.X("tap btnDeleteTrade");
            s = app.X("button Ok");
            // After the delete the pager is back to before + 1 pages; with before 1 the expected
            // text is "#vp page=1/2", and no tab numbered before + 2 may remain.
            Has(s, "-- toast: Deleting Trade-in", "*Trade-in " + (before + 1), page + (before + 1));
            Assert.DoesNotContain("Trade-in " + (before + 2), s);
            // Going back leaves the trade-in screen, so no tabs line is shown.
            Assert.DoesNotContain("tabs:", app.X("back"));
        }

        [Fact]
        public void TradeInLookups_SetTheirFields_KeepTheTypedVin_FollowTheDecodedYear()
        {
            Dash(1);
            app.X("tap customerDashboardBtnTradeIn");
            app.X("menu postauthsearch_edit");
            app.X("type txtVin 1FTFW1E50MFB27680");
            app.X("tap btnLookupYearValue");
            // the years run from next year down
            Has(app.X("pick listView " + (DateTime.Now.Year + 1 - 2023)), "#txtVin \"1FTFW1E50MFB27680\"", "#lblYear \"2023\"", "#lblMake \"SELECT\"");
            app.X("tap btnLookupMakeValue");
            Assert.Contains("#lblMake \"Honda\"", app.X("pick listView 1"));
            app.X("tap btnLookupModelValue");
            Assert.Contains("#lblModel \"Accord\"", app.X("pick listView 0"));
            // with the server out of reach a lookup reports the failure
            Has(app.Unreachable("tap btnLookupEngineValue"), "-- AlertDialog \"Error\"");
            app.X("button OK");
            // After the failed engine lookup is dismissed, back leaves its list before the color
            // lookup.
            app.X("back");
            app.X("tap btnLookupColorValue");
            Assert.Contains("#lblColor \"Lunar Silver\"", app.X("pick listView 1"));
            app.X("type txtVin 1FTFW1E50MFB24680");
            app.X("tap btnDecode");
            // Once the VIN is decoded, the make list must have the decoded make checked and must
            // not offer Honda, a make picked for the earlier year.
            var s = app.X("tap btnLookupMake");
            Assert.Contains("[x] \"Ford\"", s);
            Assert.DoesNotContain("Honda", s);
        }

        [Fact]
        public void NotesAndHistory_ByDayWithTypeIcons_NoteOpensDetail()
        {
            Dash(1);
            var s = app.X("tap customerDashboardBtnNotes");
            // Entries are grouped under day headers: today's header is row 0 and yesterday's is
            // row 2, with one entry between them, and each entry shows an icon for its type.
            Has(s, "[0] TextView \"" + DateTime.Today.ToLongDateString() + "\"", "[2] TextView \"" + DateTime.Today.AddDays(-1).ToLongDateString() + "\"",
                "image=history_call_received\n            TextView #lblTitle \"Inbound Call\"", "image=history_call_made\n            TextView #lblTitle \"Outbound Call\"", "image=history_note\n            TextView #lblTitle \"Note\"");
            // Row 1 is a call, which opens no note body, while row 5 is a note and opens its
            // detail with its author.
            Assert.DoesNotContain("#aboutSDP_ctrl_body", app.X("pick NotesAndHistoryList 1"));
            Has(app.X("pick NotesAndHistoryList 5"), "#aboutSDP_ctrl_body \"Manager approved an extra $500 on the trade.\"", "#createdBy \"By: Maria Reyes\"");
            Dash(2);
            app.X("tap customerDashboardBtnNotes");
            Assert.Contains("#lblTextBody \"Hi Priya, thanks for coming in yesterday!\"", app.X("pick NotesAndHistoryList 2"));
        }

        [Fact]
        public void TasksTab_OthersTaskIgnored_GenericTaskDismissed()
        {
            Dash(0);
            var s = app.X("tap customerDashboardBtnTasks");
            Has(s, "image=activity_email_reply", "#customerDashTaskStatus \"Active\"", "\"Assigned To: Maria Reyes\"");
            // The task in row 2 belongs to another rep, so picking it must show no toast.
            Quiet(app.X("pick lstTasks 2"));
            Dash(2);
            app.X("tap customerDashboardBtnTasks");
            s = app.X("pick lstTasks 0");
            Assert.Contains("-- toast: Generic Task for customer Priya Patel dismissed", s);
            // Only the text before the task history is searched, because the dismissed task must
            // leave the open task list but may still appear in the history.
            Assert.DoesNotContain("Book Saturday", s.Substring(0, s.IndexOf("#lstTaskHistory")));
        }

        [Fact]
        public void AddLead_ForACustomerWithALostLead()
        {
            Dash(0);
            // Find runs after Dash because Dash signs in, and the search menu is only reached
            // after signing in.
            Assert.Contains("#customerDashboard_ReacivateBtn \"Reactivate\"", Find("Olsen"));
            app.X("tap customerDashboardBtnReactivate");
            // Done before a lead source and type are picked must add nothing and show no toast.
            Quiet(app.X("tap action_done"));
            app.X("tap item_button 0");
            app.X("pick lst 1");
            app.X("tap item_button 1");
            app.X("pick lst 0");
            Has(app.X("tap action_done"), "-- toast: Lead added", "#customerDashboard_leadStatusLabel \"Active - Internet - ");
        }

        [Fact]
        public void AddNote_NeedsTypeAndText_ThenListed()
        {
            Dash(0);
            app.X("tap customerDashboardBtnAddNote");
            Quiet(app.X("tap linkDone"));
            app.X("tap imgButton1");
            app.X("pick list 1");
            app.X("type edNote Prefers the blue one");
            Assert.Contains("-- toast: Note added", app.X("tap linkDone"));
            Assert.Contains("#webDescr \"Prefers the blue one\"", app.X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void AddTask_TypeAssigneeDateTime_NeedsANote()
        {
            Dash(0);
            app.X("tap customerDashboardBtnNewTask");
            app.X("tap item_button 0");
            Assert.Contains("#tvBtnTitle \"Generic\"", app.X("pick listMain 0"));
            var s = app.X("tap item_button 1");
            app.X("pick listMain " + (s.Substring(s.IndexOf("#listMain")).Split('\n').ToList().FindIndex(l => l.Contains("Lena Brooks")) - 1));
            app.X("date tvDate 2027-01-15");
            app.X("tap tvTime");
            Assert.Contains("#tvBtnTitle \"Lena Brooks\"", app.X("button Set"));
            // a date changed after the time keeps the time
            var time = System.Text.RegularExpressions.Regex.Match(app.X("date tvDate 2027-01-16"), "#tvTime \"(.+?)\"").Groups[1].Value;
            Quiet(app.X("tap llActionBarDoneContainer"));
            app.X("type txtNote Call about the extended warranty");
            Assert.Contains("-- toast: Task added", app.X("tap llActionBarDoneContainer"));
            s = app.X("tap customerDashboardBtnTasks");
            // The task time is expected as the short date of the changed date followed by the time
            // read before.
            Has(s, "\"Assigned To: Lena Brooks\"", "#customerDashTaskNote \"Call about the extended warranty\"", "#customerDetailsTaskTime \"" + new DateTime(2027, 1, 16).ToShortDateString() + " " + time + "\"");
        }

        [Fact]
        public void NewAppointment_SavedAndListedInTheTab()
        {
            Dash(0);
            app.X("tap customerDashboardBtnNewAppt");
            Quiet(app.X("tap actionbar_done_button"));
            app.X("tap item_button 0");
            app.X("pick popup_list 1");
            app.X("date tvDate 2027-01-19");
            app.X("tap tvTime");
            app.X("button Set");
            // a date changed after the time keeps the time
            var time = System.Text.RegularExpressions.Regex.Match(app.X("date tvDate 2027-01-20"), "#tvTime \"(.+?)\"").Groups[1].Value;
            app.X("type description Second test drive");
            Assert.Contains("-- toast: Appointment saved", app.X("tap actionbar_done_button"));
            // The new appointment must be listed with its subject, date and time on consecutive
            // lines, alongside an appointment that was already stored.
            Has(app.X("tap customerDashboardBtnAppts"), "#text_appointmentSubject \"Second test drive\"\n            TextView #text_appointmentDatetime \"" + new DateTime(2027, 1, 20).ToShortDateString() + "\"\n            TextView #text_appointmentTime \"" + time + "\"", "#text_appointmentSubject \"Test drive Accord EX\"");
        }

        [Fact]
        public void CallLog_OutboundCallWithFollowUpTask()
        {
            Dash(0);
            Assert.Contains("#android:Text2 \"Email Sent\"", app.X("tap customerDashboardBtnCallLog"));
            Quiet(app.X("tap ibDone"));
            // Each of the three dropdowns on the call page is set to its first entry.
            for (int i = 0; i < 3; i++) { app.X("tap item_button " + i); app.X("pick listViewPopup 0"); }
            app.X("type txtDescriptionTextBox Left a message about financing");
            // Page 1 of the call-log pager holds the follow-up task, which has its own type,
            // assignee, date, time and description.
            app.X("pick pagerCallLog 1");
            app.X("tap item_button 0");
            app.X("pick listViewPopup 0");
            app.X("tap item_button 1");
            app.X("pick listViewPopup 1");
            app.X("date txtDate 2027-02-01");
            app.X("tap txtTime");
            app.X("button Set");
            app.X("type txtBoxDescription Follow up on financing");
            Assert.Contains("-- toast: Call log, task was saved", app.X("tap ibDone"));
            Assert.Contains("#webDescr \"Left a message about financing\"", app.X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void SendText_EmptyRefused_SentTextListed()
        {
            Dash(0);
            Assert.Contains("#lblCustomer \"Emily Carter\"", app.X("tap customerDashboardBtnSendText"));
            Assert.Contains("-- AlertDialog \"Error\"\n  A text needs a phone number and a message.", app.X("tap txtDone"));
            app.X("button OK");
            // The counter reads 145 after the 15 characters of "See you at noon", so it counts
            // down from 160.
            Assert.Contains("#lblCharCount \"145\"", app.X("type txtTextBody See you at noon"));
            Assert.Contains("== MainActivity \"Customer Dashboard\"", app.X("tap txtDone"));
            Assert.Contains("image=history_text_sent\n            TextView #lblTitle \"Text Sent\"", app.X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void EmailRow_ComposesFromTemplate_SentAndListed()
        {
            Dash(0);
            // Phone row 1 is the e-mail row, and tapping it opens the compose screen titled with
            // the customer's name.
            Assert.Contains("== MainActivity \"Emily Carter\"", app.X("tap customerDashboardImagePhone 1"));
            // Done on an empty e-mail does nothing and stays on the compose screen.
            Assert.Contains("! nothing happens on actionDone", app.X("tap actionDone"));
            Assert.Contains("\"Thank you for visiting\"", app.X("tap Templates"));
            Has(app.X("tap Thank you for visiting"), "#txtCommonEmail_Subject \"Thank you for visiting Lakeside Motors\"", "Hi Emily");
            Assert.Contains("== MainActivity \"Customer Dashboard\"", app.X("tap actionDone"));
            Assert.Contains("#lblTitle \"Email Sent - Thank you for visiting Lakeside Motors\"", app.X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void InsuranceCardAndAttachment_PhotographedAndUploaded()
        {
            Dash(0);
            app.X("tap customerDashboardBtnInsuranceCard");
            Assert.Contains("-> intent android.media.action.IMAGE_CAPTURE", app.X("tap button_id_camera"));
            // The photo answers the capture intent, and the card image is kept, since reopening
            // the card screen still shows it.
            Assert.Contains("#image_id_card image=bitmap", app.X("photo " + Jpeg()));
            app.X("back");
            Assert.Contains("#image_id_card image=bitmap", app.X("tap customerDashboardBtnInsuranceCard"));
            app.X("back");
            Assert.Contains("-> intent android.media.action.IMAGE_CAPTURE", app.X("tap customerDashboardBtnAttachments"));
            // Save stays disabled until an attachment type and a description are given, and saving
            // raises the dashboard's attachment count to 1.
            Has(app.X("photo " + Jpeg()), "#imagePreview image=bitmap", "#saveButton \"Save\" disabled");
            app.X("pick attachmentTypes 3");
            app.X("type descriptionText Trade appraisal sheet");
            Assert.Contains("#customerDashboard_AttachmentsCountLabel \"1\"", app.X("tap saveButton"));
        }
    }
}
