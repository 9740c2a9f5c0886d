using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using BaseFileSystem;
using ExecuteWorkScheduleSpace;
using ThreadMessagesSpace;

namespace com.amazon.s3
{
    /// <summary>
    /// S3 REST calls over HttpWebRequest: path-style URLs on the host and port of the user settings
    /// (S3Host, S3Port) and Options.SSL, each request signed with HMAC-SHA1 of the canonical string
    /// under the secret key ("Authorization: AWS id:signature"). Errors arrive as WebExceptions.
    /// </summary>
    public class AWSAuthConnection
    {
        public static string AwsAccessKeyId;
        public static string AwsSecretAccessKey;

        /// <summary>
        /// While true, a redirect answer (a bucket in another region) is followed.
        /// </summary>
        public static bool PossibleRedirects;

        /// <summary>
        /// The metadata entry that keeps the file's modify date (UTC, round-trip format).
        /// </summary>
        public const string ModifyDateMeta = "x-amz-meta-modifydate";

        /// <summary>
        /// The metadata entry that marks an object stored encrypted, with its encryption type.
        /// </summary>
        public const string EncryptionMeta = "x-amz-meta-encryption";

        /// <summary>
        /// The metadata entry that marks an object stored compressed ("gzip").
        /// </summary>
        public const string CompressionMeta = "x-amz-meta-compression";

        /// <summary>
        /// Where UpdateBuffer reads the list of the newest version parts.
        /// </summary>
        internal const string UpdateBucket = "updates";
        internal const string UpdateKey = "version.txt";

        static readonly string[] StandardHeaders = { "Content-Type", "Cache-Control", "Content-Disposition", "Content-Encoding", "Content-Language", "Expires" };

        public string LogRequest = "";

        private Order order;
        private ExecuteWorkSchedule ews;
        private string server;

        public AWSAuthConnection(ExecuteWorkSchedule ews)
        {
            this.ews = ews;
        }

        /// <summary>
        /// For the transfer of one order's file: its bytes are counted in the transfer status.
        /// </summary>
        public AWSAuthConnection(Order order, ExecuteWorkSchedule ews)
        {
            this.order = order;
            this.ews = ews;
        }

        public void Init()
        {
            LogRequest = "";
            string host = S3Transfer.Properties.Settings.Default.S3Host;
            int port = S3Transfer.Properties.Settings.Default.S3Port;
            server = (OptionsSpace.Options.SSL ? "https://" : "http://") + host + (port > 0 ? ":" + port : "");
        }

        #region objects

