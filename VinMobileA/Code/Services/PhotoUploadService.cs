using Android.App;
using Android.Content;
using Android.OS;
using LorleTro.Common.Controller;
using LorleTro.Common.Util;
using LorleTro.Models;
using VinMobileA.Code.Controller;

namespace VinMobileA.Code.Services
{
	/// <summary>
	/// Keeps the photo upload queue running apart from any screen. Screens bind to it for the
	/// queue's controller; uploads and session resumes arrive as start commands.
	/// </summary>
	[Service]
	public class PhotoUploadService : Service
	{
		public const string ActionResume = "vinmobile:resume";
		public const string ActionUpload = "vinmobile:upload";

		public class LocalBinder : Binder
		{
			public LocalBinder(PhotoUploadService service)
			{
				Service = service;
			}

			public PhotoUploadService Service { get; private set; }
		}

		private ConnectivityInfo connectivity;

		public ImageQueueController Controller { get; private set; }

		public override void OnCreate()
		{
			base.OnCreate();
			connectivity = new ConnectivityInfo(this);
			Controller = new ImageQueueController(new ImageQueuePersistor(), new SettingsProvider(), connectivity);
		}

		public override IBinder OnBind(Intent intent)
		{
			return new LocalBinder(this);
		}

		/// <summary>
		/// An upload command queues its files as one job for the vehicle; any other command picks
		/// up the jobs saved by an earlier session.
		/// </summary>
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (intent != null && intent.Action == ActionUpload)
			{
				Controller.EnqueuePhotos(intent.GetIntExtra("correlationId", 0), intent.GetStringExtra("vehicleTitle"), intent.GetStringArrayExtra("files"));
			}
			else
			{
				Controller.Resume();
			}
			return StartCommandResult.Sticky;
		}

		public override void OnDestroy()
		{
			Controller.Dispose();
			connectivity.Dispose();
			base.OnDestroy();
		}

		/// <summary>
		/// Offers the choices for a stalled queue: retry the failed uploads or skip the first job.
		/// </summary>
		public void ShowActionsActivity()
		{
			new AlertDialog.Builder(App.RootActivity)
				.SetTitle("Photo Upload")
				.SetMessage("Some photos could not be uploaded.")
				.SetPositiveButton("Retry", (sender, args) => Controller.Restart())
				.SetNegativeButton("Skip", (sender, args) => Controller.Skip())
				.SetNeutralButton("Cancel", (sender, args) => { })
				.Show();
		}

		public static void ResumeSession(Context context)
		{
			var intent = new Intent(ActionResume);
			intent.SetClass(context, typeof(PhotoUploadService));
			context.StartService(intent);
		}

		public static void UploadPhotos(Activity activity, Vehicle vehicle, string[] files)
		{
			if (vehicle == null || files == null || files.Length == 0)
				return;
			var intent = new Intent(ActionUpload);
			intent.SetClass(activity, typeof(PhotoUploadService));
			intent.PutExtra("correlationId", vehicle.Id);
			intent.PutExtra("vehicleTitle", vehicle.Title);
			intent.PutExtra("files", files);
			activity.StartService(intent);
		}
	}
}
