/*
 * Binds an array of image entries to grid cells, each showing a thumbnail plus a status badge.
 * Thumbnails load asynchronously, either through UrlImageStore or through a background task for
 * local files. They arrive through an ImageWrapper that drops them if the cell has since been
 * reused.
 */
using System;
using Android.Widget;
using LorleTro.Common.Controller;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;

namespace VinMobileA
{
	/// <summary>
	/// Adapts the gallery fragment's list of images for the GridView.
	/// </summary>
	public class ImageAdapter : BaseAdapter
	{
		ImageSetImage[] _images;
		public ImageSetImage[] Images {
			get { return _images; }
			set {
				_images = value;
				NotifyDataSetChanged ();
			}
		}
		
		public override int Count {
			get { return Images != null ? Images.Length : 0; }
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var inflater = LayoutInflater.From (parent.Context);
			
			View itemView = convertView;
			if (itemView == null) {
				itemView = inflater.Inflate (Resource.Layout.ImageAdapterView, parent, false);
			}
			var imageView = itemView.FindViewById<ImageView> (Resource.Id.thumbnail);
			// The tag records which position this possibly recycled cell now shows; ImageWrapper
			// compares it before applying a late image.
			imageView.Tag = position;
			
			var imageSet = Images [position];
			var imageUrl = imageSet.ThumbUrl ?? imageSet.ImageUrl;
			string imageId = Utils.GetHashForString (imageUrl);
			var iw = new ImageWrapper (imageView, position);
			
			if (imageSet.ThumbUrl == null && imageSet.ImageUrl.StartsWith ("file://")) {
				// Should load a thumbnail of the pending file
				var path = imageSet.ImageUrl.Substring (7);
				float density = parent.Context.Resources.DisplayMetrics.Density;
				System.Threading.Tasks.Task.Run (() => {
					var bm = BitmapUtil.GetThumbnail (path);
					iw.UpdatedImage (imageId, imageUrl, new BitmapDrawable (bm));
				});
			} else {
				// Returns a cached image at once, or null while a download runs, which also clears
				// any image left from the cell's previous use.
				imageView.SetImageDrawable (UrlImageStore.DefaultRequestImage (imageId, imageUrl, iw));
			}
			
			int overlayResource = -1;
			if (imageSet.Status != null) {
				switch (imageSet.Status.Value) {
				case ImageQueueStatus.Error:
					overlayResource = Resource.Drawable.cancel;
					break;
				case ImageQueueStatus.WaitingRetryProcess:
				case ImageQueueStatus.WaitingUpload:
					overlayResource = Resource.Drawable.uploaded;
					break;
				case ImageQueueStatus.Uploaded:
					overlayResource = Resource.Drawable.current;
					break;
				}
			}
			
			var imageViewOverlay = itemView.FindViewById<ImageView> (Resource.Id.thumbnailOverlay);
			
			// Clearing the overlay when there is no mapped status keeps a recycled cell from
			// showing the previous entry's badge.
			if (overlayResource != -1) {
				imageViewOverlay.SetImageResource (overlayResource);	
			} else {
				imageViewOverlay.SetImageDrawable (null);
			}
			
			return itemView;
		}

	}
}
