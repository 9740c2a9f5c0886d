/*
 * Hosts the entry point and the main window's operation handlers for moving files between the
 * local disk and Amazon S3. Main hooks a UI-thread exception handler and runs the form. The load
 * handler checks the stored credentials and license status before any background work starts, then
 * initialises both file views. Each operation handler first runs InitOpNoCheck or InitOpWithCheck
 * to rebuild the filters and reset per-operation options. It then validates the current
 * selections, opens the progress view, and queues a request on tc.QueueMC; directory creation
 * instead queues a ready-built work sheet, and ResizeForm lays out the panels in proportion to the
 * window width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Web.Security;
using System.Threading;


using AmazonFileSystem;

namespace S3Transfer.Forms
{
    public partial class AmazonS3Transfer : Form, IAST
    {
        /// <summary>
        /// Shows only the message of an exception that escapes a UI-thread handler; with this
        /// handler attached, Windows Forms does not end the application, so the user sees the text
        /// and can carry on.
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        /// <summary>
        /// Windows Forms and its common dialogs need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Attached before Application.Run so that exceptions raised while the form loads and
            // runs are routed to the handler above.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            Application.Run(new AmazonS3Transfer());
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The revision comes from the executing assembly and is stored back into the options,
            // while major, minor and build come from stored option strings.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;

            OptionsSpace.Options.SissleRevisionNumber = version.Revision.ToString();
            // Int32.Parse throws if any of the four strings is not a whole number, which stops the
            // rest of this handler.
            int[] iV = new int[] { Int32.Parse(OptionsSpace.Options.SissleVersionMajor), Int32.Parse(OptionsSpace.Options.SissleVersionMinor), Int32.Parse(OptionsSpace.Options.SissleVersionBuild), Int32.Parse(OptionsSpace.Options.SissleRevisionNumber) };

            Text = "File Transfer for the Amazon S3  -  IxdaTec  v " + Util.Ut.Version(iV);




            // If the program has not beeen run before it assumes the Options credential
            // values are null.  The Amazon properties forms is opened.
            if (OptionsSpace.Options.AwsAccessKeyId.Length == 0)
            {
                OptionDialogLoad();
                // If dialog properties was never run it means Options.cs
                // did not get read and provides the base to do the following
                // lock to the AmazonID.  Options.cs has been saved and Options.cs reflects
                // licensing in the licensing variables and info the encrres version of the Amazon ID.
                ActiveLockAccess();
            }

            // Runs on every start, after the first-run branch, so whatever that branch stored is
            // already in place when it runs.
            SpreadSecrets();

            // RegStatus picks between the short exit path below and normal start-up.
            if (!LicenseStrings.RegStatus)
            {
                MessageBox.Show("Trial Period has expired. Please obtain a license", "");

                // Make sure he has now filled in amazon properties, before
                // going forward
                if (OptionsSpace.Options.AwsAccessKeyId.Length == 0)
                {
                    // TestAmazonS3OK is cleared first so that only a test performed inside the
                    // dialog can set it true again.
                    OptionsSpace.Options.TestAmazonS3OK = false; // Flag that he may have skipped checking properties
                    OptionDialogLoad();
                    if (!OptionsSpace.Options.TestAmazonS3OK)
                    {
                        // We give him another chance to protect himself.
                        MessageBox.Show("You have not performed the simplest of tests on your access codes to see if they work. If you proceed you are in danger of wasting time and money as the licensing process will lock to your encrypted Amazon ID", "");
                    }
                }
                else
                {
                    // With credentials already present the options dialog is still shown once,
                    // without the test check, before the About box and the exit.
                    OptionDialogLoad();
                }
                About();
                Close();
                // Dont start a thread yet because we need to be able to
                // read options at that stage.  Because we are exiting
                // having been invalidly run we will not start up which
                // is required SO PLEASE DONT START A THREAD BEFORE PASSING OVER THE LICENSING
                return;
            }

            // Only reached with a valid license; the CMTDBOpen message is sent through
            // Util.Ut.TCMsg before either file view is initialised.
            Util.Ut.TCMsg(ThreadMessagesSpace.CMType.CMTDBOpen);

            // The local view is initialised outside the try, so a failure here is not caught by
            // this handler.
            localFileSystem.Initialize();
            try
            {
                s3RemoteFileSystem.Initialize();
                // Controls are locked only if remote initialisation succeeds, until its first
                // listing is in. On failure the exception is shown and the controls stay as they
                // were, while the local view still works.
                LockControls(false);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Remote Initialise Failure", MessageBoxButtons.OK);
            }
            localFileSystem.ColumnHeaderName.Text = "Local Disk Name";
            s3RemoteFileSystem.ColumnHeaderName.Text = "Remote S3 Name";

            ReadConfigFiles();

            // The access-control button is usable only when the options hold an access control
            // list; metadata changes start disabled.
            ACLBtn.Enabled = (OptionsSpace.Options.OptAccessControlList != null);
            changeMetaDataBtn.Enabled = false;

            // Button captions mirror the stored toggles: DBForDisplay shows DB or S3, BatchMode
            // shows Batch or Normal.
            DBS3Btn.Text = OptionsSpace.Options.DBForDisplay ? "DB" : "S3";
            batchBtn.Text = OptionsSpace.Options.BatchMode ? "Batch" : "Normal";
        }

        /// <summary>
        /// Returns true straight away when batch mode is off, so callers need no mode test of their
        /// own. In batch mode it needs a batch name and, per operation, exactly one selected folder
        /// on the side or sides checked below. Operations not listed pass, and failures are
        /// reported in the status bar and return false.
        /// </summary>
        bool InitBatch(ThreadMessagesSpace.Operations op)
        {

            if (!OptionsSpace.Options.BatchMode)
                return true;
            ArrayList lcl = localFileSystem.MySelectedItems;
            ArrayList rmt = s3RemoteFileSystem.MySelectedItems;
            if (String.IsNullOrEmpty(batchName.Text))
            {
                Info("No Batch Name");
                return false;
            }

            switch (op)
            {
                case ThreadMessagesSpace.Operations.OpLocalToRemote:
                    if ((lcl.Count != 1) || !((BaseFileSystem.IBaseFolderItem)lcl[0]).IsFolder)
                    {
                        Info("Only One Local Directory");
                        return false;
                    }
                    break;
                case ThreadMessagesSpace.Operations.OpRemoteToLocal:         
                    if ((rmt.Count != 1) || !((BaseFileSystem.IBaseFolderItem)rmt[0]).IsFolder)
                    {
                        Info("Only One Remote Directory");
                        return false;
                    }
                    break;
                // Synchronisation needs a single folder selected on both sides; any other count,
                // including zero, fails.
                case ThreadMessagesSpace.Operations.OpSynchronisation:
                    if ((lcl.Count != 1) || !((BaseFileSystem.IBaseFolderItem)lcl[0]).IsFolder 
                        || (rmt.Count != 1) || !((BaseFileSystem.IBaseFolderItem)rmt[0]).IsFolder)
                    {
                        Info("Only One Local and Remote Directory");
                        return false;
                    }
                    break;
                // Copy, move and synch check only the remote selection, which must be one item
                // that is a folder.
                case ThreadMessagesSpace.Operations.OpCopy:
                case ThreadMessagesSpace.Operations.OpMove:
                case ThreadMessagesSpace.Operations.OpSynch:
                    if ((rmt.Count != 1) || !((BaseFileSystem.IBaseFolderItem)rmt[0]).IsFolder)
                    {
                        Info("Only One Local and Remote Directory");
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Copies the batch name into the operation context; after InitBatch has passed in batch
        /// mode the name is non-empty, while outside batch mode it may be empty.
        /// </summary>
        private void SetBatchData(ThreadMessagesSpace.ContextPWS ctx)
        {
            ctx.BatchName = batchName.Text;
        }

        /** Perform the initial parts of the synchronisation operation after
         * doing several sanity checks. The backend of synchronisation is in Synchers.cs.
         */
        private void Synch_Click(object sender, EventArgs e)
        {
            // InitOpNoCheck runs before any validation, so filters are rebuilt and flat mode reset
            // even when the checks below reject the request.
            InitOpNoCheck();
            if (!InitBatch(ThreadMessagesSpace.Operations.OpSynchronisation))
                return;

            ArrayList lcl = localFileSystem.MySelectedItems;
            ArrayList rmt = s3RemoteFileSystem.MySelectedItems;
            // Tests run in order: empty selection, then more than one item, then non-folder items,
            // so the status line names the first problem found.
            if ((lcl.Count == 0) || (rmt.Count == 0))
            {
                Info("Select Something to Synchronise");
                return;
            }
            if ((lcl.Count != 1) || (rmt.Count != 1))
            {
                Info("Select One Item Only to Synchronise");
                return;
            }
            if (!((BaseFileSystem.IBaseFolderItem)lcl[0]).IsFolder || !((BaseFileSystem.IBaseFolderItem)rmt[0]).IsFolder)
            {
                Info("Only Synchronise Folders");
                return;
            }
            // A prefix is derived from the system directory; when ParentOfFile yields an empty
            // string the Windows-folder guard below is skipped.
            String curDir = localFileSystem.CurrentDir;
            String windowsDirectory = System.Environment.SystemDirectory;
            String parentOfFile = AmazonFileSystem.PathBuilder.ParentOfFile(windowsDirectory);

            // A current directory beginning with "::" is treated as a special folder and needs the
            // user's OK to continue.
            if (curDir.StartsWith("::"))
                if (MessageBox.Show(
                    "You are about to synchronise to a special folder. \n"
                    + "Should be OK !  If not enter folder and retry! \n"
                    + " Do you wish to Continue ?.",
                    "Operation to special folder",
                    MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                return;

            // Only LocalMaster mode may synchronise under the prefix derived from the system
            // directory; any other mode is refused outright, with no prompt.
            if (OptionsSpace.Options.SynchType != Syncher.SynchTypes.LocalMaster && parentOfFile != "" && curDir.StartsWith(parentOfFile))
            {
                MessageBox.Show("Synchronising to the Windows folder is only allowed in Synchronise Local is Master mode.", "Operation not allowed", MessageBoxButtons.OK);
                return;
            }

            string locDir =((BaseFileSystem.IBaseFolderItem)lcl[0]).Name;
            string remDir = ((BaseFileSystem.IBaseFolderItem)rmt[0]).Name;

            // Differing folder names are allowed after confirmation; the comparison is exact,
            // case-sensitive string equality.
            if (locDir != remDir)
                if (MessageBox.Show(
                    "Synchronising normally has both folders having the same name. \n"
                    + "Just a check ! Do you wish to Continue ?",
                    "Operation not allowed", 
                    MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                return;

            // The bucket check reads the selected remote folder's own path, not the remote current
            // directory.
            if (!WritingToCalvotecBucket(((BaseFileSystem.IBaseFolderItem)rmt[0]).Path))
            {
                Info("Trying to synchronise to a non Calvotec bucket");
                return;
            }

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpSynchronisation); // done for a progress meter

            // The synchronisation context takes the remote selection as an extra argument, whereas
            // the one-way transfers use a plain ContextPWS that receives the form instead.
            ThreadMessagesSpace.ContextPWS ctx = new ThreadMessagesSpace.ContextSynchPWS(
                ThreadMessagesSpace.Operations.OpSynchronisation,
                lcl,
                localFileSystem,
                s3RemoteFileSystem,
                rmt);
            SetBatchData(ctx);

            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation,
                ctx);
            // The request is handed over through tc.QueueMC.Produce as the last step; nothing here
            // waits for the operation to finish.
            tc.QueueMC.Produce(msg);
        }

        /// <summary>
        /// Writes text to the status label in red; callers pass an empty string to clear the
        /// previous message, which leaves the colour red.
        /// </summary>
        private void Info(String text)
        {
            toolStripStatusLabel3.ForeColor = Color.Red;
            toolStripStatusLabel3.Text = text;
        }

        /// <summary>
        /// Does what InitOpNoCheck does, plus a Yes/No prompt when the local current directory is a
        /// special folder; returns false only when the user answers No.
        /// </summary>
        private bool InitOpWithCheck()
        {
            InitOpNoCheck();
            // Dont want to take chances when it comes to writing to win system folders etc
            string curDir = localFileSystem.CurrentDir;
            if (curDir.StartsWith("::")
                && (MessageBox.Show(
                "Operations on special folder is discouraged, but maybe it is "
                + 
                "perfectly sensible.\r\n"
                + "Note: Names of special folders can contain illegal characters for normal folders.\r\n"
                + " 1. Preferred process is to enter special folder and operate at this level, i.e. normal folders.\r\n"
                + " 2. Manually remove illegal characters from special folder name, usually quotes.  \r\n\r\nDo you wish to continue ? ",
                "Operation Discouraged", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No))
                return false;
            return true;
        }

        /** This method provides general boundary checking on the operation to be performed.
         * It also (1/03/08) sets up all the filter information.
         */ 
        private void InitOpNoCheck()
        {
            // Without a valid license the window is asked to close; execution still continues with
            // the steps below in this call.
            if (!LicenseStrings.RegStatus)
                Close();

            // JustDoIt is cleared at the start of every operation, so a value set during an
            // earlier one does not carry over.
            OptionsSpace.Options.JustDoIt = false;

            // Flat mode lasts for one operation only: it is switched off here, the cached root
            // folder listing is trimmed and the location cache cleared, so later listings are not
            // served from those caches.
            if (OptionsSpace.Options.FlatOperation)
            {
                OptionsSpace.Options.FlatOperation = !OptionsSpace.Options.FlatOperation;
                Cache.CacheItems.TrimCacheByOp(ThreadMessagesSpace.FHOperations.FHListFolder, @"/$/");
                Util.Ut.ClearLocationCache();
            }
            // A filter entry starting with '>' is taken as a raw regular expression, with the
            // prefix removed and no escaping applied.
            string starChar = ">";
            Info("");

            // Filters are rebuilt from the Filter string each time, so entries from earlier
            // operations never accumulate.
            OptionsSpace.Options.Filters.Clear();

            OptionsSpace.Options.FilterString = Filter;
            // Entries are split on ';' and empty ones skipped; for example *.txt;>^a\d+ gives
            // ^.*\.txt$ and ^a\d+.
            foreach (string filt in Filter.Split(';'))
            {
                if (!String.IsNullOrEmpty(filt))
                {
                    String flt = filt;
                    if (flt.StartsWith(starChar))
                        flt = flt.Substring(1);
                    else
                        flt = "^" + flt.Trim().Replace(".", "\\.").Replace("*", ".*").Replace("?", ".") + "$";

                    // An entry that is just '>' leaves an empty string and is dropped here.
                    if (!String.IsNullOrEmpty(flt))
                    {
                        OptionsSpace.Options.Filters.Add(flt.Trim());
                    }
                }
                
            }

            // Amazon S3 does not support random access for the time being.
            // So this is not used.
            OptionsSpace.Options.SplitDownload = false;
        }

        /// <summary>
        /// Returns true only when the bucket parsed from the path is found in Util.Ut.BucketInfo
        /// and its BucketClass flag is set; every other outcome returns false.
        /// </summary>
        private bool WritingToCalvotecBucket(string remote)
        {
            try
            {
                BucketAndKeyName Bkname = new BucketAndKeyName(remote);
                // The indexer throws for a bucket that is not known, and so does parsing a bad
                // path. Both are caught and reported as not a Calvotec bucket, so any failure
                // refuses the write.
                BucketClass bkClass = Util.Ut.BucketInfo[Bkname.BucketName];
                if (bkClass.CalvotecBucket)
                    return true;
            }
            catch
            {
            }
            return false;
        }


        /** This is the base of the upload process.
         * Files are from the local file system going up as individual S3 objects. */
        private void LocalToRemote_Click(object sender, EventArgs e)
        {
            // The special-folder prompt comes before the batch checks, and either one can stop the
            // upload.
            if (!InitOpWithCheck())
                return;

            if (!InitBatch(ThreadMessagesSpace.Operations.OpLocalToRemote))
                return;

            string remoteParent = s3RemoteFileSystem.ParentFolderItem.Path;
            // "/$/" is the remote root, where buckets are listed, so there is no upload
            // destination there.
            if (remoteParent == @"/$/")
            {
                Info("No Bucket Selected");
                return;
            }

            ArrayList lcl = localFileSystem.MySelectedItems;
            if (lcl.Count == 0)
            {
                Info("Select Something to Transfer");
                return;
            }

            // The check reads the remote current folder, which is the destination, rather than any
            // selected item.
            if (!WritingToCalvotecBucket(remoteParent))
            {
                Info("Trying to write to a non Calvotec bucket");
                return;
            }

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpLocalToRemote); // done for a progress meter

            // For uploads the context carries the local selection; the remote view is passed
            // alongside it.
            ThreadMessagesSpace.ContextPWS ctx = new ThreadMessagesSpace.ContextPWS(ThreadMessagesSpace.Operations.OpLocalToRemote,
                lcl, localFileSystem, s3RemoteFileSystem, this);
            SetBatchData(ctx);
            
            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation,
                ctx);
            tc.QueueMC.Produce(msg);
        }


        /** This is the base operations of the download process.
         * The remote operations are less complicated than upload
         *because of the nature of tading of S3 for Windows file system.
         *So we rely on the local file system mechanism to some extent.
         * In upload we would have trouble doing over a set of files with
         * different local file prefixes.
         * This is in addition to the omission of a file system
         * argument i.e. Local file system is all there is equivalent
         * to a Win system folder or file.
         */
        private void RemoteToLocal_Click(object sender, EventArgs e)
        {
            if (!InitOpWithCheck())
                return;

            if (!InitBatch(ThreadMessagesSpace.Operations.OpRemoteToLocal))
                return;
        
            // Downloads need the local current item to report both IsFolder and IsFileSystem.
            if (!localFileSystem.ParentFolderItem.IsFolder || !localFileSystem.ParentFolderItem.IsFileSystem)
            {
                Info("Select a Valid Local Folder");
                return;
            }
            ArrayList rmt = s3RemoteFileSystem.MySelectedItems;
            if (rmt.Count == 0)
            {
                Info("Select Something to Transfer");
                return;
            }

            String curDir = localFileSystem.CurrentDir;

            String windowsDirectory = System.Environment.SystemDirectory;
            // Two prefixes come from the system directory. Anything under its parent is blocked
            // outright, while that parent's parent is compared for equality, so only that exact
            // directory gets a prompt, not its subfolders.
            String parentOfFolder = AmazonFileSystem.PathBuilder.ParentOfFolder(windowsDirectory);
            String parentOfParentOfFolder = AmazonFileSystem.PathBuilder.ParentOfFolder(parentOfFolder);

            // An empty prefix disables this guard.
            if (parentOfFolder != "" && curDir.StartsWith(parentOfFolder))
            {
                MessageBox.Show(
                    "Copying directly to the Windows folder is not allowed. \n"
                    + "Create a temporary folder and copy to that and then copy from there to Windows with windows Explorer. \n"
                    + "Interferring with the Windows folder can be dangerous and Calvotec does not wish to damage your system."
                    , "Operation not allowed", MessageBoxButtons.OK);
                return;
            }

            if (curDir == parentOfParentOfFolder || curDir.StartsWith("::"))
                if (MessageBox.Show(
                    "Copying directly to the root folder or a special folder is discouraged, but maybe it is "
                    + "perfectly sensible. "
                    + "Do you wish to continue ? ",
                    "Operation Discouraged", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    return;

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpRemoteToLocal); // done for a progress meter

            // For downloads the context carries the remote selection instead of the local one.
            ThreadMessagesSpace.ContextPWS ctx = new ThreadMessagesSpace.ContextPWS(ThreadMessagesSpace.Operations.OpRemoteToLocal,
                rmt, localFileSystem, s3RemoteFileSystem, this);
            SetBatchData(ctx);

            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation,
                ctx);
            tc.QueueMC.Produce(msg);
        }

        /** Delete a bucket.  Prompt type questions.
         * Please see DlgBucketDelete.
         * 
         */
        private void RemoteDeleteBucket_Click(object sender, EventArgs e)
        {

            // Uses InitOpNoCheck, so no special-folder prompt appears for bucket deletion.
            InitOpNoCheck();

            ArrayList rmt = s3RemoteFileSystem.MySelectedItems;
            if (rmt.Count == 0)
            {
                Info("Select Something to Delete");
                return;
            }
            // Exactly one item is required; an empty selection and a multiple one each get their
            // own message.
            if (rmt.Count != 1)
            {
                Info("Select One Bucket Only to Delete");
                return;
            }
            try
            {
                // A selected item with a non-empty key is refused because only a bucket itself may
                // be chosen; a path that fails to parse is reported as an unknown bucket.
                BucketAndKeyName BKName =
                    new BucketAndKeyName(((BaseFileSystem.IBaseFolderItem)rmt[0]).Path);
                if (BKName.KeyName != "")
                {
                    Info("Select a Bucket Only. ");
                    return;
                }
            }
            catch
            {
                Info("Have no knowledge of this bucket. Restart Calvotec!");
                return;
            }
            if (!WritingToCalvotecBucket(((BaseFileSystem.IBaseFolderItem)rmt[0]).Path))
            {
                Info("Trying to delete a non Calvotec bucket");
                return;
            }


            // The dialog starts from the stored batch size and flat mode; only OK writes the
            // user's choices back to the options, and Cancel leaves them untouched.
            DlgBucketDelete dlg = new DlgBucketDelete();
            dlg.FlatMode = OptionsSpace.Options.FlatOperation;
            dlg.BatchSize = OptionsSpace.Options.DeleteBatchSize;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;
            OptionsSpace.Options.DeleteBatchSize = dlg.BatchSize;
            OptionsSpace.Options.FlatOperation = dlg.FlatMode;
            // The cached root listing is trimmed so a later root listing is not served from the
            // cache.
            Cache.CacheItems.TrimCacheByOp(ThreadMessagesSpace.FHOperations.FHListFolder, @"/$/");

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpRemoteDeleteBucket); // done for a progress meter

            // Unlike the transfers, no batch name is copied into this context.
            ThreadMessagesSpace.ContextPWS ctx = new ThreadMessagesSpace.ContextPWS(ThreadMessagesSpace.Operations.OpRemoteDeleteBucket,
                rmt, localFileSystem, s3RemoteFileSystem, this);

            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation,
                ctx);
            tc.QueueMC.Produce(msg);
        }

        /** Delete keys from a bucket.  Prompting may not be useful here.*/
        private void RemoteDeleteKey_Click(object sender, EventArgs e)
        {

            InitOpNoCheck();

            ArrayList rmt = s3RemoteFileSystem.MySelectedItems;
            if (rmt.Count == 0)
            {
                Info("Select Something to Delete");
                return;
            }
            // Every selected item is checked. A bucket itself, with an empty key or a bare "/" key
            // on a path not ending in "//", sends the user to Delete Bucket, and nothing is
            // deleted.
            foreach (BaseFileSystem.IBaseFolderItem i in rmt)
            {
                BucketAndKeyName BKName = new BucketAndKeyName(i.Path);
                if (((BKName.KeyName == @"/") && !i.Path.EndsWith(@"//"))
                    || (BKName.KeyName == ""))
                {
                    Info(@"Use Delete Bucket");
                    return;
                }
            }
            // Only the first item's bucket is checked, so the whole selection passes or fails on
            // that one.
            if (!WritingToCalvotecBucket(((BaseFileSystem.IBaseFolderItem)rmt[0]).Path))
            {
                Info("Trying to delete from a non Calvotec bucket");
                return;
            }

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpRemoteDeleteKey); // done for a progress meter

            ThreadMessagesSpace.ContextPWS ctx = new ThreadMessagesSpace.ContextPWS(ThreadMessagesSpace.Operations.OpRemoteDeleteKey,
                rmt, localFileSystem, s3RemoteFileSystem, this);

            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation,
                ctx);
            tc.QueueMC.Produce(msg);
        }

        /// <summary>
        /// Clears the status line only, without running InitOpNoCheck, so the filters from the
        /// previous operation are left as they were.
        /// </summary>
        private void localDeleteBtn_Click(object sender, EventArgs e)
        {
            Info("");
            ArrayList lcl = localFileSystem.MySelectedItems;
            if (lcl.Count == 0)
            {
                Info("Select Something to Delete");
                return;
            }

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpDeleteLocal); // done for a progress meter

            ThreadMessagesSpace.ContextPWS ctx = new ThreadMessagesSpace.ContextPWS(ThreadMessagesSpace.Operations.OpDeleteLocal,
                lcl, localFileSystem, s3RemoteFileSystem, this);

            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation,
                ctx);
            tc.QueueMC.Produce(msg);
        }

        /// <summary>
        /// Validates the name, then builds a single order: at the remote root "/$/" a new bucket
        /// with S3 properties from a dialog, elsewhere a folder key inside the current bucket. The
        /// order is queued directly as a work sheet with Status true, not as an operation request.
        /// </summary>
        private void RemoteMkDir(String newRemoteDir)
        {
            InitOpNoCheck();

            if (!Util.Ut.CheckLegalChars(newRemoteDir))
            {
                Info("Illegal Name");
                return;
            }

            String newBucket;

            string curDir = s3RemoteFileSystem.ParentFolderItem.Path;
            // At the root "/$/" a new name means a new bucket, so there is no bucket to check yet.
            // Below the root it means a folder key inside the current bucket, which must be a
            // Calvotec bucket.
            if (curDir != @"/$/")
            {
                if (!WritingToCalvotecBucket(curDir))
                {
                    Info("Trying to write to a non Calvotec bucket");
                    return;
                }
            }
            S3Properties s3Pe = null;
            ThreadMessagesSpace.Order ord = null;
            if (curDir == @"/$/")
            {
                DlgS3Properties dlgAmazon = new DlgS3Properties();
                // The dialog is seeded with the mode, canned access and location of the properties
                // object built from S3PropertiesGlobal.
                s3Pe = new S3Properties(OptionsSpace.Options.S3PropertiesGlobal);
                dlgAmazon.Mode = s3Pe.Mode;
                dlgAmazon.Canned = s3Pe.Canned;
                dlgAmazon.LocationS3 = s3Pe.Location;
                
                if (dlgAmazon.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // An EU location requires a name that passes the strict bucket check; any
                    // other location lets the user keep a non-conforming name after confirming.
                    if (dlgAmazon.LocationS3 == "EU")
                    {
                        if (!Util.Ut.CheckBucketLegalChars(newRemoteDir))
                        {
                            Info("Illegal Name");
                            return;
                        }
                    }
                    else
                    {
                        if (!Util.Ut.CheckBucketLegalChars(newRemoteDir))
                        {
                            if (Util.MyMessageBox.Show(
                                 "The bucket name does not conform to the new recommended standards which provides advantages.\r\n"
                                + "No Capitals and no funny chars, start with char. or number and '-' and '.' allowed, do not end with '-', No. of char. between 4 & 63 (incl.)\r\n"
                                + "The old format will be used if you wish to continue (with restrictions). \r\n"
                                + "Do You Wish to Continue ?",
                                "Advice",
                                MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                                return;
                        }
                    }
                    // Mode is set to PlainMode whatever the dialog showed, while canned access and
                    // location come from the dialog.
                    s3Pe.Mode = S3Type.PlainMode;
                    s3Pe.Canned = dlgAmazon.Canned;
                    s3Pe.Location = dlgAmazon.LocationS3;
                }
                else
                    return;

                newBucket = newRemoteDir;
                // This check comes after the dialog, so a clash with an external bucket in use is
                // reported only after the user has filled in the properties.
                if (Util.Ut.IsExternalBucket(newBucket))
                {
                    Info("Illegal Name: Same as an external bucket currently in use");
                    return;
                }
                ord = new ThreadMessagesSpace.OrdRemoteMkBck(newBucket, s3Pe); // Omit access control list from gui -- admin stuff
            }
            else
            {
                // The trailing '/' makes the new name a folder key, and bucket and key are split
                // from the combined path.
                BucketAndKeyName Bkname = new BucketAndKeyName(curDir + newRemoteDir + "/");
                newBucket = Bkname.BucketName;
                String newDirKey = Bkname.KeyName;
                ord = new ThreadMessagesSpace.OrdRemoteMkDir(newBucket, newDirKey);
                ord.Fop = ThreadMessagesSpace.FHOperations.FHGUIRemoteMkDir;
            }
            // Controls are locked before the work sheet is queued.
            LockControls(false);
            
            List<ThreadMessagesSpace.Order> lord = new List<ThreadMessagesSpace.Order>();
            lord.Add(ord);
            ThreadMessagesSpace.WorkSheet ws = new ThreadMessagesSpace.WorkSheet(ThreadMessagesSpace.Operations.OpRemoteMkDir, lord );
            ThreadMessagesSpace.CentralCommMsg msg = new ThreadMessagesSpace.CentralCommMsg(ThreadMessagesSpace.CMType.WorkSheetEditted, ws);
            msg.Status = true;
            tc.QueueMC.Produce(msg);
        }

        private void RemoteMkDir_Click(object sender, EventArgs e)
        {
            RemoteMkDir(RemoteMkDirTextBox.Text);
        }


        private void createBucketToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DlgMkDir dlg = new DlgMkDir();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                RemoteMkDir(dlg.Folder);
            }
        }

        
        /// <summary>
        /// Returns null if the dialog is cancelled. On OK the name is always filled in, and error
        /// is set to "Illegal Name" when the name fails CheckLegalChars, so callers must check it.
        /// </summary>
        public SimpleDialogue DlgNewFolderName()
        {
            SimpleDialogue badst = new SimpleDialogue();

            DlgMkDir dlg = new DlgMkDir();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!Util.Ut.CheckLegalChars(dlg.Folder))
                    badst.error = "Illegal Name";
                badst.name = dlg.Folder;
                return badst;
            }
            return null;
        }

        private void mkDirToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            DlgMkDir dlg = new DlgMkDir();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                RemoteMkDir(dlg.Folder);
            }
        }

        /// <summary>
        /// Creates the folder only when the local current item is a real file-system folder;
        /// otherwise nothing is created, but the view is refreshed in both cases.
        /// </summary>
        private void LocalMkDir(String newLocalDir)
        {
            if (!Util.Ut.CheckLegalChars(newLocalDir))
            {
                Info("Illegal Name");
                return;
            }
            string curDir = localFileSystem.ParentFolderItem.Path;
            if (localFileSystem.ParentFolderItem.IsFolder && localFileSystem.ParentFolderItem.IsFileSystem)
            {
                Util.Ut.MkDir(curDir, newLocalDir, Util.Ut.MyMinValue());
            }
            localFileSystem.RefreshView();
        }

        private void LocalMkDir_Click(object sender, EventArgs e)
        {
            // Only this button path runs InitOpWithCheck; the menu handlers below call LocalMkDir
            // without the special-folder prompt.
            if (!InitOpWithCheck())
                return;
            String newLocalDir = LocalMkDirTextBox.Text;
            LocalMkDir(newLocalDir);
        }

        private void localMkDirToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DlgMkDir dlg = new DlgMkDir();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LocalMkDir(dlg.Folder);
            }
        }

        private void mkDirToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DlgMkDir dlg = new DlgMkDir();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LocalMkDir(dlg.Folder);
            }
        }

        /// <summary>
        /// Clicking the sorted column flips the order, while a different column starts ascending.
        /// The comparer object is shared with the remote view, so its column and order carry over
        /// between the two lists; nothing happens if no comparer exists yet.
        /// </summary>
        private void LocalColumn_Click(object sender, ColumnClickEventArgs e)
        {
            Info("");
            if (_lvwItemComparer == null)
                return;
            if (e.Column == _lvwItemComparer.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (_lvwItemComparer.Order == SortOrder.Ascending)
                    _lvwItemComparer.Order = SortOrder.Descending;
                else
                    _lvwItemComparer.Order = SortOrder.Ascending;
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _lvwItemComparer.SortColumn = e.Column;
                _lvwItemComparer.Order = SortOrder.Ascending;
            }

            localFileSystem.DoSort(_lvwItemComparer);
        }

        /// <summary>
        /// Uses the same toggle on the same comparer: clicking column 0 here after column 0 was
        /// sorted ascending in the local list sorts descending.
        /// </summary>
        private void RemoteColumn_Click(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            Info("");
            if (e.Column == _lvwItemComparer.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (_lvwItemComparer.Order == SortOrder.Ascending)
                    _lvwItemComparer.Order = SortOrder.Descending;
                else
                    _lvwItemComparer.Order = SortOrder.Ascending;
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _lvwItemComparer.SortColumn = e.Column;
                _lvwItemComparer.Order = SortOrder.Ascending;
            }

            s3RemoteFileSystem.DoSort(_lvwItemComparer);
        }

        /// <summary>
        /// Lays out five side-by-side strips by scaling a 972-pixel design width: two file lists
        /// 400 wide and three panels 55 wide. At width 972 that totals 400+55+55+400+55=965, and at
        /// width 486 integer division gives 200 and 27.
        /// </summary>
        private void ResizeForm(object sender, EventArgs e)
        {
            Form f = (Form)sender;

            int BOTTMHITE = 24;
            int STATUHITE = 18;
            int FOLDRHITE = 39;

            // Height of window between header top and grip.
            int fht = f.Size.Height - STATUHITE - BOTTMHITE - FOLDRHITE - 40;

            int fw = f.Size.Width;
            int mxWdth = 972;

            int nBrWd = 400 * fw / mxWdth;
            int bkWd = 55 * fw / mxWdth;  // Width of back bar

            // Everything starts below the top bar (24) and the folder row (39), at y = 63.
            int vPos = BOTTMHITE + FOLDRHITE;

            localFileSystem.Location = new Point(0, vPos);
            localFileSystem.Size = new Size(nBrWd, fht);

            LocalPanel.Location = new Point(nBrWd, vPos);
            LocalPanel.Size = new Size(bkWd, fht);

            TransferCommandPanel.Location = new Point(nBrWd + bkWd, vPos);
            TransferCommandPanel.Size = new Size(bkWd, fht);

            s3RemoteFileSystem.Location = new Point(nBrWd + bkWd + bkWd, vPos);
            s3RemoteFileSystem.Size = new Size(nBrWd, fht);

            S3RemotePanel.Location = new Point(nBrWd + bkWd + bkWd + nBrWd, vPos);
            S3RemotePanel.Size = new Size(bkWd, fht);

            // Columns
            int enough = 6;
            // Each header is its scaled design width less 6; at width 972 they are 129, 79, 54 and
            // 114, together 376 within the 400-wide list.
            localFileSystem.ColumnHeaderName.Width = 135 * fw / mxWdth - enough;
            localFileSystem.ColumnHeaderSize.Width = 85 * fw / mxWdth - enough;
            localFileSystem.ColumnHeaderType.Width = 60 * fw / mxWdth - enough;
            localFileSystem.ColumnHeaderDateModified.Width = 120 * fw / mxWdth - enough;
            s3RemoteFileSystem.ColumnHeaderName.Width = 135 * fw / mxWdth - enough;
            s3RemoteFileSystem.ColumnHeaderSize.Width = 85 * fw / mxWdth - enough;
            s3RemoteFileSystem.ColumnHeaderType.Width = 60 * fw / mxWdth - enough;
            s3RemoteFileSystem.ColumnHeaderDateModified.Width = 120 * fw / mxWdth - enough;

            // Folder panels keep a fixed height of 40, and the remote one is aligned with the
            // remote list's x position.
            localFolderPanel.Size = new Size((380) * fw / mxWdth, 40);
            localFolderTextBox.Size = new Size((270) * fw / mxWdth, 20);
            remoteFolderPanel.Location = new Point(nBrWd + bkWd + bkWd, BOTTMHITE);
            remoteFolderPanel.Size = new Size((380) * fw / mxWdth, 40);
            RemoteFolderTextBox.Size = new Size((270) * fw / mxWdth, 20);
        }
    }
}
