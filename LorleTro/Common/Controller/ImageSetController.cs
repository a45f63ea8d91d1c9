/*
 * Builds and caches the list of images shown for one vehicle. The list holds the server photos,
 * local files uploaded after the vehicle's download time, and queue items not yet completed. Queue
 * enqueue and dequeue events clear the cache. Item state transitions update cached entries in
 * place through a map keyed "jobId:itemId". Each of these events then raises ImageSetUpdate. A
 * single lock guards the cache, the cached vehicle and the map.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using LorleTro.Common.Util;
using LorleTro.Models;

namespace LorleTro.Common.Controller
{
	public class ImageSetController : IDisposable
	{
		public event EventHandler ImageSetUpdate;

		private ImageQueuePersistor db;
		private ImageQueueController queue;

		public ImageSetController(ImageQueuePersistor db, ImageQueueController queue)
		{
			this.db = db;
			this.queue = queue;

			queue.ItemStateTransition += OnPhotoStateChange;
			queue.JobEnqueue += OnJobEnqueue;
			queue.JobDequeue += OnJobDequeue;
		}

		#region IDisposable implementation

		/// <summary>
		/// Detaches from the queue's events so the queue no longer references this controller.
		/// </summary>
		public void Dispose ()
		{
			GC.SuppressFinalize (this);
			Dispose (true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				queue.ItemStateTransition -= OnPhotoStateChange;
				queue.JobEnqueue -= OnJobEnqueue;
				queue.JobDequeue -= OnJobDequeue;
			}
		}

		#endregion

		private async void OnJobDequeue(object sender, JobEventArgs args)
		{
			// ImageSetUpdate fires only after the cache is cleared, so listeners that resolve
			// again get a fresh set.
			await FlushCache ();

			if (ImageSetUpdate != null) {
				ImageSetUpdate (this, new EventArgs ());
			}
		}

		private async void OnJobEnqueue(object sender, JobEventArgs args)
		{
			await FlushCache ();

			if (ImageSetUpdate != null) {
				ImageSetUpdate (this, new EventArgs ());
			}
		}

		/// <summary>
		/// Only entries in the map are updated, which are the incomplete queue items of the cached
		/// vehicle. The change is made on the shared ImageSetImage, so an ImageSet already returned
		/// also reflects it.
		/// </summary>
		private async void OnPhotoStateChange(object sender, ItemEventArgs args)
		{
			await Task.Run (() => {
				lock (sync) {
					String k = string.Format ("{0}:{1}", args.Job.Id, args.ItemId);
					if (images.ContainsKey (k)) {
						images [k].Status = args.Status;
					}
				}
			});

			if (ImageSetUpdate != null) {
				ImageSetUpdate (this, new EventArgs ());
			}
		}

		private Dictionary<String, ImageSetImage> images = new Dictionary<String, ImageSetImage> ();
		private object sync = new object();

		private ImageSet ResolveImageSet(Vehicle vehicle, bool deleteStaleImages = false)
		{
			// Stale records are removed from the database on every call. The flag only controls
			// whether their files are also deleted from disk.
			string[] stalePhotos = db.DeleteStaleImages (vehicle);

			if (deleteStaleImages) {
				foreach (string s in stalePhotos) {
					if (File.Exists (s)) {
						File.Delete (s);
					}
				}
			}

			lock (sync) {
				// The cache is reused whenever the vehicle Id matches, even when a different
				// Vehicle instance is passed.
				if (cache == null || cacheVehicle.Id != vehicle.Id) {
					var queue = this.queue.Queue.ToArray ();
					var uploaded = db.ListUploadedImages (vehicle.Id);
					cacheVehicle = vehicle;

					cache = new ImageSet () {
						CorrelationId = vehicle.Id,
						Images = vehicle.FullPhotoURLs.Zip (vehicle.ThumbPhotoURLs, (img, thumb) => new ImageSetImage () { 
							Status = ImageQueueStatus.Completed,
							ImageUrl = img,
							ThumbUrl = thumb,
							Progress = 1
						}).Concat (uploaded.Where(i=>i.CompletedDate>vehicle.Downloaded).Select (i => new ImageSetImage () {
							Status = ImageQueueStatus.Completed,
							Progress = 1,
							ImageUrl = new Uri (i.File).AbsoluteUri
						})).Concat (queue
							.Where (j => j.CorrelationId == vehicle.Id)
							.SelectMany (j => j.Items.Select (i => new {Job = j, Item = i}))
							.Where(i=>i.Item.Status!=ImageQueueStatus.Completed)
							.Select (i => new ImageSetImage () {
								JobId = i.Job.Id,
								ItemId = i.Item.Id,
								Status = i.Item.Status,
								Progress = i.Item.Progress,
								ImageUrl = new Uri (i.Item.File).AbsoluteUri
							}))
						.ToArray ()
					};

					// Only queue entries carry JobId and ItemId, so server and uploaded images
					// never enter the map.
					images.Clear ();
					foreach (var img in cache.Images) {
						if (img.JobId != null && img.ItemId != null) {
							String k = string.Format ("{0}:{1}", img.JobId, img.ItemId);
							images [k] = img;
						}
					}
				}

				return cache;
			}
		}

		public Task<ImageSet> ResolveImageSetAsync(Vehicle vehicle, bool deleteStaleImages = false)
		{
			return Task.Run (() => ResolveImageSet (vehicle, deleteStaleImages));
		}

		private ImageSet cache;
		private Vehicle cacheVehicle;

		private void DoFlushCache()
		{
			lock (sync) {
				// Clearing the cache forces the next resolve to rebuild from the queue and the
				// database.
				cache = null;
				cacheVehicle = null;
			}
		}

		public Task FlushCache()
		{
			return Task.Run (() => DoFlushCache ());
		}
	}
}
