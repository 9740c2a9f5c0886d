/*
 * Layout helpers shared by the dialogs built in code. Row places a label and a field and advances
 * a running y. Buttons is called last: it adds OK and Cancel and sizes the form around every
 * control added so far.
 */
using System.Drawing;
using System.Windows.Forms;

namespace S3Transfer.Forms
{
    /// <summary>
    /// Lays out the code-built dialogs: one labelled field a row, then OK (and Cancel) below.
    /// </summary>
    internal static class DlgLayout
    {
        public static T Row<T>(Form f, string label, T field, ref int y) where T : Control
        {
            // The label sits 3 pixels lower so it lines up with the field's text.
            f.Controls.Add(new Label { Text = label, Left = 8, Top = y + 3, Width = 140 });
            field.Left = 150;
            field.Top = y;
            field.Width = 300;
            f.Controls.Add(field);
            y += 28;
            // Returning the field lets a caller override what Row set, such as a wider width.
            return field;
        }

        public static Button Buttons(Form f, int y, string okText, bool cancel)
        {
            Button ok = new Button { Text = okText, Name = "okButton", Left = 150, Top = y + 8, DialogResult = DialogResult.OK };
            f.Controls.Add(ok);
            f.AcceptButton = ok;
            if (cancel)
            {
                Button c = new Button { Text = "Cancel", Name = "cancelButton", Left = 240, Top = y + 8, DialogResult = DialogResult.Cancel };
                f.Controls.Add(c);
                f.CancelButton = c;
            }
            // The height leaves 44 below y for the buttons. The width is measured from the
            // controls present now, which is why Buttons must come after every other control.
            f.ClientSize = new Size(Wide(f), y + 44);
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.MaximizeBox = false;
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.CenterParent;
            return ok;
        }

        static int Wide(Form f)
        {
            // The width is at least 460, or otherwise the rightmost control edge plus 10; e.g. a
            // list at 150 with width 640 gives 800.
            int w = 460;
            foreach (Control c in f.Controls)
                if (c.Right + 10 > w)
                    w = c.Right + 10;
            return w;
        }
    }
}
