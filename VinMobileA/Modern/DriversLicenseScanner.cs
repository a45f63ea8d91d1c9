using System;
using System.Threading.Tasks;
using Acuant;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using LorleTro.Models;

namespace VinMobileA.Modern
{
	public class ScanCompleteEventArgs : EventArgs
	{
		public DriversLicenseCard Data { get; set; }
		public byte[] FrontImage { get; set; }
		public byte[] BackImage { get; set; }
		public byte[] FaceImage { get; set; }
		public IdentificationCard License { get; set; }
	}

	public class ScanFailureEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	/// <summary>
	/// Scans a US driver's licence: validates the kit's licence key, captures the front and the
	/// barcoded back, and has the kit read the card. Kept in the fragment's saved state, so a scan
	/// in progress reports to the recreated fragment.
	/// </summary>
	public class DriversLicenseScanner : Java.Lang.Object, IParcelable
	{
		const int CardTypeDriversLicense = 2;
		const int RegionUnitedStates = 0;

		public event EventHandler<ScanCompleteEventArgs> ScanComplete;
		public event EventHandler<ScanFailureEventArgs> ScanFailure;

		public async void Show(FragmentActivity activity)
		{
			try
			{
				var engine = new AsyncDriversLicenseScanner(AcuantAndroidMobileSDKController.GetInstance(activity));
				await engine.ValidateLicenseKey(ReadLicenseKey(activity));
				if (engine.Scanner.ActivationState != TaskState.Finished && engine.Scanner.ValidationState != TaskState.Finished)
				{
					OnScanFailure("The license scanner's license key is not valid.");
					return;
				}

				var front = await engine.ShowFrontSide(activity, CardTypeDriversLicense, RegionUnitedStates);
				var back = await engine.ShowBackSide(activity, CardTypeDriversLicense, RegionUnitedStates);
				var options = new ProcessImageRequestOptions { AcuantCardType = CardTypeDriversLicense, Region = RegionUnitedStates, FaceDetect = true };
				var card = await engine.CallProcessImageServices(front, back.ImageData, back.CardData, activity, options) as DriversLicenseCard;
				if (card == null)
				{
					OnScanFailure("Unable to read the license.");
					return;
				}

				var handler = ScanComplete;
				if (handler != null)
				{
					handler(this, new ScanCompleteEventArgs
					{
						Data = card,
						FrontImage = front.ToBytes(),
						BackImage = back.ImageData != null ? back.ImageData.ToBytes() : null,
						FaceImage = card.FaceImage != null ? card.FaceImage.ToBytes() : null,
						License = new IdentificationCard()
					});
				}
			}
			catch (TaskCanceledException)
			{
			}
			catch (Exception ex)
			{
				OnScanFailure(ex.Message);
			}
		}

		/// <summary>
		/// The key ships in the scanner kit's string resources; null when it cannot be read.
		/// </summary>
		static string ReadLicenseKey(Activity activity)
		{
			try
			{
				return activity.GetString(IxroVio.Resource.String.license_key);
			}
			catch (Exception)
			{
				return null;
			}
		}

		void OnScanFailure(string message)
		{
			var handler = ScanFailure;
			if (handler != null)
				handler(this, new ScanFailureEventArgs { Message = message });
		}
	}
}
