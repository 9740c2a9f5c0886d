using System;
using System.Collections;
using AmazonFileSystem;
using com.amazon.s3;
using Syncher;

namespace OptionsSpace
{
    /// <summary>
    /// The key and initial vector typed for one stream cipher (Options.CryptoPassIV).
    /// </summary>
    public class CryptoPassIVEntry
    {
        public string CryptoStreamInitialVector { get; set; } = "";
        public string CryptoStreamKeyPassword { get; set; } = "";
    }

    /// <summary>
    /// Connect and read/write timeouts in milliseconds of one kind of request.
    /// </summary>
    public class Timeouts
    {
        public int TimeOut { get; set; } = 100000;
        public int ReadWriteTimeout { get; set; } = 300000;
    }

    public class GlobalTimeouts
    {
        public int ResponseTimeout { get; set; } = 100000;
        public int RequeststreamTimeout { get; set; } = 300000;
    }

    /// <summary>
    /// The options of the running program. LoadOptions fills the stored ones from the user
    /// settings at start; the others live only while the program runs. Each starts with a usable
    /// value, so the program also works before LoadOptions.
    /// </summary>
    public static class Options
    {
        public static string AwsAccessKeyId { get; set; } = "";
        public static string AwsSecretAccessKey { get; set; } = "";
        public static string AwsSecretRC4Key { get; set; } = "";

        // The version parts of this build, from the assembly version.
        static readonly Version version = typeof(Options).Assembly.GetName().Version;
        public static string SissleVersionMajor { get; set; } = version.Major.ToString();
        public static string SissleVersionMinor { get; set; } = version.Minor.ToString();
        public static string SissleVersionBuild { get; set; } = version.Build.ToString();
        public static string SissleRevisionNumber { get; set; } = version.Revision.ToString();

        // Indexes into CryptoPassIV, one for each stream cipher; CryptoStreamEncryptionType
        // holds one of them.
        public const int intDes = 0;
        public const int intRc2 = 1;
        public const int intRij = 2;
        public const int intDes3 = 3;
        public static CryptoPassIVEntry[] CryptoPassIV { get; set; } =
            { new CryptoPassIVEntry(), new CryptoPassIVEntry(), new CryptoPassIVEntry(), new CryptoPassIVEntry() };
        public static int CryptoStreamEncryptionType { get; set; } = intRij;
        public static bool Encryption { get; set; }
        public static bool UseEncryption { get; set; }
        public static bool AllowCompression { get; set; }
        public static bool Plain { get; set; } = true;

        public static bool JustDoIt { get; set; }
        public static bool BatchMode { get; set; }
        public static bool FlatOperation { get; set; }
        public static bool DBForDisplay { get; set; }
        public static bool PipeToNSE { get; set; }
        public static bool LogErrors { get; set; } = true;
        public static bool LogOperation { get; set; }
        public static bool TransferResult { get; set; }
        public static bool TestBool { get; set; }
        public static bool TestAmazonS3OK { get; set; }
        public static string Answer { get; set; } = "";

        // Filters holds the regular expressions InitOpNoCheck makes of the filter text; IncOrExc
        // true keeps the names they match (Include), false drops them (Exclude).
        public static ArrayList Filters { get; set; } = new ArrayList();
        public static string FilterString { get; set; } = "";
        public static bool IncOrExc { get; set; } = true;

        public static SynchTypes SynchType { get; set; }
        public static bool InhibitLocalDeletesSynching { get; set; }
        public static bool InhibitRemoteDeletesSynching { get; set; }
        public static bool InhibitForceOverwriteLocalOld { get; set; }
        public static bool InhibitForceOverwriteRemoteOld { get; set; }
        public static bool EmptyFolderOp { get; set; }

        public static bool ShowDirectoryMkr { get; set; }
        public static bool TimeInUTC { get; set; }
        public static bool UseCacheItems { get; set; } = true;
        public static bool ItemsInLowerCase { get; set; }
        public static bool DeleteOldStyleFolderMkr { get; set; }
        public static bool Foreign { get; set; }
        public static bool StorePassInFile { get; set; }
        public static bool NagleOff { get; set; }
        public static bool SSL { get; set; }
        public static bool Md5HashFileCheck { get; set; }

        public static long ZipSmallFilesSize { get; set; }
        public static int FileMaxSizeGB { get; set; } = 5;
        public static int DownloadBufferSize { get; set; } = 65536;
        public static int UploadBufferSize { get; set; } = 65536;
        public static long SplitSize { get; set; } = 5242880;
        public static bool SplitDownload { get; set; }
        public static string SplitsFolder { get; set; } = "";

        public static int Repeats { get; set; } = 3;
        // Milliseconds to wait before a failed request is tried again.
        public static int RepeatTimeout { get; set; } = 1000;
        // The number of transfers run side by side; a field, because OptionDialogLoad clamps it
        // through ref.
        public static int balls = 4;
        public static int Balls
        {
            get { return balls; }
            set { balls = value; }
        }
        public static int DeleteBatchSize { get; set; } = 1000;

        public static GlobalTimeouts TheTimeouts { get; set; } = new GlobalTimeouts();
        public static Timeouts GuiTimeouts { get; set; } = new Timeouts { TimeOut = 30000, ReadWriteTimeout = 30000 };
        public static Timeouts DownloadSplitTimeouts { get; set; } = new Timeouts();
        public static Timeouts DownloadNormalTimeouts { get; set; } = new Timeouts();
        public static Timeouts UploadTimeouts { get; set; } = new Timeouts();

        public static S3Properties S3PropertiesGlobal { get; set; } =
            new S3Properties { Canned = "none", Mode = S3Type.PlainMode, Location = "US" };
        // Null while no access control list is stored to be written (ACLs button disabled).
        public static AccessControlList OptAccessControlList { get; set; }

        // Headers sent with every upload.
        public static string CacheControl { get; set; } = "";
        public static string ContentDisposition { get; set; } = "";
        public static string ContentEncoding { get; set; } = "";
        public static string ContentLanguage { get; set; } = "";
        public static string Expires { get; set; } = "";
        public static string HdrName1 { get; set; } = "";
        public static string HdrName2 { get; set; } = "";
        public static string HdrValue1 { get; set; } = "";
        public static string HdrValue2 { get; set; } = "";
        public static bool AnySpecialHeaderSet
        {
            get
            {
                foreach (string h in new string[] { CacheControl, ContentDisposition, ContentEncoding, ContentLanguage, Expires, HdrName1, HdrName2 })
                    if (!String.IsNullOrEmpty(h))
                        return true;
                return false;
            }
        }

        public static DateTime LastUpdateDate { get; set; }
        public static int ChkUpdateDays { get; set; } = 7;
        public static bool LicensingResetTrial { get; set; }
        public static bool OneOfRemoveMe { get; set; }
        public static bool OneOfRemoveMe2 { get; set; }
    }
}
