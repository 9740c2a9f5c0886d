/*
 * Presents rows of a local database as folders and files of a browsable file system. Lookups are
 * not run here. Each one is posted as a CentralCommMsg to DBMessageReciever.queueDB, and the
 * caller blocks on the message's AutoResetEvent until output holds a DBFileItem, a list of rows,
 * or null. DBFileItem turns a row of strings into named fields, and DBFolderItem, DBFolder and
 * DBFolderItems build item, folder and listing objects from those fields. The path "/$/" is the
 * root whose children are the buckets in Util.Ut.DBBucketInfo, and a dirId of "0" marks a file
 * while any other value marks a folder.
 */
using DBSqlSpace;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ThreadMessagesSpace;
using BaseFileSystem;
using Mono.Data.Sqlite;
using AmazonFileSystem;

namespace DBFileSystem
{
    /// <summary>
    /// One database row, kept as the strings the query returned, before it is converted to a
    /// DBFolderItem.
    /// </summary>
    public class DBFileItem
    {
        public string rowid;
        public string parentId;
        public string dirId;
        public string name;
        public string time;
        public string size;
        public string etag;

        public string dbId;

        public string dirNameRowid;
        public string dirNamePath;
            
        public DBFileItem(ArrayList arr)
            :this(arr,true)
        {
        }

        /// <summary>
        /// Reads columns by position in a fixed order: rowid, parentId, dirId, name, time, size,
        /// etag, dbId, then two path columns when withDir is true. Every element is cast to string,
        /// so a non-string column throws InvalidCastException, and a row with too few columns
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public DBFileItem(ArrayList arr, bool withDir)
        {
            int i = 0;
            rowid = (string)arr[i++];
            parentId = (string)arr[i++];
            dirId = (string)arr[i++];
            name = (string)arr[i++];
            dirNamePath = name;

            time = (string)arr[i++];
            size = (string)arr[i++];
            etag = (string)arr[i++];

            dbId = (string)arr[i++];
            if (withDir)
            {
                dirNameRowid = (string)arr[i++];
                // A folder row carries its full path in the last column. A file row carries the
                // directory path, and name is appended to it, so "/$/b/docs/" and "a.txt" give
                // "/$/b/docs/a.txt".
                if (dirId != "0")
                    dirNamePath = (string)arr[i++];
                else
                    dirNamePath = (string)arr[i++] + name;
            }
            else
            {
                // Without the path columns both fields are empty, which replaces the name copied
                // into dirNamePath above.
                dirNameRowid = dirNamePath = "";
            }
          
        }
        /// <summary>
        /// Parsing throws on an empty or non-numeric parentId or size. The size is read as a long,
        /// as the item stores it, so files of 2 GB and more convert.
        /// </summary>
        public DBFolderItem ArrayToDBFolderItem()
        {
            int pid = Int32.Parse(parentId);
            DateTime dt = Util.Ut.DateParse(time);
            long isz = Int64.Parse(size);
            DBFolderItem bfi = new DBFolderItem(new BucketAndKeyName(dirNamePath), 
                dt, dirId,
                isz, etag, pid, rowid);
            return bfi;
        }
    
    }

    /// <summary>
    /// Wraps one configured bucket so it can be listed as a folder under the "/$/" root.
    /// </summary>
    public class DBBuckItem
    {
        DBBucketClass bcDB;
        public DBBuckItem(DBBucketClass _bcDB)
        {
            bcDB = _bcDB;
        }

