using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using S3Transfer.Forms;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The program's start (JOBS.md 1-4): as a user starts it, and from behind the licence check.
    /// Talks to the S3 stand-in at S3_STANDIN_PORT with its key pair.
    /// </summary>
    public class MainWindowTests
    {
        const string Key = "S3RVER";

        /// <summary>
        /// Blank AccessID and SecretKey mean a start through Main finds no saved key pair.
        /// </summary>
        static void FreshSettings()
        {
            Properties.Settings set = Properties.Settings.Default;
            set.Reset();
            set.AccessID = "";
            set.SecretKey = "";
            set.S3Host = "127.0.0.1";
            set.S3Port = int.Parse(Environment.GetEnvironmentVariable("S3_STANDIN_PORT"));
            set.Save();
            // The flag is cleared so that the first test's final assertion shows the credential
            // test set it during this run.
            OptionsSpace.Options.TestAmazonS3OK = false;
            MainWindowFixture.FreshStart();
        }

        /// <summary>Runs body on its own STA thread with a message loop, as Main does.</summary>
        static void OnUiThread(Action body)
        {
            Exception error = null;
            // The exception is caught here and rethrown on the test thread after Join, because an
            // exception escaping this thread would not reach xunit.
            Thread t = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
            // WinForms windows and their modal dialogs need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // The bound turns a window that never closes into a failure instead of a hang.
            Assert.True(t.Join(TimeSpan.FromSeconds(120)), "the window did not close");
            if (error != null)
                throw new Exception("on the window's thread", error);
        }

        /// <summary>
        /// Starts the program through Main, answering each dialog it opens with answer (called
        /// once a tick for the top form; it returns true when done with that form). Returns the
        /// type names of the dialogs in the order they opened.
        /// </summary>
        static List<string> RunAsUser(Func<Form, int, bool> answer)
        {
            List<string> seen = new List<string>();
            OnUiThread(() =>
            {
                // Maps each dialog to how many ticks it has been answered. The value -1 marks a
                // form that answer has finished with, so it is skipped while it closes.
                Dictionary<Form, int> ticks = new Dictionary<Form, int>();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 300;
                timer.Tick += delegate
                {
                    // The newest open form other than the main window is taken as the dialog to
                    // answer. The main window itself is never answered.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => !(f is AmazonS3Transfer));
                    if (top == null || !top.Visible || (ticks.ContainsKey(top) && ticks[top] < 0))
                        return;
                    if (!ticks.ContainsKey(top))
                    {
                        ticks[top] = 0;
                        seen.Add(top.GetType().Name);
                    }
                    // n is the count before the increment. For Options, tick 0 enters the keys and
                    // clicks Test Access, and tick 1 clicks OK.
                    int n = ticks[top]++;
                    if (answer(top, n))
                        ticks[top] = -1;
                };
                timer.Start();
                // Main is private and static. Invoke returns only once Main's message loop ends,
                // and the timer ticks inside that loop.
                typeof(AmazonS3Transfer).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                timer.Stop();
            });
            return seen;
        }

        /// <summary>Clicks after the timer's tick (a tick does not run while another one waits).</summary>
        static void Click(Form f, string text)
        {
            Button b = Descendants(f).OfType<Button>().First(c => c.Text == text);
            // The click is posted rather than made here, so a modal dialog it opens does not block
            // the current tick.
            f.BeginInvoke((Action)b.PerformClick);
        }

        /// <summary>
        /// Depth-first and pre-order: a control comes before its own children, which decides which
        /// button First finds.
        /// </summary>
        static IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child))
                    yield return d;
            }
        }

        /// <summary>Message boxes and About are closed; Options gets the key pair and OK.</summary>
        static bool Answer(Form f, int tick, Action<DlgOptionsForm> enter)
        {
            DlgOptionsForm dlg = f as DlgOptionsForm;
            if (dlg == null)
            {
                // Setting DialogResult closes any modal form other than Options.
                f.DialogResult = DialogResult.OK;
                return true;
            }
            // An Options dialog that opens already holding an access ID is cancelled rather than
            // filled again.
            if (tick == 0 && dlg.AccessID != "")
            {
                Click(dlg, "Cancel");
                return true;
            }
            if (tick == 0)
            {
                dlg.SecretKey = Key;
                dlg.AccessID = Key;
                // enter lets a test set further fields. Returning false keeps the form, so OK is
                // clicked on the next tick, after Test Access has run.
                enter(dlg);
                Click(dlg, "Test Access");
                return false;
            }
            Click(dlg, "OK");
            return true;
        }

        [Fact]
        public void UserStart_IsRefusedAfterOptionsAndAboutAndCloses()
        {
            FreshSettings();
            string status = null;
            List<string> seen = RunAsUser((f, tick) =>
            {
                if (f is Licensing.AboutWithLicensing)
                    status = ((Licensing.AboutWithLicensing)f).Status;
                return Answer(f, tick, d => { });
            });

            // seen has one entry per form instance. Options must open twice and About only at the
            // end.
            Assert.Equal("DlgOptionsForm", seen[0]);
            Assert.DoesNotContain("AboutWithLicensing", seen.Take(seen.Count - 1));
            Assert.Equal("AboutWithLicensing", seen.Last());
            Assert.Equal(2, seen.Count(s => s == "DlgOptionsForm"));
            // The licence flag and the About text together show that the check refused the start.
            Assert.False(LicenseStrings.RegStatus);
            Assert.Equal("Not Registered", status);
            Assert.True(OptionsSpace.Options.TestAmazonS3OK, "the credential test did not list the stand-in's buckets");
        }

        [Fact]
        public void FromBehindTheCheck_TheWindowOpensFilledAndClosingStopsTheThreads()
        {
            FreshSettings();
            Properties.Settings set = Properties.Settings.Default;
            // Ticks make the bucket name new on each run. An empty PUT to the bare name creates
            // the bucket, so the remote pane has an entry.
            string bucket = "mainwindow" + DateTime.Now.Ticks;
            MainWindowFixture.SignedPut(bucket, "");

            OnUiThread(() =>
            {
                AmazonS3Transfer form = new AmazonS3Transfer();
                // LoadOptions found no key: give the one the dialog would have saved.
                OptionsSpace.Options.AwsAccessKeyId = Key;
                OptionsSpace.Options.AwsSecretAccessKey = Key;
                LicenseStrings.RegStatus = true;
                // No update check: an earlier test may have left a newer version on the stand-in.
                OptionsSpace.Options.ChkUpdateDays = 0;
                form.Show();

                ListView local = (ListView)form.LocalFileSystem;
                ListView remote = (ListView)form.S3RemoteFileSystem;
                DateTime until = DateTime.Now.AddSeconds(30);
                // This thread runs no Application.Run loop, so DoEvents pumps messages while the
                // panes fill, for up to 30 seconds.
                while ((local.VirtualListSize == 0 || remote.VirtualListSize == 0) && DateTime.Now < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                Assert.True(local.VirtualListSize > 0, "local pane empty");
                Assert.True(remote.VirtualListSize > 0, "remote pane empty");
                Assert.Equal("/$/", ((WindowForms.FileSystemListView)remote).CurrentDir);

                Version v = typeof(AmazonS3Transfer).Assembly.GetName().Version;
                Assert.EndsWith(" v " + Util.Ut.Version(new int[] { v.Major, v.Minor, v.Build, v.Revision }), form.Text);

                Thread central = form.centralThread;
                // The database thread is read from ThreadCentral's private field.
                Thread db = (Thread)typeof(ThreadCentralSpace.ThreadCentral)
                    .GetField("m_DBThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.Tc);
                Assert.True(central.IsAlive && db.IsAlive);
                Assert.True(System.IO.File.Exists(DBSqlSpace.DBMessageReciever.DBFile), "the database thread did not open the database");

                form.Close();
                // Each thread gets five seconds to end after the window closes.
                Assert.True(central.Join(5000) && db.Join(5000), "closing left the threads running");
            });
        }
    }
}
