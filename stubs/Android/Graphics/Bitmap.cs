// Stand-in for the Android SDK (Mono.Android): Android.Graphics.Bitmap and BitmapFactory, decoding, scaling and encoding through SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        public sealed class Config
        {
            public static readonly Config Argb8888 = new Config();
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            internal readonly SKEncodedImageFormat Format;
            CompressFormat(SKEncodedImageFormat f) { Format = f; }
        }

        internal SKBitmap Sk { get; private set; }

        internal Bitmap(SKBitmap sk) { Sk = sk; }

        /// <summary>
        /// Width and Height throw once the bitmap is recycled; Android's getWidth and getHeight
        /// only log a warning and still return the size.
        /// </summary>
        public int Width { get { return Live.Width; } }
        public int Height { get { return Live.Height; } }

        SKBitmap Live
        {
            get
            {
                if (Sk == null) throw new InvalidOperationException("Can't use a recycled bitmap");
                return Sk;
            }
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var sk = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
            sk.Erase(SKColors.Transparent);
            return new Bitmap(sk);
        }

        /// <summary>
        /// Nothing checks that the region lies inside source or that width and height are positive;
        /// Android throws IllegalArgumentException in those cases.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var matrix = m == null ? SKMatrix.Identity : m.Sk;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            int w = Math.Max(1, (int)Math.Round(bounds.Width)), h = Math.Max(1, (int)Math.Round(bounds.Height));
            var result = CreateBitmap(w, h, Config.Argb8888);
            using (var canvas = new SKCanvas(result.Sk))
            using (var image = SKImage.FromBitmap(source.Live))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(in matrix);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : SKSamplingOptions.Default;
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling);
            }
            return result;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = SKImage.FromBitmap(Live).Encode(format.Format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
            Sk?.Dispose();
            Sk = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Recycle();
            base.Dispose(disposing);
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName)) return null;
            return Decode(File.ReadAllBytes(pathName), opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var copy = new byte[length];
            Array.Copy(data, offset, copy, 0, length);
            return Decode(copy, opts);
        }

        // As on Android: a bounds-only decode reports the stored size; otherwise the sample size is
        // rounded down to a power of two and the output size is reported.
        static Bitmap Decode(byte[] bytes, Options opts)
        {
            using (var codec = SKCodec.Create(new MemoryStream(bytes)))
            {
                if (codec == null)
                {
                    if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; }
                    return null;
                }
                var info = codec.Info;
                if (opts != null)
                {
                    opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                    if (opts.InJustDecodeBounds)
                    {
                        opts.OutWidth = info.Width;
                        opts.OutHeight = info.Height;
                        return null;
                    }
                }
                int sample = 1;
                while (opts != null && sample * 2 <= opts.InSampleSize) sample *= 2;
                var full = new SKBitmap(new SKImageInfo(info.Width, info.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
                var r = codec.GetPixels(full.Info, full.GetPixels());
                if (r != SKCodecResult.Success && r != SKCodecResult.IncompleteInput)
                {
                    full.Dispose();
                    return null;
                }
                var sk = full;
                if (sample > 1)
                {
                    int w = Math.Max(1, (info.Width + sample - 1) / sample), h = Math.Max(1, (info.Height + sample - 1) / sample);
                    sk = full.Resize(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None));
                    full.Dispose();
                }
                if (opts != null) { opts.OutWidth = sk.Width; opts.OutHeight = sk.Height; }
                return new Bitmap(sk);
            }
        }
    }
}
