using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Source and destination bucket, folder and file of a copy (type 0), move (1), rename (2) or
    /// S3 synch (3) inside S3. An empty destination file keeps the source names. A rename keeps
    /// the source bucket and folder and asks only for the new file name.
    /// </summary>
    public class DlgSourceDestination : Form
    {
        static readonly string[] titles = { "Copy", "Move", "Rename", "S3 Synch" };
        TextBox sourceBucket = new TextBox { Name = "sourceBucket", ReadOnly = true };
        TextBox sourceFolder = new TextBox { Name = "sourceFolder", ReadOnly = true };
        TextBox sourceFile = new TextBox { Name = "sourceFile", ReadOnly = true };
        ComboBox destinationBucket = new ComboBox { Name = "destinationBucket" };
        TextBox destinationFolder = new TextBox { Name = "destinationFolder" };
        TextBox destinationFile = new TextBox { Name = "destinationFile" };

        public DlgSourceDestination(int type)
        {
            int y = 12;
            Text = (type >= 0 && type < titles.Length) ? titles[type] : "Copy";
            foreach (string bucket in Util.Ut.BucketInfo.Keys)
                destinationBucket.Items.Add(bucket);
            DlgLayout.Row(this, "Source bucket", sourceBucket, ref y);
            DlgLayout.Row(this, "Source folder", sourceFolder, ref y);
            DlgLayout.Row(this, "Source file", sourceFile, ref y);
            DlgLayout.Row(this, "Destination bucket", destinationBucket, ref y);
            DlgLayout.Row(this, "Destination folder", destinationFolder, ref y);
            DlgLayout.Row(this, "Destination file", destinationFile, ref y);
            DlgLayout.Buttons(this, y, Text, true);
            if (type == 2)
            {
                destinationBucket.Enabled = false;
                destinationFolder.ReadOnly = true;
            }
        }

        /// <summary>
        /// A folder (or several items) is copied under its own names, so no destination file is
        /// asked for.
        /// </summary>
        public void FolderMkr(bool folder)
        {
            destinationFile.Enabled = !folder;
            if (folder)
                destinationFile.Text = "";
        }

        public string SourceBucket { get { return sourceBucket.Text; } set { sourceBucket.Text = value; } }
        public string SourceFolder { get { return sourceFolder.Text; } set { sourceFolder.Text = value; } }
        public string SourceFile { get { return sourceFile.Text; } set { sourceFile.Text = value; } }
        public string DestinationBucket { get { return destinationBucket.Text; } set { destinationBucket.Text = value; } }
        /// <summary>
        /// A folder typed without its closing "/" is given one: the caller puts names right after it.
        /// </summary>
        public string DestinationFolder
        {
            get { return destinationFolder.Text == "" || destinationFolder.Text.EndsWith("/") ? destinationFolder.Text : destinationFolder.Text + "/"; }
            set { destinationFolder.Text = value; }
        }
        public string DestinationFile { get { return destinationFile.Text; } set { destinationFile.Text = value; } }
    }
}
