/*
 * A ViewPager that lets ImageViewTouch pages decide whether a horizontal drag moves the image or
 * turns the page. It forwards page selection to one optional listener. When settling on a
 * different page, it resets the zoom of the view found for that page to scale 1.
 */
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace VinMobileA
{
	public class ImageViewTouchViewPager : ViewPager
	{
		private const string TAG = "ImageViewTouchViewPager";
		public const string VIEW_PAGER_OBJECT_TAG = "image#";

		private int previousPosition;
		private IOnPageSelectedListener onPageSelectedListener;

		public ImageViewTouchViewPager(Context context) : base(context)
		{
			Init();
		}

		public ImageViewTouchViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public void SetOnPageSelectedListener(IOnPageSelectedListener listener)
		{
			onPageSelectedListener = listener;
		}

		protected override bool CanScroll(View v, bool checkV, int dx, int x, int y)
		{
			// This is an exact type match, so subclasses of ImageViewTouch fall through to the
			// default check; the drag's dx is passed as the direction.
			if (v.GetType() == typeof(ImageViewTouch))
			{
				return ((ImageViewTouch)v).CanScroll(dx);
			}
			return base.CanScroll(v, checkV, dx, x, y);
		}

		private void Init()
		{
			previousPosition = CurrentItem;

			PageSelected += (object sender, PageSelectedEventArgs e) => {
				if (onPageSelectedListener != null)
				{
					onPageSelectedListener.OnPageSelected(e.Position);
				}
			};

			PageScrollStateChanged += (object sender, PageScrollStateChangedEventArgs e) => {
				// Acts once per page change, because previousPosition is updated after the reset
				// and further settling on the same page is skipped.
				if (e.State == ScrollStateSettling && previousPosition != CurrentItem)
				{
					try
					{
						// The page is looked up by the tag image# followed by its index. Any
						// exception from the lookup, cast or zoom is discarded, and
						// previousPosition then stays unchanged.
						ImageViewTouch currentView = (ImageViewTouch)FindViewWithTag(VIEW_PAGER_OBJECT_TAG + CurrentItem);
						if (currentView != null)
						{
							currentView.ZoomTo(1f, 300f);
						}
						previousPosition = CurrentItem;
					}
					catch
					{
					}
				}
			};
		}
	}
}
