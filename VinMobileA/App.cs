/*
 * Holds process-wide state shared by the app's screens: the vehicle search filter values, lookup
 * lists, swipe constants and flags, plus a reference to the root activity. Init must run before
 * RunOnUIThread, GetDevice or IsPortrait, because each of them reads RootActivity, which stays
 * null until Init sets it. Init also works out IsPhone and HasTelephony once, from the activity
 * passed in.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Telephony;
using LorleTro.Common.Util;
using LorleTro.Common.Model;

namespace VinMobileA
{
	static class App
	{
		public static List<LorleTro.Models.Make> VehicleMake;
		public static Dictionary<string, List<LorleTro.Common.Model.VehicleModel>> VehicleModel;

        public static string InventoryType = "A";

        public static int? VinMinPhotoCount { get; set; }
        public static int? VinMaxPhotoCount { get; set; }

        /// <summary>
        /// The defaults are display strings meaning no filter is chosen.
        /// </summary>
        public static string VinMake = "All Makes", VinModel = "All Models", VinTrim = "All Trim";

        public static string VinMinPrice = "no min", VinMaxPrice = "no max";

        public static string VinMinAge = "no min", VinMaxAge = "no max";

        public const int SWIPE_MIN_DISTANCE = 90;
        public const int SWIPE_MAX_OFF_PATH = 250;
        public const int SWIPE_THRESHOLD_VELOCITY = 200;

        /// <summary>
        /// Flags whether or not to show the search menu option
        /// </summary>
        public static bool ShowSearchActionMenu = true;

        public static Activity RootActivity;

        public static bool HasTelephony;

        /// <summary>
        /// Reproduction of iOS IsPhone property...telephone/camera is an iPhone or iPad mini sized screen or smaller.
        /// 
        /// Setting right now is dependent on screen size only...ignores running on a tablet api.
        /// </summary>
        public static bool IsPhone;

        /// <summary>
        /// While this is true, DashboardUserTasksFragment.OnCreateView returns no view and starts
        /// no load.
        /// </summary>
        public static bool BackStackClearInProgress;

        public static void Init(Activity activity)
        {
            RootActivity = activity;
            // SizeMask keeps only the size bits, because ScreenLayout also carries other layout
            // bits such as long-screen and layout-direction flags.
            var isXLargeScreen = (RootActivity.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) == ScreenLayout.SizeXlarge;
            var isLargeScreen = (RootActivity.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) == ScreenLayout.SizeLarge ;

            // Small and normal screens count as phones, and large and xlarge screens as tablets,
            // whatever the API level.
            IsPhone = !isXLargeScreen && !isLargeScreen;

            HasTelephony = activity.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony);
        }

        public static void RunOnUIThread(Action callback)
        {
            // Activity.RunOnUiThread runs the callback at once if the caller is already on the UI
            // thread; otherwise it posts the callback there.
            RootActivity.RunOnUiThread(callback);
        }

        public static LorleTro.Models.MobileDevice GetDevice()
        {
            // Width is the shorter display side and height the longer, so the reported resolution
            // does not change with orientation: a 1920 by 1080 landscape display gives
            // ResolutionWidth 1080 and ResolutionHeight 1920.
            return new LorleTro.Models.MobileDevice
            {
                Token = LorleTro.Common.Global.DeviceToken,
                Manufacturer = Build.Manufacturer,
                Model = Build.Model,
                OperatingSystem = "Android",
                OperatingSystemVersion = Build.VERSION.Release,
                DeviceType="Phone",
                DisplayType = "NonRetina",
                ResolutionWidth = RootActivity.WindowManager.DefaultDisplay.Width < RootActivity.WindowManager.DefaultDisplay.Height ?
                    RootActivity.WindowManager.DefaultDisplay.Width : RootActivity.WindowManager.DefaultDisplay.Height,
                ResolutionHeight = RootActivity.WindowManager.DefaultDisplay.Width < RootActivity.WindowManager.DefaultDisplay.Height ?
                    RootActivity.WindowManager.DefaultDisplay.Height : RootActivity.WindowManager.DefaultDisplay.Width,
                ApplicationVersion = RootActivity.PackageManager.GetPackageInfo(RootActivity.PackageName, 0).VersionName,
            };
        }

        public static bool IsPortrait()
        {
            return RootActivity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait;
        }

    }
}
