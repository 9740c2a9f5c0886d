using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections.Generic;
using Debugging;
using System.Threading;
using ThreadMessagesSpace;
using ThreadCentralSpace;
using OptionsSpace;
using System.Net;

namespace ExecuteWorkScheduleSpace
{
  /// <summary>
  /// Singly true makes SingleBalls limit dispatch to one order at a time while this container is
  /// the current stage.
  /// </summary>
  public class WorkOrderContainer
  {
    // list of work units to be applied.
    public List<Order> Woc;

    // True if we only want to use a single connection to S3 to complete these orders
    public bool Singly;

    // Create a single instance container that is effectively in order... or don't.
    public WorkOrderContainer()
      : this( false )
    {}

    public WorkOrderContainer( bool _Singly )
    {
      Woc = new List<Order>();
      Singly = _Singly;
    }
  }


  /// <summary>
  /// Runs a worksheet as an ordered list of stages in workOrders; a stage must drain completely
  /// (nothing queued, nothing in the pool, every ball back) before indwo moves on.
  /// </summary>
  public class ExecuteWorkSchedule
  {
    // Number of balls that can be used to juggle with
    private int NumberOfBalls;

    // Number of remaining balls I can throw into the air at the same time
    private int juggling;

    // The workSheet element, that I will get from scheduler
    private ThreadMessagesSpace.WorkSheet workSheet;

    // Index into work order to cascade operations by priority
    private int indwo;

    // Device to wait for all worker threads to finish.
    public ManualResetEvent[] EWSEventThreadStopped
    {
      get
      {
        return this.eWSEventThreadStopped;
      }
      set
      {
        this.eWSEventThreadStopped = value;
      }
    }

    // Device to request that all worker threads should finish what they are doing.
    // Note that we only actually wait for the used stoppers, to signal back to us.
    public ManualResetEvent EWSEventStopThread
    {
      get
      {
        return this.eWSEventStopThread;
      }
      set
      {
        this.eWSEventStopThread = value;
      }
    }

    // Where does work go for this thread...

    public ThreadMessagesSpace.ThreadMessages queueEW = new ThreadMessagesSpace.ThreadMessages();

    // An effective queue for work that must be done in a given sequence/order
    // e.g. delete all files once deciding to delete parent folder
    private List<WorkOrderContainer> workOrders = new List<WorkOrderContainer>();

    // Any other thread can signal this thread to halt...
    private ManualResetEvent eWSEventStopThread = new ManualResetEvent( false );

    // Semi private - device to wait for all worker threads to finish.
    private ManualResetEvent[] eWSEventThreadStopped;

    // Definitive work packages I am managing.
    private SortedList<int, ThreadMessagesSpace.Order> pool = new SortedList<int, ThreadMessagesSpace.Order>();

    // Private collection of 'stoppers' that can be allocated to worker threads
    private List<int> freeStoppers;

    // Private collection of 'stoppers' that have been allocated to worker threads
    private List<int> usedStoppers;

    // These are workorders, placed to one side to allow a higher
    // priorty operation to complete - the precondition for the operation
    // having was that there could be failures to be delt with on completion.
    // In effect fed into a place holder worksheet containing all the failed 
    // workorder - posted to workthread queue when current work sheet completes.
    private WorkOrderContainer failures = new WorkOrderContainer();

    private Bug dbg = new Bug();

    private bool pauser;

    private ThreadCentral tc;

    /// <summary>
    /// eWSEW constructor
    /// </summary>
    /// <param name="tc">refer back to the central thread control</param>
    public ExecuteWorkSchedule( ThreadCentral _tc )
    {
      tc = _tc;

      // We don't know how many in the future
      this.NumberOfBalls = Options.Balls;
      this.juggling = this.NumberOfBalls;

      // Stopper events and lists are sized from Options.Balls once, here; SingleBalls later only
      // lowers the count in use.
      this.eWSEventThreadStopped = new ManualResetEvent[ this.NumberOfBalls ];
      this.freeStoppers = new List<int>( this.NumberOfBalls );
      this.usedStoppers = new List<int>( this.NumberOfBalls );

      // Allow parallel set for foward and reverse connections where available and required....
      if ( Options.NagleOff )
      {
        // The connection limit is raised to the ball count only when NagleOff is set; Nagle is
        // switched off either way below.
        System.Net.ServicePointManager.DefaultConnectionLimit = this.NumberOfBalls;
      }

      System.Net.ServicePointManager.UseNagleAlgorithm = false;

      this.InitThreadDataAndEvents();
    }

