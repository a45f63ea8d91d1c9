/*
 * Decodes images at sizes matched to the screen, rotates them by orientation values and encodes
 * them as JPEG bytes. The public getters each choose a target size and pass a decode delegate to
 * GetSampledBitmap. That method reads the image bounds first, then decodes again with a
 * power-of-two sample size.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.IO;

namespace VinMobileA
{
    public static class BitmapUtil
    {
        private const int ThumbnailSize = 72;

        public static byte[] ToBytes(this Bitmap bitmap)
        {
            byte[] raw;
            using (var stream = new MemoryStream())
            {
                // Encodes at JPEG quality 100.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                raw = stream.ToArray();
            }
            return raw;
        }

        public static Bitmap Rotate(this Bitmap bitmap, int currentOrientation)
        {
            var matrix = new Matrix();
            var width = bitmap.Width;
            var height = bitmap.Height;
            float rotation = 0;

            // Only the three rotation values of Android.Media.Orientation turn the image. Any
            // other value, such as normal or a flip, leaves rotation at 0, and the same bitmap is
            // returned.
            switch (currentOrientation)
            {
                case (int)Android.Media.Orientation.Rotate180:
                    rotation = 180;
                    break;
                case (int)Android.Media.Orientation.Rotate90:
                    rotation = 90;
                    break;
                case (int)Android.Media.Orientation.Rotate270:
                    rotation = 270;
                    break;
            }

            if (rotation > 0)
            {
                matrix.PostRotate(rotation);
                // CreateBitmap returns a new bitmap with the rotated pixels; at 90 or 270 degrees
                // its width and height are swapped.
                bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, true);
            }
            return bitmap;
        }

        private static Bitmap GetSampledBitmap(Func<BitmapFactory.Options, Bitmap> decode, int dips)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            // With InJustDecodeBounds set, this decode only fills OutWidth and OutHeight and
            // returns no pixels.
            decode(options);

            var density = Application.Context.Resources.DisplayMetrics.Density;
            int px = (int)(dips * density);

            var largestSide = Math.Max(options.OutWidth, options.OutHeight);
            // Picks the largest power of two not above largestSide / px, using integer division.
            // For a 4000-pixel side and a px of 1080, 4000 / 1080 is 3, log2(3) floors to 1, and
            // the sample size is 2. A source smaller than px gives 0, which the decoder treats as
            // no subsampling.
            var inSampleSize = (int)Math.Pow(2, Math.Floor(Math.Log(largestSide / px) / Math.Log(2)));

            options.InJustDecodeBounds = false;
            options.InSampleSize = inSampleSize;

            return decode(options);
        }

        public static Bitmap GetThumbnail(string path)
        {
            return GetSampledBitmap(opts => BitmapFactory.DecodeFile(path, opts), ThumbnailSize);
        }

        public static Bitmap GetMediumBitmap(string path)
        {
            var display = Application.Context.Resources.DisplayMetrics;
            var square = Math.Min(display.WidthPixels, display.HeightPixels);
            // The size passed here is half the shorter display side; GetLargeBitmap passes the
            // whole side.
            return GetSampledBitmap(opts => BitmapFactory.DecodeFile(path, opts), square / 2);
        }

        public static Bitmap GetLargeBitmap(string path)
        {
            return GetLargeBitmap(opts => BitmapFactory.DecodeFile(path, opts));
        }

        public static Bitmap GetLargeBitmap(byte[] data)
        {
            return GetLargeBitmap(opts => BitmapFactory.DecodeByteArray(data, 0, data.Length, opts));
        }

        private static Bitmap GetLargeBitmap(Func<BitmapFactory.Options, Bitmap> decode)
        {
            var display = Application.Context.Resources.DisplayMetrics;
            var square = Math.Min(display.WidthPixels, display.HeightPixels);
            return GetSampledBitmap(decode, square);
        }
    }
}
