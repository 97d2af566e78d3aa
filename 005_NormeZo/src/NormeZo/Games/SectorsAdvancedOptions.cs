/*
 * Provides a WinForms options panel for a sectors game, built on the shared advanced options. It
 * sets which of three rings are active, a center circle size with an on/off toggle, a jump-counter
 * choice, a collided target time and points feedback. Difficulty presets chosen in the base combo
 * box set the circle size and the rings, and any manual edit that departs from the active preset
 * switches the combo to INDIVIDUAL. optionsReferDatabaseInformation registers controls under keys
 * that saveOptions writes as XML child elements, so it must run before saving. The visualization
 * scale is kept in application settings, shown on a 0..60 trackbar, saved on every scroll and
 * refreshed through a training-module event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NormeZo.Games
{
	public class SectorsAdvancedOptions : GameMetaAdvancedOptions
	{
		#region global Controls

		private IContainer components = null;
		private GroupBox _sectorsGameOptions;
		private Label circleSizeLabel;

		public CheckBox _centerCheckBox;
		public NumericUpDown _circleSize;
		public CheckBox _ring3Check;
		public CheckBox _ring2Check;
		public CheckBox _ring1Check;
		/// <summary>
		/// Index 0 holds a resource text entry and indexes 1 to 5 hold the strings "1" to "5", so
		/// an index equals the count it shows; saveOptions stores the index, not the text.
		/// </summary>
		public ComboBox _ringJumpCounter;
		private Label _SectorsUntilCenter;
		private Label _labelTargetTimeCollidedUnit;
		private NumericUpDown _numericUpDownTargetTimeCollided;
		private Label _labelTargetTimeCollided;
		public CheckBox _checkBoxPointsFeedback;
		private GroupBox groupBox1;
		/// <summary>
		/// Read-only mirror of the scale rounded to one decimal; saveOptions writes this text, not
		/// the trackbar position.
		/// </summary>
		private TextBox _VisualizationScaleFactorTextBox;
		private TrackBar _VisualizationScaleFactorTrackBar;

		#endregion global Controls

		#region CONSTRUCTOR

		public SectorsAdvancedOptions()
		{

			InitializeComponent();

			_ringJumpCounter.Items.Add(Resource.S_SectorsAdvancedOptions_ringJumpCounter);
			_ringJumpCounter.Items.Add("1");
			_ringJumpCounter.Items.Add("2");
			_ringJumpCounter.Items.Add("3");
			_ringJumpCounter.Items.Add("4");
			_ringJumpCounter.Items.Add("5");
			_sectorsGameOptions.Text = Resource.S_SectorsAdvancedOptions_01;

			groupBox1.Text = Resource.S_AdvancedOptions_01;
			// Runs before Load attaches difficultyChangedHandler, so difficulty values set during
			// construction apply no ring or circle preset.
			loadDefaultSettings(this);

			_VisualizationScaleFactorTrackBar.Value = FloatSacleToTracbarValue(Properties.Settings.Default.VisualizationScaleFactor);
			_VisualizationScaleFactorTextBox.Text = "" + (float)Math.Round(Properties.Settings.Default.VisualizationScaleFactor, 1);
			// Both scale controls stay visible but can only be changed while the subscription
			// license is valid.
			_VisualizationScaleFactorTrackBar.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
			_VisualizationScaleFactorTextBox.Enabled = Program.License.IsServiceSubscriptionLicenseValid;

			// Damit die tatsächliche Einstellung angezeigt wird.
			// Z.B. wenn man die globalen Einstellungen ändert und danach die spezielle GoTo_Advanced_Options-Form wieder öffnet.
			Program.MainWnd.TrainingsModule.scaleFaktorUpdate += () => {
				_VisualizationScaleFactorTrackBar.Value = FloatSacleToTracbarValue(Properties.Settings.Default.VisualizationScaleFactor);
				_VisualizationScaleFactorTextBox.Text = "" + (float)Math.Round(Properties.Settings.Default.VisualizationScaleFactor, 1);
			};
		}

		#endregion CONSTRUCTOR

		#region XML File MANAGEMENT

		#region GETTERS

		public bool getCenterCheck()
		{
			return _centerCheckBox.Checked;
		}
		public bool getPointsFeedbackCheck()
		{
			return _checkBoxPointsFeedback.Checked;
		}

		public int getCircleSize()
		{

			// The designer limits the value to 1..4, so the decimal-to-int cast never truncates.
			return (int)_circleSize.Value;
		}

		public bool[] activatedRings()
		{
			// Order is inner, middle, outer, matching _ring1Check to _ring3Check.
			return new bool[3] { _ring1Check.Checked, _ring2Check.Checked, _ring3Check.Checked };
		}

		#endregion GETTERS

		#endregion XML File MANAGEMENT

		private void _circleSize_ValueChanged(object sender, EventArgs e)
		{
			// Preset circle sizes are EASY 4, MEDIUM 2 and HARD 1; any other value marks the
			// settings as INDIVIDUAL, and INDIVIDUAL itself falls through unchanged.
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case (int)Games.Difficulty.EASY:
					if (_circleSize.Value != 4)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.MEDIUM:
					if (_circleSize.Value != 2)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.HARD:
					if (_circleSize.Value != 1)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
			}
		}

		private void circleSizeLabel_Click(object sender, EventArgs e)
		{

		}

		private void _centerCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The circle size can only be edited while the center option is on; when it is off,
			// the last value stays and is still saved.
			if (_centerCheckBox.Checked)
			{
				_circleSize.Enabled = true;
			}
			else
			{
				_circleSize.Enabled = false;
			}
		}

		private void SectorsAdvancedOptions_Load(object sender, EventArgs e)
		{
			// Attached here rather than in the constructor, so preset handling only starts once
			// the control is loaded.
			_comboBoxDifficulty.SelectedIndexChanged += difficultyChangedHandler;
			circleSizeLabel.Text = Resource.S_SectorsAdvancedOptions_Circlesize;
			_centerCheckBox.Text = Resource.S_SectorsAdvancedOptions_Balance_Center;
			_checkBoxPointsFeedback.Text = Resource.S_SectorsAdvancedOptions_VisualFeedback;
			// Points feedback can be toggled only with a full license; otherwise the checked state
			// from the defaults stays in effect.
			_checkBoxPointsFeedback.Enabled = Program.License.IsFullLicense;
			_ring1Check.Text = Resource.S_SectorsAdvancedOptions_innerRing;
			_ring2Check.Text = Resource.S_SectorsAdvancedOptions_middleRing;
			_ring3Check.Text = Resource.S_SectorsAdvancedOptions_outerRing;
			_SectorsUntilCenter.Text = Resource.S_SectorsAdvancedOptions_NumberSectorsTilCenter;
			_labelTargetTimeCollided.Text = Resource.S_GoToAdvancedOptions_labelTargetTimeCollided_Text;
			_labelTargetTimeCollidedUnit.Text = Resource.S_GoToAdvancedOptions_TargetTimeCollidedUnit;
		}

		public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
		{
			base.loadDefaultSettings(AdvancedOptions);
			((SectorsAdvancedOptions)AdvancedOptions)._ringJumpCounter.SelectedIndex = 1;
			((SectorsAdvancedOptions)AdvancedOptions)._checkBoxPointsFeedback.Checked = true;
			((SectorsAdvancedOptions)AdvancedOptions)._centerCheckBox.Checked = true;
		}

		public override void optionsReferDatabaseInformation()
		{
			// The keys become XML element names in saveOptions, so they must stay valid XML names,
			// and a duplicate key makes Add throw.
			_optionsControls = new Dictionary<string, Control>();
			_optionsControls.Add("innerRing", _ring1Check);
			_optionsControls.Add("middleRing", _ring2Check);
			_optionsControls.Add("outerRing", _ring3Check);
			_optionsControls.Add("CenterCircleSize", _circleSize);
			_optionsControls.Add("BalanceCenter", _centerCheckBox);
			_optionsControls.Add("PointsFeedback", _checkBoxPointsFeedback);
			_optionsControls.Add("JumpCounter", _ringJumpCounter);
			_optionsControls.Add("TargetTimeCollided", _numericUpDownTargetTimeCollided);
			_optionsControls.Add("VisualizationScaleFactor", _VisualizationScaleFactorTextBox);
			optionsReferDatabaseInformation(this);
		}

		/// <summary>
		/// Returns an XElement containing options, which should be saved
		/// </summary>
		/// <param name="shortName"></param>
		/// <returns></returns>
		public override System.Xml.Linq.XElement saveOptions(string shortName)
		{
			System.Xml.Linq.XElement saveXml = new System.Xml.Linq.XElement(shortName);
			// Matching uses exact GetType equality, so a control whose type derives from one of
			// these types is skipped silently. A NumericUpDown value is truncated to int, for
			// example 1500.7 is saved as 1500.
			foreach (KeyValuePair<string, Control> entry in _optionsControls)
			{
				if (entry.Value.GetType() == typeof(NumericUpDown))
				{
					saveXml.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(entry.Key, (int)((NumericUpDown)entry.Value).Value)));
				}
				else if (entry.Value.GetType() == typeof(System.Windows.Forms.TrackBar))
				{
					saveXml.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(entry.Key, ((TrackBar)entry.Value).Value)));
				}
				else if (entry.Value.GetType() == typeof(CheckBox))
				{
					saveXml.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(entry.Key, ((CheckBox)entry.Value).Checked)));
				}
				else if (entry.Value.GetType() == typeof(ComboBox))
				{
					saveXml.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(entry.Key, ((ComboBox)entry.Value).SelectedIndex)));
				}
				else if (entry.Value.GetType() == typeof(TextBox))
				{
					saveXml.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(entry.Key, ((TextBox)entry.Value).Text)));
				}
			}
			return saveXml;
		}

		private void difficultyChangedHandler(object sender, EventArgs e)
		{
			// Each preset sets the circle size first and then the rings. Because the inner ring is
			// checked before the others are cleared, the at-least-one-ring guards in the ring
			// handlers never have to re-check a ring. The values match the checks in the
			// ValueChanged and CheckedChanged handlers, so a preset never flips the difficulty to
			// INDIVIDUAL.
			switch (Difficulty)
			{
				case (int)Games.Difficulty.EASY:

					_circleSize.Value = 4;
					_ring1Check.Checked = true;
					_ring2Check.Checked = false;
					_ring3Check.Checked = false;

					break;
				case (int)Games.Difficulty.MEDIUM:

					_circleSize.Value = 2;
					_ring1Check.Checked = true;
					_ring2Check.Checked = true;
					_ring3Check.Checked = false;

					break;
				case (int)Games.Difficulty.HARD:

					_circleSize.Value = 1;
					_ring1Check.Checked = true;
					_ring2Check.Checked = true;
					_ring3Check.Checked = true;

					break;
			}
		}

		private void _ring1check_CheckedChanged(object sender, EventArgs e)
		{
			// Every preset includes the inner ring, so unchecking it under any preset leaves that
			// preset.
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case (int)Games.Difficulty.EASY:
					if (!_ring1Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.MEDIUM:
					if (!_ring1Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.HARD:
					if (!_ring1Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
			}
			// At least one ring must stay active: if the other two are off, the inner ring is
			// checked again, and the handler re-enters once with Checked true. This runs after the
			// difficulty check.
			if (!_ring2Check.Checked && !_ring3Check.Checked)
			{
				_ring1Check.Checked = true;
			}
		}

		private void _ring2check_CheckedChanged(object sender, EventArgs e)
		{
			// The middle ring belongs to MEDIUM and HARD only, so under EASY checking it leaves
			// the preset, while under MEDIUM or HARD unchecking it does.
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case (int)Games.Difficulty.EASY:
					if (_ring2Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.MEDIUM:
					if (!_ring2Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.HARD:
					if (!_ring2Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
			}
			if (!_ring1Check.Checked && !_ring3Check.Checked)
			{
				_ring2Check.Checked = true;
			}
		}

		private void _ring3check_CheckedChanged(object sender, EventArgs e)
		{
			// The outer ring belongs to HARD only, so checking it under EASY or MEDIUM, or
			// unchecking it under HARD, switches to INDIVIDUAL.
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case (int)Games.Difficulty.EASY:
					if (_ring3Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.MEDIUM:
					if (_ring3Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
				case (int)Games.Difficulty.HARD:
					if (!_ring3Check.Checked)
					{
						_comboBoxDifficulty.SelectedIndex = (int)Games.Difficulty.INDIVIDUAL;
					}
					break;
			}
			if (!_ring2Check.Checked && !_ring1Check.Checked)
			{
				_ring3Check.Checked = true;
			}
		}

		public int TargetTimeCollided
		{
			get { return (int)_numericUpDownTargetTimeCollided.Value; }
			// The designer range is 0..2000 in steps of 100; a value outside the range makes the
			// NumericUpDown setter throw ArgumentOutOfRangeException.
			set { _numericUpDownTargetTimeCollided.Value = value; }
		}

		private void _VisualizationScaleFactorTrackBar_Scroll(object sender, EventArgs e)
		{
			// The full-precision scale is stored while the box shows one decimal. Each change is
			// written to disk at once, so every tick of a drag saves the settings.
			float scale = tracbarValueToFloatSacle(_VisualizationScaleFactorTrackBar.Value);
			_VisualizationScaleFactorTextBox.Text = "" + (float)Math.Round(scale, 1);

			Properties.Settings.Default.VisualizationScaleFactor = scale;
			Properties.Settings.Default.Save();
		}

		public static int FloatSacleToTracbarValue(float scale)
		{
			// Inverse of tracbarValueToFloatSacle, truncated toward zero. For example, scale 1.75
			// gives 1.25 / 2.5 * 60 = 30 and scale 3 gives 60. A scale outside 0.5..3 maps outside
			// the trackbar's 0..60 range, which its Value setter rejects.
			return (int)((scale - 0.5f) / 2.5f * 60f);
		}

		public static float tracbarValueToFloatSacle(int value)
		{
			// Bei 60 wird ein skalierungsfaktor von 3 zurückgegeben.
			return (0.5f + 2.5f * value / 60f); // 0.50 -> 3 in 60 Schritten
		}

		#region global Controls

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer component container only on an explicit dispose, then lets the
			// base class release its own controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this._sectorsGameOptions = new System.Windows.Forms.GroupBox();
            this._checkBoxPointsFeedback = new System.Windows.Forms.CheckBox();
            this._labelTargetTimeCollidedUnit = new System.Windows.Forms.Label();
            this._numericUpDownTargetTimeCollided = new System.Windows.Forms.NumericUpDown();
            this._labelTargetTimeCollided = new System.Windows.Forms.Label();
            this._SectorsUntilCenter = new System.Windows.Forms.Label();
            this._ringJumpCounter = new System.Windows.Forms.ComboBox();
            this._ring3Check = new System.Windows.Forms.CheckBox();
            this._ring2Check = new System.Windows.Forms.CheckBox();
            this._ring1Check = new System.Windows.Forms.CheckBox();
            this.circleSizeLabel = new System.Windows.Forms.Label();
            this._circleSize = new System.Windows.Forms.NumericUpDown();
            this._centerCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._VisualizationScaleFactorTextBox = new System.Windows.Forms.TextBox();
            this._VisualizationScaleFactorTrackBar = new System.Windows.Forms.TrackBar();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).BeginInit();
            this._sectorsGameOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownTargetTimeCollided)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._circleSize)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._VisualizationScaleFactorTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.Margin = new System.Windows.Forms.Padding(5);
            this.PointCheckBox.Size = new System.Drawing.Size(60, 17);
            this.PointCheckBox.Text = "Punkte";
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Margin = new System.Windows.Forms.Padding(5);
            this.TimeCheckBox.Size = new System.Drawing.Size(44, 17);
            this.TimeCheckBox.Text = "Zeit";
            // 
            // General
            // 
            this.General.BackColor = System.Drawing.SystemColors.Control;
            this.General.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.General.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.General.Size = new System.Drawing.Size(307, 112);
            this.General.Text = "Siegbedingungen";
            // 
            // TimeHoursEdit
            // 
            this.TimeHoursEdit.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            // 
            // TimeMinutesEdit
            // 
            this.TimeMinutesEdit.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            // 
            // TimeSecondsEdit
            // 
            this.TimeSecondsEdit.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            // 
            // PointEdit
            // 
            this.PointEdit.Location = new System.Drawing.Point(63, 23);
            this.PointEdit.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.PointEdit.Size = new System.Drawing.Size(85, 20);
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Location = new System.Drawing.Point(20, 222);
            this.DifficultyLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.DifficultyLabel.Size = new System.Drawing.Size(70, 13);
            this.DifficultyLabel.Text = "Schwierigkeit";

            this._comboBoxDifficulty.Location = new System.Drawing.Point(16, 241);
            // 
            // soundCheck
            // 
            this.soundCheck.Margin = new System.Windows.Forms.Padding(5);
            this.soundCheck.Size = new System.Drawing.Size(63, 17);
            this.soundCheck.Text = "Sound?";
            // 
            // _sectorsGameOptions
            // 
            this._sectorsGameOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this._sectorsGameOptions.Controls.Add(this._checkBoxPointsFeedback);
            this._sectorsGameOptions.Controls.Add(this._labelTargetTimeCollidedUnit);
            this._sectorsGameOptions.Controls.Add(this._numericUpDownTargetTimeCollided);
            this._sectorsGameOptions.Controls.Add(this._labelTargetTimeCollided);
            this._sectorsGameOptions.Controls.Add(this._SectorsUntilCenter);
            this._sectorsGameOptions.Controls.Add(this._ringJumpCounter);
            this._sectorsGameOptions.Controls.Add(this._ring3Check);
            this._sectorsGameOptions.Controls.Add(this._ring2Check);
            this._sectorsGameOptions.Controls.Add(this._ring1Check);
            this._sectorsGameOptions.Controls.Add(this.circleSizeLabel);
            this._sectorsGameOptions.Controls.Add(this._circleSize);
            this._sectorsGameOptions.Controls.Add(this._centerCheckBox);
            this._sectorsGameOptions.Location = new System.Drawing.Point(11, 359);
            this._sectorsGameOptions.Margin = new System.Windows.Forms.Padding(4);
            this._sectorsGameOptions.Name = "_sectorsGameOptions";
            this._sectorsGameOptions.Padding = new System.Windows.Forms.Padding(4);
            this._sectorsGameOptions.Size = new System.Drawing.Size(392, 212);
            this._sectorsGameOptions.TabIndex = 10;
            this._sectorsGameOptions.TabStop = false;
            this._sectorsGameOptions.Text = "Bereiche treffen Optionen";
            // 
            // _checkBoxPointsFeedback
            // 
            this._checkBoxPointsFeedback.AutoSize = true;
            this._checkBoxPointsFeedback.Checked = true;
            this._checkBoxPointsFeedback.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkBoxPointsFeedback.Location = new System.Drawing.Point(8, 176);
            this._checkBoxPointsFeedback.Name = "_checkBoxPointsFeedback";
            this._checkBoxPointsFeedback.Size = new System.Drawing.Size(117, 17);
            this._checkBoxPointsFeedback.TabIndex = 14;
            this._checkBoxPointsFeedback.Text = "visuelles Feedback";
            this._checkBoxPointsFeedback.UseVisualStyleBackColor = true;
            // 
            // _labelTargetTimeCollidedUnit
            // 
            this._labelTargetTimeCollidedUnit.AutoSize = true;
            this._labelTargetTimeCollidedUnit.Location = new System.Drawing.Point(307, 139);
            this._labelTargetTimeCollidedUnit.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelTargetTimeCollidedUnit.Name = "_labelTargetTimeCollidedUnit";
            this._labelTargetTimeCollidedUnit.Size = new System.Drawing.Size(49, 13);
            this._labelTargetTimeCollidedUnit.TabIndex = 13;
            this._labelTargetTimeCollidedUnit.Text = "TimeUnit";
            // 
            // _numericUpDownTargetTimeCollided
            // 
            this._numericUpDownTargetTimeCollided.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._numericUpDownTargetTimeCollided.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._numericUpDownTargetTimeCollided.Location = new System.Drawing.Point(140, 137);
            this._numericUpDownTargetTimeCollided.Margin = new System.Windows.Forms.Padding(4);
            this._numericUpDownTargetTimeCollided.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this._numericUpDownTargetTimeCollided.Name = "_numericUpDownTargetTimeCollided";
            this._numericUpDownTargetTimeCollided.Size = new System.Drawing.Size(157, 20);
            this._numericUpDownTargetTimeCollided.TabIndex = 12;
            // 
            // _labelTargetTimeCollided
            // 
            this._labelTargetTimeCollided.AutoSize = true;
            this._labelTargetTimeCollided.Location = new System.Drawing.Point(4, 139);
            this._labelTargetTimeCollided.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelTargetTimeCollided.Name = "_labelTargetTimeCollided";
            this._labelTargetTimeCollided.Size = new System.Drawing.Size(98, 13);
            this._labelTargetTimeCollided.TabIndex = 11;
            this._labelTargetTimeCollided.Text = "TargetTimeCollided";
            // 
            // _SectorsUntilCenter
            // 
            this._SectorsUntilCenter.AutoSize = true;
            this._SectorsUntilCenter.Location = new System.Drawing.Point(149, 64);
            this._SectorsUntilCenter.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._SectorsUntilCenter.Name = "_SectorsUntilCenter";
            this._SectorsUntilCenter.Size = new System.Drawing.Size(95, 13);
            this._SectorsUntilCenter.TabIndex = 5;
            this._SectorsUntilCenter.Text = "SectorsUntilCenter";
            // 
            // _ringJumpCounter
            // 
            this._ringJumpCounter.FormattingEnabled = true;
            this._ringJumpCounter.Location = new System.Drawing.Point(319, 60);
            this._ringJumpCounter.Margin = new System.Windows.Forms.Padding(4);
            this._ringJumpCounter.Name = "_ringJumpCounter";
            this._ringJumpCounter.Size = new System.Drawing.Size(65, 21);
            this._ringJumpCounter.TabIndex = 4;
            // 
            // _ring3Check
            // 
            this._ring3Check.AutoSize = true;
            this._ring3Check.Location = new System.Drawing.Point(275, 99);
            this._ring3Check.Margin = new System.Windows.Forms.Padding(4);
            this._ring3Check.Name = "_ring3Check";
            this._ring3Check.Size = new System.Drawing.Size(75, 17);
            this._ring3Check.TabIndex = 3;
            this._ring3Check.Text = "outer Ring";
            this._ring3Check.UseVisualStyleBackColor = true;
            this._ring3Check.CheckedChanged += new System.EventHandler(this._ring3check_CheckedChanged);
            // 
            // _ring2Check
            // 
            this._ring2Check.AutoSize = true;
            this._ring2Check.Location = new System.Drawing.Point(143, 99);
            this._ring2Check.Margin = new System.Windows.Forms.Padding(4);
            this._ring2Check.Name = "_ring2Check";
            this._ring2Check.Size = new System.Drawing.Size(81, 17);
            this._ring2Check.TabIndex = 3;
            this._ring2Check.Text = "middle Ring";
            this._ring2Check.UseVisualStyleBackColor = true;
            this._ring2Check.CheckedChanged += new System.EventHandler(this._ring2check_CheckedChanged);
            // 
            // _ring1Check
            // 
            this._ring1Check.AutoSize = true;
            this._ring1Check.Checked = true;
            this._ring1Check.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ring1Check.Location = new System.Drawing.Point(8, 99);
            this._ring1Check.Margin = new System.Windows.Forms.Padding(4);
            this._ring1Check.Name = "_ring1Check";
            this._ring1Check.Size = new System.Drawing.Size(74, 17);
            this._ring1Check.TabIndex = 3;
            this._ring1Check.Text = "inner Ring";
            this._ring1Check.UseVisualStyleBackColor = true;
            this._ring1Check.CheckedChanged += new System.EventHandler(this._ring1check_CheckedChanged);
            // 
            // circleSizeLabel
            // 
            this.circleSizeLabel.AutoSize = true;
            this.circleSizeLabel.Location = new System.Drawing.Point(8, 64);
            this.circleSizeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.circleSizeLabel.Name = "circleSizeLabel";
            this.circleSizeLabel.Size = new System.Drawing.Size(53, 13);
            this.circleSizeLabel.TabIndex = 2;
            this.circleSizeLabel.Text = "CircleSize";
            this.circleSizeLabel.Click += new System.EventHandler(this.circleSizeLabel_Click);
            // 
            // _circleSize
            // 
            this._circleSize.Enabled = true;
            this._circleSize.Location = new System.Drawing.Point(93, 62);
            this._circleSize.Margin = new System.Windows.Forms.Padding(4);
            this._circleSize.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this._circleSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._circleSize.Name = "_circleSize";
            this._circleSize.Size = new System.Drawing.Size(48, 20);
            this._circleSize.TabIndex = 1;
            this._circleSize.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this._circleSize.ValueChanged += new System.EventHandler(this._circleSize_ValueChanged);
            // 
            // _centerCheckBox
            // 
            this._centerCheckBox.AutoSize = true;
            this._centerCheckBox.Checked = true;
            this._centerCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._centerCheckBox.Location = new System.Drawing.Point(8, 27);
            this._centerCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this._centerCheckBox.Name = "_centerCheckBox";
            this._centerCheckBox.Size = new System.Drawing.Size(99, 17);
            this._centerCheckBox.TabIndex = 0;
            this._centerCheckBox.Text = "Balance Center";
            this._centerCheckBox.UseVisualStyleBackColor = true;
            this._centerCheckBox.CheckedChanged += new System.EventHandler(this._centerCheckBox_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this._VisualizationScaleFactorTextBox);
            this.groupBox1.Controls.Add(this._VisualizationScaleFactorTrackBar);
            this.groupBox1.Location = new System.Drawing.Point(11, 578);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(287, 69);
            this.groupBox1.TabIndex = 22;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Visualizationg scale gfactor";
            // 
            // _VisualizationScaleFactorTextBox
            // 
            this._VisualizationScaleFactorTextBox.Location = new System.Drawing.Point(7, 20);
            this._VisualizationScaleFactorTextBox.Name = "_VisualizationScaleFactorTextBox";
            this._VisualizationScaleFactorTextBox.ReadOnly = true;
            this._VisualizationScaleFactorTextBox.Size = new System.Drawing.Size(23, 20);
            this._VisualizationScaleFactorTextBox.TabIndex = 21;
            this._VisualizationScaleFactorTextBox.Text = "5";
            this._VisualizationScaleFactorTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _VisualizationScaleFactorTrackBar
            // 
            this._VisualizationScaleFactorTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._VisualizationScaleFactorTrackBar.Cursor = System.Windows.Forms.Cursors.Default;
            this._VisualizationScaleFactorTrackBar.LargeChange = 1;
            this._VisualizationScaleFactorTrackBar.Location = new System.Drawing.Point(36, 18);
            this._VisualizationScaleFactorTrackBar.Maximum = 60;
            this._VisualizationScaleFactorTrackBar.Name = "_VisualizationScaleFactorTrackBar";
            this._VisualizationScaleFactorTrackBar.Size = new System.Drawing.Size(245, 45);
            this._VisualizationScaleFactorTrackBar.TabIndex = 20;
            this._VisualizationScaleFactorTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this._VisualizationScaleFactorTrackBar.Scroll += new System.EventHandler(this._VisualizationScaleFactorTrackBar_Scroll);
            // 
            // SectorsAdvancedOptions
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._sectorsGameOptions);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "SectorsAdvancedOptions";
            this.Size = new System.Drawing.Size(419, 660);
            this.Load += new System.EventHandler(this.SectorsAdvancedOptions_Load);
            this.Controls.SetChildIndex(this._cbUseIndividualSensitivity, 0);
            this.Controls.SetChildIndex(this._sectorsGameOptions, 0);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).EndInit();
            this._sectorsGameOptions.ResumeLayout(false);
            this._sectorsGameOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownTargetTimeCollided)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._circleSize)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._VisualizationScaleFactorTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion Vom Komponenten-Designer generierter Code

		#endregion global Controls
	}
}
