/*
 * Builds a game-specific options panel on top of a shared advanced-options base, adding three
 * numeric spinners and three check boxes in their own group box. The constructor lays out the
 * controls and then runs the base default-loading step. optionsReferDatabaseInformation maps
 * string keys to these controls, and saveOptions turns that map into XML. Choosing a difficulty
 * fills the spinners with a preset, and editing any spinner away from its preset switches the
 * difficulty combo box to index 3.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{    
    public class StreetPolicePlusAdvancedOptions : GameMetaAdvancedOptions 
    {
        private Label _spawnFactorLabel;
        public NumericUpDown _spawnFactor;
        public NumericUpDown _levelScaleOption;
        private Label _levelScaleLabel;
        public CheckBox warningSound;
        public NumericUpDown spawnDelay;
        private Label spawnDelayLabel;
        public CheckBox _backgroundSound;
        public CheckBox carsColliding;
        private GroupBox _streetPoliceOptions;

        public StreetPolicePlusAdvancedOptions()
            : base()
        {
            InitializeComponent();

            loadDefaultSettings(this);
        }

        /// <summary>
        /// A fresh dictionary is created on each call, so calling this again replaces the map
        /// instead of hitting Add's duplicate-key exception; each key later becomes an XML element
        /// name in saveOptions.
        /// </summary>
        public override void optionsReferDatabaseInformation()
        {
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("SpawnFactor", _spawnFactor);
            _optionsControls.Add("LevelScaling", _levelScaleOption);
            _optionsControls.Add("SpawnDelay", spawnDelay);
            _optionsControls.Add("WarningSound", warningSound);
            _optionsControls.Add("BGSound", _backgroundSound);
            _optionsControls.Add("CarsColliding", carsColliding);

            optionsReferDatabaseInformation(this);
        }
        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            base.loadDefaultSettings(AdvancedOptions);
        }
        /// <summary>
        /// Writes one child per mapped control, in dictionary order, under an element named
        /// shortName. Types are matched exactly, so a control whose runtime type is derived from,
        /// or differs from, these four produces no element. Example: _spawnFactor at 5 gives
        /// &lt;SpawnFactor&gt;5&lt;/SpawnFactor&gt;, and an unchecked carsColliding gives
        /// &lt;CarsColliding&gt;false&lt;/CarsColliding&gt;.
        /// </summary>
        public override XElement saveOptions(string shortName)
        {
            System.Xml.Linq.XElement spielTag = new System.Xml.Linq.XElement(shortName);

            foreach (KeyValuePair<string, Control> pair in _optionsControls)
            {
                if (pair.Value.GetType() == typeof(NumericUpDown))
                {
                    // The decimal spinner value is cast to int, which drops any fractional part.
                    spielTag.Add(new XElement(new XElement(pair.Key, (int)(pair.Value as NumericUpDown).Value)));
                }
                else if (pair.Value.GetType() == typeof(TrackBar))
                {
                    spielTag.Add(new XElement(new XElement(pair.Key, (pair.Value as TrackBar).Value)));
                }
                else if (pair.Value.GetType() == typeof(CheckBox))
                {
                    spielTag.Add(new XElement(new XElement(pair.Key, (pair.Value as CheckBox).Checked)));
                }
                else if (pair.Value.GetType() == typeof(ComboBox))
                {
                    spielTag.Add(new XElement(new XElement(pair.Key, (pair.Value as ComboBox).SelectedIndex)));
                }
            }

            return spielTag;
        }

        #region Events
        /// <summary>
        /// Presets for indices 0 to 2 stay within the spinner ranges (1–10, 1–10, 1–5); any other
        /// value leaves them unchanged. Each assignment raises that spinner's ValueChanged handler,
        /// which compares only its own value with the same preset, so a matching preset does not
        /// move the combo to index 3.
        /// </summary>
        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            switch (Difficulty)
            {
                case 0: // Einfach
                    _levelScaleOption.Value = 2;
                    _spawnFactor.Value = 2;
                    spawnDelay.Value = 5;
                    break;
                case 1: // Normal
                    _levelScaleOption.Value = 5;
                    _spawnFactor.Value = 5;
                    spawnDelay.Value = 3;
                    break;
                case 2: // Schwer
                    _levelScaleOption.Value = 8;
                    _spawnFactor.Value = 8;
                    spawnDelay.Value = 1;
                    break;
                default:
                    break;
            }
        }


        #endregion
        /// <summary>
        /// The initial spinner values (spawn factor 2, level scale 2, spawn delay 5) equal the
        /// index-0 preset, so starting at index 0 shows no custom change.
        /// </summary>
        private void InitializeComponent()
        {
            this._streetPoliceOptions = new System.Windows.Forms.GroupBox();
            this.carsColliding = new System.Windows.Forms.CheckBox();
            this._backgroundSound = new System.Windows.Forms.CheckBox();
            this.warningSound = new System.Windows.Forms.CheckBox();
            this.spawnDelay = new System.Windows.Forms.NumericUpDown();
            this._levelScaleOption = new System.Windows.Forms.NumericUpDown();
            this.spawnDelayLabel = new System.Windows.Forms.Label();
            this._levelScaleLabel = new System.Windows.Forms.Label();
            this._spawnFactor = new System.Windows.Forms.NumericUpDown();
            this._spawnFactorLabel = new System.Windows.Forms.Label();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this._streetPoliceOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spawnDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._levelScaleOption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._spawnFactor)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.Size = new System.Drawing.Size(71, 20);
            this.PointCheckBox.Text = "Punkte";
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Size = new System.Drawing.Size(52, 20);
            this.TimeCheckBox.Text = "Zeit";
            // 
            // General
            // 
            this.General.Text = "Siegbedingungen";
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // soundCheck
            // 
            this.soundCheck.Checked = true;
            this.soundCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.soundCheck.Size = new System.Drawing.Size(76, 20);
            this.soundCheck.Text = "Sound?";
            // 
            // _streetPoliceOptions
            // 
            this._streetPoliceOptions.Controls.Add(this.carsColliding);
            this._streetPoliceOptions.Controls.Add(this._backgroundSound);
            this._streetPoliceOptions.Controls.Add(this.warningSound);
            this._streetPoliceOptions.Controls.Add(this.spawnDelay);
            this._streetPoliceOptions.Controls.Add(this._levelScaleOption);
            this._streetPoliceOptions.Controls.Add(this.spawnDelayLabel);
            this._streetPoliceOptions.Controls.Add(this._levelScaleLabel);
            this._streetPoliceOptions.Controls.Add(this._spawnFactor);
            this._streetPoliceOptions.Controls.Add(this._spawnFactorLabel);
            this._streetPoliceOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._streetPoliceOptions.Location = new System.Drawing.Point(13, 367);
            this._streetPoliceOptions.Name = "_streetPoliceOptions";
            this._streetPoliceOptions.Size = new System.Drawing.Size(256, 197);
            this._streetPoliceOptions.TabIndex = 12;
            this._streetPoliceOptions.TabStop = false;
            this._streetPoliceOptions.Text = "PrototypeOptions";
            // 
            // carsColliding
            // 
            this.carsColliding.AutoSize = true;
            this.carsColliding.Location = new System.Drawing.Point(15, 169);
            this.carsColliding.Name = "carsColliding";
            this.carsColliding.Size = new System.Drawing.Size(108, 20);
            this.carsColliding.TabIndex = 6;
            this.carsColliding.Text = "carsColliding";
            this.carsColliding.UseVisualStyleBackColor = true;
            // 
            // _backgroundSound
            // 
            this._backgroundSound.AutoSize = true;
            this._backgroundSound.Checked = true;
            this._backgroundSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this._backgroundSound.Location = new System.Drawing.Point(15, 142);
            this._backgroundSound.Name = "_backgroundSound";
            this._backgroundSound.Size = new System.Drawing.Size(140, 20);
            this._backgroundSound.TabIndex = 5;
            this._backgroundSound.Text = "Backgroundsound";
            this._backgroundSound.UseVisualStyleBackColor = true;
            // 
            // warningSound
            // 
            this.warningSound.AutoSize = true;
            this.warningSound.Checked = true;
            this.warningSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this.warningSound.Location = new System.Drawing.Point(15, 113);
            this.warningSound.Name = "warningSound";
            this.warningSound.Size = new System.Drawing.Size(83, 20);
            this.warningSound.TabIndex = 4;
            this.warningSound.Text = "Warning!";
            this.warningSound.UseVisualStyleBackColor = true;
            // 
            // spawnDelay
            // 
            this.spawnDelay.Location = new System.Drawing.Point(180, 83);
            this.spawnDelay.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.spawnDelay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spawnDelay.Name = "spawnDelay";
            this.spawnDelay.Size = new System.Drawing.Size(50, 22);
            this.spawnDelay.TabIndex = 3;
            this.spawnDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.spawnDelay.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.spawnDelay.ValueChanged += new System.EventHandler(this.spawnDelay_ValueChanged);
            // 
            // _levelScaleOption
            // 
            this._levelScaleOption.Location = new System.Drawing.Point(180, 57);
            this._levelScaleOption.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._levelScaleOption.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._levelScaleOption.Name = "_levelScaleOption";
            this._levelScaleOption.Size = new System.Drawing.Size(50, 22);
            this._levelScaleOption.TabIndex = 3;
            this._levelScaleOption.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._levelScaleOption.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this._levelScaleOption.ValueChanged += new System.EventHandler(this._levelScaleOption_ValueChanged);
            // 
            // spawnDelayLabel
            // 
            this.spawnDelayLabel.AutoSize = true;
            this.spawnDelayLabel.Location = new System.Drawing.Point(9, 85);
            this.spawnDelayLabel.Name = "spawnDelayLabel";
            this.spawnDelayLabel.Size = new System.Drawing.Size(85, 16);
            this.spawnDelayLabel.TabIndex = 2;
            this.spawnDelayLabel.Text = "SpawnDelay";
            // 
            // _levelScaleLabel
            // 
            this._levelScaleLabel.AutoSize = true;
            this._levelScaleLabel.Location = new System.Drawing.Point(9, 59);
            this._levelScaleLabel.Name = "_levelScaleLabel";
            this._levelScaleLabel.Size = new System.Drawing.Size(76, 16);
            this._levelScaleLabel.TabIndex = 2;
            this._levelScaleLabel.Text = "LevelScale";
            // 
            // _spawnFactor
            // 
            this._spawnFactor.Location = new System.Drawing.Point(180, 31);
            this._spawnFactor.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._spawnFactor.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._spawnFactor.Name = "_spawnFactor";
            this._spawnFactor.Size = new System.Drawing.Size(50, 22);
            this._spawnFactor.TabIndex = 1;
            this._spawnFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._spawnFactor.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this._spawnFactor.ValueChanged += new System.EventHandler(this._spawnFactor_ValueChanged);
            // 
            // _spawnFactorLabel
            // 
            this._spawnFactorLabel.AutoSize = true;
            this._spawnFactorLabel.Location = new System.Drawing.Point(6, 33);
            this._spawnFactorLabel.Name = "_spawnFactorLabel";
            this._spawnFactorLabel.Size = new System.Drawing.Size(90, 16);
            this._spawnFactorLabel.TabIndex = 0;
            this._spawnFactorLabel.Text = "Spawn Factor";
            // 
            // StreetPolicePlusAdvancedOptions
            // 
            this.Controls.Add(this._streetPoliceOptions);
            this.Name = "StreetPolicePlusAdvancedOptions";
            this.Size = new System.Drawing.Size(376, 575);
            this.Load += new System.EventHandler(this.StreetPolicePlusAdvancedOptions_Load);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._streetPoliceOptions, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._streetPoliceOptions.ResumeLayout(false);
            this._streetPoliceOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spawnDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._levelScaleOption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._spawnFactor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The difficulty handler is attached here rather than in the constructor, so selection
        /// changes only apply presets once Load has run. The resource strings then replace the
        /// texts set in InitializeComponent.
        /// </summary>
        private void StreetPolicePlusAdvancedOptions_Load(object sender, EventArgs e)
        {
            _comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);

            _streetPoliceOptions.Text = Resource.S_StreetPolicePlusAdvancedOptions_Text;
            _spawnFactorLabel.Text = Resource.S_StreetPoliceAdvancedOptions_SpawnFactor;
            _levelScaleLabel.Text = Resource.S_StreetPoliceAdvancedOptions_LevelScale;
            warningSound.Text = Resource.S_PipeCleanerAdvancedOptions_warningSound;
            spawnDelayLabel.Text = Resource.S_StreetPoliceAdvnacedOptions_SpawnDelay;
            _backgroundSound.Text = Resource.S_StreetPoliceAdvancedOptions_BackgroundSound_Text;
            carsColliding.Text = Resource.S_StreetPoliceAdvancedOptions_CarsColliding_Text;
        }

        /// <summary>
        /// While the combo is on preset 0, 1 or 2, any spawn factor other than 2, 5 or 8
        /// respectively moves it to index 3. For example, on index 1, raising the value from 5 to 6
        /// selects index 3. On any other index nothing happens.
        /// </summary>
        private void _spawnFactor_ValueChanged(object sender, EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: // einfach
                    if (_spawnFactor.Value != 2)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1: // normal
                    if (_spawnFactor.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2: // schwer
                    if (_spawnFactor.Value != 8)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Same rule as the spawn factor, with level-scale presets 2, 5 and 8 for indices 0, 1 and
        /// 2.
        /// </summary>
        private void _levelScaleOption_ValueChanged(object sender, EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: // einfach
                    if (_levelScaleOption.Value != 2)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1: // normal
                    if (_levelScaleOption.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2: // schwer
                    if (_levelScaleOption.Value != 8)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Same rule, but the delay presets run the other way: 5, 3 and 1 for indices 0, 1 and 2.
        /// </summary>
        private void spawnDelay_ValueChanged(object sender, EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: // einfach
                    if (spawnDelay.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1: // normal
                    if (spawnDelay.Value != 3)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2: // schwer
                    if (spawnDelay.Value != 1)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                default:
                    break;
            }

        }
    }
}
