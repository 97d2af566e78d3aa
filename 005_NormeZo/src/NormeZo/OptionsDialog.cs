/*
 * The settings controls are fields. Each time the form becomes visible, loadSettings copies
 * Settings.Default into them. OK copies them back, saves, pushes the sample rate and quick buttons
 * to Program and the main window, then hides the form. Cancel and the close box only hide it, and
 * since the next show reloads the saved values, unsaved edits are dropped without any undo code.
 * Customer data and logo are stored at once through Automail and DBManager.setLogo, outside OK and
 * Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NormeZo.Properties;

namespace NormeZo
{
    /// <summary>
    /// The user options: the settings the program reads that no other window writes. An MDI child
    /// created hidden by MainWindow and shown from the settings menu; OK saves the settings and
    /// applies the quick buttons and the sample rate, Cancel discards the changes.
    /// </summary>
    public class OptionsDialog : Form
    {
        private readonly CheckBox _autoCalibration = new CheckBox { Text = "Calibrate automatically when the board is connected" };
        private readonly CheckBox _showDegree = new CheckBox { Text = "Show angles in degrees" };
        private readonly CheckBox _showQuickButtons = new CheckBox { Text = "Show quick buttons" };
        private readonly CheckBox _showTraining = new CheckBox { Text = "Show the training module at start" };
        private readonly CheckBox _showStatistic = new CheckBox { Text = "Show the statistics module at start" };
        private readonly CheckBox _showInput = new CheckBox { Text = "Show the input data module at start" };
        private readonly CheckBox _noClientWarning = new CheckBox { Text = "Warn when no client is selected" };
        private readonly CheckBox _measurementType = new CheckBox { Text = "Show the measurement type as depicted in the script" };
        private readonly CheckBox _stableSampleRate = new CheckBox { Text = "Use a stable sample rate" };
        private readonly CheckBox _exportNewData = new CheckBox { Text = Resource.S_OptionsDialog_ExportNewClients };
        private readonly CheckBox _tumbleRisk2012 = new CheckBox { Text = "Fall risk: formula of 2012" };
        private readonly CheckBox _useCustomerData = new CheckBox { Text = "Print the customer data" };
        private readonly CheckBox _useLogo = new CheckBox { Text = "Print the customer logo" };
        /// <summary>
        /// These are the ranges of the number boxes; stored values outside them are clamped by
        /// inRange when loading.
        /// </summary>
        private readonly NumericUpDown _fps = new NumericUpDown { Minimum = 1, Maximum = 100 };
        private readonly NumericUpDown _upperTrack = new NumericUpDown { Minimum = 0, Maximum = 30 };
        private readonly NumericUpDown _lowerTrack = new NumericUpDown { Minimum = 0, Maximum = 30 };
        private readonly TextBox _deviceID = new TextBox { Width = 200 };

        public OptionsDialog()
        {
            Text = Resource.S_OptionsDialog_Text;
            Font = Program.StandardFont;
            AutoScroll = true;
            ClientSize = new Size(460, 600);

            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(8) };
            // The check boxes appear top to bottom in this order; AutoSize lets long texts keep
            // their full width in the top-down flow.
            foreach (CheckBox c in new[] { _autoCalibration, _showDegree, _showQuickButtons, _showTraining, _showStatistic, _showInput,
                _noClientWarning, _measurementType, _stableSampleRate, _exportNewData, _tumbleRisk2012, _useCustomerData, _useLogo })
            {
                c.AutoSize = true;
                panel.Controls.Add(c);
            }
            addRow(panel, "Training frame rate (frames/s)", _fps);
            addRow(panel, "Upper track of the paddle games", _upperTrack);
            addRow(panel, "Lower track of the paddle games", _lowerTrack);
            addRow(panel, "Board device ID", _deviceID);

            Button customerData = new Button { Text = "Customer data...", AutoSize = true };
            // Opens Automail in customer-data-only mode with no request code; it writes the
            // customer file itself, whether this dialog later ends with OK or Cancel.
            customerData.Click += (s, e) => new License.Automail("", true).ShowDialog();
            Button logo = new Button { Text = "Logo...", AutoSize = true };
            logo.Click += logo_Click;
            FlowLayoutPanel branding = new FlowLayoutPanel { AutoSize = true };
            branding.Controls.Add(customerData);
            branding.Controls.Add(logo);
            panel.Controls.Add(branding);

            Button ok = new Button { Text = "OK", AutoSize = true };
            ok.Click += ok_Click;
            Button cancel = new Button { Text = "Cancel", AutoSize = true };
            // Hiding without saving is the whole cancel: the edits stay in the controls only until
            // loadSettings runs on the next show.
            cancel.Click += (s, e) => Hide();
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            panel.Controls.Add(buttons);
            Controls.Add(panel);

            // Reloading on every show, rather than once in the constructor, is what discards
            // cancelled edits.
            VisibleChanged += (s, e) => { if (Visible) loadSettings(); };
            FormClosing += OptionsDialog_FormClosing;
        }

        /// <summary>
        /// Each labelled control gets its own small horizontal flow row inside the top-down panel,
        /// so the label and the control stay side by side.
        /// </summary>
        private static void addRow(FlowLayoutPanel panel, string label, Control c)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true };
            row.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            row.Controls.Add(c);
            panel.Controls.Add(row);
        }

        /// <summary>
        /// Clamps a stored setting into the box's range, since a Value outside Minimum..Maximum
        /// throws; for example, a stored rate of 0 loads as 1 and 250 as 100.
        /// </summary>
        private static decimal inRange(NumericUpDown n, int value) => Math.Max(n.Minimum, Math.Min(n.Maximum, value));

        private void loadSettings()
        {
            Settings s = Settings.Default;
            _autoCalibration.Checked = s.MW_DoAutomaticCalibration;
            _showDegree.Checked = s.MW_ShowDegree;
            _showQuickButtons.Checked = s.MW_ShowQuickButtons;
            _showTraining.Checked = s.MW_ShowTrainingsModuleAtStart;
            _showStatistic.Checked = s.MW_ShowStatisticModuleAtStart;
            _showInput.Checked = s.MW_ShowInputModuleAtStart;
            _noClientWarning.Checked = s.ShowNoClientWarning;
            _measurementType.Checked = s.ShowMeasurementTypeAsDepictedInScript;
            _stableSampleRate.Checked = s.UseStableSampleRate;
            _exportNewData.Checked = s.DoExportNewData;
            _tumbleRisk2012.Checked = s.MW_CG_TumbleRisk2012;
            _useCustomerData.Checked = s.useCustomerData;
            _useLogo.Checked = s.useLogo;
            _fps.Value = inRange(_fps, s.TM_UpdateRate_FPS);
            _upperTrack.Value = inRange(_upperTrack, s.TM_PG_UpperTrack);
            _lowerTrack.Value = inRange(_lowerTrack, s.TM_PG_LowerTrack);
            // The device ID is free text and is saved exactly as typed.
            _deviceID.Text = s.DMDeviceID;

            // The input data module, the customer data and the logo need the service subscription.
            bool subscription = Program.License.IsServiceSubscriptionLicenseValid;
            // Without a valid subscription these three boxes still show their stored values but
            // cannot be changed, so OK writes those values back unchanged.
            _showInput.Enabled = _useCustomerData.Enabled = _useLogo.Enabled = subscription;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // Settings.Default is the shared instance, so these assignments are visible to the
            // rest of the program at once, even before Save.
            Settings s = Settings.Default;
            s.MW_DoAutomaticCalibration = _autoCalibration.Checked;
            s.MW_ShowDegree = _showDegree.Checked;
            s.MW_ShowQuickButtons = _showQuickButtons.Checked;
            s.MW_ShowTrainingsModuleAtStart = _showTraining.Checked;
            s.MW_ShowStatisticModuleAtStart = _showStatistic.Checked;
            s.MW_ShowInputModuleAtStart = _showInput.Checked;
            s.ShowNoClientWarning = _noClientWarning.Checked;
            s.ShowMeasurementTypeAsDepictedInScript = _measurementType.Checked;
            s.UseStableSampleRate = _stableSampleRate.Checked;
            s.DoExportNewData = _exportNewData.Checked;
            s.MW_CG_TumbleRisk2012 = _tumbleRisk2012.Checked;
            s.useCustomerData = _useCustomerData.Checked;
            s.useLogo = _useLogo.Checked;
            s.TM_UpdateRate_FPS = (int)_fps.Value;
            s.TM_PG_UpperTrack = (int)_upperTrack.Value;
            s.TM_PG_LowerTrack = (int)_lowerTrack.Value;
            s.DMDeviceID = _deviceID.Text;
            // Save writes the user-scoped settings to disk; until then the new values live only in
            // memory.
            s.Save();

            // The device code reads the Program value; the board gets the new rate right away.
            Program.UseStableSampleRate = s.UseStableSampleRate;
            // There may be no board, in which case BalanceBoard is null and the call is skipped.
            Program.MainWnd.BalanceBoard?.SetDoUseStableSampleRate(s.UseStableSampleRate);
            Program.MainWnd.SetQuickButtons();
            Hide();
        }

        private void logo_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Images (*.png;*.jpg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            // Leaving the file dialog without OK keeps the current logo.
            if (dialog.ShowDialog() != DialogResult.OK)
                return;
            try
            {
                // The image is disposed right after setLogo returns, which also releases the file
                // that Image.FromFile keeps open; a file that is not a readable image ends in the
                // catch and its message is shown.
                using (Image img = Image.FromFile(dialog.FileName))
                    DBManager.setLogo(img);
            }
            catch (Exception err)
            {
                NotifyForm.Show(err.Message);
            }
        }

        // The dialog is reused, so closing it only hides it.
        private void OptionsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is turned into a hide; closes by the application or by
            // Windows shutdown still go through, so the program can exit.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
