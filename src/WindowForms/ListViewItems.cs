using BaseFileSystem;

namespace WindowForms
{
    /// <summary>
    /// Row for a file.
    /// </summary>
    public class FileListViewItem : ExplorerListViewItem
    {
        public FileListViewItem(IBaseFolderItem folderItem) : base(folderItem)
        {
        }
    }

    /// <summary>
    /// Row for a folder of the file system (disk folder, bucket or S3 folder).
    /// </summary>
    public class FolderListViewItem : ExplorerListViewItem
    {
        public FolderListViewItem(IBaseFolderItem folderItem) : base(folderItem)
        {
        }
    }

    /// <summary>
    /// Row for a folder outside the file system (for example a drive list or the desktop).
    /// </summary>
    public class SpecialFolderListViewItem : ExplorerListViewItem
    {
        public SpecialFolderListViewItem(IBaseFolderItem folderItem) : base(folderItem)
        {
        }
    }
}
