using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using com.amazon.s3;
using ExecuteWorkScheduleSpace;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// Download, synchronisation and the moves inside S3 (jobs 8, 9 and 15) as a user runs them:
    /// the main window's handlers, their dialogs answered, the result read on the S3 stand-in
    /// and on disk.
    /// </summary>
    [Collection("MainWindow")]
    public class TransferJobTests
    {
        static readonly DateTime Stamp = new DateTime(2019, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        // The test folders' parent.
        static readonly string Base = Path.Combine(Path.GetTempPath(), "transferjobs");
        readonly MainWindowFixture w;

        public TransferJobTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        /// <summary>An object stored as the program stores it: with its file's modify date.</summary>
        static void Store(string bucket, string key, byte[] data)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, data);
            AWSAuthConnection conn = new AWSAuthConnection((ExecuteWorkSchedule)null);
            conn.Init();
            conn.UploadFile(bucket, key, file, Stamp, null);
            File.Delete(file);
        }

        /// <summary>A new folder on disk holding the files named, each dated Stamp.</summary>
        static string Folder(params string[] files)
        {
            string dir = Path.Combine(Base, "job" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            foreach (string f in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
                File.WriteAllBytes(Path.Combine(dir, f), Driver.Data(f.Length));
                File.SetLastWriteTimeUtc(Path.Combine(dir, f), Stamp);
            }
            return dir;
        }

        /// <summary>Waits until the transfer window has closed, as it does when all is done.</summary>
        void Finished()
        {
            Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null, "transfer window not closed");
        }

        /// <summary>
        /// Starts a synchronisation's list once it is made: the window first runs the reading of
        /// the remote dates by itself, then offers the list.
        /// </summary>
        void Start(TransferStatus ts)
        {
            Button start = w.On(() => (Button)ts.Controls.Find("continueButton", true)[0]);
            Driver.WaitFor(() => w.On(() => start.Enabled), "nothing offered to start");
            w.On(() => ts.continueButtonAction());
            Finished();
        }

        [Fact]
        public void DownloadOfAFileAndAFolderGivesTheirBytesAndDates()
        {
            string bucket = Driver.Bucket(w, "dl");
            Store(bucket, "f.txt", Driver.Data(10));
            Store(bucket, "d/", new byte[0]);
            Store(bucket, "d/g.txt", Driver.Data(20));
            string target = Folder();
            Driver.Local(w, target);
            FileSystemListView remote = Driver.Remote(w, bucket + "/");
            Driver.Select(w, remote, "f.txt");
            int folder = w.Rows(remote).ToList().FindIndex(r => r[0] == "d");
            w.On(() => remote.SelectedIndices.Add(folder));

            Driver.Handler(w, "RemoteToLocal_Click", Driver.Ok);
            Driver.Run(w, null);
            Finished();
            Assert.Equal(Driver.Data(10), File.ReadAllBytes(Path.Combine(target, "f.txt")));
            Assert.Equal(Driver.Data(20), File.ReadAllBytes(Path.Combine(target, "d", "g.txt")));
            Assert.Equal(Stamp, File.GetLastWriteTimeUtc(Path.Combine(target, "f.txt")));
            Assert.Equal(Stamp, File.GetLastWriteTimeUtc(Path.Combine(target, "d", "g.txt")));
            Driver.DeleteLocal(w, target);
        }

        /// <summary>
        /// With no temp folder the recovery dialog lists nothing. Then the key shrinks to two and
        /// a half segments once the download is listed, so the third segment comes back short and
        /// the download stops with two segments recorded under temp. Delete in the recovery dialog
        /// removes that folder; a second such download, with the key whole again, is finished by
        /// the retry chosen in the dialog.
        /// </summary>
        [Fact]
        public void SplitDownloadBrokenMidwayIsFinishedByTheRetry()
        {
            string bucket = Driver.Bucket(w, "rg");
            byte[] data = Driver.Data(3500);
            string target = Folder();
            long split = OptionsSpace.Options.SplitSize;
            OptionsSpace.Options.SplitSize = 1000;
            try
            {
                // With no temp folder yet, as before any split download, the dialog lists none.
                string temp = Path.Combine(Directory.GetCurrentDirectory(), "temp");
                if (Directory.Exists(temp))
                    Directory.Delete(temp, true);
                int listed = -1;
                Driver.Handler(w, "retryDownloadToolStripMenuItem_Click", f =>
                {
                    listed = Driver.Find<ListView>(f, "chooseView").Items.Count;
                    Driver.Find<Button>(f, "Cancel").PerformClick();
                });
                Assert.Equal(0, listed);

                Driver.Local(w, target);
                Action interrupted = () =>
                {
                    Store(bucket, "big.bin", data);
                    Driver.Select(w, Driver.Remote(w, bucket + "/"), "big.bin");
                    Driver.Handler(w, "rangeButton_Click", Driver.Ok);
                    TransferStatus ts = Driver.Window(w, null);
                    Store(bucket, "big.bin", data.Take(2500).ToArray());
                    Action stop = Driver.Answer(w, Driver.Ok);
                    w.On(() => ts.continueButtonAction());
                    Driver.WaitFor(() => w.On(() => ts.InfoBox).Contains("Retry Download"), "download did not stop");
                    w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
                    Finished();
                    stop();
                    Store(bucket, "big.bin", data);
                };
                // The row of this download, among any others left under temp.
                Func<Form, ListViewItem> row = f => Driver.Find<ListView>(f, "chooseView").Items.Cast<ListViewItem>()
                    .First(i => File.ReadAllText(Path.Combine(i.Name.Replace('\\', '/'), "splits.txt")).Contains(bucket));

                interrupted();
                string deleted = null;
                Driver.Handler(w, "retryDownloadToolStripMenuItem_Click", f =>
                {
                    ListViewItem item = row(f);
                    deleted = item.Name.Replace('\\', '/');
                    item.Selected = true;
                    Driver.Find<Button>(f, "delete").PerformClick();
                    Driver.Find<Button>(f, "Cancel").PerformClick();
                });
                Assert.False(Directory.Exists(deleted));

                interrupted();
                string done = null;
                Driver.Handler(w, "retryDownloadToolStripMenuItem_Click", f =>
                {
                    if (f is DlgRecover)
                    {
                        done = ((DlgRecover)f).TempComplete;
                        if (done == "2000") Driver.Ok(f); else f.Close();
                        return;
                    }
                    row(f).Selected = true;
                    Driver.Find<Button>(f, "OK").PerformClick();
                });
                Assert.Equal("2000", done);
                Finished();
                string file = Path.Combine(target, "big.bin");
                Assert.Equal(Stamp, File.GetLastWriteTimeUtc(file));
                Assert.Equal(data, File.ReadAllBytes(file));
                Driver.DeleteLocal(w, target);
            }
            finally
            {
                OptionsSpace.Options.SplitSize = split;
            }
        }

        /// <summary>
        /// A folder holding a subfolder, synchronised both ways; a second synchronisation of the
        /// unchanged folders finds nothing to do; a third, with the remote as master, removes what
        /// is only local, after which again nothing is left to do.
        /// </summary>
        [Fact]
        public void SynchronisedFoldersNeedNoSecondSynchronisation()
        {
            string bucket = Driver.Bucket(w, "sy");
            Store(bucket, "s/", new byte[0]);
            Store(bucket, "s/r.txt", Driver.Data(30));
            string parent = Folder("s/l1.txt", "s/sub/c.txt");
            Syncher.SynchTypes type = OptionsSpace.Options.SynchType;
            OptionsSpace.Options.SynchType = Syncher.SynchTypes.RealsSynch;
            try
            {
                Func<TransferStatus> synch = () =>
                {
                    Driver.Select(w, Driver.Local(w, parent), "s");
                    Driver.Select(w, Driver.Remote(w, bucket + "/"), "s");
                    Driver.Handler(w, "Synch_Click", Driver.Ok);
                    return w.On(() => (TransferStatus)w.Form.Tranny);
                };
                Start(synch());
                Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/s/l1.txt"));
                Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/s/sub/c.txt"));
                Assert.Equal(Driver.Data(30), File.ReadAllBytes(Path.Combine(parent, "s", "r.txt")));
                Assert.Equal(Stamp, File.GetLastWriteTimeUtc(Path.Combine(parent, "s", "r.txt")));

                Action nothingLeft = () =>
                {
                    TransferStatus ts = synch();
                    Label noOp = w.On(() => (Label)ts.Controls.Find("NoOp", true)[0]);
                    Button start = w.On(() => (Button)ts.Controls.Find("continueButton", true)[0]);
                    Driver.WaitFor(() => w.On(() => noOp.Text == "No Files" || start.Enabled), "second list not made");
                    Assert.Empty(w.On(() => ts.OriginalSortExtrasItems.Keys.ToArray()));
                    w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
                    Finished();
                };
                nothingLeft();

                // With the remote as master, local-only files in the shared subfolders and a
                // local-only folder holding a folder go in one pass; the shared subfolders stay,
                // nm too, which the remote holds only by a key under it (no marker key).
                string[] only = { Path.Combine("sub", "only.txt"), Path.Combine("nm", "l.txt"), Path.Combine("lonly", "a.txt"), Path.Combine("lonly", "inner", "b.txt") };
                Directory.CreateDirectory(Path.Combine(parent, "s", "lonly", "inner"));
                Directory.CreateDirectory(Path.Combine(parent, "s", "nm"));
                foreach (string f in only)
                    File.WriteAllBytes(Path.Combine(parent, "s", f), Driver.Data(5));
                Store(bucket, "s/nm/n.txt", Driver.Data(7));
                OptionsSpace.Options.SynchType = Syncher.SynchTypes.RemoteMaster;
                Start(synch());
                Assert.False(File.Exists(Path.Combine(parent, "s", only[0])));
                Assert.False(File.Exists(Path.Combine(parent, "s", only[1])));
                Assert.False(Directory.Exists(Path.Combine(parent, "s", "lonly")));
                Assert.True(File.Exists(Path.Combine(parent, "s", "sub", "c.txt")));
                Assert.Equal(Driver.Data(7), File.ReadAllBytes(Path.Combine(parent, "s", "nm", "n.txt")));
                nothingLeft();
                Driver.DeleteLocal(w, parent);
            }
            finally
            {
                OptionsSpace.Options.SynchType = type;
            }
        }

        /// <summary>Runs a handler of DlgSourceDestination on the selected remote item.</summary>
        TransferStatus SourceDestination(string handler, string bucket, string folder, string file)
        {
            ITransferStatus before = w.On(() => w.Form.Tranny);
            Driver.Handler(w, handler, f =>
            {
                DlgSourceDestination d = (DlgSourceDestination)f;
                d.DestinationBucket = bucket;
                d.DestinationFolder = folder;
                d.DestinationFile = file;
                Driver.Ok(f);
            });
            return Driver.Window(w, before);
        }

        [Fact]
        public void MovedFolderKeepsItsMarkerUnderATypedFolder()
        {
            string bucket = Driver.Bucket(w, "mv");
            Store(bucket, "h/", new byte[0]);
            Store(bucket, "h/a.txt", Driver.Data(5));
            Driver.Select(w, Driver.Remote(w, bucket + "/"), "h");
            TransferStatus ts = SourceDestination("moveBtn_Click", bucket, "dest", "");
            w.On(() => ts.continueButtonAction());
            Finished();
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/dest/h/"));
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/dest/h/a.txt"));
            Assert.Equal(HttpStatusCode.NotFound, Driver.Head(w, bucket + "/h/a.txt"));
        }

        /// <summary>
        /// A folder copied onto itself, which S3 refuses (not as missing), is told as failed and
        /// offered again, not taken for done.
        /// </summary>
        [Fact]
        public void FolderCopiedOntoItselfIsToldAsFailed()
        {
            string bucket = Driver.Bucket(w, "cs");
            Store(bucket, "h/", new byte[0]);
            Driver.Select(w, Driver.Remote(w, bucket + "/"), "h");
            TransferStatus ts = SourceDestination("copyBtn_Click", bucket, "", "");
            string told = null;
            Action stop = Driver.Answer(w, f => { told = f.Text; Driver.Ok(f); });
            try
            {
                w.On(() => ts.continueButtonAction());
                Driver.WaitFor(() => told != null || w.On(() => w.Form.Tranny) == null, "copy did not end");
                Assert.Equal("Remote Operation failed", told);
            }
            finally
            {
                stop();
            }
            w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
            Finished();
        }

        [Fact]
        public void RenamedKeyTakesTheNewName()
        {
            string bucket = Driver.Bucket(w, "rn");
            Store(bucket, "r.txt", Driver.Data(5));
            Driver.Select(w, Driver.Remote(w, bucket + "/"), "r.txt");
            TransferStatus ts = SourceDestination("renameBtn_Click", bucket, "", "n.txt");
            w.On(() => ts.continueButtonAction());
            Finished();
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/n.txt"));
            Assert.Equal(HttpStatusCode.NotFound, Driver.Head(w, bucket + "/r.txt"));
        }

        [Fact]
        public void S3SynchGivesEachFolderTheOthersKeys()
        {
            string bucket = Driver.Bucket(w, "ss");
            Store(bucket, "src/", new byte[0]);
            Store(bucket, "src/a.txt", Driver.Data(5));
            Store(bucket, "dst/", new byte[0]);
            Store(bucket, "dst/d.txt", Driver.Data(6));
            Syncher.SynchTypes type = OptionsSpace.Options.SynchType;
            OptionsSpace.Options.SynchType = Syncher.SynchTypes.RealsSynch;
            try
            {
                Driver.Select(w, Driver.Remote(w, bucket + "/"), "src");
                Start(SourceDestination("synchBtn_Click", bucket, "dst/", ""));
                Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/dst/a.txt"));
                Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/src/d.txt"));
            }
            finally
            {
                OptionsSpace.Options.SynchType = type;
            }
        }

        /// <summary>
        /// An S3 synchronisation with a bucket that is not there fails to make its list: once
        /// that is told, the window closes and the panes are free again.
        /// </summary>
        [Fact]
        public void FailedWorkOrderReleasesTheWindowAndPane()
        {
            string bucket = Driver.Bucket(w, "sf");
            Store(bucket, "src/", new byte[0]);
            FileSystemListView pane = Driver.Remote(w, bucket + "/");
            Driver.Select(w, pane, "src");
            Driver.Handler(w, "synchBtn_Click", f =>
            {
                ((DlgSourceDestination)f).DestinationBucket = "absent" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Driver.Ok(f);
            });
            // The failure is told in a message box.
            Action stop = Driver.Answer(w, Driver.Ok);
            try
            {
                Driver.WaitFor(() => w.On(() => w.Form.Tranny == null && !pane.DisableControl), "window or pane not released");
            }
            finally
            {
                stop();
            }
        }
    }
}