        /// <summary>
        /// Looks up the bucket's folder row at "/$/" + Name + "/" and returns null when the
        /// database has none, which ItemsForBuckets uses to leave the bucket out.
        /// </summary>
        public DBFolderItem Convert()
        {
            CentralCommMsg ccm0 = new CentralCommMsg(ThreadMessagesSpace.CMType.CMTDBFindRemoteFolder,
                    "/$/" + bcDB.Name + "/",
                    new AutoResetEvent(false));
            // Blocks this thread until the database handler signals procAre and has set output.
            DBMessageReciever.queueDB.ProduceAndWait(ccm0, ccm0.procAre);
            DBFileItem dBFileItem = (DBFileItem)ccm0.output;
            if (dBFileItem == null)
                return null;

            DateTime dt = Util.Ut.DateParse(dBFileItem.time);
            int pid = Int32.Parse(dBFileItem.parentId);
            int isz = Int32.Parse(dBFileItem.size);
            DBFolderItem bfi = new DBFolderItem(new BucketAndKeyName(dBFileItem.dirNamePath),
                dt, dBFileItem.dirId,
                isz, dBFileItem.etag, pid, dBFileItem.rowid);
            return bfi;

          }

    }


    /// <summary>
    /// The root of this file system is the fixed path "/$/".
    /// </summary>
    public class DBRoot : IBaseRoot
    {
        string root = "/$/";

        public DBRoot()
        {
        }

        public string RootName
        {
            get { return root; }
        }
        
        public object RootObject
        {
            get
            {
                throw new Exception("S3 RootName Object Called");
            }
        }
        
    }

    /// <summary>
    /// A file or folder item built from a database row. Its dirId decides whether it is a folder,
    /// and id holds the row's rowid, which later queries use.
    /// </summary>
    public class DBFolderItem : IBaseFolderItem
    {
        protected BucketAndKeyName fullName;
        protected bool folderMkr;
        protected DateTime internalModifyDate;
        protected DateTime internalModifyDateUtc;
        protected long size;

        protected string etag;
        protected int parentId;
        protected string dirId;

        protected string id;
        static bool dBOk=true;

        static protected bool DBOk
        {
            get { return dBOk; }
            set { dBOk = value; }
        }

        
       

        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        public string DirId
        {
            get { return dirId; }

            set
            {
                dirId = value;
            }
        }
        /// <summary>
        /// A placeholder folder with no row id, used for "/$/" and "/" where no database row
        /// exists.
        /// </summary>
        public DBFolderItem()
        {
            fullName = new BucketAndKeyName();
            internalModifyDate = Util.Ut.MyMinValue();
            folderMkr = true;
            parentId = 0;
        }

        public DBFolderItem(DBFolderItem oth)
        {
            fullName = oth.fullName;
            folderMkr = oth.folderMkr;
            internalModifyDate = oth.internalModifyDate;
            internalModifyDateUtc = oth.internalModifyDateUtc;
            size = oth.size;
            etag = oth.etag;
            parentId = oth.parentId;

            dirId = oth.dirId;
            id = oth.id;
        }

        /// <summary>
        /// The date is taken as the UTC time. ModifyDate holds it converted to local time.
        /// </summary>
        public DBFolderItem(BucketAndKeyName _fullName, 
            DateTime dt, 
            string dirid,
            
            long _size, string _etag, int _pid, string id)
        {
            fullName = _fullName;
            internalModifyDateUtc = dt;
            internalModifyDate = dt.ToLocalTime();
            // Any dirId other than "0" makes the item a folder. For example, a file row with dirId
            // "0" gives IsFolder false and Type "DBFile".
            folderMkr = dirid == "0" ? false : true;
            size = _size;
            etag = _etag;
            parentId = _pid;
            
            dirId = dirid;
            this.id = id;

        }