    /// <summary>
    /// Initialise events for stopping, so scheduler knows when threads have stopped
    /// </summary>
    private void InitThreadDataAndEvents()
    {
      int iCurrentMinThreads = 0;
      int iCurrentMinThreadsCompletionPort = 0;
      System.Threading.ThreadPool.GetMinThreads( out iCurrentMinThreads, out iCurrentMinThreadsCompletionPort );

      // Raises the worker-thread minimum to 11 and keeps the current completion-port minimum.
      int iNewMinThreads = 11;
      bool bSetMinThreads = System.Threading.ThreadPool.SetMinThreads( iNewMinThreads, iCurrentMinThreadsCompletionPort );

      int iAvailableWorkerThreads = 0;
      int iAvailableCompletionPortThreads = 0;
      System.Threading.ThreadPool.GetAvailableThreads( out iAvailableWorkerThreads, out iAvailableCompletionPortThreads );

      int iMaxWorkerThreads = 0;
      int iMaxCompletionPortThreads = 0;
      System.Threading.ThreadPool.GetMaxThreads( out iMaxWorkerThreads, out iMaxCompletionPortThreads );

      usedStoppers.Clear();
      freeStoppers.Clear();

      EWSEventStopThread.Reset();
      // Stopper i owns eWSEventThreadStopped[i]; all start free and unsignalled.
      for ( int i = 0; i < NumberOfBalls; ++i )
      {
        eWSEventThreadStopped[ i ] = new ManualResetEvent( false );
        freeStoppers.Add( i );
      }
    }


    public void Stop()
    {
    }

