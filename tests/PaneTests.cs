using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BaseFileSystem;
using S3Transfer.Forms;
using WindowForms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The main window, run on its own UI thread with a message loop as the program runs it, and
    /// loaded by its own Form1_Load (licence flag set by the test, credentials of the S3
    /// stand-in), so both panes are initialised as in the program.
    /// </summary>
    public class MainWindowFixture : IDisposable
    {
        public const string Key = "S3RVER";
        public AmazonS3Transfer Form;
        public readonly int Port = int.Parse(Environment.GetEnvironmentVariable("S3_STANDIN_PORT"));

        /// <summary>
        /// The panes count themselves and the first of a process is the remote one: a test that
        /// opens a window as a fresh start of the program first starts the count again.
        /// The pointer is parked in the far corner of the screen, off the windows: Mono's X11 driver
        /// has one hover timer for all threads, and a message box of a worker thread opening under
        /// the pointer stops it from there while the main window's loop reads its timers.
        /// </summary>
        public static void FreshStart()
        {
            typeof(FileSystemListView).GetField("cnt", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            Cursor.Position = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);
        }

        public MainWindowFixture()
        {
            FreshStart();
            Properties.Settings.Default.S3Host = "127.0.0.1";
            Properties.Settings.Default.S3Port = Port;
            Properties.Settings.Default.PipeToNSE = true;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Form = new AmazonS3Transfer();
                // After the constructor, which loads the saved options and runs the licence check.
                OptionsSpace.Options.AwsAccessKeyId = Key;
                OptionsSpace.Options.AwsSecretAccessKey = Key;
                LicenseStrings.RegStatus = true;
                OptionsSpace.Options.ChkUpdateDays = 0;
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(60000), "main window not shown");
            WaitIdle(Pane("s3RemoteFileSystem"));
        }

        public FileSystemListView Pane(string name)
        {
            return On(() => (FileSystemListView)Form.Controls.Find(name, true)[0]);
        }

        public T On<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public void On(Action a)
        {
            Form.Invoke(a);
        }

        /// <summary>
        /// Waits until the window has left the pane unlocked for half a second: no load pending,
        /// and none started by work the last one queued (the bucket locations after the first).
        /// </summary>
        public void WaitIdle(FileSystemListView pane)
        {
            int idle = 0;
            for (int i = 0; i < 300 && idle < 5; i++)
            {
                Thread.Sleep(100);
                idle = On(() => pane.DisableControl) ? 0 : idle + 1;
            }
            Assert.True(idle >= 5, "pane still loading; open: " + On(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Text))));
        }

        /// <summary>Row texts of the pane: name, size, type and date columns.</summary>
        public string[][] Rows(FileSystemListView pane)
        {
            return On(() => Enumerable.Range(0, pane.VirtualListSize)
                .Select(i => pane.Items[i].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray())
                .ToArray());
        }

        /// <summary>Raises a pane's own event as the control would (header click, double click).</summary>
        public void Raise(FileSystemListView pane, string method, EventArgs e)
        {
            On(() => typeof(ListView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(pane, new object[] { e }));
        }

        /// <summary>Stores an object on the stand-in with a plain signed PUT.</summary>
        public void Put(string path, string body)
        {
            SignedPut(path, body);
        }

        /// <summary>The same PUT, for tests that run without the shared window.</summary>
        public static void SignedPut(string path, string body)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Environment.GetEnvironmentVariable("S3_STANDIN_PORT") + "/" + path);
            req.Method = "PUT";
            string date = DateTime.UtcNow.ToString("r");
            req.Headers["x-amz-date"] = date;
            string toSign = "PUT\n\n\n\nx-amz-date:" + date + "\n/" + path;
            string sig = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes(Key)).ComputeHash(Encoding.UTF8.GetBytes(toSign)));
            req.Headers["Authorization"] = "AWS " + Key + ":" + sig;
            byte[] data = Encoding.UTF8.GetBytes(body);
            req.ContentLength = data.Length;
            using (Stream s = req.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            req.GetResponse().Close();
        }

        public void Dispose()
        {
            On(() => Form.Close());
        }
    }

    /// <summary>
    /// The first pane a process makes is the remote one (FileSystemListView counts them), so
    /// every test that needs the main window shares this one.
    /// </summary>
    [CollectionDefinition("MainWindow")]
    public class MainWindowCollection : ICollectionFixture<MainWindowFixture>
    {
    }

    [Collection("MainWindow")]
    public class PaneTests
    {
        private readonly MainWindowFixture w;

        public PaneTests(MainWindowFixture fixture)
        {
            w = fixture;
        }

        [Fact]
        public void LocalPaneListsSortsOpensAndGoesUp()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pane" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "inner.txt"), "x");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "123");
            File.WriteAllText(Path.Combine(dir, "a.log"), "0123456789");
            FileSystemListView pane = Driver.Local(w, dir);
            Assert.Equal(new[] { "Local Disk Name", "Size", "Type" }, w.On(() => pane.Columns.Cast<ColumnHeader>().Take(3).Select(c => c.Text).ToArray()));
            Assert.StartsWith("Date Modified", w.On(() => pane.Columns[3].Text));
            string[][] rows = w.Rows(pane);
            Assert.Equal(3, rows.Length);
            // Folders first, with no size; files with size, type and date.
            Assert.Equal("sub", rows[0][0]);
            Assert.Equal("", rows[0][1]);
            IBaseFolderItem log = w.On(() => pane.ArrFolderItems.Cast<IBaseFolderItem>().First(f => f.Name == "a.log"));
            string[] logRow = rows.First(r => r[0] == "a.log");
            Assert.Equal(Util.Ut.PrintSize(10), logRow[1]);
            Assert.Equal(log.Type, logRow[2]);
            DateTime date = OptionsSpace.Options.TimeInUTC ? log.ModifyDateUtc : log.ModifyDate;
            Assert.Equal(date.ToShortDateString() + " " + date.ToLongTimeString(), logRow[3]);

            // The size header sorts by size, folders first; a second click reverses it.
            w.Raise(pane, "OnColumnClick", new ColumnClickEventArgs(1));
            Assert.Equal(new[] { "sub", "b.txt", "a.log" }, w.Rows(pane).Select(r => r[0]).ToArray());
            w.Raise(pane, "OnColumnClick", new ColumnClickEventArgs(1));
            Assert.Equal(new[] { "a.log", "b.txt", "sub" }, w.Rows(pane).Select(r => r[0]).ToArray());

            // The selection gives the folder items of the selected rows, and its file rows.
            ArrayList selected = w.On(() =>
            {
                pane.SelectedIndices.Clear();
                pane.SelectedIndices.Add(0);
                pane.SelectedIndices.Add(2);
                return pane.MySelectedItems;
            });
            Assert.Equal(new[] { "a.log", "sub" }, selected.Cast<IBaseFolderItem>().Select(f => f.Name).ToArray());
            Assert.Equal(new[] { "a.log" }, w.On(() => pane.SelectedFileItems.Select(i => i.Text).ToArray()));

            // Double click on the folder opens it; UpOne comes back.
            w.On(() =>
            {
                pane.SelectedIndices.Clear();
                pane.SelectedIndices.Add(2);
            });
            w.Raise(pane, "OnDoubleClick", EventArgs.Empty);
            w.WaitIdle(pane);
            Assert.Equal(new[] { "inner.txt" }, w.Rows(pane).Select(r => r[0]).ToArray());
            w.On(() => pane.UpOne());
            w.WaitIdle(pane);
            Assert.Equal(dir.TrimEnd('\\', '/'), w.On(() => pane.CurrentDir).TrimEnd('\\', '/'));
            Assert.Equal(3, w.On(() => pane.VirtualListSize));

            for (int i = 0; i < 60; i++)
                File.WriteAllText(Path.Combine(dir, "f" + i + ".txt"), "x");
            OpenFromTheEnd(Driver.Local(w, dir), "sub");
        }

        /// <summary>
        /// Scrolls the pane to its last row and opens the folder named: the folder's rows are
        /// shown from the first one.
        /// </summary>
        void OpenFromTheEnd(FileSystemListView pane, string folder)
        {
            w.On(() => pane.EnsureVisible(pane.VirtualListSize - 1));
            Driver.Select(w, pane, folder);
            w.Raise(pane, "OnDoubleClick", EventArgs.Empty);
            w.WaitIdle(pane);
            Assert.Equal(0, w.On(() => pane.TopItem.Index));
        }

        [Fact]
        public void RemotePaneListsBucketOpensFolderAndGoesUp()
        {
            string bucket = "pane" + Guid.NewGuid().ToString("N").Substring(0, 12);
            w.Put(bucket, "");
            w.Put(bucket + "/top.txt", "12345");
            w.Put(bucket + "/dir/x.txt", "x");
            FileSystemListView pane = w.Pane("s3RemoteFileSystem");

            w.On(() => pane.NewFolderView(bucket + "/", FileSystemListView.FileSystem.S3));
            w.WaitIdle(pane);
            string[][] rows = w.Rows(pane);
            Assert.Equal(new[] { "dir", "top.txt" }, rows.Select(r => r[0]).ToArray());
            // An S3 folder has neither size nor date.
            Assert.Equal("", rows[0][1]);
            Assert.Equal("", rows[0][3]);
            Assert.Equal(Util.Ut.PrintSize(5), rows[1][1]);
            Assert.NotEqual("", rows[1][3]);

            w.On(() =>
            {
                pane.SelectedIndices.Clear();
                pane.SelectedIndices.Add(0);
            });
            w.Raise(pane, "OnDoubleClick", EventArgs.Empty);
            w.WaitIdle(pane);
            Assert.Equal(new[] { "x.txt" }, w.Rows(pane).Select(r => r[0]).ToArray());
            w.On(() => pane.UpOne());
            w.WaitIdle(pane);
            Assert.Equal(new[] { "dir", "top.txt" }, w.Rows(pane).Select(r => r[0]).ToArray());

            for (int i = 0; i < 60; i++)
                w.Put(bucket + "/f" + i + ".txt", "x");
            OpenFromTheEnd(Driver.Remote(w, bucket + "/"), "dir");
        }

        /// <summary>
        /// A listing that fails for good, with S3 out of reach, is reported as a failed operation
        /// and leaves the window unlocked.
        /// </summary>
        [Fact]
        public void RemoteListingOutOfReachIsReportedAndUnlocksTheWindow()
        {
            FileSystemListView pane = w.Pane("s3RemoteFileSystem");
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Properties.Settings.Default.S3Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            try
            {
                string told = null;
                Action stop = Driver.Answer(w, f => { told = f.Text; Driver.Ok(f); });
                w.On(() => pane.NewFolderView("gone" + Guid.NewGuid().ToString("N").Substring(0, 12) + "/", FileSystemListView.FileSystem.S3));
                Driver.WaitFor(() => told != null, "no failure reported");
                stop();
                Assert.Equal("Remote Operation failed", told);
            }
            finally
            {
                Properties.Settings.Default.S3Port = w.Port;
            }
            w.WaitIdle(pane);
        }
    }
}
