/*
 * Edits the external bucket names in a list box and leaves Ut.ExternalBuckets alone until OK is
 * clicked. Keep then brings Ut.ExternalBuckets and Ut.BucketInfo in line with the box.
 */
using System.Windows.Forms;
using AmazonFileSystem;
using Util;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Edits the buckets of other owners the user works with (Ut.ExternalBuckets). On OK each one
    /// also gets a BucketClass in Ut.BucketInfo, as a bucket not made by this program, and a
    /// removed one loses it.
    /// </summary>
    public class DlgExternalBuckets : Form
    {
        ListBox bucketList = new ListBox { Name = "bucketList", Left = 8, Top = 8, Width = 300, Height = 160 };
        TextBox nameBox = new TextBox { Name = "nameBox", Left = 8, Top = 176, Width = 300 };

        public DlgExternalBuckets()
        {
            Text = "External Buckets";
            foreach (string bucket in Ut.ExternalBuckets)
                bucketList.Items.Add(bucket);
            Button add = new Button { Name = "addButton", Text = "Add", Left = 318, Top = 174 };
            Button remove = new Button { Name = "removeButton", Text = "Remove", Left = 318, Top = 8 };
            add.Click += delegate
            {
                // Names are trimmed; an empty or already listed name is dropped, and the text box
                // is cleared either way.
                string name = nameBox.Text.Trim();
                if (name != "" && !bucketList.Items.Contains(name))
                    bucketList.Items.Add(name);
                nameBox.Text = "";
            };
            remove.Click += delegate
            {
                if (bucketList.SelectedItem != null)
                    bucketList.Items.Remove(bucketList.SelectedItem);
            };
            Controls.Add(bucketList);
            Controls.Add(nameBox);
            Controls.Add(add);
            Controls.Add(remove);
            // Keep runs in the OK Click handler; Cancel discards the edits in the list box.
            DlgLayout.Buttons(this, 200, "OK", true).Click += delegate { Keep(); };
        }

        void Keep()
        {
            // Holding the lock on Ut.BucketInfo keeps code that locks the same object from seeing
            // its entries half updated.
            lock (Ut.BucketInfo)
            {
                // Must run before ExternalBuckets is cleared, since the old list is what tells
                // which names were dropped.
                foreach (string bucket in Ut.ExternalBuckets)
                    if (!bucketList.Items.Contains(bucket))
                        Ut.BucketInfo.Remove(bucket);
                Ut.ExternalBuckets.Clear();
                foreach (string bucket in bucketList.Items)
                {
                    Ut.ExternalBuckets.Add(bucket);
                    // A bucket already in BucketInfo keeps its existing entry; only a new name
                    // gets a fresh BucketClass in PlainMode.
                    if (!Ut.BucketInfo.ContainsKey(bucket))
                    {
                        BucketClass bc = new BucketClass(bucket, S3Type.PlainMode);
                        bc.Name = bucket;
                        bc.CalvotecBucket = false;
                        Ut.BucketInfo.Add(bucket, bc);
                    }
                }
            }
        }
    }
}
