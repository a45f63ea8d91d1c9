// Stand-in for the Android SDK (Mono.Android): java.io.File, a path on the host's file system.
using System.IO;
using Android.Runtime;

namespace Java.IO
{
    [Register("java/io/File")]
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        /// <summary>
        /// A rooted child drops parent here, unlike Java, which joins "/a" and "/b" as "/a/b".
        /// </summary>
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? "", child); }
        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public override string ToString() => Path;
    }
}

namespace Java.IO
{
    [Register("java/io/FileDescriptor")]
    public sealed class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(string path) { Path = path; }

        public string Path { get; }
    }
}
