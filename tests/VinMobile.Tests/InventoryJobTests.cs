/*
 * Drives the app through AppFixture to test inventory search, the pickers, VIN scans, the photo
 * gallery, vehicles of interest, the map and photo uploads. Each call to X sends one text command
 * (menu, pick, tap, type, scan, photo, network, back, button) and returns a text dump of the
 * resulting screen, which the asserts search by view id and text. The helpers Inventory, CrV and
 * Customer start the app and walk it to a known screen. WaitFor polls for work that finishes in
 * the background. ServerPhotos reads the server's photo count directly through the library, so
 * uploads are checked at the source and not only on screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using LorleTro.Models;
using SkiaSharp;
using Xunit;

namespace VinMobile.Tests
{
    /// <summary>Inventory search, pickers, results, details, vehicle of interest, VIN scan, photos and their upload queue, map.</summary>
    [Collection("LibraryGlobals")]
    public class InventoryJobTests : IClassFixture<AppFixture>
    {
        /// <summary>
        /// One fixture is shared by every test in the class; each test begins with Start, so none
        /// relies on screens left by another.
        /// </summary>
        readonly AppFixture app;

        public InventoryJobTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// boot is false only when the caller has already started the app. The pick at index 3 of
        /// the home list opens the search form, whose dump is returned.
        /// </summary>
        string Inventory(string user = "jsmith", string password = "Sales#2024", bool boot = true)
        {
            if (boot) app.Start(user, password);
            app.X("menu home");
            return app.X("pick lstmenu 3");
        }

        // The CR-V (no photos in the seed): its details screen.
        string CrV(string user = "jsmith", string password = "Sales#2024", bool boot = true)
        {
            Inventory(user, password, boot);
            app.X("tap button_search");
            return app.X("pick inventory_search_results_list 3");
        }

        /// <summary>
        /// Blocks on the async call with Result; vehicle 104 is the one whose uploads the photo
        /// tests count before and after.
        /// </summary>
        static int ServerPhotos() => Vehicle.GetVehicle(104).Result.FullPhotoURLs.Count;

        /// <summary>
        /// Opens the customer search at home index 2 and picks the first match. Both waits are
        /// needed because the result list and the dashboard fill in the background, so the next
        /// command would otherwise run on an unfinished screen.
        /// </summary>
        string Customer(string name)
        {
            app.Start();
            app.X("menu home");
            app.X("pick lstmenu 2");
            app.X("type txtSearch " + name);
            WaitFor(s => s.Contains("#textCustomerNameAddCustomer"));
            app.X("pick lst 0");
            return WaitFor(s => s.Contains("#customerDashboardName"));
        }

        // The screen once the condition holds (sign-in and uploads end in the background).
        string WaitFor(Func<string, bool> done)
        {
            // The first dump comes from X; then up to 50 more polls run 100 ms apart through
            // Execute, about five seconds in all. The last dump is returned even if done never
            // held, so callers assert afterwards; done may ignore the screen and test server state
            // instead.
            var s = app.X("wait");
            for (int i = 0; i < 50 && !done(s); i++) { System.Threading.Thread.Sleep(100); s = app.Execute("wait"); }
            return s;
        }

        /// <summary>
        /// The expected dump of grid cell i; its presence shows the grid has at least i + 1 photos.
        /// </summary>
        static string Cell(int i) => "[" + i + "] FrameLayout\n          ImageView #thumbnail image=bitmap\n          ImageView #thumbnailOverlay image=current";

        /// <summary>
        /// Writes a 64x48 solid-colour JPEG at quality 90 to a unique temp path, for the photo
        /// command to hand to the app.
        /// </summary>
        static string Photo()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            using var bmp = new SKBitmap(64, 48);
            bmp.Erase(SKColors.DarkRed);
            File.WriteAllBytes(path, bmp.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            return path;
        }

        [Fact]
        public void SearchWithFilters_ResultsAndDetails()
        {
            Assert.Contains("#button_make \"All Makes & Models\"", Inventory());
            app.X("pick radio_inventory_type 2");
            var s = app.X("tap button_search");
            Assert.Contains("#inventory_row_description \"2021 Ford F-150 XLT\"", s);
            Assert.Contains("#inventory_row_description \"2022 Toyota Camry SE\"", s);
            Assert.DoesNotContain("Honda", s);
            // Each label below gets the "#InventoryDetails" prefix, so "Cost \"$33,800\"" is
            // searched as "#InventoryDetailsCost \"$33,800\"".
            s = app.X("pick inventory_search_results_list 0");
            foreach (var line in new[] { "NewUsed \"Certified\"", "Cost \"$33,800\"", "LotPrice \"$39,900\"", "Age \"45\"", "Mileage \"34,210\"", "NadaRetail \"$40,250\"" })
                Assert.Contains("#InventoryDetails" + line, s);
            Assert.Contains("TextView \"Tow Package\"", s);
            Assert.Contains("#InventoryDetailsImage image=bitmap", s);
            // Two Backs return from the details screen, through the results, to the form.
            app.X("back");
            app.X("back");
            app.X("pick radio_inventory_type 0");
            app.X("pick spinner_priceMin 4");
            app.X("pick spinner_priceMax 5");
            // Pulls the amount out of each row's price, drops the thousands commas and parses it,
            // so "$24,500" becomes 24500 and can be range-checked.
            var prices = Regex.Matches(app.X("tap button_search"), @"#inventory_row_price_value ""\$([\d,]+)""").Select(m => int.Parse(m.Groups[1].Value.Replace(",", ""))).ToList();
            // Needed because Assert.All passes on an empty list.
            Assert.NotEmpty(prices);
            Assert.All(prices, p => Assert.InRange(p, 20000, 30000));
            // The form is built again by Back and keeps the price range; of $20,000-$30,000 only the Camry (9 days) is on the lot.
            s = app.X("back");
            Assert.Contains("#spinner_priceMin selected=4", s);
            Assert.Contains("#spinner_priceMax selected=5", s);
            app.X("pick spinner_yearMin 1");
            // max 30 days with min 15 is a range: the min stays
            Assert.Contains("#spinner_yearMin selected=1", app.X("pick spinner_yearMax 1"));
            // The age minimum stays at index 1, which the single vehicle in the price range is too
            // new to meet, so the search finds nothing.
            app.X("pick spinner_yearMax 3");
            const string none = "-- toast: No Vehicles Found: Please change your search criteria and try again";
            Assert.Contains(none, app.X("tap button_search"));
            // With the age minimum cleared the same vehicle matches on age again, and the photo
            // minimum now excludes it.
            app.X("pick spinner_yearMin 0");
            app.X("pick spinner_photoMin 4");
            Assert.Contains(none, app.X("tap button_search"));
        }

        [Fact]
        public void MakeAndModelPickers_FilterTheSearch()
        {
            Inventory();
            var s = app.X("tap button_make");
            Assert.Contains("[3] TextView \"Chevrolet\"", s);
            Assert.Contains("[7] TextView \"Honda\"", s);
            // The same list shows makes first and, once a make is picked, that make's models;
            // model row 2 alone must then narrow the results.
            s = app.X("pick lstVehicleInformation 7");
            Assert.Contains("[1] TextView #android:Text1 \"Accord\"", s);
            Assert.Contains("[2] TextView #android:Text1 \"CR-V\"", s);
            app.X("pick lstVehicleInformation 2");
            s = app.X("tap button_search");
            Assert.Contains("\"2024 Honda CR-V EX-L\"", s);
            Assert.DoesNotContain("Accord", s);
            app.X("back");
            app.X("tap button_make");
            app.X("pick lstVehicleInformation 1");
            Assert.Contains("\"2023 Honda Accord EX\"", app.X("tap button_search"));
        }

        [Fact]
        public void ScannedVin_OpensTheVehicle_UnknownVinIsReported()
        {
            Inventory();
            // Scanning happens in a separate capture screen; the scan command feeds it a code as
            // if it were read by the camera.
            Assert.Contains("== VinMobileCaptureActivity", app.X("tap button_scan_vin"));
            // A malformed code is reported and the capture screen stays open for another try.
            Assert.Contains("! not a VIN: NOTAVIN\n== VinMobileCaptureActivity", app.X("scan NOTAVIN"));
            var s = app.X("scan I4T1G11AK4NU654321");
            Assert.Contains("== MainActivity \"2022 Toyota Camry SE\"", s);
            Assert.Contains("#InventoryDetailsStockNumber \"U2219\"", s);
            app.X("back");
            app.X("tap button_scan_vin");
            // A well-formed VIN that no stocked vehicle has is reported instead of opening a
            // screen.
            Assert.Contains("Vehicle not found in inventory", app.X("scan 2HGFC2F59JH000001"));
        }

        [Fact]
        public void Gallery_ShowsServerPhotos_SwipesFullScreen()
        {
            Inventory();
            app.X("tap button_search");
            app.X("pick inventory_search_results_list 2");
            // Tapping the details photo opens the grid; Cell(1) proves the vehicle's server photos
            // gave at least two thumbnails.
            var s = app.X("tap InventoryDetailsImage");
            Assert.Contains("== MainActivity \"2023 Honda Accord EX\"", s);
            Assert.Contains(Cell(1), s);
            s = app.X("pick grdPhotos 1");
            // The pager reads its zero-based page out of the total, so the second thumbnail shows
            // as page 1 of 2.
            Assert.Contains("ImageViewTouchViewPager page=1/2", s);
            Assert.Contains("ImageViewTouch image=bitmap", s);
            Assert.Contains("page=0/2", app.X("pick ImageViewTouchViewPager 0"));
        }

        [Fact]
        public void VehicleOfInterest_AddedToTheLead()
        {
            Customer("Johnson");
            // Adding from the dashboard opens the inventory search for that customer, so the
            // details screen's Add button links the vehicle to the lead.
            app.X("tap customerDashboardBtnAdd");
            app.X("tap button_search");
            app.X("pick inventory_search_results_list 1");
            var s = app.X("tap InventoryDetailsButtonAdd");
            Assert.Contains("Add vehicle to Marcus Johnson?", s);
            app.X("button Cancel");
            // Cancel must leave the lead on its earlier vehicle, read from the server directly.
            Assert.Equal(104, Vehicle.GetAutoLead(5004).Result.Id);
            app.X("tap InventoryDetailsButtonAdd");
            s = app.X("button Ok");
            Assert.Contains("#customerDashboardName \"Marcus Johnson\"", s);
            Assert.Equal("2022 Toyota Camry SE", Vehicle.GetAutoLead(5004).Result.Title);
        }

        [Fact]
        public void AddressOnTheMap_DirectionsIntent_UnknownAddressHasNoMarker()
        {
            Customer("Carter");
            // The map dump gives camera position, zoom and each marker with its title and address.
            const string map = "Map camera 43.0389,-89.4512 zoom 15; marker Emily Carter at 43.0389,-89.4512 (4418 Maple Ave, Madison, WI 53711, USA)";
            var s = app.X("tap customerDashboardTextPrefix 2");
            Assert.Contains("== MapActivity", s);
            Assert.Contains(map, s);
            // Tapping the marker hands the platform a VIEW intent whose directions target is the
            // marker's coordinates.
            s = app.X("tap " + map);
            Assert.Contains("-> intent android.intent.action.VIEW http://maps.google.com/maps?daddr=43.0389,", s);
            Customer("Patel");
            s = app.X("tap customerDashboardTextPrefix 3");
            // An address that cannot be placed leaves the camera unplaced at zoom 2 with no
            // marker.
            Assert.Contains("Map camera - zoom 2", s);
            Assert.DoesNotContain("marker", s);
        }

        [Fact]
        public void CameraAndGalleryPhotos_UploadedAndListed()
        {
            CrV();
            int before = ServerPhotos();
            var s = app.X("tap InventoryDetailsButtonUpload");
            Assert.Contains("-- AlertDialog \"Upload Photo\"\n  [0] Take Photo\n  [1] Choose Existing", s);
            app.X("tap Choose Existing");
            // Choosing from the gallery before any photo is provided uploads nothing.
            Assert.Equal(before, ServerPhotos());
            // The photo command sets the file the next camera or gallery pick returns; it works
            // before the dialog opens or while it is open, as the two uploads below show.
            app.X("photo " + Photo());
            app.X("tap InventoryDetailsButtonUpload");
            app.X("tap Take Photo");
            app.X("tap InventoryDetailsButtonUpload");
            app.X("photo " + Photo());
            app.X("tap Choose Existing");
            // Uploads run in the background, so the wait checks the server count rather than the
            // screen.
            WaitFor(_ => ServerPhotos() == before + 2);
            Assert.Equal(before + 2, ServerPhotos());
            s = app.X("tap InventoryDetailsImage");
            // With two new photos the grid's last cell has index before + 1.
            Assert.Contains(Cell(before + 1), s);
            // Signing in as another user hides the upload button on the same vehicle.
            Assert.DoesNotContain("#InventoryDetailsButtonUpload", CrV("tnguyen", "Sales#2025"));
        }

        [Fact]
        public void WifiOnly_UploadWaitsOnMobileData_StartsWhenWifiReturns()
        {
            app.Start();
            app.X("menu menu_settings");
            // Settings entry 16 turns on wifi-only uploads before the network switches to mobile
            // data.
            app.X("pick android:List 16");
            app.X("back");
            app.X("network mobile");
            try
            {
                CrV(boot: false);
                int before = ServerPhotos();
                app.X("tap InventoryDetailsButtonUpload");
                app.X("photo " + Photo());
                // the header shows the waiting icon until a photo of the vehicle is uploaded (another test may have done so)
                Assert.Contains("#HeaderViewButtonA image=ic_uploaded_" + (before == 0 ? "waiting" : "success"), app.X("tap Take Photo"));
                // On mobile data the photo stays queued and the server count does not move.
                Assert.Equal(before, ServerPhotos());
                app.X("network wifi");
                WaitFor(_ => ServerPhotos() == before + 1);
                Assert.Equal(before + 1, ServerPhotos());
            }
            finally { app.X("network wifi"); }
        }

        [Fact]
        public void FailedUpload_ShowsErrorAndIsSkipped()
        {
            CrV();
            var bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            // A text file under a .jpg name, so the upload fails.
            File.WriteAllText(bad, "not a photo");
            app.X("tap InventoryDetailsButtonUpload");
            app.X("photo " + bad);
            app.X("tap Take Photo");
            WaitFor(x => x.Contains("image=cancel"));
            var s = app.X("tap InventoryDetailsImage");
            Assert.Contains("ImageView #thumbnailOverlay image=cancel", s);
            // The error action sits on the first line of the dump, where the app bar is written.
            Assert.Contains("action_error", s.Split('\n')[0]);
            Assert.Contains("Some photos could not be uploaded.\n  buttons: Retry | Skip | Cancel", app.X("menu action_error"));
            s = app.X("button Skip");
            // Skip drops the failed photo from the queue, which clears both its cancel overlay and
            // the error action.
            Assert.DoesNotContain("image=cancel", s);
            Assert.DoesNotContain("action_error", s);
        }
    }
}
