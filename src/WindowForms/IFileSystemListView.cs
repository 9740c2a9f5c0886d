using System;
using BaseFileSystem;

namespace WindowForms
{
    /// <summary>
    /// What the worker threads, the pipe server and the main window use of a file pane.
    /// </summary>
    public interface IFileSystemListView
    {
        IExplorerListViewItem ParentItem { get; }
        IBaseFolderItem ParentFolderItem { get; }
        string CurrentDir { get; set; }
        IBaseFolderItems FolderItems { get; set; }
        bool DisableControl { get; set; }
        void RefreshView();
        void NewFolderView(string fold, FileSystemListView.FileSystem mkr);
        /// <summary>
        /// Runs method on the pane's UI thread (Control.Invoke).
        /// </summary>
        object Invoke(Delegate method, params object[] args);
    }

    /// <summary>
    /// A pane row that knows the folder item it shows.
    /// </summary>
    public interface IExplorerListViewItem
    {
        IBaseFolderItem FolderItem { get; }
    }

    /// <summary>
    /// Kind of item a pane row shows.
    /// </summary>
    public enum ShellItemType
    {
        SpecialFolder,
        FileSystemFolder,
        File
    }
}
