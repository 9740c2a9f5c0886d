/*
 * Parses an S3 ListBucketResult XML body into folder items. GetTheListS3BucketResponse fetches the
 * response through the base class and then calls GetListS3BucketResponse. That method reads the
 * body, records the Prefix, Marker, IsTruncated and NextMarker values, and turns each Contents
 * element into an S3ListEntry. Each entry's S3FolderItem is appended to the caller's list and,
 * unless it is the listed folder itself, also added to the shared cache. A ListEntry for the same
 * element goes into Entries.
 */
using System;
using System.Collections;
using System.Xml;
using com.amazon.s3;
using System.Net;

namespace com.amazon.s3
{
    public class S3ListEntry
    {
        AmazonFileSystem.S3FolderItem item;
        bool isPrefix;
        
        public AmazonFileSystem.S3FolderItem Item
        {
            get { return item; }
        }

        public bool IsPrefix
        {
            get { return isPrefix; }
            set { isPrefix = value; }
        }

        /// <summary>
        /// Reads Key, LastModified, ETag and Size from one Contents element; any element that is
        /// missing leaves the empty key, zero size or minimum date set below.
        /// </summary>
        public S3ListEntry(string bucket, string prefix, XmlNode node)
        {
            string key = "";
            string etag = "";
            long size = 0;
            DateTime lastModified = Util.Ut.MyMinValue();

            foreach (XmlNode xmln in node.ChildNodes)
            {
                if (xmln.Name.Equals("Key"))
                {
                    key = xmln.InnerText;
                }
                else if (xmln.Name.Equals("LastModified"))
                {
                    lastModified = Util.Ut.DateParse(xmln.InnerText);
                }
                else if (xmln.Name.Equals("ETag"))
                {
                    // strip off first and last characters.
                    etag = xmln.InnerText;
                    // For example, an ETag of "abc123" with its surrounding quote marks becomes
                    // abc123.
                    etag = etag.Substring(1, etag.Length - 2);
                }
                else if (xmln.Name.Equals("Size"))
                {
                    size = long.Parse(xmln.InnerText);
                }
            }

            bool directory = false;
            isPrefix = false;
            // A key ending with the directory marker is a folder, and it is the listed folder
            // itself when it equals the prefix, which keeps it out of the cache.
            if (key.EndsWith(Util.Ut.EndFileAsDirectory))
            {
                directory = true;
                if (prefix.Equals(key))
                {
                    isPrefix = true;
                }
            }
            else if (String.IsNullOrEmpty(key))
            {
                // An element with no Key also counts as a directory.
                directory = true;
            }
            
            
            // For bucket photos and key a/b.jpg, the full name is /$/photos/a/b.jpg.
            AmazonFileSystem.BucketAndKeyName fullKeyName = new AmazonFileSystem.BucketAndKeyName("/$/" + bucket + "/" + key);
            item = new AmazonFileSystem.S3FolderItem(fullKeyName, lastModified, directory, size, etag);
            key = "";
            etag = "";
            size = 0;
            lastModified = Util.Ut.MyMinValue();
        }
    }
    public class ListS3BucketResponse : Response
    {
        private ArrayList entries;
        private string prefix;
        private string marker;
        private bool isTruncated;
        private string nextMarker;

        public ArrayList Entries
        {
            get { return entries; }
        }

        public String Prefix
        {
            get { return prefix; }
        }

        public String Marker
        {
            get { return marker; }
        }

        public bool IsTruncated
        {
            get { return isTruncated; }
        }

        public String NextMarker
        {
            get { return nextMarker; }
        }

        public ListS3BucketResponse()
        {
        }

        public ListS3BucketResponse GetTheListS3BucketResponse(WebRequest request, String bucket, ArrayList ents)
        {
            // The base class must set the response field first, because GetListS3BucketResponse
            // reads its stream.
            getAResponse(request);

            GetListS3BucketResponse(bucket, ents);

            return this;
        }

        public ListS3BucketResponse GetListS3BucketResponse(String bucket, ArrayList ents)
        {
            string responseBody = Utils.slurpInputStream(response.GetResponseStream());

            // Entries is replaced on each call, while the caller's ents list is only appended to,
            // so it accumulates across calls.
            entries = new ArrayList();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseBody);
            
            // for each child of the root
            foreach (XmlNode node in doc.ChildNodes)
            {
                if (node.Name.Equals("ListBucketResult"))
                {
                    // for each child of the root
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.Name.Equals("Contents"))
                        {
                            // prefix is the Prefix value read earlier in this loop, or the field's
                            // earlier value if that element has not been reached yet.
                            S3ListEntry entry = new S3ListEntry(bucket, prefix, child);
                            if (!entry.IsPrefix)
                            {
                                Cache.CacheItems.AddItemToCache(entry.Item);
                            }
                            // Both lists get one item per Contents element, and the listed
                            // folder's own entry is included even though it skipped the cache.
                            entries.Add(new ListEntry(child));
                            ents.Add(entry.Item);
                        }
                        else if (child.Name.Equals("Prefix"))
                        {
                            prefix = child.InnerText;
                        }
                        else if (child.Name.Equals("Marker"))
                        {
                            marker = child.InnerText;
                        }
                        else if (child.Name.Equals("IsTruncated"))
                        {
                            // Boolean.Parse accepts true or false in any letter case and throws on
                            // any other text.
                            isTruncated = Boolean.Parse(child.InnerText);
                        }
                        else if (child.Name.Equals("NextMarker"))
                        {
                            nextMarker = child.InnerText;
                        }
                    }
                }
            }

            return this;
        }
    }
}
