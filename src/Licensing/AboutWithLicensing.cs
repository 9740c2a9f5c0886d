/*
 * Builds the About box: a form titled from the licensing object, with a version row read from the
 * executing assembly and seven licence rows. The caller fills those seven rows after construction
 * through the matching string properties.
 */
using System.Reflection;
using System.Windows.Forms;

using S3Transfer.Forms;

namespace Licensing
{
    /// <summary>
    /// The About box: the program's version and the licence details the main window hands it.
    /// </summary>
    public class AboutWithLicensing : Form
    {
        Label installationCode, userInput, registeredDate, status, expiryDate, trialRemainingDays, trialTotalDays;

        public AboutWithLicensing(ActiveLock3_5NET._IActiveLock activeLock)
        {
            Text = "About";
            // Without a licensing object the title stays plain "About"; with one, it adds the
            // software's name and version.
            if (activeLock != null)
                Text = "About " + activeLock.SoftwareName + " " + activeLock.SoftwareVersion;
            // y starts at 10 and is passed by reference through every DlgLayout.Row call; its
            // final value goes to DlgLayout.Buttons.
            int y = 10;
            // The version label is not kept in a field, so only the seven licence rows can be
            // changed later.
            DlgLayout.Row(this, "Version", new Label(), ref y).Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            status = DlgLayout.Row(this, "Licence status", new Label(), ref y);
            userInput = DlgLayout.Row(this, "Registered user", new Label(), ref y);
            registeredDate = DlgLayout.Row(this, "Registered on", new Label(), ref y);
            expiryDate = DlgLayout.Row(this, "Expires on", new Label(), ref y);
            installationCode = DlgLayout.Row(this, "Installation code", new Label(), ref y);
            trialRemainingDays = DlgLayout.Row(this, "Trial days left", new Label(), ref y);
            trialTotalDays = DlgLayout.Row(this, "Trial length (days)", new Label(), ref y);
            DlgLayout.Buttons(this, y, "OK", false);
        }

        /// <summary>
        /// Each property passes straight through to its label's Text, so the form stores nothing
        /// apart from the labels.
        /// </summary>
        public string InstallationCode { get { return installationCode.Text; } set { installationCode.Text = value; } }
        public string UserInput { get { return userInput.Text; } set { userInput.Text = value; } }
        public string RegisteredDate { get { return registeredDate.Text; } set { registeredDate.Text = value; } }
        public string Status { get { return status.Text; } set { status.Text = value; } }
        public string ExpiryDate { get { return expiryDate.Text; } set { expiryDate.Text = value; } }
        public string TrialRemainingDays { get { return trialRemainingDays.Text; } set { trialRemainingDays.Text = value; } }
        public string TrialTotalDays { get { return trialTotalDays.Text; } set { trialTotalDays.Text = value; } }
    }
}