        /// <summary>
        /// Stores localFile (an empty object when it is null: a folder marker) with the modify
        /// date, the content type of its extension, the canned ACL of s3p and the header options.
        /// With Options.AllowCompression a file whose type is not already compressed is stored
        /// gzipped, and with Options.UseEncryption encrypted (after compression); metadata entries
        /// mark both so that downloads undo them.
        /// </summary>
        public void UploadFile(string bucket, string key, string localFile, DateTime modifyDateUtc, AmazonFileSystem.S3Properties s3p)
        {
            SortedList headers = new SortedList();
            headers[ModifyDateMeta] = modifyDateUtc.ToString("o", CultureInfo.InvariantCulture);
            if (s3p != null && !String.IsNullOrEmpty(s3p.Canned) && s3p.Canned != "none")
                headers["x-amz-acl"] = s3p.Canned;
            AddOptionHeaders(headers, localFile);

            string zipped = null;
            string ext = localFile == null ? "" : Path.GetExtension(localFile).ToLower();
            if (localFile != null && OptionsSpace.Options.AllowCompression
                && !(ext != "" && (Util.Ut.AlreadyCompressedTypes.ContainsKey(ext) || Util.Ut.AlreadyCompressedTypes.ContainsKey(ext.Substring(1)))))
            {
                zipped = Path.GetTempFileName();
                using (FileStream fs = File.OpenRead(localFile))
                using (GZipStream gz = new GZipStream(File.Create(zipped), CompressionMode.Compress))
                    fs.CopyTo(gz);
                headers[CompressionMeta] = "gzip";
            }
            SymmetricAlgorithm cipher = null;
            if (localFile != null && OptionsSpace.Options.UseEncryption)
            {
                cipher = Cipher(OptionsSpace.Options.CryptoStreamEncryptionType);
                headers[EncryptionMeta] = OptionsSpace.Options.CryptoStreamEncryptionType.ToString();
            }
            string body = zipped ?? localFile;
            if (body != null && cipher == null && OptionsSpace.Options.Md5HashFileCheck)
            {
                using (MD5 md5 = MD5.Create())
                using (FileStream fs = File.OpenRead(body))
                    headers["Content-MD5"] = Convert.ToBase64String(md5.ComputeHash(fs));
            }

            HttpWebRequest req = MakeRequest("PUT", bucket, key, null, headers, OptionsSpace.Options.UploadTimeouts);
            req.AllowWriteStreamBuffering = false;
            try
            {
                if (body == null)
                {
                    req.ContentLength = 0;
                }
                else
                {
                    using (FileStream fs = File.OpenRead(body))
                    {
                        int block = cipher == null ? 0 : cipher.BlockSize / 8;
                        // PKCS7 padding adds 1 to a whole block
                        req.ContentLength = cipher == null ? fs.Length : (fs.Length / block + 1) * block;
                        using (Stream rs = req.GetRequestStream())
                        using (Stream to = cipher == null ? rs : new CryptoStream(rs, cipher.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            try
                            {
                                Pump(fs, to, OptionsSpace.Options.UploadBufferSize);
                            }
                            catch
                            {
                                // A body cut short is not sent as whole: the request is dropped.
                                req.Abort();
                                throw;
                            }
                        }
                    }
                }
                new Response(req).RespConnectionClose();
            }
            finally
            {
                if (zipped != null)
                    File.Delete(zipped);
            }
        }

        /// <summary>
        /// Writes the object to localFile and gives back its stored modify date.
        /// </summary>
        public void DownloadFile(string bucket, string key, string localFile, ref DateTime modifyDate)
        {
            HttpWebRequest req = MakeRequest("GET", bucket, key, null, null, OptionsSpace.Options.DownloadNormalTimeouts);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                modifyDate = StoredDate(resp);
                using (Stream rs = Unpack(resp.Headers, resp.GetResponseStream()))
                using (FileStream fs = new FileStream(localFile, FileMode.Create, FileAccess.Write))
                    Pump(rs, fs, OptionsSpace.Options.DownloadBufferSize);
            }
        }

        /// <summary>
        /// Downloads a large object in segments of Options.SplitSize bytes with Range requests into
        /// a temporary file in a folder of its own under "temp" in the current directory. That
        /// folder holds, beside the temporary file, the state Ut.ReadManager reads: "splits.txt"
        /// (bucket, key and local file, one a line, then a line "start end done" for each segment,
        /// end exclusive). The state is rewritten after every segment, so an interrupted
        /// download resumes with recover = true from the folder in Options.SplitsFolder (the other
        /// arguments are then unused). When all segments are in, the file moves to the local file
        /// with the stored modify date and the folder is deleted.
        /// </summary>
        public void DownloadFileInBits(string bucket, string key, string localFile, long size, bool recover)
        {
            string folder;
            ArrayList splits = new ArrayList();
            if (recover)
            {
                folder = OptionsSpace.Options.SplitsFolder;
                string progressFile;
                Util.Ut.ReadManager(folder, out bucket, out key, out localFile, out progressFile, splits, new RC4Space.ReadersDigest());
            }
            else
            {
                folder = Directory.GetCurrentDirectory() + "\\temp\\" + DateTime.UtcNow.Ticks.ToString();
                Directory.CreateDirectory(folder);
                long segment = OptionsSpace.Options.SplitSize > 0 ? OptionsSpace.Options.SplitSize : size;
                for (long start = 0; start < size; start += segment)
                    splits.Add(new splitCell(start, Math.Min(start + segment, size), 0));
                WriteProgress(folder, bucket, key, localFile, splits);
            }

            string tempFile = AmazonFileSystem.PathBuilder.FormFileFromPath(folder, key, AmazonFileSystem.PathBuilder.WindowSlash);
            DateTime modifyDate = DateTime.MinValue;
            WebHeaderCollection stored = null;
            using (FileStream fs = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.Write))
            {
                foreach (splitCell sc in splits)
                {
                    if (sc.done != 0)
                        continue;
                    HttpWebRequest req = MakeRequest("GET", bucket, Util.Ut.EncodeName(key), null, null, OptionsSpace.Options.DownloadSplitTimeouts);
                    req.AddRange(sc.start, sc.end - 1);
                    using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    {
                        if (resp.StatusCode != HttpStatusCode.PartialContent)
                            throw new CalvotecException(10, "Segment " + sc.start + " of " + key + " answered " + resp.StatusCode);
                        modifyDate = StoredDate(resp);
                        stored = resp.Headers;
                        fs.Position = sc.start;
                        using (Stream rs = resp.GetResponseStream())
                            Pump(rs, fs, OptionsSpace.Options.DownloadBufferSize);
                        // a dropped connection can end the body without an error
                        if (fs.Position != sc.end)
                            throw new CalvotecException(10, "Segment " + sc.start + " of " + key + " ended at " + fs.Position);
                    }
                    fs.Flush();
                    sc.done = 1;
                    WriteProgress(folder, bucket, key, localFile, splits);
                }
            }