    /// <summary>
    /// Main thread sits on this work function, until that function call
    /// kills the thread...
    /// </summary>
    public void OperationEW()
    {
      while ( true )
      {
        CentralCommMsg ewm = ( CentralCommMsg )this.queueEW.Consume();

        // Any exception from one message is swallowed so the loop keeps serving the queue.
        try
        {//catch all....
          switch ( ewm.EwType )
          {
            case EWType.NewWorkSheet:
              this.pauser = false;
              com.amazon.s3.AWSAuthConnection.PossibleRedirects = true;

              // The incoming message is kept on the worksheet so the same message goes back as
              // WorkSheetCompleted.
              this.workSheet = ewm.WorkSheet;
              // to allow this to be relayed back in due course
              this.workSheet.com = ewm;

              this.failures.Woc.Clear();
              this.pool.Clear();

              // With no work the sheet is answered at once, unless RemoveLocalFileAndFolders (a
              // local delete with orders) has already sent its completion and cleared com.
              if ( !PreExecuteWork() )
              {
                // delete local is a special task that can be delegated in
                // _th thread, to allow gui to remain responsive whilst a large delete completes.
                if ( this.workSheet.com != null ) // something plugged itsef (e.g. deletelocal) back in.
                {
                  this.workSheet.com = null;
                  ewm.SetType( CMType.WorkSheetCompleted );//send message to listers, phone home...
                  tc.QueueMC.Produce( ewm );
                }
              }
              else
              {
                // SingleBalls must run before ExecuteWork while nothing is in flight, because it
                // resets juggling to the full count.
                SingleBalls( workOrders[ indwo ].Singly );
                ExecuteWork( workOrders[ indwo ] );
              }
              break;

            case EWType.S3OperationsCompleted:
              // False means the stopper was already free, so a repeated completion is dropped
              // without being forwarded.
              if ( CompletionBookKeping( ewm, failures ) && indwo < workOrders.Count )
              {
                // forward this message, so goes back to gui
                CentralCommMsg ewmc = new CentralCommMsg( CMType.S3OperationsCompleted, ewm.Order );
                this.tc.QueueMC.Produce( ewmc );

                if ( workOrders[ indwo ].Woc.Count == 0 && pool.Count == 0 && juggling == NumberOfBalls )
                {
                  // Skips empty stages; ends with indwo equal to workOrders.Count when none
                  // remain.
                  do
                  {
                    if ( ++indwo == workOrders.Count )
                    {
                      break;
                    }
                  }
                  while ( workOrders[ indwo ].Woc.Count <= 0 );
                  if ( indwo < workOrders.Count )
                  {
                    // seed execution with that work order...
                    SingleBalls( workOrders[ indwo ].Singly );
                    // While paused the next stage is selected but not started; Continue starts it.
                    if ( !pauser )
                    {
                      ExecuteWork( workOrders[ indwo ] );
                    }
                    break;
                  }

                  // finished, assembly handling information....
                  // remembering that workSheets need to be passed back, at the end of the handling.
                  this.workSheet.obj = ewm.Input;
                  // Every stage is empty by now, so this hands the failed orders back to the
                  // sender in workSheet.workOrder.
                  this.workSheet.workOrder.Clear();
                  foreach ( WorkOrderContainer wo in workOrders )
                  {
                    foreach ( ThreadMessagesSpace.Order order in wo.Woc )
                    {
                      this.workSheet.workOrder.Add( order );
                    }
                  }

                  foreach ( ThreadMessagesSpace.Order order in failures.Woc )
                  {
                    this.workSheet.workOrder.Add( order );
                  }

                  ThreadMessagesSpace.CentralCommMsg ewmf = workSheet.com;
                  workSheet.com = null;
                  ewmf.SetType( CMType.WorkSheetCompleted );//send message to listers, (and phone home?)

                  tc.QueueMC.Produce( ewmf );

                  this.workSheet = null;
                  workOrders.Clear();
                  failures.Woc.Clear();
                }
                else if ( workOrders[ indwo ].Woc.Count > 0 && juggling > 0 && freeStoppers.Count > 0 && !pauser )
                {
                  // It was finished ensure next lot of stuff to play with!
                  ExecuteWork( workOrders[ indwo ] );
                }
              }
              break;

            case EWType.Abort:
              this.pauser = false;
              // Waiting is needed only if some stopper is in use. All stoppers count, as a
              // single-connection stage lowers NumberOfBalls but not the stoppers.
              if ( freeStoppers.Count != eWSEventThreadStopped.Length )
              {
                // Ensure none of the events have been set to true already.
                // Could be some leftover...
                for ( int i = 0; i < eWSEventThreadStopped.Length; ++i )
                {
                  // Clears leftovers so WaitAll reflects only this abort.
                  eWSEventThreadStopped[ i ].Reset();
                }

                //This stops both the aborted work AND all _th threads as they complete
                eWSEventStopThread.Set();
                // This ensures that free threads don't return themsleves to the queue externally and wait
                // when noone is chekcing for it.
                // they already check eWSEventStopThread, so no need, but this
                // makes completion camptable with any other routines that might exist.
                foreach ( int stopper in freeStoppers )
                {
                  // Signalling the free stoppers makes WaitAll wait only on those in use.
                  eWSEventThreadStopped[ stopper ].Set();
                }

                while ( true )
                {
                  eWSEventStopThread.Set();// just in case it was missed whilst doing something else...?
                  // The 100 ms timeout lets queued completions be consumed below; each one signals
                  // its own stopper, so the wait can end through them too.
                  if ( WaitHandle.WaitAll( eWSEventThreadStopped, 100, true ) )
                  {
                    for ( int i = 0; i < eWSEventThreadStopped.Length; ++i )
                    {
                      eWSEventThreadStopped[ i ].Reset();
                    }
                    break;
                  }// completed...

                  // Still waiting for all to complete...
                  CentralCommMsg ewmc = ( CentralCommMsg )this.queueEW.Peek();
                  if ( ewmc != null )
                  {
                    if ( ewmc.EwType == EWType.TestActivate || ewmc.EwType == EWType.S3OperationsCompleted )
                    {
                      // consume it and allow completion, so all threads really have finished and this will confirm
                      ewm = ( CentralCommMsg )this.queueEW.Consume();
                    }
                    if ( ewmc.EwType == EWType.S3OperationsCompleted )
                    {
                      int stopIndex = ewmc.Order.EventStopIndex;
                      eWSEventThreadStopped[ stopIndex ].Set();
                      CompletionBookKeping( ewm, failures );
                      // Aborted work is not returned as failures.
                      failures.Woc.Clear();
                      CentralCommMsg ewt = new CentralCommMsg( CMType.S3OperationsCompleted, ewm.Order );
                      this.tc.QueueMC.Produce( ewt );
                    }
                  }
                  // Keeps window messages pumping during the wait.
                  Application.DoEvents();
                }//while
              }
              // ReInit the thread events we are going to use for the next call...
              this.eWSEventStopThread.Reset();// ensures gets used next ball thrown into the air...

              {

                // Abort always answers with WorkSheetCompleted and abort set; the stop event was
                // reset first so the next dispatched work is not told to stop at once. With no
                // sheet running, or its answer already sent, the abort message itself answers.
                CentralCommMsg ewmc = ( workSheet != null && workSheet.com != null ) ? workSheet.com : ewm;
                ewmc.SetType( CMType.WorkSheetCompleted ); //send message to listers, phone home...
                ewmc.abort = true;
                if ( this.workSheet != null )
                {
                  workSheet.com = null;
                  this.workSheet.workOrder.Clear();
                  this.workOrders.Clear();
                }
                tc.QueueMC.Produce( ewmc );
                this.workSheet = null;
              }
              break;

            case EWType.Pause:
              // Pause only stops new dispatch; orders in flight run on and their completions are
              // still booked.
              this.pauser = true;
              break;

            case EWType.Continue:
              this.pauser = false;
              // indwo may point at a stage selected while paused, so this also starts a stage that
              // was chosen but never begun.
              if ( workOrders[ indwo ].Woc.Count > 0 )
                // It was finished when we paused - so restart to make 
                // sure still we continue to end of sub list.
                if ( juggling > 0 && freeStoppers.Count > 0 )
                {
                  this.ExecuteWork( workOrders[ indwo ] );
                }
              break;
          }// switch

        }// try
        catch ( System.Exception exe )
        {
          string junk = exe.Message;
        }
      }
    }

