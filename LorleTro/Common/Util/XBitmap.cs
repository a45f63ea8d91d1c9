/*
 * Wraps an Android Bitmap with a rotation angle and offers three ways to load one from a file,
 * plus PNG or JPEG encoding to a byte array. Each loading overload builds BitmapFactory options
 * and funnels into the private FromFile, which decodes the pixels and reads the file's EXIF
 * "Orientation" tag into OrientationDegrees. The automatic overload first reads only the image
 * bounds and picks a downsampling factor from the runtime's maximum memory. XCanvas draws onto the
 * wrapped Bitmap through the internal Wrapped property.
 */
using System;
using System.IO;

using Android.Graphics;

namespace LorleTro.Common.Util
{

    public class XBitmap : IDisposable
    {

        private XBitmap() { }

        public XBitmap(int w, int h)
        {
            this.Wrapped = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
        }

        /// <summary>
        /// Shared with XCanvas within the assembly; Width, Height, Compress and Dispose all read it
        /// directly.
        /// </summary>
        internal Bitmap Wrapped { get; set; }

        public int Width { get { return Wrapped.Width; } }

        public int Height { get { return Wrapped.Height; } }

        public int OrientationDegrees { get; set; }

        /// <summary>
        /// Converts to and from OrientationDegrees, so 90 degrees reads back as pi/2, and setting a
        /// value rounds to the nearest whole degree.
        /// </summary>
        public float OrientationRadians
        {
            get { return (float)(2 * Math.PI * OrientationDegrees / 360.0); }
            set { OrientationDegrees = (int)Math.Round(360 * value / Math.PI / 2.0); }
        }

        /// <summary>
        /// Only orientation values 3, 6 and 8 give a nonzero angle; a missing tag (default 0),
        /// value 1 or any other value gives 0.
        /// </summary>
        private static int GetOrientationDegrees(string file)
        {
            var ei = new Android.Media.ExifInterface(file);
            switch (ei.GetAttributeInt("Orientation", 0))
            {
                case 1: return 0;
                case 3: return 180;
                case 6: return 270;
                case 8: return 90;
                default: return 0;
            }
        }

        private static XBitmap FromFile(string file, BitmapFactory.Options opts)
        {
            return new XBitmap
                {
                    Wrapped = BitmapFactory.DecodeFile(file, opts),
                    OrientationDegrees = GetOrientationDegrees(file)
                };
        }

        /// <summary>
        /// The bounds-only decode fills OutWidth and OutHeight without loading pixels, and the
        /// sample is their product divided by maxPixels, rounded up; with 64 MiB of max memory,
        /// maxPixels is 2097152, so a 4000x3000 image (12000000 pixels) gets sample 6.
        /// </summary>
        public static XBitmap FromFile(string file)
        {
            var o = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(file, o);
            // The total pixel count is at max this much:
            int maxPixels = (int)(Java.Lang.Runtime.GetRuntime().MaxMemory() / 32L);
            // Starting memory usage:
            int usedPixels = o.OutWidth * o.OutHeight;
            // Set a sample size that fits the memory requirements:
            int sample = Math.Max(1, (usedPixels + maxPixels - 1) / maxPixels);
            // The same options object is reused for the real decode, so this flag must be cleared
            // or no pixels would be loaded.
            o.InJustDecodeBounds = false;
            o.InSampleSize = sample;
            return FromFile(file, o);
        }

        /// <summary>
        /// Skips the memory check and decodes with the caller's sample factor as given.
        /// </summary>
        public static XBitmap FromFile(string file, int sample)
        {
            var o = new BitmapFactory.Options { InSampleSize = sample };
            return FromFile(file, o);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Recycles the native pixels before releasing the managed wrapper; nothing is done when
        /// called with false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Wrapped.Recycle();
                this.Wrapped.Dispose();
            }
        }

        public enum ImageFormat
        {
            Png,
            Jpeg,
        }

        public byte[] Compress(ImageFormat format)
        {
            Bitmap.CompressFormat f = null;
            switch (format)
            {
                case ImageFormat.Jpeg:
                    f = Bitmap.CompressFormat.Jpeg;
                    break;
                case ImageFormat.Png:
                    f = Bitmap.CompressFormat.Png;
                    break;
            }
            using (var stream = new MemoryStream())
            {
                // Encodes at quality 90 into the memory stream, whose contents become the returned
                // array.
                this.Wrapped.Compress(f, 90, stream);
                return stream.ToArray();
            }
        }

    }

}
