/*
 * Defines the messages that threads pass to one another and the queue that carries them. Each
 * Order subclass fills in the operation codes, the parsed bucket-and-key path and display fields
 * for one remote action; a WorkSheet groups such orders under one operation. A CentralCommMsg
 * carries a command type plus an order, worksheet, context or loose input. It may also hold an
 * AutoResetEvent that the handling thread sets when it is done. ThreadMessages is a locked FIFO
 * queue that hands objects across threads, and ProduceAndWait also blocks the sender on that
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using BaseFileSystem;

namespace ThreadMessagesSpace
{
    /// <summary>
    /// The four lists are stored by reference, so changes the caller makes to them later show
    /// through in the order. The name is parsed into Buck, and Buck.NameS3 serves as both From and
    /// DestFolder.
    /// </summary>
    public class OrdChangeMetaData : Order
    {
        public SortedList<string,string> add;
        public SortedList<string,string> rem;
        public SortedList<string,string> chg;
        public SortedList<string,string> remStd;
        public OrdChangeMetaData(string name, long size,SortedList<string,string> _add,
            SortedList<string,string> _rem, SortedList<string,string> _chg, SortedList<string,string> _remStd)
        {
            Size = size;
            add = _add;
            rem = _rem;
            chg = _chg;
            remStd = _remStd;

            Op = Operations.OpChangeMetdata;
            Fop = FHOperations.FHChangeMetdata;
            Buck = new AmazonFileSystem.BucketAndKeyName(name);
            BFolder = false;
            IntTypeSrc = Util.Ut.S3;
            From = Buck.NameS3;
            DestFolder = From;
            Size = size;
            DtDisplay = DateTime.Now;
        }
    }
    public class OrdRemoteMkDir : Order
    {
        /// <summary>
        /// Stays false except when the five-argument constructor passes true.
        /// </summary>
        public bool dummyOperation = false;
        public OrdRemoteMkDir(string bck, string key, string destFolder, string from)
        {
            Op = Operations.OpRemoteMkDir;
            Fop = FHOperations.FHRemoteMkDir;
            // Remote paths take the form "/$/" + bucket + "/" + key; bucket "b" with key "k/"
            // gives "/$/b/k/".
            Buck = new AmazonFileSystem.BucketAndKeyName("/$/" + bck + "/" + key);
            RemoteFolderChanged = Buck.NameS3;
            BFolder = true;
            DestFolder = Buck.NameS3;
            From = from;
            Size = 0;
            DtDisplay = DateTime.Now;
            IntTypeSrc = Util.Ut.S3;
        }
        /// <summary>
        /// Chains to the five-argument constructor with dumm false, which in turn uses src.Path as
        /// the from text.
        /// </summary>
        public OrdRemoteMkDir(string bck, string key, string destFolder, IBaseFolderItem src)
            : this(bck, key, destFolder, src, false)
        {
        }
        public OrdRemoteMkDir(string bck, string key, string destFolder, IBaseFolderItem src,bool dumm)
            : this(bck, key, destFolder, src.Path)
        {
            // Set after the chained constructor finishes, so these two fields are the only
            // difference from a string-based order.
            SrcItem = src;
            dummyOperation = dumm;
        }
        public OrdRemoteMkDir(string buck, string key)
            : this(buck, key, "", "")
        {

        }

    }
    /// <summary>
    /// The base constructor first builds the bucket-and-key paths. This constructor then replaces
    /// Buck, RemoteFolderChanged and DestFolder with the bucket root "/$/buck/" and switches Fop.
    /// Op keeps the value set by OrdRemoteMkDir.
    /// </summary>
    public class OrdRemoteMkBck : OrdRemoteMkDir
    {
        public OrdRemoteMkBck(string buck, string key, string destFolder, AmazonFileSystem.S3Properties s3p, string from)
            : base(buck, key, destFolder,from)
        {
            Fop = FHOperations.FHRemoteMkBck;
            Buck = new AmazonFileSystem.BucketAndKeyName("/$/" + buck + "/");
            RemoteFolderChanged = Buck.NameS3;
            DestFolder = "/$/" + buck + "/";
            S3p = s3p;
        }
        /// <summary>
        /// Passes empty key, destFolder and from, so only the bucket name and S3 properties matter.
        /// </summary>
        public OrdRemoteMkBck(string buck, AmazonFileSystem.S3Properties s3p)
            : this(buck, "", "", s3p, "")
        {
            Fop = FHOperations.FHRemoteMkBck;
            Buck = new AmazonFileSystem.BucketAndKeyName("/$/" + buck + "/");
            RemoteFolderChanged = Buck.NameS3;
            DestFolder = "/$/" + buck + "/";
            S3p = s3p;
        }
    }
    /// <summary>
    /// Uses the same "/$/bucket/key" path layout as OrdRemoteMkDir, but files the order as a tool
    /// operation that converts folders.
    /// </summary>
    public class OrdConvertDir : Order
    {
        public OrdConvertDir(string bck, string key, string destFolder, string from)
        {
            Op = Operations.OpTool;
            Fop = FHOperations.FHConvertFolders;
            Buck = new AmazonFileSystem.BucketAndKeyName("/$/" + bck + "/" + key);
            RemoteFolderChanged = Buck.NameS3;
            BFolder = true;
            DestFolder = Buck.NameS3;
            From = from;
            Size = 0;
            DtDisplay = DateTime.Now;
            IntTypeSrc = Util.Ut.S3;
        }
        /// <summary>
        /// With an empty key the path is the bucket root, e.g. "b" gives "/$/b/".
        /// </summary>
        public OrdConvertDir(string buck)
            : this(buck, "", "", "")
        {
        }
    }
    /// <summary>
    /// Every member of this base throws CalvotecException 4000 until a subclass overrides it.
    /// ContextPWS covers the views, selection, batch name and Op. Only ContextCopyPWS adds
    /// RemoteBucket, RemoteDir and RemoteFile, and only ContextSynchPWS adds SynchItems. Reading a
    /// member that the actual type lacks fails at run time, not at compile time.
    /// </summary>
    public class ContextPWSVirtual
    {
        /// <summary>
        /// Each exception message is one of these prefixes plus the property name, e.g. "get not
        /// implemented for RemoteFile".
        /// </summary>
        static string getStr = "get not implemented for ";
        static string setStr = "set not implemented for ";
        public virtual string RemoteFile
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "RemoteFile"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "RemoteFile"); }
        }
        public virtual ArrayList SynchItems
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "SynchItems"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "SynchItems"); }
        }
        public virtual string RemoteBucket
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "RemoteBucket"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "RemoteBucket"); }
        }

        public virtual string RemoteDir
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "RemoteDir"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "RemoteDir"); }
        }
        public virtual string BatchName
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "BatchName"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "BatchName"); }
        }
        public virtual WindowForms.IFileSystemListView S3RemoteFileSystem
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "S3RemoteFileSystem"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "S3RemoteFileSystem"); }
        }
        public virtual WindowForms.IFileSystemListView LocalFileSystem
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "LocalFileSystem"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "LocalFileSystem"); }
        }
        public virtual ArrayList SelectedItems
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "SelectedItems"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "SelectedItems"); }
        }
        public virtual Operations Op
        {
            get { throw new com.amazon.s3.CalvotecException(4000, getStr + "Op"); }
            set { throw new com.amazon.s3.CalvotecException(4000, setStr + "Op"); }
        }
    }
    public class ContextPWS : ContextPWSVirtual
    {
        WindowForms.IFileSystemListView localFileSystem;
        WindowForms.IFileSystemListView s3RemoteFileSystem;
        string batchName;
        Operations op;
        ArrayList selectedItems;
        /// <summary>
        /// Leaves every field null and Op at its enum default. CentralCommMsg uses this as its
        /// starting context.
        /// </summary>
        public ContextPWS() { }
        /// <summary>
        /// batchName is not set here; it stays null until BatchName is assigned.
        /// </summary>
        public ContextPWS(Operations op, ArrayList _selectedItems, WindowForms.IFileSystemListView _localFileSystem, WindowForms.IFileSystemListView _s3RemoteFileSystem, S3Transfer.Forms.IAST _aST)
        {
            this.op = op;
            selectedItems = _selectedItems;
            localFileSystem = _localFileSystem;
            s3RemoteFileSystem = _s3RemoteFileSystem;
        }
        public override string BatchName
        {
            get { return batchName; }
            set { batchName = value; }
        }
        public override WindowForms.IFileSystemListView S3RemoteFileSystem
        {
            get { return s3RemoteFileSystem; }
            set { s3RemoteFileSystem = value; }
        }
        public override WindowForms.IFileSystemListView LocalFileSystem
        {
            get { return localFileSystem; }
            set { localFileSystem = value; }
        }
        public override ArrayList SelectedItems
        {
            get { return selectedItems; }
            set { selectedItems = value; }
        }
        public override Operations Op
        {
            get { return op; }
            set { op = value; }
        }
    }
    /// <summary>
    /// Runs the parameterless base constructor first, then fills the shared state through the
    /// overridden properties. The remote bucket, dir and file properties still throw on this type.
    /// </summary>
    public class ContextSynchPWS : ContextPWS
    {
        ArrayList synchItems;
        public ContextSynchPWS(Operations op, ArrayList _selectedItems, WindowForms.IFileSystemListView _localFileSystem, WindowForms.IFileSystemListView _s3RemoteFileSystem, ArrayList _synchItems)
        {
            Op = op;
            synchItems = _synchItems;
            SelectedItems = _selectedItems;
            LocalFileSystem = _localFileSystem;
            S3RemoteFileSystem = _s3RemoteFileSystem;
        }
        public override ArrayList SynchItems
        {
            get
            {
                return synchItems;
            }
            set
            {
                synchItems = value;
            }
        }
    }
    /// <summary>
    /// Adds the remote target names to the base context. SynchItems still throws on this type.
    /// </summary>
    public class ContextCopyPWS : ContextPWS
    {
        string remoteBucket;
        string remoteDir;
        string remoteFile;
        public ContextCopyPWS(Operations op, ArrayList _selectedItems, string _remoteBucket,
            string _remoteDir, string _remoteFile, WindowForms.IFileSystemListView _localFileSystem, WindowForms.IFileSystemListView _s3RemoteFileSystem)
        {
            Op = op;
            SelectedItems = _selectedItems;
            remoteBucket = _remoteBucket;
            remoteDir = _remoteDir;
            remoteFile = _remoteFile;
            LocalFileSystem = _localFileSystem;
            S3RemoteFileSystem = _s3RemoteFileSystem;
        }
        public override string RemoteFile
        {
            get
            {
                return remoteFile;
            }
            set
            {
                remoteFile = value;
            }
        }

        public override string RemoteBucket
        {
            get
            {
                return remoteBucket;
            }
            set
            {
                remoteBucket = value;
            }
        }
        public override string RemoteDir
        {
            get
            {
                return remoteDir;
            }
            set
            {
                remoteDir = value;
            }
        }
    }
    /// <summary>
    /// Records the source file name and line number of a method some frames up the call stack. The
    /// level counts frames from LineNumber itself: 0 is LineNumber and 1 is its direct caller.
    /// </summary>
    public class DebugInfo
    {
        public string srcFile = null;
        public int lineNo = 0;
        int level;
        public DebugInfo()
        {
            level = 1;
        }
        public DebugInfo(int levelp)
        {
            level = levelp;
        }
        /// <summary>
        /// Calls to LineNumber are dropped from builds without the DEBUG symbol, so srcFile then
        /// stays null and lineNo stays 0. They also stay null and 0 when no symbol file is
        /// available for the frame.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void LineNumber()
        {
            System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(level, true);
            srcFile = System.IO.Path.GetFileName(stackFrame.GetFileName());
            lineNo = stackFrame.GetFileLineNumber();
        }
        [System.Diagnostics.Conditional("DEBUG")]
        public void LineNumber(int levelp)
        {
            System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(levelp, true);
            srcFile = System.IO.Path.GetFileName(stackFrame.GetFileName());
            lineNo = stackFrame.GetFileLineNumber();
        }

    }
    public class WorkSheet
    {
        public Operations op;
        /// <summary>
        /// The first constructor starts with an empty list. The second keeps the caller's list
        /// itself, so both sides see later additions.
        /// </summary>
        public List<Order> workOrder;
        public object obj;
        public CentralCommMsg com;
        public WorkSheet(Operations _op)
        {
            op = _op;
            workOrder = new List<Order>();
        }
        public WorkSheet(Operations _op, List<Order> _workOrder)
        {
            op = _op;
            workOrder = _workOrder;
        }
    }
    public class ProcMsg
    {
        public static int idCount;
        public int id;
        public int level;
        /// <summary>
        /// A message starts out successful with an empty status message until a handler changes
        /// these.
        /// </summary>
        bool status = true;
        string statusMessage = "";
        public object input,output;
        /// <summary>
        /// When set, the handling thread is expected to Set this event once the message is
        /// processed, which releases a sender blocked in ProduceAndWait.
        /// </summary>
        public AutoResetEvent procAre;
        public DebugInfo debugInfo;
        /// <summary>
        /// Each new message takes the next id from a counter shared by all messages, counted up
        /// atomically as messages are made on several threads. Level 2 is the stack depth later
        /// handed to DebugInfo.
        /// </summary>
        public ProcMsg() { level = 2; id = Interlocked.Increment(ref idCount) - 1; }
        /// <summary>
        /// Does not copy id or level and does not take a new id from the counter, so the copy has
        /// id 0 and level 0. Input, output, the event and debugInfo are shared references.
        /// </summary>
        public ProcMsg(ProcMsg oth)
        {
            status = oth.status;
            statusMessage = oth.statusMessage;
            input = oth.input;
            output = oth.output;
            procAre = oth.procAre;
            debugInfo = oth.debugInfo;

        }
        public string StatusMessage
        {
            get { return statusMessage; }
            set { statusMessage = value; }
        }
        public bool Status
        {
            get { return status; }
            set { status = value; }
        }
        public DebugInfo DebugInfo
        {
            get { return debugInfo; }
            set { debugInfo = value; }
        }
        public object Input
        {
            get { return input; }
            set { input = value; }
        }
    }
    public class CentralCommMsg : ProcMsg
    {
        public CMType cmType;
        public Order order;
        public WorkSheet workSheet;
        public bool abort;
        public InvType invokeCommand;
        WSType wsType;
        EWType ewType;
        /// <summary>
        /// Starts as an empty ContextPWS rather than null, so constructors that take no context
        /// still give Ctx a usable object.
        /// </summary>
        public ContextPWS ctx = new ContextPWS();
        /// <summary>
        /// Order, worksheet, context and event are shared with oth, not duplicated. debugInfo is
        /// then replaced, using the level of 0 left by the ProcMsg copy constructor.
        /// </summary>
        public CentralCommMsg(CentralCommMsg oth)
            : base(oth)
        {
            cmType = oth.cmType;
            ctx = oth.ctx;
            order = oth.order;
            workSheet = oth.workSheet;
            abort = oth.abort;
            invokeCommand = oth.invokeCommand;
            wsType = oth.wsType;
            ewType = oth.ewType;
            debugInfo = new DebugInfo(level);

        }

        public CentralCommMsg()
        {
            debugInfo = new DebugInfo(level);
        }
        public CentralCommMsg(CMType cmType)
        {
            this.cmType = cmType;
            debugInfo = new DebugInfo(level);
        }

        /// <summary>
        /// Reuses output to carry the directory list into the handler rather than back out. The
        /// message makes its own event, which the sender waits on through procAre.
        /// </summary>
        public CentralCommMsg(S3Transfer.Forms.ThreeStateTreeNode tnRoot, List<string> dirNotRequired)
        {
            cmType = CMType.CMTInvoke;
            invokeCommand = InvType.InvTrannyAddTreeNode;
            procAre = new AutoResetEvent(false);
            input = tnRoot;
            output = dirNotRequired;
            debugInfo = new DebugInfo(level);
        }
        /// <summary>
        /// Makes a new unsignalled event, so a sender can pass this message and procAre to
        /// ProduceAndWait.
        /// </summary>
        public CentralCommMsg(InvType cmd, string str)
        {
            cmType = CMType.CMTInvoke;
            invokeCommand = cmd;
            Input = str;
            procAre = new AutoResetEvent(false);
            debugInfo = new DebugInfo(level);
        }
        /// <summary>
        /// The caller supplies the event, so several messages can share one wait handle.
        /// </summary>
        public CentralCommMsg(CMType cmType, object ip, AutoResetEvent autoEvent)
        {
            this.cmType = cmType;
            input = ip;
            procAre = autoEvent;
            debugInfo = new DebugInfo(level);
        }
        public CentralCommMsg(CMType cmType, ContextPWS ctx)
        {
            this.cmType = cmType;
            this.ctx = ctx;
            debugInfo = new DebugInfo(level);
        }
        public CentralCommMsg(CMType cmType, Order order)
        {
            this.cmType = cmType;
            this.order = order;
            debugInfo = new DebugInfo(level);
        }
        public CentralCommMsg(CMType cmType, WorkSheet workSheet)
        {
            this.cmType = cmType;
            this.workSheet = workSheet;
            debugInfo = new DebugInfo(level);
        }
        public CentralCommMsg(CMType cmType, WorkSheet workSheet, AutoResetEvent _are)
        {
            this.procAre = _are;
            this.cmType = cmType;
            this.workSheet = workSheet;
            debugInfo = new DebugInfo(level);
        }

        /// <summary>
        /// Retypes this same message object to carry a reply, so the receiver gets the answer
        /// without a new message being made.
        /// </summary>
        public void TransferAnswer(CMType cmType, WorkSheet workSheet)
        {
            this.cmType = cmType;
            this.workSheet = workSheet;
            debugInfo = new DebugInfo(level);
        }
        /// <summary>
        /// debugInfo is refreshed only when a worksheet is already attached; otherwise just the
        /// type changes.
        /// </summary>
        public void ProduceWorkScheduleMsg(WSType wsType)
        {
            this.wsType = wsType;
            if (workSheet != null)
            {
                debugInfo = new DebugInfo(level);
            }
        }
        public void SetType(CMType cmType)
        {
            this.cmType = cmType;
            debugInfo = new DebugInfo(level);
        }
        /// <summary>
        /// Status is reset to true before each execution request, so a failure recorded on an
        /// earlier use of the message does not carry over.
        /// </summary>
        public void ExecuteWorkSheetMsg(EWType ewType)
        {
            this.Status = true;
            this.ewType = ewType;
            debugInfo = new DebugInfo(level);
        }
        public void ExecuteWorkSheetMsg(EWType ewType, Order order)
        {
            this.Status = true;
            this.ewType = ewType;
            this.order = order;
            debugInfo = new DebugInfo(level);
        }

        public void ExecuteWorkSheetMsg(EWType ewType, WorkSheet workSheet)
        {
            this.Status = true;
            this.ewType = ewType;
            this.workSheet = workSheet;
            debugInfo = new DebugInfo(level);
        }
        public EWType EwType
        {
            get
            {
                return ewType;
            }
            set
            {
                ewType = value;
            }
        }
        public Order Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        public WSType WsType
        {
            get
            {
                return wsType;
            }
            set
            {
                wsType = value;
            }
        }
        public ContextPWS Ctx
        {
            get
            {
                return ctx;
            }
            set
            {
                ctx = value;
            }
        }
        public WorkSheet WorkSheet
        {
            get
            {
                return workSheet;
            }
            set
            {
                workSheet = value;
            }
        }
    }
    /// <summary>
    /// A first-in, first-out queue shared by producer and consumer threads. Every access goes
    /// through listLock.
    /// </summary>
    public class ThreadMessages
    {
        private readonly Object listLock = new Object();
        private Queue queue = new Queue();

        public void Produce(object o)
        {
            lock (listLock)
            {
                queue.Enqueue(o);
                // Wakes at most one thread blocked in Consume; it runs once this lock is released.
                System.Threading.Monitor.Pulse(listLock);
            }
        }

        public object Consume()
        {
            object o;

            lock (listLock)
            {
                // Re-checks the count after each wake, because another consumer may have taken the
                // item first. Monitor.Wait releases the lock while blocked so producers can
                // enqueue.
                while (queue.Count == 0)
                {
                    System.Threading.Monitor.Wait(listLock);
                }
                o = queue.Dequeue();
            }
            return o;
        }
        /// <summary>
        /// Never blocks and returns null on an empty queue, so a queued null looks the same as no
        /// item.
        /// </summary>
        public object Peek()
        {
            object o;

            lock (listLock)
            {
                if (queue.Count > 0)
                    o = queue.Peek();
                else
                    o = null;
            }
            return o;
        }

        /// <summary>
        /// Waits on the event outside the lock so the consumer can take the lock and dequeue. The
        /// same object is returned, so any reply must be written into it before the handler sets
        /// the event. If the event is never set, the sender blocks forever.
        /// </summary>
        public object ProduceAndWait(object o, AutoResetEvent are)
        {
            lock (listLock)
            {
                queue.Enqueue(o);
                System.Threading.Monitor.Pulse(listLock);
            }
            are.WaitOne();
            return o;
        }
    }

}
