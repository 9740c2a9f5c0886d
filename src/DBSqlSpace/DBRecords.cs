using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using AmazonFileSystem;
using BaseFileSystem;
using ThreadMessagesSpace;
using Util;

namespace DBSqlSpace
{
    /// <summary>
    /// The tables and what is written to them: buckets with their DBBucketClass status, folders
    /// (by path, the bucket's root folder having parent 0), files in their folder, and batches.
    /// </summary>
    public static partial class DBMessageReciever
    {
        static readonly string[][] schema =
        {
            new string[] { "buckets", "id integer primary key", "name text", "status integer" },
            new string[] { "folders", "id integer primary key", "parentid integer", "name text", "path text unique",
                "time text", "dbid integer" },
            new string[] { "files", "id integer primary key", "folderid integer", "name text", "time text",
                "size integer", "etag text", "dbid integer" },
            new string[] { "batches", "id integer primary key", "name text", "operation text", "srcfolder text",
                "srcfile text", "dstfolder text", "dstfile text" },
        };

        static void CreateSchema()
        {
            foreach (string[] t in schema)
            {
                if (Scalar("select count(*) from sqlite_master where type = 'table' and name = @n", "@n", t[0]) > 0)
                    continue;
                List<NameType> nt = new List<NameType>();
                for (int i = 1; i < t.Length; i++)
                {
                    int sp = t[i].IndexOf(' ');
                    nt.Add(new NameType(t[i].Substring(0, sp), t[i].Substring(sp + 1)));
                }
                Exec(new sqlbuilder().createString(t[0], nt));
            }
        }

        static void LoadBuckets()
        {
            Ut.DBBucketInfo.Clear();
            foreach (ArrayList r in Rows(new sqlbuilder().selectString("buckets", new string[] { "id", "name", "status" })))
            {
                DBBucketClass b = new DBBucketClass((string)r[1]);
                b.DBId = Int32.Parse((string)r[0]);
                b.DBStatus = Int32.Parse((string)r[2]);
                Ut.DBBucketInfo.Add(b.Name, b);
            }
        }

        /// <summary>
        /// Sets a bucket's status in the table and in Ut.DBBucketInfo, adding it to both when new.
        /// </summary>
        static DBBucketClass SetBucketStatus(string name, int status)
        {
            DBBucketClass b;
            if (!Ut.DBBucketInfo.TryGetValue(name, out b))
            {
                b = new DBBucketClass(name);
                Ut.DBBucketInfo.Add(name, b);
            }
            b.DBStatus = status;
            long id = Scalar("select id from buckets where name = @n", "@n", name);
            if (id < 0)
            {
                Exec(Insert("buckets", "null", "@n", "@s"), "@n", name, "@s", status);
                id = Scalar("select last_insert_rowid()");
            }
            else
                Exec("update buckets set status = @s where id = @i", "@s", status, "@i", id);
            b.DBId = (int)id;
            return b;
        }

        /// <summary>
        /// Buckets of Ut.BucketInfo the database does not know yet are added as uninitialised;
        /// each BucketClass takes the status the database holds for it.
        /// </summary>
        static void CheckBuckets()
        {
            foreach (string name in Ut.BucketInfo.Keys)
            {
                if (!Ut.DBBucketInfo.ContainsKey(name))
                    SetBucketStatus(name, DBBucketClass.DBUninitialised);
                Ut.BucketInfo[name].DBStatus = Ut.DBBucketInfo[name].DBStatus;
            }
        }

        /// <summary>
        /// The database id of a bucket whose status is DBOk, adding the row for a bucket made
        /// during this run; -1 for any other bucket, which is not recorded.
        /// </summary>
        static long OkBucket(string name)
        {
            DBBucketClass b;
            if (!Ut.DBBucketInfo.TryGetValue(name, out b) || b.DBStatus != DBBucketClass.DBOk)
                return -1;
            return SetBucketStatus(name, DBBucketClass.DBOk).DBId;
        }

