/*
 * Loads an image file into a Bitmap that is scaled down toward a requested box and turned upright
 * by its EXIF orientation. It also writes bitmaps back out as low-quality JPEG streams or byte
 * arrays. ReadFile runs on a task-pool thread and decodes twice: first for bounds only, then for
 * pixels with a sample size worked out from those bounds. ToBytes goes through ToStream, so both
 * give null for a null bitmap.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;
using Stream = System.IO.Stream;

namespace VinMobileA.Util
{
    public static class BitmapExtensions
    {
        public static Task<Bitmap> ReadFile(this string fn, int width, int height)
        {
            return Task.Factory.StartNew<Bitmap>(() =>
            {
                var ei = new ExifInterface(fn);
                var orientation = (Orientation)ei.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);

                var option = new BitmapFactory.Options();
                option.InJustDecodeBounds = true;
                BitmapFactory.DecodeFile(fn, option);

                int degrees;
                switch (orientation)
                {
                    case Orientation.Rotate90:
                        degrees = 90;
                        break;
                    case Orientation.Rotate180:
                        degrees = 180;
                        break;
                    case Orientation.Rotate270:
                        degrees = 270;
                        break;
                    default:
                        degrees = 0;
                        break;
                }

                // Takes the larger of the two rounded-up ratios. For example, a 4000x3000 file
                // asked into 1000x1000 gives max(4, 3) = 4.
                option.InSampleSize = (int)Math.Max(Math.Ceiling(1f * option.OutWidth / width), Math.Ceiling(1f * option.OutHeight / height));

                option.InJustDecodeBounds = false;
                var origBmp = BitmapFactory.DecodeFile(fn, option);

                if (degrees != 0)
                {
                    var matrix = new Matrix();
                    matrix.PostRotate(degrees);
                    // The first decode is disposed once the rotated copy exists. An unrotated
                    // bitmap is returned as is, and the caller owns it.
                    using (origBmp)
                    {
                        return Bitmap.CreateBitmap(origBmp, 0, 0, option.OutWidth, option.OutHeight, matrix, true);
                    }
                }

                return origBmp;
            });
        }

        public static byte[] ToBytes(this Bitmap bitmap)
        {
            var ms = bitmap.ToStream() as MemoryStream;
            if (ms != null)
                return ms.ToArray();
            return null;
        }

        public static Stream ToStream(this Bitmap bitmap)
        {
            if (bitmap != null)
            {
                var s = new MemoryStream();
                // Quality 20 on the 0 to 100 JPEG scale. The stream comes back positioned after
                // the written data, so a reader must seek to 0 first; ToArray copies the whole
                // buffer whatever the position.
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 20, s);
                return s;
            }
            return null;
        }
    }
}
