// Stand-in for the Android SDK (Mono.Android): Android.Graphics Color, Typeface and TypefaceStyle.
namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        public Color(int r, int g, int b) : this(255, r, g, b) { }
        public Color(int a, int r, int g, int b) { argb = (uint)(((a & 255) << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255)); }

        public int ToArgb() { return unchecked((int)argb); }

        public static Color Rgb(int r, int g, int b) { return new Color(r, g, b); }
        public static Color Argb(int a, int r, int g, int b) { return new Color(a, r, g, b); }

        public static implicit operator int(Color c) { return c.ToArgb(); }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }

        public override string ToString() { return string.Format("#{0:X8}", argb); }
    }

    /// <summary>
    /// Only Normal and Bold are defined here; Android also has Italic (2) and BoldItalic (3).
    /// </summary>
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(TypefaceStyle style) { Style = style; }

        public TypefaceStyle Style { get; private set; }
        public static readonly Typeface DefaultBold = new Typeface(TypefaceStyle.Bold);
    }
}