            if (modifyDate == DateTime.MinValue)
            {
                HttpWebRequest head = MakeRequest("HEAD", bucket, Util.Ut.EncodeName(key), null, null, OptionsSpace.Options.GuiTimeouts);
                using (HttpWebResponse resp = (HttpWebResponse)head.GetResponse())
                {
                    modifyDate = StoredDate(resp);
                    stored = resp.Headers;
                }
            }
            if (File.Exists(localFile))
                File.Delete(localFile);
            if (stored[EncryptionMeta] == null && stored[CompressionMeta] == null)
                File.Move(tempFile, localFile);
            else
            {
                // the segments are one packed stream: unpacked as a whole once all are in
                using (Stream rs = Unpack(stored, File.OpenRead(tempFile)))
                using (FileStream fs = new FileStream(localFile, FileMode.Create, FileAccess.Write))
                    rs.CopyTo(fs);
            }
            File.SetLastWriteTimeUtc(localFile, modifyDate);
            Directory.Delete(folder, true);
        }

        private static void WriteProgress(string folder, string bucket, string key, string localFile, ArrayList splits)
        {
            StringBuilder sb = new StringBuilder(bucket + "\n" + key + "\n" + localFile + "\n");
            foreach (splitCell sc in splits)
                sb.Append(sc.start).Append(' ').Append(sc.end).Append(' ').Append(sc.done).Append('\n');
            File.WriteAllText(folder + "\\splits.txt", sb.ToString());
        }

        public Response delete(string bucket, string key, SortedList headers)
        {
            return new Response(MakeRequest("DELETE", bucket, key, null, headers, OptionsSpace.Options.GuiTimeouts));
        }

