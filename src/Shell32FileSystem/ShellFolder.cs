using System;
using System.Collections;
using BaseFileSystem;

namespace Shell32FileSystem
{
    /// <summary>
    /// A folder of the local disk, read through the Windows shell (Shell32).
    /// </summary>
    public class ShellFolder : IBaseFolder
    {
        Shell32.Folder folder;

        public ShellFolder(string path)
            : this((object)path)
        {
        }

        public ShellFolder(object rootObject)
        {
            folder = new Shell32.ShellClass().NameSpace(rootObject);
        }

        ShellFolder(Shell32.Folder folder)
        {
            this.folder = folder;
        }

        public string Path
        {
            get { return folder.Self.Path; }
        }

        public string Title
        {
            get { return folder.Title; }
        }

        public IBaseFolderItem FolderItem
        {
            get { return new ShellFolderItem(folder.Self); }
        }

        public IBaseFolder ParentFolder
        {
            get { return folder.ParentFolder == null ? null : new ShellFolder(folder.ParentFolder); }
        }

        public IBaseFolderItems Items()
        {
            ArrayList items = new ArrayList();
            foreach (Shell32.FolderItem fi in folder.Items())
                items.Add(fi);
            return new ShellFolderItems(items);
        }

        /// <summary>
        /// Folders always pass; files pass by Util.Ut.FilterFile. No filters: every item.
        /// </summary>
        public IBaseFolderItems FilteredItems(ArrayList filters, bool incExc)
        {
            IBaseFolderItems items = Items();
            if (filters.Count == 0)
                return items;
            ShellFolderItems kept = new ShellFolderItems(new ArrayList());
            foreach (IBaseFolderItem item in items)
                if (item.IsFolder || Util.Ut.FilterFile(item.Name))
                    kept.FolderItemsAdd(item);
            return kept;
        }

        public void S3AllFolderItems(ArrayList entries)
        {
            // Only remote folders fill the listing cache.
            throw new Exception("Shell::S3AllFolderItems not implemented");
        }
    }

    /// <summary>
    /// A file or folder of the local disk over a Shell32.FolderItem. Setting a date changes
    /// this item only, not the file.
    /// </summary>
    public class ShellFolderItem : IBaseFolderItem
    {
        Shell32.FolderItem fi;
        DateTime modifyDate;
        DateTime modifyDateUtc;

        public ShellFolderItem()
        {
        }

        public ShellFolderItem(Shell32.FolderItem fi)
        {
            this.fi = fi;
            modifyDate = fi.ModifyDate;
            modifyDateUtc = modifyDate.ToUniversalTime();
        }

        /// <summary>
        /// The Shell32.FolderItem this item wraps.
        /// </summary>
        public object GetFolderItem()
        {
            return fi;
        }

        /// <summary>
        /// A folder opens itself; a file gives the folder holding it.
        /// </summary>
        public IBaseFolder GetFolder
        {
            get { return new ShellFolder(fi.IsFolder ? fi.Path : System.IO.Path.GetDirectoryName(fi.Path)); }
        }

        public int IntType
        {
            get { return Util.Ut.Shell; }
        }

        public bool IsFileSystem
        {
            get { return fi.IsFileSystem; }
        }

        public bool IsFolder
        {
            get { return fi.IsFolder; }
        }

        public DateTime ModifyDate
        {
            get { return modifyDate; }
            set { modifyDate = value; }
        }

        public DateTime ModifyDateUtc
        {
            get { return modifyDateUtc; }
            set { modifyDateUtc = value; }
        }

        public string Name
        {
            get { return fi.Name; }
        }

        public string Path
        {
            get { return fi.Path; }
        }

        public long Size
        {
            get { return fi.Size; }
        }

        public string Type
        {
            get { return fi.Type; }
        }
    }

    /// <summary>
    /// The items of a local folder, made from Shell32.FolderItem objects.
    /// </summary>
    public class ShellFolderItems : BaseFolderItems
    {
        public ShellFolderItems(ArrayList folderItems)
        {
            foreach (Shell32.FolderItem fi in folderItems)
                FolderItemsAdd(new ShellFolderItem(fi));
        }
    }

    /// <summary>
    /// The top of the local disk: its root folder, below the shell's "Computer".
    /// </summary>
    public class ShellRoot : IBaseRoot
    {
        public string RootName
        {
            get { return System.IO.Path.GetPathRoot(Environment.CurrentDirectory); }
        }

        public object RootObject
        {
            get { return RootName; }
        }
    }
}
