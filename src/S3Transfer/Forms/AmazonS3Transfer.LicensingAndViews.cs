/*
 * Holds the main form's licensing checks and its handlers for the local and remote folder views.
 * Two ActiveLock routines set up a licence object that uses files in the current directory. They
 * may reset the trial, then acquire the licence and copy the result into LicenseStrings, falling
 * back to "Not Registered" on any exception. The view methods use Invoke to move onto the UI
 * thread before touching controls, then point the local shell view or the remote S3 or database
 * view at a path. Remote work such as ACL writes and download recovery is packed into
 * CentralCommMsg objects and queued on tc.QueueMC, and ReadConfigFiles fills Util.Ut lookup tables
 * from four XML files.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using com.amazon.s3;
using System.Xml;
using System.Security.Cryptography;
using dbg = System.Diagnostics.Debug;
using System.Reflection;
using ActiveLock3_6NET;

namespace S3Transfer.Forms
{
    public partial class AmazonS3Transfer : System.Windows.Forms.Form, IAST
    {
        /// <summary>
        /// ActiveLock 3.5 routine, configuring the form's activeLock field. After Acquire, a
        /// non-empty outAct is treated as a trial, with day counts parsed from its second line, and
        /// an empty one as a registered licence. Any exception along the way, including from Init
        /// or Acquire, reaches the outer catch, which leaves the status at Not Registered.
        /// </summary>
        private void ActiveLockAccess()
        {
            // EndAll is the cut-off for the trial reset below; StopAll is not read in this method.
            DateTime EndAll = new  DateTime(2009, 12, 1);
            DateTime StopAll = new  DateTime(2009, 12, 15);
            string outAct = "";
            try
            {
            majorOS = Util.Ut.GetOS();
            string aCurrentDir = Directory.GetCurrentDirectory();
            string aStartupPath = Application.StartupPath;
            // The key file and the .lic store both sit in the current working directory, which can
            // differ from the startup path passed to Init. The key file has its CR/LF removed
            // before ActiveLock is pointed at it.
            string aFile = aCurrentDir + "\\sissle.all";
            Util.Ut.RemoveCRLFFromFile(aFile);
// Create an activeLock object
            ActiveLock3_5NET.Globals g = new ActiveLock3_5NET.Globals();
            activeLock = g.NewInstance();
// Identify your activation software
			activeLock.SoftwareName="Sissle";
            LicenseStrings.VersionNr=activeLock.SoftwareVersion=OptionsSpace.Options.SissleVersionMajor + "." +
                                    OptionsSpace.Options.SissleVersionMinor;
            activeLock.LockType = ActiveLock3_5NET.IActiveLock.ALLockTypes.lockExternalIP;
			activeLock.SoftwareCode="AAAAB3NzaC1yc2EAAAABJQAAAIBZUDBiccgXu7ILCrfw5UrjMCP9wCjb2clYP2ll3e34takpOUEk2Cq7qDzUgEsQmlAknqbqnG6PPiofdTyyQuXnJr+NJfkZsE7ofx0Ik7YWLHg1JzH2t0vnoOKa6yWa3OcX2lcRhlEpMDn3G44J5dt0jtXy7vpaV7f0d/ZDlXp5OQ==";
            activeLock.KeyStoreType = ActiveLock3_5NET.IActiveLock.LicStoreType.alsFile;
            activeLock.KeyStorePath = aCurrentDir + "\\sissle.lic";
            activeLock.AutoRegisterKeyPath = aFile;
            activeLock.SoftwarePassword = "password";
            Properties.Settings set = Properties.Settings.Default;
            // The unique ID stays empty while no AWS access key id is set in Options; otherwise it
            // comes from the saved settings' AccessID.
            activeLock.UniqueID = (OptionsSpace.Options.AwsAccessKeyId == "" || OptionsSpace.Options.AwsAccessKeyId == null) ? "" : set.AccessID; ;
            activeLock.Init(aStartupPath, ref outAct);
            activeLock.TrialType = ActiveLock3_5NET.IActiveLock.ALTrialTypes.trialDays;
            activeLock.TrialHideType = ActiveLock3_5NET.IActiveLock.ALTrialHideTypes.trialRegistryPerUser;
            activeLock.TrialLength = 20;

            DateTime now;
// Do possible actions		
			if (upgrade || OptionsSpace.Options.LicensingResetTrial)
			{
                now = DateTime.Now;
                if (now.CompareTo(EndAll) < 0)
                {
// 1 to remove trial lock (license still trial type)
                    activeLock.ResetTrial();
// 2 to be sure that Sissle.lic License file is gone - it can be put back by copy or by previous successful runs 
                    activeLock.ResetTrial();
                    // These flags are persisted through SaveOptions; setting OneOfRemoveMe to true
                    // re-arms the one-shot reset check in ActiveLockAccess6.
                    OptionsSpace.Options.OneOfRemoveMe2 = false;
                    OptionsSpace.Options.OneOfRemoveMe = true;
                    SaveOptions();
                }
			}

			// In this method, outAct being non-empty after Acquire is what selects the trial
			// branch; empty selects the registered branch.
			activeLock.Acquire(ref outAct); 

			if (!string.IsNullOrEmpty(outAct))
			{
				LicenseStrings.RegStatus = true;
				LicenseStrings.licenseStatus="Trial";
				// The second line is split on the substrings "day" and "of", not on whole words.
				// For example, "12 days left of 20" gives "12 ", "s left " and " 20", so words[0]
				// keeps its trailing space. Fewer than two lines or three pieces throws, and the
				// outer catch then marks the licence Not Registered.
				string[] lines = outAct.Split('\n');
				string[] sep = { "day", "of" };
				string[] words = lines[1].Split(sep, StringSplitOptions.None);
                string remainingDays = words[0];
                string totalDays = words[2];
                LicenseStrings.RemainingTriaDays = remainingDays;

                LicenseStrings.TrialLength = activeLock.TrialLength.ToString();
		}
			else
			{
				try
				{
					// Registered details are read from the ActiveLock object, and the installation
					// code is requested for the registered user name.
					LicenseStrings.RegisteredDate = activeLock.RegisteredDate;
					LicenseStrings.RegisteredUser = activeLock.RegisteredUser;
					LicenseStrings.InstallationCode = activeLock.get_InstallationCode(LicenseStrings.RegisteredUser,
					                                                                  null);
					LicenseStrings.Expiry = activeLock.ExpirationDate;
                    LicenseStrings.TrialLength = activeLock.TrialLength.ToString();
					LicenseStrings.RegStatus = true;
					LicenseStrings.LicenseStatus = "Registered";
				}
				catch (Exception en)
				{
					string err1 = en.Message;
                    // Rethrowing sends the failure to the outer catch, so a licence whose details
                    // cannot be read ends up Not Registered.
                    throw en;
				}
			}
            }
            catch (Exception e)
            {
                // On any failure, the status becomes Not Registered and Trial is false.
                string err = e.Message;
                            LicenseStrings.RegStatus = false;
                            Trial = false;
                            LicenseStrings.LicenseStatus = "Not Registered";
            }
        
        }
        /// <summary>
        /// ActiveLock 3.6 routine. It uses a local instance instead of the field, a BIOS lock, a
        /// 14-day trial, and an Acquire overload that writes the trial and licence details straight
        /// into LicenseStrings fields by ref. Its catch adds a time-limited fallback licence when
        /// majorOS is 6.
        /// </summary>
        private void ActiveLockAccess6()
        {
            // EndAll gates the trial reset; StopAll ends the fallback licence granted in the catch
            // block.
            DateTime EndAll = new DateTime(2009, 4, 1);
            DateTime StopAll = new DateTime(2009, 4, 10);
            
            string outAct = "";
            try
            {
                majorOS = Util.Ut.GetOS();
// Create an activeLock object
                string aCurrentDir = Directory.GetCurrentDirectory();
                string aStartupPath = Application.StartupPath;
                string aFile = aCurrentDir + "\\sissle.all";
                Util.Ut.RemoveCRLFFromFile(aFile);
                ActiveLock3_6NET.Globals g = new ActiveLock3_6NET.Globals();
                ActiveLock3_6NET._IActiveLock activeLock = g.NewInstance();
                // Identify your activation software
                activeLock.SoftwareName = "Sissle";
                LicenseStrings.VersionNr = activeLock.SoftwareVersion = OptionsSpace.Options.SissleVersionMajor + "." +
                                        OptionsSpace.Options.SissleVersionMinor;
                activeLock.LockType = ActiveLock3_6NET.IActiveLock.ALLockTypes.lockBIOS;
                activeLock.SoftwareCode = "RSA1024<RSAKeyValue><Modulus>vMsan/HGetyAU1FYTdj/Q5OhASjhk37rteNirQWLrz58Zt8dpngmfbqjOAb0gXpaRNAgA9KGWLn7SmYYXmAmGRbYX+nzKKueL3lzmq1a+9QGwgvDoDTFuVE3hfipJa6e21Yuz9h9lumC53L5QyWt7wnkVK+sxsdjysFPHmm06W8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                // Only this last SoftwareCode assignment is in place when Init runs.
                activeLock.SoftwareCode = "RSA1024<RSAKeyValue><Modulus>uri+OpPOZ8cDGil4ZqpLfvAPCMy246gaHXAkd5xVhSm0jCxag/f6BSa4jZLckZ82UH9vC/JbykQfnpS2eJAq0xwxjBxuKWoLIrPcmp6MGrwZ8go8OwS39H5GIo99brLrIt5+GUYiK3kIktlvg7LIo+cQahBkBADiz/ue5NKtAvM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                activeLock.KeyStoreType = ActiveLock3_6NET.IActiveLock.LicStoreType.alsFile;
                activeLock.KeyStorePath = aCurrentDir + "\\sissle.lic";
                activeLock.AutoRegisterKeyPath = aFile;
                activeLock.SoftwarePassword = "password";
                Properties.Settings set = Properties.Settings.Default;
                activeLock.UniqueID = (OptionsSpace.Options.AwsAccessKeyId == "" || OptionsSpace.Options.AwsAccessKeyId == null) ? "" : set.AccessID;
                activeLock.Init(aStartupPath, ref outAct);
                activeLock.TrialType = ActiveLock3_6NET.IActiveLock.ALTrialTypes.trialDays;
                activeLock.TrialHideType = ActiveLock3_6NET.IActiveLock.ALTrialHideTypes.trialRegistryPerUser;
                activeLock.TrialLength = 14;
                if (upgrade || OptionsSpace.Options.LicensingResetTrial)
                {
                    DateTime now = DateTime.Now;
                    // OneOfRemoveMe makes this reset one-shot: it is cleared and saved right
                    // after, so later runs skip the reset until ActiveLockAccess sets the flag
                    // true again.
                    if (OptionsSpace.Options.OneOfRemoveMe && now.CompareTo(EndAll) < 0)
                    {
// 1 to remove trial lock (license still trial type)
                        activeLock.ResetTrial();
// 2 to be sure that Sissle.lic License file is gone - it can be put back by copy or by previous successful runs 
                        activeLock.ResetTrial();
                        OptionsSpace.Options.OneOfRemoveMe = false;
                        SaveOptions();
                    }
                }

                // Acquire fills the LicenseStrings fields through ref, so unlike ActiveLockAccess
                // the trial branch below needs no parsing of outAct.
                activeLock.Acquire(ref outAct, ref LicenseStrings.remainingTriaDays, ref LicenseStrings.remainingTrialRuns, ref LicenseStrings.trialLength, ref LicenseStrings.usedDays, ref LicenseStrings.expiry, ref LicenseStrings.registeredUser, ref LicenseStrings.level, ref LicenseStrings.license, ref LicenseStrings.maxCount, ref LicenseStrings.licFileType, ref LicenseStrings.licenseType, ref LicenseStrings.usedLockType); 

                if (!string.IsNullOrEmpty(outAct))
                {
                    LicenseStrings.RegStatus = true;
                    LicenseStrings.licenseStatus = "Trial";
                }
                else
                {
                    try
                    {
                        LicenseStrings.RegisteredDate = activeLock.RegisteredDate;
                        // RegisteredUser here is the value Acquire wrote through its ref argument.
                        LicenseStrings.InstallationCode = activeLock.get_InstallationCode(LicenseStrings.RegisteredUser,
                                                                                          null);
                        LicenseStrings.RegStatus = true;
                        LicenseStrings.LicenseStatus = "Registered";
                    }
                    catch (Exception en)
                    {
                        string err1 = en.Message;
                        // A bare throw passes the original exception to the outer catch.
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                string err = e.Message;
                // The Not Registered result is set first, and the majorOS 6 branch below may
                // override it.
                LicenseStrings.RegStatus = false;
                Trial = false;
                LicenseStrings.LicenseStatus = "Not Registered";
                
                DateTime now = DateTime.Now;
                // Example: if StopAll minus now is 3 days 5 hours, remainingTriaDays becomes "3";
                // with under 24 hours left it reads "0" while the licence is still granted.
                if ((majorOS == 6 && (now.CompareTo(StopAll) < 0)))
                {
                    LicenseStrings.RegStatus = true;
                    Trial = true;
                    LicenseStrings.LicenseStatus = "Vista Trial License";
                    TimeSpan ts = StopAll - now;
                    LicenseStrings.remainingTriaDays = ts.Days.ToString();
                }
            }
        }
        /// <summary>
        /// Sets only the local path text box without reloading the view. From a worker thread,
        /// Invoke re-runs this on the UI thread and blocks until it finishes.
        /// </summary>
        public void LocalNewFolderViewText(string path)
        {
                    if (InvokeRequired)
                    {
                        LocalNewFolderViewTextDelegate d = new LocalNewFolderViewTextDelegate(LocalNewFolderViewText);
                        if (d != null) Invoke(d, new object[] { path });
                        d = null;
                    }
                    else
                        localFolderTextBox.Text = path;
        }
        /// <summary>
        /// Updates the text box, then reloads the local list through the Shell file system;
        /// worker-thread callers are marshalled with Invoke and wait for completion.
        /// </summary>
        public void LocalNewFolderView(string path)
        {
            if (InvokeRequired)
            {
                LocalNewFolderViewDelegate d = new LocalNewFolderViewDelegate(LocalNewFolderView);
                if (d != null) Invoke(d, new object[] { path });
                d = null;
            }
            else
            {
                localFolderTextBox.Text = path;
                localFileSystem.NewFolderView(path, WindowForms.FileSystemListView.FileSystem.Shell);
            }
        }

        /// <summary>
        /// The dialog opens at the current local path, or at C:\ when the box is empty; cancelling
        /// leaves the view as it was.
        /// </summary>
        private void FolderDialogBtn_Click(object sender, System.EventArgs e)
        {
            Info("");
            if (localFolderTextBox.Text.Length > 0)
                folderBrowserDialog1.SelectedPath = localFolderTextBox.Text;
            else
                folderBrowserDialog1.SelectedPath = @"C:\";

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                LocalNewFolderView(folderBrowserDialog1.SelectedPath);
            }
        }
        public TextBox LocalFolderTextBox
        {
            get { return localFolderTextBox; }
            set { localFolderTextBox =  value; }
        }
        public TextBox RemoteFolderTextBox
        {
            get { return remoteFolderTextBox; }
            set { remoteFolderTextBox = value; }
        }
        /// <summary>
        /// Remote counterpart of LocalNewFolderView, marshalled the same way.
        /// </summary>
        public void RemoteNewFolderView(string  path)
        {
            if (InvokeRequired)
            {
                RemoteNewFolderViewDelegate d = new RemoteNewFolderViewDelegate(RemoteNewFolderView);
                if (d != null) Invoke(d, new object[] { path });
                d = null;
            }
            else
            {
                remoteFolderTextBox.Text = path;
                // With DBForDisplay set, the remote list comes from the local database instead
                // of querying S3 directly.
                WindowForms.FileSystemListView.FileSystem fs = (OptionsSpace.Options.DBForDisplay) 
                                                                ? WindowForms.FileSystemListView.FileSystem.DB 
                                                                : WindowForms.FileSystemListView.FileSystem.S3;
                s3RemoteFileSystem.NewFolderView(path, fs);
            }
        }
        /// <summary>
        /// Returns the selected node's Tag as the remote path. It returns null when the dialog is
        /// cancelled, nothing is selected or the tag is empty. From a worker thread, the dialog
        /// runs on the UI thread and its result comes back through Invoke.
        /// </summary>
        public string RemoteTreeFolderDialog()
        {
            if (InvokeRequired)
            {
                string path="";
                RemoteTreeFolderDialogDelegate d = new RemoteTreeFolderDialogDelegate(RemoteTreeFolderDialog);
                if (d != null) path = (string)Invoke(d);
                d = null;
                return path;
            }
            else
            {
                // Clearing the nodes and resetting Start each time makes the tree rebuild from the
                // current remote directory.
                folderViewer.FolderTreeView.Nodes.Clear();
                folderViewer.Start = s3RemoteFileSystem.CurrentDir;

                if (folderViewer.ShowDialog() == DialogResult.OK)
                {
                    TreeNode tn = folderViewer.FolderTreeView.SelectedNode;
                    if (tn != null && tn.Tag.ToString() != "")
                    {
                        return tn.Tag.ToString();
                    }
                }
            }            
            return null;
        }
        /// <summary>
        /// Same dialog as RemoteTreeFolderDialog, but a valid selection navigates the remote view
        /// directly instead of returning the path.
        /// </summary>
        private void remoteFolderDialogBtn_Click(object sender, System.EventArgs e)
        {
            Info("");
            folderViewer.FolderTreeView.Nodes.Clear();
            folderViewer.Start = s3RemoteFileSystem.CurrentDir;

            if (folderViewer.ShowDialog() == DialogResult.OK)
            {
                TreeNode tn = folderViewer.FolderTreeView.SelectedNode;
                if (tn != null && tn.Tag.ToString() != "")
                {
                    RemoteNewFolderView(tn.Tag.ToString());
                }
            }
        }

        private void upLocalBtn_Click(object sender, System.EventArgs e)
        {
            Info("");
            localFileSystem.UpOne();
            TestAdd();
        }
        /// <summary>
        /// Wraps each view's TestAddItem in a TestAddItem delegate and hands both to TestActivate;
        /// the local references are dropped afterwards.
        /// </summary>
        private void TestAdd()
        {
            TestAddItem lc = new TestAddItem(localFileSystem.TestAddItem);
            TestAddItem rc = new TestAddItem(s3RemoteFileSystem.TestAddItem);
            TestActivate(lc, rc);
            lc = null;
            rc = null;
        }

        private void UpRemoteBtn_Click(object sender, System.EventArgs e)
        {
            Info("");
            s3RemoteFileSystem.UpOne();
        }

        private void localRefreshBtn_Click(object sender, System.EventArgs e)
        {
            Info("");
            localFileSystem.RefreshView();
        }

        private void remoteRefreshBtn_Click(object sender, System.EventArgs e)
        {
            RemoteRefresh();          
        }
        /// <summary>
        /// Drops cached list-folder results for the current remote directory and clears the
        /// location cache before RefreshView runs.
        /// </summary>
        private void RemoteRefresh()
        {
            Info("");
            Cache.CacheItems.TrimCacheByOp(ThreadMessagesSpace.FHOperations.FHListFolder, s3RemoteFileSystem.CurrentDir);
            Util.Ut.ClearLocationCache();
            s3RemoteFileSystem.RefreshView();
        }

        #region Local Listview Display Style
        /// <summary>
        /// Maps 0 to large icons, 1 to small icons and 2 to details; any other value leaves all
        /// three items unchecked.
        /// </summary>
        private void SetLocalIconMenuItemTick(int which)
        {
            Info("");
            localLargeToolStripMenuItem.Checked = false;
            localSmallIconsToolStripMenuItem.Checked = false;
            localDetailsToolStripMenuItem.Checked = false;
            switch (which)
            {
                case 0:
                    localLargeToolStripMenuItem.Checked = true;
                    break;
                case 1:
                    localSmallIconsToolStripMenuItem.Checked = true;
                    break;
                case 2:
                    localDetailsToolStripMenuItem.Checked = true;
                    break;
                default:
                    break;
            }
        }

        #endregion

        private void localLargeIconsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            localFileSystem.View = System.Windows.Forms.View.LargeIcon;
            SetLocalIconMenuItemTick(0);
        }

        private void localSmallIconsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            localFileSystem.View = System.Windows.Forms.View.SmallIcon;
            SetLocalIconMenuItemTick(1);
        }

        private void localDetailsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            localFileSystem.View = System.Windows.Forms.View.Details;
            SetLocalIconMenuItemTick(2);
        }


        #region Remote Listview Display Style
        /// <summary>
        /// Same index mapping as SetLocalIconMenuItemTick, applied to the remote menu items.
        /// </summary>
        private void SetRemoteIconMenuItemTick(int which)
        {
            Info("");
            remoteLargeIconsToolStripMenuItem.Checked = false;
            remoteSmallIconsToolStripMenuItem.Checked = false;
            remoteDetailsToolStripMenuItem.Checked = false;
            switch (which)
            {
                case 0:
                    remoteLargeIconsToolStripMenuItem.Checked = true;
                    break;
                case 1:
                    remoteSmallIconsToolStripMenuItem.Checked = true;
                    break;
                case 2:
                    remoteDetailsToolStripMenuItem.Checked = true;
                    break;
                default:
                    break;
            }
        }
        #endregion
        private void remoteLargeIconsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            s3RemoteFileSystem.View = System.Windows.Forms.View.LargeIcon;
            SetRemoteIconMenuItemTick(0);
        }

        private void remoteSmallIconsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            s3RemoteFileSystem.View = System.Windows.Forms.View.SmallIcon;
            SetRemoteIconMenuItemTick(1);
        }

        private void remoteDetailsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            s3RemoteFileSystem.View = System.Windows.Forms.View.Details;
            SetRemoteIconMenuItemTick(2);
        }
        /// <summary>
        /// Reset runs the same path as a failed remote operation, after LockControls(true).
        /// </summary>
        private void resetToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Info("");
            LockControls(true);
            RemoteOperationFailed();
        }

        /// <summary>
        /// Buckets and files are accepted; a folder path passes only when its key part is empty,
        /// which is a bucket.
        /// </summary>
        private void readACLToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Info("");
            BaseFileSystem.IBaseFolderItem bfi = s3RemoteFileSystem.GetSelectedItem();
            if (bfi == null)
            {
                Info("Select something. ");
                return;
            }
            if (bfi.IsFolder)
            {
                AmazonFileSystem.BucketAndKeyName bn = new AmazonFileSystem.BucketAndKeyName(bfi.Path);
                if (bn.KeyName != "")
                {
                    Info("Select a Bucket or File (Not a Folder). ");
                    return;
                }
            }
            ReadACL(bfi.Path);
 
        }
        /// <summary>
        /// Splits the path into bucket and key for the ACL dialog; for a bucket path the key is
        /// empty. When the modal dialog closes, the ACL button is enabled only if
        /// OptAccessControlList is set.
        /// </summary>
        public void ReadACL(string itemPath)
        {
            if (InvokeRequired)
            {
                ReadACLDelegate d = new ReadACLDelegate (ReadACL);
                if (d != null) Invoke(d, new object[] { itemPath });
                d = null;
            }
            else
            {
                WindowForms.ACLDialog dacl = new WindowForms.ACLDialog();
                AmazonFileSystem.BucketAndKeyName bn = new AmazonFileSystem.BucketAndKeyName(itemPath);
                dacl.Bucket = bn.BucketName;
                dacl.Key = bn.KeyName;
                dacl.ShowDialog();
                ACLBtn.Enabled = (OptionsSpace.Options.OptAccessControlList == null) ? false : true;
            }
        }

        /// <summary>
        /// Needs at least one selected remote item. The write does not run here: the status panel
        /// is prepared for OpWriteAcl, then the selection, both views and this form are queued as a
        /// GuiRequestsOperation.
        /// </summary>
        private void ACLBtn_Click(object sender, System.EventArgs e)
        {
            InitOpNoCheck();

            ArrayList items = s3RemoteFileSystem.MySelectedItems;
            if (items.Count == 0)
            {
                Info("Select Something to Transfer");
                return;
            }

            TransferStatus_Load(ThreadMessagesSpace.Operations.OpWriteAcl);
            ThreadMessagesSpace.ContextPWS cpws = new ThreadMessagesSpace.ContextPWS(ThreadMessagesSpace.Operations.OpWriteAcl,
                            items, localFileSystem, s3RemoteFileSystem, this);
            ThreadMessagesSpace.CentralCommMsg com = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.GuiRequestsOperation, cpws);
            tc.QueueMC.Produce(com);
        }

        /// <summary>
        /// Resumes an interrupted split download. It lists the subfolders of the temp folder, reads
        /// the chosen folder's manager data, finds the first split not yet done and checks it
        /// against the temp file's length before offering to resume.
        /// </summary>
        private void retryDownloadToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Choose folder and Confirm recovery
            string bucket = "";
            string key = "";
            string tmp = "";
            ArrayList hashTmp = new ArrayList();
            long splitLength = 0;
            long fileLength = 0;
            string tempFolder = Directory.GetCurrentDirectory() + "\\temp";
            string tempFile;
            string progressFile;
            RC4Space.ReadersDigest rd = new RC4Space.ReadersDigest();
            // No temp folder yet (no split download has run) lists no downloads.
            string[] dirs = Directory.Exists(tempFolder) ? System.IO.Directory.GetDirectories(tempFolder) : new string[0];
            // Cancelling, or choosing an empty folder, ends here with nothing queued.
            DlgChooseRecoveryRangeDownloads dcr = new DlgChooseRecoveryRangeDownloads();
            dcr.SetList(dirs);
            if (dcr.ShowDialog() == DialogResult.OK)
            {
                tempFolder = dcr.GetFolder();
                if (tempFolder == "")
                    return;
            }
            else
                return;

            int rdErr = 0;
            try
            {
                // ReadManager fills bucket, key, the local target folder (tmp) and the split list.
                // A failure here, or an empty split list, sets rdErr instead of leaving, so the
                // recover dialog still opens with a reason.
                Util.Ut.ReadManager(tempFolder, out bucket, out key, out tmp, out progressFile, hashTmp, rd);
                // File.OpenWrite creates the temp file when it does not exist, so its length is 0
                // in that case.
                using (FileStream fs = File.OpenWrite(AmazonFileSystem.PathBuilder.FormFileFromPath(tempFolder, key, AmazonFileSystem.PathBuilder.WindowSlash)))
                {
                    fileLength = fs.Length;
                }
                if (hashTmp.Count < 1)
                    throw new SissleException(7, "Number of splits is less than 1");
            }
            catch (Exception err)
            {
                string msg = err.Message;
                rdErr = 1;

            }
            
            tempFile = AmazonFileSystem.PathBuilder.FormFileFromPath(tempFolder, key, AmazonFileSystem.PathBuilder.WindowSlash);
            // splitLength becomes the start offset of the first split with done == 0 and stays 0
            // when all splits are done or the list is empty. For example, with [0..999] done and
            // [1000..1999] pending, it is 1000.
            foreach (splitCell sc in hashTmp)
            {
                if (sc.done == 0)
                {
                    splitLength = sc.start;
                    break;
                }
            }
            // The total size is the end of the last split, or 0 when there are no splits.
            long totalSplitLength = (hashTmp.Count > 0) ? ((splitCell)hashTmp[hashTmp.Count - 1]).end : 0;
            DlgRecover dr = new DlgRecover();
            // Resuming is offered only when ReadManager succeeded, a pending split exists and the
            // temp file already holds at least splitLength bytes. For example, splitLength 1000
            // with a 1500-byte temp file passes, while an 800-byte file gives "incorrect size".
            if (rdErr == 0 && splitLength != 0 && splitLength <= fileLength)
            {
                dr.Status = (splitLength == 0) ? "Complete" : "Partially Downloaded";
                dr.RemoteFile = "/$/" + bucket + "/" + key;
                dr.LocalFolder = tmp;
                dr.TempFile = tempFile;
                dr.TempComplete = (splitLength == 0) ? "Complete" : splitLength.ToString();
                dr.TempSize = totalSplitLength.ToString();
            }
            else
                dr.Status = ("Recovery Not Possible: " +
                                ((rdErr != 0) ? " Recovery Files Missing - Last Operation was most probably successful" :
                                ((splitLength == 0) ? "Last Operation was most probably successful or did not start" :
                                "Temporary file is incorrect size")));
            // Only DialogResult.OK continues on to queue the recovery.
            if (dr.ShowDialog() != DialogResult.OK)
                return;
            Info("");
            // SplitsFolder and SplitDownload are set on the shared Options before the work sheet
            // is queued.
            OptionsSpace.Options.SplitsFolder = tempFolder;
            TransferStatus_Load(ThreadMessagesSpace.Operations.OpRecover);
            // Progress is seeded as one file of totalSplitLength bytes with splitLength + 1
            // already counted; for example, 1000 of 2000 shows 1001.
            ExecuteWorkScheduleSpace.TransferStatusInfo.NumberFiles = 1;
            ExecuteWorkScheduleSpace.TransferStatusInfo.TotalFileBytes = totalSplitLength;
            ExecuteWorkScheduleSpace.TransferStatusInfo.TotalSumBytes = totalSplitLength;
            ExecuteWorkScheduleSpace.TransferStatusInfo.CurrentFileBytes = splitLength + 1;
            ExecuteWorkScheduleSpace.TransferStatusInfo.CurrentTotalBytes = splitLength + 1;
            ThreadMessagesSpace.Order od = new ThreadMessagesSpace.Order();
            od.Fop = ThreadMessagesSpace.FHOperations.FHRecoverDownloadInBits;
            od.Op = ThreadMessagesSpace.Operations.OpRecover;
            LockControls(false);
            System.Collections.Generic.List<ThreadMessagesSpace.Order> rec = new System.Collections.Generic.List<ThreadMessagesSpace.Order>();
            rec.Add(od);
            // The single recover order is wrapped in a work sheet and sent as WorkSheetEditted
            // with Status true.
            ThreadMessagesSpace.WorkSheet workSheet = new ThreadMessagesSpace.WorkSheet(ThreadMessagesSpace.Operations.OpRecover, rec);
            ThreadMessagesSpace.CentralCommMsg com = new ThreadMessagesSpace.CentralCommMsg(
                ThreadMessagesSpace.CMType.WorkSheetEditted, workSheet);
            com.Status = true;
            OptionsSpace.Options.SplitDownload = true;
            tc.QueueMC.Produce(com);
       }

        public string Filter
        {
            get { return incexcTextBox.Text;  }
            set { incexcTextBox.Text = value; }
        }

        /// <summary>
        /// Flips the include/exclude mode, sets the button label to the new mode and re-runs
        /// TestAdd.
        /// </summary>
        private void incexcBtn_Click(object sender, System.EventArgs e)
        {
            OptionsSpace.Options.IncOrExc = (OptionsSpace.Options.IncOrExc == true) ? false : true;
            incexcBtn.Text = OptionsSpace.Options.IncOrExc == true ? "Include" : "Exclude";
            TestAdd();
        }
        /// <summary>
        /// Shows the order's Error text in a modal box.
        /// </summary>
        public void ReportFailure(ThreadMessagesSpace.Order order)
        {
            Util.MyMessageBox.Show("Operation Failed:" + order.Error, "Remote Operation failed", MessageBoxButtons.OK);
        }
        /// <summary>
        /// Reads four files from the current directory in a fixed order. An exception in any one
        /// shows a message box and skips the files after it, and finally closes whichever reader is
        /// open.
        /// </summary>
        private void ReadConfigFiles()
        {
            XmlTextReader reader = null;
            try
            {
                // Read Content-Type settings
                reader = new XmlTextReader("contenttype.xml");
                // With XmlResolver set to null, the reader does not fetch external DTDs or
                // entities.
                reader.XmlResolver = null;
                ReadState nType = reader.ReadState;
                string extension = "";
                string type = "";
                string node="";
                // Text is matched to the most recent element name. Each <extension> close then
                // sets the last name and value pair seen (a repeated name keeps its last value),
                // so a missing child repeats the previous value.
                while (reader.Read())
                {
                    // Read each node - extension and content-type
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            node=reader.Name;
                            break;
                        case XmlNodeType.Text:
                            if(node=="name")
                                extension = reader.Value;
                            else if (node == "value")
                                type = reader.Value;
                            break;
                        case XmlNodeType.EndElement:
                            // The indexer overwrites, so a later entry for the same extension
                            // replaces an earlier one.
                            if (reader.Name == "extension")
                                Util.Ut.ContentTypes[extension] = type;
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
                // Read Already compressed Content-Type List
                reader.Close();
                // Each extension element's text becomes a key mapped to "ok", so the table acts as
                // a set of extensions.
                reader = new XmlTextReader("alreadycompressed.xml");
                reader.XmlResolver = null;
                nType = reader.ReadState;
                string ext = "";
                string node1= "";
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            node1 = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            if (node1 == "extension")
                                ext = reader.Value;
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "extension")
                                Util.Ut.AlreadyCompressedTypes[ext] = "ok";
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
                // Read Bad Folders to test for and warn the user
                reader.Close();
                // Each folder element's text is added to BadFolders.
                reader = new XmlTextReader("badfolders.xml");
                reader.XmlResolver = null;
                nType = reader.ReadState;
                string folder = "";
                string bad = "";
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            bad = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            if (bad == "folder")
                                folder = reader.Value;
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "folder")
                                Util.Ut.BadFolders.Add(folder);
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
                // Read Folder markers usually empty files used to bring back empty folders
                reader.Close();
                // Each marker element's text is added to FolderMarkers.
                reader = new XmlTextReader("foldermarkers.xml");
                reader.XmlResolver = null;
                nType = reader.ReadState;
                string marker = "";
                string foldermarker = "";
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            foldermarker = reader.Name;
                            break;
                        case XmlNodeType.Text:
                            if (foldermarker == "marker")
                                marker = reader.Value;
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "marker")
                                Util.Ut.FolderMarkers.Add(marker);
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Config File Failure", MessageBoxButtons.OK);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return;
        }

        private void deleteBucketToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            RemoteDeleteBucket_Click(sender, e);
        }

        private void readACLToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            readACLToolStripMenuItem_Click(sender, e);
        }

        private void setACLsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ACLBtn_Click(sender, e);
        }

        private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            RemoteDeleteKey_Click(sender, e);
        }

        /// <summary>
        /// When controls are unlocked, everything is enabled and then narrowed by location. At
        /// "/$/", the bucket list, mkdir and delete are off while bucket create and delete are on;
        /// inside a bucket it is the reverse. Set-ACL is off without OptAccessControlList. When
        /// controls are locked, every listed item is disabled.
        /// </summary>
        private void remoteContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (!controlsLocked)
            {
                readACLToolStripMenuItem1.Enabled = true;
                remotRefreshToolStripMenuItem.Enabled = true;

                localMkDirToolStripMenuItem.Enabled = true;
                localDeleteToolStripMenuItem1.Enabled = true;
                localRefreshToolStripMenuItem.Enabled = true;
                localUpOneToolStripMenuItem.Enabled = true;
                localTreeFolderToolStripMenuItem.Enabled = true;
                
                readACLToolStripMenuItem1.Enabled = true;
                remotRefreshToolStripMenuItem.Enabled = true;
                remoteUpOneToolStripMenuItem.Enabled = true;
                remoteTreeFoldersToolStripMenuItem.Enabled = true;

                recoverDBToolStripMenuItem.Enabled = true;
                externalBucketsToolStripMenuItem.Enabled = true;

                toolsToolStripMenuItem.Enabled = true;
                copyToolStripMenuItem.Enabled = true;
                renameToolStripMenuItem.Enabled = true;
                moveToolStripMenuItem.Enabled = true;
                synchToolStripMenuItem.Enabled = true;


                remoteMkDirToolStripMenuItem1.Enabled = true;
                createBucketToolStripMenuItem.Enabled = true;
                deleteBucketToolStripMenuItem.Enabled = true;
                setACLsToolStripMenuItem.Enabled = true;
                remoteDeleteToolStripMenuItem.Enabled = true;
                if (s3RemoteFileSystem.CurrentDir == "/$/")
                {
                    remoteMkDirToolStripMenuItem1.Enabled = false;
                    remoteDeleteToolStripMenuItem.Enabled = false;
                }
                else
                {
                    createBucketToolStripMenuItem.Enabled = false;
                    deleteBucketToolStripMenuItem.Enabled = false;
                }
                if (OptionsSpace.Options.OptAccessControlList == null)
                    setACLsToolStripMenuItem.Enabled = false;
            }
            else
            {
                remotRefreshToolStripMenuItem.Enabled = false;

                readACLToolStripMenuItem1.Enabled = false;

                remoteMkDirToolStripMenuItem1.Enabled = false;
                remoteDeleteToolStripMenuItem.Enabled = false;
                createBucketToolStripMenuItem.Enabled = false;
                deleteBucketToolStripMenuItem.Enabled = false;
                setACLsToolStripMenuItem.Enabled = false;

                localMkDirToolStripMenuItem.Enabled = false;
                localDeleteToolStripMenuItem1.Enabled = false;
                localRefreshToolStripMenuItem.Enabled = false;
                localUpOneToolStripMenuItem.Enabled = false;
                localTreeFolderToolStripMenuItem.Enabled = false;
                
                readACLToolStripMenuItem1.Enabled = false;
                remotRefreshToolStripMenuItem.Enabled = false;
                remoteUpOneToolStripMenuItem.Enabled = false;
                remoteTreeFoldersToolStripMenuItem.Enabled = false;

                recoverDBToolStripMenuItem.Enabled = false;
                externalBucketsToolStripMenuItem.Enabled = false;
 
                toolsToolStripMenuItem.Enabled = false;
                copyToolStripMenuItem.Enabled = false;
                renameToolStripMenuItem.Enabled = false;
                moveToolStripMenuItem.Enabled = false;
                synchToolStripMenuItem.Enabled = false;

            }
        }
	
    }

}
