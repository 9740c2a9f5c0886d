using System;
using System.IO;
using System.Net;
using System.Threading;

namespace com.amazon.s3
{
    /// <summary>
    /// A failure that is not a web error (file, argument or state errors). It is never retried.
    /// </summary>
    public class CalvotecException : Exception
    {
        private int errorNo;

        public CalvotecException(int errorNo, string message)
            : base(message)
        {
            this.errorNo = errorNo;
        }

        public string ErrorMessage()
        {
            return "Error " + errorNo + ": " + Message;
        }
    }

    /// <summary>
    /// The same failure under the other name the form code uses.
    /// </summary>
    public class SissleException : CalvotecException
    {
        public SissleException(int errorNo, string message)
            : base(errorNo, message)
        {
        }
    }

    /// <summary>
    /// The user stopped the operation (the worker's stop event was set) while a transfer ran.
    /// </summary>
    public class CalvotecAbortException : CalvotecException
    {
        public CalvotecAbortException(int errorNo, string message)
            : base(errorNo, message)
        {
        }
    }

    /// <summary>
    /// Reporting and retry rules for the web errors of the S3 calls.
    /// </summary>
    public class S3ExcLog
    {
        /// <summary>
        /// Builds the text shown to the user: the HTTP status, the S3 error body (Code, Message)
        /// and the request that failed. It is also written to the trace.
        /// </summary>
        public static string LogHandleWebException(WebException ex, string logRequest)
        {
            string msg = ex.Message;
            HttpWebResponse resp = ex.Response as HttpWebResponse;
            if (resp != null)
            {
                msg = (int)resp.StatusCode + " " + resp.StatusDescription;
                try
                {
                    using (Stream s = resp.GetResponseStream())
                    {
                        string body = Utils.slurpInputStream(s);
                        string code = Utils.XmlElement(body, "Code");
                        string text = Utils.XmlElement(body, "Message");
                        if (code != null)
                            msg += " - " + code + (text != null ? ": " + text : "");
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!String.IsNullOrEmpty(logRequest))
                msg += "\n" + logRequest;
            System.Diagnostics.Trace.WriteLine(msg);
            return msg;
        }

        /// <summary>
        /// Uses one try of the budget; true while tries are left, after waiting RepeatTimeout ms.
        /// </summary>
        public static bool HandleRepeatExceptions(ref int repeatCount)
        {
            repeatCount--;
            if (repeatCount <= 0)
                return false;
            if (OptionsSpace.Options.RepeatTimeout > 0)
                Thread.Sleep(OptionsSpace.Options.RepeatTimeout);
            return true;
        }

        /// <summary>
        /// Returns when the request should be tried again; rethrows ex when the budget is used up
        /// or when S3 answered with a client error (4xx), which a retry cannot mend.
        /// </summary>
        public static bool HandleRepeatExceptions(WebException ex, ref int repeatCount)
        {
            HttpWebResponse resp = ex.Response as HttpWebResponse;
            if (resp != null && (int)resp.StatusCode >= 400 && (int)resp.StatusCode < 500)
                throw ex;
            if (!HandleRepeatExceptions(ref repeatCount))
                throw ex;
            return true;
        }
    }

    /// <summary>
    /// The reporting of S3ExcLog, for callers that are not file handlers.
    /// </summary>
    public class AWSExcLogProc : S3ExcLog
    {
    }
}
