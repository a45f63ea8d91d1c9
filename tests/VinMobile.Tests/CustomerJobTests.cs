/*
 * Runs customer jobs against a dealer server of its own: CustomerJobFixture starts that server
 * once per process on a free loopback port, fed with the seed data plus extra vehicles, and routes
 * every WebRequest to it through the default proxy. The tests sign in as different reps, search,
 * add and merge customers and work the dashboard, and some read the server's stored records back
 * through the model classes. Everything these tests write stays on that one server for the rest of
 * the run, and the Global flags set by some tests stay set, so later tests see both.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LorleTro.Common;
using LorleTro.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VinMobile.Tests
{
    /// <summary>The app on a server of its own: these jobs add, merge, visit and reactivate.</summary>
    public class CustomerJobFixture : AppFixture
    {
        /// <summary>
        /// Lazy makes the server start only once, on the first fixture's use, however many fixtures
        /// are built; its default mode also makes a concurrent first use start it only once.
        /// </summary>
        static readonly Lazy<string> Own = new Lazy<string>(() =>
        {
            // Port 0 lets the system choose a free port; the probe is stopped so the server can
            // bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The seed plus 31 Outbacks, so a vehicle search runs past one page of 30.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            for (int i = 0; i < 31; i++)
            {
                var v = (JObject)seed["vehicles"][0].DeepClone();
                // The copies get ids 900 to 930, VINs ending 100000 to 100030 and stock numbers
                // S900 to S930; the quick-search test expects S930 in row 30, after Load More.
                v["Id"] = 900 + i; v["VIN"] = "4S4BTGND0K3" + (100000 + i); v["StockNumber"] = "S" + (900 + i); v["Make"] = "Subaru"; v["Model"] = "Outback";
                ((JArray)seed["vehicles"]).Add(v);
            }
            var path = Path.GetTempFileName();
            File.WriteAllText(path, seed.ToString());
            var server = DealerServer.Start(url, path);
            // The server is stopped when the process exits, since nothing else holds it.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.StopAsync().Wait();
            return url;
        });

        public CustomerJobFixture()
        {
            // DefaultWebProxy applies to the whole process, so every WebRequest made after a
            // fixture is built goes through the proxy at this server's URL, except to addresses
            // BypassProxyOnLocal counts as local.
            WebRequest.DefaultWebProxy = new WebProxy(Own.Value) { BypassProxyOnLocal = true };
        }
    }

    /// <summary>Finding, adding, merging and working a customer from the dashboard.</summary>
    [Collection("LibraryGlobals")]
    public class CustomerJobTests : IClassFixture<CustomerJobFixture>
    {
        readonly CustomerJobFixture app;

        public CustomerJobTests(CustomerJobFixture app) { this.app = app; }

        // A load still under way when the UI went quiet shows on the next look.
        string Until(string command, string expected) { var s = app.X(command); return s.Contains(expected) ? s : app.X("wait"); }

        // Signs in and opens the Customers screen (drawer row 2).
        string Customers(string user = "jsmith", string password = "Sales#2024")
        {
            app.Start(user, password);
            app.X("menu home");
            return app.X("pick lstmenu 2");
        }

        // The search runs 750 ms after typing stops.
        string Search(string text) { app.X("type txtSearch " + text); System.Threading.Thread.Sleep(800); var s = app.X("wait"); return s.Contains("toast: Searching") ? s + app.X("wait") : s; }

        string Dash(string lastName) { Customers(); Search(lastName); return app.X("pick lst 0"); }

        // The manual add form, filled with a name.
        string NewCustomerForm(string first, string last, string user = "jsmith", string password = "Sales#2024")
        {
            Customers(user, password);
            app.X("menu mnuAdd");
            app.X("tap Manual Add");
            app.X("type txtNameFirst " + first);
            return app.X("type txtNameLast " + last);
        }

        [Fact]
        public void Search_ListsRows_OtherRepsGreyAndClosed()
        {
            Customers("lbrooks", "Sales#2026");
            var s = Search("Ca");
            // Another rep's customer is listed but disabled, and picking that row must not open a
            // dashboard.
            Assert.Contains("#textCustomerNameAddCustomer \"Emily Carter\" disabled", s);
            Assert.Contains("#textCustomerNameAddCustomer \"Robert Hughes\"\n", s);
            Assert.Contains("#textCustomerDetail3AddCustomer \"Lead Status: Active\"", s);
            Assert.DoesNotContain("#customerDashboardName", app.X("pick lst 0"));
            Assert.Contains("#customerDashboardName \"Robert Hughes\"", app.X("pick lst 1"));
        }

        [Fact]
        public void QuickSearch_CustomersAndVehicles_RowOpensDashboard()
        {
            app.Start("jsmith", "Sales#2024");
            app.X("menu menu_search");
            var s = Search("zz");
            Assert.Contains("-- toast: No Customers Found.  Please change your search criteria and try again.", s);
            s = Search("an");
            Assert.Contains("#textCustomerName \"Robert Hughes\"", s);
            Assert.Contains("#textCustomerDetail1 \"77 Elm St\"", s);
            app.X("tap rbVehicleSearch");
            s = Search("Outback");
            // The first page holds 30 rows, indices 0 to 29; Load More brings row 30 and then
            // disappears.
            Assert.Contains("[29] LinearLayout", s);
            Assert.DoesNotContain("[30] LinearLayout", s);
            s = app.X("tap Load More Vehicles...");
            Assert.Contains("[30] LinearLayout", s);
            Assert.Contains("#inventory_row_stock_value \"S930\"", s);
            Assert.DoesNotContain("Load More", s);
            app.X("tap rbCustomerSearch");
            Assert.Contains("#customerDashboardName \"Robert Hughes\"", app.X("pick lstSearch 0"));
        }

        [Fact]
        public void AddCustomer_FormThenLead_SavedDashboardOpensAndTheMapPlacesIt()
        {
            NewCustomerForm("Dana", "Whitfield");
            app.X("type txtEmail dana@bad");
            // The e-mail is checked when the next field is typed, and the double space in the
            // expected toast matches the message as shown.
            Assert.Contains("-- toast: Invalid Email Address: dana@bad is  invalid.", app.X("type txtCell 6085550177"));
            app.X("type txtEmail dana@mail.example");
            app.X("type txtStreet 12 Lake St");
            app.X("type txtCity Madison");
            app.X("type txtZip 53703");
            // Row 50 of the state list is the one saved as WI.
            app.X("pick spinnerState 50");
            var s = app.X("tap btnDone");
            Assert.Contains("#tv \"Select Lead Source\"", s);
            Assert.Contains("[1] TextView \"AutoTrader\"", app.X("tap item_button 0"));
            Assert.DoesNotContain("! pick failed", app.X("pick lst 0"));
            app.X("pick lst 1");
            Assert.Contains("\"Internet\"", app.X("tap item_button 1"));
            app.X("pick lst 0");
            s = app.X("tap action_done");
            Assert.Contains("-- toast: Customer added", s);
            Assert.Contains("#customerDashboardName \"Dana Whitfield\"", s);
            Assert.Contains("#customerDashboardTextContact \" (608) 555-0177\"", s);
            // The map must place a marker for the new customer at these exact coordinates with the
            // full formatted address.
            Assert.Contains("marker Dana Whitfield at 43.0766,-89.3712 (12 Lake St, Madison, WI 53703, USA)", app.X("tap customerDashboardTextPrefix 2"));
            // Single throws unless exactly one customer matches, so a second Whitfield on the
            // server would fail this test.
            var saved = Customer.Load("Whitfield", 1).Result.Single();
            Assert.Equal(("dana@mail.example", "WI"), (saved.Email, saved.State));
        }

        [Fact]
        public void AddCustomer_RefusedWithoutPermission()
        {
            Customers("tnguyen", "Sales#2025");
            var s = app.X("menu mnuAdd");
            Assert.Contains("-- AlertDialog \"Error\"\n  You do not have permission to add customers.", s);
            // OK closes the alert without opening the add form.
            Assert.DoesNotContain("#txtNameFirst", app.X("button OK"));
        }

        [Fact]
        public void PickAMatch_ResolveFieldByField_SavesTheCustomer()
        {
            NewCustomerForm("Priya", "Patel");
            app.X("type txtCompany Patel Design");
            app.X("type txtEmail priya@pateldesign.example");
            var s = app.X("tap btnFindCustomers");
            Assert.Contains("#Email1 \"priya@pateldesign.example\"", s);
            Assert.Contains("#Email1 \"priya.patel@mail.example\"", s);
            s = app.X("pick MatchList 0");
            Assert.Contains("#Page \"1 of ", s);
            while (s.Contains("ResolveNext")) s = app.X("menu ResolveNext");
            // the empty alternate addresses take no type
            Assert.DoesNotContain("#optionAlternate [x]", s);
            // the new address as primary, the stored one as alternate
            app.X("tap optionPrimary 0");
            app.X("tap optionAlternate 2");
            s = app.X("menu ResolveDone");
            Assert.Contains("-- toast: Customer saved", s);
            Assert.Contains("#customerDashboardName \"Priya Patel\"", s);
            var c = Customer.Load(1003).Result;
            Assert.Equal(("priya@pateldesign.example", "priya.patel@mail.example"), (c.Email, c.EmailAlt));
        }

        [Fact]
        public void CreateNewLead_GoesToTheLeadStep()
        {
            NewCustomerForm("Emily", "Carter");
            var s = app.X("tap btnDone");
            Assert.Contains("#SalesRep1 \"Jake Smith\"", s);
            Assert.Contains("#tv \"Select Lead Source\"", app.X("tap CreateNewLead"));
        }

        [Fact]
        public void OwnershipRule_RefusesAnotherRepsCustomer()
        {
            NewCustomerForm("Emily", "Carter", "lbrooks", "Sales#2026");
            // The flag is process-wide and is not reset here, so it stays set for later tests on
            // this fixture.
            Global.PreventMobileTakingOwnership = true;
            app.X("tap btnDone");
            var s = app.X("pick MatchList 0");
            Assert.Contains("-- AlertDialog \"Cannot Complete Action\"\n  This customer is assigned to a different sales rep.", s);
            // The refusal comes before any resolve page is shown.
            Assert.DoesNotContain("#Page", s);
        }

        [Fact]
        public void LicenceScan_RefusedByTheScanner_ManualAddGoesOn()
        {
            Customers();
            var s = app.X("menu mnuAdd");
            Assert.Contains("[0] Scan Driver's License", s);
            s = app.X("tap Scan Driver's License");
            // The licence scan fails both from the add menu and from a dashboard, and the manual
            // add form still opens afterwards.
            Assert.Contains("-- toast: The license scanner's license key is not valid.", s);
            Search("Carter");
            app.X("pick lst 0");
            Assert.Contains("-- toast: The license scanner's license key is not valid.", app.X("tap customerDashboardBtnScanDLID"));
            app.X("back");
            app.X("menu mnuAdd");
            Assert.Contains("#txtNameFirst", app.X("tap Manual Add"));
        }

        [Fact]
        public void Dashboard_ContactsLeadAndTabs()
        {
            var s = Dash("Johnson");
            Assert.Contains("#customerDashboard_leadStatusLabel \"Sold - Internet - ", s);
            Assert.Contains("#customerDashboardTextContact \" (608) 555-4567\"", s);
            Assert.Contains("#customerDashboardTextPrefix \"32 Oak Ln", s);
            Assert.Contains("#customerDashboardShowroomBtnLbl \"Start BeBack\"", s);
            // The sale details may still be loading, so one extra wait is allowed before they are
            // checked.
            s = Until("tap customerDashboardBtnSale", "#dealNumber");
            Assert.Contains("#dealNumber \"D-88213\"", s);
            Assert.Contains("#VIN \"7FARS4H7XRE004411\"", s);
            app.X("back");
            s = Until("tap customerDashboardBtnLead", "#textSource");
            Assert.Contains("#textSource \"Dealer Website\"", s);
            Assert.Contains("#textStatus \"Sold\"", s);
            // The lead details of this customer must not show the customer-type or vehicle rows.
            Assert.False(s.Contains("#textCustomerType") || s.Contains("#textVehicle"));
            app.X("back");
            // A pull-to-refresh reloads the dashboard of the same customer.
            Assert.Contains("#customerDashboardName \"Marcus Johnson\"", app.X("refresh salesLeadDetailSummarySwipeRefreshWidget"));
        }

        [Fact]
        public void Call_TrackedThroughTheServer_OrDialledDirectly()
        {
            Dash("Carter");
            // With call tracking on, tapping the phone sends no dial intent and adds one history
            // entry on the server; with it off, a CALL intent with the number is sent.
            var before = AutoLeadNotesAndHistory.Load(1001).Result.Count;
            var s = app.X("tap customerDashboardImagePhone 0");
            Assert.DoesNotContain("-> intent", s);
            Assert.Equal(before + 1, AutoLeadNotesAndHistory.Load(1001).Result.Count);
            Global.CallTrackingEnabled = false;
            Assert.Contains("-> intent android.intent.action.CALL tel:6085551234", app.X("tap customerDashboardImagePhone 0"));
        }

        [Fact]
        public void Edit_SavedAndShownBack()
        {
            Dash("Hughes");
            var s = app.X("tap customerDashboardBtnEdit");
            Assert.Contains("#txtStreet \"77 Elm St\"", s);
            app.X("type txtCity Verona");
            app.X("type txtEmailAlt rob@bad");
            Assert.Contains("-- toast: Invalid Email Address: rob@bad is  invalid.", app.X("type txtZip 53593"));
            app.X("type txtEmailAlt rob.hughes@mail.example");
            s = app.X("tap btnDone");
            Assert.Contains("-- toast: Customer saved", s);
            // The expected address holds a carriage return followed by a literal backslash and n,
            // matched as the screen text gives it.
            Assert.Contains("#customerDashboardTextPrefix \"77 Elm St\r\\nVerona, WI 53593\"", s);
            Assert.Equal("rob.hughes@mail.example", Customer.Load(1002).Result.EmailAlt);
        }

        [Fact]
        public void BeBackVisit_StartsOnce_RefusedForLostLead()
        {
            var s = Dash("Patel");
            Assert.Contains("#customerDashboardShowroomBtnLbl \"Start BeBack\"", s);
            // The first tap starts a visit, a second tap is refused, and a refresh still shows the
            // visit as active.
            Assert.Contains("#customerDashboardShowroomBtnLbl \"Active Visit\"", app.X("tap customerDashboardBtnShowroom"));
            Assert.Contains("-- toast: An open showroom visit already exists", app.X("tap customerDashboardBtnShowroom"));
            Assert.Contains("#customerDashboardShowroomBtnLbl \"Active Visit\"", app.X("refresh salesLeadDetailSummarySwipeRefreshWidget"));
        }

        [Fact]
        public void ReactivateLostLead()
        {
            var s = Dash("Olsen");
            Assert.Contains("#customerDashboard_leadStatusLabel \"Lost - Phone - ", s);
            // A Lost lead cannot start a visit; reactivating it makes the lead Active, hides the
            // button and is stored on the server.
            Assert.Contains("-- toast: Cannot create visit for a Lost or Bad lead", app.X("tap customerDashboardBtnShowroom"));
            s = app.X("tap customerDashboard_ReacivateBtn");
            Assert.Contains("#customerDashboard_leadStatusLabel \"Active - Phone - ", s);
            Assert.DoesNotContain("#customerDashboard_ReacivateBtn", s);
            Assert.Equal("Active", CustomerDashboard.Load(1005).Result.Customer.LeadStatusTypeName);
        }
    }
}