        /// <summary>
        /// Records what a successful order changed in S3, for buckets kept in the database.
        /// </summary>
        static void Record(Order o)
        {
            if (!o.Status)
                return;
            string bucket = o.Buck.BucketName;
            if (o.Fop == FHOperations.FHRemoteDeleteBucket)
            {
                long bid = Scalar("select id from buckets where name = @n", "@n", bucket);
                Exec("delete from files where dbid = @i", "@i", bid);
                Exec("delete from folders where dbid = @i", "@i", bid);
                Exec("delete from buckets where id = @i", "@i", bid);
                Ut.DBBucketInfo.Remove(bucket);
                return;
            }
            string path = "/$/" + bucket + "/" + o.Buck.KeyName;
            bool folder = o.BFolder || path.EndsWith("/");
            long id = OkBucket(bucket);
            DateTime dt = o.SrcItem != null ? o.SrcItem.ModifyDateUtc : DateTime.UtcNow;
            switch (o.Fop)
            {
                case FHOperations.FHLocalToRemoteFile:
                case FHOperations.FHLocalToRemoteFolder:
                case FHOperations.FHRemoteMkDir:
                case FHOperations.FHGUIRemoteMkDir:
                case FHOperations.FHRemoteMkBck:
                case FHOperations.FHConvertFolders:
                case FHOperations.FHCopy:
                case FHOperations.FHMove:
                    if (id >= 0)
                        Put(id, path, folder, o.Size, dt);
                    if (o.Fop == FHOperations.FHMove && OkBucket(o.SourceCopy.BucketName) >= 0)
                        Remove("/$/" + o.SourceCopy.BucketName + "/" + o.SourceCopy.KeyName, folder);
                    break;
                case FHOperations.FHDeleteRemoteFile:
                case FHOperations.FHDeleteRemoteFolder:
                    if (id >= 0)
                        Remove(path, folder);
                    break;
            }
        }

        /// <summary>
        /// UTC written without a zone mark, so parsing leaves the value as it is and DBFolderItem
        /// takes it as UTC.
        /// </summary>
        static string Time(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The id of the folder with this path ("/$/bucket/dir/"), made with its missing parents.
        /// </summary>
        static long Folder(long dbid, string path, DateTime utc)
        {
            long id = Scalar("select id from folders where path = @p", "@p", path);
            if (id >= 0)
                return id;
            string t = path.TrimEnd('/');
            int i = t.LastIndexOf('/');
            string parent = t.Substring(0, i + 1);
            long pid = parent == "/$/" ? 0 : Folder(dbid, parent, utc);
            Exec(Insert("folders", "null", "@pi", "@n", "@p", "@t", "@d"),
                "@pi", pid, "@n", t.Substring(i + 1), "@p", path, "@t", Time(utc), "@d", dbid);
            return Scalar("select last_insert_rowid()");
        }

        /// <summary>
        /// Records a folder, or a file (replacing an earlier row of the same name), by its path. The
        /// etag column stays empty: neither orders nor listed items carry one.
        /// </summary>
        static void Put(long dbid, string path, bool folder, long size, DateTime utc)
        {
            if (folder)
            {
                Folder(dbid, path.EndsWith("/") ? path : path + "/", utc);
                return;
            }
            int i = path.LastIndexOf('/');
            long fid = Folder(dbid, path.Substring(0, i + 1), DateTime.UtcNow);
            Exec("delete from files where folderid = @f and name = @n", "@f", fid, "@n", path.Substring(i + 1));
            Exec(Insert("files", "null", "@f", "@n", "@t", "@s", "''", "@d"),
                "@f", fid, "@n", path.Substring(i + 1), "@t", Time(utc), "@s", size, "@d", dbid);
        }

        /// <summary>
        /// Removes a file, or a folder with everything under it.
        /// </summary>
        static void Remove(string path, bool folder)
        {
            if (folder)
            {
                string p = path.EndsWith("/") ? path : path + "/";
                const string under = "(select id from folders where substr(path, 1, length(@p)) = @p)";
                Exec("delete from files where folderid in " + under, "@p", p);
                Exec("delete from folders where id in " + under, "@p", p);
                return;
            }
            int i = path.LastIndexOf('/');
            Exec("delete from files where name = @n and folderid = (select id from folders where path = @p)",
                "@n", path.Substring(i + 1), "@p", path.Substring(0, i + 1));
        }

        /// <summary>
        /// Rebuilds one bucket's rows from its S3 listing. The bucket is DBRestore meanwhile,
        /// DBOk when done, DBFaulty when the listing or the writing fails.
        /// </summary>
        static void RecoverBucket(string bucket)
        {
            long id = SetBucketStatus(bucket, DBBucketClass.DBRestore).DBId;
            bool own = trans == null;
            if (own)
                trans = conn.BeginTransaction();
            try
            {
                Exec("delete from files where dbid = @i", "@i", id);
                Exec("delete from folders where dbid = @i", "@i", id);
                string root = "/$/" + bucket + "/";
                ArrayList items = PWS.FillCache(new S3Folder(root), false, false);
                Folder(id, root, DateTime.UtcNow);
                foreach (IBaseFolderItem item in items)
                    Put(id, item.Path, item.IsFolder, item.Size, item.ModifyDateUtc);
                SetBucketStatus(bucket, DBBucketClass.DBOk);
            }
            catch
            {
                SetBucketStatus(bucket, DBBucketClass.DBFaulty);
                throw;
            }
            finally
            {
                if (own)
                    Commit();
            }
        }
    }
}
