using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

using ThreadCentralSpace;
using ThreadMessagesSpace;
using WindowForms;
using S3Transfer.FileSystems.Windows;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The form's constructor and the members the other partial files use.
    /// </summary>
    public partial class AmazonS3Transfer : Form, IAST
    {
        internal static ThreadCentral tc;
        internal Thread centralThread;
        TransferStatus tranny;
        FolderItemComparer _lvwItemComparer;
        FolderViewerDialog folderViewer;

        ActiveLock3_5NET._IActiveLock activeLock;
        bool Trial;
        bool upgrade;
        int majorOS;
        bool controlsLocked;

        AutoResetEvent batchAutoEvent;
        int batchCnt;

        ShellDataObject dataObj;

        // Web-link dialog settings, kept from one use of the dialog to the next.
        DateTime expiresDate;
        DateTime expiresTime;
        bool dateOverMinutes;
        int timeUpDown;
        bool useSSL;

        // Testing only (Tester, TestTimer).
        bool debug;
        int reason;
        int testState;
        int testTimerTick;
        int testubState;
        TestAddItem ltestAddItem;
        TestAddItem rtestAddItem;

        public AmazonS3Transfer()
        {
            InitializeComponent();
            // Mono scales the controls for AutoScaleBaseSize on Load, after ResizeForm laid them out.
            Load += ResizeForm;
            LoadOptions();
            // The licence state Form1_Load tests; it runs again there after a first-run Options
            // dialog, so that it locks to the credentials just entered.
            ActiveLockAccess();

            localFileSystem.AST = this;
            s3RemoteFileSystem.AST = this;
            _lvwItemComparer = new FolderItemComparer();
            folderViewer = new FolderViewerDialog();

            s3RemoteFileSystem.AllowDrop = true;
            s3RemoteFileSystem.DragEnter += new DragEventHandler(s3RemoteFileListView_DragEnter);
            s3RemoteFileSystem.DragOver += new DragEventHandler(s3RemoteFileListView_DragOver);
            s3RemoteFileSystem.DragDrop += new DragEventHandler(s3RemoteFileListView_DragDrop);
            s3RemoteFileSystem.ItemDrag += new ItemDragEventHandler(s3RemoteFileListView_ItemDrag);
            s3RemoteFileSystem.QueryContinueDrag += new QueryContinueDragEventHandler(s3RemoteFileListView_QueryContinueDrag);

            tc = new ThreadCentral(this);
            centralThread = new Thread(new ThreadStart(tc.ThreadCentralStart));
            centralThread.Name = "ThreadCentral";
            centralThread.SetApartmentState(ApartmentState.MTA);
            centralThread.IsBackground = true;
            centralThread.Start();
        }

        public ThreadCentral Tc
        {
            get { return tc; }
        }

        public ITransferStatus Tranny
        {
            get { return tranny; }
        }

        public IFileSystemListView LocalFileSystem
        {
            get { return localFileSystem; }
        }

        public IFileSystemListView S3RemoteFileSystem
        {
            get { return s3RemoteFileSystem; }
        }

        /// <summary>
        /// Reads the batch entries the database thread stored into Ut.Batches.
        /// </summary>
        private void ReadBatches()
        {
            DBSqlSpace.DBMessageReciever.ReadBatches(Util.Ut.Batches);
        }

        /// <summary>
        /// Upload of items dropped on the remote pane: parent is their local folder, the target
        /// the folder the remote pane shows.
        /// </summary>
        private void LocalToRemote(ArrayList items, string parent)
        {
            string remoteParent = s3RemoteFileSystem.ParentFolderItem.Path;
            if (remoteParent == @"/$/")
            {
                Info("No Bucket Selected");
                return;
            }
            if (!WritingToCalvotecBucket(remoteParent))
            {
                Info("Trying to write to a non Calvotec bucket");
                return;
            }

            LocalNewFolderView(parent);
            TransferStatus_Load(Operations.OpLocalToRemote);

            ContextPWS ctx = new ContextPWS(Operations.OpLocalToRemote,
                items, localFileSystem, s3RemoteFileSystem, this);
            tc.QueueMC.Produce(new CentralCommMsg(CMType.GuiRequestsOperation, ctx));
        }
    }
}
