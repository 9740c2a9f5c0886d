/*
 * Drives the service's REST interface from a dialog. Every user action goes through Run, which
 * fills the bucket box once, performs the change if there is one, and then rebuilds the
 * distribution list from a fresh GET, so the rows show the service's state after each successful
 * call. Request builds each call: it picks the scheme and port from the settings, signs the
 * x-amz-date value with the secret key, and parses the XML reply. SetEnabled relies on a GET of
 * the config and its ETag before the PUT that writes it back. A refused call ends in the status
 * label, together with the Code element read by ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ExecuteWorkScheduleSpace;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Lists the CloudFront distributions whose origin is one of the buckets handed in, creates one
    /// for the chosen bucket and enables or disables the selected one. The requests are signed with
    /// the S3 keys; the service's host and port come from the settings CloudFrontHost/CloudFrontPort.
    /// </summary>
    public class CloudFront : Form
    {
        /// <summary>
        /// Path prefix of every request; the config of one distribution is reached by appending "/"
        /// + id + "/config".
        /// </summary>
        const string Version = "/2010-11-01/distribution";
        /// <summary>
        /// Removed from an origin's DNSName to get the bucket name, and appended to a bucket name
        /// to make the origin of a new distribution: bucket "photos" pairs with origin
        /// "photos.s3.amazonaws.com".
        /// </summary>
        const string OriginSuffix = ".s3.amazonaws.com";

        ExecuteWorkSchedule ews;
        ComboBox bucketBox = new ComboBox { Name = "bucketBox", DropDownStyle = ComboBoxStyle.DropDownList };
        ListView distributionList = new ListView { Name = "distributionList", View = View.Details, FullRowSelect = true, Height = 150 };
        Label statusLabel = new Label { Name = "statusLabel", AutoSize = false, Height = 36 };

        public CloudFront(ExecuteWorkSchedule _ews)
        {
            ews = _ews;
            int y = 12;
            Text = "CloudFront";
            DlgLayout.Row(this, "Bucket", bucketBox, ref y);
            string[] columns = { "Id", "Bucket", "Domain Name", "Enabled", "Status" };
            int[] widths = { 120, 140, 210, 60, 80 };
            for (int i = 0; i < columns.Length; i++)
                distributionList.Columns.Add(columns[i], widths[i]);
            // Row sets the width to 300; the returned list is widened to 640 afterwards.
            DlgLayout.Row(this, "Distributions", distributionList, ref y).Width = 640;
            // Row has already moved y down 28, so adding the rest of the list height places the
            // buttons just under the list.
            y += distributionList.Height - 28;
            Button create = new Button { Name = "createButton", Text = "Create", Left = 150, Top = y };
            Button toggle = new Button { Name = "enableButton", Text = "Enable/Disable", Left = 240, Top = y, Width = 110 };
            create.Click += delegate
            {
                // The box is a drop-down list, so empty text means no bucket has been chosen.
                if (bucketBox.Text == "")
                    statusLabel.Text = "Choose a bucket";
                else
                    Run(delegate { Create(bucketBox.Text); });
            };
            toggle.Click += delegate
            {
                // Acts only when exactly one row is selected. Column 3 holds the Enabled text as
                // the service sent it; any value other than "true" asks to enable, so "false"
                // becomes true and "true" becomes false.
                if (distributionList.SelectedItems.Count == 1)
                    Run(delegate { SetEnabled(distributionList.SelectedItems[0].Text, distributionList.SelectedItems[0].SubItems[3].Text != "true"); });
            };
            Controls.Add(create);
            Controls.Add(toggle);
            y += 32;
            DlgLayout.Row(this, "", statusLabel, ref y);
            DlgLayout.Buttons(this, y, "Close", false);
            // The first Run, with no change, fills the bucket box and the list once the form is
            // shown, so Bucket and Buckets must be set before that.
            Load += delegate { Run(null); };
        }

        /// <summary>
        /// Selected in the bucket box when the box is first filled.
        /// </summary>
        public string Bucket { get; set; }

        /// <summary>
        /// Fills the bucket box and filters the list; when null, the box stays empty and every
        /// distribution is listed.
        /// </summary>
        public List<string> Buckets { get; set; }

        /// <summary>
        /// Runs one change, then lists the distributions again. A refused request is shown in the
        /// status line.
        /// </summary>
        void Run(MethodInvoker change)
        {
            // A WebException from either the change or the reload lands in the status text, which
            // is cleared only after both succeed, so an error stays visible until the next
            // successful run.
            try
            {
                // Filled on the first run only; later runs keep the user's selection.
                if (bucketBox.Items.Count == 0 && Buckets != null)
                {
                    foreach (string b in Buckets)
                        bucketBox.Items.Add(b);
                    bucketBox.SelectedItem = Bucket;
                }
                if (change != null)
                    change();
                List();
                statusLabel.Text = "";
            }
            catch (WebException ex)
            {
                statusLabel.Text = ex.Message + " " + ErrorCode(ex);
            }
        }

        /// <summary>
        /// A summary whose origin lacks the suffix keeps its whole DNSName as the bucket, and while
        /// Buckets is set it is shown only if that name is one of them.
        /// </summary>
        void List()
        {
            distributionList.Items.Clear();
            XmlDocument doc = Request("GET", Version, null, null);
            foreach (XmlNode d in doc.GetElementsByTagName("DistributionSummary"))
            {
                string bucket = Inner(d, "DNSName").Replace(OriginSuffix, "");
                if (Buckets != null && !Buckets.Contains(bucket))
                    continue;
                ListViewItem item = distributionList.Items.Add(Inner(d, "Id"));
                item.SubItems.Add(bucket);
                item.SubItems.Add(Inner(d, "DomainName"));
                item.SubItems.Add(Inner(d, "Enabled"));
                item.SubItems.Add(Inner(d, "Status"));
            }
        }

        void Create(string bucket)
        {
            // The caller reference is the local clock in ticks, a new value for each call; the new
            // distribution starts enabled with an empty comment.
            Request("POST", Version, Config(bucket + OriginSuffix, DateTime.Now.Ticks.ToString(), "", true), null);
        }

        void SetEnabled(string id, bool enabled)
        {
            string etag;
            // The GET gives the current config and its ETag, which the PUT sends back as If-Match
            // so the write applies to the config just read.
            XmlDocument config = Request("GET", Version + "/" + id + "/config", null, null, out etag);
            // Only origin, caller reference and comment are carried over from the fetched config;
            // Enabled takes the new value.
            Request("PUT", Version + "/" + id + "/config",
                Config(Inner(config, "DNSName"), Inner(config, "CallerReference"), Inner(config, "Comment"), enabled), etag);
        }

        static string Config(string origin, string reference, string comment, bool enabled)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><DistributionConfig xmlns=\"http://cloudfront.amazonaws.com/doc/2010-11-01/\">"
                + "<S3Origin><DNSName>" + origin + "</DNSName></S3Origin><CallerReference>" + reference + "</CallerReference>"
                + "<Comment>" + comment + "</Comment><Enabled>" + (enabled ? "true" : "false") + "</Enabled></DistributionConfig>";
        }

        XmlDocument Request(string method, string path, string body, string ifMatch)
        {
            string etag;
            return Request(method, path, body, ifMatch, out etag);
        }

        /// <summary>
        /// One signed request: the signature is the base64 HMAC-SHA1 of the Date header with the
        /// secret key.
        /// </summary>
        XmlDocument Request(string method, string path, string body, string ifMatch, out string etag)
        {
            int port = Properties.Settings.Default.CloudFrontPort;
            string host = Properties.Settings.Default.CloudFrontHost + (port != 0 ? ":" + port : "");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create((port != 0 ? "http://" : "https://") + host + path);
            req.Method = method;
            // RFC 1123 time in UTC; the same string is sent as x-amz-date and is all the signature
            // covers.
            string date = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
            req.Headers.Add("x-amz-date", date);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(OptionsSpace.Options.AwsSecretAccessKey)))
            {
                req.Headers.Add("Authorization", "AWS " + OptionsSpace.Options.AwsAccessKeyId + ":"
                    + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(date))));
            }
            // Only SetEnabled's PUT passes an ETag here.
            if (ifMatch != null)
                req.Headers.Add("If-Match", ifMatch);
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                req.ContentType = "text/xml";
                req.ContentLength = bytes.Length;
                using (Stream s = req.GetRequestStream())
                    s.Write(bytes, 0, bytes.Length);
            }
            // A refused request throws WebException from GetResponse, which Run turns into the
            // status text; the ETag is read for every reply but kept only by callers of this
            // overload.
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            using (StreamReader r = new StreamReader(resp.GetResponseStream()))
            {
                etag = resp.Headers["ETag"];
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(r.ReadToEnd());
                return doc;
            }
        }

        /// <summary>
        /// Reads the body of a refused request and returns its Code element; with no response or a
        /// body that is not XML it returns an empty string.
        /// </summary>
        static string ErrorCode(WebException ex)
        {
            try
            {
                using (StreamReader r = new StreamReader(ex.Response.GetResponseStream()))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(r.ReadToEnd());
                    return Inner(doc, "Code");
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Text of the first element with the given name anywhere below the node, or an empty
        /// string when there is none; callers pass either a whole document or one summary element.
        /// </summary>
        static string Inner(XmlNode node, string name)
        {
            XmlNodeList l = node is XmlDocument ? ((XmlDocument)node).GetElementsByTagName(name) : ((XmlElement)node).GetElementsByTagName(name);
            return l.Count > 0 ? l[0].InnerText : "";
        }
    }
}
