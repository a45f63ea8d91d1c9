using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;

namespace VinMobileA
{
    /// <summary>
    /// Image view drawn through a matrix: a base matrix fits the drawable into the view, and a
    /// support matrix holds the user's zoom and pan on top of it.
    /// </summary>
    public class ImageViewTouchBase : ImageView
    {
        protected Matrix mBaseMatrix = new Matrix();
        protected Matrix mSuppMatrix = new Matrix();
        protected Matrix mDisplayMatrix = new Matrix();
        protected readonly float[] mMatrixValues = new float[9];
        protected float mMinZoom = 1f;
        protected float mMaxZoom = 1f;
        protected bool mUserScaled;
        protected RectF mBitmapRect = new RectF();
        protected RectF mScrollRect = new RectF();

        public ImageViewTouchBase(Context context) : base(context)
        {
        }

        public ImageViewTouchBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected virtual void Init()
        {
            SetScaleType(ScaleType.Matrix);
        }

        public override void SetImageDrawable(Drawable drawable)
        {
            SetImageDrawable(drawable, null, -1, -1);
        }

        /// <summary>
        /// A zoom limit of -1 is worked out from the drawable: minimum 1, maximum four times the
        /// drawable-to-view ratio, at least 1.
        /// </summary>
        protected virtual void SetImageDrawable(Drawable drawable, Matrix initial_matrix, float min_zoom, float max_zoom)
        {
            base.SetImageDrawable(drawable);
            mBaseMatrix.Reset();
            mSuppMatrix.Reset();
            mUserScaled = false;
            if (drawable != null)
            {
                float w = drawable.IntrinsicWidth, h = drawable.IntrinsicHeight;
                if (Width > 0 && Height > 0 && w > 0 && h > 0)
                {
                    float fit = Math.Min(Width / w, Height / h);
                    mBaseMatrix.PostScale(fit, fit);
                    mBaseMatrix.PostTranslate((Width - w * fit) / 2f, (Height - h * fit) / 2f);
                    if (max_zoom < 0)
                        max_zoom = Math.Max(1f, Math.Max(w / Width, h / Height) * 4);
                }
                if (initial_matrix != null)
                    mSuppMatrix.Set(initial_matrix);
            }
            mMinZoom = min_zoom < 0 ? 1f : min_zoom;
            mMaxZoom = max_zoom < 0 ? Math.Max(1f, mMinZoom * 4) : max_zoom;
            ImageMatrix = GetImageViewMatrix();
        }

        protected Matrix GetImageViewMatrix()
        {
            mDisplayMatrix.Set(mBaseMatrix);
            mDisplayMatrix.PostConcat(mSuppMatrix);
            return mDisplayMatrix;
        }

        public float GetScale()
        {
            mSuppMatrix.GetValues(mMatrixValues);
            return mMatrixValues[Matrix.MscaleX];
        }

        public float GetMinScale()
        {
            return mMinZoom;
        }

        public float GetMaxScale()
        {
            return mMaxZoom;
        }

        protected virtual void OnZoomAnimationCompleted(float scale)
        {
        }

        public void ZoomTo(float scale, float durationMs)
        {
            ZoomTo(scale, Width / 2f, Height / 2f, durationMs);
        }

        public void ZoomTo(float scale, float centerX, float centerY)
        {
            scale = Math.Min(scale, GetMaxScale());
            float deltaScale = scale / GetScale();
            mSuppMatrix.PostScale(deltaScale, deltaScale, centerX, centerY);
            ImageMatrix = GetImageViewMatrix();
            Center();
        }

        /// <summary>
        /// Zooms at once; the duration is not animated.
        /// </summary>
        public void ZoomTo(float scale, float centerX, float centerY, float durationMs)
        {
            ZoomTo(scale, centerX, centerY);
            OnZoomAnimationCompleted(GetScale());
        }

        public void ScrollBy(float x, float y)
        {
            RectF rect = GetBitmapRect();
            mScrollRect.Set(x, y, 0, 0);
            UpdateRect(rect, mScrollRect);
            mSuppMatrix.PostTranslate(mScrollRect.Left, mScrollRect.Top);
            ImageMatrix = GetImageViewMatrix();
            Center();
        }

        /// <summary>
        /// Pans at once; the duration is not animated.
        /// </summary>
        public void ScrollBy(float distanceX, float distanceY, double durationMs)
        {
            ScrollBy(distanceX, distanceY);
        }

        /// <summary>
        /// The drawable's bounds on screen; null without a drawable.
        /// </summary>
        public RectF GetBitmapRect()
        {
            Drawable drawable = Drawable;
            if (drawable == null)
                return null;
            mBitmapRect.Set(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight);
            GetImageViewMatrix().MapRect(mBitmapRect);
            return mBitmapRect;
        }

        /// <summary>
        /// Limits a requested pan (scrollRect's Left and Top) so the bitmap edges never move inside
        /// the view, and an axis that fits the view does not pan at all.
        /// </summary>
        public void UpdateRect(RectF bitmapRect, RectF scrollRect)
        {
            if (bitmapRect == null)
                return;
            float width = Width, height = Height;
            if (bitmapRect.Top >= 0 && bitmapRect.Bottom <= height)
                scrollRect.Top = 0;
            if (bitmapRect.Left >= 0 && bitmapRect.Right <= width)
                scrollRect.Left = 0;
            if (bitmapRect.Top + scrollRect.Top >= 0 && bitmapRect.Bottom > height)
                scrollRect.Top = (int)(0 - bitmapRect.Top);
            if (bitmapRect.Bottom + scrollRect.Top <= height && bitmapRect.Top < 0)
                scrollRect.Top = (int)(height - bitmapRect.Bottom);
            if (bitmapRect.Left + scrollRect.Left >= 0)
                scrollRect.Left = (int)(0 - bitmapRect.Left);
            if (bitmapRect.Right + scrollRect.Left <= width)
                scrollRect.Left = (int)(width - bitmapRect.Right);
        }

        /// <summary>
        /// Centres a bitmap smaller than the view, or pulls a larger one back to the view's edges.
        /// </summary>
        protected void Center()
        {
            RectF rect = GetBitmapRect();
            if (rect == null)
                return;
            float deltaX = 0, deltaY = 0;
            if (rect.Height() < Height)
                deltaY = (Height - rect.Height()) / 2 - rect.Top;
            else if (rect.Top > 0)
                deltaY = -rect.Top;
            else if (rect.Bottom < Height)
                deltaY = Height - rect.Bottom;
            if (rect.Width() < Width)
                deltaX = (Width - rect.Width()) / 2 - rect.Left;
            else if (rect.Left > 0)
                deltaX = -rect.Left;
            else if (rect.Right < Width)
                deltaX = Width - rect.Right;
            if (deltaX != 0 || deltaY != 0)
            {
                mSuppMatrix.PostTranslate(deltaX, deltaY);
                ImageMatrix = GetImageViewMatrix();
            }
        }
    }
}
