using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.amazon.s3
{
    /// <summary>
    /// Text, stream and signature helpers of the S3 calls.
    /// </summary>
    public static class Utils
    {
        public static string slurpInputStream(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static string BytesToString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static byte[] StringToBytes(string data)
        {
            return Encoding.UTF8.GetBytes(data);
        }

        /// <summary>
        /// Base64 of the HMAC-SHA1 of data under the secret key: the S3 request signature.
        /// </summary>
        internal static string Sign(string data, string secret)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        /// <summary>
        /// Text of the first element called tag in an XML body, or null.
        /// </summary>
        internal static string XmlElement(string body, string tag)
        {
            int s = body.IndexOf("<" + tag + ">");
            int e = body.IndexOf("</" + tag + ">");
            if (s < 0 || e < s)
                return null;
            s += tag.Length + 2;
            return body.Substring(s, e - s);
        }
    }
}
