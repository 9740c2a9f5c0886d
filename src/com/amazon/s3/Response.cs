using System;
using System.Collections;
using System.Net;
using System.Xml;

namespace com.amazon.s3
{
    /// <summary>
    /// The answer to one S3 request. The caller closes it with RespConnectionClose.
    /// </summary>
    public class Response
    {
        protected HttpWebResponse response;

        public HttpStatusCode Status
        {
            get { return response.StatusCode; }
        }

        public string StatusDescription
        {
            get { return response.StatusDescription; }
        }

        public Response()
        {
        }

        public Response(WebRequest request)
        {
            getAResponse(request);
        }

        /// <summary>
        /// Sends the request. An error status arrives as a WebException.
        /// </summary>
        public void getAResponse(WebRequest request)
        {
            response = (HttpWebResponse)request.GetResponse();
        }

        public void RespConnectionClose()
        {
            if (response != null)
                response.Close();
        }
    }

    /// <summary>
    /// One page of a key listing: keys, the common prefixes a delimiter groups, and paging state.
    /// </summary>
    public class ListBucketResponse : Response
    {
        private ArrayList entries = new ArrayList();
        private ArrayList commonPrefixEntries = new ArrayList();
        private bool isTruncated;

        public ArrayList Entries
        {
            get { return entries; }
        }

        public ArrayList CommonPrefixEntries
        {
            get { return commonPrefixEntries; }
        }

        public bool IsTruncated
        {
            get { return isTruncated; }
        }

        public ListBucketResponse(WebRequest request)
            : base(request)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(Utils.slurpInputStream(response.GetResponseStream()));
            foreach (XmlNode child in doc.DocumentElement.ChildNodes)
            {
                if (child.Name.Equals("Contents"))
                    entries.Add(new ListEntry(child));
                else if (child.Name.Equals("CommonPrefixes"))
                    commonPrefixEntries.Add(new CommonPrefixEntry(child));
                else if (child.Name.Equals("IsTruncated"))
                    isTruncated = Boolean.Parse(child.InnerText);
            }
        }
    }

    /// <summary>
    /// One "CommonPrefixes" node of a listing: the keys up to and including the delimiter.
    /// </summary>
    public class CommonPrefixEntry
    {
        private string prefix;

        public string Prefix
        {
            get { return prefix; }
        }

        public CommonPrefixEntry(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.Equals("Prefix"))
                    prefix = child.InnerText;
            }
        }
    }

    /// <summary>
    /// One segment of a download in bits: bytes start up to end (exclusive); done is 1 once the
    /// segment is in the temporary file.
    /// </summary>
    public class splitCell
    {
        public long start;
        public long end;
        public int done;

        public splitCell(long start, long end, int done)
        {
            this.start = start;
            this.end = end;
            this.done = done;
        }
    }
}
