/*
 * Moves the application's settings between the persisted user settings
 * (Properties.Settings.Default) and the static Options store, runs the options dialog, and manages
 * the transfer-status window and the locking of the main form's controls. LoadOptions decrypts the
 * stored credentials and crypto secrets into Options. OptionDialogLoad copies Options into a
 * DlgOptionsForm and, when the user answers Yes, copies the values back. It then calls SaveOptions
 * to encrypt and persist them, LoadOptions to reload them, and SpreadSecrets to push the
 * credentials into AWSAuthConnection. The public UI methods can be called from any thread because
 * they re-invoke themselves on the form's thread through Invoke. When the form closes,
 * FormNowClosing saves the options before it stops the background work.
 */
using System;
using System.IO;
using System.Windows.Forms;

using ActiveLock3_5NET;
using DBSqlSpace;
using ExecuteWorkScheduleSpace;
using OptionsSpace;
using Syncher;
using ThreadCentralSpace;
using ThreadMessagesSpace;
using Util;
using WindowForms;


namespace S3Transfer.Forms
{
    public partial class AmazonS3Transfer : Form, IAST
    {
        /// <summary>
        /// Fills the static Options store from Properties.Settings.Default. A secret setting is
        /// passed to Decrypt only when its stored string is non-empty; an empty stored string
        /// becomes an empty option. For example, a settings file with no saved access ID loads
        /// AwsAccessKeyId as "" without calling Decrypt. Most other options are copied across
        /// unchanged, but a few are converted or forced to fixed values, as noted below.
        /// </summary>
        private void LoadOptions()
        {
            // Any exception here ends loading at the failing line. Options assigned after that
            // point keep whatever values they held before, and the error is shown.
            try
            {
                // These seven constants are the same ones that SaveOptions passes to Encrypt.
                // LoadOptions decrypts exactly the strings that SaveOptions encrypted, so changing
                // any of them in only one of the two methods makes the stored secrets unreadable.
                const string ppp = "<PASS_PHRASE>";

                const string ggg = "<KEY_PASSWORD>";

                const string hhh = "SHA1";

                const int iii = 2;

                const string lll = "<SALT>";

                const int kkk = 256;

                // Length is read without a null check, so a null stored value throws here and,
                // through the catch below, leaves every later option unassigned.
                Options.AwsAccessKeyId = (Properties.Settings.Default.AccessID.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.AccessID, ppp, ggg, hhh, iii, lll, kkk)
                    : "";

                // Same pattern as the access ID. The secret key is decrypted only when the stored
                // string is non-empty.
                Options.AwsSecretAccessKey = (Properties.Settings.Default.SecretKey.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.SecretKey, ppp, ggg, hhh, iii, lll, kkk)
                    : "";

                //modify key Des
                Options.CryptoPassIV[Options.intDes].CryptoStreamInitialVector = (Properties.Settings.Default.CryptoInitialVectorDes.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoInitialVectorDes, ppp, ggg, hhh, iii, lll, kkk)
                    : "";

                //Crypto KeyPassword Des
                Options.CryptoPassIV[Options.intDes].CryptoStreamKeyPassword = (Properties.Settings.Default.CryptoKeyPasswordDes.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoKeyPasswordDes, ppp, ggg, hhh, iii, lll, kkk)
                        : "";

                //modify key Rc2
                Options.CryptoPassIV[Options.intRc2].CryptoStreamInitialVector = (Properties.Settings.Default.CryptoInitialVectorRc2.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoInitialVectorRc2, ppp, ggg, hhh, iii, lll, kkk)
                    : "";

                //Crypto KeyPassword Rc2
                Options.CryptoPassIV[Options.intRc2].CryptoStreamKeyPassword = (Properties.Settings.Default.CryptoKeyPasswordRc2.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoKeyPasswordRc2, ppp, ggg, hhh, iii, lll, kkk)
                : "";

                //modify key Rij
                Options.CryptoPassIV[Options.intRij].CryptoStreamInitialVector = (Properties.Settings.Default.CryptoInitialVectorRij.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoInitialVectorRij, ppp, ggg, hhh, iii, lll, kkk)
                    : "";

                //Crypto KeyPassword Rij
                Options.CryptoPassIV[Options.intRij].CryptoStreamKeyPassword = (Properties.Settings.Default.CryptoKeyPasswordRij.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoKeyPasswordRij, ppp, ggg, hhh, iii, lll, kkk)
                : "";


                //modify key Des3
                Options.CryptoPassIV[Options.intDes3].CryptoStreamInitialVector = (Properties.Settings.Default.CryptoInitialVectorDes3.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoInitialVectorDes3, ppp, ggg, hhh, iii, lll, kkk)
                    : "";


                // Crypto KeyPassword Des3
                Options.CryptoPassIV[Options.intDes3].CryptoStreamKeyPassword = (Properties.Settings.Default.CryptoKeyPasswordDes3.Length != 0)
                    ? Encrypter.RijndaelSimple.Decrypt(Properties.Settings.Default.CryptoKeyPasswordDes3, ppp, ggg, hhh, iii, lll, kkk)
                       : "";


                //modify Encrypt Stream
                Options.CryptoStreamEncryptionType = Properties.Settings.Default.CryptoStreamEncryptionType;

                // AllowCompression is always false after loading, whatever the stored setting
                // holds. SaveOptions also writes false, so the setting never changes.
                Options.AllowCompression = false;
                Options.Plain = Properties.Settings.Default.Plain;
                Options.ShowDirectoryMkr = Properties.Settings.Default.ShowDirectoryMkr;
                Options.TimeInUTC = Properties.Settings.Default.TimeInUTC;
                Options.UseCacheItems = Properties.Settings.Default.UseCacheItems;
                Options.ZipSmallFilesSize = Properties.Settings.Default.ZipSmallFilesSize;
                // The stored integer becomes the sync enum through SynchCell.IntToSynchtype.
                // SaveOptions stores the value with a plain (int) cast, so this conversion must
                // stay the inverse of that cast for sync settings to round-trip.
                Options.SynchType = SynchCell.IntToSynchtype(Properties.Settings.Default.SynchType);
                Options.InhibitLocalDeletesSynching = Properties.Settings.Default.InhibitLocalDeletesSynching;
                Options.InhibitRemoteDeletesSynching = Properties.Settings.Default.InhibitRemoteDeletesSynching;
                Options.InhibitForceOverwriteLocalOld = Properties.Settings.Default.InhibitForceOverwriteLocalOld;
                Options.InhibitForceOverwriteRemoteOld = Properties.Settings.Default.InhibitForceOverwriteRemoteOld;
                int syn = Properties.Settings.Default.SynchType;
                Options.SynchType = SynchCell.IntToSynchtype(syn);
                Options.Encryption = Properties.Settings.Default.Encryption;
                Options.FileMaxSizeGB = Properties.Settings.Default.FileMaxSizeGB;
                Options.S3PropertiesGlobal.Canned = Properties.Settings.Default.Canned;
                // A stored Mode of 0 becomes ZipMode and any other integer becomes PlainMode.
                // SaveOptions writes (int)Mode back, so ZipMode survives a round trip only if its
                // enum value is 0.
                Options.S3PropertiesGlobal.Mode = Properties.Settings.Default.Mode == 0 ? AmazonFileSystem.S3Type.ZipMode : AmazonFileSystem.S3Type.PlainMode;
                // A null or empty stored location falls back to "US". For example, a blank
                // Location setting loads as "US", and the next SaveOptions call persists "US".
                Options.S3PropertiesGlobal.Location = String.IsNullOrEmpty(Properties.Settings.Default.Location) ? "US" : Properties.Settings.Default.Location;
                Options.Md5HashFileCheck = Properties.Settings.Default.Md5HashCheckFile;
                Options.Repeats = Properties.Settings.Default.Repeats;
                Options.RepeatTimeout = Properties.Settings.Default.RepeatTimeout;
                Options.DownloadBufferSize = Properties.Settings.Default.DownloadBufferSize;
                Options.UploadBufferSize = Properties.Settings.Default.UploadBufferSize;
                Options.SplitSize = Properties.Settings.Default.SplitSize;
                Options.SplitDownload = Properties.Settings.Default.SplitDownload;
          
                // Five timeout groups are filled separately: the general response and
                // request-stream timeouts, then one timeout pair each for the GUI, split
                // downloads, normal downloads and uploads. Each pair has its own setting names, so
                // one group can change without touching the others.
                Options.TheTimeouts.ResponseTimeout = Properties.Settings.Default.ResponseTimeout;
                Options.TheTimeouts.RequeststreamTimeout = Properties.Settings.Default.RequeststreamTimeout;
                // The GUI, download and upload groups each hold a TimeOut and a ReadWriteTimeout
                // value, loaded from two distinct settings.
                Options.GuiTimeouts.TimeOut = Properties.Settings.Default.GUITimeout;
                Options.GuiTimeouts.ReadWriteTimeout = Properties.Settings.Default.GUIReadWriteTimeout;
                Options.DownloadSplitTimeouts.TimeOut = Properties.Settings.Default.downloadSplitTimeout;
                Options.DownloadSplitTimeouts.ReadWriteTimeout = Properties.Settings.Default.downloadSplitReadWriteTimeout;
                Options.DownloadNormalTimeouts.TimeOut = Properties.Settings.Default.downloadNormalTimeout;
                Options.DownloadNormalTimeouts.ReadWriteTimeout = Properties.Settings.Default.downloadNormalReadWriteTimeout;
                Options.UploadTimeouts.TimeOut = Properties.Settings.Default.uploadTimeout;
                Options.UploadTimeouts.ReadWriteTimeout = Properties.Settings.Default.uploadReadWriteTimeout;

                // Balls is loaded without clamping. Only the dialog path in OptionDialogLoad
                // forces it into the range 1 to 1000.
                Options.Balls = Properties.Settings.Default.Balls;
                Options.DeleteOldStyleFolderMkr = Properties.Settings.Default.DeleteOldStyleFolderMkr;
                Options.Foreign = Properties.Settings.Default.Foreign;
                Options.StorePassInFile = Properties.Settings.Default.StorePassInFile;
                Options.NagleOff = Properties.Settings.Default.NagleOff;
                // DBForDisplay is reset to false on every load. It is not read from settings, and
                // SaveOptions does not write it.
                Options.DBForDisplay = false;
                Options.LogOperation = Properties.Settings.Default.LogOperations;
                // AwsSecretRC4Key is copied as stored. Unlike the two AWS keys, it does not pass
                // through Decrypt here or through Encrypt in SaveOptions.
                Options.AwsSecretRC4Key = Properties.Settings.Default.AwsSecretRC4Key;
                Options.CacheControl = Properties.Settings.Default.CacheControl;
                Options.ContentDisposition = Properties.Settings.Default.ContentDisposition;
                Options.ContentEncoding = Properties.Settings.Default.ContentEncoding;
                Options.ContentLanguage = Properties.Settings.Default.ContentLanguage;
                Options.Expires = Properties.Settings.Default.Expires;
                Options.SSL = Properties.Settings.Default.SSL;
                Options.ItemsInLowerCase = Properties.Settings.Default.ItemsInLowerCase;
                Options.EmptyFolderOp = Properties.Settings.Default.EmptyFolderOp;
                // LastUpdateDate and ChkUpdateDays are round-tripped through settings. The options
                // dialog edits ChkUpdateDays but never LastUpdateDate.
                Options.LastUpdateDate = Properties.Settings.Default.LastUpdateDate;
                Options.ChkUpdateDays = Properties.Settings.Default.ChkUpdateDays;
                Options.OneOfRemoveMe = Properties.Settings.Default.OneOfRemoveMe;
                Options.OneOfRemoveMe2 = Properties.Settings.Default.OneOfRemoveMe2;
                Options.DeleteBatchSize = Properties.Settings.Default.DeleteBatchSize;
                Options.PipeToNSE = Properties.Settings.Default.PipeToNSE;
            }
            catch (Exception ex)
            {
                // Only the exception message is shown. Loading is not retried, and the method
                // returns normally, so callers carry on with whatever Options now hold.
                MessageBox.Show(ex.Message, "Options Load Failure", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Writes the current Options back into Properties.Settings.Default, encrypting the
        /// credentials and crypto secrets, and then persists them with Save. Unlike LoadOptions,
        /// every secret is passed to Encrypt with no empty-string check. Any exception is discarded
        /// by the empty catch. Save is the last statement, so a failure partway leaves the earlier
        /// assignments in memory only and nothing is written to disk by this call.
        /// </summary>
        private void SaveOptions()
        {
            try
            {
                // These must match the constants in LoadOptions value for value, or the strings
                // written here cannot be decrypted on the next load.
                const string ppp = "<PASS_PHRASE>";
                const string ggg = "<KEY_PASSWORD>";
                const string hhh = "SHA1";
                const int iii = 2;
                const string lll = "<SALT>";
                const int kkk = 256;

                // The access ID and secret key are stored only in encrypted form. LoadOptions
                // reverses this with Decrypt using the same seven arguments.
                Properties.Settings.Default.AccessID =
                    Encrypter.RijndaelSimple.Encrypt(Options.AwsAccessKeyId, ppp, ggg, hhh, iii, lll, kkk);

                Properties.Settings.Default.SecretKey =
                    Encrypter.RijndaelSimple.Encrypt(Options.AwsSecretAccessKey, ppp, ggg, hhh, iii, lll, kkk);

                //modify key Des
                Properties.Settings.Default.CryptoInitialVectorDes =
                    Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intDes].CryptoStreamInitialVector, ppp, ggg, hhh, iii, lll, kkk);

                //Crypto KeyPassword Des
                Properties.Settings.Default.CryptoKeyPasswordDes =
                    Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intDes].CryptoStreamKeyPassword, ppp, ggg, hhh, iii, lll, kkk);

                //modify key Rc2
                Properties.Settings.Default.CryptoInitialVectorRc2 =
                   Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intRc2].CryptoStreamInitialVector, ppp, ggg, hhh, iii, lll, kkk);

