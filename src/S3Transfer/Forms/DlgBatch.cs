/*
 * Read-only view of one batch: setting Key fills the list from Ut.Batches.BatchArr, one row per
 * Batch with its id, operation, and source and destination folder and file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BatchSpace;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Lists the steps recorded under the batch named Key in Ut.Batches.
    /// </summary>
    public class DlgBatch : Form
    {
        /// <summary>
        /// The list ends at 308, where the Close button row starts.
        /// </summary>
        ListView steps = new ListView { Name = "steps", View = View.Details, FullRowSelect = true, GridLines = true, Left = 8, Top = 8, Width = 760, Height = 300 };
        string key;

        public DlgBatch()
        {
            foreach (string column in new string[] { "Id", "Operation", "Source folder", "Source file", "Destination folder", "Destination file" })
                steps.Columns.Add(column, 120);
            Controls.Add(steps);
            DlgLayout.Buttons(this, 308, "Close", false);
        }

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                Text = "Batch " + value;
                steps.Items.Clear();
                List<Batch> batch;
                // A null or unknown key leaves the list empty, while the title still shows the
                // key.
                if (value == null || !Util.Ut.Batches.BatchArr.TryGetValue(value, out batch))
                    return;
                foreach (Batch b in batch)
                    steps.Items.Add(new ListViewItem(new string[] { b.id, b.operation, b.srcFolder, b.srcFile, b.dstFolder, b.dstFile }));
            }
        }
    }
}
