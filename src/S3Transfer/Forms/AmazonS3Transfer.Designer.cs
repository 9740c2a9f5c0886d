namespace S3Transfer.Forms
{
    public partial class AmazonS3Transfer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel TransferCommandPanel;
        private System.Windows.Forms.Button searchBtn;
        private System.Windows.Forms.TextBox rangeTextBox;
        private System.Windows.Forms.Button rangeButton;
        private System.Windows.Forms.TextBox incexcTextBox;
        private System.Windows.Forms.Button incexcBtn;
        private System.Windows.Forms.TextBox synchTxtBox;
        private System.Windows.Forms.Button Synchronise;
        private System.Windows.Forms.Button downloadButton;
        private System.Windows.Forms.Button uploadButton;
        private System.Windows.Forms.Panel LocalPanel;
        private System.Windows.Forms.TextBox batchNameTextBox;
        private System.Windows.Forms.TextBox batchControlTextBox;
        private System.Windows.Forms.Button inspectBtn;
        private System.Windows.Forms.TextBox batchName;
        private System.Windows.Forms.Button runBtn;
        private System.Windows.Forms.Button batchBtn;
        private System.Windows.Forms.Button localDeleteBtn;
        private System.Windows.Forms.TextBox LocalMkDirTextBox;
        private System.Windows.Forms.Button LocalMkDirButton;
        private System.Windows.Forms.Panel S3RemotePanel;
        private System.Windows.Forms.Button displayBtn;
        private System.Windows.Forms.TextBox displayModeTextBox;
        private System.Windows.Forms.Button synchBtn;
        private System.Windows.Forms.Button changeMetaDataBtn;
        private System.Windows.Forms.Button moveBtn;
        private System.Windows.Forms.Button renameBtn;
        private System.Windows.Forms.Button copyBtn;
        private System.Windows.Forms.Button deleteBucket;
        private System.Windows.Forms.Button ACLBtn;
        private System.Windows.Forms.Button DBS3Btn;
        private System.Windows.Forms.TextBox RemoteMkDirTextBox;
        private System.Windows.Forms.Button RemoteMkDirButton;
        private System.Windows.Forms.Button remoteDeleteBtn;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem retryDownloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recoverDBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem maintenanceDBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem headersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localLargeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localSmallIconsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localDetailsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem remoteLargeIconsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteSmallIconsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteDetailsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aCLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readACLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TextBox localFolderTextBox;
        private System.Windows.Forms.TextBox remoteFolderTextBox;
        private System.Windows.Forms.Button localRefreshBtn;
        private System.Windows.Forms.Button UpRemoteBtn;
        private System.Windows.Forms.Button upLocalBtn;
        private System.Windows.Forms.Button remoteFolderDialogBtn;
        private System.Windows.Forms.Button localFolderDialogBtn;
        private System.Windows.Forms.Button remotRefreshBtn;
        private System.Windows.Forms.Panel localFolderPanel;
        private System.Windows.Forms.Panel remoteFolderPanel;
        private System.Windows.Forms.ContextMenuStrip localContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem localMkDirToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localDeleteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem localRefreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localUpOneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localTreeFolderToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip remoteContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem createBucketToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteMkDirToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem deleteBucketToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteDeleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem readACLToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem setACLsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remotRefreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteUpOneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem remoteTreeFoldersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem externalBucketsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem synchToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem cloudFrontToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem webLinkToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem convertFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alterMetaDataDialogToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel localItemsStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel localSizeStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.ToolStripStatusLabel remoteItemStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel5;
        private System.Windows.Forms.ToolStripStatusLabel remoteSizeStripStatusLabel;
        private System.Windows.Forms.ToolTip sissleToolTip;
        private WindowForms.FileSystemListView s3RemoteFileSystem;
        private WindowForms.FileSystemListView localFileSystem;
    }
}
