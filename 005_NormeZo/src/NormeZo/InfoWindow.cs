/*
 * Builds a fixed, centred about box from Program's name, version and licence status string, with a
 * single OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeZo
{
    /// <summary>
    /// About box: program name, version and the licence state.
    /// </summary>
    public class InfoWindow : Form
    {
        public InfoWindow()
        {
            Text = Program.Resource.GetString("S_MainWindow_ButtonInfo", Program.Culture);
            Font = Program.StandardFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 220);

            Label info = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(12),
                Text = Program.AppName + Environment.NewLine
                    + "Version " + Program.Version + Environment.NewLine + Environment.NewLine
                    + Program.License.StatusString
            };
            // The one OK button is both AcceptButton and CancelButton, so Enter and Escape close
            // the box the same way a click does.
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // The explicit Close also works when the box is shown modelessly, where the button's
            // DialogResult alone would not close it.
            ok.Click += (s, e) => Close();
            Controls.Add(info);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
