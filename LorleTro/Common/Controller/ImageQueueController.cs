/*
 * Queues photo-upload jobs, each a list of local files, and uploads them in FIFO order on a
 * background task. Upload progress, item status and job status are persisted through the
 * persistor, and events are raised on the main thread. An interlocked flag allows only one
 * processing pass at a time. Each pass first restores saved jobs once, then runs an optional
 * action (Restart resets items, Skip drops the head job), then uploads until the head job is no
 * longer Pending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorleTro.Common.Controller;
using LorleTro.Models;
using LorleTro.Common.Util;

namespace LorleTro.Common.Controller
{
	public class ImageQueueController : IDisposable
	{
		/// <summary>
		/// Retry delays grow linearly with the attempt number, with at most three attempts: none
		/// before the first, 1000 ms before the second, 2000 ms before the third.
		/// </summary>
		private const int MaxRetryCount = 3;
		private const int RetryDelay = 1000; // ms

		public event EventHandler<EventArgs> UploadStart;
		public event EventHandler<JobEventArgs> JobEnqueue;
		public event EventHandler<JobEventArgs> UploadProgress;
		public event EventHandler<JobEventArgs> UploadError;
		public event EventHandler<JobEventArgs> JobDequeue;
		public event EventHandler<EventArgs> UploadComplete;

		public event EventHandler<ItemEventArgs> ItemStateTransition;

		private ImageQueuePersistor db;
		private ISettingsProvider settings;
		private IConnectivityInfo conn;

		public ImageQueueController(ImageQueuePersistor db, ISettingsProvider settings, IConnectivityInfo conn)
		{
			this.db = db;
			this.settings = settings;
			this.conn = conn;

			// Any connectivity change other than to Offline triggers Restart, so faulted and
			// waiting items get another pass once the network returns. Dispose removes this
			// subscription.
			conn.ConnectivityChanged += OnConnectivityChanged;
		}

		private ConcurrentQueue<ImageQueueJob> queue = new ConcurrentQueue<ImageQueueJob>();
		public ConcurrentQueue<ImageQueueJob> Queue	{
			get { return queue; }
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				conn.ConnectivityChanged -= OnConnectivityChanged;
			}
		}

		/// <summary>
		/// Whether the handler is null is checked on the calling thread. Only the handler call
		/// itself is posted to the main thread.
		/// </summary>
		private void InvokeEvent<T>(EventHandler<T> evt, T args) where T : EventArgs
		{
			if (evt != null) {
				ConcurrencyUtil.RunOnMainThread (() => {
					evt(this, args);
				});
			}
		}

		private void InvokeEvent(EventHandler<EventArgs> evt)
		{
			InvokeEvent(evt, new EventArgs());
		}

		private void InvokeEvent(EventHandler<JobEventArgs> evt, ImageQueueJob job)
		{
			InvokeEvent(evt, new JobEventArgs () {
				Job = job
			});
		}

		public void OnConnectivityChanged(object sender, ConnectivityEventArgs args)
		{
			if (args.Status != ConnectivityStatus.Offline) {
				Restart ();
			}
		}

		/// <summary>
		/// FileInfo.Length is read eagerly while the items array is built, so a missing file throws
		/// before the job is enqueued or any event fires.
		/// </summary>
		public void EnqueuePhotos(int correlationId, String vehicleTitle, String[] photos)
		{
			var newJob = new ImageQueueJob () {
				Id = Guid.NewGuid().ToString(),
				CorrelationId = correlationId,
				VehicleTitle = vehicleTitle,
				Status = ImageQueueStatus.Pending,
				Progress = 0,
				Items = photos.Select(p=>new ImageQueueItem() {
					Id = Guid.NewGuid().ToString(),
					Status = ImageQueueStatus.Pending,
					Progress = 0,
					File = p,
					FileSize = GetFileSize(p)
				}).ToArray()
			};

			queue.Enqueue (newJob);
			InvokeEvent (JobEnqueue, newJob);

			Resume ();
		}

		/// <summary>
		/// Job progress is weighted by file size. For example, items of 100 and 300 bytes at
		/// progress 1.0 and 0.5 give (100 + 150) / 400 = 0.625.
		/// </summary>
		private void UpdateProgress(ImageQueueJob job, ImageQueueItem item, float progress)
		{
			item.Progress = progress;

			var totalSize = job.Items.Aggregate (0L, (a, b) => a + b.FileSize);
			var uploadedSize = job.Items.Aggregate (0.0d, (a, b) => a + b.FileSize * b.Progress);
			job.Progress = (float) (uploadedSize/totalSize);

			InvokeEvent (UploadProgress, job);
		}

		private long GetFileSize(String path)
		{
			return new FileInfo (path).Length;
		}

		/// <summary>
		/// Decodes the file and scales it with the 3264 argument. It then rotates by the negative
		/// of the bitmap's orientation and uploads the result as JPEG. It reports success unless
		/// the returned PhotoID is -1.
		/// </summary>
		private bool DoUploadPhoto(int correlationId, String path, Action<float> progress) {

			using (var bitmap = XBitmap.FromFile(path))
			{
				float angle = -bitmap.OrientationRadians;

				using (var scaled = XBitmapUtil.ScaleImage(bitmap, 3264))
				{
					using (var rotated = XBitmapUtil.Rotate(scaled, angle))
					{
						var result = Vehicle.UploadPhoto(correlationId, rotated.Compress(XBitmap.ImageFormat.Jpeg), progress);
						return result.PhotoID!=-1;
					}
				}
			}
		}

		private bool isQueueRestored =false;

		/// <summary>
		/// Runs once per controller, inside the first pass. Leading completed items are skipped,
		/// and the first incomplete item keeps Faulted or becomes Pending. Every later item is
		/// reset to Pending. The job is then marked Completed if it has no items or all are
		/// complete, and Pending otherwise. Only non-completed jobs are queued. For example, items
		/// [Completed, Uploading, Faulted] become [Completed, Pending, Pending] in a Pending job.
		/// </summary>
		private void Restore() {
			if (isQueueRestored) {
				return;
			}

			isQueueRestored = true;

			foreach (var job in db.ListImageQueueJobs()) {
				// 1: Move completed items past
				int i = 0;
				while (i<job.Items.Length && job.Items[i].Status == ImageQueueStatus.Completed) {
					++i;
				}

				// 2: Set job status to first non-complete items status
				if (i<job.Items.Length) {
					// 3: Set job state to waiting or pending and set all remaining items state to pending
					var status = job.Items [i].Status;

					if (status != ImageQueueStatus.Faulted) {
						status = ImageQueueStatus.Pending;
					}

					job.Status = status;
					job.Items [i].Status = status;
				}
				// ELSE all items are complete... hmm that shouldn't happen, but might depending on the state at which
				// the app was terminated

				++i;
				while (i<job.Items.Length) {
					var item = job.Items [i];
					item.Status = ImageQueueStatus.Pending;
					++i;
				}

				// Ultimately if we ended up in a completed state we'll drop the job, otherwise we set the status to pending
				if (job.Items.Length == 0 || job.Items.All (img => img.Status == ImageQueueStatus.Completed)) {
					job.Status = ImageQueueStatus.Completed;
				} else {
					job.Status = ImageQueueStatus.Pending;
				}

				if (job.Status != ImageQueueStatus.Completed) {
					queue.Enqueue (job);
					InvokeEvent (JobEnqueue, job);
				}
			}
		}

		/// <summary>
		/// Holds 1 while a pass runs and 0 otherwise.
		/// </summary>
		private volatile int isRunning = 0;

		private async void StartProcessingQueue(Action a)
		{
			await Task.Run (() => {
				// A call made while a pass is already running does nothing, and its action is
				// discarded with it.
				if (Interlocked.CompareExchange (ref isRunning, 1, 0) == 0) {
					try {
						Restore ();
						if (a != null) {
							a();
						}
						ProcessQueue ();
					} finally {
						// The flag is cleared in finally, so an exception in a pass does not block
						// every later pass.
						isRunning = 0;
					}
				}
			});
		}

		private void Restart(bool skipFirst)
		{
			// The Skip removal and the reset below run inside the guarded pass, before
			// ProcessQueue. The reset makes Faulted and Waiting items, and their jobs, eligible
			// again for the Pending-only loop in ProcessQueue.
			StartProcessingQueue (() => {
				ImageQueueJob job;
				if (skipFirst) {
					if (queue.TryDequeue (out job)) {
						// The queue is saved after the removal, so the skipped job is not restored
						// after a restart.
						db.SaveImageQueue (Queue);
						job.Status = ImageQueueStatus.Completed;
						InvokeEvent (JobDequeue, job);
					}
				}

				foreach (var queuedJob in queue) {
					queuedJob.Status = ImageQueueStatus.Pending;
					foreach (var img in queuedJob.Items) {
						if (img.Status == ImageQueueStatus.Faulted || img.Status == ImageQueueStatus.Waiting) {
							img.Status = ImageQueueStatus.Pending;
						}
					}
				}
			});
		}

		private void SetStatus(ImageQueueJob job, ImageQueueItem item, ImageQueueStatus jobStatus, ImageQueueStatus itemStatus)
		{
			// The job status is written every time, but ItemStateTransition fires only when the
			// item status actually changes.
			bool stateChange = itemStatus != item.Status;

			job.Status = jobStatus;
			item.Status = itemStatus;

			if (stateChange) {
				InvokeEvent (ItemStateTransition, new ItemEventArgs () {
					Job = job,
					ItemId = item.Id,
					Status = item.Status
				});
			}
		}

		private void SetStatus(ImageQueueJob job, ImageQueueItem item, ImageQueueStatus status)
		{
			SetStatus (job, item, status, status);
		}

		private void SetItemStatus(ImageQueueJob job, ImageQueueItem item, ImageQueueStatus status)
		{
			SetStatus (job, item, job.Status, status);
		}

		public void Restart()
		{
			Restart (false);
		}
			
		public void Skip()
		{
			Restart (true);
		}

		public void Resume()
		{
			StartProcessingQueue (null);
		}

		private void DoPhotoUploadWithRetry(ImageQueueJob job, ImageQueueItem item)
		{
			// Keep retrying to upload a photo until we've exhausted our retry count
			int attempt = 0;
			// Stops on success (Completed) or after three attempts. A Faulted or Waiting item is
			// not retried here.
			for (; attempt < MaxRetryCount && (item.Status == ImageQueueStatus.Retrying || item.Status == ImageQueueStatus.Pending); attempt++) {

				// If we are not in the first retry... delay
				if (attempt > 0) {
					Thread.Sleep (RetryDelay * attempt);
				}

				SetStatus (job, item, ImageQueueStatus.Uploading);

				if (DoUploadPhoto (job.CorrelationId, item.File, p => UpdateProgress (job, item, p))) {
					XLog.D (string.Format("Uploaded image: {0}", item.File));
					// The job status stays Uploading. ProcessJob sets the final job status.
					SetStatus (job, item, ImageQueueStatus.Uploading, ImageQueueStatus.Completed);
					// The completion time recorded here is what ImageSetController compares
					// against the vehicle's download time.
					db.AddUploadedImage (new UploadedImage () {
						CompletedDate = DateTime.Now,
						CorrelationId = job.CorrelationId,
						File = item.File
					});
				} else {
					SetStatus (job, item, ImageQueueStatus.Retrying);
				}
			}

			// For example, three failed attempts leave attempt at 3 and the status at Retrying, so
			// the item becomes Faulted.
			if (attempt >= MaxRetryCount && item.Status == ImageQueueStatus.Retrying) {
				SetStatus (job, item, ImageQueueStatus.Faulted);
			}
		}

		private void ProcessItem(ImageQueueJob job, ImageQueueItem item)
		{
			if (item.Status != ImageQueueStatus.Completed) {
				try {
					DoPhotoUploadWithRetry (job, item);
				} catch (Exception ex){
					XLog.E ("Error uploading image", ex);
					SetStatus (job, item, ImageQueueStatus.Faulted);
				}

				// A fault while offline becomes Waiting, so ProcessQueue stops quietly instead of
				// raising UploadError.
				if (item.Status == ImageQueueStatus.Faulted && !IsConnected) {
					SetStatus (job, item, ImageQueueStatus.Waiting);
				}
			}
		}

		private void ProcessJob(ImageQueueJob job)
		{
			foreach (var item in job.Items) {
				ProcessItem (job, item);
				// The job is saved after every item, so Restore resumes from the last finished
				// item.
				db.SaveImageQueueJob (job);

				// if we hit a faulted or waiting status exit so we try again
				// do this check and the end so we can gracefully set the status
				// if all items are complete
				if (item.Status != ImageQueueStatus.Completed) {
					// The job takes the failing item's status (Faulted or Waiting), which ends the
					// loop in ProcessQueue.
					job.Status = item.Status;
					return;
				}
			}

			job.Status = ImageQueueStatus.Completed;
			db.SaveImageQueueJob (job);
		}

		private bool IsConnected 
		{ 
			get { 
				// With the Wi-Fi-only setting, only OnlineWifi counts as connected. Otherwise any
				// status but Offline does.
				if (settings.IsWifiOnly) {
					return conn.Status == ConnectivityStatus.OnlineWifi;
				} else {
					return conn.Status != ConnectivityStatus.Offline;
				}
			}
		}

		private void ProcessQueue()
		{
			// When not connected, no events fire and the queue is left untouched.
			if (IsConnected) {
				XLog.D ("-----------------------------Starting batch upload-----------------------------");

				InvokeEvent (UploadStart);

				ImageQueueJob job;
				// A job left Faulted or Waiting stays at the head, so the next peek fails the
				// Pending test and the pass ends.
				while (queue.TryPeek (out job) && job.Status == ImageQueueStatus.Pending) {
					ProcessJob (job);

					// Once the job is complete
					if (job.Status == ImageQueueStatus.Completed) {
						// If we can remove it from the queue do so and notify that the job has completed
						if (queue.TryDequeue (out job)) {
							InvokeEvent (JobDequeue, job);
						}
						db.SaveImageQueue (queue);
					} else if (job.Status == ImageQueueStatus.Faulted) {
						InvokeEvent (UploadError, job);
					}
				}

				InvokeEvent (UploadComplete);

				XLog.D ("------------------------------Ending batch upload------------------------------");
			}
		}
	}
}
