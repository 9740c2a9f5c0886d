using ThreadMessagesSpace;

namespace ExecuteWorkScheduleSpace
{
    /// <summary>
    /// The counters of the running operation that the transfer window shows. Writers that read
    /// and change a counter hold transferStatusLock.
    /// </summary>
    public static class TransferStatusInfo
    {
        public static readonly object transferStatusLock = new object();

        /// <summary>Bytes of all the orders of the operation.</summary>
        public static long TotalSumBytes;
        /// <summary>Bytes of the orders done so far.</summary>
        public static long CurrentTotalBytes;
        public static long TotalFileBytes;
        public static long CurrentFileBytes;
        /// <summary>Orders still to do.</summary>
        public static int NumberFiles;

        public static void ClearAll()
        {
            lock (transferStatusLock)
            {
                TotalSumBytes = 0;
                CurrentTotalBytes = 0;
                TotalFileBytes = 0;
                CurrentFileBytes = 0;
                NumberFiles = 0;
            }
        }

        /// <summary>
        /// An item ticked (positive) or unticked (negative) in the transfer window.
        /// </summary>
        public static void UpdateTotalAndFiles(long bytes, int files)
        {
            lock (transferStatusLock)
            {
                TotalSumBytes += bytes;
                NumberFiles += files;
            }
        }
    }

    /// <summary>
    /// What a listing failure hands to FileHandling's static exception handler: the request log
    /// and the order it belongs to.
    /// </summary>
    public class EHandlerParams
    {
        public string LogRequest;
        public Order order;
    }
}
