/*
 * Tests the folder items that the panes and the schedule producer share, from two sources. The
 * local test builds a temp folder and checks ShellFolder's listing order, sizes, dates, paths and
 * regex filtering, restoring the two Options it changes. The S3 tests point the connection's
 * static settings at a local S3 server, create a bucket, and check S3Folder's listing, the
 * Cache.CacheItems listing cache with the operations that trim it, and how a failed listing
 * reaches the exception handler. The settings and options the S3 tests set stay set afterwards;
 * only the extra folder marker is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AmazonFileSystem;
using BaseFileSystem;
using com.amazon.s3;
using ExecuteWorkScheduleSpace;
using OptionsSpace;
using Shell32FileSystem;
using ThreadMessagesSpace;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The folder model both panes and the work-schedule producer walk: the local disk through
    /// the shell, remote paths, and S3 folders on the stand-in with the listing cache.
    /// </summary>
    public class FolderModelTests
    {
        [Fact]
        public void LocalFolderListsFilesAndFoldersAndFiltersByMask()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fm" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(dir, "b.log"), "hello");
            // The date is local time, so ModifyDate must equal it as given and ModifyDateUtc must
            // equal its ToUniversalTime conversion.
            DateTime date = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Local);
            File.SetLastWriteTime(Path.Combine(dir, "a.txt"), date);
            // Both options are static and shared, so they are saved here and put back in finally;
            // assigning a new list below leaves the saved one unchanged.
            ArrayList filters = Options.Filters;
            bool incOrExc = Options.IncOrExc;
            try
            {
                ShellFolder folder = new ShellFolder(dir + Path.DirectorySeparatorChar);
                Assert.Equal(dir, folder.Path);
                Assert.Equal(Path.GetDirectoryName(dir), folder.ParentFolder.Path);
                List<IBaseFolderItem> items = folder.Items().Cast<IBaseFolderItem>().ToList();
                // The folder comes first, then the files, with sizes matching the bytes written: 0
                // for the folder, 3 for "abc" and 5 for "hello".
                Assert.Equal(new[] { "sub", "a.txt", "b.log" }, items.Select(i => i.Name));
                Assert.Equal(new[] { true, false, false }, items.Select(i => i.IsFolder));
                Assert.Equal(new long[] { 0, 3, 5 }, items.Select(i => i.Size));
                Assert.Equal(date, items[1].ModifyDate);
                Assert.Equal(date.ToUniversalTime(), items[1].ModifyDateUtc);
                Assert.Equal(Path.Combine(dir, "a.txt"), items[1].Path);
                Assert.Equal(dir, items[1].GetFolder.Path);
                Assert.Equal(Path.Combine(dir, "sub"), items[0].GetFolder.Path);

                // The filter is a regular expression; the folder "sub" stays in both results,
                // while including keeps a.txt and excluding keeps b.log.
                Options.Filters = new ArrayList { @"\.txt$" };
                Options.IncOrExc = true;
                Assert.Equal(new[] { "sub", "a.txt" }, folder.FilteredItems(Options.Filters, true).Cast<IBaseFolderItem>().Select(i => i.Name));
                Options.IncOrExc = false;
                Assert.Equal(new[] { "sub", "b.log" }, folder.FilteredItems(Options.Filters, false).Cast<IBaseFolderItem>().Select(i => i.Name));
            }
            finally
            {
                Options.Filters = filters;
                Options.IncOrExc = incOrExc;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void S3FolderListsKeysAndFoldersAndTheCacheAnswersUntilTrimmed()
        {
            // The port comes from the S3_STANDIN_PORT environment variable; int.Parse throws if it
            // is not set.
            Properties.Settings.Default.S3Host = "127.0.0.1";
            Properties.Settings.Default.S3Port = int.Parse(Environment.GetEnvironmentVariable("S3_STANDIN_PORT"));
            AWSAuthConnection.AwsAccessKeyId = "S3RVER";
            AWSAuthConnection.AwsSecretAccessKey = "S3RVER";
            // With the cache on, repeated listings are answered from Cache.CacheItems, which the
            // trim checks below rely on.
            Options.UseCacheItems = true;
            Options.FlatOperation = false;
            // Registering "_$folder$" as a marker makes the key "docs/old_$folder$" list as the
            // folder "old"; finally removes it again.
            Util.Ut.FolderMarkers.Add("_$folder$");
            string bucket = "fm" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            try
            {
                AWSAuthConnection conn = new AWSAuthConnection((ExecuteWorkSchedule)null);
                conn.Init();
                conn.createBucket(bucket, "US", null).RespConnectionClose();
                DateTime when = new DateTime(2021, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                // Keys ending in "/" are uploaded with no body and file keys get the three-byte
                // temp file; docs then lists a.txt, old and sub, because sub/b.txt sits one level
                // down and the marker keys are not shown.
                foreach (string key in new[] { "docs/", "docs/a.txt", "docs/sub/b.txt", "docs/" + Util.Ut.OldFileAsDirectory, "docs/old_$folder$", "top.txt" })
                    conn.UploadFile(bucket, key, key.EndsWith("/") ? null : file, when, null);

                // A bucket list cached by an earlier test does not know the new bucket.
                Cache.CacheItems.TrimCacheByOp(ThreadMessagesSpace.FHOperations.FHListFolder, "/$/");
                // The root "/$/" lists each bucket as a folder with the path "/$/name/", and
                // listing it also records the bucket in BucketInfo.
                Assert.Contains(new S3Folder("/$/").Items().Cast<IBaseFolderItem>(), i => i.Name == bucket && i.IsFolder && i.Path == "/$/" + bucket + "/");
                Assert.True(Util.Ut.BucketInfo.ContainsKey(bucket));

                string docs = "/$/" + bucket + "/docs/";
                // A folder renders as "name/" and a file as "name:size", and the results are
                // sorted so the checks do not depend on listing order.
                Func<string[]> list = () => new S3Folder(new BucketAndKeyName(docs)).Items().Cast<IBaseFolderItem>()
                    .Select(i => i.Name + (i.IsFolder ? "/" : ":" + i.Size)).OrderBy(s => s).ToArray();
                Assert.Equal(new[] { "a.txt:3", "old/", "sub/" }, list());
                IBaseFolderItem a = new S3Folder(docs).Items().Item("a.txt");
                Assert.Equal(docs + "a.txt", a.Path);
                Assert.Equal(docs, a.GetFolder.Path);
                // The listed time is within ten minutes of now, not the 2021 date that was passed
                // to UploadFile.
                Assert.True(Math.Abs((a.ModifyDateUtc - DateTime.UtcNow).TotalMinutes) < 10);

                // A key stored behind the cache's back stays unseen until an operation that
                // changes the folder trims it; one that does not leaves it.
                conn.UploadFile(bucket, "docs/c.txt", file, when, null);
                Assert.Equal(new[] { "a.txt:3", "old/", "sub/" }, list());
                // A download from docs leaves the cached listing in place, so c.txt is still
                // missing; an upload into docs trims it, and the next listing fetches c.txt.
                Cache.CacheItems.TrimCacheByOp(FHOperations.FHRemoteToLocalFile, docs);
                Assert.Equal(3, list().Length);
                Cache.CacheItems.TrimCacheByOp(FHOperations.FHLocalToRemoteFile, docs);
                Assert.Equal(new[] { "a.txt:3", "c.txt:3", "old/", "sub/" }, list());

                // A refresh of the bucket trims the folders below it too.
                conn.UploadFile(bucket, "docs/d.txt", file, when, null);
                Cache.CacheItems.TrimCacheByOp(FHOperations.FHListFolder, "/$/" + bucket + "/");
                // The five entries are a.txt, c.txt, d.txt, old and sub.
                Assert.Equal(5, list().Length);
            }
            finally
            {
                Util.Ut.FolderMarkers.Remove("_$folder$");
                File.Delete(file);
            }
        }

        [Fact]
        public void FolderFromAPathEndingInTheSlashTakesItsLastName()
        {
            // Only the last name "c" of the source path "a/b/c/" is appended to "bucket/dest", and
            // the result ends in the separator.
            Assert.Equal("bucket/dest/c/", PathBuilder.FormFolderFromPath("bucket/dest", "a/b/c/", "/"));
        }

        [Fact]
        public void S3ListingFailureGoesToTheHandlerWhichRetriesOrEnds()
        {
            Properties.Settings.Default.S3Host = "127.0.0.1";
            Properties.Settings.Default.S3Port = int.Parse(Environment.GetEnvironmentVariable("S3_STANDIN_PORT"));
            AWSAuthConnection.AwsAccessKeyId = "S3RVER";
            AWSAuthConnection.AwsSecretAccessKey = "S3RVER";
            BucketAndKeyName missing = new BucketAndKeyName("/$/nosuchbucket" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/");
            List<string> calls = new List<string>();
            // The handler records the HTTP method, taken as the first word of LogRequest, for each
            // failure; returning lets ItemsS3 try again, and throwing ends the listing.
            S3Folder.ExceptHandler handler = (Exception ex, ref int repeat, EHandlerParams ehp, ExecuteWorkSchedule ews) =>
            {
                calls.Add(ehp.LogRequest.Split(' ')[0]);
                if (calls.Count == 2)
                    throw ex;
            };
            Assert.ThrowsAny<System.Net.WebException>(() => S3Folder.ItemsS3(missing, handler));
            // The first failure is retried and the second is rethrown, so exactly two requests are
            // recorded.
            Assert.Equal(new[] { "GET", "GET" }, calls);
            Assert.ThrowsAny<System.Net.WebException>(() => new S3Folder(missing).Items());
        }
    }
}
