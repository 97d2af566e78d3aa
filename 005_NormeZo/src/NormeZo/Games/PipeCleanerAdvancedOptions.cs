/*
 * Provides the WinForms options panel for the pipe-cleaner game, adding level scale, spawn
 * frequency, sprite scaling, maximum dirt and warning sound controls to the inherited advanced
 * options. Difficulty presets and these controls are kept in step both ways: choosing difficulty
 * 0, 1 or 2 writes that preset into the controls, and moving any preset-bound control off its
 * preset switches the difficulty combobox to index 3. saveOptions walks the key-to-control map
 * that optionsReferDatabaseInformation builds and writes one XML child per mapped control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    public class PipeCleanerAdvancedOptions : GameMetaAdvancedOptions
    {
        private Label _levelScaleLabel;

        /// <summary>
        /// Range 1 to 10, starting at 9; the presets for difficulty 0, 1 and 2 set it to 9, 5 and
        /// 2.
        /// </summary>
        public NumericUpDown _levelScaleOption;

        /// <summary>
        /// Range 1 to 10, starting at 2; the presets for difficulty 0, 1 and 2 set it to 2, 5 and
        /// 8.
        /// </summary>
        public NumericUpDown _unitSpawnFrequency;
        private Label _unitSpawnFrequencyLabel;

        /// <summary>
        /// Selected index 0, 1 or 2 picks small, medium or big, in the order the constructor adds
        /// the items.
        /// </summary>
        public ComboBox _spriteScalingComboBox;
        private Label _spriteScalingLabel;

        /// <summary>
        /// Range 5 to 25, starting at 25; the presets for difficulty 0, 1 and 2 set it to 25, 20
        /// and 15.
        /// </summary>
        public NumericUpDown maximumDirt;
        private Label maximumDirtLabel;

        public CheckBox warningSound;

        private GroupBox _pipeCleanerOptions;

        public PipeCleanerAdvancedOptions()
        {
            InitializeComponent();
            // The items must be added in this order, because the presets and defaults refer to
            // them by index, where index 2 is big.
            _spriteScalingComboBox.Items.Add(Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Small);
            _spriteScalingComboBox.Items.Add(Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Medium);
            _spriteScalingComboBox.Items.Add(Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Big);
            // This runs after the items are added, because the defaults select index 2, which
            // needs three items in the list.
            loadDefaultSettings(this);
        }

        /// <summary>
        /// Creates empty Dictionary in _optionsControls to match optionNames with the Controls. After that
        /// it calls the function with the datahandler to take a look in the database information.
        /// </summary>
        public override void optionsReferDatabaseInformation()
        {
            // A new dictionary is built on every call, so calling this again does not throw on
            // duplicate keys from Add.
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("LevelScale", _levelScaleOption);
            _optionsControls.Add("SpriteScale", _spriteScalingComboBox);
            _optionsControls.Add("UnitSpawnFrequency", _unitSpawnFrequency);
            _optionsControls.Add("MaximumDirt", maximumDirt);
            _optionsControls.Add("WarningSound", warningSound);

            optionsReferDatabaseInformation(this);
        }

        /// <summary>
        /// Method to load Default Settings
        /// </summary>
        /// <param name="AdvancedOptions">AdvancedOptions where the default settings should be loaded</param>
        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            // Applies the base defaults, then selects sprite scaling index 2. The argument must be
            // a PipeCleanerAdvancedOptions, because otherwise the as-cast gives null and the
            // assignment throws.
            base.loadDefaultSettings(AdvancedOptions);
            ((AdvancedOptions as PipeCleanerAdvancedOptions)._spriteScalingComboBox).SelectedIndex = 2;
        }

        /// <summary>
        /// Builds an element named shortName with one child per mapped control. For example, a
        /// level scale of 9 and a checked warning sound give LevelScale 9 and WarningSound true.
        /// </summary>
        public override XElement saveOptions(string shortName)
        {
            var output = new XElement(shortName);
            // Matching uses the exact runtime type, so a control of a derived type writes nothing.
            // NumericUpDown values are cast to int, which drops any fraction. A ComboBox stores
            // its selected index, not its text.
            foreach (var element in _optionsControls)
                if (element.Value.GetType() == typeof(NumericUpDown))
                    output.Add(new XElement(new XElement(element.Key, (int)(element.Value as NumericUpDown).Value)));
                else if (element.Value.GetType() == typeof(TrackBar))
                    output.Add(new XElement(new XElement(element.Key, (element.Value as TrackBar).Value)));
                else if (element.Value.GetType() == typeof(CheckBox))
                    output.Add(new XElement(new XElement(element.Key, (element.Value as CheckBox).Checked)));
                else if (element.Value.GetType() == typeof(ComboBox))
                    output.Add(new XElement(new XElement(element.Key,
                        (element.Value as ComboBox).SelectedIndex)));
            return output;
        }

        /// <summary>
        ///     This method makes sure that after a difficulty changing, also the advanced options changes.
        /// </summary>
        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            // Each assignment below fires that control's change handler. The handler compares the
            // new value with the preset for the combobox's current index and switches to index 3
            // if they differ. Any other Difficulty value leaves the controls as they are.
            switch (Difficulty)
            {
                case 0:
                    _unitSpawnFrequency.Value = 2;
                    _levelScaleOption.Value = 9;
                    _spriteScalingComboBox.SelectedIndex = 2;
                    maximumDirt.Value = 25;
                    break;
                case 1:
                    _unitSpawnFrequency.Value = 5;
                    _levelScaleOption.Value = 5;
                    _spriteScalingComboBox.SelectedIndex = 1;
                    maximumDirt.Value = 20;
                    break;
                case 2:
                    _unitSpawnFrequency.Value = 8;
                    _levelScaleOption.Value = 2;
                    _spriteScalingComboBox.SelectedIndex = 0;
                    maximumDirt.Value = 15;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the control ranges and starting values, which match the difficulty 0 preset, and
        /// wires each control's change handler. It also places the group box below the inherited
        /// controls.
        /// </summary>
        private void InitializeComponent()
        {
            this._pipeCleanerOptions = new System.Windows.Forms.GroupBox();
            this.warningSound = new System.Windows.Forms.CheckBox();
            this._spriteScalingComboBox = new System.Windows.Forms.ComboBox();
            this.maximumDirt = new System.Windows.Forms.NumericUpDown();
            this._unitSpawnFrequency = new System.Windows.Forms.NumericUpDown();
            this._levelScaleOption = new System.Windows.Forms.NumericUpDown();
            this._spriteScalingLabel = new System.Windows.Forms.Label();
            this.maximumDirtLabel = new System.Windows.Forms.Label();
            this._unitSpawnFrequencyLabel = new System.Windows.Forms.Label();
            this._levelScaleLabel = new System.Windows.Forms.Label();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this._pipeCleanerOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maximumDirt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._unitSpawnFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._levelScaleOption)).BeginInit();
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
            // _comboBoxDifficulty
            // 
            this._comboBoxDifficulty.SelectedIndexChanged += new System.EventHandler(this.difficultyChangedHandler);
            // 
            // soundCheck
            // 
            this.soundCheck.Checked = true;
            this.soundCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.soundCheck.Size = new System.Drawing.Size(76, 20);
            this.soundCheck.Text = "Sound?";
            // 
            // _pipeCleanerOptions
            // 
            this._pipeCleanerOptions.Controls.Add(this.warningSound);
            this._pipeCleanerOptions.Controls.Add(this._spriteScalingComboBox);
            this._pipeCleanerOptions.Controls.Add(this.maximumDirt);
            this._pipeCleanerOptions.Controls.Add(this._unitSpawnFrequency);
            this._pipeCleanerOptions.Controls.Add(this._levelScaleOption);
            this._pipeCleanerOptions.Controls.Add(this._spriteScalingLabel);
            this._pipeCleanerOptions.Controls.Add(this.maximumDirtLabel);
            this._pipeCleanerOptions.Controls.Add(this._unitSpawnFrequencyLabel);
            this._pipeCleanerOptions.Controls.Add(this._levelScaleLabel);
            this._pipeCleanerOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._pipeCleanerOptions.Location = new System.Drawing.Point(11, 355);
            this._pipeCleanerOptions.Name = "_pipeCleanerOptions";
            this._pipeCleanerOptions.Size = new System.Drawing.Size(367, 158);
            this._pipeCleanerOptions.TabIndex = 12;
            this._pipeCleanerOptions.TabStop = false;
            this._pipeCleanerOptions.Text = "PipecleanerOptions";
            // 
            // warningSound
            // 
            this.warningSound.AutoSize = true;
            this.warningSound.Checked = true;
            this.warningSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this.warningSound.Location = new System.Drawing.Point(243, 35);
            this.warningSound.Name = "warningSound";
            this.warningSound.Size = new System.Drawing.Size(104, 20);
            this.warningSound.TabIndex = 3;
            this.warningSound.Text = "warnSound?";
            this.warningSound.UseVisualStyleBackColor = true;
            // 
            // _spriteScalingComboBox
            // 
            this._spriteScalingComboBox.FormattingEnabled = true;
            this._spriteScalingComboBox.Location = new System.Drawing.Point(148, 89);
            this._spriteScalingComboBox.Name = "_spriteScalingComboBox";
            this._spriteScalingComboBox.Size = new System.Drawing.Size(59, 24);
            this._spriteScalingComboBox.TabIndex = 2;
            this._spriteScalingComboBox.SelectedIndexChanged += new System.EventHandler(this._spriteScalingComboBox_SelectedIndexChanged);
            // 
            // maximumDirt
            // 
            this.maximumDirt.Location = new System.Drawing.Point(148, 119);
            this.maximumDirt.Maximum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.maximumDirt.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.maximumDirt.Name = "maximumDirt";
            this.maximumDirt.Size = new System.Drawing.Size(59, 22);
            this.maximumDirt.TabIndex = 1;
            this.maximumDirt.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.maximumDirt.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.maximumDirt.ValueChanged += new System.EventHandler(this.maximumDirt_ValueChanged);
            // 
            // _unitSpawnFrequency
            // 
            this._unitSpawnFrequency.Location = new System.Drawing.Point(148, 59);
            this._unitSpawnFrequency.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._unitSpawnFrequency.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._unitSpawnFrequency.Name = "_unitSpawnFrequency";
            this._unitSpawnFrequency.Size = new System.Drawing.Size(59, 22);
            this._unitSpawnFrequency.TabIndex = 1;
            this._unitSpawnFrequency.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._unitSpawnFrequency.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this._unitSpawnFrequency.ValueChanged += new System.EventHandler(this._unitSpawnFrequency_ValueChanged);
            // 
            // _levelScaleOption
            // 
            this._levelScaleOption.Location = new System.Drawing.Point(148, 33);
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
            this._levelScaleOption.Size = new System.Drawing.Size(59, 22);
            this._levelScaleOption.TabIndex = 1;
            this._levelScaleOption.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._levelScaleOption.Value = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this._levelScaleOption.ValueChanged += new System.EventHandler(this._levelScaleOption_ValueChanged);
            // 
            // _spriteScalingLabel
            // 
            this._spriteScalingLabel.AutoSize = true;
            this._spriteScalingLabel.Location = new System.Drawing.Point(16, 92);
            this._spriteScalingLabel.Name = "_spriteScalingLabel";
            this._spriteScalingLabel.Size = new System.Drawing.Size(91, 16);
            this._spriteScalingLabel.TabIndex = 0;
            this._spriteScalingLabel.Text = "Sprite Scaling";
            // 
            // maximumDirtLabel
            // 
            this.maximumDirtLabel.AutoSize = true;
            this.maximumDirtLabel.Location = new System.Drawing.Point(16, 121);
            this.maximumDirtLabel.Name = "maximumDirtLabel";
            this.maximumDirtLabel.Size = new System.Drawing.Size(59, 16);
            this.maximumDirtLabel.TabIndex = 0;
            this.maximumDirtLabel.Text = "max. Dirt";
            // 
            // _unitSpawnFrequencyLabel
            // 
            this._unitSpawnFrequencyLabel.AutoSize = true;
            this._unitSpawnFrequencyLabel.Location = new System.Drawing.Point(16, 61);
            this._unitSpawnFrequencyLabel.Name = "_unitSpawnFrequencyLabel";
            this._unitSpawnFrequencyLabel.Size = new System.Drawing.Size(116, 16);
            this._unitSpawnFrequencyLabel.TabIndex = 0;
            this._unitSpawnFrequencyLabel.Text = "Spawn Frequency";
            // 
            // _levelScaleLabel
            // 
            this._levelScaleLabel.AutoSize = true;
            this._levelScaleLabel.Location = new System.Drawing.Point(16, 35);
            this._levelScaleLabel.Name = "_levelScaleLabel";
            this._levelScaleLabel.Size = new System.Drawing.Size(76, 16);
            this._levelScaleLabel.TabIndex = 0;
            this._levelScaleLabel.Text = "LevelScale";
            // 
            // PipeCleanerAdvancedOptions
            // 
            this.Controls.Add(this._pipeCleanerOptions);
            this.Name = "PipeCleanerAdvancedOptions";
            this.Size = new System.Drawing.Size(389, 523);
            this.Load += new System.EventHandler(this.PipeCleanerAdvancedOptions_Load);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._pipeCleanerOptions, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._pipeCleanerOptions.ResumeLayout(false);
            this._pipeCleanerOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maximumDirt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._unitSpawnFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._levelScaleOption)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Replaces the designer captions with resource strings once the control loads. It also
        /// subscribes difficultyChangedHandler to the difficulty combobox.
        /// </summary>
        private void PipeCleanerAdvancedOptions_Load(object sender, EventArgs e)
        {
            _comboBoxDifficulty.SelectedIndexChanged += difficultyChangedHandler;
            _pipeCleanerOptions.Text = Resource.S_PipeCleanerAdvancedOptions_Text;
            _unitSpawnFrequencyLabel.Text = Resource.S_PipeCleanerAdvancedOptions_UnitSpawnFrequency_Text;
            _spriteScalingLabel.Text = Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Text;
            _levelScaleLabel.Text = Resource.S_PipeCleanerAdvancedOptions_LevelScaling_Text;
            maximumDirtLabel.Text = Resource.S_PipeCleanerAdvancedOptions_maxDirt_Text;
            warningSound.Text = Resource.S_PipeCleanerAdvancedOptions_warningSound;
        }

        /// <summary>
        /// Like the other three change handlers, this keeps the difficulty selection honest. If the
        /// selected difficulty is 0, 1 or 2 and the new value differs from that preset, the
        /// difficulty is switched to index 3. That change raises SelectedIndexChanged again.
        /// </summary>
        private void _levelScaleOption_ValueChanged(object sender, EventArgs e)
        {
            // For example, at index 1 a level scale of 5 keeps the selection, while 6 switches it
            // to index 3. At index 3 or higher, nothing changes.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: //einfach
                    if (_levelScaleOption.Value != 9)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 1://mittel
                    if (_levelScaleOption.Value != 5)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 2://schwer
                    if (_levelScaleOption.Value != 2)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        private void _unitSpawnFrequency_ValueChanged(object sender, EventArgs e)
        {
            // The preset spawn frequencies are 2, 5 and 8 for difficulty indices 0, 1 and 2.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: //einfach
                    if (_unitSpawnFrequency.Value != 2)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 1://mittel
                    if (_unitSpawnFrequency.Value != 5)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 2://schwer
                    if (_unitSpawnFrequency.Value != 8)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        private void _spriteScalingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The preset sprite indices run the opposite way to difficulty: index 2 (big) for
            // difficulty 0, 1 for 1, and 0 (small) for 2.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: //einfach
                    if (_spriteScalingComboBox.SelectedIndex != 2)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 1://mittel
                    if (_spriteScalingComboBox.SelectedIndex != 1)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 2://schwer
                    if (_spriteScalingComboBox.SelectedIndex != 0)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        private void maximumDirt_ValueChanged(object sender, EventArgs e)
        {
            // The preset dirt maximums are 25, 20 and 15 for difficulty indices 0, 1 and 2. At
            // difficulty 0, lowering the value to 24 switches the selection to index 3.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0: //einfach
                    if (maximumDirt.Value != 25)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 1://mittel
                    if (maximumDirt.Value != 20)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                case 2://schwer
                    if (maximumDirt.Value != 15)
                    {
                        _comboBoxDifficulty.SelectedIndex = 3;
                        return;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
