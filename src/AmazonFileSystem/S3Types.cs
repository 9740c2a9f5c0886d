namespace AmazonFileSystem
{
    /// <summary>
    /// How a bucket stores files. The first two values index S3TypePersist.StringS3Type.
    /// ZipMode is the settings' name for BackUpMode: a stored Mode of 0 reads back as ZipMode
    /// (AmazonS3Transfer.Options.cs) and is written back as 0. XS buckets get a name unique to the
    /// account when created (FileHandling.cs).
    /// </summary>
    public enum S3Type
    {
        BackUpMode = 0,
        PlainMode = 1,
        XS = 2,
        ZipMode = BackUpMode
    }

    /// <summary>
    /// The program that made a bucket; the order fits BucketApplicationPersist.StringBucketApplication.
    /// </summary>
    public enum BucketApplication
    {
        UnknownApplication,
        S3Fox,
        JungleDisk
    }

    /// <summary>
    /// What a new bucket or upload gets: canned ACL ("none" for no header), mode and location.
    /// </summary>
    public class S3Properties
    {
        public S3Properties()
        {
        }

        public S3Properties(S3Properties other)
        {
            Canned = other.Canned;
            Mode = other.Mode;
            Location = other.Location;
        }

        public string Canned { get; set; }
        public S3Type Mode { get; set; }
        public string Location { get; set; }
    }

    /// <summary>
    /// The top of S3: the list of buckets at "/$/".
    /// </summary>
    public class S3Root : BaseFileSystem.IBaseRoot
    {
        public string RootName
        {
            get { return "/$/"; }
        }

        public object RootObject
        {
            get { return RootName; }
        }
    }
}
