/*
 * Pairs a folder-items source with a bUTC flag that each new store sets to false.
 */
using BaseFileSystem;
using AmazonFileSystem;

namespace Cache
{
    public class CacheStore
    {
        public IBaseFolderItems sfi;
        public bool bUTC;
        public CacheStore(IBaseFolderItems sfi)
        {
            this.sfi = sfi;
            bUTC = false;
        }
    }
}
