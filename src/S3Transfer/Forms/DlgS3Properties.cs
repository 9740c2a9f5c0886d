/*
 * Collects the mode, canned ACL and location of a bucket in three rows with an OK button; the
 * caller sets the properties before showing the form and reads Canned and LocationS3 afterwards.
 */
using System.Windows.Forms;
using AmazonFileSystem;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The properties a new bucket is created with: its canned access control ("none" sends no
    /// x-amz-acl header) and its location.
    /// </summary>
    public class DlgS3Properties : Form
    {
        S3Type mode;
        Label modeLabel = new Label();
        ComboBox cannedBox = new ComboBox { Name = "cannedBox", DropDownStyle = ComboBoxStyle.DropDownList };
        ComboBox locationBox = new ComboBox { Name = "locationBox" };

        public DlgS3Properties()
        {
            int y = 12;
            Text = "Bucket Properties";
            cannedBox.Items.AddRange(new object[] { "none", "private", "public-read", "public-read-write", "authenticated-read" });
            locationBox.Items.AddRange(new object[] { "US", "EU" });
            DlgLayout.Row(this, "Mode", modeLabel, ref y);
            DlgLayout.Row(this, "Access (canned ACL)", cannedBox, ref y);
            DlgLayout.Row(this, "Location", locationBox, ref y);
            DlgLayout.Buttons(this, y, "OK", true);
        }

        public S3Type Mode
        {
            get { return mode; }
            set { mode = value; modeLabel.Text = value.ToString(); }
        }

        public string Canned
        {
            // With nothing selected this returns "none" rather than null.
            get { return (string)cannedBox.SelectedItem ?? "none"; }
            set
            {
                // The list is drop-down only, so a value it lacks could not be selected; such a
                // value is appended as an extra entry first.
                if (!cannedBox.Items.Contains(value))
                    cannedBox.Items.Add(value);
                cannedBox.SelectedItem = value;
            }
        }

        public string LocationS3
        {
            // The box is editable, so the text may be a typed location other than US or EU.
            get { return locationBox.Text; }
            set { locationBox.Text = value; }
        }
    }
}
