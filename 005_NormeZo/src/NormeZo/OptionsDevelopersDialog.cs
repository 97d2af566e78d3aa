/*
 * Values come in through the constructor and go out through four read-only properties over the
 * controls; the dialog stores nothing itself.
 */
using System;
using System.Windows.Forms;

namespace NormeZo
{
    /// <summary>
    /// Developer options of the board: length of the depth-pass filter, mirroring of the axes and
    /// the colouring speed of the density graph. MainWindow reads the properties after OK.
    /// </summary>
    public class OptionsDevelopersDialog : Form
    {
        /// <summary>
        /// Field initializers set Minimum and Maximum before the constructor assigns Value, and the
        /// clamping below relies on that order.
        /// </summary>
        private readonly NumericUpDown _bufferLength = new NumericUpDown { Minimum = 1, Maximum = 1000 };
        private readonly CheckBox _mirrorX = new CheckBox { Text = "Mirror X axis", AutoSize = true };
        private readonly CheckBox _mirrorY = new CheckBox { Text = "Mirror Y axis", AutoSize = true };
        private readonly NumericUpDown _colouringSpeed = new NumericUpDown { Minimum = 0, Maximum = 10000 };

        /// <summary>
        /// The properties read the controls live, so after Cancel they still return whatever was
        /// edited; only the DialogResult tells the caller whether to use them.
        /// </summary>
        public int BufferLength => (int)_bufferLength.Value;
        public bool MirrorXAxis => _mirrorX.Checked;
        public bool MirrorYAxis => _mirrorY.Checked;
        public int DensityColouringSpeed => (int)_colouringSpeed.Value;

        public OptionsDevelopersDialog(int bufferLength, bool mirrorX, bool mirrorY, int densityColouringSpeed)
        {
            // NumericUpDown throws ArgumentOutOfRangeException for a Value outside its range, so
            // the incoming value is clamped first: a length of 0 shows as 1, and 5000 as 1000.
            _bufferLength.Value = Math.Max(_bufferLength.Minimum, Math.Min(_bufferLength.Maximum, bufferLength));
            _mirrorX.Checked = mirrorX;
            _mirrorY.Checked = mirrorY;
            _colouringSpeed.Value = Math.Max(_colouringSpeed.Minimum, Math.Min(_colouringSpeed.Maximum, densityColouringSpeed));

            Text = "Optionen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            table.Controls.Add(new Label { Text = "Filter buffer length", AutoSize = true }, 0, 0);
            table.Controls.Add(_bufferLength, 1, 0);
            table.Controls.Add(_mirrorX, 1, 1);
            table.Controls.Add(_mirrorY, 1, 2);
            table.Controls.Add(new Label { Text = "Density colouring speed", AutoSize = true }, 0, 3);
            table.Controls.Add(_colouringSpeed, 1, 3);
            // The buttons' DialogResult closes a modal dialog with OK or Cancel without click
            // handlers; AcceptButton and CancelButton map Enter and Escape to them.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok, 0, 4);
            table.Controls.Add(cancel, 1, 4);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
