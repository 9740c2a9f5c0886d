/*
 * Runs a worker loop that takes request messages from its own queue, turns each user operation
 * (upload, download, search, copy, move, delete, ACL or metadata change, synchronisation) into a
 * list of Order objects, and sends the list back through the central thread's queue. It also sends
 * that thread a tree of the folders involved. Ordinary jobs fill workOrderNew through FillOutOrder
 * while walking the selection recursively. Synchronisation instead keys both folder listings
 * relative to their synch roots and sorts them into one-side-only and newer-on-one-side lists.
 * Per-job and synchronisation state lives in instance fields, so a job must start from Initialise
 * or InitArrays. Long walks call CheckAbort, which turns a stop request into a WebException that
 * most jobs catch and end on without sending a reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BaseFileSystem;
using AmazonFileSystem;
using S3Transfer;

using S3Transfer.Forms;
using Shell32FileSystem;
using ThreadMessagesSpace;
using Util;
using OptionsSpace;
using ThreadCentralSpace;
using Debugging;
using Cache;
using Syncher;
using ExecuteWorkScheduleSpace;
using DBSqlSpace;
using com.amazon.s3;
namespace ProduceWorkScheduleSpace
{
    public class ProduceWorkSchedule
    {
        /// <summary>
        /// The synch modes point these at leftOnlyListBFI and rightOnlyListBFI themselves, not at
        /// copies, so every entry added through them lands in those lists; InitArrays clears them
        /// and sets them back to null.
        /// </summary>
        private SortedList<String, BFIContainer> theLeftList = null;
        private SortedList<String, BFIContainer> theRightList = null;
        /// <summary>
        /// Synchronisation lists, keyed by paths relative to the synch folder. rightDirs and
        /// leftDirs hold each side's folders, with the synch root under that side's separator.
        /// rightList holds every remote folder and accepted file until the matching local entries
        /// are taken out of it.
        /// </summary>
        SortedList<String, BFIContainer> rightDirs = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> leftDirs = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> rightList = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> leftOnlyListBFI = new SortedList<String, BFIContainer>();
        /// <summary>
        /// Not filled on its own: NewSynchhroniseOp points it at rightList once every matched key
        /// has been removed from that list.
        /// </summary>
        SortedList<String, BFIContainer> rightOnlyListBFI = null;

        SortedList<String, BFIContainer> leftOnlyListDirs = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> rightOnlyListDirs = new SortedList<String, BFIContainer>();
        /// <summary>
        /// rightToLocalList holds matched files whose remote copy is newer, keyed by the remote
        /// key; localTorightList holds those whose local copy is newer, keyed by the local key;
        /// sameBFI receives folders found on both sides.
        /// </summary>
        SortedList<String, BFIContainer> rightToLocalList = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> localTorightList = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> sameBFI = new SortedList<String, BFIContainer>();
        SortedList<String, BFIContainer> sameDirs = new SortedList<String, BFIContainer>();

        /// <summary>
        /// The current item's key in remote form ('/' separators) and in local form.
        /// ProcessLocalFileItem and ReallyProcessLocalFileItem read these fields instead of taking
        /// parameters, so they have to run right after the loop in NewSynchhroniseOp has set both.
        /// </summary>
        private String rkey;
        private String lkey;
        private String remCurrDir;
        /// <summary>
        /// Length of the current folder path plus the synch folder's name; cutting an item's path
        /// at this index leaves a key that starts at the separator after the synch folder.
        /// </summary>
        private int remLenCurrDir;
        private String locCurrDir;
        private int locLenCurrDir;
        private String remSynchDir;
        private String locSynchDir;
        private String remFullSynchDir;
        private String locFullSynchDir;
        private ThreadMessages queueFO;


        /// <summary>
        /// Separator used in left-side keys. Synchronisation reads it from the local current
        /// folder; NewSynchronisation sets '/' because both of its sides are listed as bucket
        /// paths.
        /// </summary>
        private String locSlash = "\\";
        private char locSlashChar = '\\';
        /// <summary>
        /// True for disk-to-bucket synchronisation. ToLocal, ToRemote and DeleteLocal read it to
        /// choose between transfer or local-delete orders and copy or remote-delete orders.
        /// </summary>
        private bool local = true;

        private ContextPWS ctx;
        /// <summary>
        /// The list CommWithCentral sends back. Once it is assigned from WorkOrder() it is the same
        /// list object as workOrderNew, so clearing either one empties both.
        /// </summary>
        private List<Order> workOrder;
        private WorkSheet workSheet;
        private List<Order> workOrderNew;
        List<Order> dirItems;
        List<String> dirPathItems;
        List<String> dirNotRequired;
        /// <summary>
        /// Holds the destination folder's path for IterateThruUseSelection, which gives it to every
        /// top-level selected item.
        /// </summary>
        public String SaveDestFolderPath;
        public String DestFolderPath;

        /// <summary>
        /// Call counter for LetDisplayUpdate; it is not reset between jobs.
        /// </summary>
        private long count = 0L;
        /// <summary>
        /// Set by Copy or Move before CopyCommon runs; FillOutOrder passes them to the OrdCopy or
        /// OrdMove it builds.
        /// </summary>
        private Operations copyop;
        private FHOperations copyfop;

        
        Debugging.Bug dbg = new Bug();
        CentralCommMsg pwsm;
        /// <summary>
        /// Keeps the central object for its reply queue and stop events, and creates the queue this
        /// worker reads; other threads post to it through QueueFO.
        /// </summary>
        public ProduceWorkSchedule(ThreadCentralSpace.ThreadCentral _tc)
        {
            tc = _tc;

            queueFO = new ThreadMessages();

        }
        /// <summary>
        /// Completion event of the previous message, captured before pwsm is replaced, so an Abort
        /// reply carries the event of the message handled before it.
        /// </summary>
        AutoResetEvent are;
        /// <summary>
        /// Runs without end on the worker thread. Each pass drops the previous job's state, takes
        /// the next message from queueFO and acts on its WsType.
        /// </summary>
        public void ProduceWorkScheduleStart()
        {
 
            while (true)
            {
                ctx = null;
                workSheet = null;
                workOrder = null;
                workOrderNew = null;
                dirItems = null;
                dirPathItems = null;
                dirNotRequired = null;
                are = pwsm == null ? null : pwsm.procAre;
                pwsm = null;
                // WorkSheet may be null; workOrder then stays null until the job assigns it.
                pwsm = (CentralCommMsg)queueFO.Consume();
                workSheet = pwsm.WorkSheet;
                if (pwsm.WorkSheet != null)
                    workOrder = pwsm.WorkSheet.workOrder;
                ctx = pwsm.Ctx;
                // Fresh lists for each message, so Initialise, which only clears them, has
                // non-null lists to work on.
                workOrderNew = new List<Order>();
                dirItems = new List<Order>();
                dirPathItems = new List<string>();
                dirNotRequired = new List<string>();

                switch (pwsm.WsType)
                {
                    case WSType.ProduceWorkSheet:
                        OperationStart();
                        continue;
                    // An Abort acknowledges a pending stop request through PWSEventThreadStopped,
                    // then reports PWSAborted to the central queue with the earlier message's
                    // event.
                    case WSType.Abort:
                        if (tc.PWSEventStopThread.WaitOne(0, true))
                        {
                            tc.PWSEventThreadStopped.Set();
                        }
                        CentralCommMsg pwsmAbort = new CentralCommMsg(
                            CMType.PWSAborted);
                        pwsmAbort.procAre = are;
                        tc.QueueMC.Produce(pwsmAbort);
                        continue;

                    // A cache fill asked for directly. The folder is refreshed, work-sheet round
                    // trip included, and the outcome is written into the same message before its
                    // own event wakes the sender. An input that is not an S3Folder fails the cast
                    // and is reported with Status false.
                    case WSType.FillCache:
                        try
                        {
                            S3Folder rfoldFC = (S3Folder)pwsm.input;
                            FillCache(rfoldFC, true, true);
                            pwsm.Status = true;
                        }
                        catch (Exception e)
                        {
                            pwsm.Status = false;
                            pwsm.StatusMessage = e.Message;
                        }
                        pwsm.procAre.Set();
                        continue;
                    
                    // Other message types are ignored and the loop waits for the next one.
                    default:
                        continue;
                }
            }
        }


        /// <summary>
        /// Picks the job builder from ctx.Op. An operation with no case here does nothing and sends
        /// no reply. An exception a job lets escape is reported as a failed sheet, except a thread
        /// abort, which ends the job with no reply.
        /// </summary>
        public void OperationStart()
        {
            try
            {
                switch (ctx.Op)
                {
                    

                    case Operations.OpLocalToRemote:
                        LocalToRemoteStart();
                        break;
                    case Operations.OpRemoteToLocal:
                        RemoteToLocalStart();
                        break;
                    case Operations.OpSearch:
                        Search();
                        break;
                    case Operations.OpDeleteLocal:
                        LocalDelete();
                        break;
                    case Operations.OpRemoteDeleteBucket:
                        RemoteDeleteBucket();
                        break;
                    case Operations.OpRemoteDeleteKey:
                        RemoteDeleteKey();
                        break;
                    case Operations.OpWriteAcl:
                    case Operations.OpDlgWriteAcl:
                        WriteACL();
                        break;
                    case Operations.OpSynchronisation:
                        Synchronisation();
                        break;
                    case Operations.OpCopy:
                        Copy();
                        break;
                    case Operations.OpMove:
                        Move();
                        break;
                    case Operations.OpSynch:
                        Synch();
                        break;
                    case Operations.OpChangeMetdata:
                    case Operations.OpDlgChangeMetdata:
                        ChangeMetadata();
                        break;

                }
                CheckAbort();
            }
            catch (ThreadAbortException ex)
            {
                String stt = ex.Message;
            }
            catch (Exception ex)
            {
                String stt = ex.Message;
                CommWithCentral(false);
            }
        }

        /// <summary>
        /// Turns the request message itself into the reply. It keeps the sender's fields, switches
        /// the type to WorkSheetProduced, and carries the current workOrder and the status. On
        /// failure a message box is shown first through MyMessageBox. pwsm.WorkSheet has to be
        /// non-null here.
        /// </summary>
        private void CommWithCentral(bool bstatus)
        {
            if (!bstatus)
                MyMessageBox.Show("PSW: Operation Failed to Evaluate WorkOrder", "Operation Failed", System.Windows.Forms.MessageBoxButtons.OK);

               pwsm.SetType( CMType.WorkSheetProduced);
            pwsm.WorkSheet.workOrder = workOrder;
            pwsm.Status = bstatus;
            tc.QueueMC.Produce(pwsm);
        }



        /// <summary>
        /// Builds upload orders for the selection, aimed at the remote file system's parent folder
        /// item, through IterateThruUseSelection, then replies with the resulting list.
        /// </summary>
        public void LocalToRemoteStart()
        {

            String remoteBucketPath = ctx.S3RemoteFileSystem.ParentItem.FolderItem.Path;
            IBaseFolder remoteBucket = ctx.S3RemoteFileSystem.ParentFolderItem.GetFolder;
            try
            {
                // Totals start at zero for this job; FillOutOrder adds each item's size as its
                // order is built.
                TransferStatsInit();

                Initialise();

                ProduceWorkorderAndTree lcp = new ProduceWorkorderAndTree(Operations.OpLocalToRemote);
                lcp.errorcode = "ok";

                if (!(IterateThruUseSelection(ctx.SelectedItems,
                    ctx.S3RemoteFileSystem.ParentItem.FolderItem, lcp)))
                {
                    CommWithCentral(false);
                    return;
                }

                workOrder = WorkOrder();
                CommWithCentral(true);
                return;

            }
            catch (System.Net.WebException webex)
            {
                // A user stop (the message CheckAbort throws) or a cancelled request ends the job
                // quietly with no reply; any other web error is logged and falls through to the
                // failure reply.
                if ("User Requested Abort" == webex.Message)
                    return;
                if ("The request was aborted: The request was canceled." == webex.Message)
                    return;
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            CommWithCentral(false);


        }

        /// <summary>
        /// Same flow as LocalToRemoteStart, with the local file system's parent folder as the
        /// destination and download orders.
        /// </summary>
        public void RemoteToLocalStart()
        {
            String localBucketPath = ctx.LocalFileSystem.ParentFolderItem.Path;
            IBaseFolder remoteBucket = ctx.S3RemoteFileSystem.ParentFolderItem.GetFolder;

            try
            {
                TransferStatsInit();

                Initialise();

                ProduceWorkorderAndTree lcp = new ProduceWorkorderAndTree(Operations.OpRemoteToLocal);
                lcp.errorcode = "ok";

                if (!(IterateThruUseSelection(ctx.SelectedItems,
                    ctx.LocalFileSystem.ParentItem.FolderItem, lcp)))
                {
                    CommWithCentral(false);
                    return;
                }
                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                    return;
                if ("The request was aborted: The request was canceled." == webex.Message)
                    return;
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            CommWithCentral(false);

        }

        /// <summary>
        /// Same walk as RemoteToLocalStart; FillOutOrder builds the same download order but
        /// relabels its operation codes as a search.
        /// </summary>
        public void Search()
        {
            String localBucketPath = ctx.LocalFileSystem.ParentFolderItem.Path;
            IBaseFolder remoteBucket = ctx.S3RemoteFileSystem.ParentFolderItem.GetFolder;

            try
            {
                TransferStatsInit();

                Initialise();

                ProduceWorkorderAndTree lcp = new ProduceWorkorderAndTree(Operations.OpSearch);
                lcp.errorcode = "ok";

                if (!(IterateThruUseSelection(ctx.SelectedItems,
                    ctx.LocalFileSystem.ParentItem.FolderItem, lcp)))
                {
                    CommWithCentral(false);
                    return;
                }
                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                    return;
                if ("The request was aborted: The request was canceled." == webex.Message)
                    return;
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            CommWithCentral(false);

        }

        /// <summary>
        /// Zeroes the shared byte totals; NumberFiles is left alone because FillOutOrder overwrites
        /// it from the list length.
        /// </summary>
        public void TransferStatsInit()
        {
            TransferStatusInfo.TotalSumBytes = 0L;
            TransferStatusInfo.CurrentTotalBytes = 0L;
        }


        // create workorder from UserSelected
        // Item  is folder or file
        public void WriteACL()
        {
            // Both ACL operation codes build their sheet under OpWriteAcl, and FillOutOrder makes
            // an OrdWriteAcl for every item walked, with an empty destination folder.
            TransferStatsInit();
            try
            {
                Initialise();
                FillOutWorkOrder(Operations.OpWriteAcl, ctx.SelectedItems, "");
                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                    return;
                if ("The request was aborted: The request was canceled." == webex.Message)
                    return;
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            CommWithCentral(false);
        }

        public void Copy()
        {
            // Copy and Move differ only in the operation pair they store for CopyCommon and
            // FillOutOrder.
            copyop = Operations.OpCopy;
            copyfop = FHOperations.FHCopy;
            CopyCommon();
        }

        public void Move()
        {
            copyop = Operations.OpMove;
            copyfop = FHOperations.FHMove;
            CopyCommon();
        }

        public void Synch()
        {
            // OpSynch runs the bucket-path synchronisation; OpSynchronisation goes to
            // Synchronisation instead.
            NewSynchronisation();
        }

        public void ChangeMetadata()
        {
            // Walks the selection into OrdChangeMetaData orders. Each order takes the add, remove,
            // change and remove-standard sets from the static ChangeMetaDataClass as they stand
            // when it is built.
            TransferStatsInit();
            try
            {
                Initialise();
                FillOutWorkOrder(Operations.OpChangeMetdata, ctx.SelectedItems,
                    ctx.S3RemoteFileSystem.CurrentDir);
                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                    return;
                if ("The request was aborted: The request was canceled." == webex.Message)
                    return;
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            CommWithCentral(false);

        }

        // only called by ProduceWorkorder thread

        public void CopyCommon()
        {
            TransferStatsInit();
            try
            {
                Initialise();

                // FillOutOrder appends names to this path directly, so ctx.RemoteDir is expected
                // to be empty or to end in '/'. Example: bucket b and RemoteDir 'docs/' give
                // '/$/b/docs/'.
                String baseremoteFolderPath = "/$/" + ctx.RemoteBucket + "/" + ctx.RemoteDir;
                FillOutWorkOrder(copyop, ctx.SelectedItems, baseremoteFolderPath);

                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                    return;
                if ("The request was aborted: The request was canceled." == webex.Message)
                    return;
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception ex)
            {
                String err = ex.Message;
            }
            CommWithCentral(false);

        }


        /// <summary>
        /// Appends one OrdSimpleRemoteOp per item straight to workOrder, bypassing FillOutOrder. A
        /// file gives one order with fileOp. A folder gives one order for each entry FillCache
        /// lists under it, each entry choosing folderOp or fileOp. The totals and NumberFiles count
        /// every order.
        /// </summary>
        public void FlatFill(IBaseFolderItem item, Operations op, FHOperations fileOp, FHOperations folderOp)  // for aws cp and delete of cache
        {

            ArrayList items = new ArrayList();

            if (item.IsFolder)
                items = FillCache(item.GetFolder, false, true);
            else
                items.Add(item);

            foreach (IBaseFolderItem item1 in items)
            {
                Order ord = new OrdSimpleRemoteOp(op, item1.IsFolder ? folderOp : fileOp, item1, "");
                workOrder.Add(ord);
                lock (TransferStatusInfo.transferStatusLock)
                {
                    TransferStatusInfo.TotalSumBytes += ord.Size;
                    TransferStatusInfo.NumberFiles++;

                }

            }
        }

        /// <summary>
        /// Refreshes the cache for rfold and returns the items S3AllFolderItems collects. With
        /// UTCNeeded it also sends the central queue a one-folder OpSynchFolderFill sheet, typed
        /// WorkSheetProducedDB when extAct is false. It then polls every 100 ms, checking for a
        /// stop each time, until synchItemsAutoEvent is set.
        /// </summary>
        public ArrayList FillCache(IBaseFolder rfold, bool UTCNeeded, bool extAct)  // for aws cp and delete of cache
        {

            ArrayList items = new ArrayList();
            CacheItems.TrimCacheRecursive(rfold.Path);

            rfold.S3AllFolderItems(items);
            if (UTCNeeded)
            {
                // Initialise and FillOutWorkOrder reuse the job's workOrderNew, so this replaces
                // anything the caller had built there; FillCacheForSynchronise calls it before the
                // synchronisation lists are built.
                Initialise();
                ArrayList bfis = new ArrayList();
                bfis.Add(rfold.FolderItem);
                FillOutWorkOrder(Operations.OpSynchFolderFill, bfis, rfold.Path);

                workOrder = WorkOrder();

                if (synchItemsAutoEvent == null)
                    synchItemsAutoEvent = new AutoResetEvent(false);
                synchItemsAutoEvent.Reset();

                WorkSheet workSheet = new WorkSheet(Operations.OpSynchFolderFill, workOrder);
                CentralCommMsg cm = new CentralCommMsg(extAct?
                     CMType.WorkSheetProduced: CMType.WorkSheetProducedDB,
                    workSheet);
                    cm.procAre = synchItemsAutoEvent;
                cm.Status = true;
                tc.QueueMC.Produce(cm);

                for (; ; )
                {
                    if (synchItemsAutoEvent.WaitOne(100, false))
                    {
                        // workOrder is the same list the sent WorkSheet holds, so it is emptied
                        // only once the event has been set.
                        workOrder.Clear();
                        break;
                    }
                    CheckAbort();
                }

            }
            return items;

        }
        /// <summary>
        /// Takes only selected entries that parse to a bucket with no key. For the first one, it
        /// builds orders deleting everything inside, then the bucket delete, and replies right
        /// after that bucket. When no entry qualifies, the reply is a failure.
        /// </summary>
        public void RemoteDeleteBucket()
        {

            try
            {
                foreach (IBaseFolderItem bfi in ctx.SelectedItems)
                {
                    BucketAndKeyName bakl = new BucketAndKeyName(bfi.Path);
                    String bucketToBeDeleted = bakl.BucketName;
                    if (bucketToBeDeleted == "/" || bakl.KeyName != "") 
                        continue;
                    RemoteDeleteAllKeys(bucketToBeDeleted);
                    
                    Order ord = new OrdSimpleRemoteOp(Operations.OpRemoteDeleteBucket,
                        FHOperations.FHRemoteDeleteBucket, bfi, "");
                     // Records '/$/' as the remote folder this order changes.
                     ord.RemoteFolderChanged = "/$/";
                    workOrder.Add(ord);
                    CommWithCentral(true);
                    return;
                   
                }

            }
            catch (System.Net.WebException webex)
            {
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            CommWithCentral(false);
        }

        /// <summary>
        /// Empties workOrder and fills it, through FlatFill, with delete orders for everything
        /// under the bucket. A bucket with no top-level items still goes through FlatFill with its
        /// own folder item.
        /// </summary>
        public void RemoteDeleteAllKeys(String bucket)
        {

            S3Folder rfold = new S3Folder(new BucketAndKeyName("/$/" + bucket + "/"));
            IBaseFolderItems items = rfold.Items();
            workOrder.Clear();
            if (items.Count > 0)
            {
                foreach (IBaseFolderItem item in items)
                {
                    FlatFill(item, ctx.Op, FHOperations.FHDeleteRemoteFile, FHOperations.FHDeleteRemoteFolder);
                }

            }
            else
            {

                FlatFill(rfold.FolderItem, ctx.Op, FHOperations.FHDeleteRemoteFile, FHOperations.FHDeleteRemoteFolder);
            }

        }

        /// <summary>
        /// The 'Nothing Selected' exception is not a WebException, so it reaches OperationStart's
        /// general catch and becomes a failure reply there.
        /// </summary>
        public void RemoteDeleteKey()
        {
            try
            {
                TransferStatsInit();
                Initialise();
                workOrder.Clear();
                if (ctx.SelectedItems.Count == 0)
                    throw new Exception("Nothing Selected");
                IBaseFolderItem testItem = (IBaseFolderItem)ctx.SelectedItems[0];
                // The first selected item's folder path serves as the destination for every delete
                // order.
                String currentDir = testItem.GetFolder.Path;
                DeleteFillOutWorkOrder(Operations.OpDeleteRemote,
                    ctx.SelectedItems, currentDir);
                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            CommWithCentral(false);
        }

        /// <summary>
        /// The selected items have to be shell items, since DeleteFillOutWorkOrder casts them. Each
        /// becomes an OrdLocalDelete, with parents listed before their contents.
        /// </summary>
        public void LocalDelete()
        {
            try
            {

                TransferStatsInit();
                Initialise();
                DeleteFillOutWorkOrder(Operations.OpDeleteLocal,
                    ctx.SelectedItems, "");
                workOrder = WorkOrder();
                CommWithCentral(true);
                return;
            }
            catch (System.Net.WebException webex)
            {
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            CommWithCentral(false);

        }


        /// <summary>
        /// Clears the per-job lists created in ProduceWorkScheduleStart. They must be non-null, so
        /// this only works while a message is being handled.
        /// </summary>
        public void Initialise()
        {

            workOrderNew.Clear();
            dirItems.Clear();
            dirNotRequired.Clear();
            dirPathItems.Clear();

        }


        /// <summary>
        /// Builds the single Order for src according to op. For operations listed without a builder
        /// it returns null, and callers drop that. It first adds src.Size to the shared total and
        /// sets NumberFiles to the list length plus the order being built.
        /// </summary>
        public Order FillOutOrder(Operations op, IBaseFolderItem src, String destFolder)
        {

            Order destOrder = null;
            try
            {

                lock (TransferStatusInfo.transferStatusLock)
                {
                    TransferStatusInfo.TotalSumBytes += src.Size;
                    TransferStatusInfo.NumberFiles = workOrderNew.Count + 1;
                }

                switch (op)
                {
                    case Operations.OpLocalToRemote:
                        if (src.IsFolder)
                        {
                            // Uploading a folder becomes a remote make-dir whose key is the
                            // destination key plus the folder name, joined with '/'.
                            BucketAndKeyName bakn = new BucketAndKeyName(destFolder);
                            String childf = PathBuilder.FormFolder(bakn.KeyName, src.Name, "/");
                            destOrder = new OrdRemoteMkDir(bakn.BucketName, childf, destFolder, src);
                        }
                        else
                        {
                            destOrder = new OrdLocalToRemoteFile(src, destFolder);

                        }

                        break;
                    case Operations.OpSearch:
                        destOrder = new OrdRemoteToLocal(src, destFolder);
                        destOrder.Op = Operations.OpSearch;
                        destOrder.Fop = FHOperations.FHSearch;
                        break;
                    case Operations.OpRemoteToLocal:
                        destOrder = new OrdRemoteToLocal(src, destFolder);
                        break;
                    case Operations.OpDeleteLocal:
                        destOrder = new OrdLocalDelete(src);
                        break;
                    case Operations.OpDeleteRemote:
                        destOrder = new OrdDeleteRemote(src, destFolder);
                        break;
                    case Operations.OpWriteAcl:
                    case Operations.OpDlgWriteAcl:
                        destOrder = new OrdWriteAcl(src, destFolder);
                        break;
                    case Operations.OpSynchFolderFill:
                        destOrder = new OrdSynchFill(src, destFolder);
                        break;
                    case Operations.OpCopy:

                        // Names are appended to destFolder as they stand, so it must already end
                        // in '/'. A file takes ctx.RemoteFile as its new name when one is set.
                        // Example: destFolder '/$/b/docs/' and file 'a.txt' give
                        // '/$/b/docs/a.txt', or '/$/b/docs/c.txt' with RemoteFile 'c.txt'; folder
                        // 'pics' gives '/$/b/docs/pics/'.
                        String destPathCopy = "";
                        if (src.IsFolder)
                        {
                            destPathCopy = destFolder + src.Name + "/";
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(ctx.RemoteFile))
                                destPathCopy = destFolder + src.Name;
                            else
                                destPathCopy = destFolder + ctx.RemoteFile;

                        }

                        destOrder = new OrdCopy(copyop, copyfop, src, destPathCopy);
                        break;

                    // Same path rule as the copy case, ending in an OrdMove.
                    case Operations.OpMove:
                        String destPathMove = "";
                        if (src.IsFolder)
                        {
                            destPathMove = destFolder + src.Name + "/";
                        }
                        else if (String.IsNullOrEmpty(ctx.RemoteFile))
                            destPathMove = destFolder + src.Name;
                        else
                            destPathMove = destFolder + ctx.RemoteFile;

                        destOrder = new OrdMove(copyop, copyfop, src, destPathMove);
                        break;
                    case Operations.OpChangeMetdata:
                        destOrder = new OrdChangeMetaData(src.Path, src.Size,
                            ChangeMetaDataClass.AddMeta, ChangeMetaDataClass.RemMeta,
                            ChangeMetaDataClass.ChangeMeta, ChangeMetaDataClass.RemStandardMeta);
                        break;

                    // These operations have no per-item order here, so destOrder stays null.
                    case Operations.OpRemoteDeleteBucket:
                        break;
                    case Operations.OpRemoteDeleteKey:
                        break;
                    case Operations.OpRemoteMkDir:
                        break;
                    case Operations.OpSynchronisation:
                        break;
                    case Operations.OpGrabItems:
                        break;
                    case Operations.OpRecover:
                        break;
                    case Operations.OpSynch:
                        break;
                    case Operations.OpDlgChangeMetdata:
                        break;
                    case Operations.OpMetdata:
                        break;
                }

                // Spaces out long walks; see LetDisplayUpdate.
                LetDisplayUpdate();
            }
            catch (Exception ex)
            {
                String st = ex.Message;
                // The job's own catch reports it as failed; the item is not left out unseen.
                throw;
            }
            return destOrder;
        }

        /// <summary>
        /// A null order is skipped, so NumberFiles ends equal to the number of orders actually
        /// kept.
        /// </summary>
        public void AddToWorkOrder(Operations op, IBaseFolderItem srcItem, String destFolderPath)
        {


            Order ord = FillOutOrder(op, srcItem, destFolderPath);
            if (ord == null)
                return;
            workOrderNew.Add(ord);
            TransferStatusInfo.NumberFiles = workOrderNew.Count;
            return;

        }

        /// <summary>
        /// Every node starts fully checked, with the display name as its text and the item path as
        /// its tag.
        /// </summary>
        public ThreeStateTreeNode NewTreeNode(String name, String path)
        {
            ThreeStateTreeNode tn = null;
            tn = new ThreeStateTreeNode();
            tn.Checked = true;
            tn.ThreeStateChecked = ThreeState.Checked;
            tn.Text = name;
            tn.Tag = path;
            return tn;
        }

        /// <summary>
        /// Returns the folder's node and, through the ref argument, the destination path extended
        /// by the folder's name for its children.
        /// </summary>
        public ThreeStateTreeNode FolderNewTree(IBaseFolderItem it, ref String itemDestFolderPath)
        {

            ThreeStateTreeNode tn = NewTreeNode(it.Name, it.Path);
            itemDestFolderPath = PathBuilder.FormFolder(itemDestFolderPath, it.Name);
            return tn;
        }

        /// <summary>
        /// Stores the error text and returns false, so a caller can return its result directly.
        /// </summary>
        private bool SetError(ProduceWorkorderAndTree lcp, String error)
        {
            lcp.errorcode = error;
            return false;
        }

        // destination item is folder
        public bool IterateThruUseSelection(System.Collections.ArrayList userSelectedItems,
            IBaseFolderItem destItem, ProduceWorkorderAndTree lcp)
        {

            // Adds orders to workOrderNew and folder nodes under a 'root' node, then hands the
            // tree and dirNotRequired to the central thread and waits for it. Returns false only
            // when a recursive call or ChkAddWorkOrder reports failure.
            ThreeStateTreeNode tn = NewTreeNode("root", "/");

            SaveDestFolderPath = destItem.Path;
            destItem = null;

            foreach (IBaseFolderItem bfi in userSelectedItems)
            {

                int cnt = 0;
                IBaseFolderItem srcItem = destItem;
                if (bfi.IsFolder)
                {
                    // A folder is taken only if it is a file-system item and its path passes
                    // Ut.CheckBaddies; any other folder is skipped silently.
                    if (!(bfi.IsFileSystem && Ut.CheckBaddies(bfi.Path)))
                        continue;
                    if (bfi.IntType == Ut.S3)
                    {
                        // An S3 folder's cache is refreshed before it is walked; the false
                        // argument skips the work-sheet round trip.
                        FillCache(bfi.GetFolder, false, true);
                    }

                    if (!RecIterateThruFolders(bfi, ref srcItem, lcp, this.SaveDestFolderPath, tn, ref cnt))
                        return false;
                }
                else
                {
                    // A file goes in only when Ut.FilterFile accepts its name; every top-level
                    // item shares the same destination folder.
                    if (Ut.FilterFile(bfi.Name))
                        if (!ChkAddWorkOrder(bfi, ref srcItem, this.SaveDestFolderPath, lcp))
                            return false;
                }


            }
            ASTTrannyAddTreeNode(tn, dirNotRequired);

            return true;


        }

        // this bfi item is folder
        public bool RecIterateThruFolders(IBaseFolderItem srcItem, 
                    ref IBaseFolderItem _destItem,
                    ProduceWorkorderAndTree lcp,
                    String destFolderPath, ThreeStateTreeNode tn, ref int cnt)
        {
            // Adds the folder's own order first, then its files, then recurses into subfolders,
            // since Reorganise puts files ahead; children are filtered by Options.Filters. cnt
            // belongs to the parent and is raised once this folder is kept.
            BaseFileSystem.IBaseFolder rfold = srcItem.GetFolder;
            ArrayList folderInorderItems = Reorganise(rfold.FilteredItems(Options.Filters, Options.IncOrExc));
          
            if (!ChkAddWorkOrder(srcItem, ref _destItem, destFolderPath, lcp))
                return false;

            // From here destFolderPath names this folder inside the destination, and each child
            // receives it.
            ThreeStateTreeNode tn1 = FolderNewTree(srcItem, ref destFolderPath);
            int cn1 = 0;
            foreach (BaseFileSystem.IBaseFolderItem bfi2 in folderInorderItems)
            {
                IBaseFolderItem _destItem1 = _destItem;
                String destPath1 = destFolderPath;
                if (bfi2.IsFolder)
                {
                    if (!Ut.CheckBaddies(bfi2.Path))
                        continue;
                    CheckAbort();
                    if (!RecIterateThruFolders(bfi2, ref _destItem1, lcp, destPath1, tn1, ref cn1))
                        return false;

                }
                else
                {
                    if (!ChkAddWorkOrder(bfi2, ref _destItem, destFolderPath, lcp))
                        return false;
                    cn1++;
                }
            }
            // With EmptyFolderOp, a folder that got no files and no kept subfolders drops its own
            // order. That order is the last in the list, because every subfolder removed below it
            // already popped its own. Example: A holding only an empty B adds A then B; B's count
            // is 0, so B is popped; A's count stays 0, so A is popped and no node is added.
            if (Options.EmptyFolderOp && cn1 == 0)
            {
                workOrderNew.RemoveAt(workOrderNew.Count - 1);
            }
            else
            {
                tn.Nodes.Add(tn1);
                cnt++;
            }
            lcp.lpath = lcp.rpath = null;
            return true;
        }
        
        /// <summary>
        /// Central object: its QueueMC carries every reply, and PWSEventStopThread with
        /// PWSEventThreadStopped form the stop handshake used by CheckAbort.
        /// </summary>
        private ThreadCentral tc;
        /// <summary>
        /// Created by FillCache the first time it is needed and reset before each sheet it sends;
        /// FillCache then waits on it.
        /// </summary>
        private AutoResetEvent synchItemsAutoEvent;
        /// <summary>
        /// Adds through AddToWorkOrder with the walk's operation and returns true; destItem is
        /// passed along untouched.
        /// </summary>
        public bool ChkAddWorkOrder(IBaseFolderItem srcItem, ref IBaseFolderItem destItem,
            String destFolderPath,
            ProduceWorkorderAndTree lcp)
        {

            AddToWorkOrder(lcp.operation, srcItem, destFolderPath);
            return true;

        }


        /// <summary>
        /// Linear search by name, ignoring case under the current culture; returns the first match
        /// or null.
        /// </summary>
        public IBaseFolderItem FindInItems(ArrayList bfi, String interest)
        {

            IEnumerator myEnumerator = bfi.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                IBaseFolderItem item = (IBaseFolderItem)myEnumerator.Current;
                if (interest.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase))
                    return item;
            }
            return null;
        }


        /// <summary>
        /// Returns a new list with all files followed by all folders, each group in the order
        /// given; the empty-folder rule in RecIterateThruFolders depends on folders coming last.
        /// </summary>
        private ArrayList Reorganise(IBaseFolderItems items)
        {
            ArrayList files = new ArrayList();
            ArrayList folders = new ArrayList();
            ArrayList refinedList = new ArrayList();

            foreach (IBaseFolderItem item in items)
            {
                if (item.IsFolder) folders.Add(item);
                else files.Add(item);
            }
            foreach (IBaseFolderItem item in files)
            {
                refinedList.Add(item);
            }
            foreach (IBaseFolderItem item in folders)
            {
                refinedList.Add(item);
            }
            return refinedList;
        }


        /// <summary>
        /// Delete counterpart of FillOutWorkOrder: it wraps the selection in a folder-items
        /// collection, recurses with RecDeleteFillOutWorkOrder, and sends the tree unless op is
        /// OpSynchFolderFill.
        /// </summary>
        public void DeleteFillOutWorkOrder(Operations op,
            System.Collections.ArrayList srcItems, String destFolder)
        {

            workOrderNew.Clear();

            ThreeStateTreeNode tnRoot = NewTreeNode("root", "/");

            int cnt = 0;
            IBaseFolderItems itemsIn = null;
            if (op == Operations.OpDeleteLocal)
            {

                ArrayList ims = new ArrayList();
                // For a local delete each shell item is swapped for its folder item before
                // wrapping.
                foreach (ShellFolderItem fi in srcItems)
                {
                    ims.Add(fi.GetFolderItem());
                }
                ShellFolderItems items = new ShellFolderItems(ims);
                itemsIn = items;
            }
            else
            {

                // An empty selection returns before any tree is sent. The collection type comes
                // from the first item, and every selected item is added to a collection of that
                // type.
                if (srcItems.Count == 0)
                    return;
                IBaseFolderItem bfi = (IBaseFolderItem)srcItems[0];
                IBaseFolderItems testitems = ConstructFileSystem.ConstructFolderItems(bfi.IntType);
                foreach (IBaseFolderItem b in srcItems)
                {
                    testitems.FolderItemsAdd(b);
                }
                itemsIn = testitems;
            }
            
            RecDeleteFillOutWorkOrder(tnRoot, op, itemsIn, destFolder, ref cnt);
            if (op != Operations.OpSynchFolderFill)
            {
                ASTTrannyAddTreeNode(tnRoot, dirNotRequired);

            }
        }

        private void ASTTrannyAddTreeNode(ThreeStateTreeNode tnRoot, List<String> dirNotRequired)
        {
            // Posts the tree message to the central queue and blocks until that message's event is
            // set.
            CentralCommMsg pm = new CentralCommMsg(tnRoot, dirNotRequired);
            tc.QueueMC.ProduceAndWait(pm, pm.procAre);
        }

        private void ASTMidway(String str)
        {

                // Sends a midway message carrying str the same way and waits for it.
                CentralCommMsg pm = new CentralCommMsg(InvType.InvMidway, 
                    str);
                tc.QueueMC.ProduceAndWait(pm, pm.procAre);

        }

        // recurze through local shell folder item or through remote cache tree;
        // using operation and destination folder as fillout utility

        public void RecDeleteFillOutWorkOrder(ThreeStateTreeNode tn,
            Operations op, IBaseFolderItems srcItems, String destFolder, ref int leftcnt)
        {
            // A folder's order is added before its contents, so a kept folder delete comes ahead
            // of the deletes inside it. Contents come from Items() unfiltered, and only files are
            // tested by Ut.FilterFile. A null order ends the whole current level, not just that
            // item.
            foreach (IBaseFolderItem srcItem in srcItems)
            {

                if (srcItem.IsFolder)
                {
                    Order ord = FillOutOrder(op, srcItem, destFolder);
                    if (ord == null)
                        return;
                    workOrderNew.Add(ord);
                    
                    IBaseFolder rfold = srcItem.GetFolder;
                    IBaseFolderItems items = rfold.Items();

                    ThreeStateTreeNode tn1 = NewTreeNode(srcItem.Name, srcItem.Path);
                    int cnt = 0;

                    CheckAbort();
                    RecDeleteFillOutWorkOrder(tn1, op, items, PathBuilder.FormFolder(destFolder, srcItem.Name), ref cnt);
                    if (cnt > 0)
                    {
                        // If anything inside the folder was counted (a filtered-out file, or a
                        // subfolder whose own delete was dropped), the folder's delete order is
                        // taken back off. The parent then counts it, so no ancestor of a kept item
                        // is deleted either. The orders of its other contents stay.
                        workOrderNew.Remove(ord);
                        leftcnt++;
                    }
                    tn.Nodes.Add(tn1);
                }
                else
                {
                    // A rejected file stays, so it counts against its folder. Example: folder D
                    // holding a.txt, which the filter accepts, and b.log, which it rejects, yields
                    // orders D and a.txt; b.log makes D's count 1, so D's order is taken out and
                    // the parent's count rises.
                    if (!Ut.FilterFile(srcItem.Name))
                    {
                        leftcnt++;
                        continue;
                    }

                    Order ord = FillOutOrder(op, srcItem, destFolder);
                    if (ord == null)
                        return;
                    workOrderNew.Add(ord);


                }
            }
        }


        // recurze through local shell folder item or through remote cache tree;
        public void FillOutWorkOrder(Operations op,
            System.Collections.ArrayList srcItems, String destFolder)
        {

            // Starts from an empty workOrderNew, then wraps the selection the same way as
            // DeleteFillOutWorkOrder.
            workOrderNew.Clear();

            ThreeStateTreeNode tnRoot = NewTreeNode("root", "/");

            int cnt = 0;
            IBaseFolderItems itemsIn = null;
            if (op == Operations.OpDeleteLocal)
            {

                ArrayList ims = new ArrayList();
                foreach (ShellFolderItem fi in srcItems)
                {
                    ims.Add(fi.GetFolderItem());
                }
                ShellFolderItems items = new ShellFolderItems(ims);
                itemsIn = items;
            }
            else
            {

                if (srcItems.Count == 0)
                    return;
                IBaseFolderItem bfi = (IBaseFolderItem)srcItems[0];
                IBaseFolderItems testitems = ConstructFileSystem.ConstructFolderItems(bfi.IntType);
                foreach (IBaseFolderItem b in srcItems)
                {
                    testitems.FolderItemsAdd(b);
                }
                itemsIn = testitems;
            }
            RecFillOutWorkOrder(tnRoot, op, itemsIn, destFolder, ref cnt);
            // FillCache's own fill passes OpSynchFolderFill, so no tree is sent for it.
            if (op != Operations.OpSynchFolderFill)
            {
                ASTTrannyAddTreeNode(tnRoot, dirNotRequired);

            }
        }

        public void RecFillOutWorkOrder(ThreeStateTreeNode tn,
            Operations op, IBaseFolderItems srcItems, String destFolder, ref int cnt)
        {
            // Unlike the delete walk, folders are kept whatever their contents, children are
            // filtered by Options.Filters as well as Ut.FilterFile, and a null order skips only
            // that item. cnt counts orders added at this level; a child level's count is not
            // passed up.
            foreach (IBaseFolderItem srcItem in srcItems)
            {

                if (srcItem.IsFolder)
                {

                    Order ord = FillOutOrder(op, srcItem, destFolder);
                    if (ord == null)
                        continue;
                    workOrderNew.Add(ord);
                   
                    cnt++;

                    IBaseFolder rfold = srcItem.GetFolder;
                    IBaseFolderItems items = rfold.FilteredItems(Options.Filters, Options.IncOrExc);

                    ThreeStateTreeNode tn1 = NewTreeNode(srcItem.Name, srcItem.Path);
                    int cnt1 = 0;

                    CheckAbort();
                    RecFillOutWorkOrder(tn1, op, items, PathBuilder.FormFolder(destFolder, srcItem.Name), ref cnt1);
                    tn.Nodes.Add(tn1);

                }
                else
                {
                    if (!Ut.FilterFile(srcItem.Name))
                    {
                        continue;
                    }

                    Order ord = FillOutOrder(op, srcItem, destFolder);
                    if (ord == null)
                        continue;
                    workOrderNew.Add(ord);
                    cnt++;


                }
            }
        }

        public List<Order> WorkOrder()
        {
            // Returns the live list, not a copy, so a stored result is emptied by a later
            // Initialise or Clear.
            return workOrderNew;
        }

        /// <summary>
        /// Walk settings for IterateThruUseSelection: the operation every item's order is built
        /// for, plus an error text and two path fields the walk resets after each folder.
        /// </summary>
        public class ProduceWorkorderAndTree
        {
            public Operations operation;
            public String errorcode;
            public String lpath;
            public String rpath;


            public ProduceWorkorderAndTree( Operations _operation)
            {
                operation = _operation;
      
            }
        }

        public void Synchronisation()
        {
            // Disk-to-bucket synchronisation. Left keys use the separator of the local paths, and
            // ToLocal and ToRemote build download and upload jobs.
            local = true;
            // The local separator is read from the current folder's path, and left keys are
            // converted to and from '/' with it.
            locSlash = PathBuilder.SlashFromString(ctx.LocalFileSystem.CurrentDir);
            locSlashChar = locSlash[0];

            InitArrays();

            try
            {
                // Exactly one local selection and one remote synch item, both folders, are needed;
                // in every other case the method returns before any reply is sent.
                if (ctx.SelectedItems.Count != 1 ||
                    ctx.SynchItems.Count != 1)
                    return;
                TransferStatsInit();

                IBaseFolderItem remoteItem = null;
                IBaseFolderItem localItem = null;
                ArrayList remItems = null;
                ArrayList locItems = null;

                localItem = (IBaseFolderItem)ctx.SelectedItems[0];
                remoteItem = (IBaseFolderItem)ctx.SynchItems[0];

                if (remoteItem == null || localItem == null)
                    return;
                if (!remoteItem.IsFolder || !localItem.IsFolder)
                    return;
                
                remSynchDir = remoteItem.Name;
                locSynchDir = localItem.Name;
                remCurrDir = ctx.S3RemoteFileSystem.CurrentDir;
                // Example: current folder '/$/b/docs/' and synch folder 'pics' give 10 + 4 = 14,
                // so '/$/b/docs/pics/x/y.jpg' becomes key '/x/y.jpg' and the synch folder itself
                // becomes '/'.
                remLenCurrDir = remCurrDir.Length + remSynchDir.Length;
                // The keys below are cut after the separator that ends the current folder, which
                // a local folder's path does not carry.
                locCurrDir = PathBuilder.FormFolder(ctx.LocalFileSystem.CurrentDir, "");
                // When the current local folder starts with '::', the base becomes the selected
                // item's path up to its first separator and the synch name is dropped. Example:
                // selection 'E:\' gives base 'E:' of length 2, so 'E:\x\y.jpg' is keyed as
                // '\x\y.jpg'.
                if (locCurrDir.StartsWith("::"))
                {
                    String ss = localItem.Path;
                    int ind = ss.IndexOf(locSlash);
                    ss = ss.Substring(0, ind);
                    locCurrDir = ss;
                    locSynchDir = "";
                }

                // Example: base 'C:\Data\' and 'pics' give 8 + 4 = 12, so 'C:\Data\pics\x\y.jpg'
                // is keyed as '\x\y.jpg', which matches the remote '/x/y.jpg' after separator
                // conversion.
                locLenCurrDir = locCurrDir.Length + locSynchDir.Length;

                remFullSynchDir = remCurrDir + remSynchDir + "/";
                locFullSynchDir = locCurrDir + locSynchDir + locSlash;

                // The remote side is listed through the cache or the database, and the local side
                // by a direct recursive walk.
                FillCacheForSynchronise(ref remoteItem, ref remItems);

                locItems = FlatFill(localItem);

                NewSynchhroniseOp(localItem, remoteItem, locItems, remItems, true);

                // The synch mode had set workOrder to a fresh list, so clearing the
                // synchronisation lists leaves the orders in the reply.
                InitArrays();
                CommWithCentral(true);

                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                {
                    InitArrays();
                    return;
                }
                if ("The request was aborted: The request was canceled." == webex.Message)
                {
                    InitArrays();
                    return;
                }
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception e)
            {
                String mes = e.Message;
            }
            InitArrays();
            CommWithCentral(false);

        }

        public void NewSynchronisation()
        {
            // Synchronisation between two bucket paths. The target comes from ctx.RemoteBucket and
            // ctx.RemoteDir, and the source is the first selected item. Both are listed through
            // FillCacheForSynchronise, and transfers become copy orders because local is false.
            local = false;
            locSlash = "/";
            locSlashChar = '/';
            InitArrays();
            try
            {
                TransferStatsInit();

                String baseremoteFolderPath = "/$/" + ctx.RemoteBucket + "/" + ctx.RemoteDir;
                BucketAndKeyName bakn = new BucketAndKeyName(baseremoteFolderPath);

                IBaseFolder s3folRemote = ConstructFileSystem.ConstructFolder(bakn);
                IBaseFolderItem remoteFolder = s3folRemote.FolderItem;

                // An empty selection throws here and ends in the failure reply through the general
                // catch.
                IBaseFolderItem itemLocal = (IBaseFolderItem)ctx.SelectedItems[0];

                ArrayList remItems = null;
                ArrayList locItems = null;

                if (remoteFolder == null || itemLocal == null)
                    return;
                if (!(remoteFolder.IsFolder && itemLocal.IsFolder))
                    return;


                remSynchDir = remoteFolder.Name;
                locSynchDir = itemLocal.Name;


                // according to selected and sync folders assign the two current global dirs  

                BucketAndKeyName bak = new BucketAndKeyName(remoteFolder.Path);
                remFullSynchDir = bak.NameS3;
                remCurrDir = bak.Parent;
                remLenCurrDir = remCurrDir.Length + remSynchDir.Length;
                BucketAndKeyName bakl = new BucketAndKeyName(itemLocal.Path);

                locFullSynchDir = bakl.NameS3;
                locCurrDir = bakl.Parent;
                locLenCurrDir = locCurrDir.Length + locSynchDir.Length;

                FillCacheForSynchronise(ref remoteFolder, ref remItems);
                FillCacheForSynchronise(ref itemLocal, ref locItems);

                // so we have two lists of BFI Items from the two directories currently set up

                NewSynchhroniseOp(itemLocal, remoteFolder, locItems, remItems, false);

                InitArrays();
                CommWithCentral(true);

                return;
            }
            catch (System.Net.WebException webex)
            {
                if ("User Requested Abort" == webex.Message)
                {
                    InitArrays();
                    return;
                }
                if ("The request was aborted: The request was canceled." == webex.Message)
                {
                    InitArrays();
                    return;
                }
                AWSExcLogProc.LogHandleWebException(webex, "");
            }
            catch (Exception e)
            {
                String mes = e.Message;
            }
            InitArrays();
            CommWithCentral(false);

        }
        public void NewSynchhroniseOp(IBaseFolderItem localItem, IBaseFolderItem remoteItem,
           ArrayList locItems, ArrayList remItems, bool local)
        {

            // Keys both listings relative to their synch roots and sorts them into remote-only,
            // local-only, newer-on-one-side and shared-folder lists; the mode in Options.SynchType
            // then turns them into orders. The local parameter hides the field of the same name,
            // and both callers pass the value they have just set in the field.
            TransferStatsInit();
          

            Initialise();

          
            // Each side's root is keyed by its own separator; MakeATree skips that key and the
            // delete steps remove it. Keys are added with SortedList.Add, so a repeated key throws
            // and the caller reports failure.
            rightDirs.Add("/", new BFIContainer( remoteItem, locSlash));
            if (remItems != null)
            {
                foreach (BaseFileSystem.IBaseFolderItem item1 in remItems)
                {
                    rkey = item1.Path;
                    rkey = rkey.Substring(remLenCurrDir); // not shell
                    lkey = rkey.Replace('/', locSlashChar);
                    // The synch folder itself, if its listing includes it, is skipped because its
                    // root entry was added above.
                    if (rkey == "/")
                        continue;
                    if (item1.IsFolder)
                    {
                        CheckAbort();
                        rightDirs.Add(rkey, new BFIContainer( item1, lkey));
                        rightList.Add(rkey, new BFIContainer( item1, lkey));

                    }
                    else
                    {
                        if (!Ut.FilterFile(item1.Name))
                            continue;
                        rightList.Add(rkey, new BFIContainer( item1, lkey));
                    }
                }
            }
            leftDirs.Add(locSlash, new BFIContainer( localItem, "/"));
            if (locItems != null)
            {
                foreach (BaseFileSystem.IBaseFolderItem item1 in locItems)
                {
                    lkey = item1.Path;
                    lkey = lkey.Substring(locLenCurrDir);  // not shell
                    // A local folder's path has no closing separator; its key gets one, as the
                    // right side's folder keys have.
                    if (item1.IsFolder)
                        lkey = PathBuilder.FormFolder(lkey, "", locSlash);
                    rkey = lkey.Replace(locSlashChar, '/');
                    // The left root itself (listed with an S3 folder) is skipped, as on the right:
                    // it was added above.
                    if (rkey == "/")
                        continue;

                    if (item1.IsFolder)
                    {
                        CheckAbort();
                        // A folder present on both sides goes to sameBFI and leaves rightList, so
                        // only remote-only entries stay there.
                        if (rightList.ContainsKey(rkey))
                        {
                            sameBFI.Add(lkey, new BFIContainer( item1, rkey));
                            rightList.Remove(rkey);
                        }
                        else
                        {
                            leftOnlyListBFI.Add(lkey, new BFIContainer( item1, rkey));
                        }
                        // Disk synchronisation keys leftDirs by the local form; with '/' as the
                        // local separator both forms are the same.
                        if (local)
                            leftDirs.Add(lkey, new BFIContainer( item1, rkey));
                        else
                            leftDirs.Add(rkey, new BFIContainer( item1, lkey));

                    }
                    else
                    {
                        if (!Ut.FilterFile(item1.Name))
                            continue;
                        ProcessLocalFileItem(item1);
                    }
                }
            }

            // From here rightOnlyListBFI is rightList itself, now holding only unmatched remote
            // entries.
            rightOnlyListBFI = rightList;

            // A mode other than these three builds no orders.
            switch (Options.SynchType)
            {
                case SynchTypes.RealsSynch:
                    NewRealsSynchOp();
                    break;
                case SynchTypes.LocalMaster:
                    NewLocalMasterOp();
                    break;

                case SynchTypes.RemoteMaster:
                    NewRemoteMasterOp();
                    break;
            }
            // Synchronisation and NewSynchronisation reply to the central thread after this
            // returns.
        }


   
        public void InspectArrays()
        {
            int ind;

            ind = rightDirs.ToString().Length;
            ind = leftDirs.ToString().Length;
            ind = rightList.ToString().Length;
            if (rightOnlyListBFI != null)
                ind = rightOnlyListBFI.ToString().Length;
            ind = leftOnlyListBFI.ToString().Length;
            ind = leftOnlyListDirs.ToString().Length;
            ind = rightOnlyListDirs.ToString().Length;
            ind = leftOnlyListDirs.ToString().Length;
            ind = rightOnlyListDirs.ToString().Length;
            ind = rightToLocalList.ToString().Length;
            ind = localTorightList.ToString().Length;
            ind = sameBFI.ToString().Length;
            ind = sameDirs.ToString().Length;

            if (theLeftList != null)
                ind = theLeftList.ToString().Length;
            if (theRightList != null)
                ind = theRightList.ToString().Length;
            ind = rightDirs.Count;
        }

        /// <summary>
        /// If the bucket has database info with status DBOk, the item is exchanged through the
        /// database thread for its database-backed counterpart, waiting for the answer, and walked
        /// with FlatFill. Otherwise the folder is refreshed through FillCache, work-sheet round
        /// trip included.
        /// </summary>
        public void FillCacheForSynchronise(ref IBaseFolderItem item, ref ArrayList items)
        {
            BucketAndKeyName bak = new BucketAndKeyName(item.Path);
            DBBucketClass dbc = null;
            if (Ut.DBExists(bak.BucketName))
                dbc = Ut.DBBucketInfo[bak.BucketName];

            if (dbc == null  || dbc.DBStatus != DBBucketClass.DBOk)
            {
                IBaseFolder rfold = item.GetFolder;
                items = FillCache(rfold, true, true);
                // The fill's FillOutOrder calls added to the byte total, so it is zeroed before
                // synchronisation counting begins; a 'wait...' midway message is then sent and
                // awaited.
                TransferStatsInit();
                ASTMidway("wait...");
            }
            else
            {
                // exchange folderItem for dbAdapter alternative;

                CentralCommMsg ccm = new CentralCommMsg(CMType.CMTDBConvertS3ToDB,
                       item, new AutoResetEvent(false));
                DBSqlSpace.DBMessageReciever.queueDB.ProduceAndWait(ccm, ccm.procAre);
                IBaseFolderItem bfi = (IBaseFolderItem)ccm.output;
                // A null answer keeps the original item.
                if (bfi != null)
                    item = bfi;

                items = FlatFill(item);
            }


        }
        /// <summary>
        /// Returns a new list holding everything below bfi, in the order the recursive overload
        /// appends it.
        /// </summary>
        public ArrayList FlatFill(IBaseFolderItem bfi)
        {
            ArrayList list = new ArrayList();
            FlatFill(bfi, ref list);
            return list;
        }
        public void FlatFill(IBaseFolderItem bfi, ref ArrayList list)
        {
            // Depth-first listing: each entry is appended before a folder entry's contents, and a
            // stop is checked on every folder. The starting folder itself is not included.
            CheckAbort();
            IBaseFolder rfold = bfi.GetFolder;
            IBaseFolderItems items = rfold.Items();
            foreach (BaseFileSystem.IBaseFolderItem bfi1 in items)
            {
                list.Add(bfi1);
                if (bfi1.IsFolder)
                {
                    FlatFill(bfi1, ref list);
                }
            }
        }

        public void ProcessLocalFileItem(IBaseFolderItem item)
        {
            // A local file whose key matches a remote entry is compared and then taken out of
            // rightList; one with no match goes to leftOnlyListBFI under its local key.
            if (rightList.ContainsKey(rkey))
            {
                ReallyProcessLocalFileItem(item);
                rightList.Remove(rkey);
            }
            else
            {
                leftOnlyListBFI.Add(lkey, new BFIContainer( item, rkey));
            }
        }
        
        /// <summary>
        /// Matched files move only when their UTC modification times differ by at least 4 s, since
        /// the window is open and exactly 4 s still counts. Example: local 3 s later does nothing;
        /// 10 s later adds a local-to-remote entry keyed by lkey, holding the local item, its
        /// remote key and the remote item; 10 s earlier adds the reverse entry keyed by rkey.
        /// </summary>
        public void ReallyProcessLocalFileItem(IBaseFolderItem item)
        {
            BFIContainer bfic = rightList[rkey];
            IBaseFolderItem iitem = bfic.bfi;

            if (item.IsFolder)
                return;
            if (item.ModifyDateUtc == iitem.ModifyDateUtc)
                return;

            if ((item.ModifyDateUtc > iitem.ModifyDateUtc.AddSeconds(-4) &&
                item.ModifyDateUtc < iitem.ModifyDateUtc.AddSeconds(4)))
                return;
            if (item.ModifyDateUtc > iitem.ModifyDateUtc)
            {
                localTorightList.Add(lkey, new BFIContainer( item, rkey, iitem));
                return;
            }

             rightToLocalList.Add(rkey,new BFIContainer( iitem, lkey, item));
        }

        private void AddSLTotheRightList(SortedList<String, BFIContainer> SL)
        {
            AddSLTotheRightList(SL, false);
        }
        private void AddSLTotheLeftList(SortedList<String, BFIContainer> SL)
        {
            AddSLTotheLeftList(SL, false);
        }

        /// <summary>
        /// Copies the entries whose keys are not yet in theRightList, setting each copied
        /// container's DummyOp to dumm; an entry already present wins and keeps its flag.
        /// </summary>
        private void AddSLTotheRightList(SortedList<String, BFIContainer> SL, bool dumm)
        {
            CheckAbort();
            foreach (String key in SL.Keys)
            {
                if (!theRightList.ContainsKey(key))
                {
                    SL[key].DummyOp = dumm;
                    theRightList.Add(key, SL[key]);
                }
            }
        }
        /// <summary>
        /// Left-side twin of the method above, copying into theLeftList.
        /// </summary>
        private void AddSLTotheLeftList(SortedList<String, BFIContainer> SL, bool dumm)
        {

            CheckAbort();
            foreach (String key in SL.Keys)
            {
                if (!theLeftList.ContainsKey(key))
                {
                    SL[key].DummyOp = dumm;
                    theLeftList.Add(key, SL[key]);
                }
            }
        }

        /// <summary>
        /// Returns the keys in the list's sorted order.
        /// </summary>
        private List<String> ConvertToList(SortedList<String, BFIContainer> SL)
        {
            CheckAbort();
            List<String> ls = new List<String>();
            foreach (String key in SL.Keys)
            {
                ls.Add(key);
            }
            return ls;
        }

        /// <summary>
        /// Turns entries of the opposite direction into this one: each is re-keyed by its destPath
        /// and rebuilt from obfi, the other side's item, with the old key as its new destination.
        /// Example: a remote-newer entry keyed '/x/y.jpg' with destPath '\x\y.jpg' becomes a left
        /// entry '\x\y.jpg' holding the local file, bound for '/x/y.jpg'.
        /// </summary>
        private void AddTwistedSLTotheLeftList(SortedList<String, BFIContainer> SL)
        {


            CheckAbort();
            foreach (String key in SL.Keys)
            {
                BFIContainer bfic = SL[key];
                if (!theLeftList.ContainsKey(bfic.destPath))
                {
                    theLeftList.Add(bfic.destPath,
                            new BFIContainer(bfic.obfi, key));
 
                }
            }




        }
        /// <summary>
        /// Right-side twin of the method above: a local-newer entry becomes a right entry holding
        /// the remote item, bound for the local key.
        /// </summary>
        private void AddTwistedSLTotheRightList(SortedList<String, BFIContainer> SL)
        {

            CheckAbort();
            foreach (String key in SL.Keys)
            {
                BFIContainer bfic = SL[key];
                if (!theRightList.ContainsKey(bfic.destPath))
                {
                    theRightList.Add(bfic.destPath,
                            new BFIContainer(bfic.obfi, key));
 
                }
            }




        }

        /// <summary>
        /// Two-way mode: local-only and locally newer items go up, remote-only and remotely newer
        /// items come down, and nothing is deleted. Each side's tree shows folders holding at least
        /// one entry. Folders with entries below them are added as DummyOp entries; on the upload
        /// side these become make-dir orders carrying the dummy flag.
        /// </summary>
        private void NewRealsSynchOp()
        {
            SortedList<String, BFIContainer> dirOutput = new SortedList<String, BFIContainer>();

            ThreeStateTreeNode tNRoot = NewTreeNode("synch-root", "/");


            ThreeStateTreeNode tn1 = NewAddATree(tNRoot, "Local To Remote", locFullSynchDir);
            ThreeStateTreeNode tn2 = NewAddATree(tNRoot, "Remote To Local", remFullSynchDir);

            // theLeftList is leftOnlyListBFI itself, so these additions land there as well.
            theLeftList = leftOnlyListBFI;
            AddSLTotheLeftList(localTorightList);
            dirOutput = FoldersToCreateTree(leftDirs, theLeftList);
            List<String> orderedList = ConvertToList(dirOutput);
            MakeATree(tn1, orderedList, locFullSynchDir, locSlash);
            dirOutput = AddPseudoFolders(leftDirs, theLeftList);
            AddSLTotheLeftList(dirOutput, true);




            theRightList = rightOnlyListBFI;
            AddSLTotheRightList(rightToLocalList);
            dirOutput = FoldersToCreateTree(rightDirs, theRightList);
            orderedList = ConvertToList(dirOutput);

            MakeATree(tn2, orderedList, remFullSynchDir, "/");
            dirOutput = AddPseudoFolders(rightDirs, theRightList);
            AddSLTotheRightList(dirOutput, true);



            // A new list replaces the one shared with workOrderNew, and the reply sends this one.
            workOrder = new List<Order>();
            foreach (String key in theLeftList.Keys)
            {
                ToRemote(key, theLeftList);
            }
            foreach (String key in theRightList.Keys)
            {
                ToLocal(key, theRightList);
            }


            // The trees go to the central thread with no dirNotRequired list.
            ASTTrannyAddTreeNode(tNRoot, null);


        }


        /// <summary>
        /// The local copy wins. Local-only and locally newer files go up. Unless
        /// InhibitForceOverwriteRemoteOld is set, files whose remote copy is newer are uploaded
        /// too, through AddTwistedSLTotheLeftList. Unless InhibitRemoteDeletesSynching is set,
        /// remote-only entries go to DeleteRemote.
        /// </summary>
        private void NewLocalMasterOp()
        {
            SortedList<String, BFIContainer> dirOutput = new SortedList<String, BFIContainer>();

            SortedList<String, BFIContainer> dirOutput1 = new SortedList<String, BFIContainer>();
            ThreeStateTreeNode tNRoot = NewTreeNode("synch-root", "/");


            ThreeStateTreeNode tn1 = NewAddATree(tNRoot, "Local To Remote", locFullSynchDir);
            ThreeStateTreeNode tn2 = NewAddATree(tNRoot, "Remote To Local", remFullSynchDir);

            theLeftList = leftOnlyListBFI;
            AddSLTotheLeftList(localTorightList);
            if (!Options.InhibitForceOverwriteRemoteOld)
           
                AddTwistedSLTotheLeftList(rightToLocalList);
  

            dirOutput = FoldersToCreateTree(leftDirs, theLeftList);
            List<String> orderedList = ConvertToList(dirOutput);
            MakeATree(tn1, orderedList, locFullSynchDir, locSlash);
            dirOutput = AddPseudoFolders(leftDirs, theLeftList);
            AddSLTotheLeftList(dirOutput, true);


            theRightList = rightOnlyListBFI;

            if (!Options.InhibitRemoteDeletesSynching)
            {
                dirOutput1 = FoldersToCreateTree(rightDirs, theRightList);
                orderedList = ConvertToList(dirOutput1);
                MakeATree(tn2, orderedList, remFullSynchDir, "/");
                dirOutput1.Clear();
                // The pseudo folders land in rightOnlyListBFI, which DeleteRemote reads. A shared
                // folder above remote-only entries therefore becomes a dummy make-dir order there
                // instead of a delete.
                dirOutput1 = AddPseudoFolders(rightDirs, rightOnlyListBFI);
                AddSLTotheRightList(dirOutput1, true);
            }

            workOrder = new List<Order>();
            foreach (String key in theLeftList.Keys)
            {
                ToRemote(key, theLeftList);
            }
            if (!Options.InhibitRemoteDeletesSynching)
            {
                // Removing '/' keeps the synch root out of the deletes; AddPseudoFolders adds it
                // whenever anything lies below it.
                theRightList.Remove("/");
                foreach (String key in theRightList.Keys)
                {
                    DeleteRemote(key);
                }
            }


            ASTTrannyAddTreeNode(tNRoot, null);



        }

        /// <summary>
        /// The remote copy wins. Remote-only and remotely newer files come down. Unless
        /// InhibitForceOverwriteLocalOld is set, files whose local copy is newer are also replaced
        /// from the remote side. Unless InhibitLocalDeletesSynching is set, local-only entries go
        /// to DeleteLocal.
        /// </summary>
        private void NewRemoteMasterOp()
        {
            SortedList<String, BFIContainer> dirOutput = new SortedList<String, BFIContainer>();

            SortedList<String, BFIContainer> dirOutput1 = new SortedList<String, BFIContainer>();
            ThreeStateTreeNode tNRoot = NewTreeNode("synch-root", "/");


            ThreeStateTreeNode tn1 = NewAddATree(tNRoot, "Local To Remote", locFullSynchDir);
            ThreeStateTreeNode tn2 = NewAddATree(tNRoot, "Remote To Local", remFullSynchDir);


            theRightList = rightOnlyListBFI;

            AddSLTotheRightList(rightToLocalList);
            if (!Options.InhibitForceOverwriteLocalOld)
                AddTwistedSLTotheRightList(localTorightList);


            dirOutput1 = FoldersToCreateTree(rightDirs, theRightList);

            List<String> orderedList = ConvertToList(dirOutput1);
            MakeATree(tn2, orderedList, remFullSynchDir, "/");
            dirOutput1 = AddPseudoFolders(rightDirs, theRightList);
            AddSLTotheRightList(dirOutput1, true);



            theLeftList = leftOnlyListBFI;
            if (!Options.InhibitLocalDeletesSynching)
            {

                dirOutput = FoldersToCreateTree(leftDirs, theLeftList);
                orderedList = ConvertToList(dirOutput);
                MakeATree(tn1, orderedList, locFullSynchDir, locSlash);
                dirOutput.Clear();
                dirOutput = AddPseudoFolders(leftDirs, leftOnlyListBFI);
                AddSLTotheLeftList(dirOutput, true);
            }

            workOrder = new List<Order>();


            foreach (String key in theRightList.Keys)
            {
                ToLocal(key, theRightList);
            }
            if (!Options.InhibitLocalDeletesSynching)
            {
                // Same rule as the local-master case, on the left side, whose root is keyed by
                // its own separator.
                theLeftList.Remove(locSlash);
                foreach (String key in theLeftList.Keys)
                {
                    DeleteLocal(key);
                }
            }

            ASTTrannyAddTreeNode(tNRoot, null);

        }

        private void ToLocal(String key, SortedList<String, BFIContainer> list)
        {
            // The target joins the local base, the synch name and the entry's destPath as plain
            // strings, e.g. 'C:\Data\' + 'pics' + '\x\y.jpg'. Disk synchronisation downloads into
            // the target's parent folder; bucket synchronisation copies to the full target. Only
            // the byte total grows here.
            String dirKey = locCurrDir + locSynchDir + list[key].destPath;
            Order ord;

            if (local)
            {
                ord = new OrdRemoteToLocal(list[key].bfi,
                    list[key].bfi.IsFolder? PathBuilder.ParentOfFolder(dirKey):
                     PathBuilder.ParentOfFile(dirKey));
            }
            else
            {
                ord = new OrdCopy(Operations.OpCopy,
                       FHOperations.FHCopy, list[key].bfi,
                       dirKey);

            }
            workOrder.Add(ord);
           

            lock (TransferStatusInfo.transferStatusLock)
            {
                TransferStatusInfo.TotalSumBytes += list[key].bfi.Size;
            }

        }

        private void DeleteLocal(String key)
        {

            try
            {
                // dir ops are folders
                String dirKey;
                Order ord;
                
                // Reads leftOnlyListBFI, which the mode's left list is, and turns a DummyOp entry
                // into a make-dir through ToRemoteDir instead of a delete. Otherwise disk
                // synchronisation deletes the local item.
                if (local)
                {
                    if (leftOnlyListBFI[key].DummyOp)
                    {
                        ToRemoteDir(leftOnlyListBFI[key]);
                        return;
                    }
                    ord = new OrdLocalDelete(leftOnlyListBFI[key].bfi);
                }
                else
                {
                    
                     // For bucket synchronisation, a name equal to Ut.OldFileAsDirectory is
                     // skipped, and the remote delete is addressed by the parent folder of the
                     // item's full path.
                     if (Path.GetFileName(key) == Ut.OldFileAsDirectory)
                          return;

                    if (leftOnlyListBFI[key].bfi.IsFolder)
                    {
                        if (leftOnlyListBFI[key].DummyOp)
                        {
                            ToRemoteDir(leftOnlyListBFI[key]);
                            return;
                        }
                        dirKey = PathBuilder.FormFolder(locCurrDir , locSynchDir+ key);
                        dirKey = PathBuilder.ParentOfFolder(dirKey);
                    }
                    else
                    {
                        dirKey = PathBuilder.FormFile(locCurrDir , locSynchDir + key);
                        dirKey = PathBuilder.ParentOfFile(dirKey);
                    }
                    ord = new OrdDeleteRemote(leftOnlyListBFI[key].bfi, dirKey);

                }

                workOrder.Add(ord);
                lock (TransferStatusInfo.transferStatusLock)
                {
                    TransferStatusInfo.TotalSumBytes += leftOnlyListBFI[key].bfi.Size;
                }
            }
            catch (Exception ex1)
            {
                String ss = ex1.Message;
            }
            }




        private void ToRemote(String key, SortedList<String, BFIContainer> list)
        {
            try
            {
                // Example: remote base '/$/b/docs/', 'pics' and '/x/y.jpg' give
                // '/$/b/docs/pics/x/y.jpg'. Folders go to ToRemoteDir. Files become an upload into
                // the parent of that path or, for bucket synchronisation, a copy to the full path.
                String destPath = remCurrDir + remSynchDir + list[key].destPath;
                if (list[key].bfi.IsFolder)
                {
                    ToRemoteDir(list[key]);
                    return;
                }
                if (local)
                {
                    Order ord = new OrdLocalToRemoteFile(list[key].bfi, 
                        PathBuilder.ParentOfFile(destPath));
                    workOrder.Add(ord);
                }
                else
                {
                    Order ord = new OrdCopy(Operations.OpCopy,
                           FHOperations.FHCopy, list[key].bfi,
                           destPath);
                    
                    workOrder.Add(ord);

                }

                lock (TransferStatusInfo.transferStatusLock)
                {
                    TransferStatusInfo.TotalSumBytes += list[key].bfi.Size;
                }
            }
            catch (Exception ex1)
            {
                String ss = ex1.Message;
                // The synchronisation's catch reports it as failed.
                throw;
            }
        }
        private void DeleteRemote(String key)
        {
                // dir ops are folders

            if (Path.GetFileName(key) == Ut.OldFileAsDirectory)
                return;

            String deletePath;
            // Mirrors DeleteLocal on the remote-only list: a DummyOp folder becomes a make-dir
            // order, and everything else an OrdDeleteRemote addressed by the parent folder of its
            // full remote path.
            if (rightOnlyListBFI[key].bfi.IsFolder)
            {
                if (rightOnlyListBFI[key].DummyOp)
                {
                    ToRemoteDir(rightOnlyListBFI[key]);
                    return;
                }
                deletePath = PathBuilder.FormFolder(remCurrDir, 
                    remSynchDir + key);
                deletePath = PathBuilder.ParentOfFolder(deletePath);
            }
            else
            {
                deletePath = PathBuilder.FormFile(remCurrDir, 
                    remSynchDir + key);
                deletePath = PathBuilder.ParentOfFile(deletePath);

            }
                if (local)

                {
                      Order ord = new OrdDeleteRemote(rightOnlyListBFI[key].bfi,deletePath);   
                workOrder.Add(ord);
            }
            else
            {
                Order ord = new OrdDeleteRemote(rightOnlyListBFI[key].bfi, deletePath);
                workOrder.Add(ord);

            }

            lock (TransferStatusInfo.transferStatusLock)
            {
                TransferStatusInfo.TotalSumBytes += rightOnlyListBFI[key].bfi.Size;
            }
        }


        private void ToRemoteDir(BFIContainer bfic)
        {
            try
            {
                // The path joins the remote base, the synch name and destPath, and is split into
                // bucket and key; the entry's DummyOp flag goes into the make-dir order.
                String destPath = remCurrDir + remSynchDir + bfic.destPath;

                BucketAndKeyName bak = new BucketAndKeyName(destPath);
                
                IBaseFolderItem item = bfic.bfi;
                
                if (local)
                {
                    Order ord = new OrdRemoteMkDir(bak.BucketName,
                        bak.KeyName, destPath, bfic.bfi,bfic.DummyOp);
                    workOrder.Add(ord);
                }
                else
                {
                    Order ord = new OrdRemoteMkDir(bak.BucketName,
                        bak.KeyName, destPath, item, bfic.DummyOp);

                    workOrder.Add(ord);

                }


            }
            catch (Exception ex1)
            {
                String ss = ex1.Message;
                // The synchronisation's catch reports it as failed.
                throw;
            }

        }

        // Only want to create trees of dirs in which are listed
        // keys of files in "search" list
        public SortedList<String, BFIContainer> FoldersToCreateTree(
                SortedList<String, BFIContainer> dirList, 
                   SortedList<String, BFIContainer> list)
        {

            // Keeps each folder key that is a prefix of at least one key in list, that key itself
            // included; the cost is folders times entries. Example: folders '/', '/a/', '/b/' with
            // list key '/a/x.txt' keep '/' and '/a/'.
            CheckAbort();
            bool found = false;
            SortedList<String, BFIContainer> addList = new SortedList<String, BFIContainer>();
            foreach (String sdir in dirList.Keys)
            {
                found = false;
                foreach (String sfil in list.Keys)
                {
                    if (sfil.StartsWith(sdir))
                    {
                        found = true;
                        break;
                    }
                }
                if (found && !addList.ContainsKey(sdir))
                {
                    addList.Add(sdir, dirList[sdir]);
                }
            }
            return addList;
        }
        public SortedList<String, BFIContainer> AddPseudoFolders(
                SortedList<String, BFIContainer> dirList,
                   SortedList<String, BFIContainer> list)
        {

            // Same test, but a list key equal to the folder does not count, so a folder is kept
            // only if something lies strictly below it. Example: with only '/b/' in the list, '/'
            // is kept and '/b/' is not.
            CheckAbort();
            bool found = false;
            SortedList<String, BFIContainer> addList = new SortedList<String, BFIContainer>();
            foreach (String sdir in dirList.Keys)
            {
                found = false;
                foreach (String sfil in list.Keys)
                {
                    if (sfil.StartsWith(sdir) && sfil != sdir)
                    {
                        found = true;
                        break;
                    }
                }
                if (found && !addList.ContainsKey(sdir))
                {
                    addList.Add(sdir, dirList[sdir]);
                }
            }
            return addList;
        }
        public ThreeStateTreeNode NewAddATree(ThreeStateTreeNode treeParent, String sname, String spath)
        {

            // Creates a checked node and attaches it when a parent is given.
            ThreeStateTreeNode tn;
            tn = NewTreeNode(sname, spath);
            if (treeParent != null)
                treeParent.Nodes.Add(tn);
            return tn;
        }

        public void MakeATree(ThreeStateTreeNode treeParent, 
               List<String> locDirList,
               String path, String slash)
        {

            List<String> dirList = new List<String>();
            SortedList<String, List<String>> dirListTree = new SortedList<String, List<String>>();
            String sdir = "";
            // Builds nested nodes by taking off each key's first name: a key must start with slash
            // and hold another slash after that name, as folder keys do, and the bare root key is
            // skipped. Example: '/', '/a/', '/a/b/' give node 'a', whose recursion on '/' and
            // '/b/' gives child 'b'. Groups keep the order of their first key.
            if (locDirList.Count == 0)
                return;
            foreach (String s in locDirList)
            {
                if (s == slash)
                    continue;
                sdir = s;
                int i = sdir.IndexOf(slash, 1);
                sdir = sdir.Substring(1, i - 1);
                String s2 = s.Substring(i);
                if (dirListTree.ContainsKey(sdir))
                {
                    dirListTree[sdir].Add(s2);
                }
                else
                {
                    dirList.Add(sdir);
                    List<String> ls = new List<String>();
                    ls.Add(s2);
                    dirListTree.Add(sdir, ls);
                }
            }

            foreach (String key in dirList)
            {
                List<String> ls = new List<String>();
                foreach (String s1 in dirListTree[key])
                {
                    ls.Add(s1);
                }
                ThreeStateTreeNode tn2 = NewAddATree(treeParent, key,
                    PathBuilder.FormFolder(path,key));
                CheckAbort();
                MakeATree(tn2, ls, PathBuilder.FormFolder(path,key), slash);
            }


        }


        private void CheckAbort()
        {
            // Zero-wait poll of the stop event. When it is set, this signals
            // PWSEventThreadStopped, resets the stop event so later checks do not fire again, and
            // throws a WebException whose message the jobs test for.
            if (tc.PWSEventStopThread.WaitOne(0, true))
            {
                tc.PWSEventThreadStopped.Set();
                tc.PWSEventStopThread.Reset();
                throw new System.Net.WebException("User Requested Abort");
            }
        }

        public void InitArrays()
        {
            // Empties every synchronisation list. rightOnlyListBFI, theLeftList and theRightList
            // point at other lists, so clearing them empties those too; they are then set to null
            // for the next NewSynchhroniseOp to reassign.
            rightDirs.Clear();
            leftDirs.Clear();
            rightList.Clear();
            leftOnlyListBFI.Clear();
            if (rightOnlyListBFI != null)
            {
                rightOnlyListBFI.Clear();
                rightOnlyListBFI = null;
            }
            leftOnlyListDirs.Clear();
            rightOnlyListDirs.Clear();
            leftOnlyListDirs.Clear();
            rightOnlyListDirs.Clear();
            rightToLocalList.Clear();
            localTorightList.Clear();
            sameBFI.Clear();
            sameDirs.Clear();


            if (theLeftList != null)
            {
                theLeftList.Clear();
                theLeftList = null;
            }
            if (theRightList != null)
            {
                theRightList.Clear();
                theRightList = null;
            }
        }

        public ThreadMessages QueueFO
        {
            get
            {
                // The queue the worker loop reads; a replacement is picked up on the loop's next
                // pass.
                return queueFO;
            }
            set
            {
                queueFO = value;
            }
        }

        private void LetDisplayUpdate()
        {
            // Post-increment test: when the counter reads 200, on the 201st call since its last
            // reset, the thread sleeps 20 ms and the counter starts over.
            if (count++ >= 200)
            {
                count = 0;
                Thread.Sleep(20);
            }
        }
    }

}
