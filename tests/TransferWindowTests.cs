using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using ExecuteWorkScheduleSpace;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The transfer-status window of an upload: what it lists, what its ticks leave out of the
    /// run, its counters and its retry list.
    /// </summary>
    [Collection("MainWindow")]
    public class TransferWindowTests
    {
        private readonly MainWindowFixture w;

        public TransferWindowTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        /// <summary>Opens the upload of folder dir (selected in its parent) into bucket.</summary>
        TransferStatus Upload(string bucket, string dir)
        {
            Driver.Remote(w, bucket + "/");
            Driver.Select(w, Driver.Local(w, Path.GetDirectoryName(dir)), Path.GetFileName(dir));
            ITransferStatus before = w.On(() => w.Form.Tranny);
            Driver.Handler(w, "LocalToRemote_Click", Driver.Ok);
            return Driver.Window(w, before);
        }

        static ThreeStateTreeNode Node(TreeNodeCollection nodes, string tag)
        {
            foreach (ThreeStateTreeNode n in nodes)
            {
                if ((string)n.Tag == tag)
                    return n;
                ThreeStateTreeNode found = Node(n.Nodes, tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Runs one of the window's own handlers with e, as its control raises it.</summary>
        void Raise(TransferStatus ts, string handler, EventArgs e)
        {
            w.On(() => typeof(TransferStatus).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ts, new object[] { null, e }));
        }

        [Fact]
        public void TicksChooseWhatRunsAndTheCountersReachTheTotals()
        {
            string bucket = Driver.Bucket(w, "tw");
            string dir = Driver.Folder("up", "a.txt", "bb.txt", Path.Combine("sub", "ccc.txt"));
            TransferStatus ts = Upload(bucket, dir);
            ThreeStateThreeView tree = w.On(() => (ThreeStateThreeView)ts.Controls.Find("transferTreeView", true)[0]);
            string[] keys = w.On(() => ts.OriginalSortExtrasItems.Keys.ToArray());
            string Key(string end) => keys.Single(k => k.Replace('\\', '/').EndsWith(end));

            // The list holds the folder and its files, the tree the folder and its sub-folder.
            Assert.Equal(5, keys.Length);
            string a = Key("/a.txt"), b = Key("/bb.txt"), c = Key("/sub/ccc.txt");
            ThreeStateTreeNode folderNode = w.On(() => Node(tree.Nodes, Key(Path.GetFileName(dir))));
            Assert.NotNull(folderNode);
            Assert.NotNull(w.On(() => Node(folderNode.Nodes, Key("/sub"))));

            // Unticking the folder in the tree unticks all it holds; ticking one file again ticks
            // its folder, whose tree node becomes indeterminate.
            w.On(() => folderNode.Checked = false);
            Assert.False(w.On(() => ts.OriginalSortExtrasItems.Values.Any(x => x.check)));
            w.On(() => ts.OriginalSortExtrasItems[a].item.Checked = true);
            Assert.Equal(ThreeState.Indeterminate, w.On(() => folderNode.ThreeStateChecked));
            Assert.True(w.On(() => ts.OriginalSortExtrasItems[a].check));
            Assert.False(w.On(() => ts.OriginalSortExtrasItems[b].check || ts.OriginalSortExtrasItems[c].check));

            // The counters are read as the window closes, before it clears them.
            long[] counters = null;
#pragma warning disable CS0618
            w.On(() => ts.Closing += (s, e) => counters = new[] { TransferStatusInfo.CurrentTotalBytes, TransferStatusInfo.TotalSumBytes });
#pragma warning restore CS0618
            w.On(() => ts.continueButtonAction());
            string remote = bucket + "/" + Path.GetFileName(dir) + "/";
            Driver.WaitFor(() => Driver.Head(w, remote + "a.txt") == HttpStatusCode.OK, "ticked file not uploaded");
            Driver.WaitFor(() => counters != null, "window not closed");
            Assert.Equal(new long[] { 5, 5 }, counters);
            Assert.Equal(HttpStatusCode.NotFound, Driver.Head(w, remote + "bb.txt"));
            Assert.Equal(HttpStatusCode.NotFound, Driver.Head(w, remote + "sub/ccc.txt"));
            Driver.DeleteLocal(w, dir);
        }

        [Fact]
        public void FailedOrderComesBackInTheRetryList()
        {
            string bucket = Driver.Bucket(w, "rt");
            string dir = Driver.Folder("rt", "ok.txt", "gone.txt");
            int repeats = OptionsSpace.Options.Repeats;
            OptionsSpace.Options.Repeats = 1;
            try
            {
                TransferStatus ts = Upload(bucket, dir);
                // Listed, then lost before the run: its upload fails.
                File.Delete(Path.Combine(dir, "gone.txt"));
                Action stop = Driver.Answer(w, Driver.Ok);
                w.On(() => ts.continueButtonAction());
                Button cont = w.On(() => (Button)ts.Controls.Find("continueButton", true)[0]);
                // The failure is told in a message box, then offered for a retry.
                Driver.WaitFor(() => w.On(() => cont.Text) == "Retry", "no retry offered");
                stop();

                string[] left = w.On(() => ts.OriginalSortExtrasItems.Keys.ToArray());
                Assert.Single(left);
                Assert.EndsWith("gone.txt", left[0]);
                Assert.Equal(HttpStatusCode.OK, Driver.Head(w, bucket + "/" + Path.GetFileName(dir) + "/ok.txt"));
                w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
                Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null || ts.IsDisposed, "window not closed");
            }
            finally
            {
                OptionsSpace.Options.Repeats = repeats;
                Driver.DeleteLocal(w, dir);
            }
        }

        [Fact]
        public void TicksUnderATreeSelectionReachTheFoldersOutsideIt()
        {
            string bucket = Driver.Bucket(w, "ts");
            string dir = Driver.Folder("ts", Path.Combine("a", "b", "f.txt"), Path.Combine("c", "g.txt"));
            TransferStatus ts = Upload(bucket, dir);
            ThreeStateThreeView tree = w.On(() => (ThreeStateThreeView)ts.Controls.Find("transferTreeView", true)[0]);
            string[] keys = w.On(() => ts.OriginalSortExtrasItems.Keys.ToArray());
            string Key(string end) => keys.Single(k => k.Replace('\\', '/').EndsWith(end));
            bool Ticked(string end) => w.On(() => ts.OriginalSortExtrasItems[Key(end)].check);

            // Nothing ticked, and the tree's sub-folder a/b chosen: the list shows what it holds.
            w.On(() => Node(tree.Nodes, Key(Path.GetFileName(dir))).Checked = false);
            w.On(() => tree.SelectedNode = Node(tree.Nodes, Key("/a/b")));
            // Ticking its file ticks the folders above it too.
            w.On(() => ts.OriginalSortExtrasItems[Key("/f.txt")].item.Checked = true);
            Assert.True(Ticked("/f.txt") && Ticked("/a/b") && Ticked("/a") && Ticked(Path.GetFileName(dir)));
            Assert.Equal(ThreeState.Indeterminate, w.On(() => Node(tree.Nodes, Key("/a")).ThreeStateChecked));

            // Sorted by source, descending, the list shows every row; ticking folder c in the tree
            // (as a click on its box does) ticks it and its file.
            Raise(ts, "operationsView_ColumnClick", new ColumnClickEventArgs(0));
            Raise(ts, "operationsView_ColumnClick", new ColumnClickEventArgs(0));
            w.On(() => Node(tree.Nodes, Key("/c")).ThreeStateChecked = ThreeState.Checked);
            Assert.True(Ticked("/c") && Ticked("/g.txt"));
            w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
            Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null || ts.IsDisposed, "window not closed");
            Driver.DeleteLocal(w, dir);
        }

        [Fact]
        public void SelectionsFollowTheBlockOfRowsAndTheSort()
        {
            string bucket = Driver.Bucket(w, "bk");
            string dir = Driver.Folder("bk", Enumerable.Range(0, 1001).Select(i => "f" + i.ToString("0000")).ToArray());
            TransferStatus ts = Upload(bucket, dir);
            ListView view = w.On(() => (ListView)ts.Controls.Find("operationsView", true)[0]);
            // 1002 rows (the folder, then its files), of which 1000 are loaded.
            void Scroll(int from, int to) => Raise(ts, "operationsView_VScrollChanged", new ScrollEventArgs(ScrollEventType.ThumbTrack, from, to));
            string[] Selected() => w.On(() => view.SelectedItems.Cast<ListViewItem>().Select(i => Path.GetFileName(i.Text)).ToArray());
            bool Ticked(string name) => w.On(() => ts.OriginalSortExtrasItems.Values.Single(x => Path.GetFileName(x.item.Text) == name).check);

            // Row 2 selected stays so when the block moves to start at it, and unticking another
            // row leaves it ticked.
            w.On(() => view.Items[2].Selected = true);
            Scroll(0, 990);
            Assert.Equal(new[] { "f0001" }, Selected());
            w.On(() => view.Items[5].Checked = false);
            Assert.True(Ticked("f0001"));
            // Row 1000 selected is kept while the block moves back to row 0, which ends before it.
            w.On(() => view.Items[998].Selected = true);
            Scroll(990, 5);
            Assert.Equal(new[] { "f0001" }, Selected());
            Scroll(5, 990);
            Assert.Equal(new[] { "f0001", "f0999" }, Selected());
            w.On(() => view.SelectedItems.Clear());

            // Sorted by source, descending, with nothing ticked: rows 0 to 3 selected, the block
            // moved past rows 0 and 1, and the two still loaded ticked, which ticks all four.
            Raise(ts, "None_Click", null);
            Raise(ts, "operationsView_ColumnClick", new ColumnClickEventArgs(0));
            Raise(ts, "operationsView_ColumnClick", new ColumnClickEventArgs(0));
            w.On(() => view.Items[10].Checked = true);
            w.On(() => { for (int i = 0; i < 4; i++) view.Items[i].Selected = true; });
            Scroll(0, 990);
            w.On(() => { view.Items[0].Checked = true; view.Items[1].Checked = true; });
            Assert.True(Ticked("f1000") && Ticked("f0999") && Ticked("f0998") && Ticked("f0997"));
            Assert.False(Ticked("f0000"));
            // The folder, row 10's file and the four.
            Assert.Equal(6, TransferStatusInfo.NumberFiles);
            w.On(() => ((Button)ts.Controls.Find("stop", true)[0]).PerformClick());
            Driver.WaitFor(() => w.On(() => w.Form.Tranny) == null || ts.IsDisposed, "window not closed");
            Driver.DeleteLocal(w, dir);
        }
    }
}
