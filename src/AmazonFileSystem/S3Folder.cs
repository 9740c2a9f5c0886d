using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using BaseFileSystem;
using com.amazon.s3;
using ExecuteWorkScheduleSpace;
using OptionsSpace;
using Util;

namespace AmazonFileSystem
{
    /// <summary>
    /// A folder on S3: "/$/" lists the buckets, "/$/bucket/key/" the keys and sub-folders under
    /// that prefix, "/" nothing. Listings come from the cache when Options.UseCacheItems is on.
    /// </summary>
    public class S3Folder : IBaseFolder
    {
        /// <summary>
        /// Called with a listing failure; it returns to have the listing tried again, or throws.
        /// </summary>
        public delegate void ExceptHandler(Exception ex, ref int RepeatCount, EHandlerParams ehp, ExecuteWorkSchedule ews);

        const string Root = "/$/";
        BucketAndKeyName folderName;
        IBaseFolderItem folderItem;

        public S3Folder(string path)
            : this(new BucketAndKeyName(path))
        {
        }

        public S3Folder(object vdir)
            : this(vdir.ToString())
        {
        }

        /// <summary>
        /// A folder's path ends in "/"; one is added when missing.
        /// </summary>
        public S3Folder(BucketAndKeyName bucketAndKey)
        {
            folderName = bucketAndKey.NameS3.EndsWith("/") ? bucketAndKey : new BucketAndKeyName(bucketAndKey.NameS3 + "/");
        }

        internal S3Folder(BucketAndKeyName bucketAndKey, IBaseFolderItem item)
            : this(bucketAndKey)
        {
            folderItem = item;
        }

        public string Path
        {
            get { return folderName.NameS3; }
        }

        public string Title
        {
            get { return folderName.FileName; }
        }

        /// <summary>
        /// The folder's own item: the listed one it was opened from, else one without a date.
        /// </summary>
        public IBaseFolderItem FolderItem
        {
            get
            {
                if (folderItem == null)
                    folderItem = new S3FolderItem(folderName, Ut.MyMinValue(), true, 0, "");
                return folderItem;
            }
        }

        public IBaseFolder ParentFolder
        {
            get { return folderName.Parent == null ? null : new S3Folder(folderName.Parent); }
        }

        public IBaseFolderItems Items()
        {
            return ItemsS3(folderName, null);
        }

        /// <summary>
        /// Folders always pass; files pass by Util.Ut.FilterFile. No filters: every item.
        /// </summary>
        public IBaseFolderItems FilteredItems(ArrayList filters, bool incExc)
        {
            IBaseFolderItems items = Items();
            if (filters.Count == 0)
                return items;
            BaseFolderItems kept = new BaseFolderItems();
            foreach (IBaseFolderItem item in items)
                if (item.IsFolder || Ut.FilterFile(item.Name))
                    kept.FolderItemsAdd(item);
            return kept;
        }

        /// <summary>
        /// Appends every key under this folder, at any depth, and puts them in the cache. A folder
        /// that holds keys but has no marker key of its own is appended too, as the delimited
        /// listing of its parent shows it.
        /// </summary>
        public void S3AllFolderItems(ArrayList entries)
        {
            string bucket = folderName.BucketName;
            string marker = "";
            AWSAuthConnection conn = new AWSAuthConnection(null);
            conn.Init();
            while (true)
            {
                int before = entries.Count;
                string query = "prefix=" + Ut.EncodeName(folderName.KeyName) + (marker == "" ? "" : "&marker=" + Ut.EncodeName(marker));
                HttpWebRequest req = conn.MakeRequest("GET", Ut.EncodeBucketName(bucket), null, null, null, Options.GuiTimeouts, query);
                ListS3BucketResponse resp = new ListS3BucketResponse().GetTheListS3BucketResponse(req, bucket, entries);
                resp.RespConnectionClose();
                if (!resp.IsTruncated || entries.Count == before)
                    break;
                marker = resp.NextMarker ?? new BucketAndKeyName(((IBaseFolderItem)entries[entries.Count - 1]).Path).KeyName;
            }
            HashSet<string> listed = new HashSet<string>();
            foreach (IBaseFolderItem item in entries)
                listed.Add(item.Path);
            foreach (string path in new List<string>(listed))
                for (string p = new BucketAndKeyName(path).Parent; p.Length > Path.Length && listed.Add(p); p = new BucketAndKeyName(p).Parent)
                {
                    S3FolderItem folder = new S3FolderItem(new BucketAndKeyName(p), Ut.MyMinValue(), true, 0, "");
                    entries.Add(folder);
                    Cache.CacheItems.AddItemToCache(folder);
                }
        }