        /// <summary>
        /// For a file, this fetches the row of its containing folder by parentId and returns a
        /// DBFolder named after the file's parent path. It throws when that row is gone. A folder
        /// wraps itself.
        /// </summary>
        public IBaseFolder GetFolder
        {
            get
            {
                if (!IsFolder)
                {
                    CentralCommMsg ccm0 = new CentralCommMsg(ThreadMessagesSpace.CMType.CMTDBFindRemoteFileInt,
                            parentId,
                            new AutoResetEvent(false));

                    DBMessageReciever.queueDB.ProduceAndWait(ccm0, ccm0.procAre);
                    DBFileItem dBFileItem = (DBFileItem)ccm0.output;
                    if (dBFileItem == null)
                        throw new Exception("Folder in DB not found for : " + fullName);

                    DateTime dt = Util.Ut.DateParse(dBFileItem.time);
                    int pid = Int32.Parse(dBFileItem.parentId);
                    int isz = Int32.Parse(dBFileItem.size);
                    DBFolderItem bfi = new DBFolderItem(new BucketAndKeyName(dBFileItem.dirNamePath),
                        dt,dBFileItem.dirId,
                        isz, dBFileItem.etag, pid,dBFileItem.rowid);
                    return new DBFolder(fullName.Parent, bfi);
                    
                }
                else
                    return new DBFolder(fullName, this);
            }
        }

        public bool IsBrowsable
        {
            get { return folderMkr; }
        }

        public bool IsFileSystem
        {
            get { return true; }
        }

        public bool IsFolder
        {
            get { return folderMkr; }
        }

        public DateTime ModifyDate
        {
            get
            {
                return internalModifyDate;
            }

            set
            {
                internalModifyDate = value;
            }
        }

        public DateTime ModifyDateUtc
        {
            get
            {
                return internalModifyDateUtc;
            }

            set
            {
                internalModifyDateUtc = value;
            }
        }

        public string Name
        {
            get
            {
                return fullName.FileName;
            }

            set
            {
                
            }
        }

        public string Path
        {
            get
            {
                return fullName.NameS3;
            }
        }
        public string BucketName
        {
            get
            {
                return fullName.BucketName;
            }
        }

        public int IntType
        {
            get { return Util.Ut.DB; }
        }

        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        public string Type
        {
            get
            {
                if (!IsFolder)
                    return "DBFile";
                else
                    return "DBFolder";
            }
        }

        public string Md5Hash
        {
            get { return etag; }
            set { etag = value; }
        }
    }

    /// <summary>
    /// A list of DBFolderItem objects returned as a folder listing.
    /// </summary>
    public class DBFolderItems : IBaseFolderItems, IEnumerable
    {
       
        ArrayList DBItems = new ArrayList();
        public DBFolderItems()
        {
        }

        public DBFolderItems(int notUsed)
        {
            DBItems.Clear();
        }

        /// <summary>
        /// ArrayList.Contains compares with Equals, so an item already in the list is not added
        /// twice. FolderItemsAdd does no such check.
        /// </summary>
        public void DBFolderItemsAdd(DBFolderItem item)
        {
            if (!DBItems.Contains(item))
                DBItems.Add(item);
        }
        /// <summary>
        /// Builds one item per row, reading rows without the path columns. Each name is made from
        /// the listing's own path. A null row list gives an empty collection.
        /// </summary>
        public DBFolderItems(ArrayList q, String dir)
        {
            if (q == null) return;


            foreach (ArrayList ar in q)
            {
                DBFileItem dbI = new DBFileItem(ar,false);

               

                DateTime dt = Util.Ut.DateParse(dbI.time); 
                    
                int pid = Int32.Parse(dbI.parentId);
                long isz = Int64.Parse(dbI.size);
                // Folder names get a trailing slash. Under "/$/b/docs/", the folder row "img"
                // becomes "/$/b/docs/img/" and the file row "a.txt" becomes "/$/b/docs/a.txt".
                String name1 = dir + dbI.name + (dbI.dirId != "0" ? "/" : "");
              

                DBFolderItem bfi = new DBFolderItem(new BucketAndKeyName(name1), dt, dbI.dirId,
                    isz, dbI.etag, pid, dbI.rowid);
                DBItems.Add(bfi);
                
            }

        }

        public int Count
        {
            get
            {
                return DBItems.Count;
            }
        }
                
