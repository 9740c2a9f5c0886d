using System.Diagnostics;
using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Tells of a newer version: the version read, the one running, and the lines that follow the
    /// four version numbers in the version list; a line that is a web address opens in the browser.
    /// </summary>
    public class LinkForm : Form
    {
        public LinkForm(int[] newVersion, int[] currentVersion, string[] versionText)
        {
            Text = "New Version";
            Controls.Add(new Label
            {
                Left = 8, Top = 8, Width = 440, Height = 40,
                Text = "Version " + string.Join(".", newVersion) + " is available. This is version " + string.Join(".", currentVersion) + "."
            });
            int y = 52;
            for (int i = 4; i < versionText.Length; i++)
            {
                string line = versionText[i].Trim();
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("http://") || line.StartsWith("https://"))
                {
                    LinkLabel link = new LinkLabel { Text = line, Left = 8, Top = y, Width = 440 };
                    link.LinkClicked += delegate { try { Process.Start(line); } catch { } };
                    Controls.Add(link);
                }
                else
                    Controls.Add(new Label { Text = line, Left = 8, Top = y, Width = 440 });
                y += 24;
            }
            DlgLayout.Buttons(this, y, "OK", false);
        }
    }
}
