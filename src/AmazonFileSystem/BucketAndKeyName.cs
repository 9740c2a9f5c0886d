using System;

namespace AmazonFileSystem
{
    /// <summary>
    /// A remote path "/$/bucket/key" split into its parts. "/$/" is the list of buckets and "/"
    /// the empty top above it; a folder's path ends in "/". A path without the "/$/" start is
    /// read as "bucket/key".
    /// </summary>
    public class BucketAndKeyName
    {
        const string Root = "/$/";
        string nameS3;
        string bucketName = "/";
        string keyName = "";

        public BucketAndKeyName()
            : this(Root)
        {
        }

        public BucketAndKeyName(string name)
        {
            if (String.IsNullOrEmpty(name))
                name = Root;
            else if (name != "/" && !name.StartsWith(Root))
                name = Root + name.TrimStart('/');
            nameS3 = name;
            if (name.Length <= Root.Length)
                return;
            string rest = name.Substring(Root.Length);
            int slash = rest.IndexOf('/');
            bucketName = slash < 0 ? rest : rest.Substring(0, slash);
            keyName = slash < 0 ? "" : rest.Substring(slash + 1);
        }

        /// <summary>
        /// The bucket, or "/" for "/$/" and "/".
        /// </summary>
        public string BucketName
        {
            get { return bucketName; }
        }

        /// <summary>
        /// The key inside the bucket ("" for a bucket itself); a folder's key ends in "/".
        /// </summary>
        public string KeyName
        {
            get { return keyName; }
        }

        public string NameS3
        {
            get { return nameS3; }
        }

        /// <summary>
        /// The last name of the path, without a trailing slash: "f.txt", "x", the bucket, or "$".
        /// </summary>
        public string FileName
        {
            get
            {
                string s = nameS3.EndsWith("/") ? nameS3.Substring(0, nameS3.Length - 1) : nameS3;
                return s.Substring(s.LastIndexOf('/') + 1);
            }
        }

        /// <summary>
        /// The folder holding this path, ending in "/": "/$/b/x/" for "/$/b/x/f.txt" or
        /// "/$/b/x/y/", "/$/" for a bucket, "/" for "/$/", and null for "/".
        /// </summary>
        public string Parent
        {
            get
            {
                if (nameS3 == "/")
                    return null;
                if (nameS3 == Root)
                    return "/";
                string s = nameS3.EndsWith("/") ? nameS3.Substring(0, nameS3.Length - 1) : nameS3;
                return s.Substring(0, s.LastIndexOf('/') + 1);
            }
        }

        public override string ToString()
        {
            return nameS3;
        }
    }
}