    /// <summary>
    /// Resets juggling to the full count, so call it only when no order is in flight.
    /// </summary>
    private void SingleBalls( bool sing )
    {
      if ( sing )
      {
        NumberOfBalls = 1;
        juggling = NumberOfBalls;
        return;
      }
      NumberOfBalls = Options.Balls;
      juggling = NumberOfBalls;
    }

    /// <summary>
    /// Looks at sheet and allocates workers to the work as appropriate
    /// </summary>
    /// <param name="workOrder">...</param>
    private void ExecuteWork( WorkOrderContainer workOrder )
    {
      if ( workOrder.Woc.Count == 0 )
      {
        return;
      }

      // It would be simpler to lead the iterator round the list to allow
      // controlled (and potentially partial) removal,
      // but near constant insertion and the fact that this list
      // is always searchable ( needed for event handling ) forces the following
      // conspicuously more complex algorithm.
      SortedList<int, ThreadMessagesSpace.Order> done = new SortedList<int, ThreadMessagesSpace.Order>();

      // Dispatches as many orders as there are free balls and stoppers; the rest wait for later
      // completions to call this again.
      foreach ( Order order in workOrder.Woc )
      {
        if ( juggling > 0 && freeStoppers.Count > 0 )
        {
          --juggling;

          // make a stopper belonging to work order
          order.EventStopIndex = freeStoppers[ 0 ];
          // link to current worksheet
          order.id = workSheet.com.id;

          // move stoppers from free list to used list...
          usedStoppers.Add( order.EventStopIndex );
          freeStoppers.Remove( order.EventStopIndex );

          // EventStopIndex tells CompletionBookKeping which stopper this order frees.
          ThreadPool.QueueUserWorkItem( new WaitCallback( new FileHandling( this ).OperationFH ), order );

          // mark it as done, to allow aborting these orders and requeueing them or not... 
          done.Add( order.KeyIndex, order );
        }
      }
      // Move done into pool
      foreach ( Order order in done.Values )
      {
        // Moved only after the loop, because removing from Woc inside the foreach over it would
        // throw.
        try
        {
          workOrder.Woc.Remove( order );
          // pool is keyed by KeyIndex; a duplicate key throws here, and the catch lets the other
          // orders still move.
          pool.Add( order.KeyIndex, order );
        }
        catch ( System.Exception e )
        {
          string junknow = e.Message;
        }
      }
    }

