/*
 * Shows a vehicle's photos in a grid and keeps the grid in step with the photo upload service. The
 * fragment binds to the service in OnCreate. Once connected, it builds an ImageSetController and
 * subscribes to its updates; each update resolves the vehicle's image set into the shared
 * ImageAdapter and refreshes the error menu item. UrlImageStore caches downloaded images as id.jpg
 * files in a per-store folder under the personal folder and downloads at most five at a time.
 * ImageWrapper hands finished images back to the grid cell that asked for them.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.App;
using Android.Runtime;
using LorleTro.Common.Controller;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using LorleTro.Common.Util;
using VinMobileA.Code.Services;



namespace VinMobileA
{
	/// <summary>
	/// Displays the photo gallery for a given vehicle.
	/// </summary>
	public class PhotoGalleryFragment : Fragment, IServiceConnection
	{
		public string Title { get; set; }

		public LorleTro.Models.Vehicle Vehicle { get; set; }
		
		/// <summary>
		/// Created only once the service connects, so it stays null until OnServiceConnected runs.
		/// </summary>
		ImageSetController controller;
		PhotoUploadService.LocalBinder service;
		ImageAdapter adapter = new ImageAdapter();
		IMenuItem errorItem;
		
		ImageSet imageSet;
		
		/// <summary>
		/// False until an image set has been loaded; true when any image in it has Error status.
		/// </summary>
		bool HasError
		{
			get { return imageSet != null && imageSet.Images != null && imageSet.Images.Any (i => i.Status == ImageQueueStatus.Error); }
		}
		
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			var intent = new Intent (PhotoUploadService.ActionResume);
			intent.SetClass (Activity, typeof (PhotoUploadService));
			// AutoCreate starts the service if needed. The connection arrives later through
			// OnServiceConnected, and OnDestroy releases the binding.
			Activity.BindService (intent, this, Bind.AutoCreate);
						
			SetHasOptionsMenu (true);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.PhotoActionItems, menu);
			errorItem = menu.FindItem (Resource.Id.action_error);
		}
		

		public override void OnPrepareOptionsMenu (IMenu menu)
		{
			errorItem.SetVisible (HasError);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			if (item.ItemId == Resource.Id.action_error && service != null) {
				service.Service.ShowActionsActivity ();
				return true;
			}
			return false;
		}
		
		public override void OnDestroy ()
		{
			base.OnDestroy ();
			
			// The controller and its event hookup exist only once the service connected; the
			// binding made in OnCreate is released either way.
			if (service != null) {
				controller.ImageSetUpdate -= OnImageSetUpdate;
				controller = null;
				service = null;
			}
			Activity.UnbindService (this);
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			// View is null when OnCreateView returned none.
			if (View != null) {
				var grid = View.FindViewById<GridView> (Resource.Id.grdPhotos);
				grid.Adapter = null;
			}
		}

		public void OnServiceConnected (ComponentName name, IBinder binder)
		{
			service = (PhotoUploadService.LocalBinder)binder;
			
			controller = new ImageSetController (new ImageQueuePersistor (), service.Service.Controller);
			controller.ImageSetUpdate += OnImageSetUpdate;
			
			// Loads the current set without waiting for an update event. The async handler returns
			// at its first await, so this call may run before loading ends; the handler calls it
			// again afterwards.
			OnImageSetUpdate (this, null);
			UpdateErrorIndicator ();
		}

		public void OnServiceDisconnected (ComponentName name)
		{
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (App.BackStackClearInProgress)
				return null;
			
			Activity.ActionBar.Title = Title ?? "Photos";
			
			var view = inflater.Inflate (Resource.Layout.PhotoGalleryFragmentView, container, false);
			var grid = view.FindViewById<GridView> (Resource.Id.grdPhotos);
			// The same adapter instance outlives the view: it is reattached to each new view and
			// detached in OnDestroyView.
			grid.Adapter = adapter;
	
			grid.StretchMode = StretchMode.StretchColumnWidth;
			grid.ItemClick += (sender, e) => {
				if (adapter.Images != null) {
					var frag = new PhotoSwipeFragment{
						ImageUrls = adapter.Images.Select (i => i.ImageUrl).ToArray()
					};

					// The swipe view gets every full-size URL, so its index matches the grid:
					// tapping the third cell opens photo index 2.
					frag.PhotoIndex = e.Position;
					Utils.PushFragment (FragmentManager, frag, true);
				}
			};
			
			return view;
		}
		
		async void OnImageSetUpdate (object sender, EventArgs args)
		{
			imageSet = await controller.ResolveImageSetAsync (Vehicle, false);
			adapter.Images = imageSet.Images;
			UpdateErrorIndicator ();
		}
		
		void UpdateErrorIndicator ()
		{
			if (errorItem != null) {
				errorItem.SetVisible (HasError);	
			}
		}

	}


	public class UrlImageStore
	{
		/// <summary>
		/// Created lazily with the store name VinStore on the first DefaultRequestImage call.
		/// DefaultUpdateImage uses it as it is, so it needs such a call first.
		/// </summary>
		public static UrlImageStore DefaultLoader;
		static readonly string baseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
		public UrlImageStore (string storeName)
		{
			StoreName = storeName;
			scheduler = new LimitedConcurrencyLevelTaskScheduler (CONCURRENT_THREADS);
			factory = new TaskFactory (scheduler);

			if(!System.IO.Directory.Exists(System.IO.Path.Combine (baseDir, "Library/Caches/Pictures/"))) {
				System.IO.Directory.CreateDirectory (System.IO.Path.Combine (baseDir, "Library/Caches/Pictures/"));
			}

			picDir = System.IO.Path.Combine (baseDir, "Library/Caches/Pictures/"+ storeName +"/");
			if(!System.IO.Directory.Exists(picDir)) {
				System.IO.Directory.CreateDirectory (picDir);
			}
		}

		public string StoreName { get; private set; }
		/// <summary>
		/// Deletes the files in the VinStore folder, the one DefaultLoader uses, without needing an
		/// instance. A missing folder or a file that cannot be deleted is skipped without error.
		/// </summary>
		public static void Purge ()
		{
			if(!System.IO.Directory.Exists(System.IO.Path.Combine (baseDir, "Library/Caches/Pictures/"))) {
				System.IO.Directory.CreateDirectory (System.IO.Path.Combine (baseDir, "Library/Caches/Pictures/"));
			}
			var picDir = System.IO.Path.Combine (baseDir, "Library/Caches/Pictures/VinStore/");

			string[] files = new string[] {};
			try {
				files = System.IO.Directory.GetFiles (picDir);
			} catch{}
			foreach(var file in files) {
				try {
					System.IO.File.Delete (file);
				} catch {}
			}			
		}

		public void DeleteCachedFiles ()
		{
			string[] files = new string[] {};
			try {
				files = System.IO.Directory.GetFiles (picDir);
			} catch{}
			foreach(var file in files) {
				try {
					System.IO.File.Delete (file);
				} catch {}
			}		
		}

		string picDir;
		/// <summary>
		/// Hashes the ASCII bytes of the string and writes each of the 16 hash bytes as two
		/// lowercase hex digits, giving 32 characters.
		/// </summary>
		public string GenerateMD5 (string str)
		{
			var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider ();
			var encodedBytes = System.Text.Encoding.ASCII.GetBytes(str);
			var hashedBytes = md5.ComputeHash(encodedBytes);
			var output = string.Empty;

			foreach (byte b in hashedBytes) {
				output += String.Format ("{0:x2}",b);
			}
			return output;
		}

		public static Drawable DefaultRequestImage (string id, string url, bool authenticate, IImageUpdated notify)
		{
			if (DefaultLoader == null) {
				DefaultLoader = new UrlImageStore("VinStore");
			}
			return DefaultLoader.RequestImage (id, url, authenticate, notify);
		}

		public static Drawable DefaultRequestImage (string id, string url, IImageUpdated notify)
		{
			return DefaultRequestImage (id, url, false, notify);
		}

		public static void DefaultUpdateImage (string id, byte[] jpeg)
		{
			DefaultLoader.UpdateImage (id, jpeg);
		}
		TaskFactory factory;
		const int CONCURRENT_THREADS = 5;
		LimitedConcurrencyLevelTaskScheduler scheduler;
		/// <summary>
		/// An empty URL gives null, and a readable cached file gives its image at once. Otherwise
		/// null is returned now; only when notify is given is the image downloaded, saved if not
		/// already on disk, and passed to notify on the main thread. Failures are logged.
		/// </summary>
		public Drawable RequestImage (string id, string url, bool authenticate, IImageUpdated notify)
		{
			Drawable drawable = null;
			if (string.IsNullOrEmpty (url))
				return null;

			var path = picDir + id + ".jpg";
			if (System.IO.File.Exists (path)) {
				try {
					drawable = new BitmapDrawable (BitmapUtil.GetLargeBitmap (path));
				} catch {}
				if (drawable != null) {
					return drawable;
				}
			}

			// The factory's scheduler runs at most CONCURRENT_THREADS (5) of these tasks at a
			// time.
			factory.StartNew (async () => {
				try {
					if (notify != null) {
						var javaUrl = new Java.Net.URL (url);
						var bytes = Image.RequestImage (url, authenticate);
						var p = picDir + id + ".jpg";

						if(!System.IO.File.Exists (p)){
							System.IO.File.WriteAllBytes(p, bytes);
						}

						var result = new BitmapDrawable (BitmapUtil.GetLargeBitmap (bytes));
						ConcurrencyUtil.RunOnMainThread (() => {
							notify.UpdatedImage (id, url, result);
						});
					}
				} catch (Exception ex) {
					LorleTro.Common.Util.XLog.E ("Error downloading vehicle photo", ex);
				}
			});

			return null;
		}

		/// <summary>
		/// Overwrites the cached file for id on the same limited scheduler, so once written, later
		/// requests for id read these bytes.
		/// </summary>
		public void UpdateImage (string id, byte[] jpeg)
		{
			factory.StartNew (() => {
				var path = picDir + id + ".jpg";
				System.IO.File.WriteAllBytes (path, jpeg);
			});
		}
	}


	public class ImageWrapper : IImageUpdated
	{
		ImageView imageView;
		int position;

		public ImageWrapper (ImageView imageView, int position)
		{
			this.imageView = imageView;
			this.position = position;
		}

		public void UpdatedImage (string id, string url, Drawable drawable)
		{
			// If the cell's tag no longer equals the position this wrapper was made for, the cell
			// now shows another image and the result is dropped.
			if ((int)imageView.Tag == position) {
				ConcurrencyUtil.RunOnMainThread (() => {
					if (drawable != null) {
						imageView.SetImageDrawable (drawable);
					}
				});
			}
		}

	}
}
