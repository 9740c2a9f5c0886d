/*
 * Declares what the worker threads and pipe server may use on the main window: its two file panes,
 * the transfer-status window, an Invoke for running a delegate with arguments, and calls that open
 * dialogs or folder views.
 */
using System;
using System.Collections;

using ThreadMessagesSpace;
using WindowForms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The main window as the worker threads and the pipe server see it (implemented by
    /// AmazonS3Transfer).
    /// </summary>
    public interface IAST
    {
        IFileSystemListView LocalFileSystem { get; }
        IFileSystemListView S3RemoteFileSystem { get; }
        /// <summary>
        /// The transfer-status window, whose AddTreeNode and Midway match the InvType requests that
        /// a CMTInvoke message asks the GUI thread to run.
        /// </summary>
        ITransferStatus Tranny { get; }
        object Invoke(Delegate method, params object[] args);
        void CloudFrontMenu();
        void DisplayBtn(ArrayList its);
        SimpleDialogue DlgNewFolderName();
        void ExternalBuckets();
        void LocalNewFolderView(string path);
        void LocalNewFolderViewText(string path);
        void LockControls(bool locks);
        void ReadACL(string itemPath);
        void RemoteNewFolderView(string path);
        string RemoteTreeFolderDialog();
        void TransferStatus_Close();
        void TransferStatus_Load(Operations op);
    }
}
