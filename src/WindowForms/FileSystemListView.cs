/*
 * Shows the contents of one folder from the Windows shell, S3 or a DB-backed file system in a
 * virtual-mode list view, building each row only when the control asks for it. SetListViewItems
 * fetches a folder's items directly for Shell and DB. For S3 it queues a grab-items order, and a
 * 100 ms timer polls an AutoResetEvent until the result can be read from folderItems. In both
 * cases the items are copied into arrFolderItems with folders ahead of files, and VirtualListSize
 * is set to their count. RetrieveVirtualItem then turns indices into ExplorerListViewItem rows
 * cached in arrCacheItems. Initialize must run after construction and before any navigation,
 * because it creates that cache and loads the root folder.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AmazonFileSystem;
using BaseFileSystem;
using Shell32FileSystem;
using ThreadMessagesSpace;
using Util;

#endregion

namespace WindowForms
{
    [ToolboxItem(true)]
    public class FileSystemListView : BaseExplorerListView, IFileSystemListView
    {
        /// <summary>
        /// Used both as the timer interval in milliseconds and as the value refreshCnt holds while
        /// an S3 grab is pending.
        /// </summary>
        private const int refreshSet = 100;
        /// <summary>
        /// Selects which root, folder type and loading path the control uses; Shell is 0, S3 is 1
        /// and DB is 2.
        /// </summary>
        public enum FileSystem : int
        {
            Shell = 0,
            S3,
            DB
        }

        #region CLASS DATA MEMBERS

        #region FIELDS

        /// <summary>
        /// Container for the designer created components
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Stores the parent shell item for listview.  We save this so the user can
        /// always move up the tree
        /// </summary>
        private ExplorerListViewItem _parentListViewItem;
        /// <summary>
        /// Item of the folder one level above the one shown, set by AddParentItem; UpOne navigates
        /// to it.
        /// </summary>
        private ExplorerListViewItem _grandParentListViewItem;

        //<nonLocalized>
        /// <summary>
        /// Handles mapping folders/files to images for listview small icon images
        /// </summary>
        private SystemImageList _smallImageList;

        /// <summary>
        /// Handles mapping folders/files to images for listview large icon images
        /// </summary>
        private SystemImageList _largeImageList ;

        /// <summary>
        /// Root of the chosen file system, created by SetRoot; SetFolder builds the starting folder
        /// from it, and UpOne compares CurrentDir with its RootName.
        /// </summary>
        private BaseFileSystem.IBaseRoot root;
        /// <summary>
        /// Fixed per instance in the constructor; ShellOrS3 can switch it between DB and S3 later,
        /// but root is only rebuilt by a separate call to SetRoot.
        /// </summary>
        private FileSystem shellOrS3;
        /// <summary>
        /// Owning transfer form, which must be assigned before navigation; its text boxes receive
        /// the shown path and its lock methods are called around every load.
        /// </summary>
        public S3Transfer.Forms.AmazonS3Transfer AST;

        /// <summary>
        /// Path of the folder most recently passed to SetListViewItems, set before its items are
        /// fetched.
        /// </summary>
        private string currentDir;
        //</nonLocalized>

        private BaseFileSystem.IBaseFolderItems folderItems;
        /// <summary>
        /// Entries behind the virtual rows, folders first and then files, so row index i of the
        /// control maps to arrFolderItems[i] until the next load or sort.
        /// </summary>
        private ArrayList arrFolderItems;
        /// <summary>
        /// Row cache keyed by row index; it is created in Initialize and cleared whenever
        /// arrFolderItems is replaced or reordered, so stale rows are never reused.
        /// </summary>
        private SortedList arrCacheItems;
        /// <summary>
        /// Signalled when a queued S3 grab has finished; the timer tick polls it only while
        /// grabControl is set.
        /// </summary>
        private AutoResetEvent grabItemsAutoEvent;
        /// <summary>
        /// Byte total of the files listed, or of the selected entries once the selection changes.
        /// </summary>
        private long dirSize;
        /// <summary>
        /// Count of entries listed, or of selected entries once the selection changes.
        /// </summary>
        private long dirItems;
        /// <summary>
        /// Shared by all instances so each new control gets the next instance number.
        /// </summary>
        private static int cnt;
        /// <summary>
        /// Instance number: 0 is the first control created and writes to the remote folder box, any
        /// later one writes to the local folder box.
        /// </summary>
        private int which;
        /// <summary>
        /// True from queuing an S3 grab until the tick has taken its result.
        /// </summary>
        private bool grabControl;
        /// <summary>
        /// When true, navigation and loading methods return at once without changing the listing.
        /// </summary>
        private bool disableControl;
        /// <summary>
        /// Set by RefreshView and cleared when the S3 tick applies a new listing.
        /// </summary>
        private bool refreshing;
        /// <summary>
        /// Row found again after a refresh; the next timer tick selects it and clears the field.
        /// </summary>
        private ListViewItem keepItem;
        private bool _enableParentFolderSelection = true;
        /// <summary>
        /// Makes the first completed S3 load also run the form's one-time setup instead of only
        /// unlocking the controls.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// Holds refreshSet while an S3 grab is pending and -1 otherwise.
        /// </summary>
        private int refreshCnt = -1;
        /// <summary>
        /// Name of the entry selected before a refresh; RetrieveVirtualItem matches it against each
        /// new row's text.
        /// </summary>
        private string keep = "";

        #endregion

        #region METHODS

        #region Properties

        /// <summary>
        /// Event shared with the S3 loading path; SetListViewItems creates one if none was set
        /// here.
        /// </summary>
        public AutoResetEvent GrabItemsAutoEvent
        {
            get
            {
                return grabItemsAutoEvent;
            }
            set
            {
                grabItemsAutoEvent = value;
            }
        }

        public string CurrentDir
        {
            get
            {
                return currentDir;
            }
            set
            {
                currentDir = value;
            }
        }

        /// <summary>
        /// Exposes the backing list itself, so changes made by callers alter what the rows show;
        /// the row cache is not cleared by this setter.
        /// </summary>
        public ArrayList ArrFolderItems
        {
            get
            {
                return arrFolderItems;
            }
            set
            {
                arrFolderItems = value;
            }
        }

        public bool DisableControl
        {
            get
            {
                return disableControl;
            }
            set
            {
                disableControl = value;
            }
        }

        //SHELL OR S3
        public void ShellOrS3()
        {
            // Changes the mode only; call SetRoot afterwards so root and the folders built from it
            // match.
            shellOrS3 = OptionsSpace.Options.DBForDisplay ? FileSystem.DB : FileSystem.S3;
        }

        /// <summary>
        /// The S3 tick reads this field when the grab event is signalled, so the fetched items must
        /// be stored here before then.
        /// </summary>
        public BaseFileSystem.IBaseFolderItems FolderItems
        {
            get
            {
                return folderItems;
            }
            set
            {
                folderItems = value;
            }
        }

        public long DirSize
        {
            get
            {
                return dirSize;
            }
            set
            {
                dirSize = value;
            }
        }

        public long DirItems
        {
            get
            {
                return dirItems;
            }
            set
            {
                dirItems = value;
            }
        }
        #endregion Properties

        #region constructors

        /// <summary>
        /// Default constructor for control
        /// </summary>
        /// 
        public FileSystemListView()
        {
            InitializeComponent();

            // Post-increment below means the first control gets 0 and the second gets 1; for
            // example, a remote view created before a local one ends up with S3 or DB and Shell.
            which = cnt;

            if (cnt++ == 0)
            {
                shellOrS3 = OptionsSpace.Options.DBForDisplay ? FileSystem.DB : FileSystem.S3;

            }
            else
            {
                // Every instance after the first shows the local Windows shell.
                shellOrS3 = FileSystem.Shell;
            }
            // Icons are looked up by name in these system image lists, which Initialize attaches
            // to the control.
            _smallImageList = new SystemImageList(SystemImageListSize.SmallIcons);
            _largeImageList = new SystemImageList(SystemImageListSize.LargeIcons);
            // Virtual mode needs this handler: the control never holds rows itself and asks for
            // each visible index.
            RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(FileSystemListView_RetrieveVirtualItemHandler);
            DoubleClick += new EventHandler(FileSystemListView_DoubleClick);
            this.VirtualItemsSelectionRangeChanged += new ListViewVirtualItemsSelectionRangeChangedEventHandler(FileSystem_VirtualItemsSelectionRangeChanged);
            SelectedIndexChanged += new EventHandler(FileList_SelectedIndexChanged);
            // Placing the timer in components lets Dispose release it with the container.
            timer1 = new System.Windows.Forms.Timer(components);
            timer1.Enabled = true;
            timer1.Interval = refreshSet;
            timer1.Tick += new System.EventHandler(FileListView_Tick);
            // The root follows the mode chosen above, so it must come after shellOrS3 is set.
            SetRoot();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion constructors

        #region event handling
        private void FileSystemListView_DoubleClick(object sender, EventArgs e)
        {
            if (disableControl)
            {
                return;
            }
            // Only a single selected entry can be opened; zero or several selections do nothing.
            if (SelectedIndices.Count == 0 ||
                SelectedIndices.Count > 1)
            {
                return;
            }

            // Selected indices are row positions, which index arrFolderItems directly.
            BaseFileSystem.IBaseFolderItem folderItem = (BaseFileSystem.IBaseFolderItem)arrFolderItems[SelectedIndices[0]];

            if (folderItem.IsFolder)
            {
                // navigate into subfolder
                arrCacheItems.Clear();
                // Only folders navigate; double-clicking a file just clears keep below.
                BaseFileSystem.IBaseFolder folder = folderItem.GetFolder;

                SetListViewItems(folder);
                // Instance 0 is the remote view, any other one the local view, so the matching
                // path box on the form is updated.
                if (which == 0)
                {
                    AST.RemoteFolderTextBox.Text = folder.Path;
                }
                else
                {
                    AST.LocalFolderTextBox.Text = folder.Path;
                }
            }
            // A remembered selection from a refresh must not be reselected in the new folder.
            keep = "";
        } //eo FileSystemListView_DoubleClick

        /// <summary>
        /// This method provides delegation for operations upon indirect thread processing.
        /// 
        /// AST is the thread that performed the indirection.
        /// 
        /// Without this delegation, thread-switch exception occurs.
        /// 
        /// Interface IFileSystemListView 
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object ASTInvoke(Delegate method, params object[] args)
        {
            // Form.Invoke blocks until the delegate has run on the thread that owns AST and
            // returns its result.
            return AST.Invoke(method, args);
        }
        
        private delegate void UpOneDelegate();
        private delegate void UpdateTest();
        public void UpOne()
        {
            // Calls from another thread are re-posted to the control's thread and wait there until
            // the navigation is done.
            if (this.InvokeRequired)
            {
                UpOneDelegate del = new UpOneDelegate(UpOne);
                if (del != null)
                {
                    Invoke(del);
                }
                del -= new UpOneDelegate(UpOne);
                del = null;
                return;
            }
            if (disableControl)
            {
                return;
            }
            // Stops at the top: the remote view stops once it shows its root, and the local view
            // stops when the shell folder has fewer than two ancestors; any other instance number
            // skips this check.
            switch (which)
            {
                case 0:
                    if (CurrentDir == root.RootName)
                    {
                        return;
                    }
                    break;
                case 1:
                    // Shell32 COM objects are used here only to test how many parent levels the
                    // current path has.
                    Shell32.Shell s = new Shell32.ShellClass();
                    Shell32.Folder workingFolder = s.NameSpace(currentDir);
                    if (workingFolder.ParentFolder == null ||
                        workingFolder.ParentFolder.ParentFolder == null)
                    {
                        return;
                    }
                    break;
            }
            // AddParentItem must have run for the shown folder, since its one-level-up item is
            // taken as the target.
            BaseFileSystem.IBaseFolderItem folderItem = _grandParentListViewItem.FolderItem;
            if (folderItem.IsFolder)
            {
                // navigate to parent folder
                arrCacheItems.Clear();
                BaseFileSystem.IBaseFolder folder = folderItem.GetFolder;

                SetListViewItems(folder);
                if (which == 0)
                {
                    AST.RemoteFolderTextBox.Text = folder.Path;
                }
                else
                {
                    AST.LocalFolderTextBox.Text = folder.Path;
                }
            }
            keep = "";
        } //eo UpOne

        /// <summary>
        /// Accepts the same arguments as TestAddItem1 and does nothing.
        /// </summary>
        public void TestAddItem(BaseFileSystem.IBaseFolder folder, BaseFileSystem.IBaseFolderItems _items, List<int> sel)
        {
        }
        /// <summary>
        /// Calls to this method are removed from builds without the DEBUG symbol, so it only acts
        /// in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        public void TestAddItem1(BaseFileSystem.IBaseFolder folder, BaseFileSystem.IBaseFolderItems _items, List<int> sel)
        {
            // With no items and no selection it behaves like a normal navigation to folder.
            if (_items == null && sel == null)
            {
                SetListViewItems(folder);
                if (which == 0)
                {
                    AST.RemoteFolderTextBox.Text = folder.Path;
                }
                else
                {
                    AST.LocalFolderTextBox.Text = folder.Path;
                }
                return;
            }
            if (disableControl)
            {
                return;
            }
            // From here on the supplied items replace a fetch, and the indices in sel are selected
            // after loading.
            CurrentDir = folder.Path;
            if (which == 0)
            {
                AST.RemoteFolderTextBox.Text = folder.Path;
            }
            else
            {
                AST.LocalFolderTextBox.Text = folder.Path;
            }
            ArrayList folderList = new ArrayList();
            ArrayList fileList = new ArrayList();
            AST.LockControlsExceptFileListView(false);


            ClearItems();
            arrCacheItems.Clear();
            // optionally add parent folder item to our collection
            if (AllowParentFolderSelection)
            {
                AddParentItem(folder);
            }

            switch (shellOrS3)
            {
                case FileSystem.S3:
                case FileSystem.Shell:
                case FileSystem.DB:
                    while (true)
                    {
                        try
                        {
                            // Shrinking the virtual size first keeps the control from asking for
                            // rows of the old list while it is replaced.
                            VirtualListSize = 0;
                            folderItems = _items;
                            ClearItems();
                            arrCacheItems.Clear();
                        }
                        catch (Exception ex)
                        {
                            WebException webEx = ex as WebException;
                            if (webEx != null)
                            {
                                LogHandleWebException(webEx);
                            }
                            // OK retries the block, Cancel leaves the loop and goes on with
                            // whatever folderItems now holds.
                            if (MessageBox.Show(ex.Message + "\n", "Repeat", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                continue;
                            }
                        }
                        break;
                    }
                    // Folders go straight in; files are held back and appended after all folders,
                    // so folders always come first.
                    arrFolderItems = new ArrayList(folderItems.Count);
                    // add folders
                    foreach (BaseFileSystem.IBaseFolderItem fi in folderItems)
                    {
                        if (fi.IsFolder)
                        {
                            //*** folders already in listview
                            arrFolderItems.Add(fi);
                        }
                        else
                        {
                            // add files
                            fileList.Add(fi);
                        }
                    }

                    dirItems = folderItems.Count;
                    dirSize = 0;
                    foreach (BaseFileSystem.IBaseFolderItem fi in fileList)
                    {
                        dirSize += fi.Size;
                        arrFolderItems.Add(fi);
                    }
                    VirtualListSize = folderItems.Count;
                    AST.LockControlsExceptFileListView(true);
                    // Indices in sel are positions in the new arrFolderItems, so they must have
                    // been computed against that order.
                    foreach (int si in sel)
                    {
                        SelectedIndices.Add(si);
                    }
                    Invalidate();
                    break;
            }
        } ///TestAddItem

        #region SetListViewItems
        private void SetListViewItems(BaseFileSystem.IBaseFolder folder)
        {
            if (disableControl)
            {
                return;
            }

            // Recorded before fetching, so CurrentDir already names the new folder even if loading
            // fails.
            CurrentDir = folder.Path;

            ArrayList folderList = new ArrayList();
            ArrayList fileList = new ArrayList();
            // Form controls stay locked while the list loads and are unlocked with true once the
            // listing is in place.
            AST.LockControlsExceptFileListView(false);
            // The header follows the same option that makes ExplorerListViewItem show UTC or local
            // modification times.
            if (OptionsSpace.Options.TimeInUTC)
            {
                ColumnHeaderDateModified.Text = "Date Modified UTC";
            }
            else
            {
                ColumnHeaderDateModified.Text = "Date Modified";
            }

            ClearItems();
            arrCacheItems.Clear();
            // A row kept from the listing being replaced is not selected in this one.
            keepItem = null;
            //*** those serve S3/DB/Shell
            // optionally add parent folder item to our collection
            if (AllowParentFolderSelection)
            {
                // This only updates the current and one-up items used by RefreshView and UpOne; no
                // extra row is added to the list.
                AddParentItem(folder);
            }

            switch (shellOrS3)
            {
                case FileSystem.Shell:
                case FileSystem.DB:
                    // Shell and DB folders are read synchronously here; a failure shows the
                    // message with OK to retry and Cancel to give up.
                    while (true)
                    {
                        try
                        {
                            // Zeroed before folderItems changes so no row request can reach the
                            // old arrFolderItems with a now-wrong index.
                            VirtualListSize = 0;
                            folderItems = folder.Items();
                            ClearItems();
                            arrCacheItems.Clear();
                        }
                        catch (Exception ex)
                        {
                            WebException webEx = ex as WebException;
                            if (webEx != null)
                            {
                                LogHandleWebException(webEx);
                            }
                            if (MessageBox.Show(ex.Message + "\n", "Repeat", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                continue;
                            }
                        }
                        break;
                    }
                    // For example, 2 folders and files of 10, 20 and 30 bytes give arrFolderItems
                    // [folder, folder, 10, 20, 30], dirItems 5 and dirSize 60.
                    arrFolderItems = new ArrayList(folderItems.Count);
                    // add folders
                    foreach (BaseFileSystem.IBaseFolderItem fi in folderItems)
                    {
                        if (fi.IsFolder)
                        {
                            //*** folders already in listview
                            arrFolderItems.Add(fi);
                        }
                        else
                        {
                            // add files
                            fileList.Add(fi);
                        }
                    }

                    dirItems = folderItems.Count;
                    dirSize = 0;
                    foreach (BaseFileSystem.IBaseFolderItem fi in fileList)
                    {
                        dirSize += fi.Size;
                        arrFolderItems.Add(fi);
                    }
                    // Every entry becomes one row, and rows are built later in
                    // RetrieveVirtualItem.
                    VirtualListSize = folderItems.Count;
                    // A new listing starts at its first row (Mono keeps the old scroll offset).
                    if (VirtualListSize > 0)
                        EnsureVisible(0);
                    AST.LockControlsExceptFileListView(true);
                    Invalidate();
                    break;
                case FileSystem.S3:
                    // thread control is kept in S3

                    if (grabItemsAutoEvent == null)
                    {
                        grabItemsAutoEvent = new AutoResetEvent(false);
                    }
                    // Reset clears any signal left from an earlier grab so the tick cannot take a
                    // stale result.
                    grabItemsAutoEvent.Reset();

                    // Lets the timer tick start polling for this grab.
                    grabControl = true;

                    #region ThreadProcedure
                    // The grab order always gets a trailing slash, for example "bucket/dir"
                    // becomes "bucket/dir/" while "bucket/dir/" stays unchanged.
                    string dest = folder.Path;
                    if (!folder.Path.EndsWith("/"))
                    {
                        dest += "/";
                    }
                    refreshCnt = refreshSet;
                    ThreadMessagesSpace.OrdGrabItems ogi = new ThreadMessagesSpace.OrdGrabItems(dest);
                    List<ThreadMessagesSpace.Order> grabItemsOrderLL = new List<ThreadMessagesSpace.Order>();
                    grabItemsOrderLL.Add(ogi);
                    // One grab-items order is wrapped in a worksheet and a message carrying the
                    // event, then handed to the message queue; this method returns without
                    // waiting.
                    ThreadMessagesSpace.WorkSheet tbw = new ThreadMessagesSpace.WorkSheet(ThreadMessagesSpace.Operations.OpGrabItems, grabItemsOrderLL);
                    ThreadMessagesSpace.CentralCommMsg cmm = new CentralCommMsg(ThreadMessagesSpace.CMType.WorkSheetEditted, tbw);
                    cmm.procAre = grabItemsAutoEvent;
                    cmm.Status = true;
                    Ut.Tc.QueueMC.Produce(cmm);
                    #endregion ThreadProcedure
                    break;
            }

        } //eo SetListViewItems
        #endregion SetListViewItems

        /// <summary>
        /// Runs every refreshSet milliseconds on the UI thread: it first selects any row found
        /// again after a refresh, then checks whether an S3 grab has finished.
        /// </summary>
        private void FileListView_Tick(object sender, EventArgs e)
        {
            if (keepItem != null)
            {
                try
                {
                    // The finally clears keepItem even if selecting fails, so each kept row is
                    // tried only once.
                    keepItem.Selected = true;
                }
                finally
                {
                    keepItem = null;
                }
            }

            // Only S3 mode with a pending grab and an existing event goes on; Shell and DB loads
            // finish inside SetListViewItems.
            if (shellOrS3 == FileSystem.Shell || 
                shellOrS3 == FileSystem.DB ||
                !grabControl || grabItemsAutoEvent == null)
            {
                return;
            }

            // Waits at most 10 ms on the UI thread; the AutoResetEvent resets itself when this
            // returns true, so one grab is applied once.
            if (grabItemsAutoEvent.WaitOne(10, false))
            {
                ///// update listview
                refreshCnt = -1;
                refreshing = false;
                grabControl = false;

                // Same rebuild as the Shell and DB path: folders first, then files, with dirItems
                // counting all entries and dirSize summing file sizes.
                VirtualListSize = 0;
                ClearItems();
                arrCacheItems.Clear();
                // A null folderItems gives an empty list and no rows, and the controls are still
                // unlocked below.
                arrFolderItems = new ArrayList(folderItems != null ? folderItems.Count : 0);
                ArrayList fileList = new ArrayList();

                if (folderItems != null)
                {
                    foreach (BaseFileSystem.IBaseFolderItem fi in folderItems)
                    {
                        if (fi.IsFolder)
                        {
                            arrFolderItems.Add(fi);
                        }
                        else
                        {
                            // add files
                            fileList.Add(fi);
                        }
                    }
                    dirItems = folderItems.Count;
                    dirSize = 0;
                    foreach (BaseFileSystem.IBaseFolderItem fi in fileList)
                    {
                        dirSize += fi.Size;
                        arrFolderItems.Add(fi);
                    }

                    try
                    {
                      // Any exception while resizing or scrolling the list is caught here, and the
                      // tick goes on to invalidate and unlock the controls.
                      VirtualListSize = folderItems.Count;
                      if (VirtualListSize > 0)
                        EnsureVisible(0);
                    }
                    catch (Exception exx)
                    {
                      string error = exx.Message;
                    }
                }
                Invalidate();
                // The first completed load runs the form's one-time setup on AST's thread through
                // ASTInvoke, and later loads only unlock the controls.
                if (firstTime)
                {
                    firstTime = false;
                    Ut.GrabLocations();
                    AST.LockControls(true);
                    UpdateTest ut = new UpdateTest(AST.UpdateTest);
                    ASTInvoke(ut);
                    ut = null;
                }
                else
                {
                    AST.LockControlsExceptFileListView(true);
                }
            } /// items grabbed
        } /// FileListView_Tick


        /// <summary>
        /// Handler for when listview asks for virtual item
        /// </summary>
        private void FileSystemListView_RetrieveVirtualItemHandler(object sender, RetrieveVirtualItemEventArgs e)
        {
            // SortedList returns null for a missing key, so an index seen for the first time falls
            // through and builds its row.
            if (arrCacheItems[e.ItemIndex] != null)
            {
                e.Item = (ListViewItem)arrCacheItems[e.ItemIndex];
            }

            else
            {                
                // Indices beyond arrFolderItems get no item from this handler.
                if (e.ItemIndex < arrFolderItems.Count)
                {
                    e.Item = CreateListViewItem(
                        (BaseFileSystem.IBaseFolderItem)arrFolderItems[e.ItemIndex]);
                    arrCacheItems[e.ItemIndex] = e.Item;
                    // A refresh stores the old selection's name in keep; the first new row with
                    // that text becomes keepItem, and keep is cleared so only one row matches.
                    if (!string.IsNullOrEmpty(keep))
                    {
                        if (e.Item.Text == keep)
                        {
                            keep = "";
                            keepItem = e.Item;
                        }
                    }
                }
            }
        }      // eo RetrieveVirtualItemHandler

        /// <summary>
        /// Update item count when listview selections change
        /// </summary>
        private void FileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sender is cast to this control's own type, so the handler must only be attached to a
            // FileSystemListView.
            FileSystemListView l = (FileSystemListView)sender;
            dirItems = l.SelectedIndices.Count;

            dirSize = 0;
            // Sizes of every selected entry are summed, folders included, so dirSize now describes
            // the selection.
            if (dirItems > 0)
            {
                foreach (BaseFileSystem.IBaseFolderItem o in l.MySelectedItems)
                {
                    dirSize += o.Size;
                }
            }
        } /// eo FileList_SelectedIndexChanged

        /// <summary>
        /// Update item count when listview selections change
        /// </summary>
        private void FileSystem_VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            // Range changes in virtual mode are counted by the same code as single selection
            // changes.
            FileList_SelectedIndexChanged(sender, e);
        }	/// eo FileSystem_VirtualItemsSelectionRangeChanged
        #endregion event handling

        #region methods

        /// <summary>
        /// Create appropriate listview item from IBaseFolderItem
        /// </summary>
        /// <param name="folderItem"></param>
        /// <returns></returns>
        private ExplorerListViewItem CreateListViewItem(BaseFileSystem.IBaseFolderItem folderItem)
        {
            ExplorerListViewItem shellItem = null;

            // create appropriate type of listview item.  
            // We must distinguish between
            // FileSystem and non file system items (since Shell API
            // allows folders to not be part of the file system)
            if (folderItem.IsFolder && !folderItem.IsFileSystem)
            {
                shellItem = new SpecialFolderListViewItem(folderItem);
            }
            else if (folderItem.IsFolder)
            {
                shellItem = new FolderListViewItem(folderItem);
            }
            else
            {
                shellItem = new FileListViewItem(folderItem);
            }

            string fileName, drive;
            drive = "";
            if (folderItem.IsFolder)
            {
                fileName = "";
                //create Image for folder
            }
            else
            {
                //get Image based upon file extension
                fileName = Path.GetFileName(folderItem.Path);
            }
            // The first two characters decide the icon path; for example "C:\a.txt" gives drive
            // "C:" and fileName "a.txt", looked up as a file icon.
            if (folderItem.Path.Length > 2)
            {
                drive = folderItem.Path.Substring(0, 2);
            }
            // Folders look up their icon with an empty name, and paths starting with "::" are
            // looked up by the whole path; both use the folder flag true.
            if (fileName == "" || drive == "::")
            {
                if (drive == "::")
                {
                    fileName = folderItem.Path;
                }
                shellItem.ImageIndex = _smallImageList.IconIndex(fileName, true);
            }
            else
            {
                shellItem.ImageIndex = _smallImageList.IconIndex(fileName, false);
            }
            return shellItem;
        }

        /// <summary>
        /// Add parent folder object to top of our item collection
        /// </summary>
        /// <param name="folder"></param>
        private void AddParentItem(BaseFileSystem.IBaseFolder folder)
        {
            // Nothing changes for a folder without a parent, so the previous current and one-up
            // items are kept.
            if (folder.ParentFolder != null)
            {
                if (folder.ParentFolder.ParentFolder != null)
                {
                    // Despite the field name, _parentListViewItem gets the folder being shown, and
                    // the one-up item gets its parent.
                    _parentListViewItem = CreateListViewItem(folder.FolderItem);
                    _grandParentListViewItem = CreateListViewItem(folder.ParentFolder.FolderItem);
                }
                else //grab VD sRoot
                {
                    BaseFileSystem.IBaseFolder rootFolder;
                    // When the parent is the top level, both items are built from the root folder
                    // and its parent instead.
                    SetFolder(out rootFolder, root);
                    _parentListViewItem = CreateListViewItem(rootFolder.FolderItem);
                    _grandParentListViewItem = CreateListViewItem(rootFolder.ParentFolder.FolderItem);
                }
            }
        } //eo AddParentItem

        /// <summary>
        /// create a new listview item from shell item and add it to listview's item collection
        /// </summary>
        public void AddItem(BaseFileSystem.IBaseFolderItem folderItem)
        {
            // Adds a real item to Items, which does not feed the virtual rows built from
            // arrFolderItems.
            if (folderItem.IsFolder && !folderItem.IsFileSystem)
            {
                Items.Add(new SpecialFolderListViewItem(folderItem));
            }
            else if (folderItem.IsFolder)
            {
                Items.Add(new FolderListViewItem(folderItem));
            }
            else
            {
                Items.Add(new FileListViewItem(folderItem));
            }
            string fileName, drive;
            drive = "";
            if (folderItem.IsFolder)
            {
                fileName = "";
                //create Image for folder
            }
            else
            {
                //get Image based upon file extension
                fileName = Path.GetFileName(folderItem.Path);
            }
            if (folderItem.Path.Length > 2)
            {
                drive = folderItem.Path.Substring(0, 2);
            }
            if (fileName == "" || drive == "::")
            {
                if (drive == "::")
                {
                    fileName = folderItem.Path;
                }
                // The row just added is the last one, so its icon is set through Items.Count - 1,
                // using the same rule as CreateListViewItem.
                Items[Items.Count - 1].ImageIndex = _smallImageList.IconIndex(fileName, true);
            }
            else
            {
                Items[Items.Count - 1].ImageIndex = _smallImageList.IconIndex(fileName, false);
            }
        }

        #endregion methods

        #region properties
        /// <summary>
        /// Gets folder item that is used for up one level item in ListView
        /// </summary>
        public IExplorerListViewItem ParentItem
        {
            get
            {
                return _parentListViewItem;
            }
        }


        /// <summary>
        /// Get the shell item that is used for up one level item in the ListView
        /// </summary>
        public BaseFileSystem.IBaseFolderItem ParentFolderItem
        {
            get
            {
                // Needs _parentListViewItem to have been set by Initialize or AddParentItem.
                return _parentListViewItem.ShellFolderItem;
            }
        }
        /// <summary>
        /// We hide add file system images in favor of ourselves doing this
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageList SmallImageList
        {
            get
            {
                return base.SmallImageList;
            }
            set
            {
                base.SmallImageList = value;
            }
        }

        /// <summary>
        /// We hide add file system images in favor of ourselves doing this
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageList LargeImageList
        {
            get
            {
                return base.LargeImageList;
            }
            set
            {
                base.LargeImageList = value;
            }
        }

        /// <summary>
        /// We hide add file system images in favor of ourselves doing this
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImageList StateImageList
        {
            get
            {
                return base.StateImageList;
            }
            set
            {
                base.StateImageList = value;
            }
        }

        /// <summary>
        /// Return number of selected files
        /// </summary>
        [Browsable(false)]
        public int SelectedFileCount
        {
            get
            {
                // Counting builds the whole array first, so each call goes over the selection
                // twice.
                return SelectedFileItems.Length;
            }
        }
        /// <summary>
        /// Gets array of selected items that are files
        /// </summary>
        [Browsable(false)]
        public FileListViewItem[] SelectedFileItems
        {
            get
            {
                FileListViewItem[] items;
                // The rows are the list view items of the selected indices, as MySelectedItems
                // holds the IBaseFolderItem entries of arrFolderItems instead.
                if (SelectedIndices.Count == 0)
                {
                    items = new FileListViewItem[0];
                }
                else
                {   // Get count of file items selected
                    int count = 0;
                    // In virtual mode Items[index] asks RetrieveVirtualItem for the row, so every
                    // row here is an ExplorerListViewItem built by CreateListViewItem.
                    foreach (int index in SelectedIndices)
                    {
                        ExplorerListViewItem item = (ExplorerListViewItem)Items[index];
                        if (item.ShellItemType == ShellItemType.File)
                        {
                            count++;
                        }
                    }
                    // The first pass sizes the array exactly, and the second fills it in selection
                    // order.
                    items = new FileListViewItem[count];
                    int pos = 0;
                    // Add items thats are files to the array
                    foreach (int index in SelectedIndices)
                    {
                        ExplorerListViewItem item = (ExplorerListViewItem)Items[index];
                        if (item.ShellItemType == ShellItemType.File)
                        {
                            items[pos] = (FileListViewItem)item;
                            pos++;
                        }
                    }
                }
                // return the array
                return items;
            }
        }

        /// <summary>
        /// Gets and sets whether parent folder item is added at the top
        /// of the ListView
        /// </summary>
        [Category("Behavior")]
        public bool AllowParentFolderSelection
        {
            get
            {
                return _enableParentFolderSelection;
            }
            set
            {
                _enableParentFolderSelection = value;
            }
        }

        #endregion properties
        #endregion

        #region OTHER MEMBER FUNCTIONS

        #region Initialize
        /// <summary>
        /// Retrieve folder and load up the listview
        /// </summary>
        public void Initialize()
        {
            // before we do anything, set our image list 
            //(listview will copy bytes over, so we don't have to worry about keeping the SystemImageList objects
            //in memory)
            SystemImageListHelper.SetListViewImageList(this, _largeImageList, false);
            // Both system image lists are attached to the control before any row asks for an icon
            // index.
            SystemImageListHelper.SetListViewImageList(this, _smallImageList, false);
            BaseFileSystem.IBaseFolder folder;
            // SetFolder builds the starting folder from root, so SetRoot must already match the
            // current mode.
            SetFolder(out folder, root);
            BaseFileSystem.IBaseFolderItems folderItems = null;
            while (true)
            {
                try
                {
                    // The root's parent is listed only to find the entry that stands for the root
                    // itself.
                    folderItems = folder.ParentFolder.Items();
                }
                catch (Exception ex)
                {
                    WebException webEx = ex as WebException;
                    if (webEx != null)
                    {
                        LogHandleWebException(webEx);
                    }
                    if (MessageBox.Show(ex.Message + "\n", "Repeat", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        continue;
                    }
                }
                break;
            }
            // The row cache is first created here, so navigation and row requests before
            // Initialize have no cache to use.
            arrCacheItems = new SortedList();
            // A listing given up in the retry dialog leaves folderItems null: nothing to search.
            foreach (BaseFileSystem.IBaseFolderItem item in folderItems ?? new BaseFileSystem.BaseFolderItems())
            {
                // The entry whose name matches the root's title becomes the current-folder item
                // that RefreshView reloads from.
                if (item.Name == folder.Title)
                {
                    _parentListViewItem = new FolderListViewItem(item);
                    break;
                }
            }
            // Loads the root folder's contents, which also runs AddParentItem.
            SetListViewItems(folder);
        } /// eo Initialize

        /// <summary>
        /// resetListViewItems folder contents
        /// </summary>
        private delegate void RefreshViewDelegate();
        /// <summary>
        /// Reloads the shown folder; a refresh with no current-folder item yet does nothing.
        /// </summary>
        public void RefreshView()
        {
            //make sure this executed in the proper thread context
            if (this.InvokeRequired)
            {
                RefreshViewDelegate del = new RefreshViewDelegate(RefreshView);
                if (del != null)
                {
                    Invoke(del);
                }
                del -= new RefreshViewDelegate(RefreshView);
                del = null;
                return;
            }
                    
            keep = "";
            if (_parentListViewItem != null)
            {
                // Only a single selection is remembered, by name, so it can be found again after
                // reloading; any failure here just leaves keep empty.
                if (this.SelectedIndices.Count == 1)
                {
                    try
                    {
                        BaseFileSystem.IBaseFolderItem fi = (BaseFileSystem.IBaseFolderItem)arrFolderItems[this.SelectedIndices[0]];
                        keep = fi.Name;
                    }
                    catch
                    {
                        ;
                    }
                }
                refreshing = true;
                BaseFileSystem.IBaseFolderItem refreshItem = _parentListViewItem.ShellFolderItem;
                BaseFileSystem.IBaseFolder refreshFolder = refreshItem.GetFolder;
                // In S3 mode this only queues the grab, and the timer tick shows the new list and
                // reselects the kept row.
                SetListViewItems(refreshFolder);
            }              
        }

        private delegate void NewFolderViewDelegate(string fold, FileSystem mkr);
        /// <summary>
        /// Builds the folder type named by mkr, but how SetListViewItems fetches its items still
        /// follows this control's own mode.
        /// </summary>
        public void NewFolderView(string fold, FileSystem mkr)
        {
            //make sure this executed in the proper thread context
            if (this.InvokeRequired)
            {
                NewFolderViewDelegate d = new NewFolderViewDelegate(NewFolderView);
                if (d != null)
                {
                    Invoke(d, new object[] { fold, mkr });
                }
                d -= new NewFolderViewDelegate(NewFolderView);
                d = null;
                return;
            }

            BaseFileSystem.IBaseFolder folder;
            switch (mkr)
            {
                case FileSystem.Shell:
                    folder = new ShellFolder(fold);
                    break;
                case FileSystem.S3:
                    folder = new S3Folder(fold);
                    break;
                case FileSystem.DB:
                    folder = new DBFileSystem.DBFolder(fold);
                    break;
                default:
                    folder = new ShellFolder(fold);
                    break;
            }
            SetListViewItems(folder);
        } // eo NewFolderView

        #endregion Initialize
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Builds the root folder for the current mode: S3 and DB use the root's RootName, Shell
        /// uses its RootObject; a null vdir gives null.
        /// </summary>
        public void SetFolder(out BaseFileSystem.IBaseFolder shell32Folder, Object vdir)
        {
            if (vdir == null)
            {
                shell32Folder = null;
                return;
            }
            switch (shellOrS3)
            {
                case FileSystem.S3:
                    shell32Folder = new S3Folder(((BaseFileSystem.IBaseRoot)vdir).RootName);
                    break;
                case FileSystem.DB:
                    shell32Folder = new DBFileSystem.DBFolder(((BaseFileSystem.IBaseRoot)vdir).RootName);
                    break;
                case FileSystem.Shell:
                default:
                    shell32Folder = new ShellFolder(((BaseFileSystem.IBaseRoot)vdir).RootObject);
                    break;
            }
        } //eo SetFolder

        /// <summary>
        /// Each of the three modes gets its matching root; this must be called again after
        /// ShellOrS3 changes the mode.
        /// </summary>
        public void SetRoot()
        {
            switch (shellOrS3)
            {
                case FileSystem.S3:
                    root = new S3Root();
                    break;
                case FileSystem.Shell:
                    root = new ShellRoot();
                    break;
                case FileSystem.DB:
                    root = new DBFileSystem.DBRoot();
                    break;
            }
        } /// eo SetRoot

        #region DoSort
        /// <summary>
        /// sort our items based upon comparer implementation passed in
        /// </summary>
        /// <param name="comparer"></param>
        public void DoSort(FolderItemComparer comparer)
        {
            Ut.WaitCurse(true);
            
            // The list is emptied while sorting so the control requests no rows mid-sort, then
            // restored to the same count.
            int hold = VirtualListSize;
            VirtualListSize = 0;
            //sort our internal sort representation
            arrFolderItems.Sort(comparer);
            VirtualListSize = hold;
            // Cached rows belong to the old positions, so after the sort each index must be
            // rebuilt from its new entry.
            arrCacheItems.Clear();//invalidate cache

            Ut.WaitCurse(false);
            Invalidate();
        }// eo DoSort

        public BaseFileSystem.IBaseFolderItem GetSelectedItem()
        {
            if (SelectedIndices.Count == 0)
            {
                return null;
            }
            // Returns the first entry in selection order, taken from arrFolderItems and not from
            // the rows.
            BaseFileSystem.IBaseFolderItem folderItem = (BaseFileSystem.IBaseFolderItem)MySelectedItems[0];
            return folderItem;
        }
        /// <summary>
        /// Maps each selected row index to its arrFolderItems entry, in the order of
        /// SelectedIndices; an empty selection gives an empty list.
        /// </summary>
        public ArrayList MySelectedItems
        {
            get
            {
                ArrayList items = new ArrayList(SelectedIndices.Count);
                if (SelectedIndices.Count == 0)
                {
                    return items;
                }
                for (int i = 0; i < SelectedIndices.Count; i++)
                {
                    items.Add(arrFolderItems[SelectedIndices[i]]);
                }
                return items;
            }
        }
        #endregion DoSort
        #endregion OTHER MEMBER FUNCTIONS

        #endregion CLASS DATA MEMBERS
    }

}
