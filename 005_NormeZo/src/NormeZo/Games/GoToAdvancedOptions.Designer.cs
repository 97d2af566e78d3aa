using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
	public class GoToAdvancedOptions : GameMetaAdvancedOptions
	{
		private global::System.ComponentModel.IContainer components = null;

		private global::System.Windows.Forms.GroupBox GoToOptions;

		private global::System.Windows.Forms.Label _labelCircleSize;

		public global::System.Windows.Forms.NumericUpDown _circleSize;

		public global::System.Windows.Forms.CheckBox _ring4Check;

		public global::System.Windows.Forms.CheckBox _ring3Check;

		public global::System.Windows.Forms.CheckBox _ring2Check;

		public global::System.Windows.Forms.CheckBox _ring1Check;

		private global::System.Windows.Forms.Label _LabelCircling;

		public global::System.Windows.Forms.ComboBox _targetRotation;

		private global::System.Windows.Forms.NumericUpDown _numericUpDownTargetTimeCollided;

		private global::System.Windows.Forms.Label _labelTargetTimeCollided;

		private global::System.Windows.Forms.Label _labelTargetTimeCollidedUnit;

		public global::System.Windows.Forms.CheckBox _centerCheckBox;

		public global::System.Windows.Forms.CheckBox _checkBoxPointsFeedback;

		private global::System.Windows.Forms.GroupBox groupBox1;

		private global::System.Windows.Forms.TextBox _VisualizationScaleFactorTextBox;

		private global::System.Windows.Forms.TrackBar _VisualizationScaleFactorTrackBar;

		public GoToAdvancedOptions()
		{
			InitializeComponent();
			List<string> values = new List<string>();
			values.Add(Resource.S_CatchPositionsAdvancedOptions_targetRotation_clockwise);
			values.Add(Resource.S_CatchPositionsAdvancedOptions_targetRotation_counterclockwise);
			values.Add(Resource.S_CatchPositionsAdvancedOptions_targetRotation_none);
			_targetRotation.Items.AddRange((object[])values.ToArray());
			groupBox1.Text = Resource.S_AdvancedOptions_01;
			loadDefaultSettings(this);
			_VisualizationScaleFactorTrackBar.Value = SectorsAdvancedOptions.FloatSacleToTracbarValue(Properties.Settings.Default.VisualizationScaleFactor);
			_VisualizationScaleFactorTextBox.Text = Math.Round(Properties.Settings.Default.VisualizationScaleFactor, 1).ToString();
			_VisualizationScaleFactorTrackBar.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
			_VisualizationScaleFactorTextBox.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
			Program.MainWnd.TrainingsModule.scaleFaktorUpdate += delegate
			{
				_VisualizationScaleFactorTrackBar.Value = SectorsAdvancedOptions.FloatSacleToTracbarValue(Properties.Settings.Default.VisualizationScaleFactor);
				_VisualizationScaleFactorTextBox.Text = Math.Round(Properties.Settings.Default.VisualizationScaleFactor, 1).ToString();
			};
		}

		private void GoToAdvancedOptions_Load(object sender, EventArgs e)
		{
			GoToOptions.Text = Resource.S_GoToAdvancedOptions_GoToOptions_Text;
			_labelCircleSize.Text = Resource.S_GoToAdvancedOptions_labelCircleSize_Text;
			_ring1Check.Text = Resource.S_GoToAdvancedOptions_ring1check;
			_ring2Check.Text = Resource.S_GoToAdvancedOptions_ring2check;
			_ring3Check.Text = Resource.S_GoToAdvancedOptions_ring3check;
			_ring4Check.Text = Resource.S_GoToAdvancedOptions_ring4check;
			_LabelCircling.Text = Resource.S_GoToAdvancedOptions_labelCircling_Text;
			_labelTargetTimeCollided.Text = Resource.S_GoToAdvancedOptions_labelTargetTimeCollided_Text;
			_labelTargetTimeCollidedUnit.Text = Resource.S_GoToAdvancedOptions_TargetTimeCollidedUnit;
			_centerCheckBox.Text = Resource.S_SectorsAdvancedOptions_Balance_Center;
			_checkBoxPointsFeedback.Text = Resource.S_SectorsAdvancedOptions_VisualFeedback;
			_checkBoxPointsFeedback.Enabled = Program.License.IsFullLicense;
			_comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);
		}

		public bool[] activatedRings()
		{
			return new bool[4] { _ring1Check.Checked, _ring2Check.Checked, _ring3Check.Checked, _ring4Check.Checked };
		}

		public int CircleSize => (int)_circleSize.Value;

		public bool getPointsFeedbackCheck()
		{
			return _checkBoxPointsFeedback.Checked;
		}

		public int TargetTimeCollided
		{
			get
			{
				return (int)_numericUpDownTargetTimeCollided.Value;
			}
			set
			{
				_numericUpDownTargetTimeCollided.Value = value;
			}
		}

		public override void optionsReferDatabaseInformation()
		{
			_optionsControls = new Dictionary<string, Control>();
			_optionsControls.Add("Ring1", _ring1Check);
			_optionsControls.Add("Ring2", _ring2Check);
			_optionsControls.Add("Ring3", _ring3Check);
			_optionsControls.Add("Ring4", _ring4Check);
			_optionsControls.Add("CircleSize", _circleSize);
			_optionsControls.Add("TargetRotation", _targetRotation);
			_optionsControls.Add("Balance_Center", _centerCheckBox);
			_optionsControls.Add("TargetTimeCollided", _numericUpDownTargetTimeCollided);
			_optionsControls.Add("PointsFeedback", _checkBoxPointsFeedback);
			_optionsControls.Add("VisualizationScaleFactor", _VisualizationScaleFactorTextBox);
			optionsReferDatabaseInformation(this);
		}

		public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
		{
			base.loadDefaultSettings(AdvancedOptions);
			(AdvancedOptions as GoToAdvancedOptions)._targetRotation.SelectedIndex = 0;
			(AdvancedOptions as GoToAdvancedOptions)._checkBoxPointsFeedback.Checked = true;
			(AdvancedOptions as GoToAdvancedOptions)._centerCheckBox.Checked = true;
		}

		public override XElement saveOptions(string shortName)
		{
			XElement elem = new XElement(shortName);
			foreach (KeyValuePair<string, Control> optionsControl in _optionsControls)
			{
				if (optionsControl.Value.GetType() == typeof(NumericUpDown))
				{
					elem.Add(new XElement(new XElement(optionsControl.Key, (int)(optionsControl.Value as NumericUpDown).Value)));
				}
				else if (optionsControl.Value.GetType() == typeof(TrackBar))
				{
					elem.Add(new XElement(new XElement(optionsControl.Key, (optionsControl.Value as TrackBar).Value)));
				}
				else if (optionsControl.Value.GetType() == typeof(CheckBox))
				{
					elem.Add(new XElement(new XElement(optionsControl.Key, (optionsControl.Value as CheckBox).Checked)));
				}
				else if (optionsControl.Value.GetType() == typeof(ComboBox))
				{
					elem.Add(new XElement(new XElement(optionsControl.Key, (optionsControl.Value as ComboBox).SelectedIndex)));
				}
				else if (optionsControl.Value.GetType() == typeof(TextBox))
				{
					elem.Add(new XElement(new XElement(optionsControl.Key, (optionsControl.Value as TextBox).Text)));
				}
			}
			return elem;
		}

		private void difficultyChangedHandler(object sender, EventArgs e)
		{
			switch (Difficulty)
			{
			case Difficulties.easy:
				_circleSize.Value = 10m;
				_ring1Check.Checked = true;
				_ring2Check.Checked = true;
				_ring3Check.Checked = false;
				_ring4Check.Checked = false;
				break;
			case Difficulties.medium:
				_circleSize.Value = 5m;
				_ring1Check.Checked = true;
				_ring2Check.Checked = true;
				_ring3Check.Checked = true;
				_ring4Check.Checked = false;
				break;
			case Difficulties.hard:
				_circleSize.Value = 1m;
				_ring1Check.Checked = true;
				_ring2Check.Checked = true;
				_ring3Check.Checked = true;
				_ring4Check.Checked = true;
				break;
			}
		}

		private void _circleSize_ValueChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
			case 0:
				if (_circleSize.Value != 10m)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 1:
				if (_circleSize.Value != 5m)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 2:
				if (_circleSize.Value != 1m)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			}
		}

		private void _ring1Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
			case 0:
				if (!_ring1Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 1:
				if (!_ring1Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 2:
				if (!_ring1Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			}
		}

		private void _ring2Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
			case 0:
				if (!_ring2Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 1:
				if (!_ring2Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 2:
				if (!_ring2Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			}
		}

		private void _ring3Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
			case 0:
				if (_ring3Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 1:
				if (!_ring3Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 2:
				if (!_ring3Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			}
		}

		private void _ring4Check_CheckedChanged(object sender, EventArgs e)
		{
			switch (_comboBoxDifficulty.SelectedIndex)
			{
			case 0:
				if (_ring4Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 1:
				if (_ring4Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			case 2:
				if (!_ring4Check.Checked)
				{
					_comboBoxDifficulty.SelectedIndex = 3;
				}
				break;
			}
		}

		private void _VisualizationScaleFactorTrackBar_Scroll(object sender, EventArgs e)
		{
			float scaleFactor = SectorsAdvancedOptions.tracbarValueToFloatSacle(_VisualizationScaleFactorTrackBar.Value);
			_VisualizationScaleFactorTextBox.Text = Math.Round(scaleFactor, 1).ToString();
			Properties.Settings.Default.VisualizationScaleFactor = scaleFactor;
			Properties.Settings.Default.Save();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.GoToOptions = new System.Windows.Forms.GroupBox();
			this._checkBoxPointsFeedback = new System.Windows.Forms.CheckBox();
			this._centerCheckBox = new System.Windows.Forms.CheckBox();
			this._labelTargetTimeCollidedUnit = new System.Windows.Forms.Label();
			this._numericUpDownTargetTimeCollided = new System.Windows.Forms.NumericUpDown();
			this._labelTargetTimeCollided = new System.Windows.Forms.Label();
			this._LabelCircling = new System.Windows.Forms.Label();
			this._targetRotation = new System.Windows.Forms.ComboBox();
			this._ring4Check = new System.Windows.Forms.CheckBox();
			this._ring3Check = new System.Windows.Forms.CheckBox();
			this._ring2Check = new System.Windows.Forms.CheckBox();
			this._ring1Check = new System.Windows.Forms.CheckBox();
			this._circleSize = new System.Windows.Forms.NumericUpDown();
			this._labelCircleSize = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this._VisualizationScaleFactorTextBox = new System.Windows.Forms.TextBox();
			this._VisualizationScaleFactorTrackBar = new System.Windows.Forms.TrackBar();
			this.General.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).BeginInit();
			this.GoToOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._numericUpDownTargetTimeCollided)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._circleSize)).BeginInit();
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
			// PointEdit
			// 
			this.PointEdit.Location = new System.Drawing.Point(95, 26);
			// 
			// DifficultyLabel
			// 
			this.DifficultyLabel.Location = new System.Drawing.Point(19, 207);
			this.DifficultyLabel.Size = new System.Drawing.Size(70, 13);
			this.DifficultyLabel.Text = "Schwierigkeit";
			// 
			// _comboBoxDifficulty
			// 
			this._comboBoxDifficulty.Location = new System.Drawing.Point(15, 226);
			// 
			// soundCheck
			// 
			this.soundCheck.Location = new System.Drawing.Point(248, 226);
			this.soundCheck.Size = new System.Drawing.Size(63, 17);
			this.soundCheck.Text = "Sound?";
			// 
			// GoToOptions
			// 
			this.GoToOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.GoToOptions.Controls.Add(this._checkBoxPointsFeedback);
			this.GoToOptions.Controls.Add(this._centerCheckBox);
			this.GoToOptions.Controls.Add(this._labelTargetTimeCollidedUnit);
			this.GoToOptions.Controls.Add(this._numericUpDownTargetTimeCollided);
			this.GoToOptions.Controls.Add(this._labelTargetTimeCollided);
			this.GoToOptions.Controls.Add(this._LabelCircling);
			this.GoToOptions.Controls.Add(this._targetRotation);
			this.GoToOptions.Controls.Add(this._ring4Check);
			this.GoToOptions.Controls.Add(this._ring3Check);
			this.GoToOptions.Controls.Add(this._ring2Check);
			this.GoToOptions.Controls.Add(this._ring1Check);
			this.GoToOptions.Controls.Add(this._circleSize);
			this.GoToOptions.Controls.Add(this._labelCircleSize);
			this.GoToOptions.Location = new System.Drawing.Point(8, 364);
			this.GoToOptions.Name = "GoToOptions";
			this.GoToOptions.Size = new System.Drawing.Size(289, 257);
			this.GoToOptions.TabIndex = 9;
			this.GoToOptions.TabStop = false;
			this.GoToOptions.Text = "Kreise treffen Optionen";
			// 
			// _checkBoxPointsFeedback
			// 
			this._checkBoxPointsFeedback.AutoSize = true;
			this._checkBoxPointsFeedback.Checked = true;
			this._checkBoxPointsFeedback.CheckState = System.Windows.Forms.CheckState.Checked;
			this._checkBoxPointsFeedback.Location = new System.Drawing.Point(9, 233);
			this._checkBoxPointsFeedback.Name = "_checkBoxPointsFeedback";
			this._checkBoxPointsFeedback.Size = new System.Drawing.Size(117, 17);
			this._checkBoxPointsFeedback.TabIndex = 15;
			this._checkBoxPointsFeedback.Text = "visuelles Feedback";
			this._checkBoxPointsFeedback.UseVisualStyleBackColor = true;
			// 
			// _centerCheckBox
			// 
			this._centerCheckBox.AutoSize = true;
			this._centerCheckBox.Location = new System.Drawing.Point(6, 58);
			this._centerCheckBox.Name = "_centerCheckBox";
			this._centerCheckBox.Size = new System.Drawing.Size(99, 17);
			this._centerCheckBox.TabIndex = 11;
			this._centerCheckBox.Text = "Balance Center";
			this._centerCheckBox.UseVisualStyleBackColor = true;
			// 
			// _labelTargetTimeCollidedUnit
			// 
			this._labelTargetTimeCollidedUnit.AutoSize = true;
			this._labelTargetTimeCollidedUnit.Location = new System.Drawing.Point(221, 196);
			this._labelTargetTimeCollidedUnit.Name = "_labelTargetTimeCollidedUnit";
			this._labelTargetTimeCollidedUnit.Size = new System.Drawing.Size(49, 13);
			this._labelTargetTimeCollidedUnit.TabIndex = 10;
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
			this._numericUpDownTargetTimeCollided.Location = new System.Drawing.Point(135, 194);
			this._numericUpDownTargetTimeCollided.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
			this._numericUpDownTargetTimeCollided.Name = "_numericUpDownTargetTimeCollided";
			this._numericUpDownTargetTimeCollided.Size = new System.Drawing.Size(73, 20);
			this._numericUpDownTargetTimeCollided.TabIndex = 9;
			// 
			// _labelTargetTimeCollided
			// 
			this._labelTargetTimeCollided.AutoSize = true;
			this._labelTargetTimeCollided.Location = new System.Drawing.Point(0, 196);
			this._labelTargetTimeCollided.Name = "_labelTargetTimeCollided";
			this._labelTargetTimeCollided.Size = new System.Drawing.Size(98, 13);
			this._labelTargetTimeCollided.TabIndex = 8;
			this._labelTargetTimeCollided.Text = "TargetTimeCollided";
			// 
			// _LabelCircling
			// 
			this._LabelCircling.AutoSize = true;
			this._LabelCircling.Location = new System.Drawing.Point(6, 164);
			this._LabelCircling.Name = "_LabelCircling";
			this._LabelCircling.Size = new System.Drawing.Size(83, 13);
			this._LabelCircling.TabIndex = 7;
			this._LabelCircling.Text = "Zieldrehrichtung";
			// 
			// _targetRotation
			// 
			this._targetRotation.FormattingEnabled = true;
			this._targetRotation.Location = new System.Drawing.Point(128, 161);
			this._targetRotation.Name = "_targetRotation";
			this._targetRotation.Size = new System.Drawing.Size(120, 21);
			this._targetRotation.TabIndex = 6;
			// 
			// _ring4Check
			// 
			this._ring4Check.AutoSize = true;
			this._ring4Check.Location = new System.Drawing.Point(153, 130);
			this._ring4Check.Name = "_ring4Check";
			this._ring4Check.Size = new System.Drawing.Size(87, 17);
			this._ring4Check.TabIndex = 5;
			this._ring4Check.Text = "Ring 4(outer)";
			this._ring4Check.UseVisualStyleBackColor = true;
			this._ring4Check.CheckedChanged += new System.EventHandler(_ring4Check_CheckedChanged);
			// 
			// _ring3Check
			// 
			this._ring3Check.AutoSize = true;
			this._ring3Check.Location = new System.Drawing.Point(6, 130);
			this._ring3Check.Name = "_ring3Check";
			this._ring3Check.Size = new System.Drawing.Size(57, 17);
			this._ring3Check.TabIndex = 4;
			this._ring3Check.Text = "Ring 3";
			this._ring3Check.UseVisualStyleBackColor = true;
			this._ring3Check.CheckedChanged += new System.EventHandler(_ring3Check_CheckedChanged);
			// 
			// _ring2Check
			// 
			this._ring2Check.AutoSize = true;
			this._ring2Check.Checked = true;
			this._ring2Check.CheckState = System.Windows.Forms.CheckState.Checked;
			this._ring2Check.Location = new System.Drawing.Point(151, 92);
			this._ring2Check.Name = "_ring2Check";
			this._ring2Check.Size = new System.Drawing.Size(57, 17);
			this._ring2Check.TabIndex = 3;
			this._ring2Check.Text = "Ring 2";
			this._ring2Check.UseVisualStyleBackColor = true;
			this._ring2Check.CheckedChanged += new System.EventHandler(_ring2Check_CheckedChanged);
			// 
			// _ring1Check
			// 
			this._ring1Check.AutoSize = true;
			this._ring1Check.Checked = true;
			this._ring1Check.CheckState = System.Windows.Forms.CheckState.Checked;
			this._ring1Check.Location = new System.Drawing.Point(6, 92);
			this._ring1Check.Name = "_ring1Check";
			this._ring1Check.Size = new System.Drawing.Size(86, 17);
			this._ring1Check.TabIndex = 2;
			this._ring1Check.Text = "Ring 1(inner)";
			this._ring1Check.UseVisualStyleBackColor = true;
			this._ring1Check.CheckedChanged += new System.EventHandler(_ring1Check_CheckedChanged);
			// 
			// _circleSize
			// 
			this._circleSize.Location = new System.Drawing.Point(111, 24);
			this._circleSize.Maximum = new decimal(new int[] {
            10,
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
            10,
            0,
            0,
            0});
			this._circleSize.ValueChanged += new System.EventHandler(_circleSize_ValueChanged);
			// 
			// _labelCircleSize
			// 
			this._labelCircleSize.AutoSize = true;
			this._labelCircleSize.Location = new System.Drawing.Point(7, 26);
			this._labelCircleSize.Name = "_labelCircleSize";
			this._labelCircleSize.Size = new System.Drawing.Size(53, 13);
			this._labelCircleSize.TabIndex = 0;
			this._labelCircleSize.Text = "CircleSize";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this._VisualizationScaleFactorTextBox);
			this.groupBox1.Controls.Add(this._VisualizationScaleFactorTrackBar);
			this.groupBox1.Location = new System.Drawing.Point(8, 627);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(289, 60);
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
			this._VisualizationScaleFactorTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._VisualizationScaleFactorTrackBar.Cursor = System.Windows.Forms.Cursors.Default;
			this._VisualizationScaleFactorTrackBar.LargeChange = 1;
			this._VisualizationScaleFactorTrackBar.Location = new System.Drawing.Point(36, 15);
			this._VisualizationScaleFactorTrackBar.Maximum = 60;
			this._VisualizationScaleFactorTrackBar.Name = "_VisualizationScaleFactorTrackBar";
			this._VisualizationScaleFactorTrackBar.Size = new System.Drawing.Size(247, 45);
			this._VisualizationScaleFactorTrackBar.TabIndex = 20;
			this._VisualizationScaleFactorTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this._VisualizationScaleFactorTrackBar.Scroll += new System.EventHandler(_VisualizationScaleFactorTrackBar_Scroll);
			// 
			// GoToAdvancedOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.GoToOptions);
			this.Name = "GoToAdvancedOptions";
			this.Size = new System.Drawing.Size(371, 690);
			this.Load += new System.EventHandler(GoToAdvancedOptions_Load);
			this.Controls.SetChildIndex(this._cbUseIndividualSensitivity, 0);
			this.Controls.SetChildIndex(this.soundCheck, 0);
			this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
			this.Controls.SetChildIndex(this.DifficultyLabel, 0);
			this.Controls.SetChildIndex(this.General, 0);
			this.Controls.SetChildIndex(this.GoToOptions, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.General.ResumeLayout(false);
			this.General.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).EndInit();
			this.GoToOptions.ResumeLayout(false);
			this.GoToOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._numericUpDownTargetTimeCollided)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._circleSize)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._VisualizationScaleFactorTrackBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
