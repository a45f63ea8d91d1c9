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
    /// <summary>J60-J69: inventory search, pickers, results, details, vehicle of interest, VIN scan, photos and their upload queue, map.</summary>
    [Collection("LibraryGlobals")]
    public class InventoryJobTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public InventoryJobTests(AppFixture app)
        {
            this.app = app;
        }

        // A fresh process (in a data folder kept between boots when given), signed in.
        string Start(string user = "jsmith", string password = "Sales#2024", string dir = null)
        {
            app.Boot(dir);
            if (WaitFor(s => s.Contains("EditText #user") || s.Contains("#txt_dealer_name")).Contains("EditText #user")) app.LogIn(user, password);
            return WaitFor(s => s.Contains("#txt_dealer_name") && !s.Contains("-- HUD") && !s.Contains("EditText #user"));
        }

        string X(string command) => app.Execute(command);

        string Inventory(string user = "jsmith", string password = "Sales#2024", bool boot = true)
        {
            if (boot) Start(user, password);
            X("menu home");
            return X("pick lstmenu 3");
        }

        // The CR-V (no photos in the seed): its details screen.
        string CrV(string user = "jsmith", string password = "Sales#2024", bool boot = true)
        {
            Inventory(user, password, boot);
            X("tap button_search");
            return X("pick inventory_search_results_list 3");
        }

        static int ServerPhotos() => Vehicle.GetVehicle(104).Result.FullPhotoURLs.Count;

        string Customer(string name)
        {
            Start();
            X("menu home");
            X("pick lstmenu 2");
            X("type txtSearch " + name);
            WaitFor(s => s.Contains("#textCustomerNameAddCustomer"));
            X("pick lst 0");
            return WaitFor(s => s.Contains("#customerDashboardName"));
        }

        // The screen once the condition holds (sign-in and uploads end in the background).
        string WaitFor(Func<string, bool> done)
        {
            var s = X("wait");
            for (int i = 0; i < 50 && !done(s); i++) { System.Threading.Thread.Sleep(100); s = app.Execute("wait"); }
            return s;
        }

        static string Cell(int i) => "[" + i + "] FrameLayout\n          ImageView #thumbnail image=bitmap\n          ImageView #thumbnailOverlay image=current";

        static string Photo()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            using var bmp = new SKBitmap(64, 48);
            bmp.Erase(SKColors.DarkRed);
            File.WriteAllBytes(path, bmp.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            return path;
        }

        [Fact]
        public void J61_J63_J64_SearchWithFilters_ResultsAndDetails()
        {
            Assert.Contains("#button_make \"All Makes & Models\"", Inventory());
            X("pick radio_inventory_type 2");
            var s = X("tap button_search");
            Assert.Contains("#inventory_row_description \"2021 Ford F-150 XLT\"", s);
            Assert.Contains("#inventory_row_description \"2022 Toyota Camry SE\"", s);
            Assert.DoesNotContain("Honda", s);
            s = X("pick inventory_search_results_list 0");
            foreach (var line in new[] { "NewUsed \"Certified\"", "Cost \"$33,800\"", "LotPrice \"$39,900\"", "Age \"45\"", "Mileage \"34,210\"", "NadaRetail \"$40,250\"" })
                Assert.Contains("#InventoryDetails" + line, s);
            Assert.Contains("TextView \"Tow Package\"", s);
            Assert.Contains("#InventoryDetailsImage image=bitmap", s);
            X("back");
            X("back");
            X("pick radio_inventory_type 0");
            X("pick spinner_priceMax 5");
            var prices = Regex.Matches(X("tap button_search"), @"#inventory_row_price_value ""\$([\d,]+)""").Select(m => int.Parse(m.Groups[1].Value.Replace(",", ""))).ToList();
            Assert.NotEmpty(prices);
            Assert.All(prices, p => Assert.InRange(p, 0, 30000));
            X("back");
            X("pick spinner_photoMin 4");
            Assert.Contains("-- toast: No Vehicles Found: Please change your search criteria and try again", X("tap button_search"));
        }

        [Fact]
        public void J62_MakeAndModelPickers_FilterTheSearch()
        {
            Inventory();
            var s = X("tap button_make");
            Assert.Contains("[3] TextView \"Chevrolet\"", s);
            Assert.Contains("[7] TextView \"Honda\"", s);
            s = X("pick lstVehicleInformation 7");
            Assert.Contains("[1] TextView #android:Text1 \"Accord\"", s);
            Assert.Contains("[2] TextView #android:Text1 \"CR-V\"", s);
            X("pick lstVehicleInformation 2");
            s = X("tap button_search");
            Assert.Contains("\"2024 Honda CR-V EX-L\"", s);
            Assert.DoesNotContain("Accord", s);
            X("back");
            X("tap button_make");
            X("pick lstVehicleInformation 1");
            Assert.Contains("\"2023 Honda Accord EX\"", X("tap button_search"));
        }

        [Fact]
        public void J66_ScannedVin_OpensTheVehicle_UnknownVinIsReported()
        {
            Inventory();
            Assert.Contains("== VinMobileCaptureActivity", X("tap button_scan_vin"));
            Assert.Contains("! not a VIN: NOTAVIN\n== VinMobileCaptureActivity", X("scan NOTAVIN"));
            var s = X("scan I4T1G11AK4NU654321");
            Assert.Contains("== MainActivity \"2022 Toyota Camry SE\"", s);
            Assert.Contains("#InventoryDetailsStockNumber \"U2219\"", s);
            X("back");
            X("tap button_scan_vin");
            Assert.Contains("Vehicle not found in inventory", X("scan 2HGFC2F59JH000001"));
        }

        [Fact]
        public void J67_Gallery_ShowsServerPhotos_SwipesFullScreen()
        {
            Inventory();
            X("tap button_search");
            X("pick inventory_search_results_list 2");
            var s = X("tap InventoryDetailsImage");
            Assert.Contains("== MainActivity \"2023 Honda Accord EX\"", s);
            Assert.Contains(Cell(1), s);
            s = X("pick grdPhotos 1");
            Assert.Contains("ImageViewTouchViewPager page=1/2", s);
            Assert.Contains("ImageViewTouch image=bitmap", s);
            Assert.Contains("page=0/2", X("pick ImageViewTouchViewPager 0"));
        }

        [Fact]
        public void J65_VehicleOfInterest_AddedToTheLead()
        {
            Customer("Johnson");
            X("tap customerDashboardBtnAdd");
            X("tap button_search");
            X("pick inventory_search_results_list 1");
            var s = X("tap InventoryDetailsButtonAdd");
            Assert.Contains("Add vehicle to Marcus Johnson?", s);
            X("button Cancel");
            Assert.Equal(104, Vehicle.GetAutoLead(5004).Result.Id);
            X("tap InventoryDetailsButtonAdd");
            s = X("button Ok");
            Assert.Contains("#customerDashboardName \"Marcus Johnson\"", s);
            Assert.Equal("2022 Toyota Camry SE", Vehicle.GetAutoLead(5004).Result.Title);
        }

        [Fact]
        public void J60_AddressOnTheMap_DirectionsIntent_UnknownAddressHasNoMarker()
        {
            Customer("Carter");
            const string map = "Map camera 43.0389,-89.4512 zoom 15; marker Emily Carter at 43.0389,-89.4512 (4418 Maple Ave, Madison, WI 53711, USA)";
            var s = X("tap customerDashboardTextPrefix 2");
            Assert.Contains("== MapActivity", s);
            Assert.Contains(map, s);
            s = X("tap " + map);
            Assert.Contains("-> intent android.intent.action.VIEW http://maps.google.com/maps?daddr=43.0389,", s);
            Customer("Patel");
            s = X("tap customerDashboardTextPrefix 3");
            Assert.Contains("Map camera - zoom 2", s);
            Assert.DoesNotContain("marker", s);
        }

        [Fact]
        public void J68_J69_CameraAndGalleryPhotos_UploadedAndListed()
        {
            CrV();
            int before = ServerPhotos();
            var s = X("tap InventoryDetailsButtonUpload");
            Assert.Contains("-- AlertDialog \"Upload Photo\"\n  [0] Take Photo\n  [1] Choose Existing", s);
            X("tap Choose Existing");
            Assert.Equal(before, ServerPhotos());
            X("photo " + Photo());
            X("tap InventoryDetailsButtonUpload");
            X("tap Take Photo");
            X("tap InventoryDetailsButtonUpload");
            X("photo " + Photo());
            X("tap Choose Existing");
            WaitFor(_ => ServerPhotos() == before + 2);
            Assert.Equal(before + 2, ServerPhotos());
            s = X("tap InventoryDetailsImage");
            Assert.Contains(Cell(before + 1), s);
            Assert.DoesNotContain("#InventoryDetailsButtonUpload", CrV("tnguyen", "Sales#2025"));
        }

        [Fact]
        public void J69_WifiOnly_UploadWaitsOnMobileData_StartsWhenWifiReturns()
        {
            Start();
            X("menu menu_settings");
            X("pick android:List 16");
            X("back");
            X("network mobile");
            try
            {
                CrV(boot: false);
                int before = ServerPhotos();
                X("tap InventoryDetailsButtonUpload");
                X("photo " + Photo());
                Assert.Contains("#HeaderViewButtonA image=ic_uploaded_waiting", X("tap Take Photo"));
                Assert.Equal(before, ServerPhotos());
                X("network wifi");
                WaitFor(_ => ServerPhotos() == before + 1);
                Assert.Equal(before + 1, ServerPhotos());
            }
            finally { X("network wifi"); }
        }

        [Fact]
        public void J69_FailedUpload_ShowsErrorAndIsSkipped()
        {
            CrV();
            var bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            File.WriteAllText(bad, "not a photo");
            X("tap InventoryDetailsButtonUpload");
            X("photo " + bad);
            X("tap Take Photo");
            WaitFor(x => x.Contains("image=cancel"));
            var s = X("tap InventoryDetailsImage");
            Assert.Contains("ImageView #thumbnailOverlay image=cancel", s);
            Assert.Contains("action_error", s.Split('\n')[0]);
            Assert.Contains("Some photos could not be uploaded.\n  buttons: Retry | Skip | Cancel", X("menu action_error"));
            s = X("button Skip");
            Assert.DoesNotContain("image=cancel", s);
            Assert.DoesNotContain("action_error", s);
        }

        [Fact]
        public void SearchRules_TypePriceAgeVinAndPaging()
        {
            Start();
            string[] Titles(string type, string minPrice, string maxAge, int page = 1) =>
                Vehicle.Load(page, type, "All Makes", "All Models", "", minPrice, "no max", "no min", maxAge, null, null).Result.Select(v => v.Title).ToArray();
            Assert.Equal(new[] { "2021 Ford F-150 XLT" }, Titles("C", "no min", "no max"));
            Assert.Equal(new[] { "2023 Honda Accord EX", "2024 Honda CR-V EX-L" }, Titles("N", "no min", "no max"));
            Assert.Equal(new[] { "2021 Ford F-150 XLT", "2023 Honda Accord EX", "2024 Honda CR-V EX-L" }, Titles("A", "$30,000", "no max"));
            Assert.Equal(new[] { "2022 Toyota Camry SE", "2024 Honda CR-V EX-L" }, Titles("A", "no min", "15"));
            Assert.Equal("U2107", Vehicle.LoadByVin(1, "MFA67890").Result.Single().StockNumber);
            Assert.Empty(Vehicle.LoadByVin(1, "2HGFC2F59JH000001").Result);
            LorleTro.Common.Global.DefaultPageSize = 2;
            try { Assert.Equal(new[] { "2023 Honda Accord EX", "2024 Honda CR-V EX-L" }, Titles("A", "no min", "no max", 2)); }
            finally { LorleTro.Common.Global.DefaultPageSize = 30; }
        }
    }
}
