/*
 * Builds the Options dialog entirely in code. Each Add helper creates a control, places it with
 * its label through AddRow and returns it to a field, and one property per setting reads or writes
 * that control. The cipher key and vector are held per cipher in a private copy of CryptoPassIV:
 * the two boxes show the entry of the selected cipher, and switching cipher first saves the boxes
 * into the entry being left. Of Options itself, only TestAmazonS3OK is written here.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using AmazonFileSystem;
using OptionsSpace;
using Syncher;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The Options dialog. OK ends it with DialogResult.Yes (what OptionDialogLoad takes as
    /// acceptance); "Test Access" lists the buckets with the entered key pair and sets
    /// Options.TestAmazonS3OK when that works.
    /// </summary>
    public class DlgOptionsForm : Form
    {
        /// <summary>
        /// Top of the next row; AddRow resets it to 12 when the first column fills.
        /// </summary>
        int y = 12;
        TextBox accessID, secretKey, locationS3, cryptoKey, cryptoIV, oldSecret;
        CheckBox timeInUTC, useCache, inhLocalDel, inhRemoteDel, inhLocalOld, inhRemoteOld, encryption,
            md5, deleteOldMkr, foreign, storePass, nagleOff, ssl, lowerCase, emptyFolderOp, showDirMkr, pipeToNSE;
        NumericUpDown zipSmall, fileMaxGB, repeats, repeatTimeout, downloadBuffer, uploadBuffer, splitSize,
            guiRW, gui, dnRW, dn, dsRW, ds, upRW, up, balls, responseTimeout, requestTimeout, chkUpdateDays;
        ComboBox synchType, canned, mode, cipher;
        CryptoPassIVEntry[] cryptoPassIV;
        /// <summary>
        /// Index into cryptoPassIV of the entry the key and vector boxes currently show, or -1 when
        /// they show none, in which case KeepCipher saves nothing.
        /// </summary>
        int shownCipher = -1;
        /// <summary>
        /// Horizontal offset of the current column: 0, then 470 once the first column is full.
        /// </summary>
        int column;

        // Cipher names against the CryptoPassIV indexes of Options.
        static readonly string[] cipherNames = { "DES", "RC2", "Rijndael", "TripleDES" };
        /// <summary>
        /// The order must match cipherNames, since a combo position is used directly as an index
        /// into this array.
        /// </summary>
        static readonly int[] cipherIndexes = { Options.intDes, Options.intRc2, Options.intRij, Options.intDes3 };

        public DlgOptionsForm()
        {
            Text = "Options";

            // Rows fill the first column from the top; the 27th row, the GUI timeout, starts the
            // second column.
            accessID = AddText("Access Key ID");
            secretKey = AddText("Secret Access Key");
            secretKey.UseSystemPasswordChar = true;
            ssl = AddCheck("Use SSL");
            canned = AddChoice("Canned ACL", new object[] { "private", "public-read", "public-read-write", "authenticated-read" });
            // DropDown lets the user type an ACL that is not in the list; Canned returns the typed
            // text.
            canned.DropDownStyle = ComboBoxStyle.DropDown;
            locationS3 = AddText("Bucket location (empty = US)");
            mode = AddChoice("Mode", Enum.GetValues(typeof(S3Type)));
            // Shown for reading only, while the Mode property still sets and reads it.
            mode.Enabled = false;
            synchType = AddChoice("Synchronisation type", Enum.GetValues(typeof(SynchTypes)));
            inhLocalDel = AddCheck("No local deletes when synching");
            inhRemoteDel = AddCheck("No remote deletes when synching");
            inhLocalOld = AddCheck("No forced overwrite of older local files");
            inhRemoteOld = AddCheck("No forced overwrite of older remote files");
            timeInUTC = AddCheck("Times in UTC");
            useCache = AddCheck("Cache items");
            lowerCase = AddCheck("Item names in lower case");
            emptyFolderOp = AddCheck("Operate on empty folders");
            showDirMkr = AddCheck("Show directory markers");
            deleteOldMkr = AddCheck("Delete old-style folder markers");
            md5 = AddCheck("MD5 check of files");
            zipSmall = AddNumber("Zip files smaller than (bytes)");
            fileMaxGB = AddNumber("Largest file (GB)");
            splitSize = AddNumber("Split size (bytes)");
            downloadBuffer = AddNumber("Download buffer (bytes)");
            uploadBuffer = AddNumber("Upload buffer (bytes)");
            repeats = AddNumber("Repeats");
            repeatTimeout = AddNumber("Repeat timeout (ms)");
            balls = AddNumber("Balls (1-1000)");
            gui = AddNumber("GUI timeout (ms)");
            guiRW = AddNumber("GUI read/write timeout (ms)");
            dn = AddNumber("Download timeout (ms)");
            dnRW = AddNumber("Download read/write timeout (ms)");
            ds = AddNumber("Split download timeout (ms)");
            dsRW = AddNumber("Split download read/write timeout (ms)");
            up = AddNumber("Upload timeout (ms)");
            upRW = AddNumber("Upload read/write timeout (ms)");
            responseTimeout = AddNumber("Response timeout (ms)");
            requestTimeout = AddNumber("Request stream timeout (ms)");
            nagleOff = AddCheck("Nagle off");
            encryption = AddCheck("Encryption");
            cipher = AddChoice("Cipher", cipherNames);
            cipher.SelectedIndexChanged += delegate { ShowCipher(); };
            cryptoKey = AddText("Cipher key password");
            cryptoIV = AddText("Cipher initial vector");
            storePass = AddCheck("Store password in file");
            foreign = AddCheck("Foreign");
            oldSecret = AddText("Old secret password (RC4)");
            chkUpdateDays = AddNumber("Check updates every (days)");
            pipeToNSE = AddCheck("Pipe server");

            Button test = AddRow("Access codes", new Button());
            test.Text = "Test Access";
            test.Click += delegate { TestAccess(); };
            // With 26 rows of 28 below 12, y for the buttons is 740. The form ends up 930 wide,
            // because the second column's fields reach 470 + 150 + 300 = 920, plus 10. OK's
            // DialogResult is replaced after Buttons returns it.
            DlgLayout.Buttons(this, RowsPerColumn * 28 + 12, "OK", true).DialogResult = DialogResult.Yes;
        }

        // The rows stand in two columns, so that the dialog fits on the screen without scrolling.
        const int RowsPerColumn = 26;

        T AddRow<T>(string label, T c) where T : Control
        {
            // Switches column once 26 rows are placed, when y reaches 12 + 26 × 28 = 740.
            if (y >= RowsPerColumn * 28 + 12)
            {
                y = 12;
                column = 470;
            }
            DlgLayout.Row(this, label, c, ref y);
            // Row added the label just before the field, so the label is second to last in
            // Controls; both are shifted by the column offset.
            Controls[Controls.Count - 2].Left += column;
            c.Left += column;
            return c;
        }
        TextBox AddText(string label) { return AddRow(label, new TextBox()); }
        CheckBox AddCheck(string label) { return AddRow(label, new CheckBox()); }

        NumericUpDown AddNumber(string label)
        {
            NumericUpDown n = new NumericUpDown();
            // The wide range lets Value be set from any int or long setting, since NumericUpDown
            // throws on a value outside Minimum to Maximum.
            n.Minimum = int.MinValue;
            n.Maximum = long.MaxValue;
            return AddRow(label, n);
        }

        ComboBox AddChoice(string label, System.Collections.IList items)
        {
            ComboBox c = new ComboBox();
            // DropDownList limits the choice to the listed items, so the enum-valued boxes give
            // back an item that SynchType and Mode can cast back to the enum.
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object o in items)
                c.Items.Add(o);
            return AddRow(label, c);
        }

        /// <summary>
        /// The key and vector boxes edit the CryptoPassIV entry of the chosen cipher.
        /// </summary>
        void ShowCipher()
        {
            // Saves the boxes into the entry shown until now; without this, edits made there would
            // be lost on switching.
            KeepCipher();
            // Maps the combo position to the Options index: position 2, Rijndael, gives
            // Options.intRij, and no selection gives -1.
            shownCipher = cipher.SelectedIndex < 0 ? -1 : cipherIndexes[cipher.SelectedIndex];
            // Before CryptoPassIV is set there is no copy to show, so the boxes keep whatever text
            // they have.
            if (cryptoPassIV == null || shownCipher < 0)
                return;
            cryptoKey.Text = cryptoPassIV[shownCipher].CryptoStreamKeyPassword;
            cryptoIV.Text = cryptoPassIV[shownCipher].CryptoStreamInitialVector;
        }

        void KeepCipher()
        {
            if (cryptoPassIV == null || shownCipher < 0)
                return;
            cryptoPassIV[shownCipher].CryptoStreamKeyPassword = cryptoKey.Text;
            cryptoPassIV[shownCipher].CryptoStreamInitialVector = cryptoIV.Text;
        }

        void TestAccess()
        {
            try
            {
                int n = CountBuckets(AccessID, SecretKey);
                // Only success sets the flag, at once and whether or not the dialog is later
                // accepted; a failure leaves it as it was.
                Options.TestAmazonS3OK = true;
                MessageBox.Show("Your access codes work: " + n + " bucket(s) listed.", "Test Access", MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                // Any exception ends up in this message, whether a refused request, a network
                // failure or an unreadable reply.
                MessageBox.Show("Your access codes do not work: " + ex.Message, "Test Access", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Lists the buckets of the key pair (GET / signed with HMAC-SHA1) at the S3 host and port
        /// of the settings, and returns how many there are. Throws when S3 refuses.
        /// </summary>
        int CountBuckets(string id, string secret)
        {
            Properties.Settings set = Properties.Settings.Default;
            string date = DateTime.UtcNow.ToString("r");
            HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret));
            // String to sign for a GET of "/": the method, empty Content-MD5, Content-Type and
            // Date lines (the time goes in x-amz-date instead), the x-amz-date header, and then
            // the resource.
            string sig = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes("GET\n\n\n\nx-amz-date:" + date + "\n/")));
            // Uses the SSL box and the keys entered, not the saved options. An S3Port of 0 becomes
            // -1, which UriBuilder takes as the scheme's default port.
            UriBuilder uri = new UriBuilder(SSL ? "https" : "http", set.S3Host, set.S3Port == 0 ? -1 : set.S3Port, "/");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri.Uri);
            req.Headers.Add("x-amz-date", date);
            req.Headers.Add("Authorization", "AWS " + id + ":" + sig);
            using (WebResponse resp = req.GetResponse())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(resp.GetResponseStream());
                // The count is the number of Bucket elements in the listing, zero for an account
                // without buckets.
                return doc.GetElementsByTagName("Bucket").Count;
            }
        }

        /// <summary>
        /// Each property reads or writes its control directly; the numeric ones cast the
        /// NumericUpDown decimal to the setting's type.
        /// </summary>
        public string AccessID { get { return accessID.Text; } set { accessID.Text = value; } }
        public string SecretKey { get { return secretKey.Text; } set { secretKey.Text = value; } }
        public bool TimeInUTC { get { return timeInUTC.Checked; } set { timeInUTC.Checked = value; } }
        public bool UseCacheItems { get { return useCache.Checked; } set { useCache.Checked = value; } }
        public long ZipSmallFilesSize { get { return (long)zipSmall.Value; } set { zipSmall.Value = value; } }
        public bool InhibitLocalDeletesSynching { get { return inhLocalDel.Checked; } set { inhLocalDel.Checked = value; } }
        public bool InhibitRemoteDeletesSynching { get { return inhRemoteDel.Checked; } set { inhRemoteDel.Checked = value; } }
        public bool InhibitForceOverwriteLocalOld { get { return inhLocalOld.Checked; } set { inhLocalOld.Checked = value; } }
        public bool InhibitForceOverwriteRemoteOld { get { return inhRemoteOld.Checked; } set { inhRemoteOld.Checked = value; } }
        public SynchTypes SynchType { get { return (SynchTypes)synchType.SelectedItem; } set { synchType.SelectedItem = value; } }
        public bool Encryption { get { return encryption.Checked; } set { encryption.Checked = value; } }
        public int FileMaxSizeGB { get { return (int)fileMaxGB.Value; } set { fileMaxGB.Value = value; } }
        public string Canned { get { return canned.Text; } set { canned.Text = value; } }
        public S3Type Mode { get { return (S3Type)mode.SelectedItem; } set { mode.SelectedItem = value; } }
        public string LocationS3 { get { return locationS3.Text; } set { locationS3.Text = value; } }
        public int Repeats { get { return (int)repeats.Value; } set { repeats.Value = value; } }
        public int RepeatTimeout { get { return (int)repeatTimeout.Value; } set { repeatTimeout.Value = value; } }
        public int DownloadBufferSize { get { return (int)downloadBuffer.Value; } set { downloadBuffer.Value = value; } }
        public int UploadBufferSize { get { return (int)uploadBuffer.Value; } set { uploadBuffer.Value = value; } }
        public long SplitSize { get { return (long)splitSize.Value; } set { splitSize.Value = value; } }
        public bool Md5HashFileCheck { get { return md5.Checked; } set { md5.Checked = value; } }
        public int GuiReadWriteTimeout { get { return (int)guiRW.Value; } set { guiRW.Value = value; } }
        public int GuiTimeout { get { return (int)gui.Value; } set { gui.Value = value; } }
        public int DownloadNormalReadWriteTimeout { get { return (int)dnRW.Value; } set { dnRW.Value = value; } }
        public int DownloadNormalTimeout { get { return (int)dn.Value; } set { dn.Value = value; } }
        public int DownloadSplitReadWriteTimeout { get { return (int)dsRW.Value; } set { dsRW.Value = value; } }
        public int DownloadSplitTimeout { get { return (int)ds.Value; } set { ds.Value = value; } }
        public int UploadReadWriteTimeout { get { return (int)upRW.Value; } set { upRW.Value = value; } }
        public int UploadTimeout { get { return (int)up.Value; } set { up.Value = value; } }
        public int Balls { get { return (int)balls.Value; } set { balls.Value = value; } }
        public bool DeleteOldStyleFolderMkr { get { return deleteOldMkr.Checked; } set { deleteOldMkr.Checked = value; } }
        /// <summary>
        /// These two read and write the boxes, that is, the entry of the cipher now shown;
        /// KeepCipher later copies the text into that entry.
        /// </summary>
        public string CryptoStreamKeyPassword { get { return cryptoKey.Text; } set { cryptoKey.Text = value; } }
        public string CryptoStreamInitialiaseVector { get { return cryptoIV.Text; } set { cryptoIV.Text = value; } }
        public bool Foreign { get { return foreign.Checked; } set { foreign.Checked = value; } }
        public bool StorePassInFile { get { return storePass.Checked; } set { storePass.Checked = value; } }
        public bool NagleOff { get { return nagleOff.Checked; } set { nagleOff.Checked = value; } }
        public string OldSecretPassword { get { return oldSecret.Text; } set { oldSecret.Text = value; } }
        public bool SSL { get { return ssl.Checked; } set { ssl.Checked = value; } }
        public bool ItemsInLowerCase { get { return lowerCase.Checked; } set { lowerCase.Checked = value; } }
        public bool EmptyFolderOp { get { return emptyFolderOp.Checked; } set { emptyFolderOp.Checked = value; } }
        public bool ShowDirectoryMkr { get { return showDirMkr.Checked; } set { showDirMkr.Checked = value; } }
        public int ResponseTimeout { get { return (int)responseTimeout.Value; } set { responseTimeout.Value = value; } }
        public int RequeststreamTimeout { get { return (int)requestTimeout.Value; } set { requestTimeout.Value = value; } }
        public int ChkUpdateDays { get { return (int)chkUpdateDays.Value; } set { chkUpdateDays.Value = value; } }
        public bool PipeToNSE { get { return pipeToNSE.Checked; } set { pipeToNSE.Checked = value; } }

        /// <summary>
        /// The selected cipher; choosing it shows its key and vector.
        /// </summary>
        public int CryptoStreamEncryptionType
        {
            // Returns the Options index of the shown cipher, not the combo position, and -1 when
            // none is chosen.
            get { return shownCipher; }
            // A value missing from cipherIndexes clears the selection. ShowCipher is called again
            // because SelectedIndexChanged does not fire when the index is unchanged.
            set { cipher.SelectedIndex = Array.IndexOf(cipherIndexes, value); ShowCipher(); }
        }

        /// <summary>
        /// The dialog edits a copy, so the entries of Options change only when it is accepted.
        /// </summary>
        public CryptoPassIVEntry[] CryptoPassIV
        {
            // KeepCipher runs first, so edits still held only in the boxes are part of the
            // returned entries.
            get { KeepCipher(); return cryptoPassIV; }
            set
            {
                // Creates one new entry per given entry, with key and vector copied field by
                // field, so writes here leave the given entries as they were.
                cryptoPassIV = new CryptoPassIVEntry[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    cryptoPassIV[i] = new CryptoPassIVEntry();
                    cryptoPassIV[i].CryptoStreamKeyPassword = value[i].CryptoStreamKeyPassword;
                    cryptoPassIV[i].CryptoStreamInitialVector = value[i].CryptoStreamInitialVector;
                }
                // Resetting to -1 before ShowCipher keeps KeepCipher from writing the boxes' old
                // text into the fresh copy. The boxes are then loaded for the cipher already
                // selected, so this property and CryptoStreamEncryptionType can be set in either
                // order.
                shownCipher = -1;
                ShowCipher();
            }
        }
    }
}
