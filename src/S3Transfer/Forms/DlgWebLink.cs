/*
 * Shows a key's path, a choice of expiry in minutes or at a date and time, an https switch and a
 * read-only link box. MakeLink runs when the form loads and again on Make Link. It builds a
 * QueryStringAuthGenerator from the stored credentials, sets ExpiresIn in milliseconds from
 * whichever expiry is chosen, and writes the signed address into the link box. Bucket, Key and the
 * expiry should therefore be set before showing, and later edits appear only after Make Link. Open
 * hands the link text to Process.Start and ignores any failure.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Makes the signed web address of a key, good for some minutes or until a date and time, and
    /// shows it for copying or opening in the browser.
    /// </summary>
    public class DlgWebLink : Form
    {
        string bucket;
        string key;
        Label keyLabel = new Label();
        RadioButton minutesRadio = new RadioButton { Name = "minutesRadio", Text = "Expires in minutes", Checked = true };
        NumericUpDown minutesBox = new NumericUpDown { Name = "minutesBox", Minimum = 1, Maximum = 5256000 };
        RadioButton dateRadio = new RadioButton { Name = "dateRadio", Text = "Expires at date and time" };
        DateTimePicker dateBox = new DateTimePicker { Name = "dateBox", Format = DateTimePickerFormat.Short };
        DateTimePicker timeBox = new DateTimePicker { Name = "timeBox", Format = DateTimePickerFormat.Time, ShowUpDown = true };
        CheckBox sslBox = new CheckBox { Name = "sslBox", Text = "https" };
        TextBox linkBox = new TextBox { Name = "linkBox", ReadOnly = true };

        public DlgWebLink()
        {
            int y = 12;
            Text = "Web Link";
            DlgLayout.Row(this, "Key", keyLabel, ref y);
            DlgLayout.Row(this, "", minutesRadio, ref y);
            DlgLayout.Row(this, "Minutes", minutesBox, ref y);
            DlgLayout.Row(this, "", dateRadio, ref y);
            DlgLayout.Row(this, "Date", dateBox, ref y);
            DlgLayout.Row(this, "Time", timeBox, ref y);
            DlgLayout.Row(this, "Secure", sslBox, ref y);
            DlgLayout.Row(this, "Link", linkBox, ref y);
            Button make = new Button { Name = "makeButton", Text = "Make Link", Left = 150, Top = y, Width = 90 };
            Button open = new Button { Name = "openButton", Text = "Open", Left = 250, Top = y, Width = 90 };
            make.Click += delegate { MakeLink(); };
            open.Click += delegate { try { Process.Start(linkBox.Text); } catch { } };
            Controls.Add(make);
            Controls.Add(open);
            DlgLayout.Buttons(this, y + 28, "Close", false);
            Load += delegate { MakeLink(); };
        }

        /// <summary>
        /// Signs the GET of the key with the stored credentials.
        /// </summary>
        void MakeLink()
        {
            com.amazon.s3.QueryStringAuthGenerator gen = new com.amazon.s3.QueryStringAuthGenerator(
                OptionsSpace.Options.AwsAccessKeyId, OptionsSpace.Options.AwsSecretAccessKey, UseSSL);
            if (DateOverMinutes)
                gen.ExpiresIn = (long)(ExpiresDate.Date + ExpiresTime.TimeOfDay - DateTime.Now).TotalMilliseconds;
            else
                gen.ExpiresIn = TimeUpDown * 60000L;
            linkBox.Text = gen.get(bucket, key, null);
        }

        /// <summary>
        /// DateTimePicker.Value rejects values outside the picker's range, so such values, for
        /// example DateTime.MinValue, are replaced by now.
        /// </summary>
        static DateTime Pickable(DateTime value)
        {
            return (value < DateTimePicker.MinimumDateTime || value > DateTimePicker.MaximumDateTime) ? DateTime.Now : value;
        }

        /// <summary>
        /// Both setters rebuild the label from both fields, so either can be set first; a null part
        /// shows as empty.
        /// </summary>
        public string Bucket { get { return bucket; } set { bucket = value; keyLabel.Text = "/" + bucket + "/" + key; } }
        public string Key { get { return key; } set { key = value; keyLabel.Text = "/" + bucket + "/" + key; } }
        public DateTime ExpiresDate { get { return dateBox.Value; } set { dateBox.Value = Pickable(value); } }
        public DateTime ExpiresTime { get { return timeBox.Value; } set { timeBox.Value = Pickable(value); } }
        public bool DateOverMinutes { get { return dateRadio.Checked; } set { dateRadio.Checked = value; minutesRadio.Checked = !value; } }
        /// <summary>
        /// Values under 1 are raised to 1 so they stay within the box's minimum.
        /// </summary>
        public int TimeUpDown { get { return (int)minutesBox.Value; } set { minutesBox.Value = Math.Max(value, 1); } }
        public bool UseSSL { get { return sslBox.Checked; } set { sslBox.Checked = value; } }
    }
}
