using System;
using System.Linq;
using Android.App;
using Xunit;

namespace VinMobile.Tests
{
    /// <summary>J37-J46, J49-J54, J56, J58, J59: a customer's items, each reached from the customer dashboard.</summary>
    [Collection("LibraryGlobals")]
    public class CustomerItemJobTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public CustomerItemJobTests(AppFixture app) { this.app = app; }

        string X(string command) => app.Execute(command);

        static void Has(string screen, params string[] parts) { foreach (var p in parts) Assert.Contains(p, screen); }

        static void Quiet(string screen) => Assert.DoesNotContain("-- toast", screen);

        // Signs in and opens the dashboard of the VinDash list's customer at pos (0 Emily, 1 Robert, 2 Priya).
        string Dash(int pos)
        {
            app.Boot();
            X("wait");
            app.LogIn();
            return X("pick dadv_recents_list " + pos);
        }

        // Opens the first customer the search finds (the search runs after a pause in typing).
        string Find(string text)
        {
            X("menu menu_search");
            var s = X("type txtSearch " + text);
            for (int i = 0; i < 30 && !s.Contains("#textCustomerName"); i++) { System.Threading.Thread.Sleep(300); s = X("wait"); }
            return X("pick lstSearch 0");
        }

        static string Jpeg()
        {
            var path = System.IO.Path.GetTempFileName() + ".jpg";
            using (var f = System.IO.File.Create(path))
                Android.Graphics.Bitmap.CreateBitmap(64, 48, Android.Graphics.Bitmap.Config.Argb8888).Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, f);
            return path;
        }

        [Fact]
        public void J37_VehicleOfInterest_OnlyOnALeadThatIsNotActive()
        {
            Assert.DoesNotContain("customerDashboardBtnVehicleInfo", Dash(0));
            Find("Johnson");
            Assert.Contains("#InventoryDetailsVin \"7FARS4H7XRE004411\"", X("tap customerDashboardBtnVehicleInfo"));
        }

        [Fact]
        public void J38_J41_TradeIn_PushedAddedByDecodeLookedUpAndDeleted()
        {
            Dash(1);
            Assert.Contains("#lblModel \"Silverado 1500\"", X("tap customerDashboardBtnTradeIn"));
            X("tap btnNorraVo");
            Assert.Contains("-- toast: Trade successfully pushed", X("pick lvPopupItems 0"));
            X("pick vp 1");
            X("tap imageView1");
            // a made-up VIN of a catalogued F-150: one mistyped digit breaks its check digit
            X("type txtVin 1FTFW1E50MFB27680");
            X("tap btnLookupYearValue");
            Assert.Contains("#txtVin \"1FTFW1E50MFB27680\"", X("pick listView 0"));
            Assert.Contains("-- toast: Unable to decode VIN. Please check VIN & try again.", X("tap btnDecode"));
            X("type txtVin 1FTFW1E50MFB24680");
            Has(X("tap btnDecode"), "#lblYear \"2021\"", "#lblMake \"Ford\"", "#lblModel \"F-150\"", "#lblTrim \"XLT\"", "#lblEngine \"2.7L V6 EcoBoost\"", "#lblDoors \"4\"");
            Assert.Contains("[x] \"Ford\"", X("tap btnLookupMake"));
            X("back");
            X("type txtMileage 42000");
            Has(X("tap doneContainer"), "tabs: Trade-in 1 | *Trade-in 2 | Trade-in 3", "#vp page=1/3", "#lblMileage \"42000\"");
            X("menu postauthsearch_edit");
            X("tap btnLookupColorValue");
            Assert.Contains("#lblColor \"Oxford White\"", X("pick listView 1"));
            Has(X("tap doneContainer"), "#vp page=1/3", "#lblColor \"Oxford White\"");
            X("menu postauthsearch_edit");
            X("tap btnDeleteTrade");
            var s = X("button Ok");
            Has(s, "-- toast: Deleting Trade-in", "*Trade-in 2", "#vp page=1/2");
            Assert.DoesNotContain("Trade-in 3", s);
            Assert.DoesNotContain("tabs:", X("back"));
        }

        [Fact]
        public void J43_J44_NotesAndHistory_ByDayWithTypeIcons_NoteOpensDetail()
        {
            Dash(1);
            var s = X("tap customerDashboardBtnNotes");
            Has(s, "[0] TextView \"" + DateTime.Today.ToLongDateString() + "\"", "[2] TextView \"" + DateTime.Today.AddDays(-1).ToLongDateString() + "\"",
                "image=history_call_received\n            TextView #lblTitle \"Inbound Call\"", "image=history_call_made\n            TextView #lblTitle \"Outbound Call\"", "image=history_note\n            TextView #lblTitle \"Note\"");
            Assert.DoesNotContain("#aboutSDP_ctrl_body", X("pick NotesAndHistoryList 1"));
            Has(X("pick NotesAndHistoryList 5"), "#aboutSDP_ctrl_body \"Manager approved an extra $500 on the trade.\"", "#createdBy \"By: Maria Reyes\"");
            Dash(2);
            X("tap customerDashboardBtnNotes");
            Assert.Contains("#lblTextBody \"Hi Priya, thanks for coming in yesterday!\"", X("pick NotesAndHistoryList 2"));
        }

        [Fact]
        public void J45_TasksTab_OthersTaskIgnored_GenericTaskDismissed()
        {
            Dash(0);
            var s = X("tap customerDashboardBtnTasks");
            Has(s, "image=activity_email_reply", "#customerDashTaskStatus \"Active\"", "\"Assigned To: Maria Reyes\"");
            Quiet(X("pick lstTasks 2"));
            Dash(2);
            X("tap customerDashboardBtnTasks");
            s = X("pick lstTasks 0");
            Assert.Contains("-- toast: Generic Task for customer Priya Patel dismissed", s);
            Assert.DoesNotContain("Book Saturday", s.Substring(0, s.IndexOf("#lstTaskHistory")));
        }

        // No screen opens the timeline (see the report); it is shown here as the dashboard's tabs are.
        [Fact]
        public void J46_Timeline_AppointmentsWithContactsAndNotes()
        {
            Dash(0);
            Device.Post(() =>
            {
                var fm = Device.Current.FragmentManager;
                var dash = (VinMobileA.CustomerDashboardFragment)fm.FindFragmentById(VinMobileA.Resource.Id.content_layout);
                fm.BeginTransaction().Replace(VinMobileA.Resource.Id.content_layout, new VinMobileA.CustomerDashboardTimelineFragment { Customer = dash.Customer }).AddToBackStack(null).Commit();
            });
            var s = X("wait");
            Has(s, "== MainActivity \"Activity - Emily Carter\"", "#textDescription \"Test drive Accord EX (A)\\nEmily Carter\\n6085551234", "#lblTitle \"Note\"");
        }

        [Fact]
        public void J49_AddLead_ForACustomerWithALostLead()
        {
            Dash(0);
            Assert.Contains("#customerDashboard_ReacivateBtn \"Reactivate\"", Find("Olsen"));
            X("tap customerDashboardBtnReactivate");
            Quiet(X("tap action_done"));
            X("tap item_button 0");
            X("pick lst 1");
            X("tap item_button 1");
            X("pick lst 0");
            Has(X("tap action_done"), "-- toast: Lead added", "#customerDashboard_leadStatusLabel \"Active - Internet - ");
        }

        [Fact]
        public void J50_AddNote_NeedsTypeAndText_ThenListed()
        {
            Dash(0);
            X("tap customerDashboardBtnAddNote");
            Quiet(X("tap linkDone"));
            X("tap imgButton1");
            X("pick list 1");
            X("type edNote Prefers the blue one");
            Assert.Contains("-- toast: Note added", X("tap linkDone"));
            Assert.Contains("#webDescr \"Prefers the blue one\"", X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void J51_AddTask_TypeAssigneeDateTime_NeedsANote()
        {
            Dash(0);
            X("tap customerDashboardBtnNewTask");
            X("tap item_button 0");
            Assert.Contains("#tvBtnTitle \"Generic\"", X("pick listMain 0"));
            var s = X("tap item_button 1");
            X("pick listMain " + (s.Substring(s.IndexOf("#listMain")).Split('\n').ToList().FindIndex(l => l.Contains("Lena Brooks")) - 1));
            X("date tvDate 2027-01-15");
            X("tap tvTime");
            Assert.Contains("#tvBtnTitle \"Lena Brooks\"", X("button Set"));
            Quiet(X("tap llActionBarDoneContainer"));
            X("type txtNote Call about the extended warranty");
            Assert.Contains("-- toast: Task added", X("tap llActionBarDoneContainer"));
            s = X("tap customerDashboardBtnTasks");
            Has(s, "\"Assigned To: Lena Brooks\"", "#customerDashTaskNote \"Call about the extended warranty\"");
        }

        [Fact]
        public void J42_J52_NewAppointment_SavedAndListedInTheTab()
        {
            Dash(0);
            X("tap customerDashboardBtnNewAppt");
            Quiet(X("tap actionbar_done_button"));
            X("tap item_button 0");
            X("pick popup_list 1");
            X("date tvDate 2027-01-20");
            X("tap tvTime");
            X("button Set");
            X("type description Second test drive");
            Assert.Contains("-- toast: Appointment saved", X("tap actionbar_done_button"));
            Has(X("tap customerDashboardBtnAppts"), "#text_appointmentSubject \"Second test drive\"", "#text_appointmentSubject \"Test drive Accord EX\"");
        }

        [Fact]
        public void J53_CallLog_OutboundCallWithFollowUpTask()
        {
            Dash(0);
            Assert.Contains("#android:Text2 \"Email Sent\"", X("tap customerDashboardBtnCallLog"));
            Quiet(X("tap ibDone"));
            for (int i = 0; i < 3; i++) { X("tap item_button " + i); X("pick listViewPopup 0"); }
            X("type txtDescriptionTextBox Left a message about financing");
            X("pick pagerCallLog 1");
            X("tap item_button 0");
            X("pick listViewPopup 0");
            X("tap item_button 1");
            X("pick listViewPopup 1");
            X("date txtDate 2027-02-01");
            X("tap txtTime");
            X("button Set");
            X("type txtBoxDescription Follow up on financing");
            Assert.Contains("-- toast: Call log, task was saved", X("tap ibDone"));
            Assert.Contains("#webDescr \"Left a message about financing\"", X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void J54_SendText_EmptyRefused_SentTextListed()
        {
            Dash(0);
            Assert.Contains("#lblCustomer \"Emily Carter\"", X("tap customerDashboardBtnSendText"));
            Assert.Contains("-- AlertDialog \"Error\"\n  A text needs a phone number and a message.", X("tap txtDone"));
            X("button OK");
            Assert.Contains("#lblCharCount \"145\"", X("type txtTextBody See you at noon"));
            Assert.Contains("== MainActivity \"Customer Dashboard\"", X("tap txtDone"));
            Assert.Contains("image=history_text_sent\n            TextView #lblTitle \"Text Sent\"", X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void J56_EmailRow_ComposesFromTemplate_SentAndListed()
        {
            Dash(0);
            Assert.Contains("== MainActivity \"Emily Carter\"", X("tap customerDashboardImagePhone 1"));
            Assert.Contains("! nothing happens on actionDone", X("tap actionDone"));
            Assert.Contains("\"Thank you for visiting\"", X("tap Templates"));
            Has(X("tap Thank you for visiting"), "#txtCommonEmail_Subject \"Thank you for visiting Lakeside Motors\"", "Hi Emily");
            Assert.Contains("== MainActivity \"Customer Dashboard\"", X("tap actionDone"));
            Assert.Contains("#lblTitle \"Email Sent - Thank you for visiting Lakeside Motors\"", X("tap customerDashboardBtnNotes"));
        }

        [Fact]
        public void J58_J59_InsuranceCardAndAttachment_PhotographedAndUploaded()
        {
            Dash(0);
            X("tap customerDashboardBtnInsuranceCard");
            Assert.Contains("-> intent android.media.action.IMAGE_CAPTURE", X("tap button_id_camera"));
            Assert.Contains("#image_id_card image=bitmap", X("photo " + Jpeg()));
            X("back");
            Assert.Contains("#image_id_card image=bitmap", X("tap customerDashboardBtnInsuranceCard"));
            X("back");
            Assert.Contains("-> intent android.media.action.IMAGE_CAPTURE", X("tap customerDashboardBtnAttachments"));
            Has(X("photo " + Jpeg()), "#imagePreview image=bitmap", "#saveButton \"Save\" disabled");
            X("pick attachmentTypes 3");
            X("type descriptionText Trade appraisal sheet");
            Assert.Contains("#customerDashboard_AttachmentsCountLabel \"1\"", X("tap saveButton"));
        }
    }
}
