/*
 * Holds one listed bucket, folder or key: the BucketAndKeyName supplies Name and Path, and the
 * listing's date is stored twice, converted to UTC and to local time. GetFolder turns an item back
 * into an S3Folder to open.
 */
using System;
using BaseFileSystem;

namespace AmazonFileSystem
{
    /// <summary>
    /// A bucket, folder or key on S3, with the listing's date in UTC and in local time.
    /// </summary>
    public class S3FolderItem : IBaseFolderItem
    {
        BucketAndKeyName fullName;
        bool directory;
        DateTime modifyDate;
        DateTime modifyDateUtc;
        long size;

        public S3FolderItem(BucketAndKeyName fullName, DateTime lastModified, bool directory, long size, string etag)
        {
            this.fullName = fullName;
            // The conversions follow the date's Kind: an Unspecified date is taken as local by
            // ToUniversalTime and as UTC by ToLocalTime.
            modifyDateUtc = lastModified.ToUniversalTime();
            modifyDate = lastModified.ToLocalTime();
            this.directory = directory;
            this.size = size;
        }

        /// <summary>
        /// A folder opens itself; a file gives the folder holding it.
        /// </summary>
        public IBaseFolder GetFolder
        {
            get
            {
                // Passing this item makes the opened folder's FolderItem return it, with its
                // listed date, instead of a dateless one.
                if (directory)
                    return new S3Folder(fullName, this);
                // For "/$/b/x/f.txt" this opens "/$/b/x/".
                return new S3Folder(fullName.Parent);
            }
        }

        public int IntType
        {
            get { return Util.Ut.S3; }
        }

        public bool IsFileSystem
        {
            get { return true; }
        }

        public bool IsFolder
        {
            get { return directory; }
        }

        public DateTime ModifyDate
        {
            get { return modifyDate; }
            set { modifyDate = value; }
        }

        public DateTime ModifyDateUtc
        {
            get { return modifyDateUtc; }
            set { modifyDateUtc = value; }
        }

        public string Name
        {
            get { return fullName.FileName; }
        }

        public string Path
        {
            get { return fullName.NameS3; }
        }

        public long Size
        {
            get { return size; }
        }

        public string Type
        {
            get { return directory ? "S3Folder" : "S3File"; }
        }
    }
}