    /// <summary>
    /// Common tasks that need doing before execute...
    /// </summary>
    /// <returns>returns false if things are so bad it needs aborting</returns>
    private bool PreExecuteWork()
    {
      // We don't want to remove a local folder until we have deleted all the sub files and folders.
      // but the user deems it a tiny disk space hit.
      WorkOrderContainer localFolders = new WorkOrderContainer( true );
      WorkOrderContainer localStuff = new WorkOrderContainer();
      Operations op = workSheet.op;

      // An empty worksheet returns false and builds no stages.
      if ( workSheet.workOrder.Count == 0 )
      {
        return false;
      }

      // The order we have been given...
      localFolders.Woc.Clear();
      localStuff.Woc.Clear();

      // Make sure that remote delete pre bucket is delt with after
      // we have finished playing with stuff in the bucket.
      WorkOrderContainer remoteBucket = new WorkOrderContainer();
      // Bucket-delete folder orders are split off to run last; OpLocation folder orders stay with
      // the files in localStuff.
      foreach ( ThreadMessagesSpace.Order order in this.workSheet.workOrder )
      {
        if ( order.BFolder && order.Op != ThreadMessagesSpace.Operations.OpLocation )
        {
          if ( order.Op == ThreadMessagesSpace.Operations.OpRemoteDeleteBucket && order.Fop == ThreadMessagesSpace.FHOperations.FHRemoteDeleteBucket )
          {
            remoteBucket.Woc.Add( order );
          }
          else
          {
            localFolders.Woc.Add( order );
          }
        }
        else
        {
          localStuff.Woc.Add( order );
        }
      }

      // For OpDeleteLocal everything is deleted here synchronously and both containers emptied, so
      // the switch builds only empty stages and false is returned.
      if ( op == Operations.OpDeleteLocal )
      {
        // begin delete...
        this.RemoveLocalFileAndFolders( localFolders, localStuff );
      }

      {
        // Create folders...
        WorkOrderContainer wocService = new WorkOrderContainer( true );
        foreach ( Order order in localFolders.Woc )
        {
          // Local folders for a download are created right here and reported complete, so they
          // never reach a worker.
          if ( order.Fop == FHOperations.FHRemoteToLocalFolder )
          {
            Util.Ut.MkDir( order.DestFolder, order.Buck.FileName, Util.Ut.MyMinValue() );
            wocService.Woc.Add( order );
            order.OrdTransferStatusInfoChange( true, "" );
            CentralCommMsg ewm = new CentralCommMsg( CMType.S3OperationsCompleted, order );
            tc.QueueMC.Produce( ewm );
          }
        }
        // Removed in a second pass because localFolders.Woc was being enumerated above.
        foreach ( Order order in wocService.Woc )
        {
          localFolders.Woc.Remove( order );
        }
      }

      // Stages run in the order added below; a stage never starts before the previous one drains.
      this.workOrders.Clear();

      // Everything up to and including remote bucket deletion

      switch ( op )
      {
        // order of these operations critical
        case Operations.OpRemoteMkDir:
        case Operations.OpGrabItems:
        case Operations.OpTool:
          workOrders.Add( localFolders );
          break;
        case Operations.OpRecover:
          workOrders.Add( localStuff );
          break;
        case Operations.OpLocation:
          workOrders.Add( localStuff );// avoid folder delete device.
          break;
        case Operations.OpSynchronisation:

          // need all folders 
          WorkOrderContainer folders = new WorkOrderContainer( true );
          WorkOrderContainer fileItems = new WorkOrderContainer();
          WorkOrderContainer deleteDoubles = new WorkOrderContainer( true );
          WorkOrderContainer deleteFilesDoubles = new WorkOrderContainer();

          // Sync order: create folders, copy files, delete files, then folders, so a folder goes
          // only after its files.
          foreach ( ThreadMessagesSpace.Order order in localFolders.Woc )
          {
            if ( order.Fop == FHOperations.FHDeleteRemoteFolder || order.Fop == FHOperations.FHDeleteLocalFolder )
            {
              deleteDoubles.Woc.Add( order );
              continue;
            }
            folders.Woc.Add( order );
          }
          foreach ( ThreadMessagesSpace.Order order in localStuff.Woc )
          {
            if ( order.Fop == FHOperations.FHDeleteRemoteFile || order.Fop == FHOperations.FHDeleteLocalFile )
            {
              deleteFilesDoubles.Woc.Add( order );
              continue;
            }
            fileItems.Woc.Add( order );
          }
          // Folder deletes are non-recursive: deepest first, as in RemoveLocalFileAndFolders.
          deleteDoubles.Woc.Sort( this.CompareFolders );

          // Mirror up to server
          workOrders.Add( folders );
          workOrders.Add( fileItems );
          // remove things on server that shouldn't be there.
          workOrders.Add( deleteFilesDoubles );
          workOrders.Add( deleteDoubles );

          break;
        case Operations.OpLocalToRemote: // Which files to upload
        case Operations.OpRemoteToLocal: // Which files to download

        case Operations.OpSynchFolderFill:
        case Operations.OpDB:
          workOrders.Add( localFolders );
          workOrders.Add( localStuff );
          break;

        // Order dependent - delete all contents first, then folder going forward. (delete last for bucket).
        case Operations.OpDeleteLocal:
        // Contents before folders, so each folder is empty when its delete runs.
        case Operations.OpDeleteRemote:
        case Operations.OpRemoteDeleteKey:
          workOrders.Add( localStuff );
          workOrders.Add( localFolders );
          break;

        // The bucket delete runs last, after its keys and folders.
        case Operations.OpRemoteDeleteBucket:
          workOrders.Add( localStuff );
          workOrders.Add( localFolders );
          workOrders.Add( remoteBucket );
          break;

        case Operations.OpWriteAcl:
        case Operations.OpDlgWriteAcl:
          workOrders.Add( localFolders );
          workOrders.Add( localStuff );
          break;

        case Operations.OpCopy:
        case Operations.OpMove:
        case Operations.OpSynch:
        case Operations.OpChangeMetdata:
        case Operations.OpDlgChangeMetdata:
          workOrders.Add( localFolders );
          workOrders.Add( localStuff );
          break;

        case Operations.OpMetdata:
          workOrders.Add( localFolders );
          workOrders.Add( localStuff );
          break;

        // no order

        case Operations.OpSearch:
          break;

        // default all
        default:
          workOrders.Add( localFolders );
          break;
      }

      // indwo is left at the first non-empty stage; with none it ends at the last index, or -1
      // when no stage was added.
      for ( indwo = 0; indwo < workOrders.Count; ++indwo )
      {
        if ( workOrders[ indwo ].Woc.Count > 0 )
        {
          return true;//so we can go and do real work
        }
      }
      // didn't find any work order...
      indwo = workOrders.Count - 1;
      return false;
    }

