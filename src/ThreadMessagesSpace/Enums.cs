namespace ThreadMessagesSpace
{
    /// <summary>
    /// The operations the form, the batches and the pipe ask for. OpEnum.OpsString names them in
    /// this order.
    /// </summary>
    public enum Operations
    {
        OpNotSet, OpLocalToRemote, OpRemoteToLocal, OpSynchronisation, OpSynch, OpCopy, OpMove,
        OpRemoteMkDir, OpRemoteDeleteKey, OpRemoteDeleteBucket, OpDeleteRemote, OpDeleteLocal,
        OpWriteAcl, OpDlgWriteAcl, OpChangeMetdata, OpDlgChangeMetdata, OpMetdata, OpLocation,
        OpSearch, OpGrabItems, OpRecover, OpSynchFolderFill, OpDB, OpTool
    }

    /// <summary>
    /// The single file operations of a work sheet. OpEnum.FHOpsString names them in this order.
    /// </summary>
    public enum FHOperations
    {
        FHLocalToRemoteFile, FHLocalToRemoteFolder, FHRemoteToLocalFile, FHRemoteToLocalFolder,
        FHDeleteLocalFile, FHDeleteLocalFolder, FHDeleteRemoteFile, FHDeleteRemoteFolder,
        FHRemoteDeleteBucket, FHRemoteMkDir, FHGUIRemoteMkDir, FHRemoteMkBck, FHListFolder,
        FHWriteAcl, FHDlgWriteAcl, FHCopy, FHMove, FHMetdata, FHChangeMetdata, FHDlgChangeMetdata,
        FHGetUTC, FHGetLocation, FHConvertFolders, FHRecoverDownloadInBits, FHSearch
    }

    /// <summary>
    /// Messages on the central thread's queue.
    /// </summary>
    public enum CMType
    {
        GuiRequestsOperation, WorkSheetProduced, WorkSheetProducedDB, WorkSheetEditted,
        WorkSheetCompleted, CMTWorkSheetCompletedDB, S3OperationsCompleted,
        CMTS3OperationsCompletedDB, PWSAborted, WindowClosed, Abort, CMTPause, CMTContinue,
        CMTInvoke, TestActivate, CMTDBOpen, CMTDBClose, CMTDBBegin, CMTDBCommit, CMTDBRecover,
        CMTDBMaintenance, CMTCheckBuckets, CMTDBItems, CMTDBFindRemoteFolder,
        CMTDBFindRemoteFileInt, CMTDBConvertS3ToDB
    }

    /// <summary>
    /// Messages on an execute thread's queue.
    /// </summary>
    public enum EWType
    {
        NewWorkSheet, S3OperationsCompleted, Pause, Continue, Abort, TestActivate
    }

    /// <summary>
    /// Messages on the work-schedule producer's queue.
    /// </summary>
    public enum WSType
    {
        ProduceWorkSheet, FillCache, Abort
    }

    /// <summary>
    /// What a CMTInvoke message asks the GUI thread to do.
    /// </summary>
    public enum InvType
    {
        InvTrannyAddTreeNode, InvMidway
    }
}
