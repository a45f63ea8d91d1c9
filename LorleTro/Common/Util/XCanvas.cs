/*
 * Draws XBitmap images onto a target XBitmap through an Android Canvas created over its wrapped
 * Bitmap. Push and Pop save and restore the canvas transform state, so Translate and Rotate calls
 * between them can be undone in matched pairs. Rotate takes radians, as XBitmap.OrientationRadians
 * supplies. Both DrawBitmap overloads share one Paint, and the scaling overload overwrites two
 * Rect fields on every call.
 */
using System;
using Android.Graphics;

namespace LorleTro.Common.Util
{

    public class XCanvas : IDisposable
    {

        private Paint paint = new Paint();
        private Rect rectA = new Rect();
        private Rect rectB = new Rect();

        public XCanvas(XBitmap bitmap)
        {
            this.Bitmap = bitmap;
            this.Wrapped = new Canvas(this.Bitmap.Wrapped);
        }

        public XBitmap Bitmap { get; private set; }

        private Canvas Wrapped { get; set; }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Only the canvas is released; the target XBitmap stays owned by the caller.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Wrapped.Dispose();
            }
        }

        public void Push()
        {
            this.Wrapped.Save();
        }

        public void Pop()
        {
            this.Wrapped.Restore();
        }

        public void Translate(float dx, float dy)
        {
            this.Wrapped.Translate(dx, dy);
        }

        public void Rotate(float radians)
        {
            // Canvas rotates in degrees, so pi/2 becomes 90.
            this.Wrapped.Rotate((float)(radians * 180.0f / Math.PI));
        }

        /// <summary>
        /// Scales the whole source bitmap into the target box; coordinates are truncated toward
        /// zero by the int casts, so 10.7 becomes 10.
        /// </summary>
        public void DrawBitmap(XBitmap bmp, float x1, float y1, float x2, float y2)
        {
            rectA.Left = 0;
            rectA.Top = 0;
            rectA.Right = bmp.Width;
            rectA.Bottom = bmp.Height;
            rectB.Left = (int)x1;
            rectB.Right = (int)x2;
            rectB.Top = (int)y1;
            rectB.Bottom = (int)y2;
            this.Wrapped.DrawBitmap(bmp.Wrapped, rectA, rectB, paint);
        }

        public void DrawBitmap(XBitmap bmp, float x, float y)
        {
            this.Wrapped.DrawBitmap(bmp.Wrapped, x, y, paint);
        }

    }

}
