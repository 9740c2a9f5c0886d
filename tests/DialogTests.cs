using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// Drives the main window as a user does: runs one of its handlers on its UI thread and answers
    /// each dialog the handler opens modally from a timer of the same thread, then starts the
    /// transfer window's run and watches the S3 stand-in for the result.
    /// </summary>
    static class Driver
    {
        /// <summary>
        /// Until the returned action is called, answer gets each modal form that opens (dialogs
        /// and message boxes, on the thread that shows them) and must close it (Ok or Close).
        /// </summary>
        public static Action Answer(MainWindowFixture w, Action<Form> answer)
        {
            current = w;
            System.Windows.Forms.Timer timer = w.On(() =>
            {
                HashSet<Form> seen = new HashSet<Form>();
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 50 };
                t.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        if (f.Modal && f.Visible && seen.Add(f))
                        {
                            if (f.InvokeRequired)
                                f.BeginInvoke(answer, f);
                            else
                                answer(f);
                        }
                };
                t.Start();
                return t;
            });
            return () => w.On(() => timer.Dispose());
        }

        /// <summary>Runs handler(null, EventArgs.Empty), answering the forms it opens.</summary>
        public static void Handler(MainWindowFixture w, string handler, Action<Form> answer)
        {
            Action stop = Answer(w, answer);
            try
            {
                w.On(() => typeof(AmazonS3Transfer).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                    .Invoke(w.Form, new object[] { null, EventArgs.Empty }));
            }
            finally
            {
                stop();
            }
        }

        /// <summary>Answers a dialog through its OK button, so its own OK handling runs.</summary>
        public static void Ok(Form f)
        {
            if (f.AcceptButton is Button ok)
                ok.PerformClick();
            else
                f.DialogResult = DialogResult.OK;
        }

        public static T Find<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        /// <summary>Fails with what and the main window's status line.</summary>
        public static void WaitFor(Func<bool> done, string what, int seconds = 60)
        {
            for (int i = 0; !done(); i++)
            {
                if (i == seconds * 10)
                    Assert.Fail(what + " (status: " + Form1Status() + ")");
                Thread.Sleep(100);
            }
        }

        static MainWindowFixture current;

        static string Form1Status()
        {
            if (current == null)
                return "";
            return current.On(() => ((ToolStripStatusLabel)typeof(AmazonS3Transfer).GetField("toolStripStatusLabel3", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(current.Form)).Text);
        }

        /// <summary>HTTP status of an unsigned HEAD on the stand-in (it serves them).</summary>
        public static HttpStatusCode Head(MainWindowFixture w, string path, Action<WebHeaderCollection> headers = null)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + w.Port + "/" + path);
            req.Method = "HEAD";
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    headers?.Invoke(resp.Headers);
                    return resp.StatusCode;
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return ((HttpWebResponse)ex.Response).StatusCode;
            }
        }

        /// <summary>Opens a remote folder ("/$/" or "bucket/...") afresh in the remote pane.</summary>
        public static FileSystemListView Remote(MainWindowFixture w, string path)
        {
            FileSystemListView pane = w.Pane("s3RemoteFileSystem");
            string full = path == "/$/" ? path : "/$/" + path;
            // The pane ignores a navigation while it is locked: open the folder until it is there.
            WaitFor(() =>
            {
                w.On(() =>
                {
                    Cache.CacheItems.TrimCacheByOp(ThreadMessagesSpace.FHOperations.FHListFolder, full);
                    pane.NewFolderView(path, FileSystemListView.FileSystem.S3);
                });
                w.WaitIdle(pane);
                return w.On(() => pane.CurrentDir) == full;
            }, "folder not opened: " + full, 30);
            return pane;
        }

        /// <summary>A bucket made on the stand-in and listed by the window, so it knows it.</summary>
        public static string Bucket(MainWindowFixture w, string prefix)
        {
            string bucket = prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
            w.Put(bucket, "");
            // The pane ignores a navigation while it is locked: open the bucket list until it shows.
            WaitFor(() =>
            {
                Remote(w, "/$/");
                return w.On(() => Util.Ut.BucketInfoExists(bucket));
            }, "bucket not listed");
            return bucket;
        }

        public static void Select(MainWindowFixture w, FileSystemListView pane, string name)
        {
            int row = -1;
            WaitFor(() => (row = w.Rows(pane).ToList().FindIndex(r => r[0] == name)) >= 0, name + " not listed", 30);
            w.On(() =>
            {
                pane.SelectedIndices.Clear();
                pane.SelectedIndices.Add(row);
            });
        }

        /// <summary>
        /// Deletes a folder the local pane may show, once the pane has left it for a folder only
        /// the tests use: a listing of a folder that goes meanwhile fails, and its message box
        /// keeps the pane locked.
        /// </summary>
        public static void DeleteLocal(MainWindowFixture w, string dir)
        {
            Local(w, Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "s3transfer-tests")).FullName);
            Directory.Delete(dir, true);
        }

        /// <summary>A new folder on disk holding the files named (each holds its name).</summary>
        public static string Folder(string prefix, params string[] files)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
            foreach (string f in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
                File.WriteAllText(Path.Combine(dir, f), f);
            }
            return dir;
        }

        /// <summary>n bytes, the same for the same n.</summary>
        public static byte[] Data(int n)
        {
            byte[] data = new byte[n];
            new Random(n).NextBytes(data);
            return data;
        }

        /// <summary>Opens a local folder in the local pane, as Remote does for the remote one.</summary>
        public static FileSystemListView Local(MainWindowFixture w, string dir)
        {
            FileSystemListView local = w.Pane("localFileSystem");
            WaitFor(() =>
            {
                w.On(() => local.NewFolderView(dir, FileSystemListView.FileSystem.Shell));
                w.WaitIdle(local);
                return w.On(() => local.CurrentDir).TrimEnd('/') == dir.TrimEnd('/');
            }, "local folder not opened: " + dir, 30);
            return local;
        }

        /// <summary>The transfer window a handler opened (another than before).</summary>
        public static TransferStatus Window(MainWindowFixture w, ITransferStatus before)
        {
            TransferStatus ts = null;
            Func<bool> listed = () => (ts = (TransferStatus)w.On(() => w.Form.Tranny)) != null && ts != before
                && w.On(() => ts.OriginalSortExtrasItems != null && ts.OriginalSortExtrasItems.Count > 0);
            WaitFor(listed, "transfer window lists nothing", 30);
            return ts;
        }

        /// <summary>Starts the listed operations, as the window's Start button does.</summary>
        public static TransferStatus Run(MainWindowFixture w, ITransferStatus before)
        {
            TransferStatus ts = Window(w, before);
            w.On(() => ts.continueButtonAction());
            return ts;
        }
    }

    [Collection("MainWindow")]
    public class DialogTests
    {
        private readonly MainWindowFixture w;

        public DialogTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        [Fact]
        public void BucketNamedInDlgMkDirIsMadeOnTheStandIn()
        {
            string bucket = "mk" + Guid.NewGuid().ToString("N").Substring(0, 12);
            List<Form> dialogs = new List<Form>();
            Driver.Remote(w, "/$/");
            Driver.Handler(w, "createBucketToolStripMenuItem_Click", f =>
            {
                dialogs.Add(f);
                if (f is DlgMkDir)
                    ((DlgMkDir)f).Folder = bucket;
                if (f is DlgS3Properties)
                    ((DlgS3Properties)f).Canned = "public-read";
                Driver.Ok(f);
            });
            // The name, then the new bucket's properties.
            Assert.IsType<DlgMkDir>(dialogs[0]);
            Assert.IsType<DlgS3Properties>(dialogs[1]);
            Driver.WaitFor(() => Driver.Head(w, bucket) == HttpStatusCode.OK, "bucket not made");
            using (WebClient c = new WebClient())
                Assert.Contains("AllUsers</URI></Grantee><Permission>READ", c.DownloadString("http://127.0.0.1:" + w.Port + "/" + bucket + "?acl"));
        }

        [Fact]
        public void CopyChosenInDlgSourceDestinationLandsAtTheDestination()
        {
            string src = Driver.Bucket(w, "src");
            string dst = Driver.Bucket(w, "dst");
            w.Put(src + "/a.txt", "copied");
            FileSystemListView pane = Driver.Remote(w, src + "/");
            Driver.Select(w, pane, "a.txt");
            ITransferStatus before = w.On(() => w.Form.Tranny);
            string[] source = null;

            Driver.Handler(w, "copyBtn_Click", f =>
            {
                DlgSourceDestination d = (DlgSourceDestination)f;
                source = new[] { d.SourceBucket, d.SourceFolder, d.SourceFile };
                d.DestinationBucket = dst;
                d.DestinationFile = "b.txt";
                Driver.Ok(f);
            });
            Assert.Equal(new[] { src, "", "a.txt" }, source);
            Driver.Run(w, before);
            Driver.WaitFor(() => Driver.Head(w, dst + "/b.txt") == HttpStatusCode.OK, "copy not at destination");
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, src + "/a.txt"));
        }

        [Fact]
        public void HeadersSetInDlgHeadersComeBackWithTheUploadedObject()
        {
            string bucket = Driver.Bucket(w, "hdr");
            string dir = Path.Combine(Path.GetTempPath(), "hdr" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "h.txt"), "headers");
            try
            {
                Driver.Handler(w, "headersToolStripMenuItem_Click", f =>
                {
                    DlgHeaders d = (DlgHeaders)f;
                    d.CacheControl = "max-age=77";
                    d.ContentLanguage = "de";
                    d.HdrName1 = "x-amz-meta-colour";
                    d.HdrValue1 = "blue";
                    Driver.Ok(f);
                });
                Assert.Equal("max-age=77", OptionsSpace.Options.CacheControl);

                Driver.Remote(w, bucket + "/");
                Driver.Select(w, Driver.Local(w, dir), "h.txt");
                ITransferStatus before = w.On(() => w.Form.Tranny);
                Driver.Handler(w, "LocalToRemote_Click", Driver.Ok);
                Driver.Run(w, before);

                WebHeaderCollection got = null;
                Driver.WaitFor(() => Driver.Head(w, bucket + "/h.txt", h => got = h) == HttpStatusCode.OK, "upload missing");
                Assert.Equal("max-age=77", got["Cache-Control"]);
                Assert.Equal("de", got["Content-Language"]);
                Assert.Equal("blue", got["x-amz-meta-colour"]);
            }
            finally
            {
                OptionsSpace.Options.CacheControl = OptionsSpace.Options.ContentLanguage = "";
                OptionsSpace.Options.HdrName1 = OptionsSpace.Options.HdrValue1 = "";
                Driver.DeleteLocal(w, dir);
            }
        }

        [Fact]
        public void LinkMadeByDlgWebLinkFetchesTheObject()
        {
            string bucket = Driver.Bucket(w, "lnk");
            w.Put(bucket + "/l.txt", "linked body");
            FileSystemListView pane = Driver.Remote(w, bucket + "/");
            Driver.Select(w, pane, "l.txt");
            string link = null;

            Driver.Handler(w, "webLinkToolStripMenuItem_Click", f =>
            {
                ((DlgWebLink)f).TimeUpDown = 5;
                Driver.Find<Button>(f, "makeButton").PerformClick();
                link = Driver.Find<TextBox>(f, "linkBox").Text;
                f.Close();
            });
            Assert.Contains("Signature=", link);
            using (WebClient c = new WebClient())
                Assert.Equal("linked body", c.DownloadString(link));
        }

        [Fact]
        public void ExternalBucketAddedShowsInTheBucketList()
        {
            // A name the stand-in's account does not list: only the external list can show it.
            string bucket = "ext" + Guid.NewGuid().ToString("N").Substring(0, 12);
            FileSystemListView pane = Driver.Remote(w, "/$/");

            Driver.Handler(w, "externalBucketsToolStripMenuItem_Click", f =>
            {
                Driver.Find<TextBox>(f, "nameBox").Text = bucket;
                Driver.Find<Button>(f, "addButton").PerformClick();
                Driver.Ok(f);
            });
            Assert.True(Util.Ut.IsExternalBucket(bucket));
            Assert.False(Util.Ut.BucketInfo[bucket].CalvotecBucket);
            w.WaitIdle(pane);
            Assert.Contains(bucket, w.Rows(pane).Select(r => r[0]));
        }
    }
}
