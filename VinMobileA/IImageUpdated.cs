using Android.Graphics.Drawables;

namespace VinMobileA
{
    /// <summary>
    /// Told when an image requested from the image store has been loaded.
    /// </summary>
    public interface IImageUpdated
    {
        void UpdatedImage(string id, string url, Drawable drawable);
    }
}
