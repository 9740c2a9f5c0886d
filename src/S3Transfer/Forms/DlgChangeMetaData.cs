/*
 * Lets the user edit an object's metadata in a grid, then compares the grid with the SortedList it
 * was opened with when OK is clicked. The passed list is only read. The comparison fills the three
 * pending change lists of ChangeMetaDataClass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Shows the metadata read from an object for editing. On OK the differences from what was read
    /// become the pending changes in ChangeMetaDataClass: new names in AddMeta, dropped names in
    /// RemMeta and new values of kept names in ChangeMeta.
    /// </summary>
    public class DlgChangeMetaData : Form
    {
        SortedList metadata;
        DataGridView grid = new DataGridView { Name = "grid", Left = 8, Top = 8, Width = 560, Height = 260, AllowUserToAddRows = true, AllowUserToDeleteRows = true };

        public DlgChangeMetaData(SortedList metadata, string path)
        {
            this.metadata = metadata;
            Text = "Metadata of " + path;
            grid.Columns.Add("name", "Name");
            grid.Columns.Add("value", "Value");
            grid.Columns[0].Width = 200;
            grid.Columns[1].Width = 300;
            foreach (DictionaryEntry entry in metadata)
                grid.Rows.Add((string)entry.Key, (string)entry.Value);
            Controls.Add(grid);
            // Changes runs in the Click handler, before the dialog closes with OK; Cancel leaves
            // ChangeMetaDataClass untouched.
            DlgLayout.Buttons(this, 268, "OK", true).Click += delegate { Changes(); };
        }

        void Changes()
        {
            SortedList<string, string> edited = new SortedList<string, string>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                string name = row.Cells[0].Value as string;
                // Rows without a name are skipped, a later row with the same name overwrites an
                // earlier one, and a missing value counts as an empty string.
                if (!row.IsNewRow && !string.IsNullOrEmpty(name))
                    edited[name] = (row.Cells[1].Value as string) ?? "";
            }
            // Cleared first, so only the differences from this edit remain pending.
            ChangeMetaDataClass.AddMeta.Clear();
            ChangeMetaDataClass.RemMeta.Clear();
            ChangeMetaDataClass.ChangeMeta.Clear();
            // Example: read a=1, b=2 and grid b=3, c=4 give AddMeta c=4, ChangeMeta b=3 and
            // RemMeta a=1; an unchanged b=2 would go nowhere.
            foreach (KeyValuePair<string, string> meta in edited)
                if (!metadata.ContainsKey(meta.Key))
                    ChangeMetaDataClass.AddMeta.Add(meta.Key, meta.Value);
                else if ((string)metadata[meta.Key] != meta.Value)
                    ChangeMetaDataClass.ChangeMeta.Add(meta.Key, meta.Value);
            foreach (DictionaryEntry entry in metadata)
                if (!edited.ContainsKey((string)entry.Key))
                    ChangeMetaDataClass.RemMeta.Add((string)entry.Key, (string)entry.Value);
        }
    }
}
