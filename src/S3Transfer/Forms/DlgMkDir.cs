using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Asks for the name of a new folder or bucket.
    /// </summary>
    public class DlgMkDir : Form
    {
        TextBox folderBox = new TextBox { Name = "folderBox" };

        public DlgMkDir()
        {
            int y = 12;
            Text = "New Folder";
            DlgLayout.Row(this, "Name", folderBox, ref y);
            DlgLayout.Buttons(this, y, "OK", true);
        }

        public string Folder
        {
            get { return folderBox.Text; }
            set { folderBox.Text = value; }
        }
    }
}
