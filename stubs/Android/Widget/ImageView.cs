// Stand-in for the Android SDK (Mono.Android): ImageView keeps the drawable, bitmap or resource it was given.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // A resource image is a blank placeholder drawable that remembers its id.
        public Drawable Drawable { get; private set; }
        public int ImageResource => Drawable?.ResourceId ?? 0;
        public virtual void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : new Drawable { ResourceId = resId });
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; Invalidate(); }
        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(bm));
        public Matrix ImageMatrix { get; set; } = new Matrix();
        ScaleType scaleType = ScaleType.FitCenter;
        /// <summary>
        /// A null type is stored here, where Android throws.
        /// </summary>
        public void SetScaleType(ScaleType type) { scaleType = type; }
        public Color? ColorFilter { get; private set; }
        public void SetColorFilter(Color color) { ColorFilter = color; }
        public void ClearColorFilter() { ColorFilter = null; }

        internal protected override void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            base.ApplyAttributes(a, inflater);
            var src = a["src"];
            if (src != null && src.StartsWith("@")) Drawable = new Drawable { ResourceId = ResourceNames.Resolve(src) };
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            readonly string name;
            ScaleType(string name) { this.name = name; }
            public static readonly ScaleType Matrix = new ScaleType("MATRIX"),                 FitCenter = new ScaleType("FIT_CENTER");
            public override string ToString() => name;
        }
    }
}