    /// <summary>
    /// This function cleans up after completion of a task
    /// whether is location, treelist, or whatever - this catches it all...
    /// </summary>
    /// <param name="ewm">has the latest info on what's completed</param>
    private bool CompletionBookKeping( CentralCommMsg ewm, WorkOrderContainer failures )
    {

      // Returns false and changes nothing when the stopper is already free, so a completion is
      // never booked twice.
      int stopIndex = ewm.Order.EventStopIndex;

      // check we don't already have stopper
      if ( freeStoppers.FindIndex( new pred( stopIndex ).Find ) != -1 )
      {
        return false;
      }

      freeStoppers.Add( stopIndex );
      usedStoppers.Remove( stopIndex );
      // Cache sets are trimmed only for successful orders that report a changed remote folder.
      if ( ewm.Order.Status && ewm.Order.RemoteFolderChanged != "" )
      {
        // delete cache sets that have been used in this call
        Cache.CacheItems.TrimCacheByOp( ewm.Order.Fop, ewm.Order );
      }


      // files which fail shouldn't be added to failures
      // and shouldn't be recorded in the progress?
      if ( !ewm.Order.Status &&
        ewm.Order.Fop != FHOperations.FHRemoteMkBck &&
        ewm.Order.Fop != FHOperations.FHGUIRemoteMkDir &&
        ewm.Order.Fop != FHOperations.FHGetLocation &&
        ewm.Order.Fop != FHOperations.FHListFolder )
      {
        // Failed orders, except bucket or folder creation, location and listing, go back to the
        // sender when the sheet ends.
        failures.Woc.Add( ewm.Order );
      }

      // Remove key from work to do in case of abort and complete list is reissued
      
      // Now rememeber to remove it when we finish...
      try
      {
        pool.Remove( ewm.Order.KeyIndex );
      }
      catch ( System.Exception e )
      {
        string junknow = e.Message;
      }
      // One ball back per completion; the stage-finish check compares juggling with NumberOfBalls.
      ++juggling;

      return true;
    }

