/*
 * Exercises the S3 connection class directly against the endpoint whose port comes from
 * S3_STANDIN_PORT, encoding names as the program's file handling does. The constructor runs before
 * each test. It points the static settings and Options at that endpoint and copies the key pair
 * onto AWSAuthConnection's static fields. It creates the shared bucket only when made is still
 * false. Each test then gets a fresh, initialised connection from Conn for its uploads, listings,
 * downloads or refused signature.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using com.amazon.s3;
using ExecuteWorkScheduleSpace;
using OptionsSpace;
using Util;
using Xunit;

namespace S3Transfer.Tests
{
    /// <summary>
    /// The S3 connection against the stand-in (S3_STANDIN_PORT, key pair S3RVER/S3RVER), called
    /// the way FileHandling calls it: names through Ut.EncodeBucketName / Ut.EncodeName.
    /// </summary>
    public class S3ConnectionTests
    {
        static readonly DateTime Stamp = new DateTime(2021, 6, 7, 8, 9, 10, DateTimeKind.Utc);
        /// <summary>
        /// Named from the current ticks, so a new run does not meet an earlier run's bucket.
        /// </summary>
        static readonly string Bucket = "conn" + DateTime.UtcNow.Ticks;
        /// <summary>
        /// Static so that the bucket is created once per run, even though xUnit builds a new
        /// instance for each test.
        /// </summary>
        static bool made;

        public S3ConnectionTests()
        {
            Properties.Settings.Default.S3Host = "127.0.0.1";
            Properties.Settings.Default.S3Port = int.Parse(Environment.GetEnvironmentVariable("S3_STANDIN_PORT"));
            Options.SSL = false;
            Options.AwsAccessKeyId = "S3RVER";
            Options.AwsSecretAccessKey = "S3RVER";
            // as SpreadSecrets does
            AWSAuthConnection.AwsAccessKeyId = Options.AwsAccessKeyId;
            AWSAuthConnection.AwsSecretAccessKey = Options.AwsSecretAccessKey;
            if (!made)
            {
                Conn().createBucket(Ut.EncodeBucketName(Bucket), "US", null).RespConnectionClose();
                made = true;
            }
        }

        static AWSAuthConnection Conn()
        {
            AWSAuthConnection conn = new AWSAuthConnection((ExecuteWorkSchedule)null);
            conn.Init();
            return conn;
        }

        static string LocalFile(byte[] data)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            return path;
        }

        static void Upload(string key, byte[] data)
        {
            // Every upload carries the fixed Stamp as the file's modify date.
            Conn().UploadFile(Ut.EncodeBucketName(Bucket), Ut.EncodeName(key), LocalFile(data), Stamp, null);
        }

        [Fact]
        public void Listing_GivesKeysAndCommonPrefixes()
        {
            foreach (string k in new[] { "l/a.txt", "l/sub/b.txt", "l/sub/c.txt", "l/tub/d.txt", "m.txt" })
                Upload(k, Driver.Data(10));

            // With prefix l/ and delimiter /, the direct key l/a.txt comes back as an entry and
            // the deeper keys collapse into l/sub/ and l/tub/. m.txt lies outside the prefix.
            ListBucketResponse resp = Conn().listBucket(Ut.EncodeBucketName(Bucket), Ut.EncodeName("l/"), "", 0, Ut.EncodeName("/"), null);
            Assert.Equal(new[] { "l/a.txt" }, resp.Entries.Cast<ListEntry>().Select(e => e.Key));
            Assert.Equal(new[] { "l/sub/", "l/tub/" }, resp.CommonPrefixEntries.Cast<CommonPrefixEntry>().Select(p => p.Prefix));
            Assert.False(resp.IsTruncated);
            resp.RespConnectionClose();

            // With l/sub/b.txt as the marker, only keys after it come back, so l/sub/c.txt is the
            // single entry expected.
            resp = Conn().listBucket(Ut.EncodeBucketName(Bucket), Ut.EncodeName("l/sub/"), Ut.EncodeName("l/sub/b.txt"), 1, "", null);
            Assert.Equal(new[] { "l/sub/c.txt" }, resp.Entries.Cast<ListEntry>().Select(e => e.Key));
        }

        [Fact]
        public void CompressedEncryptedUploadComesBackPlain()
        {
            // 300 repeats of a 13-character phrase make 3900 bytes of repetitive text, which must
            // compress below 975 bytes.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("line of text ", 300)));
            Options.CryptoStreamEncryptionType = Options.intRij;
            Options.CryptoPassIV[Options.intRij].CryptoStreamInitialVector = "0123456789abcdef";
            Options.CryptoPassIV[Options.intRij].CryptoStreamKeyPassword = "pass phrase";
            Options.UseEncryption = true;
            Options.AllowCompression = true;
            // Options is static, so encryption and compression are switched off again even if the
            // upload throws.
            try
            {
                Upload("enc.txt", data);
            }
            finally
            {
                Options.UseEncryption = false;
                Options.AllowCompression = false;
            }
            QueryStringAuthGenerator gen = new QueryStringAuthGenerator(Options.AwsAccessKeyId, Options.AwsSecretAccessKey, false);
            // A query-string signed URL fetches the stored bytes raw, without the connection's
            // decrypt and decompress steps.
            byte[] stored = new WebClient().DownloadData(gen.get(Bucket, "enc.txt", null));
            Assert.True(stored.Length < data.Length / 4, "not compressed");
            // Block cipher output, so the stored length is a whole number of 16-byte blocks.
            Assert.Equal(0, stored.Length % 16);
            Assert.DoesNotContain("line of", System.Text.Encoding.ASCII.GetString(stored));

            string local = Path.GetTempFileName();
            DateTime modDate = DateTime.Now;
            Conn().DownloadFile(Ut.EncodeBucketName(Bucket), "enc.txt", local, ref modDate);
            Assert.Equal(data, File.ReadAllBytes(local));
            Options.SplitSize = 50;
            // The ranged download is given the stored (encrypted) length and must still give back
            // the plain bytes.
            Conn().DownloadFileInBits(Ut.EncodeBucketName(Bucket), "enc.txt", local, stored.Length, false);
            Assert.Equal(data, File.ReadAllBytes(local));
        }

        [Fact]
        public void WrongSecretReachesTheErrorPath()
        {
            // The static secret affects every connection made afterwards; the constructor sets it
            // back before the next test.
            AWSAuthConnection.AwsSecretAccessKey = "not-the-secret";
            AWSAuthConnection conn = Conn();
            WebException ex = Assert.Throws<WebException>(() => conn.UploadFile(Ut.EncodeBucketName(Bucket), "denied.txt", LocalFile(Driver.Data(3)), Stamp, null));
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)ex.Response).StatusCode);
            // The message is built from the error response and the connection's logged request, so
            // it carries both the error code and the method.
            string msg = S3ExcLog.LogHandleWebException(ex, conn.LogRequest);
            Assert.Contains("SignatureDoesNotMatch", msg);
            Assert.Contains("PUT ", msg);
            // a refused signature is not retried
            int repeats = 3;
            Assert.Throws<WebException>(() => S3ExcLog.HandleRepeatExceptions(ex, ref repeats));
        }
    }
}
