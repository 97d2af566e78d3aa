/*
 * A WinForms options panel extends the shared advanced-options base with settings for a
 * catch-positions game: movement direction, speed, four rings, target rotation, jump value with a
 * points or time basis, visual feedback, and a visualization scale factor. The constructor fills
 * the combo boxes, applies defaults and syncs the scale-factor trackbar with the stored
 * application setting. The Load handler sets the captions and only then hooks the difficulty combo
 * box. Difficulty indices 0 to 2 are presets for speed, jump value and rings, and the ring and
 * speed handlers move the selection to index 3 when a control leaves its preset.
 * optionsReferDatabaseInformation builds a key-to-control map, and saveOptions walks that map to
 * write one XML child per control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using System.Windows.Forms;

namespace NormeZo.Games {
	public class CatchPositionsAdvancedOptions : GameMetaAdvancedOptions {
		private IContainer components;
		/// <summary>
		/// Holds the game-specific controls; its caption is replaced from resources in the Load
		/// handler.
		/// </summary>
		GroupBox KreisenFolgenOptionen;

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public CatchPositionsAdvancedOptions() {
			// Must run first, because the lines below add items to combo boxes that this call
			// creates.
			InitializeComponent();

			// Initialize values once, since the control data won't change anymore
			List<String> directions = new List<String>();
			// The add order fixes each entry's index (clockwise 0, counterclockwise 1, alternating
			// 2), and saveOptions stores the index under "Direction", so reordering changes what
			// saved values mean.
			directions.Add(
				Program.Resource.GetString(
					"S_CatchPositionAdvancedOptions_Direction_clockwise",
					Program.Culture));
			directions.Add(
				Program.Resource.GetString(
					"S_CatchPositionAdvancedOptions_Direction_counterclockwise",
					Program.Culture));
			directions.Add(
				Program.Resource.GetString(
					"S_CatchPositionAdvancedOptions_Direction_alternating",
					Program.Culture));
			this._checkBoxCirclingMode.Items.AddRange(directions.ToArray());

			// Same rule here: index 0 is the clockwise entry, and it is the one
			// loadDefaultSettings selects.
			List<String> targetrotations = new List<String>();
			targetrotations.Add(Resource.S_CatchPositionsAdvancedOptions_targetRotation_clockwise);
			targetrotations.Add(Resource.S_CatchPositionsAdvancedOptions_targetRotation_counterclockwise);
			targetrotations.Add(Resource.S_CatchPositionsAdvancedOptions_targetRotation_none);
			_targetRotation.Items.AddRange(targetrotations.ToArray());

			groupBox1.Text = Resource.S_AdvancedOptions_01;

			// Runs after both combo boxes are filled, since setting SelectedIndex to 0 on an empty
			// ComboBox throws ArgumentOutOfRangeException.
			loadDefaultSettings(this);
			// The stored float is converted to a trackbar position by the shared helper, while the
			// read-only text box shows the same value rounded to one decimal.
			_VisualizationScaleFactorTrackBar.Value = SectorsAdvancedOptions.FloatSacleToTracbarValue(Properties.Settings.Default.VisualizationScaleFactor);
			_VisualizationScaleFactorTextBox.Text = ((float)Math.Round(Properties.Settings.Default.VisualizationScaleFactor, 1)).ToString();
			// Both scale-factor controls stay disabled unless the service subscription license is
			// valid.
			_VisualizationScaleFactorTrackBar.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
			_VisualizationScaleFactorTextBox.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
			// When the training module raises this event, the delegate re-reads the stored factor
			// into both controls without writing it back.
			Program.MainWnd.TrainingsModule.scaleFaktorUpdate += delegate() {
				_VisualizationScaleFactorTrackBar.Value = SectorsAdvancedOptions.FloatSacleToTracbarValue(Properties.Settings.Default.VisualizationScaleFactor);
				_VisualizationScaleFactorTextBox.Text = ((float)Math.Round(Properties.Settings.Default.VisualizationScaleFactor, 1)).ToString();
			};
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Event handler to set language settings when loading the control.
		/// </summary>
		private void CatchPositionsAdvancedOptions_Load(
			object sender, EventArgs e) {
			KreisenFolgenOptionen.Text = Program.Resource.GetString("S_CatchPositionsAdvancedOptions_KreisenFolgenOptionen_Text", Program.Culture);
			this.labelCirclingMode.Text = Program.Resource.GetString(
				"S_CatchPositionsAdvancedOptions_labelCirclingMode_Text",
				Program.Culture);
			this._ring1Check.Text = Program.Resource.GetString(
				"S_CatchPositionAdvancedOptions_ring1check",
				Program.Culture);
			this._ring2Check.Text = Program.Resource.GetString(
				"S_CatchPositionAdvancedOptions_ring2check",
				Program.Culture);
			this._ring3Check.Text = Program.Resource.GetString(
				"S_CatchPositionAdvancedOptions_ring3check",
				Program.Culture);
			this._ring4Check.Text = Program.Resource.GetString(
				"S_CatchPositionAdvancedOptions_ring4check",
				Program.Culture);
			this._checkBoxPointsFeedback.Text = Resource.S_SectorsAdvancedOptions_VisualFeedback;
			// Visual feedback can only be toggled with a full license; otherwise it keeps the
			// default set in loadDefaultSettings.
			this._checkBoxPointsFeedback.Enabled = Program.License.IsFullLicense;
			this._LabelCircling.Text = Resource.S_GoToAdvancedOptions_labelCircling_Text;
			this._jumpLabel.Text = Resource.S_CatchPositionsAdvancedOptions_jumpLabel_Text;
			this._jumpValuePoints.Text = Resource.S_CatchPositionsAdvancedOptions_jumpValuePoints_Text;
			this._jumpValueTime.Text = Resource.S_CatchPositionsAdvancedOptions_jumpValueTime_Text;
			this._moveSpeedLabel.Text = Resource.S_CatchPositionAdvancedOptions_MoveSpeedLabel_Text;

			// Because the handler is attached here, difficulty changes made before Load do not
			// apply presets.
			this._comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);
		}
		#endregion

		#region Getters
		/// <summary>
		/// Callback function to get the set-up circling mode (the moving
		/// direction on the screen).
		/// </summary>
		/// <returns>
		/// The set-up circling mode (the moving direction on the screen).
		/// </returns>
		public string getModes()
		{
			// Returns the displayed, localized text rather than the index that saveOptions stores.
			return _checkBoxCirclingMode.Text;
		}
		/// <summary>
		/// Callback function to get the set-up move speed.
		/// </summary>
		/// <returns>
		/// The set-up move speed.
		/// </returns>
		public int getMoveSpeed() {
			// The designer limits the control to whole numbers from 1 to 10, so the cast loses
			// nothing.
			return (int)_moveSpeed.Value;
		}
		/// <summary>
		/// Callback function to get the set-up value of the points feedback
		/// check box.
		/// </summary>
		/// <returns>
		/// The set-up value of the points feedback check.
		/// </returns>
		public bool getPointsFeedbackCheck() {
			return _checkBoxPointsFeedback.Checked;
		}

		/// <summary>
		/// Callback function to get the set-up status of the check box for
		/// activated rings.
		/// </summary>
		/// <returns>
		/// The set-up status of the check box for activated rings.
		/// </returns>
		public bool[] activatedRings() {
			// Element i is ring i+1, so index 0 is ring 1 and index 3 is ring 4.
			return new bool[]{
				this._ring1Check.Checked,
				this._ring2Check.Checked,
				this._ring3Check.Checked,
				this._ring4Check.Checked,
			};
		}
		#endregion

		/// <summary>
		/// Expected speeds 1, 5 and 8 match the presets in difficultyChangedHandler. For example,
		/// on preset 1 a speed of 6 moves the selection to index 3, which applies no preset and
		/// leaves the user's values as they are.
		/// </summary>
		private void _moveSpeed_ValueChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case 0:
					if (this._moveSpeed.Value != 1)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 1:
					if (this._moveSpeed.Value != 5)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 2:
					if (this._moveSpeed.Value != 8)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				default: break;
			}
		}
		/// <summary>
		/// A new dictionary is built on each call, so repeated calls cannot throw on duplicate
		/// keys. The keys become the XML element names in saveOptions.
		/// </summary>
		public override void optionsReferDatabaseInformation() {
			_optionsControls = new System.Collections.Generic.Dictionary<string, Control>();
			_optionsControls.Add("Ring1", _ring1Check);
			_optionsControls.Add("Ring2", _ring2Check);
			_optionsControls.Add("Ring3", _ring3Check);
			_optionsControls.Add("Ring4", _ring4Check);
			_optionsControls.Add("Speed", _moveSpeed);
			_optionsControls.Add("Direction", _checkBoxCirclingMode);
			_optionsControls.Add("TargetRotation", _targetRotation);
			_optionsControls.Add("JumpValue", _jumpValue);
			_optionsControls.Add("JumpValuePoints", _jumpValuePoints);
			_optionsControls.Add("JumpValueTime", _jumpValueTime);
			_optionsControls.Add("PointsFeedback", _checkBoxPointsFeedback);
			_optionsControls.Add("VisualizationScaleFactor", _VisualizationScaleFactorTextBox);

			optionsReferDatabaseInformation(this);
		}

		/// <summary>
		/// The base defaults are applied first. The `as` cast means any argument that is not this
		/// type throws NullReferenceException here.
		/// </summary>
		public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions) {
			base.loadDefaultSettings(AdvancedOptions);

			(AdvancedOptions as CatchPositionsAdvancedOptions)._checkBoxCirclingMode.SelectedIndex = 0;
			(AdvancedOptions as CatchPositionsAdvancedOptions)._targetRotation.SelectedIndex = 0;
			(AdvancedOptions as CatchPositionsAdvancedOptions)._checkBoxPointsFeedback.Checked = true;
		}
		/// <summary>
		/// Needs optionsReferDatabaseInformation to have run, or _optionsControls is null. Types
		/// are matched exactly with GetType, so a control of a derived type is written out as
		/// nothing. For example, the output looks like
		/// &lt;shortName&gt;&lt;Ring1&gt;true&lt;/Ring1&gt;…&lt;Speed&gt;5&lt;/Speed&gt;…&lt;/shortName&gt;.
		/// </summary>
		public override XElement saveOptions(string shortName) {
			XElement result = new XElement(shortName);

			foreach (System.Collections.Generic.KeyValuePair<string, Control> item in _optionsControls) {
				if (item.Value.GetType() == typeof(NumericUpDown)) {
					result.Add(new XElement(new XElement(item.Key, (int)(item.Value as NumericUpDown).Value)));
				} else if (item.Value.GetType() == typeof(TrackBar)) {
					result.Add(new XElement(new XElement(item.Key, (int)(item.Value as TrackBar).Value)));
				} else if (item.Value.GetType() == typeof(CheckBox)) {
					result.Add(new XElement(new XElement(item.Key, (item.Value as CheckBox).Checked)));
				} else if (item.Value.GetType() == typeof(ComboBox)) {
					result.Add(new XElement(new XElement(item.Key, (item.Value as ComboBox).SelectedIndex)));
				} else if (item.Value.GetType() == typeof(TextBox)) {
					// The scale factor is saved as its display text, already rounded to one
					// decimal.
					result.Add(new XElement(new XElement(item.Key, (item.Value as TextBox).Text)));
				}
			}

			return result;
		}
		/// <summary>
		/// Index 0 gives speed 1 and ring 1 only; index 1 gives speed 5 and rings 1 and 2; index 2
		/// gives speed 8 and all four rings; each sets jump value 10. SelectedIndex already holds
		/// the new preset when the assignments below trigger the speed and ring handlers, so each
		/// assigned value matches that preset and does not move the selection to index 3.
		/// </summary>
		private void difficultyChangedHandler(object sender, EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: // Leicht
					_jumpValue.Value = 10;
					this._moveSpeed.Value = 1;
					this._ring1Check.Checked = true;
					this._ring2Check.Checked = false;
					this._ring3Check.Checked = false;
					this._ring4Check.Checked = false;
					break;
                case 1: // Mittel
					_jumpValue.Value = 10;
					this._moveSpeed.Value = 5;
					this._ring1Check.Checked = true;
					this._ring2Check.Checked = true;
					this._ring3Check.Checked = false;
					this._ring4Check.Checked = false;
					break;
                case 2: // Schwer
					_jumpValue.Value = 10;
					this._moveSpeed.Value = 8;
					this._ring1Check.Checked = true;
					this._ring2Check.Checked = true;
					this._ring3Check.Checked = true;
					this._ring4Check.Checked = true;
					break;
                default: break;
            }
        }

		/// <summary>
		/// Ring 1 is checked in every preset, so unchecking it on presets 0 to 2 moves the
		/// selection to index 3.
		/// </summary>
		private void _ring1Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case 0:
					if(!_ring1Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 1:
					if (!_ring1Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 2:
					if (!_ring1Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				default: break;
			}
		}

		/// <summary>
		/// Ring 2 is off in preset 0 and on in presets 1 and 2. Any other state moves the selection
		/// to index 3.
		/// </summary>
		private void _ring2Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case 0:
					if (_ring2Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 1:
					if (!_ring2Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 2:
					if (!_ring2Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				default: break;
			}
		}

		/// <summary>
		/// Ring 3 is on only in preset 2.
		/// </summary>
		private void _ring3Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case 0:
					if (_ring3Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 1:
					if (_ring3Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 2:
					if (!_ring3Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				default: break;
			}
		}

		/// <summary>
		/// Ring 4 follows the same rule as ring 3.
		/// </summary>
		private void _ring4Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case 0:
					if (_ring4Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 1:
					if (_ring4Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				case 2:
					if (!_ring4Check.Checked)
						_comboBoxDifficulty.SelectedIndex = 3;
					break;
				default: break;
			}
		}

		private void _checkBoxCirclingMode_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Together with the points handler, this keeps exactly one of the two boxes checked.
		/// Checking time clears points, and that nested event sees time checked, so it changes
		/// nothing. Unchecking time re-checks points.
		/// </summary>
		private void _jumpValueTime_CheckedChanged(object sender, EventArgs e)
		{
			if (_jumpValueTime.Checked)
			{
				if (_jumpValuePoints.Checked)
				{
					_jumpValuePoints.Checked = false;
				}
			}
			else
			{
				if (!_jumpValuePoints.Checked)
					_jumpValuePoints.Checked = true;
			}
		}

		/// <summary>
		/// Mirror of the time handler. Its assignments end the recursion after one nested call.
		/// </summary>
		private void _jumpValuePoints_CheckedChanged(object sender, EventArgs e)
		{
			if (_jumpValuePoints.Checked)
			{
				if (_jumpValueTime.Checked)
				{
					_jumpValueTime.Checked = false;
				}
			}
			else
			{
				if (!_jumpValueTime.Checked)
					_jumpValueTime.Checked = true;
			}
		}

		/// <summary>
		/// The trackbar runs from 0 to 60. Each scroll step converts the position to a float,
		/// updates the text and saves the setting at once.
		/// </summary>
		private void _VisualizationScaleFactorTrackBar_Scroll(object sender, EventArgs e)
		{
			float scaleFactor = SectorsAdvancedOptions.tracbarValueToFloatSacle(_VisualizationScaleFactorTrackBar.Value);
			_VisualizationScaleFactorTextBox.Text = ((float)Math.Round(scaleFactor, 1)).ToString();
			Properties.Settings.Default.VisualizationScaleFactor = scaleFactor;
			Properties.Settings.Default.Save();
		}

		#region Dispose
		/// <summary>
		/// Dispose of all resources.
		/// </summary>
		/// <param name="disposing">
		/// True when managed resources should be removed, false otherwise.
		/// </param>
		protected override void Dispose(bool disposing) {
			// Only the designer container is disposed here; the base releases its own resources.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Builds the two group boxes and sets sizes and captions for inherited controls inside
		/// SuspendLayout and BeginInit pairs. Initial Checked and Value are set before each handler
		/// is attached, so no handler runs during construction.
		/// </summary>
		private void InitializeComponent() {
            this.KreisenFolgenOptionen = new System.Windows.Forms.GroupBox();
            this._checkBoxPointsFeedback = new System.Windows.Forms.CheckBox();
            this._jumpLabel = new System.Windows.Forms.Label();
            this._jumpValue = new System.Windows.Forms.NumericUpDown();
            this._jumpValuePoints = new System.Windows.Forms.CheckBox();
            this._jumpValueTime = new System.Windows.Forms.CheckBox();
            this._LabelCircling = new System.Windows.Forms.Label();
            this._targetRotation = new System.Windows.Forms.ComboBox();
            this._ring4Check = new System.Windows.Forms.CheckBox();
            this._ring3Check = new System.Windows.Forms.CheckBox();
            this._ring2Check = new System.Windows.Forms.CheckBox();
            this._ring1Check = new System.Windows.Forms.CheckBox();
            this._moveSpeed = new System.Windows.Forms.NumericUpDown();
            this._moveSpeedLabel = new System.Windows.Forms.Label();
            this.labelCirclingMode = new System.Windows.Forms.Label();
            this._checkBoxCirclingMode = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._VisualizationScaleFactorTextBox = new System.Windows.Forms.TextBox();
            this._VisualizationScaleFactorTrackBar = new System.Windows.Forms.TrackBar();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).BeginInit();
            this.KreisenFolgenOptionen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._jumpValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._moveSpeed)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._VisualizationScaleFactorTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.Size = new System.Drawing.Size(60, 17);
            this.PointCheckBox.Text = "Punkte";
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Size = new System.Drawing.Size(44, 17);
            this.TimeCheckBox.Text = "Zeit";
            // 
            // General
            // 
            this.General.Text = "Siegbedingungen";
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Size = new System.Drawing.Size(70, 13);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // soundCheck
            // 
            this.soundCheck.Size = new System.Drawing.Size(63, 17);
            this.soundCheck.Text = "Sound?";
            // 
            // KreisenFolgenOptionen
            // 
            this.KreisenFolgenOptionen.Controls.Add(this._checkBoxPointsFeedback);
            this.KreisenFolgenOptionen.Controls.Add(this._jumpLabel);
            this.KreisenFolgenOptionen.Controls.Add(this._jumpValue);
            this.KreisenFolgenOptionen.Controls.Add(this._jumpValuePoints);
            this.KreisenFolgenOptionen.Controls.Add(this._jumpValueTime);
            this.KreisenFolgenOptionen.Controls.Add(this._LabelCircling);
            this.KreisenFolgenOptionen.Controls.Add(this._targetRotation);
            this.KreisenFolgenOptionen.Controls.Add(this._ring4Check);
            this.KreisenFolgenOptionen.Controls.Add(this._ring3Check);
            this.KreisenFolgenOptionen.Controls.Add(this._ring2Check);
            this.KreisenFolgenOptionen.Controls.Add(this._ring1Check);
            this.KreisenFolgenOptionen.Controls.Add(this._moveSpeed);
            this.KreisenFolgenOptionen.Controls.Add(this._moveSpeedLabel);
            this.KreisenFolgenOptionen.Controls.Add(this.labelCirclingMode);
            this.KreisenFolgenOptionen.Controls.Add(this._checkBoxCirclingMode);
            this.KreisenFolgenOptionen.Location = new System.Drawing.Point(12, 364);
            this.KreisenFolgenOptionen.Name = "KreisenFolgenOptionen";
            this.KreisenFolgenOptionen.Size = new System.Drawing.Size(295, 338);
            this.KreisenFolgenOptionen.TabIndex = 9;
            this.KreisenFolgenOptionen.TabStop = false;
            this.KreisenFolgenOptionen.Text = "Kreisen folgen Optionen";
            // 
            // _checkBoxPointsFeedback
            // 
            this._checkBoxPointsFeedback.AutoSize = true;
            this._checkBoxPointsFeedback.Checked = true;
            this._checkBoxPointsFeedback.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkBoxPointsFeedback.Location = new System.Drawing.Point(10, 298);
            this._checkBoxPointsFeedback.Name = "_checkBoxPointsFeedback";
            this._checkBoxPointsFeedback.Size = new System.Drawing.Size(117, 17);
            this._checkBoxPointsFeedback.TabIndex = 15;
            this._checkBoxPointsFeedback.Text = "visuelles Feedback";
            this._checkBoxPointsFeedback.UseVisualStyleBackColor = true;
            // 
            // _jumpLabel
            // 
            this._jumpLabel.AutoSize = true;
            this._jumpLabel.Location = new System.Drawing.Point(8, 212);
            this._jumpLabel.Name = "_jumpLabel";
            this._jumpLabel.Size = new System.Drawing.Size(131, 13);
            this._jumpLabel.TabIndex = 14;
            this._jumpLabel.Text = "Sprungwert nächster Kreis";
            // 
            // _jumpValue
            // 
            this._jumpValue.Location = new System.Drawing.Point(142, 251);
            this._jumpValue.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._jumpValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._jumpValue.Name = "_jumpValue";
            this._jumpValue.Size = new System.Drawing.Size(95, 20);
            this._jumpValue.TabIndex = 13;
            this._jumpValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._jumpValue.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // _jumpValuePoints
            // 
            this._jumpValuePoints.AutoSize = true;
            this._jumpValuePoints.Checked = true;
            this._jumpValuePoints.CheckState = System.Windows.Forms.CheckState.Checked;
            this._jumpValuePoints.Location = new System.Drawing.Point(10, 263);
            this._jumpValuePoints.Name = "_jumpValuePoints";
            this._jumpValuePoints.Size = new System.Drawing.Size(98, 17);
            this._jumpValuePoints.TabIndex = 12;
            this._jumpValuePoints.Text = "Punktabhängig";
            this._jumpValuePoints.UseVisualStyleBackColor = true;
            this._jumpValuePoints.CheckedChanged += new System.EventHandler(this._jumpValuePoints_CheckedChanged);
            // 
            // _jumpValueTime
            // 
            this._jumpValueTime.AutoSize = true;
            this._jumpValueTime.Location = new System.Drawing.Point(10, 238);
            this._jumpValueTime.Name = "_jumpValueTime";
            this._jumpValueTime.Size = new System.Drawing.Size(88, 17);
            this._jumpValueTime.TabIndex = 12;
            this._jumpValueTime.Text = "Zeitabhängig";
            this._jumpValueTime.UseVisualStyleBackColor = true;
            this._jumpValueTime.CheckedChanged += new System.EventHandler(this._jumpValueTime_CheckedChanged);
            // 
            // _LabelCircling
            // 
            this._LabelCircling.AutoSize = true;
            this._LabelCircling.Location = new System.Drawing.Point(7, 173);
            this._LabelCircling.Name = "_LabelCircling";
            this._LabelCircling.Size = new System.Drawing.Size(83, 13);
            this._LabelCircling.TabIndex = 11;
            this._LabelCircling.Text = "Zieldrehrichtung";
            // 
            // _targetRotation
            // 
            this._targetRotation.FormattingEnabled = true;
            this._targetRotation.Location = new System.Drawing.Point(155, 170);
            this._targetRotation.Name = "_targetRotation";
            this._targetRotation.Size = new System.Drawing.Size(123, 21);
            this._targetRotation.TabIndex = 10;
            // 
            // _ring4Check
            // 
            this._ring4Check.AutoSize = true;
            this._ring4Check.Location = new System.Drawing.Point(158, 133);
            this._ring4Check.Name = "_ring4Check";
            this._ring4Check.Size = new System.Drawing.Size(93, 17);
            this._ring4Check.TabIndex = 9;
            this._ring4Check.Text = "Ring 4(außen)";
            this._ring4Check.UseVisualStyleBackColor = true;
            this._ring4Check.CheckedChanged += new System.EventHandler(this._ring4Check_CheckedChanged);
            // 
            // _ring3Check
            // 
            this._ring3Check.AutoSize = true;
            this._ring3Check.Location = new System.Drawing.Point(10, 133);
            this._ring3Check.Name = "_ring3Check";
            this._ring3Check.Size = new System.Drawing.Size(57, 17);
            this._ring3Check.TabIndex = 8;
            this._ring3Check.Text = "Ring 3";
            this._ring3Check.UseVisualStyleBackColor = true;
            this._ring3Check.CheckedChanged += new System.EventHandler(this._ring3Check_CheckedChanged);
            // 
            // _ring2Check
            // 
            this._ring2Check.AutoSize = true;
            this._ring2Check.Location = new System.Drawing.Point(158, 105);
            this._ring2Check.Name = "_ring2Check";
            this._ring2Check.Size = new System.Drawing.Size(57, 17);
            this._ring2Check.TabIndex = 7;
            this._ring2Check.Text = "Ring 2";
            this._ring2Check.UseVisualStyleBackColor = true;
            this._ring2Check.CheckedChanged += new System.EventHandler(this._ring2Check_CheckedChanged);
            // 
            // _ring1Check
            // 
            this._ring1Check.AutoSize = true;
            this._ring1Check.Checked = true;
            this._ring1Check.CheckState = System.Windows.Forms.CheckState.Checked;
            this._ring1Check.Location = new System.Drawing.Point(11, 105);
            this._ring1Check.Name = "_ring1Check";
            this._ring1Check.Size = new System.Drawing.Size(89, 17);
            this._ring1Check.TabIndex = 6;
            this._ring1Check.Text = "Ring 1(innen)";
            this._ring1Check.UseVisualStyleBackColor = true;
            this._ring1Check.CheckedChanged += new System.EventHandler(this._ring1Check_CheckedChanged);
            // 
            // _moveSpeed
            // 
            this._moveSpeed.Location = new System.Drawing.Point(158, 62);
            this._moveSpeed.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._moveSpeed.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._moveSpeed.Name = "_moveSpeed";
            this._moveSpeed.Size = new System.Drawing.Size(120, 20);
            this._moveSpeed.TabIndex = 3;
            this._moveSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._moveSpeed.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._moveSpeed.ValueChanged += new System.EventHandler(this._moveSpeed_ValueChanged);
            // 
            // _moveSpeedLabel
            // 
            this._moveSpeedLabel.AutoSize = true;
            this._moveSpeedLabel.Location = new System.Drawing.Point(7, 64);
            this._moveSpeedLabel.Name = "_moveSpeedLabel";
            this._moveSpeedLabel.Size = new System.Drawing.Size(85, 13);
            this._moveSpeedLabel.TabIndex = 2;
            this._moveSpeedLabel.Text = "Geschwindigkeit";
            // 
            // labelCirclingMode
            // 
            this.labelCirclingMode.AutoSize = true;
            this.labelCirclingMode.Location = new System.Drawing.Point(7, 27);
            this.labelCirclingMode.Name = "labelCirclingMode";
            this.labelCirclingMode.Size = new System.Drawing.Size(101, 13);
            this.labelCirclingMode.TabIndex = 1;
            this.labelCirclingMode.Text = "Bewegungsrichtung";
            // 
            // _checkBoxCirclingMode
            // 
            this._checkBoxCirclingMode.FormattingEnabled = true;
            this._checkBoxCirclingMode.Location = new System.Drawing.Point(158, 24);
            this._checkBoxCirclingMode.Name = "_checkBoxCirclingMode";
            this._checkBoxCirclingMode.Size = new System.Drawing.Size(120, 21);
            this._checkBoxCirclingMode.TabIndex = 0;
            this._checkBoxCirclingMode.SelectedIndexChanged += new System.EventHandler(this._checkBoxCirclingMode_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox1.Controls.Add(this._VisualizationScaleFactorTextBox);
            this.groupBox1.Controls.Add(this._VisualizationScaleFactorTrackBar);
            this.groupBox1.Location = new System.Drawing.Point(12, 708);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(295, 58);
            this.groupBox1.TabIndex = 23;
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
            this._VisualizationScaleFactorTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this._VisualizationScaleFactorTrackBar.Cursor = System.Windows.Forms.Cursors.Default;
            this._VisualizationScaleFactorTrackBar.LargeChange = 1;
            this._VisualizationScaleFactorTrackBar.Location = new System.Drawing.Point(36, 20);
            this._VisualizationScaleFactorTrackBar.Maximum = 60;
            this._VisualizationScaleFactorTrackBar.Name = "_VisualizationScaleFactorTrackBar";
            this._VisualizationScaleFactorTrackBar.Size = new System.Drawing.Size(253, 45);
            this._VisualizationScaleFactorTrackBar.TabIndex = 20;
            this._VisualizationScaleFactorTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this._VisualizationScaleFactorTrackBar.Scroll += new System.EventHandler(this._VisualizationScaleFactorTrackBar_Scroll);
            // 
            // CatchPositionsAdvancedOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.KreisenFolgenOptionen);
            this.Name = "CatchPositionsAdvancedOptions";
            this.Size = new System.Drawing.Size(371, 780);
            this.Load += new System.EventHandler(this.CatchPositionsAdvancedOptions_Load);
            this.Controls.SetChildIndex(this._cbUseIndividualSensitivity, 0);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.KreisenFolgenOptionen, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).EndInit();
            this.KreisenFolgenOptionen.ResumeLayout(false);
            this.KreisenFolgenOptionen.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._jumpValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._moveSpeed)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._VisualizationScaleFactorTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region Member Variables (GUI)
		private Label labelCirclingMode;
		private Label _moveSpeedLabel;
		public ComboBox _checkBoxCirclingMode;
		public NumericUpDown _moveSpeed;
		public CheckBox _ring4Check;
		public CheckBox _ring3Check;
		public CheckBox _ring2Check;
		public CheckBox _ring1Check;
		private Label _LabelCircling;
		public ComboBox _targetRotation;
		private Label _jumpLabel;
		public NumericUpDown _jumpValue;
		public CheckBox _jumpValuePoints;
		public CheckBox _jumpValueTime;
		public CheckBox _checkBoxPointsFeedback;
		private GroupBox groupBox1;
		private TextBox _VisualizationScaleFactorTextBox;
		/// <summary>
		/// Range is 0 to 60 with LargeChange 1, so each page key moves one step.
		/// </summary>
		private TrackBar _VisualizationScaleFactorTrackBar;
		#endregion
    }
}
