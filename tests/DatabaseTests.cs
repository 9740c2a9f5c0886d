/*
 * Tests the database thread through its message queue, each test with a database file in a
 * temporary folder of its own. Ask posts a request and waits on its event, and the message it
 * posted then carries the answer. Completed posts a finished order without waiting and reads the
 * reply from the central queue. Outside opens a second SQLite connection to the same file, so it
 * sees only what the thread has committed. The tests cover listing uploads, sizes of 2 GB or more,
 * the insert text of sqlbuilder, transactions and a corrupt file.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using AmazonFileSystem;
using BaseFileSystem;
using BatchSpace;
using DBFileSystem;
using DBSqlSpace;
using Mono.Data.Sqlite;
using ThreadCentralSpace;
using ThreadMessagesSpace;
using Util;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The database thread as ThreadCentral starts it, each test on a database file of its own.
    /// The central loop is not running, so the answers meant for it are read from its queue here.
    /// </summary>
    [Collection("Database thread")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Static because DBMessageReciever keeps its state in static fields, which every test sets
        /// again in its constructor.
        /// </summary>
        static readonly ThreadCentral tc = new ThreadCentral(null);
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a new 32-digit folder name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "dbtests-" + Guid.NewGuid().ToString("N"));
        readonly string file;

        public DatabaseTests()
        {
            DBMessageReciever.Tc = tc;
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "records.db3");
            DBMessageReciever.DBFile = file;
        }

        /// <summary>
        /// The thread closes first, and then the whole folder is deleted, including the .bad copy
        /// the corrupt-file test leaves there.
        /// </summary>
        public void Dispose()
        {
            DBMessageReciever.Close();
            Directory.Delete(dir, true);
        }

        static CentralCommMsg Ask(CMType type, object input)
        {
            CentralCommMsg msg = new CentralCommMsg(type, input, new AutoResetEvent(false));
            DBMessageReciever.queueDB.ProduceAndWait(msg, msg.procAre);
            return msg;
        }

        /// <summary>
        /// The order is marked finished with an empty message first. The cast assumes the first
        /// thing on the central queue is this answer.
        /// </summary>
        static CentralCommMsg Completed(Order order)
        {
            order.OrdTransferStatusInfoChange(true, "");
            DBMessageReciever.queueDB.Produce(new CentralCommMsg(CMType.S3OperationsCompleted, order));
            return (CentralCommMsg)tc.QueueMC.Consume();
        }

        /// <summary>
        /// Gives back the first column of the first row as a long, such as the value of count(*).
        /// </summary>
        long Outside(string sql)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Takes names and statuses in pairs: ("photos", "DBOk") makes one row, and an odd count
        /// throws at i + 1. The first open creates the tables, the rows are inserted from outside,
        /// and the second open makes the thread read them.
        /// </summary>
        void OpenWithBuckets(params string[] nameAndStatus)
        {
            Assert.True(Ask(CMType.CMTDBOpen, null).Status);
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file))
            {
                c.Open();
                for (int i = 0; i < nameAndStatus.Length; i += 2)
                {
                    SqliteCommand cmd = c.CreateCommand();
                    cmd.CommandText = "insert into buckets (name, status) values (@n, @s)";
                    cmd.Parameters.AddWithValue("@n", nameAndStatus[i]);
                    cmd.Parameters.AddWithValue("@s", nameAndStatus[i + 1]);
                    cmd.ExecuteNonQuery();
                }
            }
            Assert.True(Ask(CMType.CMTDBOpen, null).Status);
        }

        [Fact]
        public void UploadToAnOkBucketIsListedInItsFolderAndOtherBucketsAreLeftOut()
        {
            OpenWithBuckets("photos", DBBucketClass.DBOk.ToString(), "logs", DBBucketClass.DBIgnore.ToString());
            string local = Path.Combine(dir, "local");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "a.txt"), "12345");
            File.SetLastWriteTimeUtc(Path.Combine(local, "a.txt"), new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));
            IBaseFolderItem src = new Shell32FileSystem.ShellFolder(local).Items().Cast<IBaseFolderItem>().Single();

            Order upload = new OrdLocalToRemoteFile(src, "/$/photos/2020/");
            CentralCommMsg answer = Completed(upload);
            Assert.Equal(CMType.CMTS3OperationsCompletedDB, answer.cmType);
            Assert.Same(upload, answer.order);
            // An upload into the ignored bucket is still answered as completed, but nothing of it
            // is recorded, as the check of /$/logs/2020/ below shows.
            Assert.Equal(CMType.CMTS3OperationsCompletedDB, Completed(new OrdLocalToRemoteFile(src, "/$/logs/2020/")).cmType);

            IBaseFolderItem item = new DBFolder("/$/photos/2020/").Items().Cast<IBaseFolderItem>().Single();
            Assert.Equal("a.txt", item.Name);
            Assert.Equal(5, item.Size);
            Assert.False(item.IsFolder);
            // A tolerance of 2 seconds allows for the modify time being stored less exactly.
            Assert.True(Math.Abs((item.ModifyDateUtc - src.ModifyDateUtc).TotalSeconds) < 2);
            Assert.Equal("2020", new DBFolder("/$/photos/").Items().Cast<IBaseFolderItem>().Single().Name);
            Assert.Null(Ask(CMType.CMTDBFindRemoteFolder, "/$/logs/2020/").output);

            // A file of 2 GB or more is listed and converted with its size.
            Outside("update files set size = 3000000000");
            Assert.Equal(3000000000L, new DBFolder("/$/photos/2020/").Items().Cast<IBaseFolderItem>().Single().Size);
            // The S3 item carries size 0, so the 3000000000 that comes back can only be from the
            // database row.
            IBaseFolderItem s3 = new S3FolderItem(new BucketAndKeyName("/$/photos/2020/a.txt"), DateTime.UtcNow, false, 0, "");
            Assert.Equal(3000000000L, ((IBaseFolderItem)Ask(CMType.CMTDBConvertS3ToDB, s3).output).Size);
        }

        [Fact]
        public void InsertOfIntsAndStringsHasOneCommaBetweenEachValue()
        {
            sqlbuilder sb = new sqlbuilder();
            // Ints go in bare and strings in single quotes, all separated by commas. With no ints,
            // the list starts with the first string.
            Assert.Equal("insert into t values (1,2,'a' );", sb.insertIntsStr("t", new[] { 1, 2 }, new[] { "a" }));
            Assert.Equal("insert into t values ('a','b' );", sb.insertIntsStr("t", new int[0], new[] { "a", "b" }));
        }

        [Fact]
        public void BeginAndCommitAroundAWorkSheetLeaveItsRows()
        {
            OpenWithBuckets("photos", DBBucketClass.DBOk.ToString());

            Ask(CMType.CMTDBBegin, null);
            Assert.Equal(1, DBMessageReciever.TransactionState);
            Completed(new OrdRemoteMkDir("photos", "new/"));
            // Inside the transaction the new folder row is not yet visible to the outside
            // connection.
            Assert.Equal(0, Outside("select count(*) from folders where path = '/$/photos/new/'"));

            Ask(CMType.CMTDBCommit, null);
            Assert.Equal(0, DBMessageReciever.TransactionState);
            DBMessageReciever.queueDB.Produce(new CentralCommMsg(CMType.WorkSheetCompleted, new WorkSheet(Operations.OpRemoteMkDir)));
            Assert.Equal(CMType.CMTWorkSheetCompletedDB, ((CentralCommMsg)tc.QueueMC.Consume()).cmType);
            Assert.Equal(1, Outside("select count(*) from folders where path = '/$/photos/new/'"));
        }

        [Fact]
        public void CorruptFileIsSetAsideAndEveryBucketLeftForRecovery()
        {
            // 4096 'x' characters do not form a SQLite header, so opening this file fails.
            File.WriteAllText(file, new string('x', 4096));

            CentralCommMsg open = Ask(CMType.CMTDBOpen, null);
            Assert.False(open.Status);
            Assert.NotEmpty(open.StatusMessage);
            // The bad file is kept beside the database under the name ".bad", with its content
            // unchanged.
            Assert.Equal(new string('x', 4096), File.ReadAllText(file + ".bad"));
            Assert.Empty(Ut.DBBucketInfo);

            // Even after the failed open, a lookup is answered with Status true and no folder.
            CentralCommMsg find = Ask(CMType.CMTDBFindRemoteFolder, "/$/photos/");
            Assert.True(find.Status);
            Assert.Null(find.output);
        }
    }
}
