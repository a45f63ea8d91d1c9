// Stand-in for the Android SDK (Mono.Android): java.io.File, a path on the host's file system.
using System.IO;
using Android.Runtime;

namespace Java.IO
{
    [Register("java/io/File")]
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? "", child); }
        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(Path);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);
        public long Length() => IsFile ? new FileInfo(Path).Length : 0;
        public bool Exists() => IsFile || IsDirectory;
        public bool Mkdirs() { if (IsDirectory) return false; Directory.CreateDirectory(Path); return true; }
        public bool Delete()
        {
            if (IsFile) { System.IO.File.Delete(Path); return true; }
            if (IsDirectory && Directory.GetFileSystemEntries(Path).Length == 0) { Directory.Delete(Path); return true; }
            return false;
        }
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
