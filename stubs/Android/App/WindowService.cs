// Stand-in for the Android SDK (Mono.Android): the window service (IWindowManager, Display) of the stand-in device's fixed phone-sized screen.
using Android.Util;

namespace Android.Views
{
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public int Width => new DisplayMetrics().WidthPixels;
        public int Height => new DisplayMetrics().HeightPixels;
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(new DisplayMetrics());
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}
