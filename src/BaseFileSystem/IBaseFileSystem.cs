using System;
using System.Collections;

namespace BaseFileSystem
{
    /// <summary>
    /// One file or folder of a file system (local disk, S3 or the local database).
    /// </summary>
    public interface IBaseFolderItem
    {
        IBaseFolder GetFolder { get; }
        int IntType { get; }
        bool IsFileSystem { get; }
        bool IsFolder { get; }
        DateTime ModifyDate { get; set; }
        DateTime ModifyDateUtc { get; set; }
        string Name { get; }
        string Path { get; }
        long Size { get; }
        string Type { get; }
    }

    /// <summary>
    /// The items of a folder; enumerates IBaseFolderItem.
    /// </summary>
    public interface IBaseFolderItems : IEnumerable
    {
        int Count { get; }
        void FolderItemsAdd(IBaseFolderItem item);
        IBaseFolderItem Item(object index);
    }

    /// <summary>
    /// A folder that lists its items and knows its parent.
    /// </summary>
    public interface IBaseFolder
    {
        IBaseFolderItems FilteredItems(ArrayList filters, bool incExc);
        IBaseFolderItem FolderItem { get; }
        IBaseFolderItems Items();
        IBaseFolder ParentFolder { get; }
        string Path { get; }
        void S3AllFolderItems(ArrayList entries);
        string Title { get; }
    }

    /// <summary>
    /// The top of a file system: its path and the object the shell builds its top folder from.
    /// </summary>
    public interface IBaseRoot
    {
        string RootName { get; }
        object RootObject { get; }
    }
}
