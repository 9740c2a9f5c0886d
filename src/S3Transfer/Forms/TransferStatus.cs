/*
 * Runs the operations window for one transfer job. It receives the job's orders from a central
 * thread and shows them as checkable rows with a matching three-state folder tree. The user picks
 * which rows to run, and a timer reports progress once a second from shared static counters. Every
 * order lives in a path-keyed sorted list of ExtrasItem records whose check flag is the authority,
 * and the list view only holds a block of up to 1000 of them, reloaded by ScrollLVWindow on
 * scrolling near a block edge, on sorting and on tree selection; selections outside the block are
 * remembered by absolute line. ListFinished must run before Start can send anything, since it
 * stores the message reused for every reply and clears the recursion flags the constructor sets,
 * so checks made earlier are ignored. Start, Stop, Pause, Continue and Abort each post a
 * CentralCommMsg to the central queue, and closing is refused until bFinishedCleanly is set, as
 * stopBtn and Abort_Click do.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using ThreadMessagesSpace;
using System.Diagnostics;
using AmazonFileSystem;
using ExecuteWorkScheduleSpace;
using ThreadCentralSpace;
using com.amazon.s3;
using Util;

namespace S3Transfer.Forms
{
  #region TransferStatus
  /// <summary>
  /// The recursion flags and the ThreadCentral reference are static, so every open instance shares
  /// them; the most recently constructed form's ThreadCentral is the one all instances post to.
  /// </summary>
  [DebuggerDisplay("TransferStatus")]
  public class TransferStatus : Form, ITransferStatus
  {
    #region Variables
    #region Windows
    /// <summary>
    /// Win32 values matched in WndProc: WM_SYSCOMMAND carries the command in WParam, and SC_CLOSE
    /// is the command raised by the title-bar close box or the system menu.
    /// </summary>
    const int WM_SYSCOMMAND = 0x112;
    const int WM_SETCURSOR = 0x0020;
    const int SC_CLOSE = 0xF060;
    /// <summary>
    /// base.WndProc runs first, so an SC_CLOSE has already passed through Form_Closing, which
    /// cancels it while bFinishedCleanly is false. ControlExit then marks the window finished and
    /// sends WorkSheetCompleted, so a later Close succeeds; that close sends nothing more.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      // Check for X close
      base.WndProc(ref m);
      switch (m.Msg)
      {
        // base.WndProc has already applied the class cursor by this point, so setting
        // Cursor.Current afterwards keeps the wait cursor showing on every mouse move while bCurse
        // is true.
        case WM_SETCURSOR:
          if (bCurse)
            Cursor.Current = Cursors.WaitCursor;
          break; 
        case WM_SYSCOMMAND:
          if (m.WParam.ToInt32() == SC_CLOSE && !bFinishedCleanly)
            ControlExit();
          break;
      }
    }
    /// <summary>
    /// Stores the flag for WndProc and forwards it to both child views so the wait cursor also
    /// shows over them; Load turns it on and ListFinished turns it off once the list is built.
    /// </summary>
    public void WaitCurse(bool locks)
    {
      bCurse = locks;
      operationsView.WaitCurse(locks);
      transferTreeView.WaitCurse(locks);
    }
    #endregion

    #region Public/Private bits and bobs
    /// <summary>
    /// Owner form, used for cross-thread Invoke in astInvoke, for the search-mode unlock in the
    /// timer and for opening a folder on double-click.
    /// </summary>
    AmazonS3Transfer ast;
    /// <summary>
    /// bytes and lastBytes are the running byte totals at this tick and the previous one; speed and
    /// lastSpeed are the smoothed per-tick rate used for the time-left estimate.
    /// </summary>
    private long lastBytes;
    private long bytes;
    private long lastSpeed;
    private long speed;
    /// <summary>
    /// Created unsignalled and only exposed through TransferAutoEvent; nothing in this class sets
    /// or waits on it.
    /// </summary>
    ManualResetEvent transferAutoEvent;

    private Button Abort;
    private System.Windows.Forms.Timer timer1;
    private Label label5;
    private Label byteCnt;
    private Label label6;
    private Label speedKB;
    ScrollListView operationsView;
    ColumnHeader srcHeader;
    ColumnHeader jobHeader;
    ColumnHeader folderOrFileHeader;
    ColumnHeader destHeader;
    ColumnHeader dateHeader;
    ColumnHeader timeHeader;
    ColumnHeader sizeHeader;
    Button continueButton;
    Button stop;
    private Label label1;
    ProgressBar progressTotal;
    private Label label2;
    private Label totalKB;
    private Label label7;
    Button selectAll;
    Button deselectAll;
    ThreeStateThreeView transferTreeView;
    TextBox totalTextBox;
    Label filesNumber;
    Label filesNrLabel;
    Button collapse;
    Button expand;
    private Label NoOp;
    private Label filterText;
    private Label incExc;
    private Button clearNonTickedBtn;
    private TextBox infoTxtBox;
    private Label headersLabel;
    private Label headers2Label;
    private Label leftTxt;
    private Label label4;
    private Button encBtn;
    private Button zipBtn;

    private SortedList<string, ExtrasItem> originalSortExtrasItems;
    private IList<ExtrasItem> arrOriginalSortExtrasItems;
    /// <summary>
    /// The setter also caches Values, which for a SortedList is a live view in key order, so the
    /// cached list follows later adds and removes without being re-read.
    /// </summary>
    public SortedList<string, ExtrasItem> OriginalSortExtrasItems
    {
      get { return originalSortExtrasItems; }
      set
      {
        originalSortExtrasItems = value;
        arrOriginalSortExtrasItems = originalSortExtrasItems.Values;
      }
    }

    private SortedList<string, ExtrasItem> sortExtrasItems;
    private IList<ExtrasItem> arrSortExtrasItems;

    /// <summary>
    /// The set currently shown: either the master list or the tree-selection subset.
    /// arrSortExtrasItems is the row source for ScrollLVWindow, though a column sort replaces it
    /// with eiOriginalSorter until the next assignment here.
    /// </summary>
    public SortedList<string, ExtrasItem> SortExtrasItems
    {
      get { return sortExtrasItems; }
      set
      {
        sortExtrasItems = value;
        arrSortExtrasItems = sortExtrasItems.Values;
      }
    }

    // treeSelection requires a separate sortedlist 
    // since during the checked.???Changed algorithm the arrays must remain in synch
    private SortedList<string, ExtrasItem> treeSelectsortExtrasItems;
    /// <summary>
    /// -1 means no Item_Checked call is in progress; any other value makes nested ItemChecked
    /// events return at once. check holds the last state seen and is also compared against in
    /// operationsView_ItemSelectionChanged.
    /// </summary>
    private int index = -1;
    private bool check = false;
    /// <summary>
    /// Set once ListFinished has built the list and cleared by Midway; only when it is true does a
    /// zero file count show "No Files".
    /// </summary>
    private bool listCompleted;
    private TFolderItemComparer _lvwItemComparer;
    /// <summary>
    /// Form_Closing cancels every close while this is false. stopBtn and Abort_Click set it, so the
    /// X box, TransferClose and DialogResult can only close the form after one of them has run.
    /// </summary>
    public bool bFinishedCleanly = false;
    /// <summary>
    /// Event handed over with the list in ListFinished and passed back on every WorkSheet message;
    /// when it is non-null ListFinished starts the operations without waiting for the user.
    /// </summary>
    AutoResetEvent are;
    #endregion

    #region Main Recursion Misc
    /// <summary>
    /// lviRecursionBuster and tvRecursionBuster make Item_Checked and TreeAfter_Check return at
    /// once while code sets checkboxes itself; lviFirst and tvFirst record which side a user action
    /// began on so the other side's handler only cascades within its own control.
    /// </summary>
    static bool lviRecursionBuster;
    bool lviFirst = false;
    static bool tvRecursionBuster;
    bool tvFirst = false;
    #endregion
    Operations op;
    #region Windows,  memory and lists bits
    /// <summary>
    /// Tracks a block of rows by absolute index into the displayed array. lv is the block currently
    /// loaded into the list view (TopLine is its first absolute row, NumberLines the block size),
    /// while win spans the whole list from 0.
    /// </summary>
    class WinView
    {
      public int TopLine;
      public int NumberLines;
      public int bodge;
      /// <summary>
      /// Default rows per visible page, overwritten by NumberScrollLines on every resize and
      /// scroll.
      /// </summary>
      int linesOnPage = 66;
      public int LinesOnPage
      {
        get { return linesOnPage; }
        set {linesOnPage = value;}
      }
      #region NearTop
          /// <summary>
          /// Used to detect a position in the view which is entering the vonerage range
          /// </summary>
          /// <param name="pos"></param>
          /// <param name="near"></param>
          /// <returns></returns>
      public bool NearTop(int pos,int near)
      {
        // pos is a position inside the loaded block; true when it lies within near rows of the
        // block's first row.
        if (pos < near)
          return true;
        return false;
      }
      #endregion
      #region NearBottom
          /// <summary>
          /// Used to detect a position in the view which is entering the vonerage range
          /// </summary>
          /// <param name="pos"></param>
          /// <param name="near"></param>
          /// <returns></returns>
      public bool NearBottom(int pos , int near)
      {
        // True when fewer than near rows remain below the visible page. Example: NumberLines 1000,
        // LinesOnPage 20, near 30, pos 951 gives 1000 - 951 - 20 = 29, which is below 30.
        if ((NumberLines - pos - LinesOnPage) < near)
          return true;  
        return false;
      }
      #endregion
      #region Bottom
          /// <summary>
          /// Get bottom of current window
          /// </summary>
          /// <returns></returns>
      public int Bottom()
      {
        // One past the last absolute row of the window. For lv this can exceed the list length,
        // since NumberLines stays at the block size.
        return TopLine+NumberLines;
      }
          /// <summary>
          /// Windows value of top position when max lines show from bottom
          /// </summary>
          /// <param name="offset">Top is bottom minus offset</param>
          /// <returns>b120 b 110 b100 b90</returns>
      public int BottomTop(int offset)
      {
        // Example: win.Bottom() is 5000 and offset is the block size 1000, giving 4000, so a block
        // starting there ends exactly at the list end.
        int b = Bottom() - offset;
        return b;
      }
      #endregion
      #region UpdataeTopAndEntry,UnscrambleSelectionIndex
      public void UpdateTop(int top)
      {
        this.TopLine = top;
      }
          /// <summary>
          /// Find windows entry relative to real top entry  
          /// </summary>
          /// <param name="ent"></param>
          /// <returns></returns>
      public int RealEntry(int ent)
      {
        // Converts a row index in the view to an absolute row. Example: TopLine 850, view row 40
        // gives 890.
        return ent + TopLine + bodge;
      }
          /// <summary>
          /// find index of real entry in windows top
          /// </summary>
          /// <param name="ent"></param>
          /// <returns></returns>
      public int ViewEntry(int ent)
      {
        // Inverse of RealEntry: absolute row 890 with TopLine 850 gives view row 40.
        return ent - TopLine;
      }
      #endregion
      #region SelectionNotInCurrentWindow
      #region AddSelection 
      /// <summary>
      /// Must run before TopLine moves, because each selected view row is stored as line + TopLine.
      /// Rows restored by SelectionForThisView were removed from the list at that time, so
      /// re-adding them here does not duplicate them; the sort keeps the ascending order that
      /// SelectionForThisView's FindIndex searches rely on.
      /// </summary>
      public void AddSelection(ScrollListView slv)
      {
        string keyName;

        foreach (int line in slv.SelectedIndices)
        {
          keyName = slv.Items[line].Name;
          SelectionNotInCurrentWindow.Add(new SelectId(line + TopLine, keyName));
        }

        SelectComparer c = new SelectComparer();
        SelectionNotInCurrentWindow.Sort(c);
      }
      #endregion
      #region SelectionForThisView
      #region Predicate
      /// <summary>
      /// FindIndex helper: matches the first remembered selection whose absolute line is greater
      /// than val, which on the ascending list is the first at or past val + 1.
      /// </summary>
      class Predicate
      {
        int val;
        public Predicate( int v)
        {
          val = v;
        }
        public bool Compare(SelectId par)
        {
          return par.line > val;
        }
      }
      #endregion

      public List<int> SelectionForThisView()
      {
        // find all entries less than bottom line 
        int from = SelectionNotInCurrentWindow.FindIndex(new Predicate(TopLine - 1).Compare);
        // from is the first entry at or past TopLine, and to is the first at or past TopLine +
        // NumberLines, one past the block. The entries returned are removed; those outside the
        // block stay for a later block.
        int to = SelectionNotInCurrentWindow.FindIndex(new Predicate(TopLine + NumberLines - 1).Compare);
        List<int> selects = new List<int>();
        // No remembered line at or past TopLine, so nothing belongs to this block.
        if (from == -1)
          return selects;
        // No remembered line lies past the block, so the block runs to the end of the list.
        if (to == -1)
          to = SelectionNotInCurrentWindow.Count;
        // create a view select list to dispatch to linesview caller
        for (int i = from; i < to; i++)
          selects.Add(ViewEntry(SelectionNotInCurrentWindow[i].line));
        //purge first from and  entries no from end
        // match will be found later for entries at bottom of page
        SelectionNotInCurrentWindow.RemoveRange(from, to - from);
        return selects;
      }
     

      #endregion

      /// <summary>
      /// Remembered selections by absolute line and item name, in ascending line order; shared by
      /// AddSelection, SelectionForThisView, Unscramble, Item_Checked and ClearSelection.
      /// </summary>
      public List<SelectId> SelectionNotInCurrentWindow = new List<SelectId>();

      #region Unscramble
          /// <summary>
          /// Refresh the selected line numbers in current smartlines shell current
          /// </summary>
      public void Unscramble(IList<ExtrasItem> arr)
      {
          // Remaps each remembered selection to its index in the re-sorted arr by matching names,
          // then puts them in ascending line order again. Names no longer present are dropped, and
          // a name found at several indices gives one entry per index.
          List<SelectId> oldSelectionNotInCurrentWindow = new List<SelectId>();
          // Each remembered name is compared with every entry, so the cost grows with selections
          // times list length.
          for (int i = 0; i < SelectionNotInCurrentWindow.Count; i++)
          {
              for (int j = 0; j < arr.Count; j++)
              {
                  // had to be clever and use the indices to store the real position rather than the displayed postion
                  if (arr[j].item.Name == SelectionNotInCurrentWindow[i].name)
                  {
                      oldSelectionNotInCurrentWindow.Add(new SelectId(j, SelectionNotInCurrentWindow[i].name));
                  }
              }
          }
          SelectionNotInCurrentWindow=oldSelectionNotInCurrentWindow;
          SelectionNotInCurrentWindow.Sort(new SelectComparer());
      }
      #endregion
      #endregion
    }
    WinView lv;
    WinView win;
    #endregion

    #region Window Sizing
    /// <summary>
    /// Rows loaded per block, distance from a block edge that triggers a reload, and the shift
    /// applied per reload. Example: with a block of rows 0 to 999, scrolling near its end reloads
    /// rows 850 to 1849.
    /// </summary>
    int windowNumberLines = 1000;
    int nearLines = 30;
    int moveLines = 850;
    #endregion

    #region Click stuff
    /// <summary>
    /// SelectionStillActive decides whether a selection change keeps the remembered off-block
    /// selections; ControlPressed tracks the Ctrl key from KeyDown and KeyUp.
    /// </summary>
    private bool SelectionStillActive = false;
    private bool ControlPressed = false;
    #endregion

    #region Resize stuff
    /// <summary>
    /// Visible rows per page from NumberScrollLines; bounds the EnsureVisible steps in
    /// TopItem(int).
    /// </summary>
    int pageLines;
    /// <summary>
    /// True while ScrollLVWindow is reloading, so the selection-change events that reload raises do
    /// not clear the remembered selections.
    /// </summary>
    private bool WindowViewChanging = false;
    #endregion
    #region component stuff
    private IContainer components;
    #endregion

    /// <summary>
    /// Message received in ListFinished and reused for every WorkSheet reply; stopBtn builds one
    /// when it is still null.
    /// </summary>
    private CentralCommMsg commMsg;
    private static ThreadCentral tc;
    private bool bCurse = false;

    /// <summary>
    /// Scroll position of the first visible row within the loaded block, set by the scroll handler
    /// and reset to 0 on every full reload.
    /// </summary>
    private int topIndex;
    /// <summary>
    /// Operation description captured in Load; ListFinished restores the info box from it.
    /// </summary>
    private string storeInfo = "";
    private object transLock = new object();
    #endregion

    #region Constructor/Destructor
    #region TransferStatus
    // This will be much easier to understand with the new change as this needs to communicate with central now rather than the caller
    // Use CentralCommMsg instead of TransferStatusInputMsg as its more in keeping with the thread architecture
    public TransferStatus(AmazonS3Transfer _ast, Operations _op, ThreadCentral _tc)
    {

      // Static field, so this assignment redirects every open instance's messages to this
      // ThreadCentral.
      tc = _tc;
      // move it in so as to get the 'el' image nesting correctly
      #region InitializeComponent
      InitializeComponent();
      #endregion

      Focus();

      op = _op;
      ast = _ast;
      lastBytes = 0;
      bytes = 0;
      speed = 0;
      lastSpeed = 0;

      // Thread No Wait Stuff
      transferAutoEvent = new ManualResetEvent(false);

      // The window starts in the running state (Abort on, Start and editing off) until
      // ListFinished switches it to the selection state.
      OptionsSpace.Options.TransferResult = true;
      Abort.Enabled = true;
      continueButton.Enabled = false;
      stop.Text = "Stop";
      stop.Enabled = false;
      selectAll.Enabled = false;
      deselectAll.Enabled = false;
      expand.Enabled = false;
      collapse.Enabled = false;
      clearNonTickedBtn.Enabled = false;
      // Master and displayed set start as the same empty list; the tree subset is separate so it
      // can be rebuilt without touching the master.
      this.OriginalSortExtrasItems = new SortedList<string, ExtrasItem>();
      treeSelectsortExtrasItems = new SortedList<string, ExtrasItem>();
      this.SortExtrasItems = originalSortExtrasItems;
      lv = new WinView();
      win = new WinView();
      listCompleted = false;
      _lvwItemComparer = new TFolderItemComparer();

      // Both flags stay set until ListFinished finishes loading, so check events fired while rows
      // and tree nodes are built are ignored.
      lviRecursionBuster= tvRecursionBuster=true;
    }
    #endregion

    #endregion
    #region Transferring variables comm functions

    // Easier to do the delegate items on the thread itself, then we dont have to create new ones for each purpose 
    #region TransferAutoEvent
    public ManualResetEvent TransferAutoEvent
    {
      get { return transferAutoEvent; }
      set { transferAutoEvent = value; }
    }
    #endregion
    #region InfoBox
    public string InfoBox
    {
      get { return infoTxtBox.Text; }
      set { infoTxtBox.Text = value; }
    }
    public Color InfoBoxForeColor
    {
      set { infoTxtBox.ForeColor = value; }
    }
    #endregion
    #region astInvoke
    /// <summary>
    /// When Options.JustDoIt is set the delegate is not run and null is returned; otherwise it runs
    /// on the owner's UI thread through Control.Invoke, blocking the caller until it finishes.
    /// </summary>
    public object astInvoke(Delegate method, params object[] args)
    {
      if (OptionsSpace.Options.JustDoIt)
        return null;
      else
        return ast.Invoke(method, args);
    }
    #endregion

    #endregion
    #region Timing Stuff
    #region TransferStatus_Tick
    /// <summary>
    /// Fires every 1000 ms from timer1. In search mode, while exactly one row is selected, it
    /// unlocks the owner's controls except its file list view.
    /// </summary>
    private void TransferStatus_Tick(object sender, EventArgs e)
    {
      if (op == Operations.OpSearch && operationsView.SelectedItems.Count==1)
        ast.LockControlsExceptFileListView(false);

      // Reads the shared byte total; the difference from the last tick is bytes in the last
      // second, shown as the speed.
      bytes = TransferStatusInfo.CurrentTotalBytes;
      byteCnt.Text = Ut.PrintSize(bytes);

      leftTxt.Text = "";
      long recent = (bytes - lastBytes);
      speedKB.Text = Ut.PrintSize(recent);
      // relatively level recent change vaues simple moving average

      long speedFactor = 1L;
      long speedDivisor = 9L;

      // Exponential smoothing with weight 1/9, using integer division. Example: lastSpeed 900 and
      // recent 1800 give 900 + 900 / 9 = 1000.
      speed = lastSpeed + speedFactor * (recent - lastSpeed) / speedDivisor;

      // Time left is remaining bytes divided by the smoothed bytes per second. Example: total
      // 10,000, done 4,000, speed 1,000 gives 6 seconds, shown as 00:00:06; at zero speed or no
      // remaining bytes the label stays blank.
      if (speed > 0)
      {
        long delta = (TransferStatusInfo.TotalSumBytes - bytes) / speed;
        if (delta > 0)
        {
          int k = (int)delta;
          TimeSpan ts = new TimeSpan(0, 0, k);
          leftTxt.Text = ts.ToString();
        }
      }
      lastSpeed = speed;
      lastBytes = bytes;

      int perc;
      // The 100L product keeps the multiplication in 64 bits, and a zero total shows 0 rather than
      // dividing by zero. Example: 4,000 of 10,000 gives 40.
      if (TransferStatusInfo.TotalSumBytes == 0)
        perc = 0;
      else
        perc = (int)(100L * TransferStatusInfo.CurrentTotalBytes / TransferStatusInfo.TotalSumBytes);
      // Clamps to the bar's range so progressTotal.Value never throws when the current total
      // overshoots the sum.
      if (perc <= progressTotal.Minimum) perc = progressTotal.Minimum;
      if (perc >= progressTotal.Maximum) perc = progressTotal.Maximum;
      progressTotal.Value = perc;
      totalTextBox.Text = perc.ToString() + " %";
      filesNumber.Text = TransferStatusInfo.NumberFiles.ToString("n0");
      totalKB.Text = Ut.PrintSize(TransferStatusInfo.TotalSumBytes);

      // Red "No Files" once the list is built and no rows remain checked; otherwise the Midway
      // text, cleared by ListFinished. The red colour is not reset when the text changes back.
      if (listCompleted && TransferStatusInfo.NumberFiles == 0)
      {
        NoOp.ForeColor = Color.Red;
        NoOp.Text = "No Files";
      }
      else
        NoOp.Text = noopMsg;
    }

    private string noopMsg = "";
    #endregion
    #endregion
    #region FileListView related bits and bobs

    #region Delegate methods ( Independent of current thread )
    #region lvBeginUpdate,lvEndUpdate

    /// <summary>
    /// Clears the rows as well as suspending drawing, so it must be paired with lvEndUpdate.
    /// </summary>
    public void lvBeginUpdate()
    {
      operationsView.BeginUpdate();
      operationsView.Items.Clear();
    }
    public void lvEndUpdate()
    {
      operationsView.EndUpdate();
    }
    #endregion
    /// <summary>
    /// Looks up by path in the master list only, so items outside a tree subset are still found.
    /// Returns null for a missing key, and any exception, such as a null key, is swallowed and also
    /// gives null.
    /// </summary>
    private ExtrasItem GetExtraFromKey(string key)
    {
      try
      {
        if (this.originalSortExtrasItems.ContainsKey(key))
        {
          ExtrasItem extra = this.originalSortExtrasItems[key];
          return extra;
        }
      }
      catch { }
      return null;
    }
    #region RemoveItem
    /// <summary>
    /// Called from other threads; re-invokes itself on the UI thread and blocks the caller until
    /// that run completes.
    /// </summary>
    public void RemoveItem(string key)
    {
      if (this.InvokeRequired)
      {
        RemoveItemDelegate rid;
        rid = new RemoveItemDelegate(RemoveItem);
        if (rid != null)
          //This is important bit - 
          // we must have the AST to action removeItem on AST so it can pass it on to us
          this.Invoke(rid, new object[] { key });
        rid = null;
        return;
      }

      // With no rows loaded the key is left in every list.
      if (operationsView.Items == null || operationsView.Items.Count == 0)
        return;
      try
      {
        ExtrasItem ex = GetExtraFromKey(key);
        if (ex == null)
          return;
        System.Windows.Forms.ListViewItem lvi = ex.item;
        // A checked item leaves the shared file count, taken under the same lock the workers use
        // for TransferStatusInfo.
        if (lvi != null)
          if (lvi.Checked)
            lock (TransferStatusInfo.transferStatusLock)
              TransferStatusInfo.NumberFiles--;
        // The item leaves the master list, the tree subset, the loaded rows and the column-sort
        // list, so a later reload, sort or Start cannot bring it back.
        ex.order = null;
        originalSortExtrasItems.Remove(key);
        treeSelectsortExtrasItems.Remove(key);
        operationsView.Items.RemoveByKey(key);
        this.eiOriginalSorter.Remove(ex);
        // When the loaded block has shrunk below 50 rows but the master still holds more items,
        // the first block is reloaded so the view refills. Example: 49 rows loaded and 500 in the
        // master gives a reload from row 0.
        const int bitSize = 50;
        if (operationsView.Items.Count != 0 && operationsView.Items.Count < bitSize && this.originalSortExtrasItems.Count > operationsView.Items.Count)
          ScrollLVWindow(0, 0);
      }
      catch (Exception x)
      {
        string s = x.Message;
      }
    }
    #endregion
    #region Midway
    /// <summary>
    /// Runs on the UI thread like RemoveItem. Saving the text in noopMsg keeps the timer showing
    /// it, and clearing listCompleted suppresses "No Files" until the next list arrives.
    /// </summary>
    public void Midway(string noopText)
    {
      if (this.InvokeRequired)
      {
        MidwayDelegate md;
        md = new MidwayDelegate(Midway);
        if (md != null)
          this.Invoke(md, new object[] { noopText });
        md = null;
        return;
      }
      NoOp.Text = noopText;
      noopMsg = noopText;
      listCompleted = false;
    }
    #endregion
    #region continueButton_Click
    private void continueButton_Click(object sender, EventArgs e)
    {
      continueButtonAction();
    }
    /// <summary>
    /// Also run by ContinueBtn and automatically by ListFinished when an event was handed over.
    /// Editing controls are disabled and Stop becomes Pause while the work runs.
    /// </summary>
    public void continueButtonAction()
    {
      OptionsSpace.Options.TransferResult = true;
      Abort.Enabled = true;
      continueButton.Enabled = false;
      stop.Text = "Pause";
      selectAll.Enabled = false;
      deselectAll.Enabled = false;
      expand.Enabled = false;
      collapse.Enabled = false;
      clearNonTickedBtn.Enabled = false;
      try
      {
        List<Order> listFolders = new List<Order>();
        List<Order> listFiles = new List<Order>();
        List<string> notUsed = new List<string>();

        // Walks the master list in path order: checked folders go into listFolders and checked
        // files into listFiles, while unchecked paths are collected for removal.
        foreach (ExtrasItem ex in arrOriginalSortExtrasItems)
          if (ex.check)
            if (ex.folder)
              listFolders.Add(ex.order);
            else
              listFiles.Add(ex.order);
          else
            notUsed.Add(ex.item.Text);
        // Appending files after folders sends every checked folder before any file, each group in
        // path order.
        foreach (Order o in listFiles)
          listFolders.Add(o);
        // Because of the || this is true whenever nothing is checked, whatever BatchRunning holds;
        // an empty selection then finishes the job through stopBtn with status true.
        if (Util.Ut.BatchRunning && listFolders.Count == 0 || listFolders.Count == 0)
          stopBtn(true);
        else
        {
          // Reuses the message from ListFinished, marked WorkSheetEditted with the checked orders,
          // and sends the stored event and operation back with it.
          WorkSheet wsToSend = new WorkSheet(op, listFolders);
          commMsg.TransferAnswer(CMType.WorkSheetEditted, wsToSend);
          commMsg.procAre = are;
          commMsg.workSheet.op = op;
          tc.QueueMC.Produce(commMsg);
        }
        // Unchecked items are dropped from every list in both branches, so an unticked row does
        // not appear again on Retry or Continue.
        clearNonTickedBtnCommon(notUsed);
      }
      catch (Exception ex)
      {
        ex = null;

      }
    }
    #endregion
    #region RetryFails
    /// <summary>
    /// Runs on the UI thread like RemoveItem. Every order's EventStopIndex goes back to -1 before
    /// the failed items are offered again.
    /// </summary>
    public void RetryFails(WorkSheet workSheet)
    {
      if (this.InvokeRequired)
      {
        RetryFailsDelegate fd;
        fd = new RetryFailsDelegate(RetryFails);
        if (fd != null)
          this.Invoke(fd, new object[] { workSheet });
        fd = null;
        return;
      }
      foreach (ExtrasItem e in originalSortExtrasItems.Values)
        e.order.EventStopIndex = -1;
      Abort.Enabled = true;
      stop.Text = "Stop";
      stop.Enabled = true;
      // With split download the retry is left to the options dialog; otherwise editing is
      // re-enabled and the Start button becomes "Retry", which runs continueButtonAction on the
      // items still checked.
      if (OptionsSpace.Options.SplitDownload)
      {
        InfoBoxForeColor = Color.Blue;
        InfoBox = "Failed: Use Stop then Options / Retry Download";
      }
      else
      {
        selectAll.Enabled = true;
        deselectAll.Enabled = true;
        expand.Enabled = true;
        collapse.Enabled = true;
        clearNonTickedBtn.Enabled = false;
        continueButton.Text = "Retry";
        continueButton.Enabled = true;
        InfoBoxForeColor = Color.Red;
        InfoBox = "Some Operations Failed - " + InfoBox + ". Recommend Using the Retry button below";
      }
    }
    #endregion
    /// <summary>
    /// Sets bFinishedCleanly first so the close that DialogResult triggers on a modal form passes
    /// Form_Closing. status is true when Start found nothing checked and false for Stop and the
    /// close box.
    /// </summary>
    private void stopBtn(bool status)
    {
      bFinishedCleanly = true;
      OptionsSpace.Options.TransferResult = false;
      this.DialogResult = DialogResult.Cancel;
      // Stop can be pressed before ListFinished has delivered a message, so a fresh
      // WorkSheetCompleted message is built in that case.
      if (commMsg == null)
        commMsg = new CentralCommMsg(CMType.WorkSheetCompleted, new WorkSheet(op, new List<Order>()));
      WorkSheet wsToSend = new WorkSheet(op, new List<Order>());
      commMsg.TransferAnswer(CMType.WorkSheetCompleted, wsToSend);
      commMsg.Status = status;
      commMsg.procAre = are;
      commMsg.workSheet.op = op;
      tc.QueueMC.Produce(commMsg);
    }
    /// <summary>
    /// Only changes state and notifies central; the modal message box blocks the UI thread until it
    /// is dismissed.
    /// </summary>
    private void PauseBtn()
    {
      stop.Text = "Continue";
      CentralCommMsg m = new CentralCommMsg(CMType.CMTPause);
      tc.QueueMC.Produce(m);
      MessageBox.Show("Transfers in progress will be completed, depending on file sizes this may take time to Pause !","System Info");
    }
    /// <summary>
    /// After CMTContinue, continueButtonAction resubmits the currently checked items as a new
    /// edited worksheet and sets the button back to Pause.
    /// </summary>
    private void ContinueBtn()
    {
      stop.Text = "Pause";
      CentralCommMsg m = new CentralCommMsg(CMType.CMTContinue);
      tc.QueueMC.Produce(m);
      continueButtonAction();
    }
    private void ControlExit()
    {
      stopBtn(false);
    }

    /// <summary>
    /// The button's text is its state: "Stop" from the constructor, ListFinished and RetryFails,
    /// "Pause" after Start, and "Continue" after pausing.
    /// </summary>
    private void stop_Click(object sender, EventArgs e)
    {
      if (stop.Text == "Stop")
        stopBtn(false);
      else
      if (stop.Text == "Pause")
        PauseBtn();
      else
      if (stop.Text == "Continue")
        ContinueBtn();
    }

    /// <summary>
    /// Only called from Form_Closing after the close is allowed. The array fields become null, so
    /// any handler that reads them afterwards would throw.
    /// </summary>
    private void Dispose_TransferStatus()
    {
      if (this.operationsView != null && this.operationsView.Items != null)
        this.operationsView.Items.Clear();
      if (this.originalSortExtrasItems != null)
        this.originalSortExtrasItems.Clear();
      if (this.treeSelectsortExtrasItems != null)
        this.treeSelectsortExtrasItems.Clear();
      if (this.eiOriginalSorter != null)
        this.eiOriginalSorter.Clear();
      sortExtrasItems = null;
      arrSortExtrasItems = null;
      arrOriginalSortExtrasItems = null;

    }
    #region TransferClose
    /// <summary>
    /// Runs on the UI thread like RemoveItem; the close still goes through Form_Closing and is
    /// cancelled unless bFinishedCleanly is already set.
    /// </summary>
    public void TransferClose()
    {
      if (this.InvokeRequired)
      {
        TransferCloseDelegate rid;
        rid = new TransferCloseDelegate(TransferClose);
        if (rid != null)
          //This is important bit - we must have the AST to action TransferStatusClose on AST so it can pass it on to us
          this.Invoke(rid, new object[] { });
        rid = null;
        return;
      }
      Close();
    }
    #endregion
    #region Form_Closing
    /// <summary>
    /// Cancelling here is what makes the close box go through WndProc and ControlExit. Once
    /// allowed, central is told the window closed and the static counters are zeroed so the next
    /// window starts from nothing.
    /// </summary>
    private void Form_Closing(object sender, FormClosingEventArgs e)
    {
      if (!bFinishedCleanly)
      {
        e.Cancel = true;
        return;
      }
      OptionsSpace.Options.TransferResult = false;
      CentralCommMsg m = new CentralCommMsg(CMType.WindowClosed);
      tc.QueueMC.Produce(m);
      TransferStatusInfo.CurrentTotalBytes = 0;
      TransferStatusInfo.NumberFiles = 0;
      TransferStatusInfo.TotalFileBytes = 0;

      Dispose_TransferStatus();
      this.DialogResult = DialogResult.Cancel;
    }
    #endregion


    /// <summary>
    /// Marks the form closable and disables the button so only one Abort message is sent.
    /// </summary>
    private void Abort_Click(object sender, EventArgs e)
    {
      bFinishedCleanly = true;
      this.Abort.Enabled = false;
      CentralCommMsg m = new CentralCommMsg(CMType.Abort);
      tc.QueueMC.Produce(m);
    }
    #region AddAllColumns
          /// <summary>
          /// Add an ordered full array of columns to the filetransfer Listview
          /// </summary>
          /// <param name="arow"></param>
    public ListViewItem AddAllColumns(Order arow)
    {
      // A null order throws; ListFinished catches the exception and skips that order.
      if (arow == null)
        throw new CalvotecException(8, "AddAllColumns: Array  must Container at least 7 members");
      // For local-to-remote work a source path equal to Ut.OldFileAsDirectory is refused with a
      // message and an exception, so that order never reaches the list.
      if (arow.From == Ut.OldFileAsDirectory && arow.Op == Operations.OpLocalToRemote)
      {
        MyMessageBox.Show("You have a file Named " + Ut.OldFileAsDirectory + ". This is not allowed. Please rename and try again", "File Name Has Special Meaning Under This Program", MessageBoxButtons.OK);
        throw new CalvotecException(9, "AddAllColumns HasChildren seen a File named DirectoryDirectory.dir-Not allowed");
      }
      ListViewItem lvi = new ListViewItem(arow.From, 0);
      lvi.SubItems.Add(OpEnum.FHOpsString(arow.Fop));
      lvi.SubItems.Add(arow.BFolder ? "Folder" : "File");
      lvi.SubItems.Add(op == Operations.OpSearch? "" : arow.DestFolder);
      lvi.SubItems.Add(Ut.PrintSize(arow.Size));
      lvi.SubItems.Add(arow.DtDisplay.ToShortDateString());
      lvi.SubItems.Add(arow.DtDisplay.ToLongTimeString());
      lvi.Name = arow.From;
      lvi.Checked = true;
      // store the actual size in ThreadGeneration order as a subindex tag
      lvi.SubItems[4].Tag = arow.Size;
      // ditto time
      lvi.SubItems[5].Tag = arow.DtDisplay;
      return lvi;
    }
      #endregion
    #region ListFinished
    /// <summary>
    /// Runs on the UI thread like RemoveItem. Check events are blocked while the lists are rebuilt
    /// from the new work order.
    /// </summary>
    public void ListFinished(CentralCommMsg com)
    {
      if (this.InvokeRequired)
      {
        ListFinishedDelegate rid;
        rid = new ListFinishedDelegate(ListFinished);
        if (rid != null)
          this.Invoke(rid, new object[] { com });
        rid = null;
        return;
      }
      this.commMsg = com;
      List<Order> workOrder = com.WorkSheet.workOrder;
      AutoResetEvent are = com.procAre;
      this.are = are;
      lviRecursionBuster = true;
      // Put all the entries in a sorted list , apparently (allegedly) the fastest way ?
      if (workOrder != null)
      {
        // Every earlier item is dropped, and ListViewItemSorter is cleared so the list view does
        // not re-sort rows as ScrollLVWindow adds them.
        if (this.originalSortExtrasItems != null) this.originalSortExtrasItems.Clear();
        if (this.treeSelectsortExtrasItems != null) this.treeSelectsortExtrasItems.Clear();
        if (this.eiOriginalSorter != null) this.eiOriginalSorter.Clear();
        if (this.treeSelectsortExtrasItems != null) this.treeSelectsortExtrasItems.Clear();
        operationsView.ListViewItemSorter = null;
        foreach (Order o in workOrder)
        {
          try
          {
              // Search results list files only, so folder orders are skipped there.
              if (op == Operations.OpSearch && o.BFolder)
                  continue;
              ExtrasItem ex = new ExtrasItem(AddAllColumns(o), true, o.BFolder, o.IntTypeSrc, o);
            if (ex == null)
                continue;
            // Keyed by path: a second order with a path already seen is dropped, keeping the
            // first.
            if (!this.originalSortExtrasItems.ContainsKey(ex.item.Text))
            {
              this.originalSortExtrasItems.Add(ex.item.Text, ex);
              eiOriginalSorter.Add(ex);
            }
          }
          catch (Exception x)
          {
            string s = x.Message;
          }
        }
      }
      // Shows the whole master list: win spans all items and lv takes the first block of up to
      // 1000 rows.
      this.SortExtrasItems = originalSortExtrasItems;
      win.TopLine = 0;
      win.NumberLines = arrSortExtrasItems.Count;
      topIndex = 0;
      lv.TopLine = 0;
      lv.NumberLines = windowNumberLines;
      ScrollLVWindow(0, 0);
      Abort.Enabled = false;
      stop.Text = "Stop";
      stop.Enabled = true;
      selectAll.Enabled = true;
      deselectAll.Enabled = true;
      expand.Enabled = true;
      collapse.Enabled = true;
      clearNonTickedBtn.Enabled = true;
      continueButton.Text = "Start Operations";
      InfoBoxForeColor = Color.Blue;
      InfoBox = this.storeInfo;
      // Start is only offered when at least one item exists.
      if (sortExtrasItems.Count > 0)
        continueButton.Enabled = true;
      // Every item starts checked, folders included, so the file count starts at the item count
      // and SetCheckThis adjusts it by one per change.
      TransferStatusInfo.NumberFiles = sortExtrasItems.Count;
      lviRecursionBuster = false;
      tvRecursionBuster = false;
      listCompleted = true;
      noopMsg = "";
      this.Invalidate();
      // With an event handed over the caller is waiting, so the operations start without the user
      // pressing Start.
      if (this.are != null)
        continueButtonAction();
      workOrder = null;
      // Encryption and compression are switched off for each new list; encBtn and zipBtn toggle
      // them back on.
      OptionsSpace.Options.UseEncryption = false;
      OptionsSpace.Options.AllowCompression = false;
      // Search mode is read-only browsing, so these settings override the ones made above for the
      // normal case.
      if (op == Operations.OpSearch)
      {
        expand.Enabled = true;
        collapse.Enabled = true;
        encBtn.Enabled = false;
        zipBtn.Enabled = false;
        continueButton.Enabled = false;
         Abort.Enabled = false;
         stop.Text = "Stop";
         stop.Enabled = true;
         selectAll.Enabled = false;
         deselectAll.Enabled = false;
         clearNonTickedBtn.Enabled = false;
         continueButton.Text = "Start Operations";
         InfoBoxForeColor = Color.Blue;
         InfoBox = this.storeInfo;
      }
      WaitCurse(false);
    }
    #endregion
    #endregion
    #region File List View Events
    #region TransferStatus_Load
    /// <summary>
    /// Fills the filter and header labels from the options. The info box starts with the
    /// operation's description, kept in storeInfo so ListFinished can restore it.
    /// </summary>
    private void TransferStatus_Load(object sender, EventArgs e)
    {
      NoOp.Text = "";
      filterText.Text = OptionsSpace.Options.FilterString;
      incExc.Text = OptionsSpace.Options.IncOrExc? "Include":"Exclude";
      if (!OptionsSpace.Options.AnySpecialHeaderSet)
      {
        headersLabel.Text = "";
        headers2Label.Text = "";
      }
      filterText.ForeColor = Color.Blue;
      incExc.ForeColor = Color.Blue;

      InfoBox = OpEnum.OpsString(op);
      this.storeInfo = InfoBox;
    
      // Encryption and compression apply only to local-to-remote work, and encryption also needs
      // the Encryption option.
      if (op != Operations.OpLocalToRemote)
      {
        encBtn.Enabled = false;
        zipBtn.Enabled = false;
      }
      else
        if (!OptionsSpace.Options.Encryption)
          encBtn.Enabled = false;
     

      // Search results carry no checkboxes in either view and cannot be started.
      if (op == Operations.OpSearch)
      {
        operationsView.CheckBoxes = false;
        transferTreeView.CheckBoxes = false;
        encBtn.Enabled = false;
        zipBtn.Enabled = false;
        continueButton.Enabled = false;
        selectAll.Enabled = false;

      }
      WaitCurse(true);
    }
    #endregion
    #region Check All/ None
    /// <summary>
    /// Changes only the displayed set, so under a tree selection only that folder's items change.
    /// SetCheckThis alters the counters only on a real change, and folder rows are mirrored into
    /// the tree with tvRecursionBuster set so TreeAfter_Check ignores them.
    /// </summary>
    private void CheckAll(bool check)
      {
          foreach (ExtrasItem extra in arrSortExtrasItems)
          {
              SetCheckThis(extra, check);
              if (extra.folder)
              {
                  tvRecursionBuster = true;
                  SimulateCheck(extra.item, check);
                  tvRecursionBuster = false;
              }
          }
        // Reloads the current block at the same top row so the checkboxes are redrawn from the
        // check flags.
        ScrollLVWindow(lv.TopLine, lv.RealEntry(TopItem()));
      }
    private void All_Click(object sender, MouseEventArgs e)
    {
      CheckAll(true);
    }
    private void None_Click(object sender, MouseEventArgs e)
    {
      CheckAll(false);
    }
    #endregion
    #region ItemChecked
    /// <summary>
    /// Handles a user check in the list. A folder passes its state to everything under it, and
    /// checking a file also checks its parent folders and marks them indeterminate in the tree.
    /// Events raised inside the cascade are ignored through index and lviRecursionBuster.
    /// </summary>
    private void Item_Checked(object sender, ItemCheckedEventArgs e)
    {
      if (lviRecursionBuster || index != -1) return;

      // lviFirst tells TreeAfter_Check that tree events raised by this cascade only need their
      // tree-side follow-up.
      if (!tvFirst) // Ignore if starting with Check from treeview
        lviFirst = true;
      lviRecursionBuster = true;// Important as this (item check command) gets honoured 3 times 
      //in spite of the LV being protected - lviRecursionBuster is false for some reason 
      index  = e.Item.Index;
      check  = e.Item.Checked;
      ListViewItem lvi =  operationsView.Items[index];
      if (lvi == null)
      {
        index = -1;
        lviFirst = false;
        lviRecursionBuster = false;
        return;
      }
      
      string s = lvi.Text;
      ExtrasItem theOne = GetExtraFromKey(s);
      if (theOne == null)
      {
        index = -1;
        lviFirst = false;
        lviRecursionBuster = false;
        return;
      }

      int topIndex = TopItem();
      bool bAnySelect = false;
      bool bThisSelect = false;
      bool bSelectSingle = false;
      if (operationsView.SelectedItems.Count > 1)
      {
        foreach (ListViewItem liv in operationsView.SelectedItems)
          if (liv.Text == s)
          {
            bThisSelect = true;
            break;
          }
      }
      // work on how many selects we expect to get
      if (selectCount <= 0)
      {
        if (bThisSelect)  // a select = deselect
        {
          if (check)
            selectCount =  operationsView.SelectedItems.Count - noSelectionChecked;
          else
            selectCount =  noSelectionChecked;
        }
        else
        {
          selectCount = 1;
          bSelectSingle = true;
        }
      }
      // Finds the first selected row whose path is a prefix of this one; if that row is a
      // different folder, that folder's own event covers this row, so its handling is skipped.
      if ( bThisSelect )
      {
        foreach (ListViewItem li in operationsView.SelectedItems)
          // assume folders are built before files in alpha order
          if (s.StartsWith(li.Text) )
          {
            ExtrasItem extra = GetExtraFromKey(li.Text);
            if (extra == null) continue;
            if (extra.folder && li.Text != s)
              bAnySelect = true;
            break;
          }
      }

      if (!bAnySelect)
      {
        // Path prefix match over the displayed set: a folder's new state goes to every item whose
        // path starts with the folder's path, and then to the tree.
        if (theOne.folder)
        {
          foreach (ExtrasItem extra in arrSortExtrasItems)
            // selecting a folder transfers to checked for all children under folder
            if (extra.item.Text.StartsWith(s))
            SetCheckThis(extra, check);
          SimulateCheck(lvi, check);
        }
        else
        {
          // Unchecking a file leaves its parents alone; checking one ticks every folder whose path
          // is a prefix of the file's parent and marks it indeterminate in the tree.
          if (check)
          {
            // if any file entry is checked check all parent folders
            string parentName = PathBuilder.ParentOfFile(s);
            foreach (ExtrasItem extra in arrSortExtrasItems)
              if (extra.folder && parentName.StartsWith(extra.item.Text))
              {
                CheckyWithRecursionBuster(extra.item, true);
                SimulateIndeterminate(extra.item);
              }
          }
          SetCheckThis(theOne, check);
        }
      }
      // On the last expected event, the same state goes to the remembered selections outside the
      // loaded block, and the block is reloaded to redraw, except after a single plain file click.
      if (selectCount > 0)
      {
        selectCount--;
        // clear supplementary select number just before last entry actioned
        if (selectCount == 0)
        {
          // handle items that have been lost out of window
          foreach (SelectId sel in lv.SelectionNotInCurrentWindow)
            SetCheckThis(arrSortExtrasItems[sel.line], check);
          if (!bSelectSingle ||( bSelectSingle &&  theOne.folder) )
            ScrollLVWindow(lv.TopLine, lv.RealEntry(topIndex));
        }
      }
      index =  -1;
      lviFirst = false;

      lviRecursionBuster = false;
    }
    #endregion
    #endregion

    /// <summary>
    /// Index of the first visible row in the loaded block.
    /// </summary>
    int TopItem()
    {
      ListViewItem lv = operationsView.TopItem;
      operationsView.Items.IndexOf(lv);
      return operationsView.Items.IndexOf(lv);
    }
    /// <summary>
    /// EnsureVisible brings a row below the view in at the bottom, so stepping from ntop downward
    /// pushes ntop up until it becomes the top row. Example: top 0, pageLines 20, ntop 100:
    /// EnsureVisible(100) gives top 81, and EnsureVisible(119) gives top 100, which ends the loop.
    /// </summary>
    void TopItem(int ntop)
    {
      if (operationsView.Items.Count == 0) return;
      for (int i = 0; i < pageLines && i < operationsView.Items.Count; i++)
      {
        operationsView.EnsureVisible(ntop + i);
        ListViewItem lv = operationsView.TopItem;
        int top = operationsView.Items.IndexOf(lv);
        if (ntop == top ) 
        {
          return;
        }
      }
    }
    #endregion
    #region Load File to list /unload/ stats
      // store operations view update
    public void FilesMumberUpdate(ListViewItem item,bool val)
    {
      lock (TransferStatusInfo.transferStatusLock)
      {
        if (val)
          TransferStatusInfo.UpdateTotalAndFiles((long)item.SubItems[4].Tag, 1);
        else
          TransferStatusInfo.UpdateTotalAndFiles(-(long)item.SubItems[4].Tag, -1);
      }
    }
    /// <summary>
    /// Changes the flag and the counters only on a real change, so repeated calls do not count
    /// twice. It does not touch the row's checkbox; the next ScrollLVWindow copies the flag onto
    /// it.
    /// </summary>
    private void SetCheckThis(ExtrasItem extra, bool check)
    {
      if (extra.check != check)
      {
          extra.check = check;
          FilesMumberUpdate(extra.item, check);
      }
    }
    /// <summary>
    /// Here the counter change depends on the row's checkbox rather than the flag. The checkbox is
    /// set with lviRecursionBuster held, and the flag's earlier value is restored afterwards, so
    /// Item_Checked does not react.
    /// </summary>
    public void CheckyWithRecursionBuster(ListViewItem item, bool val)
    {
      if (item.Checked == val)
        return;
      FilesMumberUpdate(item,val);
      if (lviRecursionBuster)
        item.Checked = val;
      else
      {
        lviRecursionBuster = true;
        item.Checked = val;
        lviRecursionBuster = false;
      }
      // The master list holds every item; sortExtrasItems under a tree selection holds only that
      // folder's items, and the same ExtrasItem.
      originalSortExtrasItems[item.Text].check = val;
    }
    /// <summary>
    /// Finds the node whose tag equals the row's path under the first root and sets it fully
    /// checked or unchecked; the resulting tree event is filtered by the current recursion flags.
    /// </summary>
    private void SimulateCheck(ListViewItem item, bool check)
    {
      if (transferTreeView.Nodes.Count == 0) return;
      string s = item.Text;
      ThreeStateTreeNode ft =  transferTreeView.Nodes[0] as  ThreeStateTreeNode;
      if (ft != null)
      {
        ThreeStateTreeNode ts = SearchRecursive(ft, s);
        if (ts != null)
        {
          if (check)
            ts.ThreeStateChecked = ThreeState.Checked;
          else
            ts.ThreeStateChecked = ThreeState.Unchecked;
        }
      }
    }
    private ThreeStateTreeNode ItemToTree(ListViewItem item)
    {
      if (transferTreeView.Nodes.Count == 0) return null;
      ThreeStateTreeNode ft = transferTreeView.Nodes[0] as ThreeStateTreeNode;
      return ft;
    }
    /// <summary>
    /// Carries a tree click into the list. A path with no item of its own updates every item under
    /// it directly. A row in the loaded block is toggled so that Item_Checked does the cascade; an
    /// item outside the block has its flags updated and the block redrawn.
    /// </summary>
    private void SimulateClick(ThreeStateTreeNode tnode, bool chk)
    {
      string s = (string)tnode.Tag;
      ExtrasItem extra = GetExtraFromKey(s);
      if (extra == null)
      {
        foreach (ExtrasItem ex in  this.originalSortExtrasItems.Values)
          if (ex.item.Text.StartsWith(s))
          {
            if (!ex.folder)
            {
                SetCheckThis(ex, chk);
            }
            CheckyWithoutUpdate(ex.item, chk);
          }
        return;
      }
      // tvFirst is cleared so the Item_Checked raised next sets lviFirst and treats the action as
      // starting in the list.
      int index = operationsView.Items.IndexOfKey(s);
      if (index != -1)
      {
        tvFirst = false;
        CheckyWithoutUpdate(extra.item, chk);
      }
      else
      {
        CheckExtaThis(extra.item, chk);
        ScrollLVWindow(lv.TopLine, lv.RealEntry(TopItem()));
      }
    }
    private void CheckExtaThis(ListViewItem item, bool check)
    {
      string s = item.Text;
      ExtrasItem extra = GetExtraFromKey(s);
      if (extra == null) return;
      foreach (ExtrasItem ex in  this.originalSortExtrasItems.Values )
        if (ex.item.Text.StartsWith(s))
        {
            SetCheckThis(ex, check);
        }
    }
    /// <summary>
    /// Forces an ItemChecked event even when the state already matches: the box is first flipped
    /// quietly with lviRecursionBuster set, then set back without it. Example: an already checked
    /// row gets unchecked quietly, then checked with Item_Checked running.
    /// </summary>
    public void CheckyWithoutUpdate(ListViewItem item, bool val)
    {
      if (item.Checked == val)
      {
        lviRecursionBuster = true;
        item.Checked = !val;
        lviRecursionBuster = false;
      }
      item.Checked = val;
      originalSortExtrasItems[item.Text].check = val;
    }
    #region IndeterminateCheck
    /// <summary>
    /// Only an unchecked node becomes indeterminate, so a folder already fully checked keeps its
    /// state; its ancestors are then updated in turn.
    /// </summary>
    private void SimulateIndeterminate(ListViewItem item)
    {
      if (transferTreeView.Nodes.Count == 0) return;
      string s = item.Text;
      ThreeStateTreeNode ft = transferTreeView.Nodes[0] as ThreeStateTreeNode;
      if (ft != null)
      {
        ThreeStateTreeNode ts = SearchRecursive(ft, s);
        if (ts != null)
          if (ts.ThreeStateChecked == ThreeState.Unchecked)
          {
            ts.ThreeStateChecked = ThreeState.Indeterminate;
            ThreeStateTreeNode ttss = ts.Parent as ThreeStateTreeNode;
            CheckParentNodes(ttss);
          }
      }
    }

    /// <summary>
    /// Walks up from ts, making each unchecked ancestor indeterminate and checking its list item,
    /// and stops at the first ancestor that is already checked or indeterminate. Returns true if ts
    /// itself changed.
    /// </summary>
    private  bool CheckParentNodes(ThreeStateTreeNode ts)
    {
      if (ts != null)
      {
        if (ts.ThreeStateChecked == ThreeState.Unchecked)
        {
          ts.ThreeStateChecked = ThreeState.Indeterminate;
          string tag = (string)ts.Tag;
          ExtrasItem ex = GetExtraFromKey(tag);
          if (ex != null)
            CheckyWithRecursionBuster(ex.item, true);
          ThreeStateTreeNode ttssP = ts.Parent as ThreeStateTreeNode;
          if (ttssP != null)
            CheckParentNodes(ttssP);
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Looks the node up again by tag across every root, sets it fully checked, then marks its
    /// unchecked ancestors.
    /// </summary>
    private bool StartCheckParentNodes(ThreeStateTreeNode treeNode)
    {
      string tag = (string)treeNode.Tag;
      ThreeStateTreeNode ts = CallSearchRecursive(transferTreeView,tag);
      if (ts != null)
      {
          ts.ThreeStateChecked = ThreeState.Checked;
          ThreeStateTreeNode ttssP = ts.Parent as ThreeStateTreeNode;
          CheckParentNodes(ttssP);
          return true;
      }
      return false;
    }
    /// <summary>
    /// An indeterminate state is not passed down; checked or unchecked goes to every descendant.
    /// </summary>
    private  void CheckAllChildNodes(ThreeStateTreeNode treeNode, ThreeState nodeChecked)
    {
      if (nodeChecked == ThreeState.Indeterminate)
        return;
      foreach (ThreeStateTreeNode node in treeNode.Nodes)
      {
        node.ThreeStateChecked= nodeChecked;
        if (node.Nodes.Count > 0)
          CheckAllChildNodes(node, nodeChecked);
      }
    }
    #endregion

    /// <summary>
    /// Cascade that stays inside the tree: children take the node's state, and a checked node also
    /// marks its ancestors, except at the roots tagged "/" and "/$/".
    /// </summary>
    private void Treenode_AfterCheck(object sender, ThreeStateCheckedEventArgs e)
    {
      if (e.Node.Nodes.Count > 0)
        CheckAllChildNodes(e.Node, e.Node.ThreeStateChecked);
      if (e.Node.ThreeStateChecked == ThreeState.Checked)
      {

        string tag = (string)e.Node.Tag;
        if (tag == "/" || tag == "/$/")
        {
          e.Node.ThreeStateChecked = ThreeState.Checked;
          return;
        }
        StartCheckParentNodes(e.Node);
      }
    }

    /// <summary>
    /// After a list-originated check only the tree cascade runs. A click that starts in the tree is
    /// first carried into the list (for a root, child by child), and the tree cascade then runs for
    /// roots and other nodes alike, since only the SimulateClick call belongs to the else.
    /// </summary>
    private void TreeAfter_Check(object sender, ThreeStateCheckedEventArgs e)
    {
      if (tvRecursionBuster) return;

      if (!lviFirst) // ignore checks from the listview
        tvFirst = true;
      if (lviFirst)  // After Item check
      {
        tvRecursionBuster = true;
        Treenode_AfterCheck(sender, e);
        tvRecursionBuster = false;
      }
      else if (tvFirst)
      {
        tvRecursionBuster = true;
        string s = (string)e.Node.Tag;
        if (s == "/" || s == "/$/")
        {
          foreach (ThreeStateTreeNode node in e.Node.Nodes)
            SimulateClick(node, e.Node.ThreeStateChecked == ThreeState.Checked);
        }
        else
          SimulateClick(e.Node, e.Node.ThreeStateChecked == ThreeState.Checked);
          Treenode_AfterCheck(sender, e);
        tvRecursionBuster = false;
      }
    }
    #region ThreeStateNodes bits and bobs
    /// <summary>
    /// Locate the item in any page of the tree
    /// </summary>
    /// <param name="treeNode">The tree view in which to search</param>
    /// <param name="str">key to identify the one we want</param>
    /// <returns>Found node or null</returns>
    private ThreeStateTreeNode SearchRecursive(ThreeStateTreeNode treeNode, string str)
    {
      // Depth-first, parent before children; returns the first node whose tag equals str exactly.
      string tag = (string)treeNode.Tag;
      if ( tag == str )
      {
          return treeNode;
      }
      foreach (ThreeStateTreeNode tnode in treeNode.Nodes)
      {
          ThreeStateTreeNode ts = SearchRecursive(tnode, str);
        if (ts != null)
          return ts;
      }
      return null;
    }
    private ThreeStateTreeNode CallSearchRecursive(System.Windows.Forms.TreeView treeView, string str )
    {
      System.Windows.Forms.TreeNodeCollection nodes = treeView.Nodes;
      foreach (ThreeStateTreeNode treeNode in nodes)
      {
        ThreeStateTreeNode ts = SearchRecursive(treeNode, str);
        if (ts != null)
          return ts;
      }
      return null;
    }
    #endregion

    /// <summary>
    /// Selecting "/" shows the whole master list; any other node shows the items whose path starts
    /// with its tag. Remembered selections are dropped because their line numbers refer to the
    /// previous set.
    /// </summary>
    private void TreeAfter_Selection(object sender, TreeViewEventArgs e)
    {
      lv.SelectionNotInCurrentWindow.Clear();
      operationsView.SelectedItems.Clear();
      string key = (string)e.Node.Tag;
      
      treeSelectsortExtrasItems.Clear();
      if (key == "/")
        SortExtrasItems = originalSortExtrasItems;
      else
      {
        foreach (ExtrasItem extra in this.originalSortExtrasItems.Values)
          if (extra.item.Text.StartsWith(key))
            treeSelectsortExtrasItems.Add(extra.item.Text, extra);
        // now more simple in that we create this sorted list for every alteration 
        SortExtrasItems = treeSelectsortExtrasItems;
      }

      ScrollLVWindow(0, 0);
    }

    #region AddTreeNode
    /// <summary>
    /// Runs on the UI thread like RemoveItem. Adds the root, then removes the first node matching
    /// each unwanted directory path.
    /// </summary>
    public void AddTreeNode(ThreeStateTreeNode tn, List<string> dirNotRequired)
    {
      if (this.InvokeRequired)
      {
        AddTreeNodeDelegate atd;
        atd = new AddTreeNodeDelegate(AddTreeNode);
        if (atd != null)
          this.Invoke(atd, new object[] { tn, dirNotRequired });
        atd = null;
        return;
      }
      transferTreeView.Nodes.Add(tn);
      if (dirNotRequired != null)
      {
        foreach (string dir in dirNotRequired)
        {
          ThreeStateTreeNode ts = SearchRecursive(tn, dir);
          if (ts != null)
            ts.Remove();
        }
      }
    }
    #endregion
    #endregion
    #region Drivers
    #region components

    #region Dispose
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Standard designer cleanup of the component container holding timer1.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #endregion
    #region InitializeComponent
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransferStatus));
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.label5 = new System.Windows.Forms.Label();
      this.byteCnt = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.speedKB = new System.Windows.Forms.Label();
      this.continueButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.progressTotal = new System.Windows.Forms.ProgressBar();
      this.label2 = new System.Windows.Forms.Label();
      this.totalKB = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.totalTextBox = new System.Windows.Forms.TextBox();
      this.filesNumber = new System.Windows.Forms.Label();
      this.filesNrLabel = new System.Windows.Forms.Label();
      this.collapse = new System.Windows.Forms.Button();
      this.expand = new System.Windows.Forms.Button();
      this.deselectAll = new System.Windows.Forms.Button();
      this.selectAll = new System.Windows.Forms.Button();
      this.stop = new System.Windows.Forms.Button();
      this.Abort = new System.Windows.Forms.Button();
      this.NoOp = new System.Windows.Forms.Label();
      this.filterText = new System.Windows.Forms.Label();
      this.incExc = new System.Windows.Forms.Label();
      this.clearNonTickedBtn = new System.Windows.Forms.Button();
      this.infoTxtBox = new System.Windows.Forms.TextBox();
      this.headersLabel = new System.Windows.Forms.Label();
      this.headers2Label = new System.Windows.Forms.Label();
      this.leftTxt = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.encBtn = new System.Windows.Forms.Button();
      this.zipBtn = new System.Windows.Forms.Button();
      this.transferTreeView = new ThreeStateThreeView();
      this.operationsView = new ScrollListView();
      this.srcHeader = new System.Windows.Forms.ColumnHeader();
      this.jobHeader = new System.Windows.Forms.ColumnHeader();
      this.folderOrFileHeader = new System.Windows.Forms.ColumnHeader();
      this.destHeader = new System.Windows.Forms.ColumnHeader();
      this.sizeHeader = new System.Windows.Forms.ColumnHeader();
      this.dateHeader = new System.Windows.Forms.ColumnHeader();
      this.timeHeader = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();

      // 
      // timer1
      // 
      this.timer1.Enabled = true;
      this.timer1.Interval = 1000;
      this.timer1.Tick += new System.EventHandler(this.TransferStatus_Tick);
      // 
      // label5
      // 
      this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(277, 424);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(41, 13);
      this.label5.TabIndex = 15;
      this.label5.Text = "Current";
      // 
      // byteCnt
      // 
      this.byteCnt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.byteCnt.AutoSize = true;
      this.byteCnt.Location = new System.Drawing.Point(332, 424);
      this.byteCnt.MinimumSize = new System.Drawing.Size(70, 13);
      this.byteCnt.Name = "byteCnt";
      this.byteCnt.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.byteCnt.Size = new System.Drawing.Size(70, 13);
      this.byteCnt.TabIndex = 16;
      this.byteCnt.Text = "--";
      this.byteCnt.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // label6
      // 
      this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(412, 443);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(60, 13);
      this.label6.TabIndex = 17;
      this.label6.Text = "Speed/sec";
      // 
      // speedKB
      // 
      this.speedKB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.speedKB.AutoSize = true;
      this.speedKB.Location = new System.Drawing.Point(474, 443);
      this.speedKB.MinimumSize = new System.Drawing.Size(60, 13);
      this.speedKB.Name = "speedKB";
      this.speedKB.Size = new System.Drawing.Size(60, 13);
      this.speedKB.TabIndex = 18;
      this.speedKB.Text = "--";
      this.speedKB.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // continueButton
      // 
      this.continueButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.continueButton.Image = global::S3Transfer.Properties.Resources.gonext;
      this.continueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.continueButton.Location = new System.Drawing.Point(760, 427);
      this.continueButton.Name = "continueButton";
      this.continueButton.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      this.continueButton.Size = new System.Drawing.Size(132, 30);
      this.continueButton.TabIndex = 21;
      this.continueButton.Text = "Start Operations";
      this.continueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.continueButton.UseVisualStyleBackColor = true;
      this.continueButton.Click += new System.EventHandler(this.continueButton_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(131, 25);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(75, 13);
      this.label1.TabIndex = 25;
      this.label1.Text = "Total Progress";
      // 
      // progressTotal
      // 
      this.progressTotal.Location = new System.Drawing.Point(217, 26);
      this.progressTotal.Name = "progressTotal";
      this.progressTotal.Size = new System.Drawing.Size(726, 13);
      this.progressTotal.TabIndex = 24;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(79, 60);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(0, 13);
      this.label2.TabIndex = 23;
      // 
      // totalKB
      // 
      this.totalKB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.totalKB.AutoSize = true;
      this.totalKB.Location = new System.Drawing.Point(332, 443);
      this.totalKB.MinimumSize = new System.Drawing.Size(70, 13);
      this.totalKB.Name = "totalKB";
      this.totalKB.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.totalKB.Size = new System.Drawing.Size(70, 13);
      this.totalKB.TabIndex = 27;
      this.totalKB.Text = "--";
      this.totalKB.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // label7
      // 
      this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(277, 443);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(31, 13);
      this.label7.TabIndex = 26;
      this.label7.Text = "Total";
      // 
      // totalTextBox
      // 
      this.totalTextBox.Location = new System.Drawing.Point(946, 22);
      this.totalTextBox.Name = "totalTextBox";
      this.totalTextBox.ReadOnly = true;
      this.totalTextBox.Size = new System.Drawing.Size(47, 20);
      this.totalTextBox.TabIndex = 34;
      // 
      // filesNumber
      // 
      this.filesNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.filesNumber.AutoSize = true;
      this.filesNumber.Location = new System.Drawing.Point(474, 423);
      this.filesNumber.MinimumSize = new System.Drawing.Size(60, 13);
      this.filesNumber.Name = "filesNumber";
      this.filesNumber.Size = new System.Drawing.Size(60, 13);
      this.filesNumber.TabIndex = 35;
      this.filesNumber.Text = "--";
      this.filesNumber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // filesNrLabel
      // 
      this.filesNrLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.filesNrLabel.AutoSize = true;
      this.filesNrLabel.Location = new System.Drawing.Point(412, 424);
      this.filesNrLabel.Name = "filesNrLabel";
      this.filesNrLabel.Size = new System.Drawing.Size(58, 13);
      this.filesNrLabel.TabIndex = 36;
      this.filesNrLabel.Text = "Operations";
      // 
      // collapse
      // 
      this.collapse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.collapse.Image = global::S3Transfer.Properties.Resources.gofirst;
      this.collapse.Location = new System.Drawing.Point(46, 428);
      this.collapse.Name = "collapse";
      this.collapse.Size = new System.Drawing.Size(30, 30);
      this.collapse.TabIndex = 38;
      this.collapse.UseVisualStyleBackColor = true;
      this.collapse.Click += new System.EventHandler(this.collapse_Click);
      // 
      // expand
      // 
      this.expand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.expand.Image = global::S3Transfer.Properties.Resources.golast;
      this.expand.Location = new System.Drawing.Point(9, 428);
      this.expand.Name = "expand";
      this.expand.Size = new System.Drawing.Size(30, 30);
      this.expand.TabIndex = 37;
      this.expand.UseVisualStyleBackColor = true;
      this.expand.Click += new System.EventHandler(this.expand_Click);
      // 
      // deselectAll
      // 
      this.deselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.deselectAll.Image = global::S3Transfer.Properties.Resources.listremove;
      this.deselectAll.Location = new System.Drawing.Point(245, 427);
      this.deselectAll.Name = "deselectAll";
      this.deselectAll.Size = new System.Drawing.Size(30, 30);
      this.deselectAll.TabIndex = 29;
      this.deselectAll.UseVisualStyleBackColor = true;
      this.deselectAll.MouseClick += new System.Windows.Forms.MouseEventHandler(this.None_Click);
      // 
      // selectAll
      // 
      this.selectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.selectAll.Image = global::S3Transfer.Properties.Resources.listadd;
      this.selectAll.Location = new System.Drawing.Point(211, 427);
      this.selectAll.Name = "selectAll";
      this.selectAll.Size = new System.Drawing.Size(30, 30);
      this.selectAll.TabIndex = 28;
      this.selectAll.UseVisualStyleBackColor = true;
      this.selectAll.MouseClick += new System.Windows.Forms.MouseEventHandler(this.All_Click);
      // 
      // stop
      // 
      this.stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.stop.Image = global::S3Transfer.Properties.Resources.emblemunreadable;
      this.stop.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.stop.Location = new System.Drawing.Point(903, 427);
      this.stop.Name = "stop";
      this.stop.Size = new System.Drawing.Size(75, 30);
      this.stop.TabIndex = 22;
      this.stop.Text = "Stop";
      this.stop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.stop.UseVisualStyleBackColor = true;
      this.stop.Click += new System.EventHandler(this.stop_Click);
      // 
      // Abort
      // 
      this.Abort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.Abort.Enabled = false;
      this.Abort.Image = global::S3Transfer.Properties.Resources.dialogerror;
      this.Abort.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.Abort.Location = new System.Drawing.Point(674, 427);
      this.Abort.Name = "Abort";
      this.Abort.Size = new System.Drawing.Size(75, 30);
      this.Abort.TabIndex = 1;
      this.Abort.Text = "Abort";
      this.Abort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.Abort.UseVisualStyleBackColor = true;
      this.Abort.Click += new System.EventHandler(this.Abort_Click);
      // 
      // NoOp
      // 
      this.NoOp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.NoOp.AutoSize = true;
      this.NoOp.Location = new System.Drawing.Point(625, 425);
      this.NoOp.Name = "NoOp";
      this.NoOp.Size = new System.Drawing.Size(35, 13);
      this.NoOp.TabIndex = 40;
      this.NoOp.Text = "NoOp";
      // 
      // filterText
      // 
      this.filterText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.filterText.AutoSize = true;
      this.filterText.Location = new System.Drawing.Point(120, 443);
      this.filterText.Name = "filterText";
      this.filterText.Size = new System.Drawing.Size(26, 13);
      this.filterText.TabIndex = 41;
      this.filterText.Text = "filter";
      // 
      // incExc
      // 
      this.incExc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.incExc.AutoSize = true;
      this.incExc.Location = new System.Drawing.Point(120, 427);
      this.incExc.Name = "incExc";
      this.incExc.Size = new System.Drawing.Size(40, 13);
      this.incExc.TabIndex = 42;
      this.incExc.Text = "IncExc";
      // 
      // clearNonTickedBtn
      // 
      this.clearNonTickedBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.clearNonTickedBtn.Image = global::S3Transfer.Properties.Resources.Checked2;
      this.clearNonTickedBtn.Location = new System.Drawing.Point(175, 428);
      this.clearNonTickedBtn.Name = "clearNonTickedBtn";
      this.clearNonTickedBtn.Size = new System.Drawing.Size(30, 30);
      this.clearNonTickedBtn.TabIndex = 46;
      this.clearNonTickedBtn.UseVisualStyleBackColor = true;
      this.clearNonTickedBtn.Click += new System.EventHandler(this.clearNonTickedBtn_Click);
      // 
      // infoTxtBox
      // 
      this.infoTxtBox.BackColor = System.Drawing.SystemColors.Control;
      this.infoTxtBox.ForeColor = System.Drawing.Color.Blue;
      this.infoTxtBox.Location = new System.Drawing.Point(217, 2);
      this.infoTxtBox.Name = "infoTxtBox";
      this.infoTxtBox.Size = new System.Drawing.Size(726, 20);
      this.infoTxtBox.TabIndex = 47;
      this.infoTxtBox.Text = "info";
      // 
      // headersLabel
      // 
      this.headersLabel.AutoSize = true;
      this.headersLabel.ForeColor = System.Drawing.Color.Red;
      this.headersLabel.Location = new System.Drawing.Point(75, 427);
      this.headersLabel.Name = "headersLabel";
      this.headersLabel.Size = new System.Drawing.Size(42, 13);
      this.headersLabel.TabIndex = 48;
      this.headersLabel.Text = "Special";
      // 
      // headers2Label
      // 
      this.headers2Label.AutoSize = true;
      this.headers2Label.ForeColor = System.Drawing.Color.Red;
      this.headers2Label.Location = new System.Drawing.Point(75, 443);
      this.headers2Label.Name = "headers2Label";
      this.headers2Label.Size = new System.Drawing.Size(47, 13);
      this.headers2Label.TabIndex = 49;
      this.headers2Label.Text = "Headers";
      // 
      // leftTxt
      // 
      this.leftTxt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.leftTxt.AutoSize = true;
      this.leftTxt.Location = new System.Drawing.Point(613, 443);
      this.leftTxt.MinimumSize = new System.Drawing.Size(60, 13);
      this.leftTxt.Name = "leftTxt";
      this.leftTxt.Size = new System.Drawing.Size(60, 13);
      this.leftTxt.TabIndex = 51;
      this.leftTxt.Text = "--";
      this.leftTxt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // label4
      // 
      this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(579, 443);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(21, 13);
      this.label4.TabIndex = 50;
      this.label4.Text = "left";
      // 
      // encBtn
      // 
      this.encBtn.Location = new System.Drawing.Point(9, 8);
      this.encBtn.Name = "encBtn";
      this.encBtn.Size = new System.Drawing.Size(40, 30);
      this.encBtn.TabIndex = 52;
      this.encBtn.Text = "enc";
      this.encBtn.UseVisualStyleBackColor = true;
      this.encBtn.Click += new System.EventHandler(this.encBtn_Click);
      // 
      // zipBtn
      // 
      this.zipBtn.Location = new System.Drawing.Point(55, 9);
      this.zipBtn.Name = "zipBtn";
      this.zipBtn.Size = new System.Drawing.Size(40, 30);
      this.zipBtn.TabIndex = 53;
      this.zipBtn.Text = "zip";
      this.zipBtn.UseVisualStyleBackColor = true;
      this.zipBtn.Click += new System.EventHandler(this.zipBtn_Click);
      // 
      // transferTreeView
      // 
      this.transferTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)));
      this.transferTreeView.CheckBoxes = true;
      this.transferTreeView.FullRowSelect = true;
      this.transferTreeView.Location = new System.Drawing.Point(7, 48);
      this.transferTreeView.Name = "transferTreeView";
      this.transferTreeView.Size = new System.Drawing.Size(200, 368);
      this.transferTreeView.TabIndex = 32;
      this.transferTreeView.AfterThreeStateCheck += new System.EventHandler<ThreeStateCheckedEventArgs>(this.TreeAfter_Check);
      this.transferTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeAfter_Selection);
      // 
      // operationsView
      // 
      this.operationsView.Activation = System.Windows.Forms.ItemActivation.OneClick;
      this.operationsView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.operationsView.CheckBoxes = true;
      this.operationsView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.srcHeader,
            this.jobHeader,
            this.folderOrFileHeader,
            this.destHeader,
            this.sizeHeader,
            this.dateHeader,
            this.timeHeader});
      this.operationsView.FullRowSelect = true;
      this.operationsView.GridLines = true;
      this.operationsView.Location = new System.Drawing.Point(215, 47);
      this.operationsView.Name = "operationsView";
      this.operationsView.Sec = System.Windows.Forms.ScrollEventType.SmallDecrement;
      this.operationsView.ShowGroups = false;
      this.operationsView.Size = new System.Drawing.Size(765, 368);
      this.operationsView.TabIndex = 20;
      this.operationsView.UseCompatibleStateImageBehavior = false;
      this.operationsView.View = System.Windows.Forms.View.Details;
      this.operationsView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.operationsView_MouseDoubleClick);
      this.operationsView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.Item_Checked);
      this.operationsView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.operationsView_ColumnClick);
      this.operationsView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.operationsView_ItemSelectionChanged);
      this.operationsView.VScrollChanged += new System.Windows.Forms.ScrollEventHandler(this.operationsView_VScrollChanged);
      this.operationsView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.operationsView_KeyUp);
      this.operationsView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.operationsView_KeyDown);
      // 
      // srcHeader
      // 
      this.srcHeader.Text = "Source";
      this.srcHeader.Width = 300;
      // 
      // jobHeader
      // 
      this.jobHeader.Text = "Description";
      this.jobHeader.Width = 72;
      // 
      // folderOrFileHeader
      // 
      this.folderOrFileHeader.Text = "Folder or File";
      this.folderOrFileHeader.Width = 76;
      // 
      // destHeader
      // 
      this.destHeader.Text = "Destination Folder";
      this.destHeader.Width = 100;
      //
      // sizeHeader
      // 
      this.sizeHeader.Text = "Size";
      this.sizeHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.sizeHeader.Width = 72;

      // 
      // dateHeader
      // 
      this.dateHeader.Text = "Date";
      this.dateHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.dateHeader.Width = 76;
      // 
      // timeHeader
      // 
      this.timeHeader.Text = "Time";
      this.timeHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.timeHeader.Width = 62;
      // 
      // TransferStatus
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
      this.ClientSize = new System.Drawing.Size(992, 462);
      this.Controls.Add(this.zipBtn);
      this.Controls.Add(this.encBtn);
      this.Controls.Add(this.leftTxt);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.headers2Label);
      this.Controls.Add(this.headersLabel);
      this.Controls.Add(this.infoTxtBox);
      this.Controls.Add(this.clearNonTickedBtn);
      this.Controls.Add(this.incExc);
      this.Controls.Add(this.filterText);
      this.Controls.Add(this.NoOp);
      this.Controls.Add(this.collapse);
      this.Controls.Add(this.expand);
      this.Controls.Add(this.filesNrLabel);
      this.Controls.Add(this.filesNumber);
      this.Controls.Add(this.totalTextBox);
      this.Controls.Add(this.transferTreeView);
      this.Controls.Add(this.deselectAll);
      this.Controls.Add(this.selectAll);
      this.Controls.Add(this.totalKB);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.progressTotal);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.stop);
      this.Controls.Add(this.continueButton);
      this.Controls.Add(this.operationsView);
      this.Controls.Add(this.speedKB);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.byteCnt);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.Abort);
      this.ForeColor = System.Drawing.SystemColors.ControlText;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "TransferStatus";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "Operations";
      this.Load += new System.EventHandler(this.TransferStatus_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Closing);
      this.Resize += new System.EventHandler(this.TransferStatus_Resize);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    #endregion
    #region Listview Columns Select stuff
    #region Sorter
    #region SortedList
    // initially keep sortExtrasItems as  the original copy an extraction of sortFiles filesets can be used as a shcirnk of this 
    private List<ExtrasItem> eiOriginalSorter = new List<ExtrasItem>();
    #endregion
    #region operationsView_ColumnClick
    /// <summary>
    /// Clicking the same column flips the direction; a new column starts ascending. Column 0
    /// ascending is the sorted list's own path order, so its Values view is used directly; any
    /// other order sorts eiOriginalSorter, which holds every master item even under a tree
    /// selection.
    /// </summary>
    private void operationsView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      if (_lvwItemComparer == null) return;
      // Determine whether the column is the same as the last column clicked.
      if (e.Column == _lvwItemComparer.SortColumn)
      {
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
      if (_lvwItemComparer.SortColumn == 0 && _lvwItemComparer.Order == SortOrder.Ascending)
        arrSortExtrasItems = sortExtrasItems.Values;
      else
      {
        eiOriginalSorter.Sort(_lvwItemComparer);
        arrSortExtrasItems = eiOriginalSorter;
      }
      topIndex = 0;
      lv.TopLine = 0;
      lv.NumberLines = windowNumberLines;
      // The unscramble pass remaps remembered selections to their new positions after the sort.
      ScrollLVWindow(0, 0, true);
    }
    #endregion
    #endregion
    #endregion
    #region clearNonTickedBtn_Click, encBtn_Click, zipBtn_Click
    /// <summary>
    /// With any names given, they are removed from the master list, the column-sort list is
    /// rebuilt, the tree subset and remembered selections are cleared and the first block is
    /// reloaded from the master; an empty list changes nothing.
    /// </summary>
    private void clearNonTickedBtnCommon(List<string> notUsed)
    {
      if (notUsed.Count > 0)
      {
        foreach(string kstr in notUsed)
          originalSortExtrasItems.Remove(kstr);
        arrOriginalSortExtrasItems= originalSortExtrasItems.Values;
        notUsed.Clear();
        eiOriginalSorter.Clear();
        foreach (ExtrasItem ex in arrOriginalSortExtrasItems)
          eiOriginalSorter.Add(ex);
        this.SortExtrasItems = originalSortExtrasItems;
        this.treeSelectsortExtrasItems.Clear();
        win.TopLine = 0;
        win.NumberLines = arrSortExtrasItems.Count;
        topIndex = 0;
        lv.TopLine = 0;
        lv.NumberLines = windowNumberLines;
        lv.SelectionNotInCurrentWindow.Clear();
        operationsView.Items.Clear();
        ScrollLVWindow(0, 0);
      }
    }
    /// <summary>
    /// Collects every unchecked path from the master list and removes those items; tree nodes are
    /// left in place and only collapsed.
    /// </summary>
    private void clearNonTickedBtn_Click(object sender, EventArgs e)
    {

      List<string> notUsed = new List<string>();
      foreach (ExtrasItem ex in arrOriginalSortExtrasItems)
      {
        if (!ex.check)
          notUsed.Add(ex.item.Text);
      }
      clearNonTickedBtnCommon(notUsed);
      collapse_Click(null, null);
    }

    /// <summary>
    /// Toggles the global encryption option; the light blue background shows it is on.
    /// </summary>
    private void encBtn_Click(object sender, EventArgs e)
    {
      OptionsSpace.Options.UseEncryption = !OptionsSpace.Options.UseEncryption;
      encBtn.BackColor = OptionsSpace.Options.UseEncryption ? Color.LightBlue : System.Drawing.SystemColors.ButtonFace;
    }

    /// <summary>
    /// Toggles the global compression option, shown the same way as encryption.
    /// </summary>
    private void zipBtn_Click(object sender, EventArgs e)
    {
      OptionsSpace.Options.AllowCompression = !OptionsSpace.Options.AllowCompression;
      zipBtn.BackColor = OptionsSpace.Options.AllowCompression ? Color.LightBlue : System.Drawing.SystemColors.ButtonFace;
    }
    #endregion

    #region ThreeStateTree Bits
    #region refresh/expand/collapse
    private void expand_Click(object sender, EventArgs e)
    {
      transferTreeView.ExpandAll();
    }

    private void collapse_Click(object sender, EventArgs e)
    {
      transferTreeView.CollapseAll();
    }
    #endregion
    #endregion

    private void testBtn_Click(object sender, EventArgs e)
    {
      OptionsSpace.Options.TestBool = OptionsSpace.Options.TestBool ? false : true;
    }

    /// <summary>
    /// selectCount counts the ItemChecked events still expected for one multi-row action;
    /// noSelectionChecked counts the selected rows whose checkbox equals the last check state.
    /// </summary>
    int selectCount = 0;
    int noSelectionChecked = 0;
    /// <summary>
    /// With fewer than two rows selected the remembered selection survives only while Ctrl is held;
    /// with two or more it always survives. Outside a reload, a plain single click therefore clears
    /// selections remembered from other blocks.
    /// </summary>
    private void operationsView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      bool selected = e.IsSelected;
      ListViewItem lvi = e.Item;
      int index = e.ItemIndex;
      // necessitated by jumpy selection due to inappropriate reset during scroll detection
      if (operationsView.SelectedIndices.Count < 2)
        SelectionStillActive = ControlPressed;
      else
        SelectionStillActive = true;
      noSelectionChecked = 0;
      if (operationsView.SelectedIndices.Count > 0)
      {
        foreach (ListViewItem si in operationsView.SelectedItems)
          if (si.Checked == check)
            noSelectionChecked++;
      }
      if (!WindowViewChanging)
        // necessitated by jumpy selection due to inappropriate reset during scroll detection
        if (!SelectionStillActive)
          ClearSelection();
    }
    private void operationsView_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.ControlKey)
        ControlPressed = true;
    }

    private void operationsView_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.ControlKey)
        ControlPressed = false;
    }
    /// <summary>
    /// Reads each remembered line from the displayed array before clearing the list, then deselects
    /// those items even though they are not loaded.
    /// </summary>
    public void ClearSelection()
      {
          lock (lv.SelectionNotInCurrentWindow)
          {
              List<ExtrasItem> extraList = new List<ExtrasItem>();
              foreach (SelectId sel in lv.SelectionNotInCurrentWindow)
                  extraList.Add(arrSortExtrasItems[sel.line]);
            lv.SelectionNotInCurrentWindow.Clear();
            foreach (ExtrasItem ex in extraList)
              ex.item.Selected=false;
        }
      }
    #region NumberScrollLines
    private void ScrollLVWindow(int top, int displayTopLine)
    {
        ScrollLVWindow(top, displayTopLine, false);
    }
    /// <summary>
    /// The single place that loads a block. ItemChecked is unhooked so copying the flags onto the
    /// checkboxes does not run Item_Checked, and selections are saved with the old TopLine before
    /// UpdateTop moves it. Rows top up to top + NumberLines - 1 are loaded, bounded by the array
    /// length, then displayTopLine is scrolled to the top. Example: top 850, displayTopLine 901
    /// gives view row 51.
    /// </summary>
    private void ScrollLVWindow(int top, int displayTopLine,bool unscramble)
    {
      operationsView.BeginUpdate();
      WindowViewChanging = true;

      // very important to setup the selects from view (after the Begin and End update and the clear
      // to ensure it looks and operates naturally
      operationsView.ItemChecked -= new System.Windows.Forms.ItemCheckedEventHandler(this.Item_Checked);
      try
      {
        lv.AddSelection(operationsView);
        if (unscramble)
          lv.Unscramble(arrSortExtrasItems); //make sure correct items after sorting

      lv.UpdateTop(top);
      operationsView.Items.Clear();
      int ind = 0;
      for (ind = top; ind < top + lv.NumberLines && ind < arrSortExtrasItems.Count; ind++)
      {
          arrSortExtrasItems[ind].item.Checked = arrSortExtrasItems[ind].check;
          operationsView.Items.Add(arrSortExtrasItems[ind].item);
      }
      List<int> selects = lv.SelectionForThisView();
      operationsView.Focus();  // crashes on selecting anything unless view ports focused :-(
      foreach (int es in selects)
          operationsView.Items[es].Selected = true;
      TopItem(lv.ViewEntry(displayTopLine));
      }
      finally
      {
        // Rehooked before EndUpdate, also when the reload fails, so user checks after it are
        // handled again.
        operationsView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.Item_Checked);
        operationsView.EndUpdate();
        WindowViewChanging = false;
      }
    }
    private void TransferStatus_Resize(object sender, EventArgs e)
    {
      // The form can be scaled inside InitializeComponent, before lv exists.
      if (lv != null)
        NumberScrollLines();
    }

    private void NumberScrollLines()
    {
      // Scans upward one pixel at a time at x = 0 from the bottom of the client area until a row
      // is hit; that row's index minus topIndex is the page size. Example: bottom row 119,
      // topIndex 100 gives 19. If no row is found, or the result is below 1, 100 is used.
      int y = operationsView.ClientRectangle.Y + operationsView.ClientRectangle.Height;
      ListViewItem lvItem = null;
      do
      {
        lvItem = operationsView.GetItemAt(0, y);
        y--;
      } while (lvItem == null && y >= 0);
      if (lvItem != null)
      {
        int endIndex = operationsView.Items.IndexOf(lvItem);
        pageLines = endIndex - topIndex;
        if (pageLines < 1)
          pageLines = 100;
      }
      else
        pageLines = 100;
      lv.LinesOnPage = pageLines;
    }
    #endregion
    #region operationsView_VScrollChanged
    /// <summary>
    /// Lists shorter than one block are fully loaded, so no reload is needed. A reload happens only
    /// when the position nears the block top (and the block is not at row 0) or nears its bottom
    /// (and the block does not end the list).
    /// </summary>
    private void operationsView_VScrollChanged(object sender, ScrollEventArgs e)
    {
      if (arrSortExtrasItems.Count < windowNumberLines || e.NewValue == e.OldValue ) return;
      bool near = false, far = false;
      topIndex = e.NewValue;
      NumberScrollLines();
      if (lv.NearTop(e.NewValue, nearLines))
      {
        if (lv.TopLine == 0)
          return;
        near = true;
      }
      if (lv.NearBottom(e.NewValue, nearLines))
      {
        if (lv.Bottom() == win.Bottom())
          return;
        far = true;
      }
      if (!near && !far)
        return;
        // disp keeps the same absolute row on top across the reload. Example: TopLine 0, position
        // 955 moves the block to 850, and view row 105 is shown at the top; moving up from TopLine
        // 850 at position 10 gives top 0 and row 860 on top.
        int top = lv.TopLine;
        int disp = lv.RealEntry(e.NewValue);
        if (near)
        {
          top -= moveLines;
          if (top < 0) top = 0;
          ScrollLVWindow(top, disp);
        }
        if (far)
        {
          top += moveLines;
          // Clamps so the block ends at the list end. Example: list of 1500 with lv.Bottom() 1000:
          // 1000 + 850 exceeds 1500, so top becomes 1500 - 1000 = 500.
          if (lv.Bottom() + moveLines > win.Bottom())
            top = win.BottomTop(lv.NumberLines);
          ScrollLVWindow(top, disp );
        }
    }
    #endregion

    /// <summary>
    /// In search mode a double-click on a single row opens the parent folder of that result in the
    /// owner's remote view.
    /// </summary>
    private void operationsView_MouseDoubleClick(object sender, MouseEventArgs e)
      {
          if (op == Operations.OpSearch && operationsView.SelectedItems.Count == 1)
          {
              ListViewItem lvi = operationsView.SelectedItems[0];
              string sText = lvi.SubItems[0].Text;
              sText = PathBuilder.ParentOfFile(sText);
              ast.RemoteNewFolderView(sText);
          }
      }

    /// <summary>
    /// Delegate types used when the public methods re-invoke themselves on the UI thread;
    /// MidwayDelegate's parameter carries the status text.
    /// </summary>
    private delegate void AddTreeNodeDelegate(ThreeStateTreeNode tn, List<string> dirNotRequired);
    private delegate void ListFinishedDelegate(CentralCommMsg com);
    private delegate void MidwayDelegate(string key);
    private delegate void RemoveItemDelegate(string key);
    private delegate void RetryFailsDelegate(WorkSheet workSheet);
    private delegate void TransferCloseDelegate();
    }
    #endregion
}
