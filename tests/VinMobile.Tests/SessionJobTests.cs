/*
 * Sign-in, drawer navigation, the required-update prompt, user change, settings, support mail,
 * push and dealer switching are exercised through an AppFixture that all tests in this class
 * share. Each test sends text commands such as menu, pick, tap, push and back, and checks the
 * screen text each command returns for dialogs, toasts, view ids and intents. The "LibraryGlobals"
 * collection runs these tests one at a time with other classes in that collection, because they
 * read and set static Global fields such as Key, DeviceToken and DealerId. The update test starts
 * a second dealer server from an edited seed and routes web requests to it, restoring both
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using LorleTro.Common;
using LorleTro.Models;
using Newtonsoft.Json.Linq;
using Xunit;
using static VinMobile.Tests.AppFixture;

namespace VinMobile.Tests
{
    /// <summary>Sign-in, drawer, update check, users, settings, support mail, dealer switch, push and notifications.</summary>
    [Collection("LibraryGlobals")]
    public class SessionJobTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// xUnit creates one fixture for the class and passes the same instance to every test's
        /// constructor, so app state carries from test to test unless a test boots or starts again.
        /// </summary>
        readonly AppFixture app;

        public SessionJobTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Sends "menu home" before the pick so the row index always refers to the drawer list,
        /// whatever screen the test is on. The tests use row 1 for VinDash, row 4 for Notifications
        /// and row 5 for Change User. It returns the screen text after the pick.
        /// </summary>
        string Drawer(int row)
        {
            app.Execute("menu home");
            return app.Execute("pick lstmenu " + row);
        }

        [Fact]
        public void WrongPassword_KeepsLoginWithServerMessage()
        {
            // Boot stops at the login dialog without signing in, so LogIn here submits the bad
            // password to the server.
            app.Boot();
            var s = app.LogIn("jsmith", "wrong");
            Assert.Contains("-- Dialog \"Login\"", s);
            // Passing the screen text as the message prints the whole screen if the toast is
            // missing.
            Assert.True(s.Contains("-- toast: The user name or password is incorrect."), s);
            // The dealer name view belongs to the signed-in dashboard, so its absence shows that
            // the sign-in was refused.
            Assert.DoesNotContain("#txt_dealer_name", s);
        }

        [Fact]
        public void DrawerOpensEachRootScreen_BackLeavesApp()
        {
            app.Start();
            var s = Drawer(4);
            Has(s, "== MainActivity \"Notifications\"");
            Has(s, "#notification_row_name \"Patel, Priya\"");
            Assert.DoesNotContain("#txt_dealer_name", s);
            s = Drawer(1);
            Has(s, "\"VinDash\"");
            Has(s, "#dadv_new \"1 New Leads\"");
            Assert.DoesNotContain("#notification_row_name", s);
            // Screens opened from the drawer replace each other rather than stacking, so one back
            // from VinDash leaves the app.
            Assert.Contains("(no activity)", app.Execute("back"));
        }

        [Fact]
        public void RequiredUpdate_OkOpensStore_RemindGoesToLogin_NoReminderPastGrace()
        {
            // Loads seed.json from the test output folder and raises RequiredApplicationVersion
            // under key "2" to 2.5.0. This is above the 2.4.0 that the settings screen reports, so
            // an update becomes required.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["requirements"]["2"]["RequiredApplicationVersion"] = "2.5.0";
            var seedPath = Path.Combine(Path.GetTempPath(), "seed-" + Path.GetRandomFileName() + ".json");
            File.WriteAllText(seedPath, seed.ToString());
            // Keeps the scheme and host of app.Url and swaps in a random port from 20000 to 29999
            // (Next's upper bound is exclusive), so this server does not take the fixture server's
            // port.
            var url = app.Url.Substring(0, app.Url.LastIndexOf(':')) + ":" + (new Random().Next(20000, 30000));
            var server = DealerServer.Start(url, seedPath);
            // The previous proxy is saved here and restored in finally, so later tests reach the
            // fixture's server again even if an assertion throws.
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(url) { BypassProxyOnLocal = true };
            try
            {
                var s = app.Boot();
                Has(s, "-- AlertDialog \"Update Required\"");
                Has(s, "buttons: OK | Remind Me Later");
                // OK opens the store page through a VIEW intent. Going back shows the same dialog
                // again, so OK alone never lets the app continue.
                Assert.Contains("-> intent android.intent.action.VIEW http://apps.dealer-crm.example/android/", app.Execute("button OK"));
                Has(app.Execute("back"), "-- AlertDialog \"Update Required\"");

                // A fresh boot shows the prompt again, and this time Remind Me Later continues to
                // the login dialog.
                app.Boot();
                s = app.Execute("button Remind Me Later");
                Has(s, "-- Dialog \"Login\"");
                Assert.DoesNotContain("Update Required", s);

                // A separate data directory is seeded with preferences that hold the required
                // version, a first notice 20 days ago and a last reminder 15 days ago. With these
                // dates the prompt must offer only OK.
                var dir = Path.Combine(Path.GetTempPath(), "vinmobile-session-" + Path.GetRandomFileName());
                Directory.CreateDirectory(Path.Combine(dir, "shared_prefs"));
                File.WriteAllText(Path.Combine(dir, "shared_prefs", "MainActivity.json"), new JObject
                {
                    ["RequiredVersion"] = "2.5.0", ["RequiredVersionInitialNoticeDate"] = DateTime.Now.AddDays(-20).ToString(),
                    ["RequiredVersionLastRemindDate"] = DateTime.Now.AddDays(-15).ToString(),
                }.ToString());
                s = app.Boot(dir);
                // The newline right after OK ensures no second button, such as Remind Me Later,
                // follows on that line.
                Has(s, "buttons: OK\n");
                Assert.DoesNotContain("Login", s);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                // Wait blocks until the extra server has stopped, so its port is free before the
                // next test.
                server.StopAsync().Wait();
            }
        }

        [Fact]
        public void ChangeUser_SavedCredentialsNextStart_StaleKeyBringsLoginBack()
        {
            // A private data directory holds the saved credentials, so the later Boot(dir) reads
            // what this test stored and no other test sees it.
            var dir = Path.Combine(Path.GetTempPath(), "vinmobile-session-" + Path.GetRandomFileName());
            app.Start(dir: dir);
            var s = Drawer(5);
            Has(s, "-- Dialog \"Change User\"");
            Has(s, "#user \"jsmith\"");
            // Tapping login without changing the fields leaves the Change User dialog open.
            s = app.Execute("tap login");
            Has(s, "-- Dialog \"Change User\"");
            s = app.LogIn("mreyes", "Manager#2024");
            Assert.DoesNotContain("-- Dialog", s);
            Has(s, "#dbdealer_lbl_visits \"2 Visits\"");

            // Rebooting on the same directory signs in from the saved credentials, so no dialog
            // appears.
            s = app.Boot(dir);
            Assert.DoesNotContain("-- Dialog", s);
            Has(s, "#dbdealer_lbl_internet \"1 Internet\"");

            // Replacing the session key with a value the server rejects makes the next refresh
            // fall back to the login dialog, with the last user already filled in. Signing in
            // again then replaces the key.
            Global.Key = "stale";
            s = app.Execute("refresh refresher");
            Has(s, "-- Dialog");
            Has(s, "#user \"mreyes\"");
            s = app.LogIn("mreyes", "Manager#2024");
            Assert.DoesNotContain("-- Dialog", s);
            Assert.NotEqual("stale", Global.Key);
            Has(s, "#dbdealer_lbl_visits \"2 Visits\"");
        }

        [Fact]
        public void EmailSupport_SendsMailIntentToSupport()
        {
            // The trailing newline shows that email support is the last menu item.
            Has(app.Start(), "menu: menu_search, menu_settings, menu_email_support\n");
            var s = app.Execute("menu menu_email_support");
            Has(s, "-> intent android.intent.action.SEND");
            // The recipient is read from Global.HelpSupportEmail, so the test follows that
            // constant rather than a fixed address.
            Has(s, "android.intent.extra.EMAIL=" + Global.HelpSupportEmail);
            Has(s, "android.intent.extra.SUBJECT=VinConnect Support");
        }

        [Fact]
        public void Settings_LoadedFromServer_SavedWhenLeaving()
        {
            app.Start();
            var s = app.Execute("menu menu_settings");
            Has(s, "[1] CheckedTextView [x] \"New Internet Lead\"");
            Has(s, "[4] CheckedTextView [ ] \"New Parts Leads\"");
            Has(s, "\"Version: 2.4.0\"");
            // Rows 4 and 1 are toggled, turning parts leads on and internet leads off, and row 16
            // turns on Wi-Fi-only upload. Leaving with back triggers the save that the next lines
            // read back.
            app.Execute("pick android:List 4");
            app.Execute("pick android:List 1");
            Assert.Contains("[16] CheckedTextView [x] \"Upload on Wi-Fi only\"", app.Execute("pick android:List 16"));
            app.Execute("back");
            // Result blocks on the load from the server. The appointment reminder was not touched
            // and must keep its loaded value.
            var saved = NotificationSettings.Load().Result;
            Assert.True(saved.NewPartsLeads);
            Assert.False(saved.NewInternetLeadReceived);
            Assert.True(saved.AppointmentReminder);
            // Wi-Fi-only is checked through the local SettingsProvider, not through the server
            // settings.
            Assert.True(new LorleTro.Common.Util.SettingsProvider().IsWifiOnly);
        }

        [Fact]
        public void PushRegistered_TokenSentAtLogin_PostedNotificationShownThenOpened()
        {
            app.Boot();
            // Booting registers for push, and the device token the app keeps is the push library's
            // channel id.
            Assert.False(string.IsNullOrEmpty(Global.DeviceToken));
            Assert.Equal(Com.Elnonix.UAirship.Shared().PushManager.ChannelId, Global.DeviceToken);
            app.LogIn();
            // After sign-in, the seed holds three notifications for this token.
            Assert.Equal(3, Notification.Load(Global.DeviceToken).Result.Count);
            // A push with a title and alert first posts a notification and then opens it. The
            // notification block must come before the SMS screen, and the next "screen" no longer
            // shows it.
            var s = app.Execute("push id=2 rtid=2 rid=9007 title=Lead alert=New internet lead: Emily Carter");
            Has(s, "-- notification\n  ImageView #notificationIcon image=icon\n  TextView #notificationTitle \"Lead\"\n  TextView #notificationText \"New internet lead: Emily Carter\"");
            Assert.True(s.IndexOf("-- notification") < s.IndexOf("\"SMS Message Received\""));
            Assert.DoesNotContain("-- notification", app.Execute("screen"));
        }

        [Fact]
        public void OpenedPush_RoutesWhileRunning_AndStartsAppWhenClosed()
        {
            app.Start();
            // A push with rtid 2 routes to the text-message detail while the app is running. Back
            // then lands on the notifications list, which is stacked beneath it.
            var s = app.Execute("push id=2 rtid=2 rid=9007");
            Has(s, "\"SMS Message Received\"");
            Has(s, "#lblTextBody \"Thanks! Can I test drive the Camry on Saturday?\"");
            Assert.Contains("#notification_row_name \"Carter, Emily\"", app.Execute("back"));

            // Two more backs leave the list and then the app. A push with rtid 1 then starts the
            // app directly on the lead email screen.
            Assert.DoesNotContain("#notification_row_name", app.Execute("back"));
            Assert.Contains("(no activity)", app.Execute("back"));
            s = app.Execute("push id=1 rtid=1 rid=9001");
            Has(s, "== MainActivity \"Lead Email Response Received\"");
            Has(s, "#lblSubject \"Inquiry about 2023 Honda Accord EX\"");

            // An unknown id cannot be loaded, so the app shows a toast instead of a screen.
            Assert.Contains("-- toast: Unable to load Notification", app.Execute("push id=99 rtid=1 rid=9001"));
        }

        [Fact]
        public void NotificationsList_TapMarksReadAndOpensByType_RefreshAndEmpty()
        {
            app.Start();
            var s = Drawer(4);
            Has(s, "[0] LinearLayout");
            Has(s, "#notification_row_message \"Tracked call with Robert Hughes ended\"");
            Has(s, "[2] LinearLayout");
            Assert.DoesNotContain("Marcus Johnson", s);
            // Times are relative to now (digits plus d, h, m or s), so they are matched with a
            // pattern rather than a fixed value.
            Assert.Matches("#notification_row_time \"\\d+[dhms]\"", s);
            // Row 2 opens an email detail and marks alert log 1 as read on the server, so list
            // order and ids differ.
            s = app.Execute("pick list 2");
            Has(s, "#lblFrom \"emily.carter@mail.example\"");
            Assert.True(Notification.Load(Global.DeviceToken).Result.Single(n => n.AlertLogID == 1).HasBeenRead);
            app.Execute("back");
            s = app.Execute("pick list 1");
            Has(s, "#txtHeader \"Robert Hughes\"");
            app.Execute("back");
            // Pulling to refresh reloads the list from the server.
            Assert.Contains("#notification_row_name \"Patel, Priya\"", app.Execute("refresh refresh"));

            // This user has no notifications, so the list view is shown empty.
            app.Start("tnguyen", "Sales#2025");
            s = Drawer(4);
            Has(s, "ListView #list");
            Assert.DoesNotContain("#notification_row_name", s);
        }

        [Fact]
        public void DealerSwitch_ListsDealers_ReloadsVinDash()
        {
            var s = app.Start();
            s = app.Execute("tap txt_dealer_name");
            Has(s, "-- popup");
            Has(s, "\"Hilltop Auto Group\"");
            // Picking index 1 switches to the second dealer, stores id 11 in Global.DealerId and
            // reloads VinDash with that dealer's leads. The label text starts with a space.
            s = app.Execute("pick Dealer_Popup_List 1");
            Assert.DoesNotContain("-- popup", s);
            Has(s, "#txt_dealer_name \" Hilltop Auto Group\"");
            Has(s, "\"Sara Lind\"");
            Assert.DoesNotContain("Emily Carter", s);
            Assert.Equal(11, Global.DealerId);
            app.Execute("tap txt_dealer_name");
            // Picking the current dealer again closes the popup and keeps the id.
            s = app.Execute("pick Dealer_Popup_List 1");
            Assert.DoesNotContain("-- popup", s);
            Assert.Equal(11, Global.DealerId);
            app.Execute("tap txt_dealer_name");
            Has(app.Execute("pick Dealer_Popup_List 0"), "\"Emily Carter\"");
        }

        [Fact]
        public void TextAndEmailDetail_ReplyOpensComposer()
        {
            app.Start();
            Drawer(4);
            var s = app.Execute("pick list 0");
            Has(s, "#lblCustomer \"Priya Patel\"");
            // Replying to a text opens a composer. Two backs close the composer and the detail and
            // return to the list.
            s = app.Execute("tap ivReplyToText");
            Has(s, "#txtTextBody");
            app.Execute("back");
            app.Execute("back");
            s = app.Execute("pick list 2");
            Has(s, "#wvMessage \"Hi, is the Accord EX (stock L2301) still available?");
            // Replying to an email opens the email composer instead.
            s = app.Execute("tap ivReply");
            Has(s, "#txtCommonEmail_Subject");
        }
    }
}
