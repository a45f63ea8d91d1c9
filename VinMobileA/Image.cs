/*
 * Downloads image bytes over a URL connection, optionally sending credential headers, and decodes
 * them into drawables on a background thread. ScaleImage works out target dimensions that keep an
 * image's aspect ratio within a maximum side.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using System.IO;
using Java.Net;
using LorleTro.Common;
using LorleTro.Common.Util;

namespace VinMobileA
{
    public class Image
    {
        public Image()
        {
        }
        public static ScaleDrawable ScaleImage(Drawable oldImage, int maxSize)
        {
            // Determine the scaling that will make the source image fit within maxSize
            int srcWidth = oldImage.IntrinsicWidth;
            int srcHeight = oldImage.IntrinsicHeight;
            int dstWidth;
            int dstHeight;
            // The longer side becomes maxSize, and the other side scales by the same ratio,
            // rounded down. For example, a 400 by 200 image with maxSize 100 gives 100 by 50.
            if (srcHeight >= srcWidth)
            {
                dstWidth = (int)Math.Floor(srcWidth * ((double)maxSize / srcHeight));
                dstHeight = maxSize;
            }
            else
            {
                dstHeight = (int)Math.Floor(srcHeight * ((double)maxSize / srcWidth));
                dstWidth = maxSize;
            }
            return new ScaleDrawable(oldImage, 0, dstWidth, dstHeight);
        }

        public static byte[] RequestImage(string url, bool authenticate)
        {
            // Returns null for a null or empty URL. Any failure while connecting or reading is
            // logged and also returns null; otherwise every byte read is returned.
            if (String.IsNullOrEmpty(url))
                return null;

            try
            {
                URL imageUrl = new URL(url);
                using (var connection = imageUrl.OpenConnection())
                {
                    if (authenticate)
                    {
                        // The shared Global.Key and Global.CurrentUserPassword values go out as
                        // headers only when authenticate is true.
                        connection.SetRequestProperty("Vin-Token", Global.Key);
                        connection.SetRequestProperty("Vin-Password", Global.CurrentUserPassword);
                    }
                    using (var s = connection.InputStream)
                    using (var ms = new MemoryStream())
                    {
                        byte[] buffer = new byte[1024];
                        int read;

                        // Copies in 1024-byte chunks until Read returns 0 at the end of the
                        // stream.
                        while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                            ms.Write(buffer, 0, read);

                        return ms.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                XLog.E("Error downloading vehicle photo", ex);
                return null;
            }
        }

        public static Task<Drawable> RequestDrawableAsync(string url, bool authenticate)
        {
            // Both the download and the decode run on a thread-pool thread. GetLargeBitmap samples
            // the image to about the shorter display side, and a failed download yields null.
            return Task.Run<Drawable>(() =>
            {
                var data = RequestImage(url, authenticate);

                if (data != null)
                    return new BitmapDrawable(BitmapUtil.GetLargeBitmap(data));
                else
                    return null;
            });
        }
    }
}