    /// <summary>
    /// Comparison function is used to sort local folders by reversed size to ensure
    /// given a directory tree, we clean up the branches before the main trunk!!
    /// </summary>
    /// <param name="x">Order x</param>
    /// <param name="y">Order y</param>
    /// <returns>Order length based differential</returns>
    private int CompareFolders( Order x, Order y )
    {
      // Descending path length: "C:\a\b" (6 chars) sorts before "C:\a" (4), so a child folder is
      // deleted before its parent.
      return y.From.Length.CompareTo( x.From.Length );
    }

    /// <summary>
    /// Ensure folders are removed last and files first, and go through queues
    /// </summary>
    /// <param name="folders">ordered list of local folders</param>
    /// <param name="files">ordered list of local files</param>
    private void RemoveLocalFileAndFolders( WorkOrderContainer folders, WorkOrderContainer files )
    {
      // Runs synchronously on this thread: files first, then folders deepest first, because folder
      // deletes are non-recursive.
      folders.Woc.Sort( this.CompareFolders );

      // delete files, then folders...
      foreach ( Order order in files.Woc )
      {
        this.LocalDeleteFolderFile( order );
      }
      foreach ( Order order in folders.Woc )
      {
        this.LocalDeleteFolderFile( order );
      }

      // so sleek and efficient... gone...
      files.Woc.Clear();
      folders.Woc.Clear();
      // Clearing everything leaves PreExecuteWork nothing to schedule; the completion is sent from
      // here instead.
      workSheet.workOrder.Clear();

      // sneak back to listview
      ThreadMessagesSpace.CentralCommMsg ewmc = workSheet.com;
      workSheet.com = null;
      ewmc.SetType( CMType.WorkSheetCompleted );//send message to listers, phone phone...
      tc.QueueMC.Produce( ewmc );
    }

    /// <summary>
    /// Direct bang bang, no messing about, file / folder off local disk
    /// </summary>
    /// <param name="order">which disk item dies</param>
    public void LocalDeleteFolderFile( Order order )
    {
      try
      {
        if ( order.BFolder )
        {
          bool recursivebDel = false;
          string folder = order.SrcItem.Path;
          // Non-recursive, so a folder still holding anything stays in place; all errors are
          // swallowed.
          Directory.Delete( folder, recursivebDel );
        }
        else
        {
          string file = order.SrcItem.Path;
          File.Delete( file );
        }
      }
      catch ( System.Exception e )
      {
        string junk = e.Message;
      }
    }

    // list<int>.find generics call-back predicator
    public class pred
    {
      public int findVal;
      public pred()
      {
        this.findVal = -1;
      }
      public pred( int find )
      {
        this.findVal = find;
      }
      /// <summary>
      /// Predicate for List&lt;int&gt;.FindIndex; true only for findVal.
      /// </summary>
      public bool Find( int val )
      {
        if ( val != findVal )
        {
          return false;
        }
        return true;
      }
    }

  }//class eW
}//namespace
