// Stand-in for the Android SDK (Mono.Android): Android.Media.ExifInterface, reading the orientation tag from a JPEG file's Exif IFD0.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Media
{
    /// <summary>
    /// Mono.Android's Orientation also has Undefined, the two flips, Transpose and Transverse; this
    /// stub declares four.
    /// </summary>
    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8,
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        static readonly Dictionary<int, string> Names = new Dictionary<int, string> { { 0x0112, TagOrientation } };

        readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public ExifInterface(string filename)
        {
            if (filename == null) throw new ArgumentNullException("filename");
            // A missing file throws System.IO.FileNotFoundException here, not a Java.IO exception;
            // only a JPEG's IFD0 orientation is read, unlike Android, which reads every tag and
            // other image formats.
            using (var s = File.OpenRead(filename))
                Read(s);
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            int v;
            return values.TryGetValue(tag, out v) ? v : defaultValue;
        }

        void Read(System.IO.Stream s)
        {
            var r = new BinaryReader(s);
            try
            {
                if (r.ReadByte() != 0xFF || r.ReadByte() != 0xD8) return;
                while (true)
                {
                    if (r.ReadByte() != 0xFF) return;
                    int marker = r.ReadByte();
                    if (marker == 0xD9 || marker == 0xDA) return;
                    int len = (r.ReadByte() << 8) | r.ReadByte();
                    var seg = r.ReadBytes(len - 2);
                    if (marker == 0xE1 && seg.Length > 14 && seg[0] == 'E' && seg[1] == 'x' && seg[2] == 'i' && seg[3] == 'f' && seg[4] == 0 && seg[5] == 0)
                    {
                        ReadTiff(seg, 6);
                        return;
                    }
                }
            }
            catch (EndOfStreamException) { }
        }

        void ReadTiff(byte[] b, int t)
        {
            bool le = b[t] == 'I';
            Func<int, int> u16 = p => le ? b[t + p] | (b[t + p + 1] << 8) : (b[t + p] << 8) | b[t + p + 1];
            Func<int, int> u32 = p => le ? u16(p) | (u16(p + 2) << 16) : (u16(p) << 16) | u16(p + 2);
            if (u16(2) != 42) return;
            int ifd = u32(4);
            int count = u16(ifd);
            for (int i = 0; i < count; i++)
            {
                int e = ifd + 2 + i * 12;
                if (t + e + 12 > b.Length) return;
                string name;
                if (Names.TryGetValue(u16(e), out name))
                {
                    int type = u16(e + 2);
                    values[name] = type == 3 ? u16(e + 8) : type == 4 ? u32(e + 8) : b[t + e + 8];
                }
            }
        }
    }
}
