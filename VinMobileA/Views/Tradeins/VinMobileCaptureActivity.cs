/*
 * Scanner capture activity locked to landscape that handles the listed configuration changes
 * itself and hides two views of the inherited scanner screen.
 */
using Android.App;
using Android.Content.PM;
using VinScanner;
using Android.Views;

namespace VinMobileA.Views.Tradeins
{
	[Activity(Theme = "@style/ScannerTheme", ConfigurationChanges = ConfigChanges.Mcc | ConfigChanges.Mnc | ConfigChanges.Locale | ConfigChanges.Touchscreen | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.FontScale, ScreenOrientation = ScreenOrientation.Landscape)]
	public class VinMobileCaptureActivity : CaptureActivity
	{
		#region implemented methods
		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// Placed after base.OnCreate so the barcode_scan and red_line views exist when they
			// are hidden.
			FindViewById (Resource.Id.barcode_scan).Visibility = ViewStates.Gone;
			FindViewById (Resource.Id.red_line).Visibility = ViewStates.Gone;
		}
		#endregion


	}
}
