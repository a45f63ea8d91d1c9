// Stand-in for Xamarin.Media (MediaPicker, StoreCameraMediaOptions, MediaFile): the camera and the gallery return the photo file the device has been given in MediaPicker.NextPhoto.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.Media
{
    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }
        public string Directory { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; private set; }
        public void Dispose() { }
    }

    public class MediaPicker
    {
        /// <summary>
        /// The file the next camera shot or gallery pick returns; taken once. Unset, the user
        /// cancels.
        /// </summary>
        public static string NextPhoto { get; set; }

        readonly Context context;

        public MediaPicker(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// The shot is stored as options.Name under the app's Pictures/options.Directory folder.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var photo = TakeNext();
            if (photo == null)
                return Task.FromCanceled<MediaFile>(new System.Threading.CancellationToken(true));
            var folder = System.IO.Path.Combine(Device.DataDir, "Pictures", options.Directory ?? string.Empty);
            System.IO.Directory.CreateDirectory(folder);
            var target = System.IO.Path.Combine(folder, options.Name ?? System.IO.Path.GetFileName(photo));
            File.Copy(photo, target, true);
            return Task.FromResult(new MediaFile(target));
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            var photo = TakeNext();
            return photo == null ? Task.FromCanceled<MediaFile>(new System.Threading.CancellationToken(true)) : Task.FromResult(new MediaFile(photo));
        }

        static string TakeNext()
        {
            var photo = NextPhoto;
            NextPhoto = null;
            return photo != null && File.Exists(photo) ? photo : null;
        }
    }
}
