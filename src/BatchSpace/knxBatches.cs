/*
 * Holds named batch jobs and turns each job's stored operation word into the operation value used
 * by the work threads. Batches keeps a SortedList from a string key to a list of Batch entries, so
 * entries come back in key order. Each Batch carries an id, a name, source and destination folder
 * and file, and an operation string. StringToOperation maps that string onto
 * ThreadMessagesSpace.Operations.
 */
using System.Collections.Generic;

namespace BatchSpace
{
    public class Batches
    {
        /// <summary>
        /// Keys stay sorted and must be unique; several Batch entries for one key share that key's
        /// list.
        /// </summary>
        private SortedList<string, List<Batch>> batchArr;
        public SortedList<string, List<Batch>> BatchArr
        {
            get { return batchArr; }
            set { batchArr = value; }
        }
        public Batches()
        {
            batchArr = new SortedList<string, List<Batch>>();
        }
    }
    public class Batch
    {
        public const string Synch = "Synch";
        public const string RemoteToLocal = "RemoteToLocal";
        public const string LocalToRemote = "LocalToRemote";
        public const string Copy = "Copy";
        public const string Move = "Move";
        public const string S3Synch = "S3Synch";
        public string name;
        public string operation;
        public string srcFolder;
        public string srcFile;
        public string dstFolder;
        public string dstFile;
        public string id;
        
        /// <summary>
        /// The comparison is exact and case-sensitive, so "synch", a padded string or null all give
        /// OpNotSet. Synch maps to OpSynchronisation while S3Synch maps to OpSynch.
        /// </summary>
        public static ThreadMessagesSpace.Operations StringToOperation(string sop)
        {
            if (sop == Synch)
            {
                return ThreadMessagesSpace.Operations.OpSynchronisation;
            }
            if (sop == RemoteToLocal)
            {
                return ThreadMessagesSpace.Operations.OpRemoteToLocal;
            }
            if (sop == LocalToRemote)
            {
                return ThreadMessagesSpace.Operations.OpLocalToRemote;
            }
            if (sop == Copy)
            {
                return ThreadMessagesSpace.Operations.OpCopy;
            }
            if (sop == Move)
            {
                return ThreadMessagesSpace.Operations.OpMove;
            }
            if (sop == S3Synch)
            {
                return ThreadMessagesSpace.Operations.OpSynch;
            }

            return ThreadMessagesSpace.Operations.OpNotSet;
        }
        public Batch(string _id, string name, string operation, string srcFolder, string srcFile, string dstFolder, string dstFile)
        {
            id = _id;
            this.name = name;
            this.operation = operation;
            this.srcFolder = srcFolder;
            this.srcFile = srcFile; 
            this.dstFolder = dstFolder;
            this.dstFile = dstFile;
        }
    }
}
