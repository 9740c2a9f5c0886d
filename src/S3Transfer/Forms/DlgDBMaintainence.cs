/*
 * Shows each bucket of CopyBucketInfo with its database status, and exposes the list so the caller
 * can read the selection through ChoiceBox. Three status buttons write the chosen status into the
 * selected entries and their rows at once. EnableButtons turns those buttons off when only a
 * selection is wanted.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AmazonFileSystem;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The buckets with their database status. For a recover the user selects the buckets to read
    /// again into the database; for maintenance the buttons set the status of the selected buckets
    /// in CopyBucketInfo (kept in the database, ignored, or restored).
    /// </summary>
    public class DlgDBMaintainence : Form
    {
        ListView choiceBox = new ListView { Name = "choiceBox", View = View.Details, FullRowSelect = true, GridLines = true, Left = 8, Top = 8, Width = 460, Height = 260 };
        SortedList<string, BucketClass> copyBucketInfo;
        List<Button> buttons = new List<Button>();

        public DlgDBMaintainence()
        {
            Text = "Database";
            choiceBox.Columns.Add("Bucket", 240);
            choiceBox.Columns.Add("Database status", 200);
            Controls.Add(choiceBox);
            int x = 8;
            foreach (int status in new int[] { DBBucketClass.DBOk, DBBucketClass.DBIgnore, DBBucketClass.DBRestore })
            {
                // Each handler captures its own copy of the status; older C# compilers share one
                // foreach variable among all handlers, which would make every button set the last
                // status.
                int set = status;
                // The buttons sit at 274, below the list that ends at 268, and are placed 120
                // pixels apart.
                Button b = new Button { Text = DBBucketClass.DBStatusString(set), Left = x, Top = 274, Width = 110 };
                b.Click += delegate { SetStatus(set); };
                buttons.Add(b);
                Controls.Add(b);
                x += 120;
            }
            DlgLayout.Buttons(this, 300, "OK", true);
        }

        public void EnableButtons(bool enable)
        {
            foreach (Button b in buttons)
                b.Enabled = enable;
        }

        /// <summary>
        /// Setting the list rebuilds every row. The dialog keeps the same SortedList object, so
        /// SetStatus changes reach the caller's list.
        /// </summary>
        public SortedList<string, BucketClass> CopyBucketInfo
        {
            get { return copyBucketInfo; }
            set
            {
                copyBucketInfo = value;
                choiceBox.Items.Clear();
                foreach (KeyValuePair<string, BucketClass> bucket in value)
                    choiceBox.Items.Add(new ListViewItem(new string[] { bucket.Key, DBBucketClass.DBStatusString(bucket.Value.DBStatus) }));
            }
        }

        public ListView ChoiceBox
        {
            get { return choiceBox; }
        }

        void SetStatus(int status)
        {
            foreach (ListViewItem item in choiceBox.SelectedItems)
            {
                // Each row is matched to its entry by the bucket name in column 0.
                copyBucketInfo[item.SubItems[0].Text].DBStatus = status;
                item.SubItems[1].Text = DBBucketClass.DBStatusString(status);
            }
        }
    }
}
