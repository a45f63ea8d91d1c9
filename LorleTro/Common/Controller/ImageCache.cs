/*
 * Models a set of queued images, deriving error and uploading flags from each image's status, plus
 * event arguments carrying a queue job and an item's status.
 */
using System;
using System.Runtime;
using Newtonsoft.Json;
using System.Linq;

namespace LorleTro.Common.Controller
{
	public class ImageSet
	{
		public int CorrelationId { get; set; }

		public ImageSetImage[] Images { get; set; }

		/// <summary>
		/// False when Images is null.
		/// </summary>
		public bool HasError { get { return Images != null && Images.Any(i=>i.Status == ImageQueueStatus.Faulted); } }
		/// <summary>
		/// Pending and Retrying also count, so a set still waiting to upload reports true.
		/// </summary>
		public bool IsUploading { get { return Images != null && Images.Any(i=>i.Status == ImageQueueStatus.Uploading || i.Status == ImageQueueStatus.Pending || i.Status == ImageQueueStatus.Retrying); } }
	}

	public class ImageSetImage
	{
		public string JobId { get; set; }

		public string ItemId { get; set; }

		public ImageQueueStatus? Status { get; set; }

		public string ThumbUrl { get; set; }
		public string ImageUrl { get; set; }
		/// <summary>
		/// Falls back to ImageUrl only when ThumbUrl is null, not when it is empty.
		/// </summary>
		public string ThumbOrImageUrl { get { return ThumbUrl ?? ImageUrl; } }

		public double Progress { get; set; }
	}

	public class ImageCache
	{
	}

	public class JobEventArgs : EventArgs
	{
		public ImageQueueJob Job { get; set; }
	}

	public class ItemEventArgs : JobEventArgs
	{
		public string ItemId { get; set; }

		public ImageQueueStatus Status { get; set; }
	}
}
