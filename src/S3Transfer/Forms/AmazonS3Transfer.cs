/*
 * Builds the window's local and remote file list views, side command panels, menus and status
 * strip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace S3Transfer.Forms
{   
    public partial class AmazonS3Transfer : Form, IAST
    {
      
        #region Setup and Initialization


        /// <summary>
        /// Suspends layout while controls and handlers are set up, then resumes it once all are
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(S3Transfer.Forms.AmazonS3Transfer));
            this.TransferCommandPanel = new System.Windows.Forms.Panel();
            this.searchBtn = new System.Windows.Forms.Button();
            this.rangeTextBox = new System.Windows.Forms.TextBox();
            this.rangeButton = new System.Windows.Forms.Button();
            this.incexcTextBox = new System.Windows.Forms.TextBox();
            this.incexcBtn = new System.Windows.Forms.Button();
            this.synchTxtBox = new System.Windows.Forms.TextBox();
            this.Synchronise = new System.Windows.Forms.Button();
            this.downloadButton = new System.Windows.Forms.Button();
            this.uploadButton = new System.Windows.Forms.Button();
            this.LocalPanel = new System.Windows.Forms.Panel();
            this.batchNameTextBox = new System.Windows.Forms.TextBox();
            this.batchControlTextBox = new System.Windows.Forms.TextBox();
            this.inspectBtn = new System.Windows.Forms.Button();
            this.batchName = new System.Windows.Forms.TextBox();
            this.runBtn = new System.Windows.Forms.Button();
            this.batchBtn = new System.Windows.Forms.Button();
            this.localDeleteBtn = new System.Windows.Forms.Button();
            this.LocalMkDirTextBox = new System.Windows.Forms.TextBox();
            this.LocalMkDirButton = new System.Windows.Forms.Button();
            this.S3RemotePanel = new System.Windows.Forms.Panel();
            this.displayBtn = new System.Windows.Forms.Button();
            this.displayModeTextBox = new System.Windows.Forms.TextBox();
            this.synchBtn = new System.Windows.Forms.Button();
            this.changeMetaDataBtn = new System.Windows.Forms.Button();
            this.moveBtn = new System.Windows.Forms.Button();
            this.renameBtn = new System.Windows.Forms.Button();
            this.copyBtn = new System.Windows.Forms.Button();
            this.deleteBucket = new System.Windows.Forms.Button();
            this.ACLBtn = new System.Windows.Forms.Button();
            this.DBS3Btn = new System.Windows.Forms.Button();
            this.RemoteMkDirTextBox = new System.Windows.Forms.TextBox();
            this.RemoteMkDirButton = new System.Windows.Forms.Button();
            this.remoteDeleteBtn = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.retryDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recoverDBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maintenanceDBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.headersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localLargeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localSmallIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.remoteLargeIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteSmallIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aCLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readACLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.localFolderTextBox = new System.Windows.Forms.TextBox();
            this.remoteFolderTextBox = new System.Windows.Forms.TextBox();
            this.localRefreshBtn = new System.Windows.Forms.Button();
            this.UpRemoteBtn = new System.Windows.Forms.Button();
            this.upLocalBtn = new System.Windows.Forms.Button();
            this.remoteFolderDialogBtn = new System.Windows.Forms.Button();
            this.localFolderDialogBtn = new System.Windows.Forms.Button();
            this.remotRefreshBtn = new System.Windows.Forms.Button();
            this.localFolderPanel = new System.Windows.Forms.Panel();
            this.remoteFolderPanel = new System.Windows.Forms.Panel();
            this.localContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.localMkDirToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localDeleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.localRefreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localUpOneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localTreeFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createBucketToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteMkDirToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteBucketToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.readACLToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.setACLsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remotRefreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteUpOneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.remoteTreeFoldersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.externalBucketsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.synchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.cloudFrontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webLinkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alterMetaDataDialogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.localItemsStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.localSizeStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.remoteItemStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel5 = new System.Windows.Forms.ToolStripStatusLabel();
            this.remoteSizeStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.sissleToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.s3RemoteFileSystem = new WindowForms.FileSystemListView();
            this.localFileSystem = new WindowForms.FileSystemListView();
            this.TransferCommandPanel.SuspendLayout();
            this.LocalPanel.SuspendLayout();
            this.S3RemotePanel.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.localFolderPanel.SuspendLayout();
            this.remoteFolderPanel.SuspendLayout();
            this.localContextMenuStrip.SuspendLayout();
            this.remoteContextMenuStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TransferCommandPanel
            // 
            this.TransferCommandPanel.Controls.Add(this.searchBtn);
            this.TransferCommandPanel.Controls.Add(this.rangeTextBox);
            this.TransferCommandPanel.Controls.Add(this.rangeButton);
            this.TransferCommandPanel.Controls.Add(this.incexcTextBox);
            this.TransferCommandPanel.Controls.Add(this.incexcBtn);
            this.TransferCommandPanel.Controls.Add(this.synchTxtBox);
            this.TransferCommandPanel.Controls.Add(this.Synchronise);
            this.TransferCommandPanel.Controls.Add(this.downloadButton);
            this.TransferCommandPanel.Controls.Add(this.uploadButton);
            this.TransferCommandPanel.Location = new System.Drawing.Point(455, 90);
            this.TransferCommandPanel.Name = "TransferCommandPanel";
            this.TransferCommandPanel.Size = new System.Drawing.Size(55, 532);
            this.TransferCommandPanel.TabIndex = 2;
            this.sissleToolTip.SetToolTip(this.TransferCommandPanel, "PC - S3 Commands");
            // 
            // searchBtn
            // 
            this.searchBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.searchBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.searchBtn.Location = new System.Drawing.Point(0, 333);
            this.searchBtn.Name = "searchBtn";
            this.searchBtn.Size = new System.Drawing.Size(55, 23);
            this.searchBtn.TabIndex = 9;
            this.searchBtn.Text = "Search";
            this.sissleToolTip.SetToolTip(this.searchBtn, "\"Search for Files usually used with Include / Exclude\"");
            this.searchBtn.UseVisualStyleBackColor = true;
            this.searchBtn.Click += new System.EventHandler(this.searchBtn_Click);
            // 
            // rangeTextBox
            // 
            this.rangeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rangeTextBox.Location = new System.Drawing.Point(0, 388);
            this.rangeTextBox.Multiline = true;
            this.rangeTextBox.Name = "rangeTextBox";
            this.rangeTextBox.ReadOnly = true;
            this.rangeTextBox.Size = new System.Drawing.Size(55, 36);
            this.rangeTextBox.TabIndex = 8;
            this.rangeTextBox.Text = "Range Large File\r\n\r\ns";
            this.rangeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // rangeButton
            // 
            this.rangeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rangeButton.Image = ((System.Drawing.Image)(resources.GetObject("rangeButton.Image")));
            this.rangeButton.Location = new System.Drawing.Point(0, 436);
            this.rangeButton.Name = "rangeButton";
            this.rangeButton.Size = new System.Drawing.Size(55, 32);
            this.rangeButton.TabIndex = 7;
            this.sissleToolTip.SetToolTip(this.rangeButton, "\"Download a Large File in Smaller Segments and Rebuild on PC\"");
            this.rangeButton.UseVisualStyleBackColor = true;
            this.rangeButton.Click += new System.EventHandler(this.rangeButton_Click);
            // 
            // incexcTextBox
            // 
            this.incexcTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.incexcTextBox.Location = new System.Drawing.Point(0, 304);
            this.incexcTextBox.Name = "incexcTextBox";
            this.incexcTextBox.Size = new System.Drawing.Size(55, 20);
            this.incexcTextBox.TabIndex = 6;
            this.sissleToolTip.SetToolTip(this.incexcTextBox, "File Mask for Synchronize or Search\"");
            // 
            // incexcBtn
            // 
            this.incexcBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.incexcBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.incexcBtn.Location = new System.Drawing.Point(0, 273);
            this.incexcBtn.Name = "incexcBtn";
            this.incexcBtn.Size = new System.Drawing.Size(55, 23);
            this.incexcBtn.TabIndex = 5;
            this.incexcBtn.Text = "Include";
            this.sissleToolTip.SetToolTip(this.incexcBtn, "\"Flip Switch Include / Exclude File Mask for next Operation\"");
            this.incexcBtn.UseVisualStyleBackColor = true;
            this.incexcBtn.Click += new System.EventHandler(this.incexcBtn_Click);
            // 
            // synchTxtBox
            // 
            this.synchTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.synchTxtBox.Location = new System.Drawing.Point(0, 225);
            this.synchTxtBox.Multiline = true;
            this.synchTxtBox.Name = "synchTxtBox";
            this.synchTxtBox.ReadOnly = true;
            this.synchTxtBox.Size = new System.Drawing.Size(55, 36);
            this.synchTxtBox.TabIndex = 3;
            this.synchTxtBox.Text = "Synch\rronize";
            this.synchTxtBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // Synchronise
            // 
            this.Synchronise.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Synchronise.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Synchronise.Image = ((System.Drawing.Image)(resources.GetObject("Synchronise.Image")));
            this.Synchronise.Location = new System.Drawing.Point(0, 183);
            this.Synchronise.Name = "Synchronise";
            this.Synchronise.Size = new System.Drawing.Size(55, 37);
            this.Synchronise.TabIndex = 2;
            this.sissleToolTip.SetToolTip(this.Synchronise, "Synchronize 2 Folders. See Options / Options / Synchronization.");
            this.Synchronise.UseVisualStyleBackColor = true;
            this.Synchronise.Click += new System.EventHandler(this.Synch_Click);
            // 
            // downloadButton
            // 
            this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.downloadButton.Image = global::S3Transfer.Properties.Resources.goprevious1;
            this.downloadButton.Location = new System.Drawing.Point(0, 136);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new System.Drawing.Size(55, 32);
            this.downloadButton.TabIndex = 1;
            this.sissleToolTip.SetToolTip(this.downloadButton, "Transfer Remote S3 Folders and Files to Local  PC");
            this.downloadButton.UseVisualStyleBackColor = true;
            this.downloadButton.Click += new System.EventHandler(this.RemoteToLocal_Click);
            // 
            // uploadButton
            // 
            this.uploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uploadButton.Image = global::S3Transfer.Properties.Resources.gonext;
            this.uploadButton.Location = new System.Drawing.Point(0, 92);
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.Size = new System.Drawing.Size(55, 32);
            this.uploadButton.TabIndex = 0;
            this.sissleToolTip.SetToolTip(this.uploadButton, "Transfer Local Folders andFiles To Amazon S3");
            this.uploadButton.UseVisualStyleBackColor = true;
            this.uploadButton.Click += new System.EventHandler(this.LocalToRemote_Click);
            // 
            // LocalPanel
            // 
            this.LocalPanel.Controls.Add(this.batchNameTextBox);
            this.LocalPanel.Controls.Add(this.batchControlTextBox);
            this.LocalPanel.Controls.Add(this.inspectBtn);
            this.LocalPanel.Controls.Add(this.batchName);
            this.LocalPanel.Controls.Add(this.runBtn);
            this.LocalPanel.Controls.Add(this.batchBtn);
            this.LocalPanel.Controls.Add(this.localDeleteBtn);
            this.LocalPanel.Controls.Add(this.LocalMkDirTextBox);
            this.LocalPanel.Controls.Add(this.LocalMkDirButton);
            this.LocalPanel.Location = new System.Drawing.Point(400, 89);
            this.LocalPanel.Name = "LocalPanel";
            this.LocalPanel.Size = new System.Drawing.Size(55, 532);
            this.LocalPanel.TabIndex = 3;
            this.sissleToolTip.SetToolTip(this.LocalPanel, "Local PC Commands + Batch System");
            // 
            // batchNameTextBox
            // 
            this.batchNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.batchNameTextBox.Location = new System.Drawing.Point(0, 388);
            this.batchNameTextBox.Multiline = true;
            this.batchNameTextBox.Name = "batchNameTextBox";
            this.batchNameTextBox.ReadOnly = true;
            this.batchNameTextBox.Size = new System.Drawing.Size(55, 17);
            this.batchNameTextBox.TabIndex = 8;
            this.batchNameTextBox.Text = "Name";
            this.batchNameTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // batchControlTextBox
            // 
            this.batchControlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.batchControlTextBox.Location = new System.Drawing.Point(0, 225);
            this.batchControlTextBox.Multiline = true;
            this.batchControlTextBox.Name = "batchControlTextBox";
            this.batchControlTextBox.ReadOnly = true;
            this.batchControlTextBox.Size = new System.Drawing.Size(55, 36);
            this.batchControlTextBox.TabIndex = 4;
            this.batchControlTextBox.Text = "Batch Control";
            this.batchControlTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // inspectBtn
            // 
            this.inspectBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.inspectBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.inspectBtn.Location = new System.Drawing.Point(0, 333);
            this.inspectBtn.Name = "inspectBtn";
            this.inspectBtn.Size = new System.Drawing.Size(55, 23);
            this.inspectBtn.TabIndex = 7;
            this.inspectBtn.Text = "Inspect";
            this.sissleToolTip.SetToolTip(this.inspectBtn, "\"Inspects Batches or Steps in a Batch\"");
            this.inspectBtn.UseVisualStyleBackColor = true;
            this.inspectBtn.Click += new System.EventHandler(this.inspectBtn_Click);
            // 
            // batchName
            // 
            this.batchName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.batchName.Location = new System.Drawing.Point(0, 363);
            this.batchName.Name = "batchName";
            this.batchName.Size = new System.Drawing.Size(55, 20);
            this.batchName.TabIndex = 3;
            this.sissleToolTip.SetToolTip(this.batchName, "Batch Names");
            // 
            // runBtn
            // 
            this.runBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.runBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.runBtn.Location = new System.Drawing.Point(0, 304);
            this.runBtn.Name = "runBtn";
            this.runBtn.Size = new System.Drawing.Size(55, 23);
            this.runBtn.TabIndex = 6;
            this.runBtn.Text = "Run";
            this.sissleToolTip.SetToolTip(this.runBtn, "\"Run a Batch\"");
            this.runBtn.UseVisualStyleBackColor = true;
            this.runBtn.Click += new System.EventHandler(this.runBtn_Click);
            // 
            // batchBtn
            // 
            this.batchBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.batchBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.batchBtn.Location = new System.Drawing.Point(0, 273);
            this.batchBtn.Name = "batchBtn";
            this.batchBtn.Size = new System.Drawing.Size(55, 23);
            this.batchBtn.TabIndex = 5;
            this.batchBtn.Text = "Batch";
            this.sissleToolTip.SetToolTip(this.batchBtn, "\"Flop Switch. Create Batch File / Normal Non Batch Mode\"");
            this.batchBtn.UseVisualStyleBackColor = true;
            this.batchBtn.Click += new System.EventHandler(this.batchBtn_Click);
            // 
            // localDeleteBtn
            // 
            this.localDeleteBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.localDeleteBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.localDeleteBtn.Location = new System.Drawing.Point(0, 25);
            this.localDeleteBtn.Name = "localDeleteBtn";
            this.localDeleteBtn.Size = new System.Drawing.Size(55, 23);
            this.localDeleteBtn.TabIndex = 0;
            this.localDeleteBtn.Text = "Delete";
            this.sissleToolTip.SetToolTip(this.localDeleteBtn, "\"Delete Local PC Folders or Files\"");
            this.localDeleteBtn.UseVisualStyleBackColor = true;
            this.localDeleteBtn.Click += new System.EventHandler(this.localDeleteBtn_Click);
            // 
            // LocalMkDirTextBox
            // 
            this.LocalMkDirTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LocalMkDirTextBox.Location = new System.Drawing.Point(0, 89);
            this.LocalMkDirTextBox.Name = "LocalMkDirTextBox";
            this.LocalMkDirTextBox.Size = new System.Drawing.Size(55, 20);
            this.LocalMkDirTextBox.TabIndex = 1;
            // 
            // LocalMkDirButton
            // 
            this.LocalMkDirButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LocalMkDirButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LocalMkDirButton.Location = new System.Drawing.Point(0, 61);
            this.LocalMkDirButton.Name = "LocalMkDirButton";
            this.LocalMkDirButton.Size = new System.Drawing.Size(55, 23);
            this.LocalMkDirButton.TabIndex = 2;
            this.LocalMkDirButton.Text = "MkDir";
            this.sissleToolTip.SetToolTip(this.LocalMkDirButton, "\"Create New Folder on the Local PC\"");
            this.LocalMkDirButton.UseVisualStyleBackColor = true;
            this.LocalMkDirButton.Click += new System.EventHandler(this.LocalMkDir_Click);
            // 
            // S3RemotePanel
            // 
            this.S3RemotePanel.Controls.Add(this.displayBtn);
            this.S3RemotePanel.Controls.Add(this.displayModeTextBox);
            this.S3RemotePanel.Controls.Add(this.synchBtn);
            this.S3RemotePanel.Controls.Add(this.changeMetaDataBtn);
            this.S3RemotePanel.Controls.Add(this.moveBtn);
            this.S3RemotePanel.Controls.Add(this.renameBtn);
            this.S3RemotePanel.Controls.Add(this.copyBtn);
            this.S3RemotePanel.Controls.Add(this.deleteBucket);
            this.S3RemotePanel.Controls.Add(this.ACLBtn);
            this.S3RemotePanel.Controls.Add(this.DBS3Btn);
            this.S3RemotePanel.Controls.Add(this.RemoteMkDirTextBox);
            this.S3RemotePanel.Controls.Add(this.RemoteMkDirButton);
            this.S3RemotePanel.Controls.Add(this.remoteDeleteBtn);
            this.S3RemotePanel.Location = new System.Drawing.Point(910, 89);
            this.S3RemotePanel.Name = "S3RemotePanel";
            this.S3RemotePanel.Size = new System.Drawing.Size(55, 532);
            this.S3RemotePanel.TabIndex = 4;
            this.sissleToolTip.SetToolTip(this.S3RemotePanel, "Remote S3 Commands");
            // 
            // displayBtn
            // 
            this.displayBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.displayBtn.Location = new System.Drawing.Point(-1, 491);
            this.displayBtn.Name = "displayBtn";
            this.displayBtn.Size = new System.Drawing.Size(55, 23);
            this.displayBtn.TabIndex = 14;
            this.displayBtn.Text = "Display";
            this.sissleToolTip.SetToolTip(this.displayBtn, "Display Files - Involves a Download");
            this.displayBtn.UseVisualStyleBackColor = true;
            this.displayBtn.Click += new System.EventHandler(this.displayBtn_Click);
            // 
            // displayModeTextBox
            // 
            this.displayModeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.displayModeTextBox.Location = new System.Drawing.Point(0, 27);
            this.displayModeTextBox.Multiline = true;
            this.displayModeTextBox.Name = "displayModeTextBox";
            this.displayModeTextBox.ReadOnly = true;
            this.displayModeTextBox.Size = new System.Drawing.Size(55, 36);
            this.displayModeTextBox.TabIndex = 13;
            this.displayModeTextBox.Text = "Display Mode";
            this.displayModeTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // synchBtn
            // 
            this.synchBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.synchBtn.Location = new System.Drawing.Point(0, 405);
            this.synchBtn.Name = "synchBtn";
            this.synchBtn.Size = new System.Drawing.Size(55, 23);
            this.synchBtn.TabIndex = 10;
            this.synchBtn.Text = "Synch";
            this.sissleToolTip.SetToolTip(this.synchBtn, "\"Synchronize 2 Folders on S3\"");
            this.synchBtn.UseVisualStyleBackColor = true;
            this.synchBtn.Click += new System.EventHandler(this.synchBtn_Click);
            // 
            // changeMetaDataBtn
            // 
            this.changeMetaDataBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.changeMetaDataBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.changeMetaDataBtn.Location = new System.Drawing.Point(0, 447);
            this.changeMetaDataBtn.Name = "changeMetaDataBtn";
            this.changeMetaDataBtn.Size = new System.Drawing.Size(55, 38);
            this.changeMetaDataBtn.TabIndex = 9;
            this.changeMetaDataBtn.Text = "Alter\r\nMeta";
            this.sissleToolTip.SetToolTip(this.changeMetaDataBtn, "\"When Armed will alter Folders and Files on S3\"");
            this.changeMetaDataBtn.UseVisualStyleBackColor = true;
            this.changeMetaDataBtn.Click += new System.EventHandler(this.changMetaDataBtn_Click);
            // 
            // moveBtn
            // 
            this.moveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.moveBtn.Location = new System.Drawing.Point(0, 376);
            this.moveBtn.Name = "moveBtn";
            this.moveBtn.Size = new System.Drawing.Size(55, 23);
            this.moveBtn.TabIndex = 8;
            this.moveBtn.Text = "Move";
            this.sissleToolTip.SetToolTip(this.moveBtn, "\"Move Folders and Files on S3 to another Folder on S3\"");
            this.moveBtn.UseVisualStyleBackColor = true;
            this.moveBtn.Click += new System.EventHandler(this.moveBtn_Click);
            // 
            // renameBtn
            // 
            this.renameBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.renameBtn.Location = new System.Drawing.Point(0, 347);
            this.renameBtn.Name = "renameBtn";
            this.renameBtn.Size = new System.Drawing.Size(55, 23);
            this.renameBtn.TabIndex = 7;
            this.renameBtn.Text = "Rename";
            this.sissleToolTip.SetToolTip(this.renameBtn, "\"Rename a Single File on S3\"");
            this.renameBtn.UseVisualStyleBackColor = true;
            this.renameBtn.Click += new System.EventHandler(this.renameBtn_Click);
            // 
            // copyBtn
            // 
            this.copyBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.copyBtn.Location = new System.Drawing.Point(0, 318);
            this.copyBtn.Name = "copyBtn";
            this.copyBtn.Size = new System.Drawing.Size(55, 23);
            this.copyBtn.TabIndex = 6;
            this.copyBtn.Text = "Copy";
            this.sissleToolTip.SetToolTip(this.copyBtn, "\"Copy Folders and Files on S3 to another Folder on S3\"");
            this.copyBtn.UseVisualStyleBackColor = true;
            this.copyBtn.Click += new System.EventHandler(this.copyBtn_Click);
            // 
            // deleteBucket
            // 
            this.deleteBucket.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.deleteBucket.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.deleteBucket.Location = new System.Drawing.Point(0, 263);
            this.deleteBucket.Name = "deleteBucket";
            this.deleteBucket.Size = new System.Drawing.Size(55, 39);
            this.deleteBucket.TabIndex = 5;
            this.deleteBucket.Text = "Delete Bucket";
            this.sissleToolTip.SetToolTip(this.deleteBucket, "\"Delete Bucket and Content\"");
            this.deleteBucket.UseVisualStyleBackColor = true;
            this.deleteBucket.Click += new System.EventHandler(this.RemoteDeleteBucket_Click);
            // 
            // ACLBtn
            // 
            this.ACLBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ACLBtn.Location = new System.Drawing.Point(0, 221);
            this.ACLBtn.Name = "ACLBtn";
            this.ACLBtn.Size = new System.Drawing.Size(55, 23);
            this.ACLBtn.TabIndex = 4;
            this.ACLBtn.Text = "ACL";
            this.sissleToolTip.SetToolTip(this.ACLBtn, "\"When Armed will change Folders and Files ACLs\"");
            this.ACLBtn.UseVisualStyleBackColor = true;
            this.ACLBtn.Click += new System.EventHandler(this.ACLBtn_Click);
            // 
            // DBS3Btn
            // 
            this.DBS3Btn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DBS3Btn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DBS3Btn.Location = new System.Drawing.Point(0, 0);
            this.DBS3Btn.Name = "DBS3Btn";
            this.DBS3Btn.Size = new System.Drawing.Size(55, 23);
            this.DBS3Btn.TabIndex = 5;
            this.DBS3Btn.Text = "S3";
            this.sissleToolTip.SetToolTip(this.DBS3Btn, "\"Filp Switch, S3 Display / DB Display Entries taken from S3 or quickly from DataB" +
        "ase DB\"");
            this.DBS3Btn.UseVisualStyleBackColor = true;
            this.DBS3Btn.Click += new System.EventHandler(this.DBS3Btn_Click);
            // 
            // RemoteMkDirTextBox
            // 
            this.RemoteMkDirTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoteMkDirTextBox.Location = new System.Drawing.Point(0, 185);
            this.RemoteMkDirTextBox.Name = "RemoteMkDirTextBox";
            this.RemoteMkDirTextBox.Size = new System.Drawing.Size(55, 20);
            this.RemoteMkDirTextBox.TabIndex = 2;
            this.sissleToolTip.SetToolTip(this.RemoteMkDirTextBox, "New Bucket or Folder Name");
            // 
            // RemoteMkDirButton
            // 
            this.RemoteMkDirButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RemoteMkDirButton.Location = new System.Drawing.Point(0, 120);
            this.RemoteMkDirButton.Name = "RemoteMkDirButton";
            this.RemoteMkDirButton.Size = new System.Drawing.Size(55, 60);
            this.RemoteMkDirButton.TabIndex = 1;
            this.RemoteMkDirButton.Text = "MkDir or Create Bucket";
            this.sissleToolTip.SetToolTip(this.RemoteMkDirButton, "\"Create New Folder or Bucket on S3\"");
            this.RemoteMkDirButton.UseVisualStyleBackColor = true;
            this.RemoteMkDirButton.Click += new System.EventHandler(this.RemoteMkDir_Click);
            // 
            // remoteDeleteBtn
            // 
            this.remoteDeleteBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.remoteDeleteBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.remoteDeleteBtn.Location = new System.Drawing.Point(0, 82);
            this.remoteDeleteBtn.Name = "remoteDeleteBtn";
            this.remoteDeleteBtn.Size = new System.Drawing.Size(55, 23);
            this.remoteDeleteBtn.TabIndex = 0;
            this.remoteDeleteBtn.Text = "Delete";
            this.sissleToolTip.SetToolTip(this.remoteDeleteBtn, "\"Delete S3Folders or Files\"");
            this.remoteDeleteBtn.UseVisualStyleBackColor = true;
            this.remoteDeleteBtn.Click += new System.EventHandler(this.RemoteDeleteKey_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.aCLToolStripMenuItem,
            this.aboutToolStripMenuItem1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(964, 24);
            this.menuStrip1.TabIndex = 6;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem1,
            this.resetToolStripMenuItem,
            this.retryDownloadToolStripMenuItem,
            this.recoverDBToolStripMenuItem,
            this.maintenanceDBToolStripMenuItem,
            this.headersToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "&Options";
            // 
            // optionsToolStripMenuItem1
            // 
            this.optionsToolStripMenuItem1.Name = "optionsToolStripMenuItem1";
            this.optionsToolStripMenuItem1.Size = new System.Drawing.Size(161, 22);
            this.optionsToolStripMenuItem1.Text = "&Options";
            this.optionsToolStripMenuItem1.Click += new System.EventHandler(this.OptionDialog_Load);
            // 
            // resetToolStripMenuItem
            // 
            this.resetToolStripMenuItem.Name = "resetToolStripMenuItem";
            this.resetToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.resetToolStripMenuItem.Text = "Re&set";
            this.resetToolStripMenuItem.Click += new System.EventHandler(this.resetToolStripMenuItem_Click);
            // 
            // retryDownloadToolStripMenuItem
            // 
            this.retryDownloadToolStripMenuItem.Name = "retryDownloadToolStripMenuItem";
            this.retryDownloadToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.retryDownloadToolStripMenuItem.Text = "Retry &Download";
            this.retryDownloadToolStripMenuItem.Click += new System.EventHandler(this.retryDownloadToolStripMenuItem_Click);
            // 
            // recoverDBToolStripMenuItem
            // 
            this.recoverDBToolStripMenuItem.Name = "recoverDBToolStripMenuItem";
            this.recoverDBToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.recoverDBToolStripMenuItem.Text = "&Recover DB";
            this.recoverDBToolStripMenuItem.Click += new System.EventHandler(this.recoverDBToolStripMenuItem_Click);
            // 
            // maintenanceDBToolStripMenuItem
            // 
            this.maintenanceDBToolStripMenuItem.Name = "maintenanceDBToolStripMenuItem";
            this.maintenanceDBToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.maintenanceDBToolStripMenuItem.Text = "&Maintenance DB";
            this.maintenanceDBToolStripMenuItem.Click += new System.EventHandler(this.maintenanceDBToolStripMenuItem_Click);
            // 
            // headersToolStripMenuItem
            // 
            this.headersToolStripMenuItem.Name = "headersToolStripMenuItem";
            this.headersToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.headersToolStripMenuItem.Text = "&Headers";
            this.headersToolStripMenuItem.Click += new System.EventHandler(this.headersToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localLargeToolStripMenuItem,
            this.localSmallIconsToolStripMenuItem,
            this.localDetailsToolStripMenuItem,
            this.toolStripSeparator1,
            this.remoteLargeIconsToolStripMenuItem,
            this.remoteSmallIconsToolStripMenuItem,
            this.remoteDetailsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // localLargeToolStripMenuItem
            // 
            this.localLargeToolStripMenuItem.CheckOnClick = true;
            this.localLargeToolStripMenuItem.Name = "localLargeToolStripMenuItem";
            this.localLargeToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.localLargeToolStripMenuItem.Text = "&Local Large Icons";
            this.localLargeToolStripMenuItem.Click += new System.EventHandler(this.localLargeIconsToolStripMenuItem_Click);
            // 
            // localSmallIconsToolStripMenuItem
            // 
            this.localSmallIconsToolStripMenuItem.CheckOnClick = true;
            this.localSmallIconsToolStripMenuItem.Name = "localSmallIconsToolStripMenuItem";
            this.localSmallIconsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.localSmallIconsToolStripMenuItem.Text = "L&ocal Small Icons";
            this.localSmallIconsToolStripMenuItem.Click += new System.EventHandler(this.localSmallIconsToolStripMenuItem_Click);
            // 
            // localDetailsToolStripMenuItem
            // 
            this.localDetailsToolStripMenuItem.Checked = true;
            this.localDetailsToolStripMenuItem.CheckOnClick = true;
            this.localDetailsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.localDetailsToolStripMenuItem.Name = "localDetailsToolStripMenuItem";
            this.localDetailsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.localDetailsToolStripMenuItem.Text = "Lo&cal Details";
            this.localDetailsToolStripMenuItem.Click += new System.EventHandler(this.localDetailsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
            // 
            // remoteLargeIconsToolStripMenuItem
            // 
            this.remoteLargeIconsToolStripMenuItem.Name = "remoteLargeIconsToolStripMenuItem";
            this.remoteLargeIconsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.remoteLargeIconsToolStripMenuItem.Text = "&Remote Large Icons";
            this.remoteLargeIconsToolStripMenuItem.Click += new System.EventHandler(this.remoteLargeIconsToolStripMenuItem_Click);
            // 
            // remoteSmallIconsToolStripMenuItem
            // 
            this.remoteSmallIconsToolStripMenuItem.Name = "remoteSmallIconsToolStripMenuItem";
            this.remoteSmallIconsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.remoteSmallIconsToolStripMenuItem.Text = "R&emote Small Icons";
            this.remoteSmallIconsToolStripMenuItem.Click += new System.EventHandler(this.remoteSmallIconsToolStripMenuItem_Click);
            // 
            // remoteDetailsToolStripMenuItem
            // 
            this.remoteDetailsToolStripMenuItem.Checked = true;
            this.remoteDetailsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.remoteDetailsToolStripMenuItem.Name = "remoteDetailsToolStripMenuItem";
            this.remoteDetailsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.remoteDetailsToolStripMenuItem.Text = "Re&mote Details";
            this.remoteDetailsToolStripMenuItem.Click += new System.EventHandler(this.remoteDetailsToolStripMenuItem_Click);
            // 
            // aCLToolStripMenuItem
            // 
            this.aCLToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readACLToolStripMenuItem});
            this.aCLToolStripMenuItem.Name = "aCLToolStripMenuItem";
            this.aCLToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
            this.aCLToolStripMenuItem.Text = "&ACL";
            // 
            // readACLToolStripMenuItem
            // 
            this.readACLToolStripMenuItem.Name = "readACLToolStripMenuItem";
            this.readACLToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.readACLToolStripMenuItem.Text = "Read &ACL";
            this.readACLToolStripMenuItem.Click += new System.EventHandler(this.readACLToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem1
            // 
            this.aboutToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem2,
            this.toolStripMenuItem1});
            this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
            this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(52, 20);
            this.aboutToolStripMenuItem1.Text = "A&bout";
            // 
            // aboutToolStripMenuItem2
            // 
            this.aboutToolStripMenuItem2.Name = "aboutToolStripMenuItem2";
            this.aboutToolStripMenuItem2.Size = new System.Drawing.Size(173, 22);
            this.aboutToolStripMenuItem2.Text = "A&bout";
            this.aboutToolStripMenuItem2.Click += new System.EventHandler(this.aboutToolStripMenuItem2_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(173, 22);
            this.toolStripMenuItem1.Text = "&Check For Updates";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.checkUpdatesStripMenuItem_Click);
            // 
            // localFolderTextBox
            // 
            this.localFolderTextBox.Location = new System.Drawing.Point(110, 10);
            this.localFolderTextBox.Name = "localFolderTextBox";
            this.localFolderTextBox.ReadOnly = true;
            this.localFolderTextBox.Size = new System.Drawing.Size(270, 20);
            this.localFolderTextBox.TabIndex = 7;
            // 
            // remoteFolderTextBox
            // 
            this.remoteFolderTextBox.Location = new System.Drawing.Point(110, 10);
            this.remoteFolderTextBox.Name = "remoteFolderTextBox";
            this.remoteFolderTextBox.ReadOnly = true;
            this.remoteFolderTextBox.Size = new System.Drawing.Size(270, 20);
            this.remoteFolderTextBox.TabIndex = 9;
            // 
            // localRefreshBtn
            // 
            this.localRefreshBtn.Image = global::S3Transfer.Properties.Resources.viewrefresh1;
            this.localRefreshBtn.Location = new System.Drawing.Point(6, 7);
            this.localRefreshBtn.Name = "localRefreshBtn";
            this.localRefreshBtn.Size = new System.Drawing.Size(30, 30);
            this.localRefreshBtn.TabIndex = 13;
            this.sissleToolTip.SetToolTip(this.localRefreshBtn, "\"Refresh Local PC Window\"");
            this.localRefreshBtn.UseVisualStyleBackColor = true;
            this.localRefreshBtn.Click += new System.EventHandler(this.localRefreshBtn_Click);
            // 
            // UpRemoteBtn
            // 
            this.UpRemoteBtn.Image = global::S3Transfer.Properties.Resources.goup;
            this.UpRemoteBtn.Location = new System.Drawing.Point(38, 7);
            this.UpRemoteBtn.Name = "UpRemoteBtn";
            this.UpRemoteBtn.Size = new System.Drawing.Size(30, 30);
            this.UpRemoteBtn.TabIndex = 12;
            this.sissleToolTip.SetToolTip(this.UpRemoteBtn, "\"Move Up One Folder Level\"");
            this.UpRemoteBtn.UseVisualStyleBackColor = true;
            this.UpRemoteBtn.Click += new System.EventHandler(this.UpRemoteBtn_Click);
            // 
            // upLocalBtn
            // 
            this.upLocalBtn.Image = global::S3Transfer.Properties.Resources.goup;
            this.upLocalBtn.Location = new System.Drawing.Point(42, 7);
            this.upLocalBtn.Name = "upLocalBtn";
            this.upLocalBtn.Size = new System.Drawing.Size(30, 30);
            this.upLocalBtn.TabIndex = 11;
            this.sissleToolTip.SetToolTip(this.upLocalBtn, "\"Move Up One Folder Level\"");
            this.upLocalBtn.UseVisualStyleBackColor = true;
            this.upLocalBtn.Click += new System.EventHandler(this.upLocalBtn_Click);
            // 
            // remoteFolderDialogBtn
            // 
            this.remoteFolderDialogBtn.Image = global::S3Transfer.Properties.Resources.folder;
            this.remoteFolderDialogBtn.Location = new System.Drawing.Point(74, 7);
            this.remoteFolderDialogBtn.Name = "remoteFolderDialogBtn";
            this.remoteFolderDialogBtn.Size = new System.Drawing.Size(30, 30);
            this.remoteFolderDialogBtn.TabIndex = 10;
            this.sissleToolTip.SetToolTip(this.remoteFolderDialogBtn, "\"Show Tree View of Folders.");
            this.remoteFolderDialogBtn.UseVisualStyleBackColor = true;
            this.remoteFolderDialogBtn.Click += new System.EventHandler(this.remoteFolderDialogBtn_Click);
            // 
            // localFolderDialogBtn
            // 
            this.localFolderDialogBtn.Image = global::S3Transfer.Properties.Resources.folder;
            this.localFolderDialogBtn.Location = new System.Drawing.Point(78, 7);
            this.localFolderDialogBtn.Name = "localFolderDialogBtn";
            this.localFolderDialogBtn.Size = new System.Drawing.Size(30, 30);
            this.localFolderDialogBtn.TabIndex = 8;
            this.sissleToolTip.SetToolTip(this.localFolderDialogBtn, "Show Tree View of Folders.");
            this.localFolderDialogBtn.UseVisualStyleBackColor = true;
            this.localFolderDialogBtn.Click += new System.EventHandler(this.FolderDialogBtn_Click);
            // 
            // remotRefreshBtn
            // 
            this.remotRefreshBtn.Image = global::S3Transfer.Properties.Resources.viewrefresh1;
            this.remotRefreshBtn.Location = new System.Drawing.Point(2, 7);
            this.remotRefreshBtn.Name = "remotRefreshBtn";
            this.remotRefreshBtn.Size = new System.Drawing.Size(30, 30);
            this.remotRefreshBtn.TabIndex = 14;
            this.sissleToolTip.SetToolTip(this.remotRefreshBtn, "\"Refresh Remote S3 Window\"");
            this.remotRefreshBtn.UseVisualStyleBackColor = true;
            this.remotRefreshBtn.Click += new System.EventHandler(this.remoteRefreshBtn_Click);
            // 
            // localFolderPanel
            // 
            this.localFolderPanel.Controls.Add(this.localRefreshBtn);
            this.localFolderPanel.Controls.Add(this.upLocalBtn);
            this.localFolderPanel.Controls.Add(this.localFolderDialogBtn);
            this.localFolderPanel.Controls.Add(this.localFolderTextBox);
            this.localFolderPanel.Location = new System.Drawing.Point(0, 24);
            this.localFolderPanel.Name = "localFolderPanel";
            this.localFolderPanel.Size = new System.Drawing.Size(380, 40);
            this.localFolderPanel.TabIndex = 16;
            // 
            // remoteFolderPanel
            // 
            this.remoteFolderPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.remoteFolderPanel.Controls.Add(this.remotRefreshBtn);
            this.remoteFolderPanel.Controls.Add(this.UpRemoteBtn);
            this.remoteFolderPanel.Controls.Add(this.remoteFolderDialogBtn);
            this.remoteFolderPanel.Controls.Add(this.remoteFolderTextBox);
            this.remoteFolderPanel.Location = new System.Drawing.Point(521, 24);
            this.remoteFolderPanel.Name = "remoteFolderPanel";
            this.remoteFolderPanel.Size = new System.Drawing.Size(380, 40);
            this.remoteFolderPanel.TabIndex = 17;
            // 
            // localContextMenuStrip
            // 
            this.localContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localMkDirToolStripMenuItem,
            this.localDeleteToolStripMenuItem1,
            this.localRefreshToolStripMenuItem,
            this.localUpOneToolStripMenuItem,
            this.localTreeFolderToolStripMenuItem});
            this.localContextMenuStrip.Name = "localContextMenuStrip";
            this.localContextMenuStrip.Size = new System.Drawing.Size(139, 114);
            this.localContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.localContextMenuStrip_Opening);
            // 
            // localMkDirToolStripMenuItem
            // 
            this.localMkDirToolStripMenuItem.Name = "localMkDirToolStripMenuItem";
            this.localMkDirToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.localMkDirToolStripMenuItem.Text = "MkDir";
            this.localMkDirToolStripMenuItem.Click += new System.EventHandler(this.localMkDirToolStripMenuItem_Click);
            // 
            // localDeleteToolStripMenuItem1
            // 
            this.localDeleteToolStripMenuItem1.Name = "localDeleteToolStripMenuItem1";
            this.localDeleteToolStripMenuItem1.Size = new System.Drawing.Size(138, 22);
            this.localDeleteToolStripMenuItem1.Text = "Delete";
            this.localDeleteToolStripMenuItem1.Click += new System.EventHandler(this.localDeleteToolStripMenuItem1_Click);
            // 
            // localRefreshToolStripMenuItem
            // 
            this.localRefreshToolStripMenuItem.Name = "localRefreshToolStripMenuItem";
            this.localRefreshToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.localRefreshToolStripMenuItem.Text = "Refresh";
            this.localRefreshToolStripMenuItem.Click += new System.EventHandler(this.localRefreshToolStripMenuItem_Click);
            // 
            // localUpOneToolStripMenuItem
            // 
            this.localUpOneToolStripMenuItem.Name = "localUpOneToolStripMenuItem";
            this.localUpOneToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.localUpOneToolStripMenuItem.Text = "Up One";
            this.localUpOneToolStripMenuItem.Click += new System.EventHandler(this.localUpOneToolStripMenuItem_Click);
            // 
            // localTreeFolderToolStripMenuItem
            // 
            this.localTreeFolderToolStripMenuItem.Name = "localTreeFolderToolStripMenuItem";
            this.localTreeFolderToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.localTreeFolderToolStripMenuItem.Text = "Tree Folders";
            this.localTreeFolderToolStripMenuItem.Click += new System.EventHandler(this.localTreeFolderToolStripMenuItem_Click);
            // 
            // remoteContextMenuStrip
            // 
            this.remoteContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createBucketToolStripMenuItem,
            this.remoteMkDirToolStripMenuItem1,
            this.deleteBucketToolStripMenuItem,
            this.remoteDeleteToolStripMenuItem,
            this.readACLToolStripMenuItem1,
            this.setACLsToolStripMenuItem,
            this.remotRefreshToolStripMenuItem,
            this.remoteUpOneToolStripMenuItem,
            this.remoteTreeFoldersToolStripMenuItem,
            this.externalBucketsToolStripMenuItem,
            this.toolStripSeparator3,
            this.copyToolStripMenuItem,
            this.renameToolStripMenuItem,
            this.moveToolStripMenuItem,
            this.synchToolStripMenuItem,
            this.toolStripSeparator4,
            this.cloudFrontToolStripMenuItem,
            this.webLinkToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.toolStripSeparator2,
            this.searchToolStripMenuItem});
            this.remoteContextMenuStrip.Name = "remoteContextMenuStrip";
            this.remoteContextMenuStrip.Size = new System.Drawing.Size(160, 418);
            this.remoteContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.remoteContextMenuStrip_Opening);
            // 
            // createBucketToolStripMenuItem
            // 
            this.createBucketToolStripMenuItem.Name = "createBucketToolStripMenuItem";
            this.createBucketToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.createBucketToolStripMenuItem.Text = "Create Bucket";
            this.createBucketToolStripMenuItem.Click += new System.EventHandler(this.createBucketToolStripMenuItem_Click);
            // 
            // remoteMkDirToolStripMenuItem1
            // 
            this.remoteMkDirToolStripMenuItem1.Name = "remoteMkDirToolStripMenuItem1";
            this.remoteMkDirToolStripMenuItem1.Size = new System.Drawing.Size(159, 22);
            this.remoteMkDirToolStripMenuItem1.Text = "MkDir";
            this.remoteMkDirToolStripMenuItem1.Click += new System.EventHandler(this.mkDirToolStripMenuItem1_Click);
            // 
            // deleteBucketToolStripMenuItem
            // 
            this.deleteBucketToolStripMenuItem.Name = "deleteBucketToolStripMenuItem";
            this.deleteBucketToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.deleteBucketToolStripMenuItem.Text = "Delete Bucket";
            this.deleteBucketToolStripMenuItem.Click += new System.EventHandler(this.deleteBucketToolStripMenuItem_Click);
            // 
            // remoteDeleteToolStripMenuItem
            // 
            this.remoteDeleteToolStripMenuItem.Name = "remoteDeleteToolStripMenuItem";
            this.remoteDeleteToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.remoteDeleteToolStripMenuItem.Text = "Delete";
            this.remoteDeleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // readACLToolStripMenuItem1
            // 
            this.readACLToolStripMenuItem1.Name = "readACLToolStripMenuItem1";
            this.readACLToolStripMenuItem1.Size = new System.Drawing.Size(159, 22);
            this.readACLToolStripMenuItem1.Text = "Read ACL";
            this.readACLToolStripMenuItem1.Click += new System.EventHandler(this.readACLToolStripMenuItem1_Click);
            // 
            // setACLsToolStripMenuItem
            // 
            this.setACLsToolStripMenuItem.Name = "setACLsToolStripMenuItem";
            this.setACLsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.setACLsToolStripMenuItem.Text = "Set ACLs";
            this.setACLsToolStripMenuItem.Click += new System.EventHandler(this.setACLsToolStripMenuItem_Click);
            // 
            // remotRefreshToolStripMenuItem
            // 
            this.remotRefreshToolStripMenuItem.Name = "remotRefreshToolStripMenuItem";
            this.remotRefreshToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.remotRefreshToolStripMenuItem.Text = "Refresh";
            this.remotRefreshToolStripMenuItem.Click += new System.EventHandler(this.remotRefreshToolStripMenuItem_Click);
            // 
            // remoteUpOneToolStripMenuItem
            // 
            this.remoteUpOneToolStripMenuItem.Name = "remoteUpOneToolStripMenuItem";
            this.remoteUpOneToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.remoteUpOneToolStripMenuItem.Text = "Up One";
            this.remoteUpOneToolStripMenuItem.Click += new System.EventHandler(this.remoteUpOneToolStripMenuItem_Click);
            // 
            // remoteTreeFoldersToolStripMenuItem
            // 
            this.remoteTreeFoldersToolStripMenuItem.Name = "remoteTreeFoldersToolStripMenuItem";
            this.remoteTreeFoldersToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.remoteTreeFoldersToolStripMenuItem.Text = "Tree Folders";
            this.remoteTreeFoldersToolStripMenuItem.Click += new System.EventHandler(this.remoteTreeFoldersToolStripMenuItem_Click);
            // 
            // externalBucketsToolStripMenuItem
            // 
            this.externalBucketsToolStripMenuItem.Name = "externalBucketsToolStripMenuItem";
            this.externalBucketsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.externalBucketsToolStripMenuItem.Text = "External Buckets";
            this.externalBucketsToolStripMenuItem.Click += new System.EventHandler(this.externalBucketsToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(156, 6);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // renameToolStripMenuItem
            // 
            this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
            this.renameToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.renameToolStripMenuItem.Text = "Rename";
            this.renameToolStripMenuItem.Click += new System.EventHandler(this.renameToolStripMenuItem_Click);
            // 
            // moveToolStripMenuItem
            // 
            this.moveToolStripMenuItem.Name = "moveToolStripMenuItem";
            this.moveToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.moveToolStripMenuItem.Text = "Move";
            this.moveToolStripMenuItem.Click += new System.EventHandler(this.moveToolStripMenuItem_Click);
            // 
            // synchToolStripMenuItem
            // 
            this.synchToolStripMenuItem.Name = "synchToolStripMenuItem";
            this.synchToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.synchToolStripMenuItem.Text = "Synch";
            this.synchToolStripMenuItem.Click += new System.EventHandler(this.synchToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(156, 6);
            // 
            // cloudFrontToolStripMenuItem
            // 
            this.cloudFrontToolStripMenuItem.Name = "cloudFrontToolStripMenuItem";
            this.cloudFrontToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.cloudFrontToolStripMenuItem.Text = "Cloud Front...";
            this.cloudFrontToolStripMenuItem.Click += new System.EventHandler(this.cloudFrontToolStripMenuItem_Click);
            // 
            // webLinkToolStripMenuItem
            // 
            this.webLinkToolStripMenuItem.Name = "webLinkToolStripMenuItem";
            this.webLinkToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.webLinkToolStripMenuItem.Text = "&Web Link ...";
            this.webLinkToolStripMenuItem.Click += new System.EventHandler(this.webLinkToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.convertFolderToolStripMenuItem,
            this.alterMetaDataDialogToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // convertFolderToolStripMenuItem
            // 
            this.convertFolderToolStripMenuItem.Name = "convertFolderToolStripMenuItem";
            this.convertFolderToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.convertFolderToolStripMenuItem.Text = "Convert Folder";
            this.convertFolderToolStripMenuItem.Click += new System.EventHandler(this.convertFolderToolStripMenuItem_Click);
            // 
            // alterMetaDataDialogToolStripMenuItem
            // 
            this.alterMetaDataDialogToolStripMenuItem.Name = "alterMetaDataDialogToolStripMenuItem";
            this.alterMetaDataDialogToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.alterMetaDataDialogToolStripMenuItem.Text = "Alter MetaData Dialog";
            this.alterMetaDataDialogToolStripMenuItem.Click += new System.EventHandler(this.alterMetaDataDialogToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(156, 6);
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.searchToolStripMenuItem.Text = "Search";
            this.searchToolStripMenuItem.Click += new System.EventHandler(this.searchToolStripMenuItem_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.localItemsStatusLabel,
            this.toolStripStatusLabel2,
            this.localSizeStatusLabel,
            this.toolStripStatusLabel3,
            this.toolStripStatusLabel4,
            this.remoteItemStripStatusLabel,
            this.toolStripStatusLabel5,
            this.remoteSizeStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 623);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(964, 22);
            this.statusStrip1.TabIndex = 20;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(36, 17);
            this.toolStripStatusLabel1.Text = "Items";
            // 
            // localItemsStatusLabel
            // 
            this.localItemsStatusLabel.Name = "localItemsStatusLabel";
            this.localItemsStatusLabel.Size = new System.Drawing.Size(13, 17);
            this.localItemsStatusLabel.Text = "0";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(27, 17);
            this.toolStripStatusLabel2.Text = "Size";
            // 
            // localSizeStatusLabel
            // 
            this.localSizeStatusLabel.Name = "localSizeStatusLabel";
            this.localSizeStatusLabel.Size = new System.Drawing.Size(13, 17);
            this.localSizeStatusLabel.Text = "0";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(771, 17);
            this.toolStripStatusLabel3.Spring = true;
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            this.toolStripStatusLabel4.Size = new System.Drawing.Size(36, 17);
            this.toolStripStatusLabel4.Text = "Items";
            // 
            // remoteItemStripStatusLabel
            // 
            this.remoteItemStripStatusLabel.Name = "remoteItemStripStatusLabel";
            this.remoteItemStripStatusLabel.Size = new System.Drawing.Size(13, 17);
            this.remoteItemStripStatusLabel.Text = "0";
            // 
            // toolStripStatusLabel5
            // 
            this.toolStripStatusLabel5.Name = "toolStripStatusLabel5";
            this.toolStripStatusLabel5.Size = new System.Drawing.Size(27, 17);
            this.toolStripStatusLabel5.Text = "Size";
            // 
            // remoteSizeStripStatusLabel
            // 
            this.remoteSizeStripStatusLabel.Name = "remoteSizeStripStatusLabel";
            this.remoteSizeStripStatusLabel.Size = new System.Drawing.Size(13, 17);
            this.remoteSizeStripStatusLabel.Text = "0";
            // 
            // sissleToolTip
            // 
            this.sissleToolTip.AutoPopDelay = 5000;
            this.sissleToolTip.InitialDelay = 500;
            this.sissleToolTip.ReshowDelay = 100;
            // 
            // s3RemoteFileSystem
            // 
            this.s3RemoteFileSystem.AllowParentFolderSelection = true;
            this.s3RemoteFileSystem.ArrFolderItems = null;
            this.s3RemoteFileSystem.ContextMenuStrip = this.remoteContextMenuStrip;
            this.s3RemoteFileSystem.CurrentDir = null;
            this.s3RemoteFileSystem.DirItems = ((long)(0));
            this.s3RemoteFileSystem.DirSize = ((long)(0));
            this.s3RemoteFileSystem.DisableControl = false;
            this.s3RemoteFileSystem.DisplayDateColumn = true;
            this.s3RemoteFileSystem.DisplayNameColumn = true;
            this.s3RemoteFileSystem.DisplaySizeColumn = true;
            this.s3RemoteFileSystem.DisplayTypeColumn = true;
            this.s3RemoteFileSystem.FolderItems = null;
            this.s3RemoteFileSystem.FullRowSelect = true;
            this.s3RemoteFileSystem.GrabItemsAutoEvent = null;
            this.s3RemoteFileSystem.HideSelection = false;
            this.s3RemoteFileSystem.Location = new System.Drawing.Point(510, 90);
            this.s3RemoteFileSystem.Name = "s3RemoteFileSystem";
            this.s3RemoteFileSystem.Size = new System.Drawing.Size(400, 532);
            this.s3RemoteFileSystem.TabIndex = 1;
            this.s3RemoteFileSystem.UseCompatibleStateImageBehavior = false;
            this.s3RemoteFileSystem.View = System.Windows.Forms.View.Details;
            this.s3RemoteFileSystem.VirtualMode = true;
            this.s3RemoteFileSystem.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.RemoteColumn_Click);
            this.s3RemoteFileSystem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.s3RemoteFileSystem_KeyDown);
            // 
            // localFileSystem
            // 
            this.localFileSystem.Alignment = System.Windows.Forms.ListViewAlignment.Left;
            this.localFileSystem.AllowParentFolderSelection = true;
            this.localFileSystem.ArrFolderItems = null;
            this.localFileSystem.ContextMenuStrip = this.localContextMenuStrip;
            this.localFileSystem.CurrentDir = null;
            this.localFileSystem.DirItems = ((long)(0));
            this.localFileSystem.DirSize = ((long)(0));
            this.localFileSystem.DisableControl = false;
            this.localFileSystem.DisplayDateColumn = true;
            this.localFileSystem.DisplayNameColumn = true;
            this.localFileSystem.DisplaySizeColumn = true;
            this.localFileSystem.DisplayTypeColumn = true;
            this.localFileSystem.FolderItems = null;
            this.localFileSystem.FullRowSelect = true;
            this.localFileSystem.GrabItemsAutoEvent = null;
            this.localFileSystem.HideSelection = false;
            this.localFileSystem.Location = new System.Drawing.Point(0, 92);
            this.localFileSystem.Name = "localFileSystem";
            this.localFileSystem.Size = new System.Drawing.Size(400, 532);
            this.localFileSystem.TabIndex = 2;
            this.localFileSystem.UseCompatibleStateImageBehavior = false;
            this.localFileSystem.View = System.Windows.Forms.View.Details;
            this.localFileSystem.VirtualMode = true;
            this.localFileSystem.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.LocalColumn_Click);
            this.localFileSystem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.localFileSystem_KeyDown);
            // 
            // AmazonS3Transfer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(964, 645);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.remoteFolderPanel);
            this.Controls.Add(this.localFolderPanel);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.S3RemotePanel);
            this.Controls.Add(this.LocalPanel);
            this.Controls.Add(this.TransferCommandPanel);
            this.Controls.Add(this.s3RemoteFileSystem);
            this.Controls.Add(this.localFileSystem);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AmazonS3Transfer";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "File Transfer for the Amazon S3  -  Sissle-NSE  v ";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.SizeChanged += new System.EventHandler(this.ResizeForm);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormNowClosing);
            this.TransferCommandPanel.ResumeLayout(false);
            this.TransferCommandPanel.PerformLayout();
            this.LocalPanel.ResumeLayout(false);
            this.LocalPanel.PerformLayout();
            this.S3RemotePanel.ResumeLayout(false);
            this.S3RemotePanel.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.localFolderPanel.ResumeLayout(false);
            this.localFolderPanel.PerformLayout();
            this.remoteFolderPanel.ResumeLayout(false);
            this.remoteFolderPanel.PerformLayout();
            this.localContextMenuStrip.ResumeLayout(false);
            this.remoteContextMenuStrip.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
