using System;
using System.Collections;

namespace com.amazon.s3
{
    /// <summary>
    /// Builds links that fetch an object without credentials until they expire: the signature,
    /// key id and expiry time travel in the query string.
    /// </summary>
    public class QueryStringAuthGenerator
    {
        private string awsAccessKeyId;
        private string awsSecretAccessKey;
        private bool isSecure;
        private long expiresIn = 60000;

        /// <summary>
        /// Lifetime of a link in milliseconds.
        /// </summary>
        public long ExpiresIn
        {
            get { return expiresIn; }
            set { expiresIn = value; }
        }

        public QueryStringAuthGenerator(string awsAccessKeyId, string awsSecretAccessKey, bool isSecure)
        {
            this.awsAccessKeyId = awsAccessKeyId;
            this.awsSecretAccessKey = awsSecretAccessKey;
            this.isSecure = isSecure;
        }

        /// <summary>
        /// A signed GET link to key in bucket (plain names) on the S3 host of the settings.
        /// </summary>
        public string get(string bucket, string key, SortedList headers)
        {
            string host = S3Transfer.Properties.Settings.Default.S3Host;
            int port = S3Transfer.Properties.Settings.Default.S3Port;
            string resource = "/" + Util.Ut.EncodeBucketName(bucket) + "/" + Util.Ut.EncodeName(key);
            long expires = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds + expiresIn / 1000;
            string signature = Utils.Sign(AWSAuthConnection.CanonicalString("GET", resource, headers, expires.ToString()), awsSecretAccessKey);
            return (isSecure ? "https://" : "http://") + host + (port > 0 ? ":" + port : "") + resource
                + "?AWSAccessKeyId=" + Uri.EscapeDataString(awsAccessKeyId)
                + "&Expires=" + expires
                + "&Signature=" + Uri.EscapeDataString(signature);
        }
    }
}