        /// <summary>
        /// Stored metadata of the key: its x-amz-meta-* entries and standard headers, by header name.
        /// </summary>
        public SortedList GetMetadata(string bucket, string key)
        {
            SortedList meta = new SortedList();
            HttpWebRequest req = MakeRequest("HEAD", bucket, key, null, null, OptionsSpace.Options.GuiTimeouts);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                foreach (string name in resp.Headers.AllKeys)
                {
                    if (name.ToLower().StartsWith("x-amz-meta-"))
                        meta[name.ToLower()] = resp.Headers[name];
                }
                foreach (string name in StandardHeaders)
                {
                    if (!String.IsNullOrEmpty(resp.Headers[name]))
                        meta[name] = resp.Headers[name];
                }
            }
            return meta;
        }

        /// <summary>
        /// The modify date stored with the key, or its S3 date when none was stored. Takes plain
        /// (not encoded) names.
        /// </summary>
        public DateTime GetMetadataDate(string bucket, string key)
        {
            HttpWebRequest req = MakeRequest("HEAD", Util.Ut.EncodeBucketName(bucket), Util.Ut.EncodeName(key), null, null, OptionsSpace.Options.GuiTimeouts);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                return StoredDate(resp);
        }

        /// <summary>
        /// Replaces the key's metadata by copying the key onto itself. Names without the
        /// x-amz-meta- prefix that are not standard headers get it; the modify date of srcItem is
        /// kept when the new set has none.
        /// </summary>
        public void ChangeMetaData(string bucket, string key, SortedList<string, string> metadata, IBaseFolderItem srcItem)
        {
            SortedList headers = new SortedList();
            foreach (KeyValuePair<string, string> kv in metadata)
            {
                string name = kv.Key;
                if (!name.ToLower().StartsWith("x-amz-meta-") && Array.IndexOf(StandardHeaders, name) < 0)
                    name = "x-amz-meta-" + name;
                headers[name.ToLower().StartsWith("x-amz-") ? name.ToLower() : name] = kv.Value;
            }
            if (!headers.ContainsKey(ModifyDateMeta) && srcItem != null)
                headers[ModifyDateMeta] = srcItem.ModifyDateUtc.ToString("o", CultureInfo.InvariantCulture);
            headers["x-amz-copy-source"] = "/" + bucket + "/" + key;
            headers["x-amz-metadata-directive"] = "REPLACE";
            PutEmpty(bucket, key, headers);
        }

        /// <summary>
        /// Server-side copy; the object keeps its metadata.
        /// </summary>
        public void Copy(string srcBucket, string srcKey, string destBucket, string destKey, SortedList headers, IBaseFolderItem srcItem)
        {
            SortedList h = headers == null ? new SortedList() : (SortedList)headers.Clone();
            h["x-amz-copy-source"] = "/" + srcBucket + "/" + srcKey;
            h["x-amz-metadata-directive"] = "COPY";
            PutEmpty(destBucket, destKey, h);
            if (srcItem != null)
                Count(srcItem.Size);
        }

        /// <summary>
        /// Copy, then delete the source. successCompleted[0] and [1] mark the two steps done, so a
        /// retry with the same array does not repeat a finished step.
        /// </summary>
        public void Move(string srcBucket, string srcKey, string destBucket, string destKey, SortedList headers, ref bool[] successCompleted, IBaseFolderItem srcItem)
        {
            if (!successCompleted[0])
            {
                Copy(srcBucket, srcKey, destBucket, destKey, headers, srcItem);
                successCompleted[0] = true;
            }
            if (!successCompleted[1])
            {
                delete(srcBucket, srcKey, null).RespConnectionClose();
                successCompleted[1] = true;
            }
        }

        /// <summary>
        /// Writes an ACL: the AccessControlPolicy XML as the body, or (aclXml empty) the canned ACL
        /// in the x-amz-acl header. An empty key is the bucket.
        /// </summary>
        public void putACL(string bucket, string key, string aclXml, SortedList headers)
        {
            HttpWebRequest req = MakeRequest("PUT", bucket, key, "acl", headers, OptionsSpace.Options.GuiTimeouts);
            byte[] body = Utils.StringToBytes(aclXml == null ? "" : aclXml);
            req.ContentLength = body.Length;
            if (body.Length > 0)
            {
                using (Stream rs = req.GetRequestStream())
                    rs.Write(body, 0, body.Length);
            }
            new Response(req).RespConnectionClose();
        }

        /// <summary>
        /// Reads the ACL of a key (or, with an empty key, of the bucket).
        /// </summary>
        public AccessControlList getACL(string bucket, string key, SortedList headers)
        {
            HttpWebRequest req = MakeRequest("GET", bucket, key, "acl", headers, OptionsSpace.Options.GuiTimeouts);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                return new AccessControlList(Utils.slurpInputStream(resp.GetResponseStream()));
        }

        /// <summary>
        /// The version list of the newest release, read from the update bucket.
        /// </summary>
        public byte[] UpdateBuffer()
        {
            HttpWebRequest req = MakeRequest("GET", UpdateBucket, UpdateKey, null, null, OptionsSpace.Options.GuiTimeouts);
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            using (MemoryStream ms = new MemoryStream())
            {
                resp.GetResponseStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        #endregion

        #region buckets

        /// <summary>
        /// Creates the bucket; a location other than US goes in a CreateBucketConfiguration body.
        /// </summary>
        public Response createBucket(string bucket, string location, SortedList headers)
        {
            HttpWebRequest req = MakeRequest("PUT", bucket, null, null, headers, OptionsSpace.Options.GuiTimeouts);
            byte[] body = new byte[0];
            if (!String.IsNullOrEmpty(location) && location != "US")
                body = Utils.StringToBytes("<CreateBucketConfiguration><LocationConstraint>" + location + "</LocationConstraint></CreateBucketConfiguration>");
            req.ContentLength = body.Length;
            if (body.Length > 0)
            {
                using (Stream rs = req.GetRequestStream())
                    rs.Write(body, 0, body.Length);
            }
            return new Response(req);
        }

        public Response deleteBucket(string bucket, SortedList headers)
        {
            return new Response(MakeRequest("DELETE", bucket, null, null, headers, OptionsSpace.Options.GuiTimeouts));
        }

        /// <summary>
        /// One page of keys. prefix, marker and delimiter come encoded; empty ones and a maxKeys of
        /// 0 are left out, so S3's defaults apply.
        /// </summary>
        public ListBucketResponse listBucket(string bucket, string prefix, string marker, int maxKeys, string delimiter, SortedList headers)
        {
            StringBuilder q = new StringBuilder();
            AddQuery(q, "prefix", prefix);
            AddQuery(q, "marker", marker);
            AddQuery(q, "max-keys", maxKeys > 0 ? maxKeys.ToString() : null);
            AddQuery(q, "delimiter", delimiter);
            HttpWebRequest req = MakeRequest("GET", bucket, null, null, headers, OptionsSpace.Options.GuiTimeouts, q.ToString());
            return new ListBucketResponse(req);
        }

        public LocationResponse locationBucket(string bucket, SortedList headers)
        {
            return new LocationResponse().getTheResponse(MakeRequest("GET", bucket, null, "location", headers, OptionsSpace.Options.GuiTimeouts));
        }

        #endregion

        #region requests

        private static void AddQuery(StringBuilder q, string name, string value)
        {
            if (String.IsNullOrEmpty(value))
                return;
            q.Append(q.Length == 0 ? "" : "&").Append(name).Append('=').Append(value);
        }

        private void PutEmpty(string bucket, string key, SortedList headers)
        {
            HttpWebRequest req = MakeRequest("PUT", bucket, key, null, headers, OptionsSpace.Options.GuiTimeouts);
            req.ContentLength = 0;
            new Response(req).RespConnectionClose();
        }

        public HttpWebRequest MakeRequest(string method, string bucket, string key, string subResource, SortedList headers, OptionsSpace.Timeouts timeouts)
        {
            return MakeRequest(method, bucket, key, subResource, headers, timeouts, null);
        }

        /// <summary>
        /// A signed request for /bucket/key (names already URL-encoded). subResource ("acl",
        /// "location") is signed; query (listing parameters) is not.
        /// </summary>
        public HttpWebRequest MakeRequest(string method, string bucket, string key, string subResource, SortedList headers, OptionsSpace.Timeouts timeouts, string query)
        {
            if (server == null)
                Init();
            string path = "/";
            if (!String.IsNullOrEmpty(bucket))
                path += bucket + (String.IsNullOrEmpty(key) ? "" : "/" + key);
            string resource = path + (subResource == null ? "" : "?" + subResource);
            string url = server + resource;
            if (!String.IsNullOrEmpty(query))
                url += (subResource == null ? "?" : "&") + query;

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            req.AllowAutoRedirect = PossibleRedirects;
            if (timeouts != null && timeouts.TimeOut > 0)
                req.Timeout = timeouts.TimeOut;
            if (timeouts != null && timeouts.ReadWriteTimeout > 0)
                req.ReadWriteTimeout = timeouts.ReadWriteTimeout;

            SortedList all = headers == null ? new SortedList() : (SortedList)headers.Clone();
            all["x-amz-date"] = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
            StringBuilder log = new StringBuilder(method + " " + url + "\n");
            foreach (DictionaryEntry h in all)
            {
                string name = (string)h.Key;
                if (name == "Content-Type")
                    req.ContentType = (string)h.Value;
                else
                    req.Headers[name] = (string)h.Value;
                log.Append(name).Append(": ").Append(h.Value).Append('\n');
            }
            req.Headers["Authorization"] = "AWS " + AwsAccessKeyId + ":" + Utils.Sign(CanonicalString(method, resource, all, null), AwsSecretAccessKey);
            LogRequest = log.ToString();
            return req;
        }

        /// <summary>
        /// The string S3 signs: verb, Content-MD5, Content-Type, date (or expires), the x-amz-*
        /// headers (lower case, sorted) and the resource with its sub-resource.
        /// </summary>
        internal static string CanonicalString(string method, string resource, SortedList headers, string expires)
        {
            StringBuilder sb = new StringBuilder(method).Append('\n');
            SortedList amz = new SortedList(StringComparer.Ordinal);
            string md5 = "", type = "";
            if (headers != null)
            {
                foreach (DictionaryEntry h in headers)
                {
                    string name = ((string)h.Key).ToLower();
                    if (name == "content-md5")
                        md5 = (string)h.Value;
                    else if (name == "content-type")
                        type = (string)h.Value;
                    else if (name.StartsWith("x-amz-"))
                        amz[name] = ((string)h.Value).Trim();
                }
            }
            sb.Append(md5).Append('\n').Append(type).Append('\n').Append(expires ?? "").Append('\n');
            foreach (DictionaryEntry h in amz)
                sb.Append(h.Key).Append(':').Append(h.Value).Append('\n');
            return sb.Append(resource).ToString();
        }

        /// <summary>
        /// Content type of the extension (Ut.ContentTypes) and the header options of the user.
        /// </summary>
        private static void AddOptionHeaders(SortedList headers, string localFile)
        {
            string ext = localFile == null ? "" : Path.GetExtension(localFile).ToLower();
            string type;
            if (ext != "" && (Util.Ut.ContentTypes.TryGetValue(ext, out type) || Util.Ut.ContentTypes.TryGetValue(ext.Substring(1), out type)))
                headers["Content-Type"] = type;
            AddHeader(headers, "Cache-Control", OptionsSpace.Options.CacheControl);
            AddHeader(headers, "Content-Disposition", OptionsSpace.Options.ContentDisposition);
            AddHeader(headers, "Content-Encoding", OptionsSpace.Options.ContentEncoding);
            AddHeader(headers, "Content-Language", OptionsSpace.Options.ContentLanguage);
            AddHeader(headers, "Expires", OptionsSpace.Options.Expires);
            AddHeader(headers, OptionsSpace.Options.HdrName1, OptionsSpace.Options.HdrValue1);
            AddHeader(headers, OptionsSpace.Options.HdrName2, OptionsSpace.Options.HdrValue2);
        }

        private static void AddHeader(SortedList headers, string name, string value)
        {
            if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value))
                headers[name.StartsWith("x-amz-", StringComparison.OrdinalIgnoreCase) ? name.ToLower() : name] = value;
        }

        /// <summary>
        /// The cipher of an encryption type (Options.intDes ...) with the user's key password and
        /// initial vector of that type, made as Ut.CheckOutCrypto makes it.
        /// </summary>
        private static SymmetricAlgorithm Cipher(int type)
        {
            SymmetricAlgorithm alg;
            switch (type)
            {
                case OptionsSpace.Options.intDes: alg = DES.Create(); break;
                case OptionsSpace.Options.intRc2: alg = RC2.Create(); break;
                case OptionsSpace.Options.intDes3: alg = TripleDES.Create(); break;
                default: alg = Rijndael.Create(); break;
            }
            OptionsSpace.CryptoPassIVEntry entry = OptionsSpace.Options.CryptoPassIV[type];
            alg.IV = Encoding.ASCII.GetBytes(entry.CryptoStreamInitialVector);
            alg.Key = new PasswordDeriveBytes(entry.CryptoStreamKeyPassword, alg.IV).GetBytes(alg.KeySize / 8);
            return alg;
        }

        /// <summary>
        /// The body of an object as it was uploaded: decrypted, then unzipped, as its metadata says.
        /// </summary>
        private static Stream Unpack(WebHeaderCollection stored, Stream body)
        {
            if (stored[EncryptionMeta] != null)
                body = new CryptoStream(body, Cipher(int.Parse(stored[EncryptionMeta])).CreateDecryptor(), CryptoStreamMode.Read);
            if (stored[CompressionMeta] != null)
                body = new GZipStream(body, CompressionMode.Decompress);
            return body;
        }

        /// <summary>
        /// The stored modify date of a response, else its Last-Modified, in UTC.
        /// </summary>
        private static DateTime StoredDate(HttpWebResponse resp)
        {
            string stored = resp.Headers[ModifyDateMeta];
            DateTime dt;
            if (stored != null && DateTime.TryParse(stored, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt))
                return dt.ToUniversalTime();
            return resp.LastModified.ToUniversalTime();
        }

        /// <summary>
        /// Copies a stream, checking between buffers for the user's stop and counting the bytes
        /// of an order's transfer.
        /// </summary>
        private void Pump(Stream from, Stream to, int bufferSize)
        {
            byte[] buffer = new byte[bufferSize > 0 ? bufferSize : 65536];
            int n;
            while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (ews != null && ews.EWSEventStopThread.WaitOne(0, false))
                    throw new CalvotecAbortException(1, "User Requested Abort");
                to.Write(buffer, 0, n);
                Count(n);
            }
        }

        private void Count(long n)
        {
            if (order == null)
                return;
            lock (TransferStatusInfo.transferStatusLock)
            {
                TransferStatusInfo.CurrentFileBytes += n;
                TransferStatusInfo.CurrentTotalBytes += n;
            }
        }

        #endregion
    }
}
