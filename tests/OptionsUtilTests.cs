/*
 * Tests the main window's saving and loading of options, the name encoding and checking helpers of
 * Ut, the filters the window builds from its filter text, and the update check against the local
 * S3 server. Tests that need the window use WithWindow, which builds a fresh window on its own STA
 * thread with no message loop and rethrows any failure on the test thread. Options is static state
 * that every test shares, so each test sets the values it relies on, and some put flags back
 * before they end. The update test first creates the "updates" bucket with a signed PUT, then
 * rewrites version.txt before each call to CheckUpdates.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using OptionsSpace;
using S3Transfer.Forms;
using Util;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// Options kept in the user settings, the name rules and filters of Util.Ut, and the update
    /// check (JOBS.md 3, 24 and the operations that filter and encode names).
    /// </summary>
    public class OptionsUtilTests
    {
        /// <summary>
        /// The window is given this value as both its access key and its secret. It is the same key
        /// MainWindowFixture.SignedPut signs with, so the window's requests and the test's PUTs use
        /// one account.
        /// </summary>
        const string Key = "S3RVER";

        /// <summary>
        /// Runs body on an STA thread with a real main window (constructor only: options loaded,
        /// licence checked, worker threads started), which is stopped afterwards.
        /// </summary>
        static void WithWindow(Action<AmazonS3Transfer> body)
        {
            // Set on the window's thread and read only after Join, because an exception thrown
            // there would not fail the test by itself.
            Exception error = null;
            // Resets the pane count so that the first pane of this window is the remote one, as at
            // a program start.
            MainWindowFixture.FreshStart();
            Thread t = new Thread(() =>
            {
                AmazonS3Transfer form = new AmazonS3Transfer();
                try { body(form); }
                catch (Exception e) { error = e; }
                // The catch above lets these clean-up steps run even when body throws. The worker
                // timer and the central thread are stopped before the form is disposed.
                form.Tc.Stop();
                form.centralThread.Abort();
                form.Dispose();
            });
            // WinForms controls need a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Bounded wait: a window that hangs fails the test after 120 seconds instead of
            // stalling the run.
            Assert.True(t.Join(TimeSpan.FromSeconds(120)), "the window's thread did not end");
            if (error != null)
                throw new Exception("on the window's thread", error);
        }

        static void Call(AmazonS3Transfer form, string method)
        {
            // Calls a private, parameterless instance method by name. An unknown name makes
            // GetMethod return null, and the call then throws a NullReferenceException.
            typeof(AmazonS3Transfer).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
        }

        /// <summary>The user.config the settings were last saved to, null before any save.</summary>
        static string SettingsFile()
        {
            // Searches LocalApplicationData recursively for user.config files that mention the
            // settings class, and takes the one written last.
            return Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "user.config", SearchOption.AllDirectories)
                .Where(f => File.ReadAllText(f).Contains("S3Transfer.Properties.Settings"))
                .OrderBy(f => File.GetLastWriteTimeUtc(f)).LastOrDefault();
        }

        [Fact]
        public void SavedOptions_LoadBackEqual_AndTheSettingsFileHoldsNoPlainCredentials()
        {
            WithWindow(form =>
            {
                Options.AwsAccessKeyId = "AKIDPLAINTEXT0001";
                Options.AwsSecretAccessKey = "secret+/é key";
                Options.CryptoPassIV[Options.intRij].CryptoStreamInitialVector = "0123456789abcdef";
                Options.CryptoPassIV[Options.intRij].CryptoStreamKeyPassword = "rij password";
                Options.CryptoStreamEncryptionType = Options.intRij;
                Options.TimeInUTC = true;
                Options.Repeats = 5;
                Options.RepeatTimeout = 2500;
                Options.TheTimeouts.ResponseTimeout = 1234;
                Options.UploadTimeouts.ReadWriteTimeout = 4321;
                Options.S3PropertiesGlobal.Location = "EU";
                // As at a first start: no settings file, every setting SaveOptions leaves alone
                // still at its default.
                Properties.Settings set = Properties.Settings.Default;
                // Host and port are read before Reload resets them, then written back so the
                // window still reaches the local server.
                string host = set.S3Host;
                int port = set.S3Port;
                if (SettingsFile() != null)
                    File.Delete(SettingsFile());
                set.Reload();
                set.S3Host = host;
                set.S3Port = port;
                // SaveOptions is expected to write the credentials and crypto values in a
                // non-plain form. The assertions below check that their plain text does not appear
                // in the file.
                Call(form, "SaveOptions");

                string text = File.ReadAllText(SettingsFile());
                // The AccessID setting filled in by the save must appear in the file, while the
                // plain key must not.
                Assert.Contains(Properties.Settings.Default.AccessID, text);
                Assert.Contains("<value>4321</value>", text);
                Assert.DoesNotContain("AKIDPLAINTEXT0001", text);
                Assert.DoesNotContain("secret+/", text);
                Assert.DoesNotContain("rij password", text);
                Assert.DoesNotContain("0123456789abcdef", text);

                // Every saved value is cleared, so the checks after the window closes prove that
                // LoadOptions read the values back, rather than finding them left over.
                Options.AwsAccessKeyId = "";
                Options.AwsSecretAccessKey = "";
                Options.CryptoPassIV[Options.intRij].CryptoStreamInitialVector = "";
                Options.CryptoPassIV[Options.intRij].CryptoStreamKeyPassword = "";
                Options.TimeInUTC = false;
                Options.Repeats = 0;
                Options.RepeatTimeout = 0;
                Options.TheTimeouts.ResponseTimeout = 0;
                Options.UploadTimeouts.ReadWriteTimeout = 0;
                Options.S3PropertiesGlobal.Location = "US";
                // Re-reads the file just written before LoadOptions copies the settings into
                // Options.
                Properties.Settings.Default.Reload();
                Call(form, "LoadOptions");
                // A setting SaveOptions does not write keeps its value through the save too.
                Assert.Equal("cloudfront.amazonaws.com", set.CloudFrontHost);
                Assert.Equal(host, set.S3Host);
            });

            // These checks run after the window is gone, which works because Options is static.
            Assert.Equal("AKIDPLAINTEXT0001", Options.AwsAccessKeyId);
            Assert.Equal("secret+/é key", Options.AwsSecretAccessKey);
            Assert.Equal("0123456789abcdef", Options.CryptoPassIV[Options.intRij].CryptoStreamInitialVector);
            Assert.Equal("rij password", Options.CryptoPassIV[Options.intRij].CryptoStreamKeyPassword);
            Assert.True(Options.TimeInUTC);
            Assert.Equal(5, Options.Repeats);
            Assert.Equal(2500, Options.RepeatTimeout);
            Assert.Equal(1234, Options.TheTimeouts.ResponseTimeout);
            Assert.Equal(4321, Options.UploadTimeouts.ReadWriteTimeout);
            Assert.Equal("EU", Options.S3PropertiesGlobal.Location);
            // The Rijndael pair passes with a 16-character vector. The DES check fails with the
            // same vector.
            Assert.True(Ut.CheckOutCrypto(Options.intRij, "0123456789abcdef", "rij password"));
            Assert.False(Ut.CheckOutCrypto(Options.intDes, "0123456789abcdef", "des password"), "a DES vector is 8 characters");
        }

        [Fact]
        public void KeyNames_EncodeToPlainUrlText_AndDecodeBack()
        {
            // Letters, digits and "/" stay; every other UTF-8 byte is written %XX.
            Assert.Equal("a%20b/%C3%A9%2B.txt", Ut.EncodeName("a b/\u00e9+.txt"));
            // DecodeName reverses the encoding, joining %C3%A9 back into the single character é.
            Assert.Equal("a b/\u00e9+.txt", Ut.DecodeName("a%20b/%C3%A9%2B.txt"));
        }

        [Fact]
        public void LegalCharacterChecks_RefuseWhatWindowsAndBucketRulesForbid()
        {
            // Spaces, hyphens and dots are accepted. An empty name and one with "*" are refused.
            Assert.True(Ut.CheckLegalChars("My Folder-1.2"));
            Assert.False(Ut.CheckLegalChars(""));
            Assert.False(Ut.CheckLegalChars("a*"));

            Assert.True(Ut.CheckBucketLegalChars("my-bucket.2"));
            // A 64-character name is refused, as are upper-case letters and a trailing hyphen.
            Assert.False(Ut.CheckBucketLegalChars(new string('a', 64)));
            Assert.False(Ut.CheckBucketLegalChars("MyBucket"));
            Assert.False(Ut.CheckBucketLegalChars("abcd-"));
        }

        [Fact]
        public void FilterMasksOfTheWindow_KeepIncludedAndDropExcludedNames()
        {
            WithWindow(form =>
            {
                LicenseStrings.RegStatus = true;
                // Masks are separated by ";". The one starting with ">" is a regular expression.
                // The empty piece after the final ";" adds no filter, which is why three are
                // counted below.
                form.Filter = "*.txt; report?.doc;>^data[0-9]+$;";
                Options.IncOrExc = true;
                Call(form, "InitOpNoCheck");
                Assert.Equal(3, Options.Filters.Count);
                // "notes.TXT" shows that matching ignores case. "?" stands for exactly one
                // character, so "report12.doc" fails. The anchored pattern refuses "data42.bin",
                // and "notesXtxt" shows the dot is literal.
                foreach (string kept in new[] { "notes.TXT", "report1.doc", "data42" })
                    Assert.True(Ut.FilterFile(kept), kept);
                foreach (string dropped in new[] { "notes.txt.bak", "notesXtxt", "report12.doc", "data42.bin" })
                    Assert.False(Ut.FilterFile(dropped), dropped);

                // The filters are not rebuilt here. The include/exclude flag is read on each
                // FilterFile call, so the same masks now drop matching names.
                Options.IncOrExc = false;
                Assert.False(Ut.FilterFile("a.txt"));
                Assert.True(Ut.FilterFile("a.doc"));

                // With no masks, "a.txt" passes even while IncOrExc is still false. The flag is
                // set back to true for the other tests.
                form.Filter = "";
                Call(form, "InitOpNoCheck");
                Assert.True(Ut.FilterFile("a.txt"));
                Options.IncOrExc = true;
            });
        }

        [Fact]
        public void CheckUpdates_FindsOnlyAHigherVersionNewer()
        {
            try { MainWindowFixture.SignedPut("updates", ""); }
            catch (WebException) { } // made by an earlier run
            WithWindow(form =>
            {
                // The window is pointed at the local server, and SpreadSecrets is called only
                // after the credentials are set.
                Properties.Settings.Default.S3Host = "127.0.0.1";
                Properties.Settings.Default.S3Port = int.Parse(Environment.GetEnvironmentVariable("S3_STANDIN_PORT"));
                Options.AwsAccessKeyId = Key;
                Options.AwsSecretAccessKey = Key;
                form.SpreadSecrets();
                // The running program's major, minor, build and revision numbers, in that order.
                string[] mine = { Options.SissleVersionMajor, Options.SissleVersionMinor, Options.SissleVersionBuild, Options.SissleRevisionNumber };
                int revision = int.Parse(mine[3]);

                // version.txt holds those four numbers on separate lines, followed by a download
                // link line. An equal version is not newer.
                MainWindowFixture.SignedPut("updates/version.txt", string.Join("\n", mine) + "\nhttp://example.org/download\n");
                Assert.False(form.CheckUpdates(), "same version");
                // For example, if revision is 7, the file says 6, and the result is not newer.
                MainWindowFixture.SignedPut("updates/version.txt", mine[0] + "\n" + mine[1] + "\n" + mine[2] + "\n" + (revision - 1) + "\nhttp://example.org/download\n");
                // LastUpdateDate is cleared so that the next assertion can show CheckUpdates
                // stamped the time even when it found nothing newer.
                Options.LastUpdateDate = DateTime.MinValue;
                Assert.False(form.CheckUpdates(), "older revision");
                Assert.True(Options.LastUpdateDate > DateTime.Now.AddMinutes(-5), "the check was not stamped");

                MainWindowFixture.SignedPut("updates/version.txt", mine[0] + "\n" + (int.Parse(mine[1]) + 1) + "\n0\n0\nhttp://example.org/download\n");
                bool linkShown = false;
                // Every 200 ms, closes any LinkForm that is open and records that one was shown.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
                closer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.OfType<LinkForm>().ToList())
                    {
                        linkShown = true;
                        f.Close();
                    }
                };
                closer.Start();
                Assert.True(form.CheckUpdates(), "higher minor version");
                closer.Stop();
                Assert.True(linkShown);
            });
        }
    }
}
