using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AmazonFileSystem;
using BatchSpace;
using com.amazon.s3;
using OptionsSpace;
using RC4Space;
using ThreadCentralSpace;
using ThreadMessagesSpace;

namespace Util
{
    /// <summary>
    /// Message boxes of the program, also shown from the worker threads.
    /// </summary>
    public static class MyMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }
    }

    /// <summary>
    /// Shared tables and small helpers of the program.
    /// </summary>
    public static class Ut
    {
        // The kinds of file system (IBaseFolderItem.IntType), as FileSystemListView.FileSystem.
        public const int Shell = 0;
        public const int S3 = 1;
        public const int DB = 2;

        // A folder on S3 is an empty object whose key is the folder's key (ending in "/") plus
        // FileAsDirectory; listed keys ending in EndFileAsDirectory are folders. Older versions
        // marked a folder with an object named OldFileAsDirectory inside it.
        public static string FileAsDirectory = "";
        public static string EndFileAsDirectory = "/";
        public static string OldFileAsDirectory = "DirectoryDirectory.dir";

        // Set by the ThreadCentral constructor.
        public static ThreadCentral Tc;
        public static bool BatchRunning;
        public static Batches Batches = new Batches();

        // The buckets of the account by name, and those with a local database.
        public static Dictionary<string, BucketClass> BucketInfo = new Dictionary<string, BucketClass>();
        public static Dictionary<string, DBBucketClass> DBBucketInfo = new Dictionary<string, DBBucketClass>();
        // Buckets of other accounts the user has added by name (the External Buckets dialog).
        public static List<string> ExternalBuckets = new List<string>();

        // Read at start by ReadConfigFiles: content type by extension (".txt"), extensions not
        // worth compressing, folder names never transferred, folder marker names of other tools.
        public static Dictionary<string, string> ContentTypes = new Dictionary<string, string>();
        public static Dictionary<string, string> AlreadyCompressedTypes = new Dictionary<string, string>();
        public static List<string> BadFolders = new List<string>();
        public static List<string> FolderMarkers = new List<string>();

        static Dictionary<string, string> locationCache = new Dictionary<string, string>();

        public static DateTime DateParse(string s)
        {
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date of items that have none: the OLE zero date (30 Dec 1899), whose year the panes
        /// show as no date.
        /// </summary>
        public static DateTime MyMinValue()
        {
            return DateTime.FromOADate(0);
        }

        /// <summary>
        /// True when the file name passes Options.Filters (regular expressions, case ignored):
        /// with IncOrExc (Include) it must match one of them, otherwise none. No filters pass all.
        /// </summary>
        public static bool FilterFile(string name)
        {
            if (Options.Filters.Count == 0)
                return true;
            bool match = false;
            foreach (string filter in Options.Filters)
            {
                if (Regex.IsMatch(name, filter, RegexOptions.IgnoreCase))
                {
                    match = true;
                    break;
                }
            }
            return Options.IncOrExc ? match : !match;
        }

        /// <summary>
        /// False for a folder whose name is in BadFolders (case ignored).
        /// </summary>
        public static bool CheckBaddies(string path)
        {
            string name = Path.GetFileName(path.TrimEnd('\\', '/'));
            foreach (string bad in BadFolders)
            {
                if (String.Equals(name, bad, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True for a name that can be a file or folder name on Windows.
        /// </summary>
        public static bool CheckLegalChars(string name)
        {
            if (String.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
            {
                if (c < ' ' || "\\/:*?\"<>|".IndexOf(c) >= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The bucket naming rules the user is told of: 4 to 63 characters of lower-case letters,
        /// digits, '-' and '.', starting with a letter or digit and not ending with '-'.
        /// </summary>
        public static bool CheckBucketLegalChars(string name)
        {
            return name != null && Regex.IsMatch(name, "^[a-z0-9][a-z0-9.-]{2,61}[a-z0-9.]$");
        }

        /// <summary>
        /// True when a stream cipher of this type (Options.intDes ...) can be made from the initial
        /// vector (its ASCII bytes, exactly one block long) and a non-empty key password.
        /// </summary>
        public static bool CheckOutCrypto(int encryptionType, string initialVector, string keyPassword)
        {
            try
            {
                SymmetricAlgorithm alg;
                switch (encryptionType)
                {
                    case Options.intDes: alg = DES.Create(); break;
                    case Options.intRc2: alg = RC2.Create(); break;
                    case Options.intRij: alg = Rijndael.Create(); break;
                    case Options.intDes3: alg = TripleDES.Create(); break;
                    default: return false;
                }
                byte[] iv = Encoding.ASCII.GetBytes(initialVector);
                if (keyPassword.Length == 0 || iv.Length * 8 != alg.BlockSize)
                    return false;
                byte[] key = new PasswordDeriveBytes(keyPassword, iv).GetBytes(alg.KeySize / 8);
                alg.CreateEncryptor(key, iv).Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool DBExists(string bucketName)
        {
            return DBBucketInfo.ContainsKey(bucketName);
        }

        public static bool BucketInfoExists(string bucketName)
        {
            return BucketInfo.ContainsKey(bucketName);
        }

        public static bool IsExternalBucket(string bucketName)
        {
            return ExternalBuckets.Contains(bucketName);
        }

        public static string EncodeBucketName(string bucket)
        {
            return EncodeName(bucket);
        }

        /// <summary>
        /// The key as it goes into a request's URL: UTF-8, every byte but letters, digits, "-_.~"
        /// and "/" written %XX.
        /// </summary>
        public static string EncodeName(string key)
        {
            if (String.IsNullOrEmpty(key))
                return key;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(key))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.~/".IndexOf(c) >= 0)
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static string DecodeName(string key)
        {
            return Uri.UnescapeDataString(key);
        }

        /// <summary>
        /// The MD5 of the string's UTF-8 bytes in lower-case hex.
        /// </summary>
        public static string Md5Hash(string s)
        {
            StringBuilder sb = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(s)))
                    sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// A size for the user, e.g. 512 B, 1.5 KB, 20.0 MB.
        /// </summary>
        public static string PrintSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double s = size;
            int u = 0;
            while (s >= 1024 && u < units.Length - 1)
            {
                s /= 1024;
                u++;
            }
            return u == 0 ? size + " B" : s.ToString("0.0") + " " + units[u];
        }

        /// <summary>
        /// The stored location of the bucket, null when there is none.
        /// </summary>
        public static string GetLocationCache(string bucket)
        {
            lock (locationCache)
            {
                string location;
                return locationCache.TryGetValue(bucket, out location) ? location : null;
            }
        }

        public static void SetLocationCache(string bucket, string location)
        {
            lock (locationCache)
                locationCache[bucket] = location;
        }

        public static void ClearLocationCache()
        {
            lock (locationCache)
                locationCache.Clear();
        }

        /// <summary>
        /// Has the worker find the location of every known bucket (FileHandling.GetLocation puts it
        /// in BucketInfo and the location cache).
        /// </summary>
        public static void GrabLocations()
        {
            List<Order> orders = new List<Order>();
            foreach (string bucket in BucketInfo.Keys)
            {
                Order order = new Order();
                order.Op = Operations.OpLocation;
                order.Fop = FHOperations.FHGetLocation;
                order.DestFolder = bucket;
                orders.Add(order);
            }
            if (orders.Count == 0)
                return;
            CentralCommMsg msg = new CentralCommMsg(CMType.WorkSheetEditted, new WorkSheet(Operations.OpLocation, orders));
            msg.Status = true;
            Tc.QueueMC.Produce(msg);
        }

        public static void WaitCurse(bool locks)
        {
            Cursor.Current = locks ? Cursors.WaitCursor : Cursors.Default;
        }

        /// <summary>
        /// Makes the folder newFolder in parentFolder, dated modifyDate unless that is MyMinValue.
        /// </summary>
        public static void MkDir(string parentFolder, string newFolder, DateTime modifyDate)
        {
            string folder = PathBuilder.FormFile(parentFolder, newFolder);
            Directory.CreateDirectory(folder);
            if (modifyDate != MyMinValue())
                Directory.SetLastWriteTime(folder, modifyDate);
        }

        /// <summary>
        /// Makes target the entries of source whose keys are not in keys.
        /// </summary>
        public static void Intersect(List<string> keys, SortedList<string, string> source, SortedList<string, string> target)
        {
            target.Clear();
            foreach (KeyValuePair<string, string> entry in source)
            {
                if (!keys.Contains(entry.Key))
                    target[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Moves marker to the last key or common prefix of this page of a listing, where the next
        /// page starts.
        /// </summary>
        public static void NextMarker(ListBucketResponse resp, ref string marker)
        {
            foreach (ListEntry e in resp.Entries)
            {
                if (String.CompareOrdinal(e.Key, marker) > 0)
                    marker = e.Key;
            }
            if (resp.CommonPrefixEntries != null)
            {
                foreach (CommonPrefixEntry p in resp.CommonPrefixEntries)
                {
                    if (String.CompareOrdinal(p.Prefix, marker) > 0)
                        marker = p.Prefix;
                }
            }
        }

        public static int GetOS()
        {
            return Environment.OSVersion.Version.Major;
        }

        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Rewrites the file without its line breaks; a missing file is left alone.
        /// </summary>
        public static void RemoveCRLFFromFile(string file)
        {
            if (File.Exists(file))
                File.WriteAllText(file, File.ReadAllText(file).Replace("\r", "").Replace("\n", ""));
        }

        /// <summary>
        /// Reads a split-download folder as AWSAuthConnection.DownloadFileInBits writes it:
        /// "splits.txt" holds the bucket, the key and the local file, one a line, then a line
        /// "start end done" for each segment. The segments are added to splits as splitCell;
        /// progressFile is the name of that file.
        /// </summary>
        public static void ReadManager(string folder, out string bucket, out string key, out string localFolder,
            out string progressFile, ArrayList splits, ReadersDigest rd)
        {
            progressFile = "splits.txt";
            string[] state = File.ReadAllLines(PathBuilder.FormFile(folder, progressFile, PathBuilder.WindowSlash));
            bucket = state[0];
            key = state[1];
            localFolder = state[2];
            for (int i = 3; i < state.Length; i++)
            {
                if (state[i].Length == 0)
                    continue;
                string[] parts = state[i].Split(' ');
                splits.Add(new splitCell(long.Parse(parts[0]), long.Parse(parts[1]), int.Parse(parts[2])));
            }
        }

        /// <summary>
        /// Sends a message of this type to the central thread.
        /// </summary>
        public static void TCMsg(CMType cmType)
        {
            Tc.QueueMC.Produce(new CentralCommMsg(cmType));
        }

        public static string Version(int[] versionParts)
        {
            return String.Join(".", Array.ConvertAll(versionParts, p => p.ToString()));
        }
    }
}
