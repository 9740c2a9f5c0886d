using System.Collections.Generic;
using AmazonFileSystem;
using BaseFileSystem;
using ThreadMessagesSpace;

namespace Cache
{
    /// <summary>
    /// Remote folder listings kept by folder path ("/$/bucket/key/") while
    /// Options.UseCacheItems is on, so a folder is listed from S3 once until an operation that
    /// changes it, or a refresh, trims it.
    /// </summary>
    public static class CacheItems
    {
        static Dictionary<string, CacheStore> store = new Dictionary<string, CacheStore>();

        internal static IBaseFolderItems GetCacheItems(string path)
        {
            if (!OptionsSpace.Options.UseCacheItems)
                return null;
            lock (store)
            {
                CacheStore cs;
                return store.TryGetValue(path, out cs) ? cs.sfi : null;
            }
        }

        internal static void SetCacheItems(string path, IBaseFolderItems items)
        {
            if (!OptionsSpace.Options.UseCacheItems)
                return;
            lock (store)
                store[path] = new CacheStore(items);
        }

        /// <summary>
        /// Puts one listed key into the kept listing of the folder holding it, replacing an item
        /// of the same path; a folder with no kept listing gets one. So the items of a flat
        /// listing (S3AllFolderItems) are those a walk of its folders finds, and the stored dates
        /// that the walk's orders read reach them.
        /// </summary>
        public static void AddItemToCache(S3FolderItem item)
        {
            string parent = new BucketAndKeyName(item.Path).Parent;
            lock (store)
            {
                CacheStore cs;
                if (!store.TryGetValue(parent, out cs))
                    store[parent] = cs = new CacheStore(new BaseFolderItems());
                BaseFolderItems kept = new BaseFolderItems();
                foreach (IBaseFolderItem old in cs.sfi)
                    if (old.Path != item.Path)
                        kept.FolderItemsAdd(old);
                kept.FolderItemsAdd(item);
                cs.sfi = kept;
            }
        }

        /// <summary>
        /// Drops the listing of path and of every folder below it.
        /// </summary>
        public static void TrimCacheRecursive(string path)
        {
            lock (store)
                foreach (string key in new List<string>(store.Keys))
                    if (key.StartsWith(path))
                        store.Remove(key);
        }

        /// <summary>
        /// Drops what an operation has made stale: nothing for one that changes no remote
        /// folder; the folder and all below it for a refresh (FHListFolder) and for operations
        /// that remove or convert folders; else the listing of path alone.
        /// </summary>
        public static void TrimCacheByOp(FHOperations fop, string path)
        {
            switch (fop)
            {
                case FHOperations.FHRemoteToLocalFile:
                case FHOperations.FHRemoteToLocalFolder:
                case FHOperations.FHDeleteLocalFile:
                case FHOperations.FHDeleteLocalFolder:
                case FHOperations.FHGetLocation:
                case FHOperations.FHGetUTC:
                case FHOperations.FHMetdata:
                case FHOperations.FHWriteAcl:
                case FHOperations.FHDlgWriteAcl:
                case FHOperations.FHSearch:
                case FHOperations.FHRecoverDownloadInBits:
                    return;
                case FHOperations.FHListFolder:
                case FHOperations.FHDeleteRemoteFolder:
                case FHOperations.FHRemoteDeleteBucket:
                case FHOperations.FHMove:
                case FHOperations.FHConvertFolders:
                    TrimCacheRecursive(path);
                    return;
            }
            lock (store)
                store.Remove(path);
        }

        /// <summary>
        /// Trims the remote folder the finished order changed.
        /// </summary>
        public static void TrimCacheByOp(FHOperations fop, Order order)
        {
            TrimCacheByOp(fop, order.RemoteFolderChanged);
        }
    }
}
