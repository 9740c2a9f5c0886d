/*
 * Holds every user-scoped option of the program as a typed property over ApplicationSettingsBase's
 * string-keyed indexer, with each default given in a DefaultSettingValue attribute. One shared
 * instance, built once in a static field, is reached through Default. Save copies each value onto
 * itself before the base save, so the full set of settings reaches the provider on every save.
 * Callers read and assign the properties as they like, and nothing is written out until Save runs.
 */
using System;
using System.Configuration;

namespace S3Transfer.Properties
{
    /// <summary>
    /// The user settings of the program, kept per user by the .NET settings provider
    /// (user.config); Save() writes them. LoadOptions/SaveOptions copy them to and from
    /// OptionsSpace.Options, with the credentials and crypto keys encrypted. S3Host/S3Port and
    /// CloudFrontHost/CloudFrontPort say where the connections go (port 0: the scheme's default).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// The static initializer runs once, so every caller of Default, on any thread, shares this
        /// one object. The cast back to Settings depends on Synchronized returning the instance it
        /// was given. That instance is marked so that reads and writes through the indexer take a
        /// lock.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// This is the only instance the program hands out. Assigning a property here changes the
        /// value in memory only, and Save must follow for the change to persist.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Every setting is assigned its own value first: Mono's provider otherwise writes the
        /// settings not set in this run as empty, and they read back empty or zero.
        /// </summary>
        public override void Save()
        {
            // Reading this[p.Name] first makes the provider load the stored value, or fall back to
            // the attribute default. Writing the value back flags the setting as changed. Without
            // this loop, settings never touched in the current run would not count as changed.
            foreach (SettingsProperty p in Properties)
                this[p.Name] = this[p.Name];
            // Runs only after every property has been reassigned, and hands the whole set to the
            // provider.
            base.Save();
        }

