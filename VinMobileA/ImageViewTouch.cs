/*
 * A zoomable, pannable image view. Touch events go first to a scale detector and then, when no
 * pinch is in progress, to a gesture detector whose listener forwards scrolls and flings back to
 * this view. Pinches and double taps zoom within the base class's minimum and maximum scales, and
 * panning is allowed only when the scale is not exactly 1. Releasing the last finger, or finishing
 * a zoom animation, below the minimum scale animates back to it. A single tap toggles the hosting
 * activity's action bar, and CanScroll tells a containing pager whether the image can still move.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace VinMobileA
{
	public class ImageViewTouch : ImageViewTouchBase
	{
		public class GestureListener : GestureDetector.SimpleOnGestureListener
		{
			private ImageViewTouch _image;

			public GestureListener(ImageViewTouch image)
			{                
				_image = image;
			}

			public override bool OnSingleTapConfirmed (MotionEvent e)
			{
				// Requires the view's context to be an Activity and its parent a View, since both
				// are used without null checks.
				var act = _image.Context as Android.App.Activity;
				var header = _image.Parent as View;
				// Hides the action bar and status bar together when the bar is showing, and shows
				// both otherwise.
				if (act.ActionBar.IsShowing) {
					header.SystemUiVisibility = StatusBarVisibility.Hidden;
					act.ActionBar.Hide();
				} else {
					header.SystemUiVisibility = StatusBarVisibility.Visible;
					act.ActionBar.Show();
				}

				return base.OnSingleTapConfirmed(e);
			}

			public override bool OnDoubleTap(MotionEvent e)
			{
				if (_image.mDoubleTapEnabled) 
				{
					_image.mUserScaled = true;

					float scale = 2f;
					scale = Math.Min(_image.GetMaxScale(), Math.Max(scale, _image.GetMinScale()));
					// Always zooms to scale 2, kept within the zoom limits, around the tap point,
					// whatever the current scale, with a duration of 20.
					_image.ZoomTo(scale, e.GetX(), e.GetY(), 20);
					_image.Invalidate();
				}

				// The external double-tap listener is notified even when double-tap zoom is
				// disabled.
				if (_image.mDoubleTapListener != null) 
				{
					_image.mDoubleTapListener.onDoubleTap();
				}

				return base.OnDoubleTap(e);
			}

			public override void OnLongPress(MotionEvent e)
			{
				// dont perform long click
			}

			public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
			{
				return _image.OnScroll(e1, e2, distanceX, distanceY);
			}

			public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
			{
				return _image.OnFling(e1, e2, velocityX, velocityY);
			}
		}

		class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
		{
			/// <summary>
			/// Starts false, so the first OnScale event is not applied as a zoom.
			/// </summary>
			protected bool mScaled;
			private ImageViewTouch _image;

			public ScaleListener(ImageViewTouch image)
			{
				_image = image;
			}
				
			public override bool OnScale(ScaleGestureDetector detector)
			{            
				// Span change in pixels since the previous event; when it is zero the event zooms
				// nothing.
				float span = detector.CurrentSpan - detector.PreviousSpan;
				// Example: at scale 1.5 with a factor of 1.2 the target is 1.8, which is then
				// clamped to the minimum and maximum scales.
				float targetScale = _image.GetScale() * detector.ScaleFactor;

				if (_image.mScaleEnabled) {
					if (mScaled && span != 0) {
						_image.mUserScaled = true;
						targetScale = Math.Min(_image.GetMaxScale(), Math.Max(targetScale, _image.GetMinScale()));
						_image.ZoomTo(targetScale, detector.FocusX, detector.FocusY);
						_image.mDoubleTapDirection = 1;
						_image.Invalidate();
						return true;
					}

					// This is to prevent a glitch the first time
					// image is scaled.
					if (!mScaled)
						mScaled = true;
				}
				// Returning true tells ScaleGestureDetector the factor was used, so the next
				// factor is measured from this event rather than accumulated.
				return true;
			}
		}

		protected ScaleGestureDetector mScaleDetector;

		protected GestureDetector mGestureDetector;

		protected int mTouchSlop;

		/// <summary>
		/// A third of the maximum scale, set whenever a drawable is assigned through the
		/// four-argument SetImageDrawable; OnDoubleTapPost steps the zoom by it.
		/// </summary>
		protected float mScaleFactor;
		/// <summary>
		/// 1 while OnDoubleTapPost steps upward, and -1 once it has returned the maximum so the
		/// next step goes back to 1; a pinch resets it to 1.
		/// </summary>
		protected int mDoubleTapDirection;

		protected GestureDetector.IOnGestureListener mGestureListener;
		protected ScaleGestureDetector.IOnScaleGestureListener mScaleListener;

		private IOnImageViewTouchDoubleTapListener mDoubleTapListener;
		private IOnImageViewTouchSingleTapListener mSingleTapListener;

		protected bool mDoubleTapEnabled = true;
		protected bool mScaleEnabled = true;
		protected bool mScrollEnabled = true;

		public ImageViewTouch(Context context) : base(context)
		{
			Init();
		}

		public ImageViewTouch(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		protected override void Init()
		{
			base.Init();

			mTouchSlop = ViewConfiguration.Get(Context).ScaledTouchSlop;
			mGestureListener = GetGestureListener();
			mScaleListener = GetScaleListener();

			mScaleDetector = new ScaleGestureDetector(Context, mScaleListener);
			// The null handler and the true argument make the gesture detector ignore multitouch
			// events, so two-finger gestures reach only the scale detector.
			mGestureDetector = new GestureDetector(Context, mGestureListener, null, true);

			mDoubleTapDirection = 1;
		}

		public void SetDoubleTapListener(IOnImageViewTouchDoubleTapListener listener)
		{
			mDoubleTapListener = listener;
		}

		public void SetSingleTapListener(IOnImageViewTouchSingleTapListener listener)
		{
			mSingleTapListener = listener;
		}

		public void SetDoubleTapEnabled(bool value)
		{
			mDoubleTapEnabled = value;
		}

		public void SetScaleEnabled(bool value)
		{
			mScaleEnabled = value;
		}

		public void SetScrollEnabled(bool value)
		{
			mScrollEnabled = value;
		}

		public bool GetDoubleTapEnabled()
		{
			return mDoubleTapEnabled;
		}

		protected GestureDetector.IOnGestureListener GetGestureListener()
		{
			return new ImageViewTouch.GestureListener(this);
		}

		protected ScaleGestureDetector.IOnScaleGestureListener GetScaleListener()
		{
			return new ImageViewTouch.ScaleListener(this);
		}

		protected override void SetImageDrawable(Drawable drawable, Matrix initial_matrix, float min_zoom, float max_zoom)
		{
			base.SetImageDrawable(drawable, initial_matrix, min_zoom, max_zoom);
			mScaleFactor = GetMaxScale() / 3;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			// The gesture detector is skipped during a pinch, so scrolls, flings and taps are not
			// raised mid-pinch.
			mScaleDetector.OnTouchEvent(e);

			if (!mScaleDetector.IsInProgress)
			{
				mGestureDetector.OnTouchEvent(e);
			}

			var action = e.Action;
			// Masking strips the pointer-index bits. When the last finger lifts, a scale below the
			// minimum animates back to it over 50.
			var maskedAction = action & MotionEventActions.Mask;
			switch (maskedAction)
			{
				case MotionEventActions.Up:
					if (GetScale() < GetMinScale())
					{
						ZoomTo(GetMinScale(), 50);
					}
					break;
			}
			// Returns true for every event, so this view keeps receiving the rest of each gesture.
			return true;
		}

		protected override void OnZoomAnimationCompleted(float scale)
		{
			// Any zoom animation that ends below the minimum scale is followed by one back to it
			// over 100.
			if (scale < GetMinScale())
			{
				ZoomTo(GetMinScale(), 100);
			}
		}

		/// <summary>
		/// Example with a maximum of 3, so mScaleFactor is 1: from scale 1, 1 + 2 &lt;= 3 gives 2;
		/// from 2, 2 + 2 &gt; 3 sets the direction to -1 and gives 3; the next call resets the
		/// direction and gives 1.
		/// </summary>
		protected float OnDoubleTapPost(float scale, float maxZoom)
		{
			if (mDoubleTapDirection == 1)
			{
				if ((scale + (mScaleFactor * 2)) <= maxZoom)
				{
					return scale + mScaleFactor;
				}
				else
				{
					mDoubleTapDirection = -1;
					return maxZoom;
				}
			}
			else
			{
				mDoubleTapDirection = 1;
				return 1f;
			}
		}

		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			if (!mScrollEnabled)
				return false;

			// Panning is refused for missing events, multi-finger gestures, an active pinch, or a
			// scale of exactly 1.
			if (e1 == null || e2 == null)
				return false;
			if (e1.PointerCount > 1 || e2.PointerCount > 1)
				return false;
			if (mScaleDetector.IsInProgress)
				return false;
			if (GetScale() == 1f)
				return false;

			mUserScaled = true;

			// GestureDetector reports distance as previous position minus current, so negating it
			// moves the image with the finger.
			ScrollBy(-distanceX, -distanceY);
			Invalidate();
			return true;
		}

		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			if (!mScrollEnabled)
				return false;

			if (e1 == null || e2 == null)
				return false;
			if (e1.PointerCount > 1 || e2.PointerCount > 1)
				return false;
			if (mScaleDetector.IsInProgress)
				return false;
			if (GetScale() == 1f)
				return false;

			// Displacement is measured from the gesture's first down event to the current one, not
			// taken from the velocity.
			float diffX = e2.GetX() - e1.GetX();
			float diffY = e2.GetY() - e1.GetY();

			// Only a fling faster than 800 pixels per second on either axis moves the image, by
			// half the displacement over 300. For example, a 400-pixel horizontal drag scrolls
			// 200.
			if (Math.Abs(velocityX) > 800 || Math.Abs(velocityY) > 800)
			{
				mUserScaled = true;
				ScrollBy(diffX / 2, diffY / 2, 300);
				Invalidate();
				return true;
			}
			return false;
		}

		/// <summary> determine if view can scroll horizontaly in respect to direction. </summary> 
		public bool CanScroll(int direction)
		{
			RectF bitmapRect = GetBitmapRect();
			UpdateRect(bitmapRect, mScrollRect);
			Rect imageViewRect = new Rect();
			GetGlobalVisibleRect(imageViewRect);

			if (null == bitmapRect)
			{
				return false;
			}

			// When the bitmap reaches past the view's right edge and direction is negative, the
			// answer depends only on whether the right edges differ by more than the threshold.
			if (bitmapRect.Right >= imageViewRect.Right)
			{
				if (direction < 0)
				{
					return Math.Abs(bitmapRect.Right - imageViewRect.Right) > SCROLL_DELTA_THRESHOLD;
				}
			}

			// Otherwise the answer is whether the bitmap's left edge differs from mScrollRect's
			// left edge, as left by UpdateRect, by more than the threshold.
			double bitmapScrollRectDelta = Math.Abs(bitmapRect.Left - mScrollRect.Left);
			return bitmapScrollRectDelta > SCROLL_DELTA_THRESHOLD;
		}
		/// <summary>
		/// Pixel gap at or below which CanScroll reports no room to move.
		/// </summary>
		static float SCROLL_DELTA_THRESHOLD = 1.0f;
	}
}
