using System;
using System.Collections;
using System.Threading;
using AmazonFileSystem;
using BaseFileSystem;
using ExecuteWorkScheduleSpace;

namespace ThreadMessagesSpace
{
    /// <summary>
    /// One unit of work of a work sheet: what FileHandling does (Fop), for which operation (Op),
    /// on which item and where. From is the source path and the key of the order's row in the
    /// transfer window; RemoteFolderChanged names the remote folder whose cached listing the order
    /// makes stale ("" for none).
    /// </summary>
    public class Order
    {
        static int keyCount;

        public int id;

        public Operations Op { get; set; }
        public FHOperations Fop { get; set; }
        public bool Status { get; set; }
        /// <summary>The stopper the executor gave the order; -1 until it is dispatched.</summary>
        public int EventStopIndex { get; set; }
        public string Error { get; set; }
        /// <summary>Unique per order: the executor keys its pool by it.</summary>
        public int KeyIndex { get; set; }
        public string From { get; set; }
        public DateTime DtDisplay { get; set; }
        public long Size { get; set; }
        public string DestFolder { get; set; }
        public BucketAndKeyName Buck { get; set; }
        public string LocalFileName { get; set; }
        public int IntTypeSrc { get; set; }
        public string RemoteFolderChanged { get; set; }
        public bool BFolder { get; set; }
        public S3Properties S3p { get; set; }
        public IBaseFolderItem SrcItem { get; set; }
        public SortedList Meta { get; set; }
        public BucketAndKeyName SourceCopy { get; set; }

        public Order()
        {
            KeyIndex = Interlocked.Increment(ref keyCount);
            EventStopIndex = -1;
            Error = "";
            From = "";
            DestFolder = "";
            LocalFileName = "";
            RemoteFolderChanged = "";
            DtDisplay = DateTime.Now;
            Buck = new BucketAndKeyName();
            // Uploads and new folders take the user's global S3 settings.
            S3p = OptionsSpace.Options.S3PropertiesGlobal;
        }

        /// <summary>
        /// The fields every order on a source item takes from it.
        /// </summary>
        protected Order(Operations op, FHOperations fop, IBaseFolderItem src, string destFolder)
            : this()
        {
            Op = op;
            Fop = fop;
            SrcItem = src;
            From = src.Path;
            BFolder = src.IsFolder;
            Size = src.Size;
            DtDisplay = src.ModifyDate;
            IntTypeSrc = src.IntType;
            DestFolder = destFolder;
        }

        /// <summary>
        /// Records the result of the order. The connection counts the bytes as they flow; the
        /// finished file's own count starts again for the next one.
        /// </summary>
        public void OrdTransferStatusInfoChange(bool ok, string error)
        {
            Status = ok;
            Error = error;
            lock (TransferStatusInfo.transferStatusLock)
                TransferStatusInfo.CurrentFileBytes = 0;
        }
    }

    /// <summary>
    /// Upload of one local file into the remote folder destFolder ("/$/bucket/dir/").
    /// </summary>
    public class OrdLocalToRemoteFile : Order
    {
        public OrdLocalToRemoteFile(IBaseFolderItem src, string destFolder)
            : base(Operations.OpLocalToRemote, FHOperations.FHLocalToRemoteFile, src, destFolder)
        {
            Buck = new BucketAndKeyName(PathBuilder.FormFile(destFolder, src.Name, "/"));
            LocalFileName = src.Path;
            RemoteFolderChanged = destFolder;
        }
    }

    /// <summary>
    /// Download of a remote file, or creation of a remote folder's local copy, in the local
    /// folder destFolder.
    /// </summary>
    public class OrdRemoteToLocal : Order
    {
        public OrdRemoteToLocal(IBaseFolderItem src, string destFolder)
            : base(Operations.OpRemoteToLocal,
                src.IsFolder ? FHOperations.FHRemoteToLocalFolder : FHOperations.FHRemoteToLocalFile,
                src, destFolder)
        {
            Buck = new BucketAndKeyName(src.Path);
            LocalFileName = src.IsFolder ? PathBuilder.FormFolder(destFolder, src.Name)
                : PathBuilder.FormFile(destFolder, src.Name);
        }
    }

    /// <summary>
    /// Deletion of a local file or (empty) folder.
    /// </summary>
    public class OrdLocalDelete : Order
    {
        public OrdLocalDelete(IBaseFolderItem src)
            : base(Operations.OpDeleteLocal,
                src.IsFolder ? FHOperations.FHDeleteLocalFolder : FHOperations.FHDeleteLocalFile,
                src, "")
        {
            LocalFileName = src.Path;
        }
    }