        /// <summary>
        /// The items of a folder. A failure goes to eHandler, which retries by returning (up to
        /// Options.Repeats times) or ends by throwing; without a handler the failure is thrown.
        /// </summary>
        public static IBaseFolderItems ItemsS3(BucketAndKeyName buck, ExceptHandler eHandler)
        {
            string path = new S3Folder(buck).Path;
            IBaseFolderItems cached = Cache.CacheItems.GetCacheItems(path);
            if (cached != null)
                return cached;
            if (path == "/")
                return new BaseFolderItems();

            int repeatCount = Options.Repeats;
            while (true)
            {
                AWSAuthConnection conn = new AWSAuthConnection(null);
                try
                {
                    conn.Init();
                    BaseFolderItems items = path == Root ? ListBuckets(conn) : ListKeys(conn, new BucketAndKeyName(path));
                    Cache.CacheItems.SetCacheItems(path, items);
                    return items;
                }
                catch (Exception ex)
                {
                    if (eHandler == null)
                        throw;
                    EHandlerParams ehp = new EHandlerParams();
                    ehp.LogRequest = conn.LogRequest;
                    eHandler(ex, ref repeatCount, ehp, null);
                }
            }
        }

        /// <summary>
        /// The account's buckets, each with a BucketClass in Ut.BucketInfo, then the external ones.
        /// </summary>
        static BaseFolderItems ListBuckets(AWSAuthConnection conn)
        {
            BaseFolderItems items = new BaseFolderItems();
            HttpWebRequest req = conn.MakeRequest("GET", null, null, null, null, Options.GuiTimeouts);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (WebResponse resp = req.GetResponse())
                doc.LoadXml(Utils.slurpInputStream(resp.GetResponseStream()));
            foreach (XmlNode b in doc.GetElementsByTagName("Bucket"))
            {
                string name = b["Name"].InnerText;
                items.FolderItemsAdd(new S3FolderItem(new BucketAndKeyName(Root + name + "/"), Ut.DateParse(b["CreationDate"].InnerText), true, 0, ""));
                lock (Ut.BucketInfo)
                {
                    if (!Ut.BucketInfo.ContainsKey(name))
                    {
                        BucketClass bc = new BucketClass(name, S3Type.PlainMode);
                        bc.Name = name;
                        Ut.BucketInfo.Add(name, bc);
                    }
                }
            }
            // Buckets of other owners that the user added are listed after the account's own.
            foreach (string name in Ut.ExternalBuckets)
                items.FolderItemsAdd(new S3FolderItem(new BucketAndKeyName(Root + name + "/"), Ut.MyMinValue(), true, 0, ""));
            return items;
        }

        /// <summary>
        /// Keys and sub-folders under the folder's prefix, one level deep (every level when
        /// Options.FlatOperation is on). The folder's own marker key and old-style marker files
        /// are left out; a key ending in one of Ut.FolderMarkers shows as the folder it marks.
        /// </summary>
        static BaseFolderItems ListKeys(AWSAuthConnection conn, BucketAndKeyName folder)
        {
            BaseFolderItems items = new BaseFolderItems();
            List<string> folders = new List<string>();
            string bucket = folder.BucketName;
            string prefix = folder.KeyName;
            string delimiter = Options.FlatOperation ? "" : "/";
            string marker = "";
            while (true)
            {
                ListBucketResponse resp = conn.listBucket(Ut.EncodeBucketName(bucket), Ut.EncodeName(prefix), Ut.EncodeName(marker), 0, Ut.EncodeName(delimiter), null);
                foreach (CommonPrefixEntry p in resp.CommonPrefixEntries)
                    AddFolder(items, folders, bucket, p.Prefix, Ut.MyMinValue());
                foreach (ListEntry e in resp.Entries)
                {
                    string rest = e.Key.Substring(prefix.Length);
                    string name = rest.Substring(rest.LastIndexOf('/') + 1);
                    if (rest == "" || name == Ut.OldFileAsDirectory)
                        continue;
                    if (name == "")
                    {
                        AddFolder(items, folders, bucket, e.Key, e.LastModified);
                        continue;
                    }
                    string mkr = Ut.FolderMarkers.Find(m => m != "" && name.EndsWith(m));
                    if (mkr != null)
                    {
                        if (name != mkr)
                            AddFolder(items, folders, bucket, e.Key.Substring(0, e.Key.Length - mkr.Length) + "/", e.LastModified);
                        continue;
                    }
                    items.FolderItemsAdd(new S3FolderItem(new BucketAndKeyName(Root + bucket + "/" + e.Key), e.LastModified, false, e.Size, e.ETag));
                }
                Ut.NextMarker(resp, ref marker);
                resp.RespConnectionClose();
                if (!resp.IsTruncated)
                    break;
            }
            return items;
        }

        static void AddFolder(BaseFolderItems items, List<string> folders, string bucket, string key, DateTime date)
        {
            if (folders.Contains(key))
                return;
            folders.Add(key);
            items.FolderItemsAdd(new S3FolderItem(new BucketAndKeyName(Root + bucket + "/" + key), date, true, 0, ""));
        }
    }
}
