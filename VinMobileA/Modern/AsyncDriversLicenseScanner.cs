/*
 * Turns the scanning controller's callback events into awaitable tasks. Each request method adds a
 * TaskCompletionSource to a static pending list, starts the controller action and returns the
 * task. The matching static event handler then completes every waiting source and clears its list.
 * The controller and all lists are static, so every instance shares them.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.Graphics;
using Acuant;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Exception = System.Exception;
using Java.Interop;
using Android.Content;
using VinMobileA.Shared;
using Android.Support.V4.App;

namespace VinMobileA.Modern
{
	public class AsyncDriversLicenseScanner : IDisposable
	{
		static AcuantAndroidMobileSDKController scanner;

		/// <summary>
		/// Each list holds callers awaiting one kind of event; one event completes all of them, so
		/// concurrent callers share a single result.
		/// </summary>
		static List<TaskCompletionSource<bool>> pendingValidateTasks = new List<TaskCompletionSource<bool>>();
		static List<TaskCompletionSource<Bitmap>> pendingFrontSideTasks = new List<TaskCompletionSource<Bitmap>>();
		static List<TaskCompletionSource<ScannerBackSideResult>> pendingBackSideTasks = new List<TaskCompletionSource<ScannerBackSideResult>>();
		static List<TaskCompletionSource<Card>> pendingProcessTasks = new List<TaskCompletionSource<Card>>();

		/// <summary>
		/// Barcode text kept from the PDF417 event until the next back-side crop result takes it;
		/// null until then.
		/// </summary>
		static string pendingCardData;

		public AsyncDriversLicenseScanner(AcuantAndroidMobileSDKController scanner)
		{
			// Only the first non-null controller is kept and subscribed, so later instances add no
			// duplicate handlers.
			if (scanner != null && AsyncDriversLicenseScanner.scanner == null)
			{
				AsyncDriversLicenseScanner.scanner = scanner;

				scanner.ValidateLicenseKeyCompleted += OnValidateLicenseKeyCompleted;
				scanner.AcuantError += OnAcuantError;
				scanner.CardCroppingFinish2 += OnCardCroppingFinish;
				scanner.PDF417Finish += OnPdf417Finish;
				scanner.ProcessImageServiceCompleted += OnProcessImageServiceCompleted;
				scanner.CancelCapture += new EventHandler<CancelCaptureEventArgs>(OnCancelCapture);
			}
		}

		public AcuantAndroidMobileSDKController Scanner
		{
			get { return scanner; }
		}

		static void OnValidateLicenseKeyCompleted(object sender, ValidateLicenseKeyCompletedEventArgs e)
		{
			// Copying then clearing before completing lets a continuation start a new request
			// without touching the array being iterated.
			var tasks = pendingValidateTasks.ToArray();
			pendingValidateTasks.Clear();

			foreach (var task in tasks)
				task.SetResult(true);
		}

		static void OnAcuantError(object sender, AcuantErrorEventArgs e)
		{
			// Only back-side waiters receive the error, as an AcuantException built from the
			// event's two values.
			var tasks = pendingBackSideTasks.ToArray();
			pendingBackSideTasks.Clear();

			foreach (var task in tasks)
				task.SetException(new AcuantException(e.P0, e.P1));
		}

		static void OnCardCroppingFinish(object sender, CardCroppingFinish2EventArgs e)
		{
			// The flag picks the side: false completes back-side waiters with the image and stored
			// barcode text; true completes front-side waiters, failing them when the image is
			// null.
			if (!e.P1)
			{
				var result = new ScannerBackSideResult()
				{
					ImageData = e.P0,
					CardData = pendingCardData
				};

				pendingCardData = null;

				var backSideTasks = pendingBackSideTasks.ToArray();
				pendingBackSideTasks.Clear();

				foreach (var task in backSideTasks)
					task.SetResult(result);
			}
			else
			{
				var frontSideTasks = pendingFrontSideTasks.ToArray();
				pendingFrontSideTasks.Clear();

				foreach (var task in frontSideTasks)
				{
					if (e.P0 != null) task.SetResult(e.P0);
					else task.SetException(new Exception("Error processing card"));
				}
			}
		}

		static void OnPdf417Finish(object sender, PDF417FinishEventArgs e)
		{
			pendingCardData = e.P0;
		}

		static void OnProcessImageServiceCompleted(object sender, ProcessImageServiceCompletedEventArgs e)
		{
			var tasks = pendingProcessTasks.ToArray();
			pendingProcessTasks.Clear();

			foreach (var task in tasks)
				task.SetResult(e.P0);
		}

		void OnCancelCapture(object sender, EventArgs e)
		{
			// Cancels front- and back-side waiters only; validation and processing tasks stay
			// pending.
			foreach (var task in pendingFrontSideTasks)
				task.SetCanceled();

			foreach (var task in pendingBackSideTasks)
				task.SetCanceled();

			pendingFrontSideTasks.Clear();
			pendingBackSideTasks.Clear();
		}

		public Task<bool> ValidateLicenseKey(string key)
		{
			// Once activation or validation has finished, the key is not sent again and the result
			// is simply true.
			if (Scanner.ActivationState == TaskState.Finished || Scanner.ValidationState == TaskState.Finished)
			{
				return Task.Run(() => true);
			}

			// While validation is running, the caller joins the pending list without resubmitting
			// the key.
			if (Scanner.ValidationState != TaskState.Running)
				Scanner.SetLicensekey(key);

			var task = new TaskCompletionSource<bool>();

			pendingValidateTasks.Add(task);

			return task.Task;
		}

		public Task<Bitmap> ShowFrontSide(Android.Support.V4.App.FragmentActivity activity, int cardType, int region)
		{
			var task = new TaskCompletionSource<Bitmap>();

			// Registering before showing the camera ensures a quick result still finds this task.
			pendingFrontSideTasks.Add(task);
			Scanner.ShowManualCameraInterface(activity, cardType, region, false);

			return task.Task;
		}

		public Task<ScannerBackSideResult> ShowBackSide(Android.Support.V4.App.FragmentActivity activity, int cardType, int region)
		{
			var task = new TaskCompletionSource<ScannerBackSideResult>();

			pendingBackSideTasks.Add(task);
			Scanner.ShowCameraInterfacePDF417(activity, cardType, region);

			return task.Task;
		}

		public Task<Card> CallProcessImageServices(Bitmap frontImage, Bitmap backImage, string cardData, Android.Support.V4.App.FragmentActivity activity, ProcessImageRequestOptions options)
		{
			var task = new TaskCompletionSource<Card>();

			pendingProcessTasks.Add(task);
			Scanner.CallProcessImageServices(frontImage, backImage, cardData, activity, options);

			return task.Task;
		}

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
		}

		#endregion

	}
}