    /// <summary>
    /// Deletion of a remote key or folder marker; destFolder is the folder that holds it.
    /// </summary>
    public class OrdDeleteRemote : Order
    {
        public OrdDeleteRemote(IBaseFolderItem src, string destFolder)
            : base(Operations.OpDeleteRemote,
                src.IsFolder ? FHOperations.FHDeleteRemoteFolder : FHOperations.FHDeleteRemoteFile,
                src, destFolder)
        {
            Buck = new BucketAndKeyName(src.Path);
            RemoteFolderChanged = destFolder;
        }
    }

    /// <summary>
    /// A remote operation on one item with the caller's Op and Fop (key and bucket deletes).
    /// </summary>
    public class OrdSimpleRemoteOp : Order
    {
        public OrdSimpleRemoteOp(Operations op, FHOperations fop, IBaseFolderItem item, string destFolder)
            : base(op, fop, item, destFolder)
        {
            Buck = new BucketAndKeyName(item.Path);
            RemoteFolderChanged = destFolder;
        }
    }

    /// <summary>
    /// Writing Options.OptAccessControlList to a remote item.
    /// </summary>
    public class OrdWriteAcl : Order
    {
        public OrdWriteAcl(IBaseFolderItem src, string destFolder)
            : base(Operations.OpWriteAcl, FHOperations.FHWriteAcl, src, destFolder)
        {
            Buck = new BucketAndKeyName(src.Path);
        }
    }

    /// <summary>
    /// Reading the stored modification date of a remote item into the item itself, before a
    /// synchronisation compares dates.
    /// </summary>
    public class OrdSynchFill : Order
    {
        public OrdSynchFill(IBaseFolderItem src, string destFolder)
            : base(Operations.OpSynchFolderFill, FHOperations.FHGetUTC, src, destFolder)
        {
            Buck = new BucketAndKeyName(src.Path);
        }
    }

    /// <summary>
    /// Copy inside S3 from the item's path to destPath, the full destination path.
    /// </summary>
    public class OrdCopy : Order
    {
        public OrdCopy(Operations op, FHOperations fop, IBaseFolderItem src, string destPath)
            : base(op, fop, src, destPath)
        {
            SourceCopy = new BucketAndKeyName(src.Path);
            Buck = new BucketAndKeyName(destPath);
            RemoteFolderChanged = Buck.Parent;
        }
    }

    /// <summary>
    /// Move inside S3: a copy to destPath followed by the deletion of the source.
    /// </summary>
    public class OrdMove : OrdCopy
    {
        public OrdMove(Operations op, FHOperations fop, IBaseFolderItem src, string destPath)
            : base(op, fop, src, destPath)
        {
        }
    }

    /// <summary>
    /// Listing of the remote folder dest ("/$/bucket/dir/") for the remote pane.
    /// </summary>
    public class OrdGrabItems : Order
    {
        public OrdGrabItems(string dest)
        {
            Op = Operations.OpGrabItems;
            Fop = FHOperations.FHListFolder;
            Buck = new BucketAndKeyName(dest);
            BFolder = true;
            From = dest;
            DestFolder = dest;
            IntTypeSrc = Util.Ut.S3;
        }
    }

    /// <summary>
    /// Reading the metadata of the object at path into meta.
    /// </summary>
    public class OrdMetaData : Order
    {
        public OrdMetaData(string path, SortedList meta)
        {
            Op = Operations.OpMetdata;
            Fop = FHOperations.FHMetdata;
            Buck = new BucketAndKeyName(path);
            Meta = meta;
            From = path;
            DestFolder = path;
            IntTypeSrc = Util.Ut.S3;
        }
    }

    /// <summary>
    /// The names of the operations for the transfer window and the logs.
    /// </summary>
    public static class OpEnum
    {
        static readonly string[] ops = {
            "Not Set", "Local To Remote", "Remote To Local", "Synchronisation", "S3 Synch", "Copy",
            "Move", "Remote MkDir", "Remote Delete Key", "Remote Delete Bucket", "Delete Remote",
            "Delete Local", "Write ACL", "Write ACL Dialog", "Change Metadata",
            "Change Metadata Dialog", "Metadata", "Location", "Search", "Grab Items", "Recover",
            "Synch Folder Fill", "DB", "Tool" };

        static readonly string[] fhOps = {
            "Upload File", "Upload Folder", "Download File", "Download Folder", "Delete Local File",
            "Delete Local Folder", "Delete Remote File", "Delete Remote Folder", "Delete Bucket",
            "Make Remote Folder", "Make Remote Folder", "Make Bucket", "List Folder", "Write ACL",
            "Write ACL", "Copy", "Move", "Metadata", "Change Metadata", "Change Metadata",
            "Get Date", "Get Location", "Convert Folders", "Recover Download", "Search" };

        public static string OpsString(Operations op)
        {
            return ops[(int)op];
        }

        public static string FHOpsString(FHOperations fop)
        {
            return fhOps[(int)fop];
        }
    }
}
