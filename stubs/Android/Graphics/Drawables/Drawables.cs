// Stand-in for the Android SDK (Mono.Android): Android.Graphics.Drawables; a drawable resource is a blank placeholder, a BitmapDrawable holds its bitmap.
using System;
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public int Alpha { get; set; } = 255;
        public Rect Bounds { get; private set; } = new Rect();
        public int ResourceId { get; internal set; }
        public virtual Drawable Mutate() => this;
        public virtual void SetAlpha(int alpha) { Alpha = alpha; }
        public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); }
        public virtual bool SetState(int[] stateSet) => false;
        public virtual void Draw(Canvas canvas) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; private set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        /// <summary>
        /// The bitmap is drawn at its own size from the bounds' top-left corner; Android stretches
        /// it to fill the bounds.
        /// </summary>
        public override void Draw(Canvas canvas) { if (Bitmap != null) canvas.DrawBitmap(Bitmap, Bounds.Left, Bounds.Top, null); }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ScaleDrawable : Drawable
    {
        /// <summary>
        /// gravity is ignored and Draw does nothing; Android draws the inner drawable shrunk by the
        /// scale factors.
        /// </summary>
        public ScaleDrawable(Drawable drawable, int gravity, float scaleWidth, float scaleHeight) { Drawable = drawable; ScaleWidth = scaleWidth; ScaleHeight = scaleHeight; }
        public Drawable Drawable { get; private set; }
        public float ScaleWidth { get; private set; }
        public float ScaleHeight { get; private set; }
        public override int IntrinsicWidth => Drawable?.IntrinsicWidth ?? -1;
        public override int IntrinsicHeight => Drawable?.IntrinsicHeight ?? -1;
    }
}
