using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AmazonFileSystem;
using BaseFileSystem;
using com.amazon.s3;
using OptionsSpace;
using S3Transfer.Forms;
using Shell32FileSystem;
using Syncher;
using ThreadMessagesSpace;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The operation engine as the main window drives it: a request on the central queue, the
    /// work sheet from ProduceWorkSchedule, FileHandling against the S3 stand-in and the disk.
    /// </summary>
    [Collection("MainWindow")]
    public class EngineTests
    {
        static AmazonS3Transfer form;
        static readonly DateTime Stamp = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        /// <summary>
        /// The main window of the run, whose constructor started ThreadCentral and the central
        /// thread.
        /// </summary>
        public EngineTests(MainWindowFixture main)
        {
            Options.Repeats = 1;
            if (form != null)
                return;
            form = main.Form;
            // The executor runs one work sheet at a time (as the window's locked controls ensure),
            // so what the window started when it opened must be done first.
            DateTime settle = DateTime.Now.AddSeconds(3);
            Pump(() => DateTime.Now > settle);
        }

        static AWSAuthConnection Conn()
        {
            AWSAuthConnection conn = new AWSAuthConnection(AmazonS3Transfer.tc.AEWS[0]);
            conn.Init();
            return conn;
        }

        /// <summary>A new bucket holding the folder "in/", where the remote pane is put.</summary>
        static string Bucket()
        {
            string bucket = "engine-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Conn().createBucket(bucket, null, null).RespConnectionClose();
            Conn().UploadFile(bucket, "in/" + Util.Ut.FileAsDirectory, null, Stamp, null);
            return bucket;
        }

        static bool Exists(string bucket, string key)
        {
            try
            {
                Conn().GetMetadataDate(bucket, key);
                return true;
            }
            catch (WebException e)
            {
                using (HttpWebResponse resp = (HttpWebResponse)e.Response)
                    if (resp.StatusCode == HttpStatusCode.NotFound)
                        return false;
                throw;
            }
        }

        static string Dir(params string[] files)
        {
            string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string f in files)
            {
                string p = Path.Combine(dir, f);
                Directory.CreateDirectory(Path.GetDirectoryName(p));
                File.WriteAllText(p, "content of " + f);
                File.SetLastWriteTimeUtc(p, Stamp);
            }
            return dir;
        }

        static IBaseFolderItem LocalItem(string dir, string name)
        {
            return new ShellFolder(dir).Items().Item(name);
        }

        static IBaseFolderItem RemoteItem(string folder, string name)
        {
            return new S3Folder(new BucketAndKeyName(folder)).Items().Item(name);
        }

        /// <summary>
        /// A file pane showing one folder, as the engine reads it: the folder's item and path.
        /// </summary>
        class Pane : WindowForms.IFileSystemListView, WindowForms.IExplorerListViewItem
        {
            readonly IBaseFolder folder;
            public Pane(IBaseFolder folder) { this.folder = folder; CurrentDir = folder.Path; }
            public IBaseFolderItem FolderItem { get { return folder.FolderItem; } }
            public WindowForms.IExplorerListViewItem ParentItem { get { return this; } }
            public IBaseFolderItem ParentFolderItem { get { return folder.FolderItem; } }
            public string CurrentDir { get; set; }
            public IBaseFolderItems FolderItems { get; set; }
            public bool DisableControl { get; set; }
            public void RefreshView() { }
            public void NewFolderView(string fold, WindowForms.FileSystemListView.FileSystem mkr) { }
            public object Invoke(Delegate method, params object[] args) { return method.DynamicInvoke(args); }
        }

        /// <summary>
        /// Asks the central thread for the context's operation between the two folders, as the
        /// buttons do, with an event it sets when the work sheet is done.
        /// </summary>
        static CentralCommMsg Start(ContextPWS ctx, string localDir, string remoteDir)
        {
            ctx.LocalFileSystem = new Pane(new ShellFolder(localDir));
            ctx.S3RemoteFileSystem = new Pane(new S3Folder(new BucketAndKeyName(remoteDir)));
            CentralCommMsg msg = new CentralCommMsg(CMType.GuiRequestsOperation, ctx);
            msg.procAre = new AutoResetEvent(false);
            AmazonS3Transfer.tc.QueueMC.Produce(msg);
            return msg;
        }

        /// <summary>
        /// Runs op without the transfer window (JustDoIt, as a drop on a pane does).
        /// </summary>
        static CentralCommMsg Run(Operations op, ArrayList items, string localDir, string remoteDir)
        {
            Options.JustDoIt = true;
            CentralCommMsg msg = Start(new ContextPWS(op, items, null, null, null), localDir, remoteDir);
            Pump(() => msg.procAre.WaitOne(0));
            return msg;
        }

        /// <summary>
        /// Runs the window messages until done, answering the message boxes as a user would.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Application.DoEvents();
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm")
                        f.BeginInvoke(new MethodInvoker(f.Close));
                Assert.True(DateTime.Now < end, "the operation did not finish");
                Thread.Sleep(10);
            }
        }

        static string UploadFolder(string bucket, string dir, string name)
        {
            ArrayList items = new ArrayList { LocalItem(dir, name) };
            Assert.False(Run(Operations.OpLocalToRemote, items, dir, "/$/" + bucket + "/in/").abort);
            return "in/" + name + "/";
        }

        [Fact]
        public void UploadedFolderLandsAsKeysWithFolderMarkers()
        {
            string bucket = Bucket();
            string dir = Dir("up/a.txt", "up/b.txt", "up/sub/c.txt");

            string key = UploadFolder(bucket, dir, "up");

            Assert.True(Exists(bucket, key + Util.Ut.FileAsDirectory));
            Assert.True(Exists(bucket, key + "sub/" + Util.Ut.FileAsDirectory));
            Assert.True(Exists(bucket, key + "a.txt"));
            Assert.True(Exists(bucket, key + "b.txt"));
            Assert.True(Exists(bucket, key + "sub/c.txt"));
        }

        /// <summary>
        /// After a first upload, a file is added on each side: the master side's set wins on both
        /// (RealsSynch, both ways, is TransferJobTests').
        /// </summary>
        [Theory]
        [InlineData(SynchTypes.LocalMaster, true, false)]
        [InlineData(SynchTypes.RemoteMaster, false, true)]
        public void SynchronisationFollowsTheSynchType(SynchTypes type, bool localNewKept, bool remoteNewKept)
        {
            string bucket = Bucket();
            string dir = Dir("s/a.txt", "s/b.txt");
            string key = UploadFolder(bucket, dir, "s");
            File.WriteAllText(Path.Combine(dir, "s", "l.txt"), "local change");
            string remoteNew = Path.Combine(Dir("r.txt"), "r.txt");
            Conn().UploadFile(bucket, key + "r.txt", remoteNew, Stamp, null);

            Options.SynchType = type;
            Options.JustDoIt = true;
            ArrayList local = new ArrayList { LocalItem(dir, "s") };
            ArrayList remote = new ArrayList { RemoteItem("/$/" + bucket + "/in/", "s") };
            CentralCommMsg msg = Start(new ContextSynchPWS(Operations.OpSynchronisation, local, null, null, remote),
                dir, "/$/" + bucket + "/in/");
            Pump(() => msg.procAre.WaitOne(0));

            Assert.Equal(localNewKept, File.Exists(Path.Combine(dir, "s", "l.txt")));
            Assert.Equal(localNewKept, Exists(bucket, key + "l.txt"));
            Assert.Equal(remoteNewKept, File.Exists(Path.Combine(dir, "s", "r.txt")));
            Assert.Equal(remoteNewKept, Exists(bucket, key + "r.txt"));
            Assert.True(Exists(bucket, key + "a.txt"));
            Assert.True(File.Exists(Path.Combine(dir, "s", "a.txt")));
        }

        /// <summary>
        /// A local delete with nothing to delete, and an abort while no sheet runs, are answered.
        /// </summary>
        [Fact]
        public void EmptyLocalDeleteAndIdleAbortAreAnswered()
        {
            string dir = Dir();
            Run(Operations.OpDeleteLocal, new ArrayList(), dir, "/$/");
            CentralCommMsg abort = new CentralCommMsg(CMType.Abort);
            abort.procAre = new AutoResetEvent(false);
            AmazonS3Transfer.tc.QueueMC.Produce(abort);
            Pump(() => abort.procAre.WaitOne(0));
            Assert.True(abort.abort);
        }

        [Fact]
        public void AbortMidSheetStopsTheRest()
        {
            string bucket = Bucket();
            string dir = Dir();
            Directory.CreateDirectory(Path.Combine(dir, "many"));
            for (int i = 0; i < 40; i++)
                File.WriteAllBytes(Path.Combine(dir, "many", "f" + i + ".bin"), new byte[1 << 20]);
            int balls = Options.Balls;
            Options.Balls = 1;
            Options.JustDoIt = true;
            try
            {
                ArrayList items = new ArrayList { LocalItem(dir, "many") };
                ExecuteWorkScheduleSpace.TransferStatusInfo.ClearAll();
                CentralCommMsg msg = Start(new ContextPWS(Operations.OpLocalToRemote, items, null, null, null),
                    dir, "/$/" + bucket + "/in/");
                Pump(() => ExecuteWorkScheduleSpace.TransferStatusInfo.CurrentTotalBytes > 0);
                AmazonS3Transfer.tc.QueueMC.Produce(new CentralCommMsg(CMType.Abort));
                Pump(() => msg.procAre.WaitOne(0));

                Assert.True(msg.abort);
                int landed = Enumerable.Range(0, 40).Count(i => Exists(bucket, "in/many/f" + i + ".bin"));
                Assert.True(landed < 40, landed + " of 40 files landed after the abort");
            }
            finally
            {
                Options.Balls = balls;
            }
        }
    }
}