        /// <summary>
        /// Each indexer key must match its property's name exactly, because ApplicationSettingsBase
        /// names each setting after its property. A mismatch throws on first access. Renaming a
        /// property leaves the value saved under the old name unread, and the setting falls back to
        /// its default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AccessID { get { return (string)this["AccessID"]; } set { this["AccessID"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string SecretKey { get { return (string)this["SecretKey"]; } set { this["SecretKey"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string AwsSecretRC4Key { get { return (string)this["AwsSecretRC4Key"]; } set { this["AwsSecretRC4Key"] = value; } }
        /// <summary>
        /// Each of the four suffixes, Des, Des3, Rc2 and Rij, has its own initial-vector setting
        /// here and a matching key-password setting below. All eight start empty, so they hold
        /// nothing until a value is assigned and saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoInitialVectorDes { get { return (string)this["CryptoInitialVectorDes"]; } set { this["CryptoInitialVectorDes"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoInitialVectorDes3 { get { return (string)this["CryptoInitialVectorDes3"]; } set { this["CryptoInitialVectorDes3"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoInitialVectorRc2 { get { return (string)this["CryptoInitialVectorRc2"]; } set { this["CryptoInitialVectorRc2"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoInitialVectorRij { get { return (string)this["CryptoInitialVectorRij"]; } set { this["CryptoInitialVectorRij"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoKeyPasswordDes { get { return (string)this["CryptoKeyPasswordDes"]; } set { this["CryptoKeyPasswordDes"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoKeyPasswordDes3 { get { return (string)this["CryptoKeyPasswordDes3"]; } set { this["CryptoKeyPasswordDes3"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoKeyPasswordRc2 { get { return (string)this["CryptoKeyPasswordRc2"]; } set { this["CryptoKeyPasswordRc2"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CryptoKeyPasswordRij { get { return (string)this["CryptoKeyPasswordRij"]; } set { this["CryptoKeyPasswordRij"] = value; } }
        /// <summary>
        /// Int settings are stored as given, with no range check in this class. Any value assigned
        /// here, including one that no reader expects, is saved and read back unchanged.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("2")]
        public int CryptoStreamEncryptionType { get { return (int)this["CryptoStreamEncryptionType"]; } set { this["CryptoStreamEncryptionType"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AllowCompression { get { return (bool)this["AllowCompression"]; } set { this["AllowCompression"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool Plain { get { return (bool)this["Plain"]; } set { this["Plain"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ShowDirectoryMkr { get { return (bool)this["ShowDirectoryMkr"]; } set { this["ShowDirectoryMkr"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TimeInUTC { get { return (bool)this["TimeInUTC"]; } set { this["TimeInUTC"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UseCacheItems { get { return (bool)this["UseCacheItems"]; } set { this["UseCacheItems"] = value; } }
        /// <summary>
        /// Declared as long, like SplitSize, so sizes above int.MaxValue fit. The indexer returns a
        /// boxed long, which the cast unboxes. The attribute string must parse as a number of this
        /// type.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public long ZipSmallFilesSize { get { return (long)this["ZipSmallFilesSize"]; } set { this["ZipSmallFilesSize"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SynchType { get { return (int)this["SynchType"]; } set { this["SynchType"] = value; } }
        /// <summary>
        /// All four Inhibit flags start False, and each is saved and read back on its own.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InhibitLocalDeletesSynching { get { return (bool)this["InhibitLocalDeletesSynching"]; } set { this["InhibitLocalDeletesSynching"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InhibitRemoteDeletesSynching { get { return (bool)this["InhibitRemoteDeletesSynching"]; } set { this["InhibitRemoteDeletesSynching"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InhibitForceOverwriteLocalOld { get { return (bool)this["InhibitForceOverwriteLocalOld"]; } set { this["InhibitForceOverwriteLocalOld"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool InhibitForceOverwriteRemoteOld { get { return (bool)this["InhibitForceOverwriteRemoteOld"]; } set { this["InhibitForceOverwriteRemoteOld"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Encryption { get { return (bool)this["Encryption"]; } set { this["Encryption"] = value; } }
        /// <summary>
        /// A whole-number count, so fractions of the unit cannot be stored, and the default is 5.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public int FileMaxSizeGB { get { return (int)this["FileMaxSizeGB"]; } set { this["FileMaxSizeGB"] = value; } }
        [UserScopedSetting, DefaultSettingValue("none")]
        public string Canned { get { return (string)this["Canned"]; } set { this["Canned"] = value; } }
        [UserScopedSetting, DefaultSettingValue("1")]
        public int Mode { get { return (int)this["Mode"]; } set { this["Mode"] = value; } }
        [UserScopedSetting, DefaultSettingValue("US")]
        public string Location { get { return (string)this["Location"]; } set { this["Location"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Md5HashCheckFile { get { return (bool)this["Md5HashCheckFile"]; } set { this["Md5HashCheckFile"] = value; } }
        [UserScopedSetting, DefaultSettingValue("3")]
        public int Repeats { get { return (int)this["Repeats"]; } set { this["Repeats"] = value; } }
        [UserScopedSetting, DefaultSettingValue("1000")]
        public int RepeatTimeout { get { return (int)this["RepeatTimeout"]; } set { this["RepeatTimeout"] = value; } }
        /// <summary>
        /// 65536 is 2 to the 16th. The upload and download buffers are separate settings with the
        /// same default, and each can be changed without affecting the other.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("65536")]
        public int DownloadBufferSize { get { return (int)this["DownloadBufferSize"]; } set { this["DownloadBufferSize"] = value; } }
        [UserScopedSetting, DefaultSettingValue("65536")]
        public int UploadBufferSize { get { return (int)this["UploadBufferSize"]; } set { this["UploadBufferSize"] = value; } }
        /// <summary>
        /// The default 5242880 equals 5 × 1048576, that is, 5 × 2 to the 20th. Because the setting
        /// is a long, split sizes above int.MaxValue can be stored.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5242880")]
        public long SplitSize { get { return (long)this["SplitSize"]; } set { this["SplitSize"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SplitDownload { get { return (bool)this["SplitDownload"]; } set { this["SplitDownload"] = value; } }
        /// <summary>
        /// Timeouts come in pairs: ResponseTimeout with RequeststreamTimeout, and each download or
        /// upload timeout with its ReadWrite partner. In every pair, the second value defaults to
        /// 300000, three times the first value's 100000.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100000")]
        public int ResponseTimeout { get { return (int)this["ResponseTimeout"]; } set { this["ResponseTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("300000")]
        public int RequeststreamTimeout { get { return (int)this["RequeststreamTimeout"]; } set { this["RequeststreamTimeout"] = value; } }
        /// <summary>
        /// Both GUI timeouts default to 30000, which is less than a third of the transfer timeouts'
        /// 100000. The numbers are kept as plain ints, and the readers decide the unit.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("30000")]
        public int GUITimeout { get { return (int)this["GUITimeout"]; } set { this["GUITimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("30000")]
        public int GUIReadWriteTimeout { get { return (int)this["GUIReadWriteTimeout"]; } set { this["GUIReadWriteTimeout"] = value; } }
        /// <summary>
        /// These properties start with a lowercase letter. Because the stored key is the property
        /// name, the names must stay exactly as written, or values saved under the old names are no
        /// longer read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100000")]
        public int downloadSplitTimeout { get { return (int)this["downloadSplitTimeout"]; } set { this["downloadSplitTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("300000")]
        public int downloadSplitReadWriteTimeout { get { return (int)this["downloadSplitReadWriteTimeout"]; } set { this["downloadSplitReadWriteTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("100000")]
        public int downloadNormalTimeout { get { return (int)this["downloadNormalTimeout"]; } set { this["downloadNormalTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("300000")]
        public int downloadNormalReadWriteTimeout { get { return (int)this["downloadNormalReadWriteTimeout"]; } set { this["downloadNormalReadWriteTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("100000")]
        public int uploadTimeout { get { return (int)this["uploadTimeout"]; } set { this["uploadTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("300000")]
        public int uploadReadWriteTimeout { get { return (int)this["uploadReadWriteTimeout"]; } set { this["uploadReadWriteTimeout"] = value; } }
        [UserScopedSetting, DefaultSettingValue("4")]
        public int Balls { get { return (int)this["Balls"]; } set { this["Balls"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DeleteOldStyleFolderMkr { get { return (bool)this["DeleteOldStyleFolderMkr"]; } set { this["DeleteOldStyleFolderMkr"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Foreign { get { return (bool)this["Foreign"]; } set { this["Foreign"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool StorePassInFile { get { return (bool)this["StorePassInFile"]; } set { this["StorePassInFile"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NagleOff { get { return (bool)this["NagleOff"]; } set { this["NagleOff"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LogOperations { get { return (bool)this["LogOperations"]; } set { this["LogOperations"] = value; } }
        /// <summary>
        /// These five strings default to empty. Each is saved exactly as typed, with no check of
        /// its format in this class.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CacheControl { get { return (string)this["CacheControl"]; } set { this["CacheControl"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ContentDisposition { get { return (string)this["ContentDisposition"]; } set { this["ContentDisposition"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ContentEncoding { get { return (string)this["ContentEncoding"]; } set { this["ContentEncoding"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ContentLanguage { get { return (string)this["ContentLanguage"]; } set { this["ContentLanguage"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string Expires { get { return (string)this["Expires"]; } set { this["Expires"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SSL { get { return (bool)this["SSL"]; } set { this["SSL"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ItemsInLowerCase { get { return (bool)this["ItemsInLowerCase"]; } set { this["ItemsInLowerCase"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EmptyFolderOp { get { return (bool)this["EmptyFolderOp"]; } set { this["EmptyFolderOp"] = value; } }
        /// <summary>
        /// The default string is turned into a DateTime by the settings infrastructure when the
        /// setting is first read. Any other default written here must likewise parse as a date.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("2000-01-01")]
        public DateTime LastUpdateDate { get { return (DateTime)this["LastUpdateDate"]; } set { this["LastUpdateDate"] = value; } }
        /// <summary>
        /// A day count kept next to LastUpdateDate, defaulting to 7. Nothing in this class ties the
        /// two together, so each one is saved on its own.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("7")]
        public int ChkUpdateDays { get { return (int)this["ChkUpdateDays"]; } set { this["ChkUpdateDays"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OneOfRemoveMe { get { return (bool)this["OneOfRemoveMe"]; } set { this["OneOfRemoveMe"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OneOfRemoveMe2 { get { return (bool)this["OneOfRemoveMe2"]; } set { this["OneOfRemoveMe2"] = value; } }
        /// <summary>
        /// Defaults to 1000. Like every int here, it can be set to zero or a negative number
        /// without any check.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1000")]
        public int DeleteBatchSize { get { return (int)this["DeleteBatchSize"]; } set { this["DeleteBatchSize"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PipeToNSE { get { return (bool)this["PipeToNSE"]; } set { this["PipeToNSE"] = value; } }
        /// <summary>
        /// Holds a host name only, with the default pointing at the public S3 endpoint. The port is
        /// a separate int setting.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("s3.amazonaws.com")]
        public string S3Host { get { return (string)this["S3Host"]; } set { this["S3Host"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int S3Port { get { return (int)this["S3Port"]; } set { this["S3Port"] = value; } }
        /// <summary>
        /// Paired with CloudFrontPort in the same way S3Host is paired with S3Port, and defaults to
        /// the public CloudFront endpoint.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("cloudfront.amazonaws.com")]
        public string CloudFrontHost { get { return (string)this["CloudFrontHost"]; } set { this["CloudFrontHost"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int CloudFrontPort { get { return (int)this["CloudFrontPort"]; } set { this["CloudFrontPort"] = value; } }
    }
}
