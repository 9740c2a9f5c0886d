using System;
using System.Collections;
using AmazonFileSystem;

namespace BaseFileSystem
{
    /// <summary>
    /// Makes the folder or item collection of the file system a path or item type belongs to.
    /// </summary>
    public static class ConstructFileSystem
    {
        /// <summary>
        /// An empty collection of the family given by an item's IntType (Util.Ut.Shell, S3 or DB).
        /// </summary>
        public static IBaseFolderItems ConstructFolderItems(int intType)
        {
            if (intType == Util.Ut.Shell)
                return new Shell32FileSystem.ShellFolderItems(new ArrayList());
            if (intType == Util.Ut.DB)
                return new DBFileSystem.DBFolderItems();
            return new BaseFolderItems();
        }

        /// <summary>
        /// A remote folder: read from the local database when the remote pane shows it, else from S3.
        /// </summary>
        public static IBaseFolder ConstructFolder(BucketAndKeyName bucketAndKey)
        {
            if (OptionsSpace.Options.DBForDisplay)
                return new DBFileSystem.DBFolder(bucketAndKey.NameS3);
            return new S3Folder(bucketAndKey);
        }
    }
}
