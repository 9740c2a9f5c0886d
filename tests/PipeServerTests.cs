/*
 * Drives the pipe command server of the shared main window through an external Python client that
 * connects to a Unix socket named after the server's pipe. Each test gets its own bucket, created
 * in the constructor. A command and its item strings are sent, and the XML answer is checked,
 * together with the bucket's keys read back through AWSAuthConnection. Tests that change shared
 * state restore it in finally blocks: the bucket table, the dialog answerer, and the server's hold
 * flag. The last test parses a command message directly with Commands.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AmazonFileSystem;
using com.amazon.s3;
using PipeServer;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The pipe command server as the program starts it (PipeToNSE on), spoken to by the example
    /// client of stubs/kernel32 over the kernel32 stand-in's socket.
    /// </summary>
    [Collection("MainWindow")]
    public class PipeServerTests
    {
        private readonly MainWindowFixture w;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own bucket.
        /// </summary>
        private readonly string bucket = "pipe-" + DateTime.Now.Ticks;

        public PipeServerTests(MainWindowFixture fixture)
        {
            w = fixture;
            w.Put(bucket, "");
        }

        private string Socket()
        {
            // Keeps only the pipe name's part after its last backslash and places it under /tmp.
            // For example, "\\.\pipe\abc" becomes "/tmp/abc".
            string pipe = w.Form.Tc.Pipe.PipeName;
            return "/tmp/" + pipe.Substring(pipe.LastIndexOf('\\') + 1);
        }

        private string Send(string command, params string[] items)
        {
            // The repository root, four levels above the test binaries, where the client script
            // lives.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string socket = Socket();
            string answer = "";
            // The server begins listening a moment after the window starts.
            for (int i = 0; i < 50 && answer == ""; i++)
            {
                if (i > 0)
                    Thread.Sleep(200);
                answer = Client(root, socket, command, items);
            }
            return answer;
        }

        private static string Client(string root, string socket, string command, string[] items)
        {
            // Each argument is single-quoted, so that an empty item or one with spaces still
            // reaches the script as its own argument.
            ProcessStartInfo psi = new ProcessStartInfo("python3", string.Join(" ",
                new[] { Path.Combine(root, "stubs/kernel32/pipe_client.py"), socket, command }.Concat(items).Select(a => "'" + a + "'")))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to its end before waiting for the exit, so a full output
                // pipe cannot block the client.
                string answer = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                return answer;
            }
        }

        private string[] Keys()
        {
            // Lists up to 1000 keys of the test bucket with no prefix.
            return new AWSAuthConnection(null).listBucket(bucket, "", null, 1000, null, null).Entries
                .Cast<ListEntry>().Select(e => e.Key).ToArray();
        }

        [Fact]
        public void ListAnswersWithTheKeysOfABucket()
        {
            w.Put(bucket + "/a.txt", "a");
            w.Put(bucket + "/b.txt", "bb");
            string answer = Send("List", "S3", "/$/" + bucket + "/", "/$/");
            Assert.Contains("<Name>a.txt</Name>", answer);
            // The "bb" object is reported with size 2.
            Assert.Contains("<Name>b.txt</Name><Size>2</Size>", answer);
        }

        [Fact]
        public void MkDirMakesTheFolderOnTheStandIn()
        {
            Assert.Contains("<Summary>ok</Summary>", Send("S3MkDir", "S3", "newdir", "/$/" + bucket + "/"));
            // The new folder is stored as a key ending in "/".
            Assert.Contains("newdir/", Keys());
        }

        [Fact]
        public void PCToS3UploadsAFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pipe" + DateTime.Now.Ticks);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "up.txt"), "uploaded");
            // The item is the file's full path followed by its folder. The upload may end after
            // the answer, so the keys are polled below.
            Assert.Contains("<Summary>ok</Summary>", Send("PCToS3", "S3", "", "/$/" + bucket + "/", "PC", Path.Combine(dir, "up.txt"), dir));
            Driver.WaitFor(() => Keys().Contains("up.txt"), "file not uploaded");
            Driver.DeleteLocal(w, dir);
        }

        [Fact]
        public void S3ToS3CopiesEachKeyUnderItsOwnName()
        {
            w.Put(bucket + "/a.txt", "a");
            w.Put(bucket + "/b.txt", "b");
            // Two S3 keys are copied to copies/. Each copy must keep its own name under the
            // destination.
            Send("S3ToS3", "S3", "/$/" + bucket + "/a.txt", "/$/" + bucket + "/", "S3", "/$/" + bucket + "/b.txt", "/$/" + bucket + "/",
                "PC", "", "/$/" + bucket + "/copies/");
            Driver.WaitFor(() => Keys().Contains("copies/a.txt") && Keys().Contains("copies/b.txt"), "copies not under their names");
        }

        [Fact]
        public void DeleteOfTwoBucketsIsRefusedWithTheReason()
        {
            string one = Driver.Bucket(w, "pipe"), other = Driver.Bucket(w, "pipe");
            string answer = Send("S3Delete", "S3", "/$/" + one, "/$/", "S3", "/$/" + other, "/$/");
            Assert.Contains("<Summary>fail</Summary><ErrorDetails>Select One Bucket Only to Delete</ErrorDetails>", answer);
        }

        [Fact]
        public void DeletesTheWindowRefusesAreRefusedWithNothingDeleted()
        {
            // Keys of a bucket the program did not make (one added as external).
            w.Put(bucket + "/a.txt", "a");
            // Marks the test bucket as not made by the program, under the same lock other code
            // takes on BucketInfo. The delete must then be refused, and a.txt must remain.
            lock (Util.Ut.BucketInfo)
                Util.Ut.BucketInfo[bucket] = new BucketClass(bucket, S3Type.PlainMode) { Name = bucket, CalvotecBucket = false };
            Assert.Contains("<Summary>fail</Summary><ErrorDetails>Trying to delete from a non Calvotec bucket</ErrorDetails>",
                Send("S3Delete", "S3", "/$/" + bucket + "/a.txt", "/$/" + bucket + "/"));
            Assert.Contains("a.txt", Keys());

            // A bucket whose delete is cancelled in its dialog.
            string other = Driver.Bucket(w, "pipe");
            // Cancels the delete confirmation dialog. The answerer is stopped in finally so that
            // later tests see their own dialogs.
            Action stop = Driver.Answer(w, f => f.DialogResult = DialogResult.Cancel);
            string answer;
            try
            {
                answer = Send("S3Delete", "S3", "/$/" + other, "/$/");
            }
            finally
            {
                stop();
            }
            Assert.Contains("<Summary>fail</Summary>", answer);
            // The bucket is still there after the cancelled delete.
            Assert.Equal(HttpStatusCode.OK, Driver.Head(w, other));
        }

        [Fact]
        public void AClientGoneWithoutAWordLeavesTheServerAnswering()
        {
            w.Put(bucket + "/a.txt", "a");
            Send("List", "S3", "/$/" + bucket + "/", "/$/");
            // A client connects and leaves without sending anything. The List that follows must
            // still be answered.
            using (Process p = Process.Start(new ProcessStartInfo("python3", "-c 'import socket,sys; socket.socket(socket.AF_UNIX).connect(sys.argv[1])' " + Socket()) { UseShellExecute = false }))
                Assert.True(p.WaitForExit(60000));
            Assert.Contains("<Name>a.txt</Name>", Send("List", "S3", "/$/" + bucket + "/", "/$/"));
        }

        [Fact]
        public async Task RequestsHeldWhileTheWindowIsBusyEachGetTheirOwnAnswer()
        {
            string[] folders = { "one", "two", "three" };
            foreach (string f in folders)
                w.Put(bucket + "/" + f + "/" + f + ".txt", f);
            // A first List makes sure the server is listening before requests are held.
            Send("List", "S3", "/$/" + bucket + "/", "/$/");
            Task<string>[] answers;
            // While this flag is set, the server keeps incoming messages in calvotecMessages. The
            // test waits until all three are held, then clears the flag in finally.
            lock (Server.calvotecDisabledLock)
                Server.calvotecDisabled = true;
            try
            {
                answers = folders.Select(f => Task.Run(() => Send("List", "S3", "/$/" + bucket + "/" + f + "/", "/$/" + bucket + "/"))).ToArray();
                Driver.WaitFor(() => { lock (Server.calvotecDisabledLock) return Server.calvotecMessages.Count == folders.Length; }, "requests not held");
            }
            finally
            {
                lock (Server.calvotecDisabledLock)
                    Server.calvotecDisabled = false;
            }
            // Each answer must list its own folder's file, so held requests cannot receive one
            // another's replies.
            for (int i = 0; i < folders.Length; i++)
                Assert.Contains("<Name>" + folders[i] + ".txt</Name>", await answers[i]);
        }

        [Fact]
        public void CommandsHoldTheFirstTwoDetailsOfAMessage()
        {
            string xml = "<IxdaTec><Command>S3Delete</Command>"
                + string.Concat(new[] { "a", "b", "c" }.Select(n => "<Details><Loc>S3</Loc><Name>" + n + "</Name></Details>")) + "</IxdaTec>";
            // Both constructors are checked. Index selects which Details entry Name reads, giving
            // "a" for 0 and "b" for 1.
            foreach (Commands c in new[] { new Commands(), new Commands("", "-1") })
            {
                c.ProcessXML(xml);
                Assert.Equal("S3Delete", c.Cmd);
                c.Index = 0;
                Assert.Equal("a", c.Name);
                c.Index = 1;
                Assert.Equal("b", c.Name);
            }
        }
    }
}
