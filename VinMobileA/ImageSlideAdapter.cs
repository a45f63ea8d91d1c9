/*
 * Supplies ViewPager pages from an array of image URLs, one zoomable ImageViewTouch per URL. Each
 * page asks UrlImageStore for its drawable by a hash of the URL, passing an ImageWrapper for the
 * view and position. A returned drawable is shown at once. Pages are added at index 0 and removed
 * by the pager's own calls.
 */
using System;
using Android.Support.V4.View;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace VinMobileA
{
    public class ImageSlideAdapter : PagerAdapter
	{
		Context context;
		string [] ImageUrls;
		private ImageWrapper iw;
		public ImageSlideAdapter(Context context, string [] imageUrls)
		{
			this.context = context;
			this.ImageUrls = imageUrls;
		}
		public override int Count 
		{
			get { return ImageUrls.Length; }
		}
		public override bool IsViewFromObject (View view, Java.Lang.Object obj)
		{
			return view == (Android.Widget.ImageView)obj;
		}
		public override Java.Lang.Object InstantiateItem(View container, int position)
		{
			ViewPager imageViewPager = (ViewPager)container;
			ImageViewTouch imageView = new ImageViewTouch(context);
			imageView.Tag = position;

			// The field holds only the wrapper of the most recently instantiated page.
			iw = new ImageWrapper(imageView, position);
			string imageUrl = this.ImageUrls[position];
			var drawable = UrlImageStore.DefaultRequestImage(Utils.GetHashForString(imageUrl), imageUrl, iw);
			if (drawable != null)
			{
				imageView.SetImageDrawable(drawable);
				imageView.Invalidate();
			}
			imageViewPager.AddView(imageView, 0);

			// The page view itself is the key object, which IsViewFromObject compares by
			// reference.
			return imageView;
		}   

		public override ICharSequence GetPageTitleFormatted(int p0)
		{
			return base.GetPageTitleFormatted(p0);

		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj) 
		{
			((ViewPager)container).RemoveView((ImageView)obj);
		}
	}
}
