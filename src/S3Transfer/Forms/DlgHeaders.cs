/*
 * Collects upload header values as plain text: five standard headers and two custom name/value
 * pairs. Each one is bound to a text box and exposed as a string property.
 */
using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The HTTP headers sent with every upload: the standard ones and two free name/value pairs.
    /// </summary>
    public class DlgHeaders : Form
    {
        /// <summary>
        /// One box per header; the text is taken as typed, with no check of its format.
        /// </summary>
        TextBox cacheControl = new TextBox { Name = "cacheControl" };
        TextBox contentDisposition = new TextBox { Name = "contentDisposition" };
        TextBox contentEncoding = new TextBox { Name = "contentEncoding" };
        TextBox contentLanguage = new TextBox { Name = "contentLanguage" };
        TextBox expires = new TextBox { Name = "expires" };
        /// <summary>
        /// The name and value of each custom pair are separate boxes, read independently through
        /// their own properties.
        /// </summary>
        TextBox hdrName1 = new TextBox { Name = "hdrName1" };
        TextBox hdrValue1 = new TextBox { Name = "hdrValue1" };
        TextBox hdrName2 = new TextBox { Name = "hdrName2" };
        TextBox hdrValue2 = new TextBox { Name = "hdrValue2" };

        public DlgHeaders()
        {
            int y = 12;
            Text = "Upload Headers";
            DlgLayout.Row(this, "Cache-Control", cacheControl, ref y);
            DlgLayout.Row(this, "Content-Disposition", contentDisposition, ref y);
            DlgLayout.Row(this, "Content-Encoding", contentEncoding, ref y);
            DlgLayout.Row(this, "Content-Language", contentLanguage, ref y);
            DlgLayout.Row(this, "Expires", expires, ref y);
            DlgLayout.Row(this, "Header name 1", hdrName1, ref y);
            DlgLayout.Row(this, "Header value 1", hdrValue1, ref y);
            DlgLayout.Row(this, "Header name 2", hdrName2, ref y);
            DlgLayout.Row(this, "Header value 2", hdrValue2, ref y);
            // Nine rows move y from 12 to 264, so OK and Cancel sit at 272 and the client area is
            // 308 high.
            DlgLayout.Buttons(this, y, "OK", true);
        }

        /// <summary>
        /// Each property reads or writes its box directly, so the values reflect what is in the box
        /// when the caller reads them after ShowDialog returns.
        /// </summary>
        public string CacheControl { get { return cacheControl.Text; } set { cacheControl.Text = value; } }
        public string ContentDisposition { get { return contentDisposition.Text; } set { contentDisposition.Text = value; } }
        public string ContentEncoding { get { return contentEncoding.Text; } set { contentEncoding.Text = value; } }
        public string ContentLanguage { get { return contentLanguage.Text; } set { contentLanguage.Text = value; } }
        public string Expires { get { return expires.Text; } set { expires.Text = value; } }
        public string HdrName1 { get { return hdrName1.Text; } set { hdrName1.Text = value; } }
        public string HdrValue1 { get { return hdrValue1.Text; } set { hdrValue1.Text = value; } }
        public string HdrName2 { get { return hdrName2.Text; } set { hdrName2.Text = value; } }
        public string HdrValue2 { get { return hdrValue2.Text; } set { hdrValue2.Text = value; } }
    }
}
