/*
 * Drives the main window that MainWindowFixture shares within the "MainWindow" collection, so
 * whatever one test leaves behind (the folders shown, selections, options) carries into the next.
 * It checks that the controls of the window and of the options dialog lie where they should. It
 * then invokes the make-folder, delete and database handlers by name through Driver, answering
 * each dialog they open. Each job test polls for its effect on disk, through HEAD status codes on
 * S3, or in the SQLite buckets table, and removes its local folders in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using AmazonFileSystem;
using Mono.Data.Sqlite;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The window's first layout, and JOBS.md 11, 12, 13 and 22 driven through the main window's
    /// handlers, answering their dialogs.
    /// </summary>
    [Collection("MainWindow")]
    public class LocalDeleteDatabaseJobTests
    {
        private readonly MainWindowFixture w;

        public LocalDeleteDatabaseJobTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        /// <summary>Selects the rows of these names, waiting until each is listed.</summary>
        void SelectAll(FileSystemListView pane, params string[] names)
        {
            int[] rows = null;
            // For each name, this finds the index of the first row whose first column equals it;
            // the lookup repeats until every index is at least 0, and the last result is kept in
            // rows for selecting.
            Driver.WaitFor(() => (rows = names.Select(n => w.Rows(pane).ToList().FindIndex(r => r[0] == n)).ToArray()).All(i => i >= 0),
                string.Join(", ", names) + " not listed", 30);
            w.On(() =>
            {
                // Clearing the selection first makes sure that only the requested rows are
                // selected.
                pane.SelectedIndices.Clear();
                foreach (int i in rows)
                    pane.SelectedIndices.Add(i);
            });
        }

        /// <summary>Each control's bounds in the client area of the form that holds it.</summary>
        static Rectangle[] Boxes(Control c, Point at)
        {
            // Each child's rectangle is shifted by its parent's offset before recursing: a panel
            // at (10,20) holding a button at (5,5) yields (10,20) and then (15,25).
            return c.Controls.Cast<Control>().SelectMany(k =>
            {
                Rectangle r = new Rectangle(k.Left + at.X, k.Top + at.Y, k.Width, k.Height);
                return new[] { r }.Concat(Boxes(k, r.Location));
            }).ToArray();
        }

        [Fact]
        public void EveryControlOfTheMainWindowIsInsideItAtItsFirstSize()
        {
            Rectangle client = w.On(() => w.Form.ClientRectangle);
            // Every nested control's box must lie inside the client rectangle.
            Assert.DoesNotContain(w.On(() => Boxes(w.Form, Point.Empty)), r => !client.Contains(r));
        }

        [Fact]
        public void NoOptionsRowCoversOkOrCancel()
        {
            using (DlgOptionsForm dlg = new DlgOptionsForm())
            {
                Control[] buttons = { dlg.Controls["okButton"], dlg.Controls["cancelButton"] };
                // The check covers only the dialog's direct children: none of them, apart from the
                // two buttons, may overlap either button.
                Assert.DoesNotContain(dlg.Controls.Cast<Control>(), c => !buttons.Contains(c) && buttons.Any(b => b.Bounds.IntersectsWith(c.Bounds)));
            }
        }

        [Fact]
        public void LocalMkDirMakesTheFolderAndRefusesAnIllegalName()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lmk" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Driver.Local(w, dir);
                TextBox name = w.On(() => (TextBox)w.Form.Controls.Find("LocalMkDirTextBox", true)[0]);
                w.On(() => name.Text = "made");
                Driver.Handler(w, "LocalMkDir_Click", Driver.Ok);
                Assert.True(Directory.Exists(Path.Combine(dir, "made")));

                // "|" cannot appear in a Windows file name, so after the handler runs the folder
                // must still hold only "made".
                w.On(() => name.Text = "bad|name");
                Driver.Handler(w, "LocalMkDir_Click", Driver.Ok);
                Assert.Equal(new[] { "made" }, Directory.GetDirectories(dir).Select(Path.GetFileName).ToArray());
            }
            finally
            {
                Driver.DeleteLocal(w, dir);
            }
        }

        [Fact]
        public void RemoteDeleteRemovesKeysAFolderWithKeysAndThenTheBucket()
        {
            // Four keys are created, two of them under "dir", so that deleting the folder must
            // also remove the keys inside it.
            string bucket = Driver.Bucket(w, "del");
            foreach (string key in new[] { "a.txt", "b.txt", "dir/x.txt", "dir/y.txt" })
                w.Put(bucket + "/" + key, key);
            FileSystemListView pane = Driver.Remote(w, bucket + "/");
            // b.txt stays unselected, which shows that the delete is limited to the selection.
            SelectAll(pane, "a.txt", "dir");
            // The status window current before each click is read and handed to Driver.Run along
            // with the job that the click starts.
            ITransferStatus before = w.On(() => w.Form.Tranny);
            Driver.Handler(w, "RemoteDeleteKey_Click", Driver.Ok);
            Driver.Run(w, before);
            // The keys are polled with HEAD until all three answer NotFound.
            Driver.WaitFor(() => Driver.Head(w, bucket + "/a.txt") == HttpStatusCode.NotFound
                && Driver.Head(w, bucket + "/dir/x.txt") == HttpStatusCode.NotFound
                && Driver.Head(w, bucket + "/dir/y.txt") == HttpStatusCode.NotFound, "keys not deleted");
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/b.txt"));

            // The bucket goes with the key still in it, once DlgBucketDelete is answered.
            pane = Driver.Remote(w, "/$/");
            // The bucket is chosen from the root "/$/" listing, where buckets appear as rows.
            Driver.Select(w, pane, bucket);
            before = w.On(() => w.Form.Tranny);
            Form dialog = null;
            // The opened dialog is captured so its type can be checked after it has been answered.
            Driver.Handler(w, "RemoteDeleteBucket_Click", f =>
            {
                dialog = f;
                Driver.Ok(f);
            });
            Assert.IsType<DlgBucketDelete>(dialog);
            Driver.Run(w, before);
            Driver.WaitFor(() => Driver.Head(w, bucket) == HttpStatusCode.NotFound, "bucket not deleted");
            // Forgotten too: else each later look-up of every bucket's location fails on it.
            Driver.WaitFor(() => !w.On(() => Util.Ut.BucketInfoExists(bucket)), "deleted bucket still known", 10);
        }

        [Fact]
        public void LocalDeleteRemovesAFileAndAFolderWithContent()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ldel" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub", "deeper"));
            File.WriteAllText(Path.Combine(dir, "sub", "deeper", "in.txt"), "in");
            File.WriteAllText(Path.Combine(dir, "f.txt"), "f");
            File.WriteAllText(Path.Combine(dir, "keep.txt"), "keep");
            try
            {
                // sub holds a nested folder with a file inside, so the delete must remove a whole
                // tree, while keep.txt must survive.
                SelectAll(Driver.Local(w, dir), "f.txt", "sub");
                ITransferStatus before = w.On(() => w.Form.Tranny);
                Driver.Handler(w, "localDeleteBtn_Click", Driver.Ok);
                Driver.Run(w, before);
                Driver.WaitFor(() => !File.Exists(Path.Combine(dir, "f.txt")) && !Directory.Exists(Path.Combine(dir, "sub")), "not deleted");
                Assert.True(File.Exists(Path.Combine(dir, "keep.txt")));
            }
            finally
            {
                Driver.DeleteLocal(w, dir);
            }
        }

        /// <summary>
        /// A folder holding a file the filter leaves out stays, with that file; its other file goes.
        /// </summary>
        [Fact]
        public void LocalDeleteKeepsAFolderHoldingAFilteredOutFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ldel" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "mixed"));
            File.WriteAllText(Path.Combine(dir, "mixed", "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "mixed", "b.log"), "b");
            // The filter "*.txt" as the last operation's start left it (a local delete reads it).
            OptionsSpace.Options.Filters.Add("^.*\\.txt$");
            try
            {
                // The static Filters list gains an entry here; finally clears the whole list
                // rather than restoring what it held before.
                SelectAll(Driver.Local(w, dir), "mixed");
                ITransferStatus before = w.On(() => w.Form.Tranny);
                Driver.Handler(w, "localDeleteBtn_Click", Driver.Ok);
                TransferStatus ts = Driver.Run(w, before);
                // The test waits until the status window is gone, either no window or the job's
                // window disposed, so that the job has finished before the files are checked.
                Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null || ts.IsDisposed, "window not closed");
                Assert.False(File.Exists(Path.Combine(dir, "mixed", "a.txt")));
                // b.log does not match the filter and stays, so its folder "mixed" stays too.
                Assert.True(File.Exists(Path.Combine(dir, "mixed", "b.log")));
            }
            finally
            {
                OptionsSpace.Options.Filters.Clear();
                Driver.DeleteLocal(w, dir);
            }
        }

        long Status(string bucket)
        {
            // This reads the buckets table of the application's SQLite file, with the bucket name
            // bound as a parameter; it returns -1 when no row matches, because ExecuteScalar then
            // gives null.
            using (SqliteConnection c = new SqliteConnection("Data Source=" + DBSqlSpace.DBMessageReciever.DBFile))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = "select status from buckets where name = @n";
                cmd.Parameters.AddWithValue("@n", bucket);
                object o = cmd.ExecuteScalar();
                return o == null ? -1 : Convert.ToInt64(o);
            }
        }

        /// <summary>Answers DlgDBMaintainence: selects the bucket, clicks the button named status.</summary>
        static Action<Form> Choose(string bucket, string status)
        {
            return f =>
            {
                // First throws if no row's Text equals the bucket, which fails the dialog answer.
                ListView box = Driver.Find<ListView>(f, "choiceBox");
                box.Items.Cast<ListViewItem>().First(i => i.Text == bucket).Selected = true;
                // When status is null, the row is only selected and the dialog confirmed, which is
                // how recover is answered.
                if (status != null)
                    f.Controls.OfType<Button>().First(b => b.Text == status).PerformClick();
                Driver.Ok(f);
            };
        }

        [Fact]
        public void MaintenanceWritesTheStatusRecoverReadsTheBucketAndDBDisplayListsIt()
        {
            string bucket = Driver.Bucket(w, "db");
            w.Put(bucket + "/top.txt", "top");
            w.Put(bucket + "/dir/x.txt", "x");

            // Both look up every known bucket's location: an external bucket S3 does not hold (one
            // another test added) would fail with a message box on a worker thread.
            lock (Util.Ut.BucketInfo)
            {
                // The external buckets are removed from BucketInfo while the dictionary itself is
                // locked, and the list is then emptied.
                foreach (string external in Util.Ut.ExternalBuckets)
                    Util.Ut.BucketInfo.Remove(external);
                Util.Ut.ExternalBuckets.Clear();
            }
            Driver.Handler(w, "maintenanceDBToolStripMenuItem_Click", Choose(bucket, "DBIgnore"));
            // The handler's effect is awaited in the database, not in the window, because the
            // write lands there.
            Driver.WaitFor(() => Status(bucket) == DBBucketClass.DBIgnore, "status not written");

            Driver.Handler(w, "recoverDBToolStripMenuItem_Click", Choose(bucket, null));
            // Recovering resets the bucket's status to DBOk.
            Driver.WaitFor(() => Status(bucket) == DBBucketClass.DBOk, "bucket not recovered");
            // Only the database knows the bucket as it was: a key added since is not shown.
            w.Put(bucket + "/late.txt", "late");

            FileSystemListView pane = w.Pane("s3RemoteFileSystem");
            // The button is disabled while the pane loads: a switch to DB then would leave the S3
            // load unfinished.
            w.WaitIdle(pane);
            // This first click switches the remote pane to the database listing; the click in
            // finally switches it back so that later tests see S3 again.
            Driver.Handler(w, "DBS3Btn_Click", Driver.Ok);
            try
            {
                w.WaitIdle(pane);
                Driver.Select(w, pane, bucket);
                // Double-clicking the selected bucket opens it inside the database listing.
                w.Raise(pane, "OnDoubleClick", EventArgs.Empty);
                w.WaitIdle(pane);
                // late.txt is absent: the listing shows only dir and top.txt, as the database
                // recorded them.
                Assert.Equal(new[] { "dir", "top.txt" }, w.Rows(pane).Select(r => r[0]).ToArray());
                // Every item being a DBFolderItem shows that the rows came from the database, not
                // from S3.
                Assert.All(w.On(() => pane.ArrFolderItems.ToArray()), i => Assert.IsType<DBFileSystem.DBFolderItem>(i));
            }
            finally
            {
                Driver.Handler(w, "DBS3Btn_Click", Driver.Ok);
                // Waiting for the pane after switching back keeps its S3 load from running into
                // the next test.
                w.WaitIdle(pane);
            }
        }
    }
}