        /// <summary>
        /// Enumerates through DBFolderItemsArrayIterator, which hands each element back as a
        /// DBFolderItem.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            IEnumerator ienum = DBItems.GetEnumerator();
            ienum.Reset();
            return new DBFolderItemsArrayIterator(ienum);
            
        }
        public void FolderItemsAdd(IBaseFolderItem item)
        {
            DBItems.Add(item);
        }
        
        public IBaseFolderItem Item(object index)
        {
            return null;
        }
    }

    public class DBFolderItemsArrayIterator : IEnumerator
    {
        IEnumerator ienum; 
        public DBFolderItemsArrayIterator(IEnumerator _ienum)
        {
            ienum = _ienum;
            
        }
        public Object Current
        {
            get
            {
                // Throws InvalidCastException for an element that is not a DBFolderItem.
                return (DBFolderItem)ienum.Current;
            }
        }
        
        public bool MoveNext()
        {
            return ienum.MoveNext();
            
        }
        
        public void Reset()
        {
            ienum.Reset();
            
        }
    }

    /// <summary>
    /// A folder item that can also list its contents. folderName is the path that decides root
    /// handling, and the inherited fields describe the folder's own row.
    /// </summary>
    public class DBFolder : DBFolderItem, IBaseFolder
    {
        BucketAndKeyName folderName;
        static string rooty = "/$/";
        /// <summary>
        /// Static, so DBFI and Items run one database lookup at a time across every DBFolder.
        /// </summary>
        private static readonly object folderLock = new Object();

        public DBFolder()
        {
            folderName = new BucketAndKeyName();
        }

        public DBFolder(Object vdir, DBFolderItem dbit)
            : base(dbit)
        {
            if (vdir == null)
                return;
            // The root gets an empty BucketAndKeyName rather than one parsed from "/$/".
            if (vdir.ToString() == rooty)
            {
                folderName = new BucketAndKeyName();
            }
            else
            {
                folderName = new BucketAndKeyName(vdir.ToString());
            }
        }

        
        
        public DBFolder(BucketAndKeyName bks, DBFolderItem dbit)
            : base(dbit)
        {
            folderName = bks;
        }

        /// <summary>
        /// DBFI runs before the base constructor, so building a folder from a path does a database
        /// lookup and throws if the folder has no row.
        /// </summary>
        public DBFolder(string dir)
            : this(new BucketAndKeyName(dir), DBFI(dir))
        {

        }

        public static DBFolderItem DBFI(String dir)
        {
            lock (folderLock)
            {
                // Both roots have no database row, so a placeholder item is returned without a
                // query.
                if (dir == "/$/" || dir=="/")
                {
                    return new DBFolderItem();
                }

                CentralCommMsg ccm0 = new CentralCommMsg(ThreadMessagesSpace.CMType.CMTDBFindRemoteFolder,
                        dir,
                        new AutoResetEvent(false));

                DBMessageReciever.queueDB.ProduceAndWait(ccm0, ccm0.procAre);
                DBFileItem dBFileItem = (DBFileItem)ccm0.output;
                if (dBFileItem == null)
                    throw new Exception("Folder in DB not found for : " + dir);

                DateTime dt = Util.Ut.DateParse(dBFileItem.time);
                int pid = Int32.Parse(dBFileItem.parentId);
                int isz = Int32.Parse(dBFileItem.size);
                DBFolderItem bfi = new DBFolderItem(new BucketAndKeyName(dBFileItem.dirNamePath),
                    dt, dBFileItem.dirId,
                    isz, dBFileItem.etag, pid, dBFileItem.rowid);
                return bfi;
            }     
        }

     

        /// <summary>
        /// A copy of this folder's own item with size 0, built from the stored UTC date.
        /// </summary>
        public IBaseFolderItem FolderItem
        {
            get {  return new DBFolderItem(fullName, ModifyDateUtc, dirId,0,
                etag, parentId,id); }
        }

        public IBaseFolder ParentFolder
        {
            get 
            {
                if (folderName.Parent == null)
                    return null;
                // Builds the parent through the path constructor, so this does a database lookup
                // and throws if the parent row is missing.
                return new DBFolder(folderName.Parent);
            }
        }


        public string Title
        {
            get { return folderName.FileName; }
        }

        /// <summary>
        /// Lists one folder item per configured bucket. Buckets whose folder row is not found are
        /// skipped, and duplicates are dropped by DBFolderItemsAdd.
        /// </summary>
        public IBaseFolderItems ItemsForBuckets()
        {
            
            DBFolderItems bfis = new DBFolderItems();

            foreach (DBBucketClass bs in Util.Ut.DBBucketInfo.Values)
            {
                DBBuckItem dbBuckItem = new DBBuckItem(bs);
                DBFolderItem dbFolderItem = dbBuckItem.Convert();
                if (dbFolderItem != null)
                    bfis.DBFolderItemsAdd(dbFolderItem);
            }
            return bfis;
        }

        /// <summary>
        /// "/" lists nothing, "/$/" lists the buckets, and any other folder lists the rows whose
        /// parent is this folder's row id. An empty result gives an empty collection.
        /// </summary>
        public IBaseFolderItems Items()
        {
            lock (folderLock)
            {
                if (folderName.NameS3 == "/")
                {
                    return new DBFolderItems();
                }

                DBFolderItems bfis = new DBFolderItems();
                if (folderName.NameS3 == rooty)
                {
                    return ItemsForBuckets();
                }

                try
                {
                    CentralCommMsg ccm0 = new CentralCommMsg(ThreadMessagesSpace.CMType.CMTDBItems,
                       id,
                       new AutoResetEvent(false));
                   
                    DBMessageReciever.queueDB.ProduceAndWait(ccm0, ccm0.procAre);
                    ArrayList arrayOfDBFileItems = (ArrayList)ccm0.output;
                    // A null output throws NullReferenceException here, which the SqliteException
                    // handler does not catch.
                    if (arrayOfDBFileItems.Count > 0)
                    {
                        // Path comes from the inherited full name and is the prefix for every
                        // child name.
                        bfis = new DBFolderItems(arrayOfDBFileItems, Path);
                    }

                }
                catch (SqliteException e)
                {
                    // Reports the database error to the user and rethrows it, so callers still see
                    // the failure.
                    System.Windows.Forms.MessageBox.Show("Items::DataBase failure", e.Message,
                        System.Windows.Forms.MessageBoxButtons.OK);
                    throw;

                }
                return bfis;
            }
        }

        /// <summary>
        /// With no filters, the unfiltered listing is returned as is. Otherwise folders are always
        /// kept, and files are kept when Util.Ut.FilterFile accepts their name.
        /// </summary>
        public IBaseFolderItems FilteredItems(ArrayList filters, bool incExc)
        {
           
            IBaseFolderItems bfis = Items();

            if (filters.Count == 0)
                return bfis;
            
            DBFolderItems fbfis = new DBFolderItems(1);
            
            foreach (DBFolderItem bfi in bfis)
            {
                if (bfi.IsFolder)
                    fbfis.DBFolderItemsAdd(bfi);
                else
                {
                    
                    if (Util.Ut.FilterFile(bfi.Name))
                        fbfis.DBFolderItemsAdd(bfi);

                }
                
            }
            return fbfis;
        }

        /// <summary>
        /// Compares this folder's path with the root's name, which is "/$/" for DBRoot.
        /// </summary>
        public bool IsRoot(IBaseRoot root)
        {
            return folderName.NameS3 == root.RootName;
        }

        
        public void S3AllFolderItems(ArrayList entries)
        {
            // not used in DB
            throw new Exception("DB::S3AllFolderItems not implemented");
        }
    }
}
