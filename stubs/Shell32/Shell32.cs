// Stand-in for the Windows shell's COM library ("Microsoft Shell Controls And Automation",
// Interop.Shell32), which can't be had here. Only the members the program calls, over the real
// disk through System.IO: a folder's items (folders first, then files, by name) with name, path,
// size, type, modify date and the folder flag. Above the disk's root sits one virtual folder,
// "Computer" (path "::Computer"), whose only item is that root and whose parent is null.
using System;
using System.Collections;
using System.IO;

namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object vDir);
    }

    public interface Folder
    {
        string Title { get; }
        Folder ParentFolder { get; }
        FolderItem Self { get; }
        IEnumerable Items();
    }

    public interface FolderItem
    {
        string Name { get; }
        string Path { get; }
        long Size { get; }
        string Type { get; }
        DateTime ModifyDate { get; }
        bool IsFolder { get; }
        bool IsFileSystem { get; }
    }

    public class ShellClass : Shell
    {
        internal const string ComputerPath = "::Computer";

        /// <summary>
        /// The folder of a directory path (trailing separators ignored) or of "::Computer";
        /// null when there is no such directory.
        /// </summary>
        public Folder NameSpace(object vDir)
        {
            string path = vDir.ToString();
            if (path == ComputerPath)
                return new ComputerFolder();
            string root = System.IO.Path.GetPathRoot(path);
            if (path.Length > root.Length)
                path = path.TrimEnd('/', '\\');
            return Directory.Exists(path) ? new DiskFolder(new DirectoryInfo(path)) : null;
        }
    }

    class DiskFolder : Folder
    {
        DirectoryInfo dir;

        internal DiskFolder(DirectoryInfo dir)
        {
            this.dir = dir;
        }

        public string Title
        {
            get { return dir.Name; }
        }

        public Folder ParentFolder
        {
            get { return dir.Parent == null ? (Folder)new ComputerFolder() : new DiskFolder(dir.Parent); }
        }

        public FolderItem Self
        {
            get { return new DiskItem(dir); }
        }

        public IEnumerable Items()
        {
            ArrayList items = new ArrayList();
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles();
            Array.Sort(dirs, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            Array.Sort(files, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            foreach (DirectoryInfo d in dirs)
                items.Add(new DiskItem(d));
            foreach (FileInfo f in files)
                items.Add(new DiskItem(f));
            return items;
        }
    }

    class DiskItem : FolderItem
    {
        FileSystemInfo info;

        internal DiskItem(FileSystemInfo info)
        {
            this.info = info;
        }

        public string Name
        {
            get { return info.Name; }
        }

        public string Path
        {
            get { return info.FullName; }
        }

        public long Size
        {
            get { return IsFolder ? 0 : ((FileInfo)info).Length; }
        }

        /// <summary>
        /// "File folder" for a folder, else the extension in capitals and " File" ("TXT File"),
        /// or "File" without one.
        /// </summary>
        public string Type
        {
            get
            {
                if (IsFolder)
                    return "File folder";
                return info.Extension.Length > 1 ? info.Extension.Substring(1).ToUpper() + " File" : "File";
            }
        }

        public DateTime ModifyDate
        {
            get { return info.LastWriteTime; }
        }

        public bool IsFolder
        {
            get { return info is DirectoryInfo; }
        }

        public bool IsFileSystem
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The virtual top: holds the root of the disk the program runs on.
    /// </summary>
    class ComputerFolder : Folder, FolderItem
    {
        public string Title
        {
            get { return "Computer"; }
        }

        public Folder ParentFolder
        {
            get { return null; }
        }

        public FolderItem Self
        {
            get { return this; }
        }

        public IEnumerable Items()
        {
            return new object[] { new DiskItem(new DirectoryInfo(System.IO.Path.GetPathRoot(Environment.CurrentDirectory))) };
        }

        public string Name
        {
            get { return Title; }
        }

        public string Path
        {
            get { return ShellClass.ComputerPath; }
        }

        public long Size
        {
            get { return 0; }
        }

        public string Type
        {
            get { return "System Folder"; }
        }

        public DateTime ModifyDate
        {
            get { return DateTime.MinValue; }
        }

        public bool IsFolder
        {
            get { return true; }
        }

        public bool IsFileSystem
        {
            get { return false; }
        }
    }
}
