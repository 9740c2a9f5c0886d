using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ExecuteWorkScheduleSpace;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// Jobs that rest on the S3 stand-in answering as S3 does: convert folder (a listing with the
    /// old marker as its delimiter), search with its mask, a drop on the remote pane, and an
    /// upload aborted in the transfer window.
    /// </summary>
    [Collection("MainWindow")]
    public class StandInJobTests
    {
        private readonly MainWindowFixture w;

        public StandInJobTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        [Fact]
        public void ConvertFolderReplacesTheOldMarkerWithTheNewOne()
        {
            string bucket = Driver.Bucket(w, "cv");
            string old = bucket + "/old1/" + Util.Ut.OldFileAsDirectory;
            w.Put(old, "");
            // A folder with no marker of its own, holding only a folder, is listed too.
            w.Put(bucket + "/old2/sub/" + Util.Ut.OldFileAsDirectory, "");
            Assert.Equal(new[] { "old1", "old2" }, w.Rows(Driver.Remote(w, bucket + "/")).Select(r => r[0]).ToArray());

            Driver.Handler(w, "convertFolderToolStripMenuItem_Click", Driver.Ok);
            // The conversion tells its end in a message box from the worker.
            string told = null;
            Action stop = Driver.Answer(w, f => { told = f.Text; Driver.Ok(f); });
            Driver.WaitFor(() => told != null, "conversion did not finish");
            stop();
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/old1/"));
            Assert.Equal(HttpStatusCode.NotFound, Driver.Head(w, old));
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/old2/sub/"));
        }

        /// <summary>
        /// Searches folder f of the bucket and gives the names of the files it lists. The folder
        /// is opened afresh: a search that ends refreshes the pane, which drops its selection.
        /// </summary>
        string[] Search(string bucket)
        {
            Driver.Select(w, Driver.Remote(w, bucket + "/"), "f");
            ITransferStatus before = w.On(() => w.Form.Tranny);
            Driver.Handler(w, "searchBtn_Click", Driver.Ok);
            TransferStatus ts = Driver.Window(w, before);
            string[] found = w.On(() => ts.OriginalSortExtrasItems.Keys.Select(k => k.Replace('\\', '/'))
                .Where(k => !k.EndsWith("/")).Select(Path.GetFileName).ToArray());
            w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
            Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null || ts.IsDisposed, "search window not closed");
            return found;
        }

        [Fact]
        public void SearchListsTheKeysTheMaskIncludesThenExcludes()
        {
            string bucket = Driver.Bucket(w, "se");
            w.Put(bucket + "/f/", "");
            w.Put(bucket + "/f/a.txt", "a");
            w.Put(bucket + "/f/b.log", "b");
            w.On(() => w.Form.Filter = "*.txt");
            try
            {
                Assert.Equal(new[] { "a.txt" }, Search(bucket));
                Driver.Handler(w, "incexcBtn_Click", Driver.Ok);
                Assert.Equal(new[] { "b.log" }, Search(bucket));
            }
            finally
            {
                w.On(() => w.Form.Filter = "");
                OptionsSpace.Options.IncOrExc = true;
            }
        }

        [Fact]
        public void FilesDroppedOnTheRemotePaneAreUploaded()
        {
            string bucket = Driver.Bucket(w, "dd");
            string dir = Driver.Folder("job", "a.txt", "b.txt");
            FileSystemListView pane = Driver.Remote(w, bucket + "/");
            DataObject data = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") });
            // Over the pane, files may be dropped; text, holding no files, may not.
            foreach (DataObject over in new[] { data, new DataObject(DataFormats.Text, "some text") })
            {
                DragEventArgs e = new DragEventArgs(over, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                w.Raise(pane, "OnDragOver", e);
                Assert.Equal(over == data ? DragDropEffects.Copy : DragDropEffects.None, e.Effect);
            }

            w.Raise(pane, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            Driver.WaitFor(() => Driver.Head(w, bucket + "/a.txt") == HttpStatusCode.OK
                && Driver.Head(w, bucket + "/b.txt") == HttpStatusCode.OK, "dropped files not uploaded");
            // The drop opened their folder in the local pane.
            Driver.DeleteLocal(w, dir);
        }

        [Fact]
        public void UploadAbortedInTheTransferWindowLeavesNoObject()
        {
            string bucket = Driver.Bucket(w, "ab");
            string dir = Driver.Folder("job");
            File.WriteAllBytes(Path.Combine(dir, "big.bin"), new byte[2000000]);
            int buffer = OptionsSpace.Options.UploadBufferSize;
            // Small buffers make the upload last long enough to be aborted midway.
            OptionsSpace.Options.UploadBufferSize = 16;
            try
            {
                Driver.Remote(w, bucket + "/");
                Driver.Select(w, Driver.Local(w, dir), "big.bin");
                ITransferStatus before = w.On(() => w.Form.Tranny);
                Driver.Handler(w, "LocalToRemote_Click", Driver.Ok);
                TransferStatus ts = Driver.Run(w, before);
                Driver.WaitFor(() => TransferStatusInfo.CurrentFileBytes > 0, "upload not started");
                Action stop = Driver.Answer(w, Driver.Ok);
                w.On(() => ((Button)ts.Controls.Find("Abort", true)[0]).PerformClick());
                Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null || ts.IsDisposed, "window not closed");
                stop();
                Assert.Equal(HttpStatusCode.NotFound, Driver.Head(w, bucket + "/big.bin"));
            }
            finally
            {
                OptionsSpace.Options.UploadBufferSize = buffer;
                Driver.DeleteLocal(w, dir);
            }
        }
    }
}