                //Crypto KeyPassword Rc2
                Properties.Settings.Default.CryptoKeyPasswordRc2 =
                    Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intRc2].CryptoStreamKeyPassword, ppp, ggg, hhh, iii, lll, kkk);

                //modify key Rij
                Properties.Settings.Default.CryptoInitialVectorRij =
                    Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intRij].CryptoStreamInitialVector, ppp, ggg, hhh, iii, lll, kkk);

                //Crypto KeyPassword Rij
                Properties.Settings.Default.CryptoKeyPasswordRij =
                   Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intRij].CryptoStreamKeyPassword, ppp, ggg, hhh, iii, lll, kkk);

                //modify key Des3
                Properties.Settings.Default.CryptoInitialVectorDes3 =
                   Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intDes3].CryptoStreamInitialVector, ppp, ggg, hhh, iii, lll, kkk);

                // Crypto KeyPassword Des3
                Properties.Settings.Default.CryptoKeyPasswordDes3 =
                    Encrypter.RijndaelSimple.Encrypt(Options.CryptoPassIV[Options.intDes3].CryptoStreamKeyPassword, ppp, ggg, hhh, iii, lll, kkk);


                //modify Encrypt Stream
                    Properties.Settings.Default.CryptoStreamEncryptionType = Options.CryptoStreamEncryptionType;

                // Always persisted as false, matching the fixed value that LoadOptions assigns.
                Properties.Settings.Default.AllowCompression = false;
                Properties.Settings.Default.Plain = Options.Plain;

                Properties.Settings.Default.ShowDirectoryMkr = Options.ShowDirectoryMkr;
                Properties.Settings.Default.TimeInUTC = Options.TimeInUTC;
                Properties.Settings.Default.UseCacheItems = Options.UseCacheItems;
                Properties.Settings.Default.ZipSmallFilesSize = Options.ZipSmallFilesSize;
                // The enum is stored with a plain integer cast. LoadOptions turns it back with
                // SynchCell.IntToSynchtype.
                Properties.Settings.Default.SynchType = (int)Options.SynchType;
                Properties.Settings.Default.InhibitLocalDeletesSynching = Options.InhibitLocalDeletesSynching;
                Properties.Settings.Default.InhibitRemoteDeletesSynching = Options.InhibitRemoteDeletesSynching;
                Properties.Settings.Default.InhibitForceOverwriteLocalOld = Options.InhibitForceOverwriteLocalOld;
                Properties.Settings.Default.InhibitForceOverwriteRemoteOld = Options.InhibitForceOverwriteRemoteOld;

            
                Properties.Settings.Default.SynchType = (int)Options.SynchType;
                Properties.Settings.Default.Encryption = Options.Encryption;
                Properties.Settings.Default.FileMaxSizeGB = Options.FileMaxSizeGB;
                Properties.Settings.Default.Canned = Options.S3PropertiesGlobal.Canned;
                // The integer written here is what LoadOptions tests against 0 to choose between
                // ZipMode and PlainMode.
                Properties.Settings.Default.Mode = (int)Options.S3PropertiesGlobal.Mode;
                // The location is stored as held. A blank value was already replaced by "US" when
                // the options were loaded.
                Properties.Settings.Default.Location = Options.S3PropertiesGlobal.Location;
                Properties.Settings.Default.Md5HashCheckFile = Options.Md5HashFileCheck;
                Properties.Settings.Default.Repeats = Options.Repeats;
                Properties.Settings.Default.RepeatTimeout = Options.RepeatTimeout;
                Properties.Settings.Default.DownloadBufferSize = Options.DownloadBufferSize;
                Properties.Settings.Default.UploadBufferSize = Options.UploadBufferSize;
                Properties.Settings.Default.SplitSize = Options.SplitSize;
                Properties.Settings.Default.SplitDownload = Options.SplitDownload;
           

                // The timeout groups are written back pair by pair, under the same setting names
                // that LoadOptions reads.
                Properties.Settings.Default.ResponseTimeout = Options.TheTimeouts.ResponseTimeout;
                Properties.Settings.Default.RequeststreamTimeout = Options.TheTimeouts.RequeststreamTimeout;

                Properties.Settings.Default.GUITimeout = Options.GuiTimeouts.TimeOut;
                Properties.Settings.Default.GUIReadWriteTimeout = Options.GuiTimeouts.ReadWriteTimeout;

                Properties.Settings.Default.downloadSplitTimeout = Options.DownloadSplitTimeouts.TimeOut;
                Properties.Settings.Default.downloadSplitReadWriteTimeout = Options.DownloadSplitTimeouts.ReadWriteTimeout;

                Properties.Settings.Default.downloadNormalTimeout = Options.DownloadNormalTimeouts.TimeOut;
                Properties.Settings.Default.downloadNormalReadWriteTimeout = Options.DownloadNormalTimeouts.ReadWriteTimeout;

                Properties.Settings.Default.uploadTimeout = Options.UploadTimeouts.TimeOut;
                Properties.Settings.Default.uploadReadWriteTimeout = Options.UploadTimeouts.ReadWriteTimeout;


                // The remaining plain options follow, in the same one-to-one mapping as the load
                // side.
                Properties.Settings.Default.Balls = Options.Balls;
                Properties.Settings.Default.DeleteOldStyleFolderMkr = Options.DeleteOldStyleFolderMkr;
                Properties.Settings.Default.Foreign = Options.Foreign;
                Properties.Settings.Default.StorePassInFile = Options.StorePassInFile;
                Properties.Settings.Default.NagleOff = Options.NagleOff;
                Properties.Settings.Default.LogOperations = Options.LogOperation;
                Properties.Settings.Default.AwsSecretRC4Key = Options.AwsSecretRC4Key;
                Properties.Settings.Default.CacheControl = Options.CacheControl;
                Properties.Settings.Default.ContentDisposition = Options.ContentDisposition;
                Properties.Settings.Default.ContentEncoding = Options.ContentEncoding;
                Properties.Settings.Default.ContentLanguage = Options.ContentLanguage;
                Properties.Settings.Default.Expires = Options.Expires;
                Properties.Settings.Default.SSL = Options.SSL;
                Properties.Settings.Default.ItemsInLowerCase = Options.ItemsInLowerCase;
                Properties.Settings.Default.EmptyFolderOp = Options.EmptyFolderOp;
                Properties.Settings.Default.LastUpdateDate = Options.LastUpdateDate;
                Properties.Settings.Default.ChkUpdateDays = Options.ChkUpdateDays;
                Properties.Settings.Default.OneOfRemoveMe = Options.OneOfRemoveMe;
                Properties.Settings.Default.OneOfRemoveMe2 = Options.OneOfRemoveMe2;
                Properties.Settings.Default.DeleteBatchSize = Options.DeleteBatchSize;
                Properties.Settings.Default.PipeToNSE = Options.PipeToNSE;
                // Writes everything assigned above to the user settings store. It runs only if
                // every earlier line succeeded.
                Properties.Settings.Default.Save();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Form load handler. It runs the options dialog, and only when new options were accepted
        /// and stored does it reinitialise the remote file system and reset the remote folder box.
        /// A cancelled or failed dialog leaves both untouched.
        /// </summary>
        private void OptionDialog_Load(object sender, EventArgs e)
        {
            if (OptionDialogLoad())
            {
                // Runs after OptionDialogLoad has already called SpreadSecrets, so the AWS
                // connection holds the new credentials by this point.
                s3RemoteFileSystem.Initialize();
                // Resets the remote folder text box to a fixed starting path after
                // reinitialisation.
                remoteFolderTextBox.Text = "/$/";
            }
        }

        /// <summary>
        /// Shows the options dialog and returns true only when the user answers Yes, the crypto
        /// check passes (when encryption is on) and every value is copied, saved and reloaded. It
        /// returns false when the dialog closes any other way, or when copying throws and the
        /// stored options are restored.
        /// </summary>
        private Boolean OptionDialogLoad()
        {
            Info("");

            // A fresh dialog is created on each call and filled from the current Options before it
            // is shown.
            DlgOptionsForm Options1 = new DlgOptionsForm();

            Options1.AccessID = OptionsSpace.Options.AwsAccessKeyId;
            Options1.SecretKey = OptionsSpace.Options.AwsSecretAccessKey;
            Options1.TimeInUTC = OptionsSpace.Options.TimeInUTC;
            Options1.UseCacheItems = OptionsSpace.Options.UseCacheItems;
            Options1.ZipSmallFilesSize = OptionsSpace.Options.ZipSmallFilesSize;
            Options1.InhibitLocalDeletesSynching = OptionsSpace.Options.InhibitLocalDeletesSynching;
            Options1.InhibitRemoteDeletesSynching = OptionsSpace.Options.InhibitRemoteDeletesSynching;
            Options1.InhibitForceOverwriteLocalOld = OptionsSpace.Options.InhibitForceOverwriteLocalOld;
            Options1.InhibitForceOverwriteRemoteOld = OptionsSpace.Options.InhibitForceOverwriteRemoteOld;
            Options1.SynchType = OptionsSpace.Options.SynchType;
            Options1.Encryption = OptionsSpace.Options.Encryption;
            Options1.FileMaxSizeGB = OptionsSpace.Options.FileMaxSizeGB;
            Options1.Canned = OptionsSpace.Options.S3PropertiesGlobal.Canned;
            Options1.Mode = OptionsSpace.Options.S3PropertiesGlobal.Mode;
            Options1.LocationS3 = OptionsSpace.Options.S3PropertiesGlobal.Location;
            Options1.Repeats = OptionsSpace.Options.Repeats;
            Options1.RepeatTimeout = OptionsSpace.Options.RepeatTimeout;
            Options1.DownloadBufferSize = OptionsSpace.Options.DownloadBufferSize;
            Options1.UploadBufferSize = OptionsSpace.Options.UploadBufferSize;
            Options1.SplitSize = OptionsSpace.Options.SplitSize;
            Options1.Md5HashFileCheck = OptionsSpace.Options.Md5HashFileCheck;
            Options1.GuiReadWriteTimeout = OptionsSpace.Options.GuiTimeouts.ReadWriteTimeout;
            Options1.GuiTimeout = OptionsSpace.Options.GuiTimeouts.TimeOut;
            Options1.DownloadNormalReadWriteTimeout = OptionsSpace.Options.DownloadNormalTimeouts.ReadWriteTimeout;
            Options1.DownloadNormalTimeout = OptionsSpace.Options.DownloadNormalTimeouts.TimeOut;
            Options1.DownloadSplitReadWriteTimeout = OptionsSpace.Options.DownloadSplitTimeouts.ReadWriteTimeout;
            Options1.DownloadSplitTimeout = OptionsSpace.Options.DownloadSplitTimeouts.TimeOut;
            Options1.UploadReadWriteTimeout = OptionsSpace.Options.UploadTimeouts.ReadWriteTimeout;
            Options1.UploadTimeout = OptionsSpace.Options.UploadTimeouts.TimeOut;
            Options1.Balls = OptionsSpace.Options.Balls;
            Options1.DeleteOldStyleFolderMkr = OptionsSpace.Options.DeleteOldStyleFolderMkr;
            // The key password and initial vector shown are the ones for the selected encryption
            // type, which serves as the index into CryptoPassIV. For example, if
            // CryptoStreamEncryptionType equals Options.intRc2, the Rc2 pair is shown.
            Options1.CryptoStreamKeyPassword = OptionsSpace.Options.CryptoPassIV[OptionsSpace.Options.CryptoStreamEncryptionType].CryptoStreamKeyPassword;
            Options1.CryptoStreamInitialiaseVector = OptionsSpace.Options.CryptoPassIV[OptionsSpace.Options.CryptoStreamEncryptionType].CryptoStreamInitialVector;
            Options1.CryptoStreamEncryptionType = OptionsSpace.Options.CryptoStreamEncryptionType;
            // The whole CryptoPassIV collection is also handed to the dialog, and the accept path
            // takes the dialog's collection back. This keeps the pairs for all encryption types,
            // not just the selected one.
            Options1.CryptoPassIV = OptionsSpace.Options.CryptoPassIV;
            Options1.Foreign = OptionsSpace.Options.Foreign;
            Options1.StorePassInFile = OptionsSpace.Options.StorePassInFile;
            Options1.NagleOff = OptionsSpace.Options.NagleOff;
            // The stored AwsSecretRC4Key is presented to the dialog as OldSecretPassword and read
            // back from that same property.
            Options1.OldSecretPassword = OptionsSpace.Options.AwsSecretRC4Key;
            Options1.SSL = OptionsSpace.Options.SSL;
            Options1.ItemsInLowerCase = OptionsSpace.Options.ItemsInLowerCase;
            Options1.EmptyFolderOp = OptionsSpace.Options.EmptyFolderOp;
            Options1.ShowDirectoryMkr = OptionsSpace.Options.ShowDirectoryMkr;
            Options1.ResponseTimeout = OptionsSpace.Options.TheTimeouts.ResponseTimeout;
            Options1.RequeststreamTimeout = OptionsSpace.Options.TheTimeouts.RequeststreamTimeout;
            Options1.ChkUpdateDays = OptionsSpace.Options.ChkUpdateDays;
            Options1.PipeToNSE = OptionsSpace.Options.PipeToNSE;

            // The same form instance is shown again on each pass. A Yes answer either reopens it
            // (bad crypto parameters) or returns from inside the loop, and any other dialog result
            // ends the loop.
            while (Options1.ShowDialog() == DialogResult.Yes)
            {

                try
                {
                    // The crypto parameters are checked only when encryption is enabled.
                    // Ut.CheckOutCrypto receives the selected type together with that type's
                    // initial vector and key password from the dialog's collection.
                    if (Options1.Encryption)
                    {
                        if (!Ut.CheckOutCrypto(Options1.CryptoStreamEncryptionType, Options1.CryptoPassIV[Options1.CryptoStreamEncryptionType].CryptoStreamInitialVector,
                            Options1.CryptoPassIV[Options1.CryptoStreamEncryptionType].CryptoStreamKeyPassword))
                        {
                            MessageBox.Show("Faulty Crypto Parameters. Please correct", "Crypto Fault", MessageBoxButtons.OK);
                            // Reopens the dialog before any option has been copied, so Options
                            // still hold their previous values.
                            continue;
                        }
                    }

                    // The encryption type and the whole pass/IV collection are taken from the
                    // dialog together, so the type stays a valid index into the collection.
                    OptionsSpace.Options.CryptoStreamEncryptionType = Options1.CryptoStreamEncryptionType;
                    OptionsSpace.Options.CryptoPassIV = Options1.CryptoPassIV;

                    OptionsSpace.Options.AwsAccessKeyId = Options1.AccessID;
                    OptionsSpace.Options.AwsSecretAccessKey = Options1.SecretKey;
                    OptionsSpace.Options.TimeInUTC = Options1.TimeInUTC;
                    OptionsSpace.Options.UseCacheItems = Options1.UseCacheItems;
                    OptionsSpace.Options.ZipSmallFilesSize = Options1.ZipSmallFilesSize;
                    OptionsSpace.Options.InhibitLocalDeletesSynching = Options1.InhibitLocalDeletesSynching;
                    OptionsSpace.Options.InhibitRemoteDeletesSynching = Options1.InhibitRemoteDeletesSynching;
                    OptionsSpace.Options.InhibitForceOverwriteLocalOld = Options1.InhibitForceOverwriteLocalOld;
                    OptionsSpace.Options.InhibitForceOverwriteRemoteOld = Options1.InhibitForceOverwriteRemoteOld;
                    OptionsSpace.Options.SynchType = Options1.SynchType;
                    OptionsSpace.Options.Encryption = Options1.Encryption;
                    OptionsSpace.Options.FileMaxSizeGB = Options1.FileMaxSizeGB;
                    OptionsSpace.Options.S3PropertiesGlobal.Canned = Options1.Canned;
                    // Mode is always set to PlainMode here, whatever the dialog holds, and Plain
                    // is forced to true a few lines below.
                    OptionsSpace.Options.S3PropertiesGlobal.Mode = AmazonFileSystem.S3Type.PlainMode;
                    OptionsSpace.Options.S3PropertiesGlobal.Location = Options1.LocationS3;

                    OptionsSpace.Options.Repeats = Options1.Repeats;
                    OptionsSpace.Options.RepeatTimeout = Options1.RepeatTimeout;
                    OptionsSpace.Options.Md5HashFileCheck = Options1.Md5HashFileCheck;
                    // Forced to true on every accepted dialog, independent of any dialog field.
                    OptionsSpace.Options.Plain = true;
                    OptionsSpace.Options.DownloadBufferSize = Options1.DownloadBufferSize;
                    OptionsSpace.Options.UploadBufferSize = Options1.UploadBufferSize;
                    OptionsSpace.Options.SplitSize = Options1.SplitSize;
                    OptionsSpace.Options.GuiTimeouts.ReadWriteTimeout = Options1.GuiReadWriteTimeout;
                    OptionsSpace.Options.GuiTimeouts.TimeOut = Options1.GuiTimeout;
                    OptionsSpace.Options.DownloadNormalTimeouts.ReadWriteTimeout = Options1.DownloadNormalReadWriteTimeout;
                    OptionsSpace.Options.DownloadNormalTimeouts.TimeOut = Options1.DownloadNormalTimeout;
                    OptionsSpace.Options.DownloadSplitTimeouts.ReadWriteTimeout = Options1.DownloadSplitReadWriteTimeout;
                    OptionsSpace.Options.DownloadSplitTimeouts.TimeOut = Options1.DownloadSplitTimeout;
                    OptionsSpace.Options.UploadTimeouts.ReadWriteTimeout = Options1.UploadReadWriteTimeout;
                    OptionsSpace.Options.UploadTimeouts.TimeOut = Options1.UploadTimeout;
                    OptionsSpace.Options.Balls = Options1.Balls;

                    // Balls is assigned through its property and then clamped through the balls
                    // field, because C# cannot pass a property by ref. For example, an entry of 0
                    // becomes 1 and an entry of 5000 becomes 1000.
                    RangeCheck(ref OptionsSpace.Options.balls, 1, 1000);

                    OptionsSpace.Options.DeleteOldStyleFolderMkr = Options1.DeleteOldStyleFolderMkr;

                    OptionsSpace.Options.Foreign = Options1.Foreign;
                    OptionsSpace.Options.StorePassInFile = Options1.StorePassInFile;
                    OptionsSpace.Options.NagleOff = Options1.NagleOff;
                    OptionsSpace.Options.AwsSecretRC4Key = Options1.OldSecretPassword;

                    OptionsSpace.Options.SSL = Options1.SSL;

                    OptionsSpace.Options.ItemsInLowerCase = Options1.ItemsInLowerCase;
                    OptionsSpace.Options.EmptyFolderOp = Options1.EmptyFolderOp;
                    OptionsSpace.Options.ShowDirectoryMkr = Options1.ShowDirectoryMkr;
                    OptionsSpace.Options.TheTimeouts.ResponseTimeout = Options1.ResponseTimeout;
                    OptionsSpace.Options.TheTimeouts.RequeststreamTimeout = Options1.RequeststreamTimeout;

                    // This flag is not set anywhere in this method. When it is already true,
                    // ActiveLockAccess is called once during this accept.
                    if (OptionsSpace.Options.LicensingResetTrial == true)
                    {
                        // special, use activelock object to  reset trial
                        ActiveLockAccess();
                     }

                    // The flag is cleared after every accept, so a trial reset runs at most once
                    // per request.
                    OptionsSpace.Options.LicensingResetTrial = false;
                    OptionsSpace.Options.ChkUpdateDays = Options1.ChkUpdateDays;
                    OptionsSpace.Options.PipeToNSE = Options1.PipeToNSE;
                }
                catch (Exception ee)
                {
                   string mee= ee.Message;

                    // Warns the user that the stored options will be restored after copying the
                    // dialog values threw partway through.
                    MessageBox.Show("You entered some nasty input text. I am reverting to stored options. Try again ! Carefully !!",
                        "Illegal Input", MessageBoxButtons.OK);

                    //to return to stored settings
                    LoadOptions();
                    // The preceding LoadOptions overwrites the partly copied dialog values with
                    // the stored ones. They are then saved again, reloaded and pushed to the AWS
                    // connection, and returning false stops the caller from reinitialising the
                    // remote file system.
                    SaveOptions();
                    Properties.Settings.Default.Save();
                    LoadOptions();
                    SpreadSecrets();
                    return false;

                }

           

                // On the accept path the new options are persisted first and then reloaded.
                // Options therefore hold exactly what came back through encryption and settings,
                // for example "US" in place of a blank location.
                SaveOptions();
                Properties.Settings.Default.Save();
                // Reloading also reapplies the conversions in LoadOptions, such as the Mode
                // mapping and the fixed AllowCompression value.
                LoadOptions();
                // Copies the accepted credentials into AWSAuthConnection before returning true, so
                // the caller's Initialize uses them.
                SpreadSecrets();
                return true;
            }

        
          
            // Reached when the dialog closes without Yes. Options and the stored settings are left
            // as they were.
            return false;

        }

        /// <summary>
        /// Clamps val in place to the range from low to high. The lower bound is applied first, so
        /// if low exceeds high the result is high. For example, val 5 with low 10 and high 3
        /// becomes 10 and then 3.
        /// </summary>
        private void RangeCheck(ref int val, int low, int high)
        {
            if (val < low) 
                val = low;
            if (val > high)
                val = high;

        }
    
        private delegate void TransferStatus_LoadDelegate(Operations op);
        /// <summary>
        /// Prepares the main form for a transfer. When called off the UI thread, it re-invokes
        /// itself through Invoke, which blocks the caller until the UI-thread call finishes. It
        /// then clears TransferStatusInfo, disables the controls, and creates and shows a
        /// TransferStatus window for the operation, unless Options.JustDoIt is set.
        /// </summary>
        public void TransferStatus_Load(Operations op)
        {
            if (this.InvokeRequired == true)
            {
                TransferStatus_LoadDelegate x = new TransferStatus_LoadDelegate(TransferStatus_Load);
                this.Invoke(x, new object[] { op });
                x -= new TransferStatus_LoadDelegate(TransferStatus_Load);
                x = null;
                return;
            }

            TransferStatusInfo.ClearAll();
           
            // A false argument disables the controls; LockControls enables them only when passed
            // true.
            LockControls(false);


            // With JustDoIt set, no status window is created or shown, and tranny keeps whatever
            // it held before.
            if (!Options.JustDoIt) 
                tranny = new TransferStatus(this, op,tc);
            if (!Options.JustDoIt) 
                tranny.Show();

            
        }

        private delegate void TransferStatus_CloseDelegate();
        /// <summary>
        /// Closes and disposes the transfer-status window on the UI thread, marshalling there
        /// through Invoke when needed. Every exception is discarded, and tranny is set to null, so
        /// calling this again when no window is open does nothing.
        /// </summary>
        public void TransferStatus_Close()
        {
            
            if (this.InvokeRequired == true)
            {
                TransferStatus_CloseDelegate x = new TransferStatus_CloseDelegate(TransferStatus_Close);
                this.Invoke(x);
                x-= new TransferStatus_CloseDelegate(TransferStatus_Close);
                x = null;
                return;
            }

            try
            {
                if (tranny != null)
                {
                    // The window is marked as finished cleanly before TransferClose runs.
                    tranny.bFinishedCleanly = true;

                    try
                    {
                        // TransferClose is called only when the window's handle exists. A failure
                        // inside it is discarded, so Dispose still runs.
                        if (tranny.IsHandleCreated)
                            { tranny.TransferClose(); }
                    }
                    catch
                    {
                    }
                    
                    // The window is disposed whether or not TransferClose ran, and the reference
                    // is cleared so later calls skip this block.
                    tranny.Dispose();
                    tranny = null;

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the current credentials from Options into the static fields of AWSAuthConnection.
        /// It has to run after any change to the credentials in Options; OptionDialogLoad calls it
        /// after every save and reload.
        /// </summary>
        public void SpreadSecrets()
        {
            com.amazon.s3.AWSAuthConnection.AwsAccessKeyId = OptionsSpace.Options.AwsAccessKeyId;
            com.amazon.s3.AWSAuthConnection.AwsSecretAccessKey = OptionsSpace.Options.AwsSecretAccessKey;

        }

        private delegate void LockControlsDelegate(Boolean locks);
        
        /// <summary>
        /// Marshals onto the UI thread through Invoke when needed and then calls
        /// LockControlsExceptFileListView. A true argument enables the controls and false disables
        /// them.
        /// </summary>
        public void LockControls(Boolean locks)
        {

            if (this.InvokeRequired == true)
            {
                LockControlsDelegate x = new LockControlsDelegate(LockControls);
                this.Invoke(x, new object[] { locks });
                x-=new LockControlsDelegate(LockControls);
                x = null;
                return;
            }
            LockControlsExceptFileListView(locks);
        }
        private delegate void LockControlsExceptFileListViewDelegate(Boolean locks); 

        /// <summary>
        /// Enables (true) or disables (false) the form's panels, the DBS3 button and the Options,
        /// View and ACL menus. It also sets the disable flags of the pipe server, both file systems
        /// and controlsLocked to the opposite value, so all of them agree with the visible state.
        /// </summary>
        public void LockControlsExceptFileListView(Boolean locks)
        {

            if (this.InvokeRequired == true)
            {
                LockControlsExceptFileListViewDelegate x = new LockControlsExceptFileListViewDelegate(LockControlsExceptFileListView);
                this.Invoke(x, new object[] { locks });
                x -= new LockControlsExceptFileListViewDelegate(LockControlsExceptFileListView);
                x = null;
                return;
            }

            // These four flags are the inverse of the argument. For example,
            // LockControlsExceptFileListView(false) sets each of them to true.
            PipeServer.Server.calvotecDisabled = !locks;
            LocalFileSystem.DisableControl = !locks;
            s3RemoteFileSystem.DisableControl = !locks;
            controlsLocked = !locks;

            localFolderPanel.Enabled = locks;
            remoteFolderPanel.Enabled = locks;
     
            DBS3Btn.Enabled = locks;

            #region Disable Menu

            // Every Options menu entry except the one with text "Re&set" is switched. The
            // ampersand is the WinForms mnemonic marker, so this match depends on the exact menu
            // caption.
            foreach (ToolStripItem oMenu in optionsToolStripMenuItem.DropDownItems)
            {
                if (oMenu.Text != "Re&set")
                    oMenu.Enabled = locks;
            }

            foreach (ToolStripItem oMenu in viewToolStripMenuItem.DropDownItems)
            {
                oMenu.Enabled = locks;
            }

            foreach (ToolStripItem oMenu in aCLToolStripMenuItem.DropDownItems)
            {
                oMenu.Enabled = locks;
            }

            #endregion
            
          
            LocalPanel.Enabled = locks;
            S3RemotePanel.Enabled = locks;
            TransferCommandPanel.Enabled = locks;

 
            // The wait cursor is turned on when the controls are disabled and off when they are
            // enabled.
            Ut.WaitCurse(!locks);

 
        }

        /// <summary>
        /// Reports a failed remote operation, closes the status window and re-enables only the
        /// remote file system control. Nothing else that TransferStatus_Load disabled is touched
        /// here.
        /// </summary>
        public void RemoteOperationFailed()
        {
          
            Util.MyMessageBox.Show("Operation Stopped", "Remote Operation failed", MessageBoxButtons.OK);

            TransferStatus_Close();
                
      
            s3RemoteFileSystem.DisableControl = false;

        }

        /// <summary>
        /// Runs while the main form is closing. SaveOptions comes first so the settings are written
        /// even if a later shutdown step throws, because an exception skips the rest of the try
        /// block. The DB message receiver, the status window, Tc and centralThread are then shut
        /// down in that order, and any exception is discarded so closing continues.
        /// </summary>
        private void FormNowClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
               
                SaveOptions();
                DBMessageReciever.Close();
                TransferStatus_Close();
               
                Tc.Stop();
                centralThread.Abort();
          
            }
            catch
            {
            }
        }

        /// <summary>
        /// This menu item calls TestAdd before opening the same About dialog as the other About
        /// entry.
        /// </summary>
        private void aboutToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            TestAdd();
            aboutToolStripMenuItem_Click(sender, e);
                   
        }

        /// <summary>
        /// Delegates to About, which builds and shows the licensing About dialog.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About();
        }

        /// <summary>
        /// Builds a licensing About dialog around activeLock, fills it from the LicenseStrings
        /// values, and shows it modally. The method does not return until the user closes the
        /// dialog.
        /// </summary>
        private void About()
        {
            Info("");

            Licensing.AboutWithLicensing about = new Licensing.AboutWithLicensing(activeLock);

            about.InstallationCode = LicenseStrings.InstallationCode;

            about.UserInput = LicenseStrings.RegisteredUser;

            about.RegisteredDate = LicenseStrings.RegisteredDate;

            about.Status = LicenseStrings.LicenseStatus;

            about.ExpiryDate = LicenseStrings.Expiry;

            // The remaining and total trial days are copied from LicenseStrings into the dialog's
            // two trial fields.
            about.TrialRemainingDays = LicenseStrings.RemainingTriaDays;

            about.TrialTotalDays = LicenseStrings.TrialLength;

            about.ShowDialog();

        }

      
    }
}
