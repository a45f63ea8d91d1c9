// Stand-in for the Android SDK (Mono.Android): android.media.MediaPlayer. The device has no speaker:
// playing a prepared sound finishes at once and raises Completion.
using System;

namespace Android.Media
{
    public enum Stream { Music = 3}

    public class MediaPlayer : Java.Lang.Object
    {
        Java.IO.FileDescriptor source;
        bool prepared;

        public event EventHandler Completion;

        public int CurrentPosition { get; private set; }

        public void SetAudioStreamType(Stream streamType) { }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            source = fd ?? throw new ArgumentNullException(nameof(fd));
        }

        public void SetVolume(float left, float right) { }

        public void Prepare()
        {
            if (source == null) throw new InvalidOperationException("MediaPlayer has no data source");
            prepared = true;
        }

        public void SeekTo(int msec) { CurrentPosition = msec; }

        public void Start()
        {
            if (!prepared) throw new InvalidOperationException("MediaPlayer is not prepared");
            // Handlers run inside Start before it returns, whereas Android raises Completion
            // asynchronously once playback ends.
            Completion?.Invoke(this, EventArgs.Empty);
        }
    }
}
