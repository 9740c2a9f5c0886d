/*
 * Starts the application's worker threads and routes messages between them and the transfer
 * window. The constructor starts a ProduceWorkSchedule thread, two ExecuteWorkSchedule threads and
 * a database thread, and starts a pipe server when Options.PipeToNSE is set. ThreadCentralStart
 * loops over CentralCommMsg items taken from queueMC. By message type it forwards each one to the
 * producer queue, to an executor queue or to the DB queue, or it updates the window. A worksheet
 * moves through GuiRequestsOperation, WorkSheetProduced, WorkSheetEditted, WorkSheetCompleted and
 * CMTWorkSheetCompletedDB, and write operations are wrapped in a DB begin and commit pair.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security;
using System.Windows.Forms;
using System.Diagnostics.Eventing;

using S3Transfer;
using S3Transfer.Forms;
using OptionsSpace;
using ThreadMessagesSpace;
using ExecuteWorkScheduleSpace;
using ProduceWorkScheduleSpace;
using BaseFileSystem;
using AmazonFileSystem;
using Util;
using Debugging;
using System.IO;
using PipeServer;
namespace ThreadCentralSpace
{
    public class ThreadCentral
    {
        private Thread m_ProduceWorkScheduleThread;
        /// <summary>
        /// Holds only the last executor thread created; the full set is kept in aEWSThreads, and
        /// the ExecuteWorkThread property returns this last one.
        /// </summary>
        private Thread m_ExecuteWorkThread;
        private Thread m_DBThread;

        /// <summary>
        /// Handshake used by Abort: Abort sets the stop event and then polls the stopped event.
        /// </summary>
        private ManualResetEvent pWSEventStopThread = new ManualResetEvent(false);
        private ManualResetEvent pWSEventThreadStopped = new ManualResetEvent(false);

        private ThreadMessages queueDB = new ThreadMessages();
        /// <summary>
        /// The central inbox that ThreadCentralStart reads; it is exposed through QueueMC.
        /// </summary>
        private ThreadMessages queueMC = new ThreadMessages();

        ProduceWorkSchedule pWS;

        /// <summary>
        /// Index 0 takes most worksheets plus the abort and pause messages. Index 1 takes only
        /// OpGrabItems worksheets, so browsing work is queued apart from transfers.
        /// </summary>
        List<ExecuteWorkSchedule> aEWS = new List<ExecuteWorkSchedule>();
        List<Thread> aEWSThreads = new List<Thread>();

        /// <summary>
        /// Static so that the static AST helper methods can reach it; creating another
        /// ThreadCentral replaces this shared instance.
        /// </summary>
        static IAST aST;

        Bug dbg = new Bug();
        
        PipeServer.Server pipe;
        public List<ExecuteWorkSchedule> AEWS
        {
            get { return aEWS; }
            set { aEWS = value; }
        }
        public PipeServer.Server Pipe
        {
            get { return pipe; }
            set { pipe = value; }
        }
        /// <summary>
        /// Every thread is started inside the constructor. The producer and executors start before
        /// the DB receiver is constructed. All threads are background threads, so none of them
        /// keeps the process alive.
        /// </summary>
        public ThreadCentral(IAST AST)
        {
            ThreadCentral.aST = AST;
            Ut.Tc = this;

            pWS = new ProduceWorkSchedule(this);
            ThreadStart produceWorkScheduleDelegate = new ThreadStart(pWS.ProduceWorkScheduleStart);
            m_ProduceWorkScheduleThread = new Thread(produceWorkScheduleDelegate);
            m_ProduceWorkScheduleThread.Name = "ProduceWorkSchedule";
            m_ProduceWorkScheduleThread.SetApartmentState(ApartmentState.MTA);
            m_ProduceWorkScheduleThread.IsBackground = true;
            m_ProduceWorkScheduleThread.Start();

            // Exactly two executors are created. Stop and the routing in ThreadCentralStart index
            // aEWS[0] and aEWS[1] directly, so changing this count also means changing those
            // places.
            for (int i = 0; i < 2; i++)
            {
                ExecuteWorkSchedule ews = new ExecuteWorkSchedule(this);
                aEWS.Add(ews);
                ThreadStart executeWorkScheduleDelegate = new ThreadStart(ews.OperationEW);
                m_ExecuteWorkThread = new Thread(executeWorkScheduleDelegate);
                m_ExecuteWorkThread.Name = "ExecuteWorkSchedule " + (i + 1).ToString();
                m_ExecuteWorkThread.SetApartmentState(ApartmentState.MTA);
                m_ExecuteWorkThread.IsBackground = true;

                m_ExecuteWorkThread.Start();
                aEWSThreads.Add(m_ExecuteWorkThread);
            }

            // Construct, Tc and PWS are all set before the DB thread is started, so they are in
            // place when DBMessageStart begins running on it.
            DBSqlSpace.DBMessageReciever.Construct(AST);
            DBSqlSpace.DBMessageReciever.Tc = this;
            DBSqlSpace.DBMessageReciever.PWS = pWS;
            ThreadStart dbDelegate = new ThreadStart(DBSqlSpace.DBMessageReciever.DBMessageStart);
            m_DBThread = new Thread(dbDelegate);
            m_DBThread.Name = "DBOperations";
            m_DBThread.SetApartmentState(ApartmentState.MTA);
            m_DBThread.IsBackground = true;
            m_DBThread.Start();

            // Without this option pipe stays null, which is why Stop checks it.
            if (Options.PipeToNSE)
            {
                pipe = new Server(this);
                PipeServer.Server.AST = aST;
                pipe.Start();
            }

        }
        /// <summary>
        /// The pipe stops first. Each executor is then told to stop and its thread is aborted
        /// straight away, with no wait. The DB and producer threads are aborted last; Thread.Abort
        /// raises a ThreadAbortException inside each target thread.
        /// </summary>
        public void Stop()
        {
            if (pipe != null)
                pipe.Stop();
            
            for (int i = 0; i < 2; i++)
            {
                aEWS[i].Stop();
                aEWSThreads[i].Abort();
            }
            m_DBThread.Abort();
            m_ProduceWorkScheduleThread.Abort();
        }

        /// <summary>
        /// Runs forever on the calling thread. Each message is handled inside one try, so an
        /// exception in any case is swallowed and the loop moves on to the next message.
        /// </summary>
        public void ThreadCentralStart()
        {
            while (true)        // Until we eventually Stop the Thread
            {
                CentralCommMsg commMsg = (CentralCommMsg)this.queueMC.Consume();

                try
                {
                    switch (commMsg.cmType)
                    {
                        case CMType.CMTInvoke:
                            switch (commMsg.invokeCommand)
                            {
                                // The transfer window is only told when it exists (not in
                                // JustDoIt mode), but procAre is always signalled so the waiting
                                // producer goes on.
                                case InvType.InvTrannyAddTreeNode:

                                    if (aST != null)
                                        if (aST.Tranny != null)
                                        {
                                            ThreeStateTreeNode tsNode = (ThreeStateTreeNode)commMsg.Input;
                                            List<string> ss = (List<string>)commMsg.output;
                                            aST.Tranny.AddTreeNode(tsNode, ss);
                                        }
                                    commMsg.procAre.Set();
                                    break;

                                // Input carries the new local path string.
                                case InvType.InvMidway:

                                    string newLocal = (string)commMsg.Input;
                                    if (aST != null && aST.Tranny != null)
                                        aST.Tranny.Midway(newLocal);
                                    commMsg.procAre.Set();
                                    break;
                                // Other invoke types are ignored, and procAre is not set for them.
                                default:
                                    break;
                            }
                            break;

                        case CMType.CMTDBOpen:
                            {
                                // Passing false closes the transfer status and calls
                                // LockControls(true) but skips both view refreshes before the open
                                // request goes to the DB thread.
                                ResetTransfer(false);
                                DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                            }
                            break;

                        // These DB requests are forwarded unchanged, with no other handling here.
                        case CMType.CMTDBClose:
                        case CMType.CMTDBRecover:
                        case CMType.CMTCheckBuckets:
                        case CMType.CMTDBMaintenance:
                            DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                            break;

                        case CMType.GuiRequestsOperation:

                            // In batch mode the request goes to the DB thread and the same message
                            // is handled here as completed at once, so nothing is sent to the
                            // producer.
                            if(Options.BatchMode)
                            {
                                DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                                goto case CMType.WorkSheetCompleted;
                            }

                            // The message object is reused. It gets a new WorkSheet for ctx.Op and
                            // is retyped by ProduceWorkScheduleMsg before it goes to the producer
                            // queue.
                            commMsg.workSheet = new WorkSheet(commMsg.ctx.Op);
                            commMsg.ProduceWorkScheduleMsg(WSType.ProduceWorkSheet);
                            pWS.QueueFO.Produce(commMsg);
                            break;

                        case CMType.WorkSheetProduced:
                            // When production failed, editing and execution are skipped and the
                            // message goes straight to completion handling.
                            if(!commMsg.Status)
                                goto case CMType.WorkSheetCompleted;

                            // JustDoIt skips review in the transfer window and executes the
                            // worksheet at once; otherwise ListFinished hands the list to the
                            // window.
                            if (Options.JustDoIt)
                                goto case CMType.WorkSheetEditted;


                            if(aST.Tranny != null)
                                aST.Tranny.ListFinished(commMsg);
                            break;

                        case CMType.WorkSheetEditted:
                            if(!commMsg.Status)
                                goto case CMType.WorkSheetCompleted;
                            
                            // OpGrabItems goes to the second executor with no DB transaction;
                            // every other operation goes to the first executor.
                            if (commMsg.workSheet.op == Operations.OpGrabItems)
                            {
                                commMsg.ExecuteWorkSheetMsg(EWType.NewWorkSheet, commMsg.workSheet);
                                aEWS[1].queueEW.Produce(commMsg);
                            }
                            else
                            {
                                // For these write operations the DB thread is asked to begin a
                                // transaction, and ProduceAndWait is given begin.procAre to wait
                                // on, so the begin is handled before execution is queued.
                                // WorkSheetCompleted commits using the same list of operations.
                                if (commMsg.workSheet.op == Operations.OpLocalToRemote ||
                                    commMsg.workSheet.op == Operations.OpDeleteRemote ||
                                    commMsg.workSheet.op == Operations.OpRemoteDeleteBucket ||
                                    commMsg.workSheet.op == Operations.OpRemoteDeleteKey ||
                                    commMsg.workSheet.op == Operations.OpRemoteMkDir ||
                                    commMsg.workSheet.op == Operations.OpSynchronisation ||
                                    commMsg.workSheet.op == Operations.OpTool ||
                                    commMsg.workSheet.op == Operations.OpCopy ||
                                    commMsg.workSheet.op == Operations.OpMove ||
                                    commMsg.workSheet.op == Operations.OpSynch)
                                {
                                    CentralCommMsg begin = new CentralCommMsg(CMType.CMTDBBegin, (WorkSheet)null, new AutoResetEvent(false));
                                    DBSqlSpace.DBMessageReciever.queueDB.ProduceAndWait(begin, begin.procAre);
                                }
                                commMsg.ExecuteWorkSheetMsg(EWType.NewWorkSheet, commMsg.workSheet);
                                aEWS[0].queueEW.Produce(commMsg);
                            }
                            break;

                        case CMType.WorkSheetCompleted:
                            if (commMsg.workSheet != null)
                            {
                                // Same list as the begin in WorkSheetEditted, so an opened
                                // transaction is committed here before abort is checked. An
                                // aborted worksheet then skips the rest of the routing.
                                if (commMsg.workSheet.op == Operations.OpLocalToRemote ||
                                    commMsg.workSheet.op == Operations.OpDeleteRemote ||
                                    commMsg.workSheet.op == Operations.OpRemoteDeleteBucket ||
                                    commMsg.workSheet.op == Operations.OpRemoteDeleteKey ||
                                    commMsg.workSheet.op == Operations.OpRemoteMkDir ||
                                    commMsg.workSheet.op == Operations.OpSynchronisation ||
                                    commMsg.workSheet.op == Operations.OpTool ||
                                    commMsg.workSheet.op == Operations.OpCopy ||
                                    commMsg.workSheet.op == Operations.OpMove ||
                                    commMsg.workSheet.op == Operations.OpSynch)
                                {
                                    CentralCommMsg commit = new CentralCommMsg(CMType.CMTDBCommit, (WorkSheet)null, new AutoResetEvent(false));
                                    DBSqlSpace.DBMessageReciever.queueDB.ProduceAndWait(commit, commit.procAre);
                                    if(commMsg.abort)
                                        goto case CMType.CMTWorkSheetCompletedDB;      
                                }

                                // These operations are finished here without a DB completion step,
                                // and the rest are queued to the DB thread. For example,
                                // OpSynchronisation is committed and then finished here, while
                                // OpLocalToRemote is committed and then passed to queueDB.
                                if (commMsg.workSheet.op == Operations.OpSynchFolderFill ||
                                    commMsg.workSheet.op == Operations.OpLocation ||
                                    commMsg.workSheet.op == Operations.OpGrabItems ||
                                    commMsg.workSheet.op == Operations.OpMetdata ||
                                    commMsg.workSheet.op == Operations.OpChangeMetdata ||
                                    commMsg.workSheet.op == Operations.OpDlgChangeMetdata ||
                                    commMsg.workSheet.op == Operations.OpSynchronisation ||
                                    commMsg.workSheet.op == Operations.OpRecover ||
                                    commMsg.workSheet.op == Operations.OpDeleteLocal ||
                                    commMsg.workSheet.op == Operations.OpWriteAcl ||
                                    commMsg.workSheet.op == Operations.OpDlgWriteAcl ||
                                    commMsg.workSheet.op == Operations.OpSearch)
                                {
                                    goto case CMType.CMTWorkSheetCompletedDB;
                                }

                                DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                                break;
                            }
                            // A message with no worksheet goes straight to final handling.
                            goto case CMType.CMTWorkSheetCompletedDB;

                        case CMType.CMTWorkSheetCompletedDB:
                            // On abort, any waiting caller is released and the transfer UI is
                            // reset with both views refreshed.
                            if (commMsg.abort)
                            {
                                if (commMsg.procAre != null)
                                    SetARE(commMsg);
                                ResetTransfer();
                            }
                            else
                            {
                                if (commMsg.workSheet != null)
                                {
                                    // Items still left in workOrder are reported as failures: the
                                    // window offers a retry, or in JustDoIt mode a message box is
                                    // shown and the waiter is released. Dialog ACL and dialog
                                    // metadata worksheets are exempt from this check.
                                    if (commMsg.workSheet.workOrder != null && commMsg.workSheet.workOrder.Count > 0 && 
                                            commMsg.workSheet.op != Operations.OpDlgWriteAcl && commMsg.workSheet.op != Operations.OpDlgChangeMetdata)
                                    {
                                        if (!Options.JustDoIt)
                                            aST.Tranny.RetryFails(commMsg.workSheet);
                                        else
                                        {
                                            Util.MyMessageBox.Show("Drag and Drop has Failures", "Drag and Drop has Failures", MessageBoxButtons.OK);
                                            SetARE(commMsg);
                                        }
                                    }
                                    else
                                    {
                                        // A waiting caller, such as a dialog, is released. With no
                                        // waiter, the transfer UI is reset and both views are
                                        // refreshed instead.
                                        if (commMsg.procAre != null)
                                            SetARE(commMsg);      // Do this for a messagebox dialog
                                        else
                                            ResetTransfer();
                                    }
                                }
                                else
                                    ResetTransfer();
                            }
                            break;
                        case CMType.S3OperationsCompleted:
                            {
                                // btry records whether the order was passed to the DB thread. If
                                // it was not, OperationComplete runs here at once; orders sent to
                                // the DB are finished by the CMTS3OperationsCompletedDB case.
                                bool btry = false;
                                switch (commMsg.order.Fop)
                                {
                                    case FHOperations.FHRemoteDeleteBucket:
                                        DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                                        btry = true;
                                        break;

                                    case FHOperations.FHLocalToRemoteFile:
                                    case FHOperations.FHLocalToRemoteFolder:
                                    case FHOperations.FHDeleteRemoteFile:
                                    case FHOperations.FHDeleteRemoteFolder:
                                    case FHOperations.FHRemoteMkDir:
                                    case FHOperations.FHRemoteMkBck:
                                    case FHOperations.FHConvertFolders:
                                    case FHOperations.FHGUIRemoteMkDir:
                                    case FHOperations.FHCopy:
                                        // Only a successful order on a bucket whose DB status is
                                        // DBOk is sent to the DB. A missing bucket or any
                                        // exception during lookup leaves the status at
                                        // DBUninitialised, so the order completes here without a
                                        // DB update.
                                        int status = DBBucketClass.DBUninitialised;
                                        try
                                        {
                                            if (Ut.DBExists(commMsg.order.Buck.BucketName))
                                                status = Ut.DBBucketInfo[commMsg.order.Buck.BucketName].DBStatus;
                                        }
                                        catch (Exception ex)
                                        {
                                            string s = ex.Message;
                                        }

                                        if (status == DBBucketClass.DBOk && commMsg.order.Status == true)
                                        {
                                            DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                                            btry = true;
                                        
                                        }
                                        break;

                                    case FHOperations.FHMove:
                                        // A move only needs a successful order; no bucket status
                                        // is checked.
                                        if (commMsg.order.Status == true)
                                        {
                                            DBSqlSpace.DBMessageReciever.queueDB.Produce(commMsg);
                                            btry = true;

                                        }
                                        break;

                                    // Metadata and recovery orders, and any operation not listed
                                    // here, never go to the DB and are completed directly.
                                    case FHOperations.FHChangeMetdata:
                                        break;

                                    case FHOperations.FHDlgChangeMetdata:
                                        break;

                                    case FHOperations.FHMetdata:
                                        break;

                                    case FHOperations.FHRecoverDownloadInBits:
                                        break;
                                }

                                if (!btry)
                                    OperationComplete(commMsg.order);
                                break;
                            }
                        case CMType.CMTS3OperationsCompletedDB:

                            OperationComplete(commMsg.order);
                            break;

                        // The first executor is told to abort before Abort blocks this loop while
                        // it waits for the producer.
                        case CMType.Abort:
                            commMsg.ExecuteWorkSheetMsg(EWType.Abort);
                            aEWS[0].queueEW.Produce(commMsg);
                            Abort(commMsg);
                            break;

                        case CMType.CMTPause:
                            commMsg.ExecuteWorkSheetMsg(EWType.Pause);
                            aEWS[0].queueEW.Produce(commMsg);
                            break;

                        case CMType.CMTContinue:
                            // The commit waits on its own procAre, so an open bulk save is closed
                            // before this message is done.
                            if (DBSqlSpace.DBMessageReciever.TransactionState > 0)     // If we had a pause within a bulk save of DB infos
                            {
                                CentralCommMsg commit = new CentralCommMsg(CMType.CMTDBCommit, (WorkSheet)null, new AutoResetEvent(false));
                                DBSqlSpace.DBMessageReciever.queueDB.ProduceAndWait(commit, commit.procAre);
                            }
                            break;

                        // The copy constructor gives the producer, the first executor and the DB
                        // thread each its own message object.
                        case CMType.TestActivate:
                            {
                                CentralCommMsg c1 = new CentralCommMsg(commMsg);
                                pWS.QueueFO.Produce(c1);
                                CentralCommMsg c2 = new CentralCommMsg(commMsg);
                                aEWS[0].queueEW.Produce(c2);
                                CentralCommMsg c3 = new CentralCommMsg(commMsg);
                                DBSqlSpace.DBMessageReciever.queueDB.Produce(c3);
                                commMsg = null;
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    string s = ex.Message;
                }               
            }
        }

        /// <summary>
        /// Each of these helpers returns null without calling anything in JustDoIt mode, so callers
        /// must accept a null result.
        /// </summary>
        public static object ASTInvoke(Delegate method, params object[] args)
        {
            if (Options.JustDoIt)
                return null;

            return ThreadCentral.aST.Invoke(method, args);
        }
        public static object ASTTrannyInvoke(Delegate method, params object[] args)
        {
            if (Options.JustDoIt)
                return null;
            
            // Only this helper checks that the transfer window exists, and it returns null when it
            // does not.
            if (ThreadCentral.aST.Tranny == null)
                return null;

            return ThreadCentral.aST.Tranny.Invoke(method, args);
            
        }

        public static object ASTLocalFileSystemInvoke(Delegate method, params object[] args)
        {
            if (Options.JustDoIt)
                return null;

            return ThreadCentral.aST.LocalFileSystem.Invoke(method, args);
        }

        public static object ASTS3RemoteFileSystemInvoke(Delegate method, params object[] args)
        {
            if (Options.JustDoIt)
                return null;

            return ThreadCentral.aST.S3RemoteFileSystem.Invoke(method, args);
        }

        public ManualResetEvent PWSEventStopThread
        {
            get { return pWSEventStopThread; }
            set { pWSEventStopThread = value; }
        }

        public ManualResetEvent PWSEventThreadStopped
        {
            get { return pWSEventThreadStopped; }
            set { pWSEventThreadStopped = value; }
        }

        public ThreadMessages QueueMC
        {
            get { return queueMC; }
            set { queueMC = value; }
        }

        public Thread ExecuteWorkThread
        {
            get { return m_ExecuteWorkThread; }
            set { m_ExecuteWorkThread = value; }
        }

        public ThreadMessages QueueDB
        {
            get { return queueDB; }
            set { queueDB = value; }
        }
        public static IAST AST
        {
            get { return ThreadCentral.aST; }
            set { ThreadCentral.aST = value; }
        }
        public ProduceWorkSchedule PWS
        {
            get { return pWS; }
            set { pWS = value; }
        }

        /// <summary>
        /// Releases a thread waiting on procAre. For OpGrabItems the items held in workSheet.obj
        /// are handed to the remote file system view first, so they are in place when the waiter
        /// wakes.
        /// </summary>
        void SetARE(CentralCommMsg commMsg)
        {
            if (commMsg.procAre != null)
            {
                if (commMsg.workSheet != null)    // A grab browser Item only for the moment, maybe other stuff eventually
                {
                    if (commMsg.workSheet.op == Operations.OpGrabItems)
                        aST.S3RemoteFileSystem.FolderItems = (IBaseFolderItems)commMsg.workSheet.obj;
                }
                commMsg.procAre.Set();
            }
            else if (commMsg.workSheet != null && commMsg.procAre != null)
            {
                if (commMsg.workSheet.op == Operations.OpGrabItems)
                    aST.S3RemoteFileSystem.FolderItems = (IBaseFolderItems)commMsg.workSheet.obj;
                commMsg.procAre.Set();
            }
        }

        void ResetTransfer()
        {
            ResetTransfer(true);
        }
        /// <summary>
        /// refreshMkr is false only on DB open, where both RefreshView calls are skipped.
        /// </summary>
        void ResetTransfer(bool refreshMkr)
        {
            aST.TransferStatus_Close();
            aST.LockControls(true);
            if (refreshMkr)
                aST.LocalFileSystem.RefreshView();
            if (refreshMkr)
                aST.S3RemoteFileSystem.RefreshView();
        }

        /// <summary>
        /// Every order is logged. A failed OpRemoteToLocal has its local file deleted, and any
        /// error from the delete is ignored; a successful order is removed from the transfer
        /// window.
        /// </summary>
        void OperationComplete(Order order)
        {
            Log(order);
            if (order.Status == false)
            {
                switch (order.Op)
                {
                    case Operations.OpRemoteToLocal:
                        try
                        {
                            File.Delete(order.LocalFileName);
                        }
                        catch (System.Exception ex)
                        {
                            string s = ex.Message;
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (aST.Tranny != null)
                    aST.Tranny.RemoveItem(order.From);
            }
        }

        // Internal Methods
        void Abort(CentralCommMsg commMsg)
        {
            // Blocks the central thread. The stopped event is reset before stop is set, so an old
            // signal cannot end the wait early. The producer then gets an Abort message, and this
            // loop polls every 100 ms while Application.DoEvents pumps window messages. Both
            // events are reset afterwards, ready for the next abort.
            pWSEventThreadStopped.Reset();
            pWSEventStopThread.Set();       // Tell the ProduceWorkSchedule thread event routine to close

            commMsg.ProduceWorkScheduleMsg(WSType.Abort);
            pWS.QueueFO.Produce(commMsg);

            while (true)
            {
                if (pWSEventThreadStopped.WaitOne(100, true))
                    break;
                Application.DoEvents();
            }

            pWSEventStopThread.Reset();
            pWSEventThreadStopped.Reset();
        }

        /// <summary>
        /// Writes one space-separated line: date, time, operation, file operation, source, local
        /// file name and size, using short date and time formats.
        /// </summary>
        void Log(Order order, StreamWriter sw)
        {
            sw.Write(DateTime.Now.ToShortDateString());
            sw.Write(" ");
            sw.Write(DateTime.Now.ToShortTimeString());
            sw.Write(" ");
            sw.Write(OpEnum.OpsString(order.Op));
            sw.Write(" ");
            sw.Write(OpEnum.FHOpsString(order.Fop));
            sw.Write(" ");
            sw.Write(order.From);
            sw.Write(" ");
            sw.Write(order.LocalFileName);
            sw.Write(" ");
            sw.Write(order.Size);
            sw.Write(" ");
            sw.WriteLine("");
        }

        /// <summary>
        /// The file names are relative, so the logs go to the process's current directory;
        /// File.AppendText creates them if they are missing. A failed order goes to error.log with
        /// a star separator and its error text. Every order except OpGrabItems goes to
        /// operations.log, and an exception from opening a file propagates to the caller.
        /// </summary>
        void Log(Order order)
        {
           
            string error = "error.log";

            string operation = "operations.log";

            if (Options.LogErrors && order.Status == false)
            {
                using (StreamWriter sw = File.AppendText(error))
                {
                    sw.WriteLine("******************************************************************************");
                    Log(order, sw);
                    sw.Write(order.Error);
                    sw.WriteLine("");
                    sw.WriteLine("");
                }
            }
            if (Options.LogOperation && order.Op != Operations.OpGrabItems)
            {
                using (StreamWriter sw = File.AppendText(operation))
                {
                    Log(order, sw);
                }
            }
        }
    }
}
