using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AmazonFileSystem;
using BaseFileSystem;
using BatchSpace;
using DBFileSystem;
using Mono.Data.Sqlite;
using ProduceWorkScheduleSpace;
using S3Transfer.Forms;
using ThreadCentralSpace;
using ThreadMessagesSpace;

namespace DBSqlSpace
{
    /// <summary>
    /// The database thread. It keeps the local SQLite record of buckets, folders, files and batch
    /// entries, and handles the messages on queueDB one at a time. Folder paths are kept in the
    /// "/$/bucket/dir/" form, with the trailing "/".
    /// </summary>
    public static partial class DBMessageReciever
    {
        public static ThreadMessages queueDB = new ThreadMessages();
        public static ThreadCentral Tc;
        public static ProduceWorkSchedule PWS;
        /// <summary>
        /// 1 while a transaction opened by CMTDBBegin waits for its CMTDBCommit, otherwise 0.
        /// </summary>
        public static int TransactionState;
        /// <summary>
        /// The database file CMTDBOpen opens, or creates when it is missing.
        /// </summary>
        public static string DBFile = Path.Combine(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "S3Transfer"), "S3Transfer.db3");

        static IAST aST;
        static SqliteConnection conn;
        static SqliteTransaction trans;
        /// <summary>
        /// Guards the connection: the loop holds it per message, Close and ReadBatches come from
        /// the window's thread.
        /// </summary>
        static readonly object dbLock = new object();

        public static void Construct(IAST ast)
        {
            aST = ast;
        }

        /// <summary>
        /// Message loop of the database thread; runs until the thread is aborted. A failed message
        /// still gets its answer, with Status false, so no sender waits for ever.
        /// </summary>
        public static void DBMessageStart()
        {
            while (true)
            {
                CentralCommMsg msg = (CentralCommMsg)queueDB.Consume();
                try
                {
                    lock (dbLock)
                        Handle(msg);
                }
                catch (Exception ex)
                {
                    msg.Status = false;
                    msg.StatusMessage = ex.Message;
                }
                Answer(msg);
            }
        }

        static void Handle(CentralCommMsg msg)
        {
            switch (msg.cmType)
            {
                case CMType.CMTDBOpen:
                    Open(msg);
                    break;
                case CMType.CMTDBClose:
                    Close();
                    break;
                case CMType.CMTDBBegin:
                    if (conn != null && trans == null)
                    {
                        trans = conn.BeginTransaction();
                        TransactionState = 1;
                    }
                    break;
                case CMType.CMTDBCommit:
                    Commit();
                    break;
                case CMType.CMTDBRecover:
                    foreach (string bucket in (List<string>)msg.input)
                        RecoverBucket(bucket);
                    break;
                case CMType.CMTDBMaintenance:
                    foreach (KeyValuePair<string, BucketClass> kv in (SortedList<string, BucketClass>)msg.input)
                        SetBucketStatus(kv.Key, kv.Value.DBStatus);
                    break;
                case CMType.CMTCheckBuckets:
                    CheckBuckets();
                    break;
                case CMType.CMTDBItems:
                    msg.output = Rows("select id,parentid,id,name,time,0,'',dbid from folders where parentid = @id order by name",
                        "@id", Convert.ToInt64(msg.input));
                    ((ArrayList)msg.output).AddRange(Rows("select id,folderid,0,name,time,size,etag,dbid from files where folderid = @id order by name",
                        "@id", Convert.ToInt64(msg.input)));
                    break;
                case CMType.CMTDBFindRemoteFolder:
                    msg.output = FolderRow("path = @p", "@p", Slash((string)msg.input));
                    break;
                case CMType.CMTDBFindRemoteFileInt:
                    msg.output = FolderRow("id = @p", "@p", Convert.ToInt64(msg.input));
                    break;
                case CMType.CMTDBConvertS3ToDB:
                    msg.output = ConvertS3ToDB((IBaseFolderItem)msg.input);
                    break;
                case CMType.GuiRequestsOperation:
                    StoreBatch(msg.ctx);
                    break;
                case CMType.WorkSheetProduced:
                case CMType.WorkSheetCompleted:
                    // The sheet's orders came earlier on this queue and are recorded; they are
                    // made lasting here if no CMTDBCommit has done it yet. A sheet that failed to
                    // be made comes on as it was produced, and is answered as completed too.
                    Commit();
                    break;
                case CMType.S3OperationsCompleted:
                    Record(msg.order);
                    break;
            }
        }

