using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Confirms the delete of a bucket with all its keys, and how: flat (every key listed at once)
    /// or folder by folder, and how many keys a batch deletes.
    /// </summary>
    public class DlgBucketDelete : Form
    {
        CheckBox flatBox = new CheckBox { Name = "flatBox", Text = "Flat (list all keys at once)" };
        NumericUpDown batchBox = new NumericUpDown { Name = "batchBox", Minimum = 0, Maximum = int.MaxValue };

        public DlgBucketDelete()
        {
            int y = 12;
            Text = "Delete Bucket";
            Controls.Add(new Label { Text = "The bucket and everything in it will be deleted.", Left = 8, Top = y, Width = 440 });
            y += 28;
            DlgLayout.Row(this, "Mode", flatBox, ref y);
            DlgLayout.Row(this, "Batch size", batchBox, ref y);
            DlgLayout.Buttons(this, y, "Delete", true);
        }

        public bool FlatMode
        {
            get { return flatBox.Checked; }
            set { flatBox.Checked = value; }
        }

        public int BatchSize
        {
            get { return (int)batchBox.Value; }
            set { batchBox.Value = value; }
        }
    }
}
