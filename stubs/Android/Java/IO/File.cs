// Stand-in for Java.IO.File (Mono.Android): a path on the device's file system.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object, ISerializable
    {
        public File(string pathname) { Path = pathname; }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? "", child); }
        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        /// <summary>
        /// Symbolic links are not resolved, unlike Java's getCanonicalPath.
        /// </summary>
        public string CanonicalPath => AbsolutePath;
        public File AbsoluteFile => new File(AbsolutePath);
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/', '\\'));
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => Directory.Exists(Path);
        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        public long Length() => System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;
        public long LastModified() => Exists() ? new System.DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0;

        public bool Mkdirs()
        {
            if (Directory.Exists(Path)) return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>
        /// Also creates missing parents, whereas Java's mkdir fails when the parent directory
        /// doesn't exist.
        /// </summary>
        public bool Mkdir() => Mkdirs();

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            using (System.IO.File.Create(Path)) { }
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            if (Directory.Exists(Path) && Directory.GetFileSystemEntries(Path).Length == 0) { Directory.Delete(Path); return true; }
            return false;
        }

        public bool RenameTo(File dest)
        {
            if (!System.IO.File.Exists(Path)) return false;
            // A directory can't be renamed here and gives false, though Java's renameTo can move
            // one.
            System.IO.File.Move(Path, dest.Path, true);
            return true;
        }

        public File[] ListFiles() => Directory.Exists(Path)
            ? System.Array.ConvertAll(Directory.GetFileSystemEntries(Path), p => new File(p)) : null;

        public string[] List() => Directory.Exists(Path)
            ? System.Array.ConvertAll(Directory.GetFileSystemEntries(Path), p => System.IO.Path.GetFileName(p)) : null;

        public override string ToString() => Path;
        public override bool Equals(object obj) => obj is File f && f.AbsolutePath == AbsolutePath;
        public override int GetHashCode() => AbsolutePath.GetHashCode();
    }
}
