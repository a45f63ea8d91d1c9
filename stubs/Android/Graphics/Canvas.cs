// Stand-in for the Android SDK (Mono.Android): Android.Graphics Canvas, Paint, Matrix, Rect, RectF and Point, drawing through SkiaSharp.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;

        public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.Sk); }

        public int Save() { return sk.Save(); }
        public void Restore() { sk.Restore(); }
        public void Translate(float dx, float dy) { sk.Translate(dx, dy); }
        public void Rotate(float degrees) { sk.RotateDegrees(degrees); }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            var s = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : new SKRect(src.Left, src.Top, src.Right, src.Bottom);
            using (var image = SKImage.FromBitmap(bitmap.Sk))
                sk.DrawImage(image, s, new SKRect(dst.Left, dst.Top, dst.Right, dst.Bottom), Paint.Sampling(paint));
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            using (var image = SKImage.FromBitmap(bitmap.Sk))
                sk.DrawImage(image, left, top, Paint.Sampling(paint));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) sk.Dispose();
            base.Dispose(disposing);
        }
    }

    [Flags]
    public enum PaintFlags
    {
        FilterBitmap = 2,
        StrikeThruText = 16,
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { Flags = PaintFlags.FilterBitmap; TextSize = 12; }

        public PaintFlags Flags { get; set; }
        public float TextSize { get; set; }

        public float MeasureText(string text, int start, int end)
        {
            // A null or empty text measures 0 here; Android throws on null text.
            if (string.IsNullOrEmpty(text)) return 0;
            using (var font = new SKFont(SKTypeface.Default, TextSize))
                return font.MeasureText(text.Substring(start, end - start));
        }

        /// <summary>
        /// Only the FilterBitmap flag is read from the paint; Android also applies the paint's
        /// alpha, color filter and transfer mode when drawing a bitmap.
        /// </summary>
        internal static SKSamplingOptions Sampling(Paint paint)
        {
            return paint != null && (paint.Flags & PaintFlags.FilterBitmap) != 0 ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : SKSamplingOptions.Default;
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Sk = SKMatrix.Identity;

        public Matrix() { }

        public void Reset() { Sk = SKMatrix.Identity; }
        public void Set(Matrix src) { Sk = src == null ? SKMatrix.Identity : src.Sk; }

        public bool PostRotate(float degrees) { Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
        public bool PostScale(float sx, float sy) { Sk = Sk.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }
        public bool PostScale(float sx, float sy, float px, float py) { Sk = Sk.PostConcat(SKMatrix.CreateScale(sx, sy, px, py)); return true; }
        public bool PostTranslate(float dx, float dy) { Sk = Sk.PostConcat(SKMatrix.CreateTranslation(dx, dy)); return true; }
        public bool PostConcat(Matrix other) { Sk = Sk.PostConcat(other.Sk); return true; }

        public const int MscaleX = 0;

        public void GetValues(float[] values)
        {
            var v = Sk.Values;
            Array.Copy(v, values, 9);
        }

        public bool MapRect(RectF rect)
        {
            var r = Sk.MapRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom));
            rect.Set(r.Left, r.Top, r.Right, r.Bottom);
            // Any skew term gives false, so a quarter-turn rotation returns false here; Android
            // returns true whenever the result is still axis-aligned, 90-degree rotations
            // included.
            return Sk.SkewX == 0 && Sk.SkewY == 0;
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }

        public int X { get; set; }
        public int Y { get; set; }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF() { }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Width() { return Right - Left; }
        public float Height() { return Bottom - Top; }
    }
}