        /// <summary>
        /// Order results go back to the central queue; a request with an event gets it set. Batch
        /// requests get no answer: the central thread has gone on without waiting.
        /// </summary>
        static void Answer(CentralCommMsg msg)
        {
            switch (msg.cmType)
            {
                case CMType.WorkSheetProduced:
                case CMType.WorkSheetCompleted:
                    msg.SetType(CMType.CMTWorkSheetCompletedDB);
                    Tc.QueueMC.Produce(msg);
                    break;
                case CMType.S3OperationsCompleted:
                    msg.SetType(CMType.CMTS3OperationsCompletedDB);
                    Tc.QueueMC.Produce(msg);
                    break;
                case CMType.GuiRequestsOperation:
                case CMType.TestActivate:
                    break;
                default:
                    if (msg.procAre != null)
                        msg.procAre.Set();
                    break;
            }
        }

        /// <summary>
        /// Opens DBFile, creating it and its tables when missing, and loads Ut.DBBucketInfo. A
        /// file that is no database is set aside as DBFile + ".bad" and an empty one made in its
        /// place: every bucket then shows as uninitialised, so Recover can rebuild them. The
        /// message then carries Status false and the error.
        /// </summary>
        static void Open(CentralCommMsg msg)
        {
            Close();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DBFile)));
            try
            {
                Connect();
            }
            catch (SqliteException ex)
            {
                Close();
                File.Delete(DBFile + ".bad");
                File.Move(DBFile, DBFile + ".bad");
                Connect();
                msg.Status = false;
                msg.StatusMessage = ex.Message;
            }
        }

        static void Connect()
        {
            conn = new SqliteConnection("Data Source=" + DBFile + ";Version=3");
            conn.Open();
            CreateSchema();
            LoadBuckets();
        }

        static void Commit()
        {
            if (trans == null)
                return;
            trans.Commit();
            trans.Dispose();
            trans = null;
            TransactionState = 0;
        }

        /// <summary>
        /// Commits an open transaction and closes the database.
        /// </summary>
        public static void Close()
        {
            lock (dbLock)
            {
                if (conn == null)
                    return;
                try
                {
                    Commit();
                }
                finally
                {
                    trans = null;
                    TransactionState = 0;
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// Fills batches.BatchArr from the batches table: one list per batch name, in the order
        /// the operations were stored. Nothing is read while the database is closed.
        /// </summary>
        public static void ReadBatches(Batches batches)
        {
            lock (dbLock)
            {
                batches.BatchArr.Clear();
                if (conn == null)
                    return;
                foreach (ArrayList r in Rows(new sqlbuilder().selectString("batches",
                    new string[] { "id", "name", "operation", "srcfolder", "srcfile", "dstfolder", "dstfile" })))
                {
                    string name = (string)r[1];
                    if (!batches.BatchArr.ContainsKey(name))
                        batches.BatchArr.Add(name, new List<Batch>());
                    batches.BatchArr[name].Add(new Batch((string)r[0], name, (string)r[2],
                        (string)r[3], (string)r[4], (string)r[5], (string)r[6]));
                }
            }
        }

        /// <summary>
        /// Stores a request made in batch mode under ctx.BatchName, in the fields RunBatch reads:
        /// the selected folder is the source, the destination is the other pane's folder, the
        /// remote folder chosen for synchronising, or the copy/move/synch target.
        /// </summary>
        static void StoreBatch(ContextPWS ctx)
        {
            string op, dst, dstFile = "";
            string src = ((IBaseFolderItem)ctx.SelectedItems[0]).Path;
            switch (ctx.Op)
            {
                case Operations.OpLocalToRemote:
                    op = Batch.LocalToRemote;
                    dst = ctx.S3RemoteFileSystem.ParentFolderItem.Path;
                    break;
                case Operations.OpRemoteToLocal:
                    op = Batch.RemoteToLocal;
                    dst = ctx.LocalFileSystem.ParentFolderItem.Path;
                    break;
                case Operations.OpSynchronisation:
                    op = Batch.Synch;
                    dst = ((IBaseFolderItem)ctx.SynchItems[0]).Path;
                    break;
                case Operations.OpCopy:
                case Operations.OpMove:
                case Operations.OpSynch:
                    op = ctx.Op == Operations.OpCopy ? Batch.Copy : ctx.Op == Operations.OpMove ? Batch.Move : Batch.S3Synch;
                    dst = "/$/" + ctx.RemoteBucket + "/" + ctx.RemoteDir;
                    dstFile = ctx.RemoteFile;
                    break;
                default:
                    return;
            }
            Exec(Insert("batches", "null", "@n", "@o", "@sf", "''", "@df", "@dfi"),
                "@n", ctx.BatchName, "@o", op, "@sf", src, "@df", dst, "@dfi", dstFile ?? "");
        }

        /// <summary>
        /// The DB item for an S3 item's path, or null when the database has none.
        /// </summary>
        static DBFolderItem ConvertS3ToDB(IBaseFolderItem item)
        {
            DBFileItem row;
            if (item.IsFolder)
                row = FolderRow("path = @p", "@p", Slash(item.Path));
            else
            {
                int i = item.Path.LastIndexOf('/');
                ArrayList rows = Rows("select fi.id,fi.folderid,0,fi.name,fi.time,fi.size,fi.etag,fi.dbid,fo.id,fo.path " +
                    "from files fi join folders fo on fo.id = fi.folderid where fo.path = @p and fi.name = @n",
                    "@p", item.Path.Substring(0, i + 1), "@n", item.Path.Substring(i + 1));
                row = rows.Count == 0 ? null : new DBFileItem((ArrayList)rows[0]);
            }
            return row == null ? null : row.ArrayToDBFolderItem();
        }

        /// <summary>
        /// One folder row in DBFileItem's column order (dirId is the folder's own id, never 0), or
        /// null.
        /// </summary>
        static DBFileItem FolderRow(string where, string name, object value)
        {
            ArrayList rows = Rows("select id,parentid,id,name,time,0,'',dbid,id,path from folders where " + where, name, value);
            return rows.Count == 0 ? null : new DBFileItem((ArrayList)rows[0]);
        }

        static string Slash(string path)
        {
            return path.EndsWith("/") ? path : path + "/";
        }

        /// <summary>
        /// "insert into table values (v1,v2 );" with the given placeholders, through sqlbuilder.
        /// </summary>
        static string Insert(string table, params string[] values)
        {
            sqlbuilder sb = new sqlbuilder();
            string sql = "";
            sb.insertHdr(ref sql, table);
            sb.addNames(ref sql, values);
            return sb.insertTail(ref sql);
        }

        /// <summary>
        /// A command on the open connection and transaction; args are name, value pairs.
        /// </summary>
        static SqliteCommand Cmd(string sql, object[] args)
        {
            if (conn == null)
                throw new InvalidOperationException("Database not open");
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = trans;
            for (int i = 0; i < args.Length; i += 2)
                cmd.Parameters.AddWithValue((string)args[i], args[i + 1]);
            return cmd;
        }

        static int Exec(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Cmd(sql, args))
                return cmd.ExecuteNonQuery();
        }

        static long Scalar(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Cmd(sql, args))
            {
                object o = cmd.ExecuteScalar();
                return o == null || o is DBNull ? -1 : Convert.ToInt64(o);
            }
        }

        /// <summary>
        /// The rows as ArrayLists of strings, the form DBFileItem and DBFolderItems read.
        /// </summary>
        static ArrayList Rows(string sql, params object[] args)
        {
            ArrayList rows = new ArrayList();
            using (SqliteCommand cmd = Cmd(sql, args))
            using (SqliteDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    ArrayList r = new ArrayList();
                    for (int i = 0; i < rd.FieldCount; i++)
                        r.Add(Convert.ToString(rd.GetValue(i), CultureInfo.InvariantCulture));
                    rows.Add(r);
                }
            return rows;
        }
    }
}
