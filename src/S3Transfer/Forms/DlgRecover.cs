/*
 * Lays out six labelled rows and a Recover button, and lets the caller fill each row through a
 * string property that reads and writes the label text directly. The button starts disabled and
 * depends on TempFile alone: a non-empty temp file name enables it, and null or empty disables it
 * again. The other properties can therefore be set in any order.
 */
using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Shows the state of an interrupted segmented download and asks whether to resume it. Resume
    /// is offered only when a temp file was named, that is when recovery is possible.
    /// </summary>
    public class DlgRecover : Form
    {
        Label status = new Label();
        Label remoteFile = new Label();
        Label localFolder = new Label();
        Label tempFile = new Label();
        Label tempComplete = new Label();
        Label tempSize = new Label();
        Button ok;

        public DlgRecover()
        {
            // Running top position: each DlgLayout.Row call takes it by ref and moves it down, so
            // the button row lands below the last row.
            int y = 12;
            Text = "Recover Download";
            DlgLayout.Row(this, "Status", status, ref y);
            DlgLayout.Row(this, "Remote file", remoteFile, ref y);
            DlgLayout.Row(this, "Local folder", localFolder, ref y);
            DlgLayout.Row(this, "Temp file", tempFile, ref y);
            DlgLayout.Row(this, "Bytes done", tempComplete, ref y);
            DlgLayout.Row(this, "Total size", tempSize, ref y);
            ok = DlgLayout.Buttons(this, y, "Recover", true);
            ok.Enabled = false;
        }

        public string Status { get { return status.Text; } set { status.Text = value; } }
        public string RemoteFile { get { return remoteFile.Text; } set { remoteFile.Text = value; } }
        public string LocalFolder { get { return localFolder.Text; } set { localFolder.Text = value; } }
        public string TempFile
        {
            get { return tempFile.Text; }
            set { tempFile.Text = value; ok.Enabled = !string.IsNullOrEmpty(value); }
        }
        public string TempComplete { get { return tempComplete.Text; } set { tempComplete.Text = value; } }
        public string TempSize { get { return tempSize.Text; } set { tempSize.Text = value; } }
    }
}
