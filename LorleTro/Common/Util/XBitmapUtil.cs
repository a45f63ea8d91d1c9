using System;

namespace LorleTro.Common.Util
{
    /// <summary>
    /// Each call returns a new bitmap; the source stays owned by the caller.
    /// </summary>
    public static class XBitmapUtil
    {
        /// <summary>
        /// Shrinks so the longer side is at most maxDim, keeping the aspect ratio; never enlarges.
        /// </summary>
        public static XBitmap ScaleImage(XBitmap bitmap, int maxDim)
        {
            float scale = Math.Min(1f, (float)maxDim / Math.Max(bitmap.Width, bitmap.Height));
            int w = Math.Max(1, (int)Math.Round(bitmap.Width * scale));
            int h = Math.Max(1, (int)Math.Round(bitmap.Height * scale));
            var result = new XBitmap(w, h) { OrientationDegrees = bitmap.OrientationDegrees };
            using (var canvas = new XCanvas(result))
            {
                canvas.DrawBitmap(bitmap, 0, 0, w, h);
            }
            return result;
        }

        /// <summary>
        /// Rotates about the centre (clockwise for positive radians) into a bitmap sized to the
        /// rotated bounds, so a quarter turn swaps width and height.
        /// </summary>
        public static XBitmap Rotate(XBitmap bitmap, float radians)
        {
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int w = Math.Max(1, (int)Math.Round(bitmap.Width * cos + bitmap.Height * sin));
            int h = Math.Max(1, (int)Math.Round(bitmap.Width * sin + bitmap.Height * cos));
            var result = new XBitmap(w, h);
            using (var canvas = new XCanvas(result))
            {
                canvas.Push();
                canvas.Translate(w / 2f, h / 2f);
                canvas.Rotate(radians);
                canvas.DrawBitmap(bitmap, -bitmap.Width / 2f, -bitmap.Height / 2f);
                canvas.Pop();
            }
            return result;
        }
    }
}
