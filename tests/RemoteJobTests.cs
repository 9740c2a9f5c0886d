/*
 * Drives remote-side jobs through the main window's private click handlers and answers each dialog
 * a handler opens in a callback. It then checks the outcome by reading S3 back directly or by
 * looking at the disk. One fixture window serves every test here, so each test makes its own
 * bucket with Driver.Bucket and moves the panes where it needs them. Jobs handed to the transfer
 * window are started with Driver.Run, which is given the window seen before the handler.
 * Background effects are then polled with Driver.WaitFor until they show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using com.amazon.s3;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The remote jobs driven through the main window's handlers, their dialogs answered, the
    /// result read back from the S3 stand-in or the disk.
    /// </summary>
    [Collection("MainWindow")]
    public class RemoteJobTests
    {
        /// <summary>
        /// Window fixture through which every handler is invoked and every control is read.
        /// </summary>
        private readonly MainWindowFixture w;

        public RemoteJobTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        [Fact]
        public void FolderChosenInTheRemoteTreeIsOpenedInThePane()
        {
            // The dir/x.txt key gives the bucket a folder node that the tree can expand.
            string bucket = Driver.Bucket(w, "tree");
            w.Put(bucket + "/dir/x.txt", "x");
            // The root path "/$/" lists the buckets, as the later assertion on CurrentDir shows.
            FileSystemListView pane = Driver.Remote(w, "/$/");
            Driver.Handler(w, "remoteFolderDialogBtn_Click", f =>
            {
                TreeView tree = Driver.Find<TreeView>(f, "folderTreeView");
                // The first root node holds the buckets as children. Expand comes before picking
                // the "dir" child, so that child must exist once Expand returns.
                TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == bucket);
                node.Expand();
                tree.SelectedNode = node.Nodes.Cast<TreeNode>().First(n => n.Text == "dir");
                Driver.Ok(f);
            });
            // The pane opens the folder after the dialog closes, so CurrentDir is polled until it
            // reads the full path: root prefix, bucket, folder and trailing slash.
            Driver.WaitFor(() => w.On(() => pane.CurrentDir) == "/$/" + bucket + "/dir/", "folder not opened");
        }

        [Fact]
        public void AclReadAndWrittenOnAKeyAndOnABucket()
        {
            string bucket = Driver.Bucket(w, "acl");
            w.Put(bucket + "/k.txt", "k");
            AWSAuthConnection conn = new AWSAuthConnection(null);
            // Reads an ACL from S3 and keeps only each grant's permission. An empty key reads the
            // bucket's own ACL, which the end of this test relies on.
            Func<string, string[]> permissions = key => conn.getACL(bucket, key, null).ACLs.Values.Select(a => a.Permission).ToArray();
            List<string> read = new List<string>();
            // Shared dialog answer: it records the permission column (sub-item 2) of every grant
            // row, then switches the dialog to the canned public-read policy. Each caller picks
            // the button that applies it.
            Action<Form> publicRead = f =>
            {
                ACLDialog d = (ACLDialog)f;
                read.AddRange(d.grantsView.Items.Cast<ListViewItem>().Select(r => r.SubItems[2].Text));
                d.cannedCheck.Checked = true;
                d.cannedBox.SelectedItem = "public-read";
            };

            // A key: read in the dialog, written by its Write button.
            FileSystemListView pane = Driver.Remote(w, bucket + "/");
            // With the key selected, the ACL menu acts on the key and not on the bucket.
            Driver.Select(w, pane, "k.txt");
            Driver.Handler(w, "readACLToolStripMenuItem_Click", f =>
            {
                publicRead(f);
                f.Controls.OfType<Button>().First(b => b.Text == "Write").PerformClick();
            });
            // Public-read keeps the owner's FULL_CONTROL grant and adds a READ grant, in the order
            // this test expects.
            Assert.Equal(new[] { "FULL_CONTROL", "READ" }, permissions("k.txt"));

            // A bucket: kept in the dialog, written by the ACL menu through the transfer window.
            pane = Driver.Remote(w, "/$/");
            Driver.Select(w, pane, bucket);
            Driver.Handler(w, "readACLToolStripMenuItem_Click", f =>
            {
                publicRead(f);
                // Keep only stores the chosen ACL; nothing is sent until the Set ACLs menu below
                // runs it as a transfer job.
                f.Controls.OfType<Button>().First(b => b.Text == "Keep").PerformClick();
            });
            // The window present before the handler runs, given to Driver.Run so it can pick out
            // the one the handler opens.
            ITransferStatus before = w.On(() => w.Form.Tranny);
            Driver.Handler(w, "setACLsToolStripMenuItem_Click", Driver.Ok);
            Driver.Run(w, before);
            // The bucket ACL is written by the transfer job after Run returns, so the read is
            // repeated until READ appears.
            Driver.WaitFor(() => permissions("").Contains("READ"), "bucket ACL not written");
            // Each dialog showed the one grant read from S3.
            Assert.Equal(new[] { "FULL_CONTROL", "FULL_CONTROL" }, read);
        }

        [Fact]
        public void MetadataChangedRemovedAndAddedKeepsTheUntouchedKeysAndTheDate()
        {
            string bucket = Driver.Bucket(w, "meta");
            w.Put(bucket + "/m.txt", "m");
            AWSAuthConnection conn = new AWSAuthConnection(null);
            DateTime stamp = new DateTime(2021, 6, 7, 8, 9, 10, DateTimeKind.Utc);
            // Metadata set straight through the connection, including the modify-date entry in
            // round-trip format. This lets the test check that editing other keys leaves the date
            // as it was.
            conn.ChangeMetaData(bucket, "m.txt", new SortedList<string, string> { { "colour", "red" }, { "size", "big" }, { "kept", "yes" },
                { AWSAuthConnection.ModifyDateMeta, stamp.ToString("o") } }, null);
            FileSystemListView pane = Driver.Remote(w, bucket + "/");
            Driver.Select(w, pane, "m.txt");

            Driver.Handler(w, "alterMetaDataDialogToolStripMenuItem_Click", f =>
            {
                DataGridView grid = Driver.Find<DataGridView>(f, "grid");
                // Column 0 holds the full header name, x-amz-meta- prefix included, and column 1
                // holds the value.
                Func<string, DataGridViewRow> row = n => grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == n);
                row("x-amz-meta-colour").Cells[1].Value = "blue";
                grid.Rows.Remove(row("x-amz-meta-size"));
                // The new row is typed without the prefix, yet it is expected back below as
                // x-amz-meta-shape.
                grid.Rows.Add("shape", "round");
                Driver.Ok(f);
            });
            ITransferStatus before = w.On(() => w.Form.Tranny);
            // The dialog above only stages the edits; this handler hands them to the transfer
            // window, which Driver.Run starts.
            Driver.Handler(w, "changMetaDataBtn_Click", Driver.Ok);
            Driver.Run(w, before);

            SortedList meta = null;
            // Polled until the added key shows up. meta keeps the last metadata read so the
            // assertions below can use it.
            Driver.WaitFor(() => (meta = conn.GetMetadata(bucket, "m.txt")).ContainsKey("x-amz-meta-shape"), "metadata not changed");
            Assert.Equal("round", meta["x-amz-meta-shape"]);
            Assert.Equal("blue", meta["x-amz-meta-colour"]);
            Assert.Equal("yes", meta["x-amz-meta-kept"]);
            Assert.False(meta.ContainsKey("x-amz-meta-size"));
            // The date read back must equal the stamp set before the edit, to the tick.
            Assert.Equal(stamp, conn.GetMetadataDate(bucket, "m.txt"));
        }

        [Fact]
        public void CloudFrontDistributionCreatedForTheChosenBucketIsListedAndANamelessOneRefused()
        {
            // The settings object is static, so this host and port stay in place for later tests.
            // int.Parse throws if the variable is unset.
            Properties.Settings.Default.CloudFrontHost = "127.0.0.1";
            Properties.Settings.Default.CloudFrontPort = int.Parse(Environment.GetEnvironmentVariable("CLOUDFRONT_STANDIN_PORT"));
            string bucket = Driver.Bucket(w, "cf");
            FileSystemListView pane = Driver.Remote(w, "/$/");
            Driver.Select(w, pane, bucket);
            string[][] rows = null;
            int shown = 0, total = 0;
            string[] narrow = null;
            string refused = null;

            Driver.Handler(w, "cloudFrontToolStripMenuItem_Click", f =>
            {
                ListView list = Driver.Find<ListView>(f, "distributionList");
                Driver.Find<Button>(f, "createButton").PerformClick();
                // Captured after the first create. Each row becomes its sub-item texts: index 1 is
                // the bucket and index 2 is the domain name.
                rows = list.Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                // The sum of column widths is compared with the list's client width, so that no
                // column runs past the visible area.
                shown = list.ClientSize.Width;
                total = list.Columns.Cast<ColumnHeader>().Sum(c => c.Width);
                // Id, bucket and domain name are read whole.
                narrow = Enumerable.Range(0, 3).Where(i => TextRenderer.MeasureText(rows[0][i], list.Font).Width > list.Columns[i].Width)
                    .Select(i => list.Columns[i].Text).ToArray();
                // Index -1 leaves no bucket chosen, so the second create has no name and must be
                // refused with a status text.
                Driver.Find<ComboBox>(f, "bucketBox").SelectedIndex = -1;
                Driver.Find<Button>(f, "createButton").PerformClick();
                refused = Driver.Find<Label>(f, "statusLabel").Text;
                f.Close();
            });
            // Exactly one row, so the nameless create added nothing to the list.
            string[] row = Assert.Single(rows);
            Assert.Equal(bucket, row[1]);
            Assert.EndsWith(".cloudfront.net", row[2]);
            Assert.Equal("true", row[3]);
            Assert.True(total <= shown, "columns cut off");
            Assert.Empty(narrow);
            Assert.NotEqual("", refused);
            // No listed name may be the bare S3 suffix with no bucket in front of it.
            Assert.DoesNotContain(Distributions(), d => d == ".s3.amazonaws.com");
        }

        /// <summary>The origins of the CloudFront stand-in's distributions, read with a signed GET.</summary>
        static string[] Distributions()
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Environment.GetEnvironmentVariable("CLOUDFRONT_STANDIN_PORT") + "/2010-11-01/distribution");
            // The RFC 1123 date is sent in x-amz-date and is also what gets signed. The
            // Authorization value is the key, a colon, and the base64 HMAC-SHA1 of that date,
            // keyed with the same key.
            string date = DateTime.UtcNow.ToString("r");
            req.Headers["x-amz-date"] = date;
            req.Headers["Authorization"] = "AWS " + MainWindowFixture.Key + ":" + Convert.ToBase64String(
                new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.UTF8.GetBytes(MainWindowFixture.Key)).ComputeHash(System.Text.Encoding.UTF8.GetBytes(date)));
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            using (WebResponse resp = req.GetResponse())
                doc.Load(resp.GetResponseStream());
            // Each DNSName element in the response, at any depth, adds one entry.
            return doc.GetElementsByTagName("DNSName").Cast<System.Xml.XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void BatchRecordedWithACopyAnUploadAndADownloadRunsEachWhereItWasRecorded()
        {
            string bucket = Driver.Bucket(w, "bat");
            w.Put(bucket + "/remote1/r.txt", "r");
            // A unique folder holding "up", with one file to upload, and an empty "down" to
            // receive the download.
            string parent = Path.Combine(Path.GetTempPath(), "bat" + Guid.NewGuid().ToString("N"));
            string name = "batch" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Path.Combine(parent, "up"));
            Directory.CreateDirectory(Path.Combine(parent, "down"));
            File.WriteAllText(Path.Combine(parent, "up", "u.txt"), "u");
            FileSystemListView remote = Driver.Remote(w, bucket + "/");
            // The batch name is typed before batchBtn turns recording on, so the steps below are
            // recorded under that name.
            w.On(() => w.Form.Controls.Find("batchName", true)[0].Text = name);
            Driver.Handler(w, "batchBtn_Click", Driver.Ok);
            try
            {
                // The first step copies inside S3, a step that signals its end as the others do.
                Driver.Select(w, remote, "remote1");
                Driver.Handler(w, "copyBtn_Click", f =>
                {
                    ((DlgSourceDestination)f).DestinationBucket = bucket;
                    ((DlgSourceDestination)f).DestinationFolder = "copied";
                    Driver.Ok(f);
                });
                // The upload source is picked in the local pane; the pane then moves to "down" so
                // the download is recorded with that target.
                Driver.Select(w, Driver.Local(w, parent), "up");
                Driver.Handler(w, "LocalToRemote_Click", Driver.Ok);
                Driver.Local(w, Path.Combine(parent, "down"));
                Driver.Select(w, remote, "remote1");
                Driver.Handler(w, "RemoteToLocal_Click", Driver.Ok);
                // Starts empty so the wait condition stays false until the inspect dialog lists
                // three steps.
                string[][] steps = new string[0][];
                Driver.WaitFor(() =>
                {
                    // inspectBtn can open a form other than the batch list. Only a DlgBatch is
                    // read, every form is closed, and the whole step repeats until three steps are
                    // listed.
                    Driver.Handler(w, "inspectBtn_Click", f =>
                    {
                        if (f is DlgBatch)
                            steps = Driver.Find<ListView>(f, "steps").Items.Cast<ListViewItem>()
                                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                        f.Close();
                    });
                    return steps.Length == 3;
                }, "batch not listed", 30);
                // Column 1 of each step row holds the job kind, in recorded order.
                Assert.Equal(new[] { BatchSpace.Batch.Copy, BatchSpace.Batch.LocalToRemote, BatchSpace.Batch.RemoteToLocal }, steps.Select(s => s[1]));

                // The run starts each step's transfer itself, wherever the panes are.
                Driver.Handler(w, "batchBtn_Click", Driver.Ok);
                Driver.Local(w, parent);
                Driver.Handler(w, "runBtn_Click", Driver.Ok);
                Driver.WaitFor(() => Driver.Head(w, bucket + "/up/u.txt") == HttpStatusCode.OK, "upload missing");
                // The upload is seen first; then the batch flag is polled so the download and the
                // copy have ended before they are checked.
                Driver.WaitFor(() => !Util.Ut.BatchRunning, "batch still running");
                // The download lands inside "down" under the chosen folder's name, remote1.
                Assert.True(File.Exists(Path.Combine(parent, "down", "remote1", "r.txt")), "download not in its folder");
                Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/copied/remote1/r.txt"));
            }
            finally
            {
                // Recording is turned off only if it is still on, and BatchRunning is cleared, so
                // an assertion failure leaves the shared window idle.
                if (OptionsSpace.Options.BatchMode)
                    Driver.Handler(w, "batchBtn_Click", Driver.Ok);
                Util.Ut.BatchRunning = false;
                Driver.DeleteLocal(w, parent);
            }
        }
    }
}
