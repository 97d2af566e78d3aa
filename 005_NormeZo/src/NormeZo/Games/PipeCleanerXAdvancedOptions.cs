/*
 * Adds a game-specific options group to the shared advanced-options control: level scale, unit
 * spawn frequency, sprite scaling, maximum dirt and a warning-sound toggle. Once the control has
 * loaded, choosing difficulty 0, 1 or 2 writes a fixed preset into these controls. Editing any
 * preset control away from that preset's number switches the difficulty box to index 3, which
 * keeps the current values. optionsReferDatabaseInformation maps key names to controls, and
 * saveOptions walks that map, so the map must be built before saving.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    public class PipeCleanerXAdvancedOptions : GameMetaAdvancedOptions
    {

        private Label _levelScaleLabel;
        public NumericUpDown _levelScaleOption;
        public NumericUpDown _unitSpawnFrequency;
        private Label _unitSpawnFrequencyLabel;
        /// <summary>
        /// Holds three items in the order small, medium, big, so SelectedIndex 0, 1 and 2 are what
        /// the presets, the checks and the saved XML use.
        /// </summary>
        public ComboBox _spriteScalingComboBox;
        private Label _spriteScalingLabel;
        public NumericUpDown maximumDirt;
        private Label maximumDirtLabel;
        public CheckBox warningSound;
        private GroupBox _pipeCleanerXOptions;

        public PipeCleanerXAdvancedOptions()
        {
            InitializeComponent();
            // The order of these three adds fixes the index meaning relied on elsewhere;
            // reordering them changes what saved indexes and presets select.
            this._spriteScalingComboBox.Items.Add(Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Small);
            this._spriteScalingComboBox.Items.Add(Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Medium);
            this._spriteScalingComboBox.Items.Add(Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Big);
            // Must follow the adds, because loadDefaultSettings selects index 2, which needs at
            // least three items.
            loadDefaultSettings(this);
        }

        public override void optionsReferDatabaseInformation()
        {
            // A fresh dictionary on each call, so calling again does not make Add throw on a
            // duplicate key; the keys become the XML element names in saveOptions.
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("LevelScale",this._levelScaleOption);
            _optionsControls.Add("SpriteScale",this._spriteScalingComboBox);
            _optionsControls.Add("UnitSpawnFrequency",this._unitSpawnFrequency);
            _optionsControls.Add("MaximumDirt", this.maximumDirt);
            _optionsControls.Add("WarningSound", this.warningSound);

            this.optionsReferDatabaseInformation(this);
        }

        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            // Base defaults are applied first, then the sprite box is set to index 2, matching
            // preset 0. The argument must be a PipeCleanerXAdvancedOptions, or the cast yields
            // null and the assignment throws.
            base.loadDefaultSettings(AdvancedOptions);
            (AdvancedOptions as PipeCleanerXAdvancedOptions)._spriteScalingComboBox.SelectedIndex = 2;
        }

        public override XElement saveOptions(String shortName)
        {
            // The root element takes its name from shortName, which must therefore be a valid XML
            // name.
            XElement xml = new XElement(shortName);

            foreach (KeyValuePair<string, Control> item in _optionsControls)
            {
                // Matches exact types only, so a subclass of these controls, or any other control
                // type, writes no element.
                if (item.Value.GetType() == typeof(NumericUpDown))
                {
                    // The decimal is cast to int, dropping any fraction, so 7.9 would be saved as
                    // 7.
                    xml.Add(new XElement(new XElement(item.Key, (int)(item.Value as NumericUpDown).Value)));
                }
                else if (item.Value.GetType() == typeof(TrackBar))
                {
                    xml.Add(new XElement(new XElement(item.Key, (item.Value as TrackBar).Value)));
                }
                else if (item.Value.GetType() == typeof(CheckBox))
                {
                    // A bool is written as the text true or false.
                    xml.Add(new XElement(new XElement(item.Key, (item.Value as CheckBox).Checked)));
                }
                else if (item.Value.GetType() == typeof(ComboBox))
                {
                    xml.Add(new XElement(new XElement(item.Key, (item.Value as ComboBox).SelectedIndex)));
                }
            }
            return xml;
        }

        /// <summary>
        /// Preset values here must stay equal to the numbers checked in the four value-changed
        /// handlers; otherwise applying a preset would immediately flip the difficulty box to index
        /// 3. Each set value lies inside its control's designer range (level and spawn 1 to 10,
        /// dirt 5 to 25), since NumericUpDown throws on out-of-range values.
        /// </summary>
        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            switch (this.Difficulty)
            {
                default:
                    return;
                case (int)0:
                    this._unitSpawnFrequency.Value = 2;
                    this._levelScaleOption.Value = 9;
                    this._spriteScalingComboBox.SelectedIndex = 2;
                    this.maximumDirt.Value = 25;
                    return;
                case (int)1:
                    this._unitSpawnFrequency.Value = 5;
                    this._levelScaleOption.Value = 5;
                    this._spriteScalingComboBox.SelectedIndex = 1;
                    this.maximumDirt.Value = 20;
                    return;
                case (int)2:
                    this._unitSpawnFrequency.Value = 8;
                    this._levelScaleOption.Value = 2;
                    this._spriteScalingComboBox.SelectedIndex = 0;
                    this.maximumDirt.Value = 15;
                    return;
                // Index 3 leaves every value as it is, so the value handlers can switch to it
                // without their changes being overwritten.
                case (int)3:
                    return;
            }
        }

        private void InitializeComponent()
        {
            this._pipeCleanerXOptions = new System.Windows.Forms.GroupBox();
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
            this._pipeCleanerXOptions.SuspendLayout();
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
            // soundCheck
            // 
            this.soundCheck.Checked = true;
            this.soundCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.soundCheck.Size = new System.Drawing.Size(76, 20);
            this.soundCheck.Text = "Sound?";
            // 
            // _pipeCleanerXOptions
            // 
            this._pipeCleanerXOptions.Controls.Add(this.warningSound);
            this._pipeCleanerXOptions.Controls.Add(this._spriteScalingComboBox);
            this._pipeCleanerXOptions.Controls.Add(this.maximumDirt);
            this._pipeCleanerXOptions.Controls.Add(this._unitSpawnFrequency);
            this._pipeCleanerXOptions.Controls.Add(this._levelScaleOption);
            this._pipeCleanerXOptions.Controls.Add(this._spriteScalingLabel);
            this._pipeCleanerXOptions.Controls.Add(this.maximumDirtLabel);
            this._pipeCleanerXOptions.Controls.Add(this._unitSpawnFrequencyLabel);
            this._pipeCleanerXOptions.Controls.Add(this._levelScaleLabel);
            this._pipeCleanerXOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._pipeCleanerXOptions.Location = new System.Drawing.Point(8, 362);
            this._pipeCleanerXOptions.Name = "_pipeCleanerXOptions";
            this._pipeCleanerXOptions.Size = new System.Drawing.Size(372, 153);
            this._pipeCleanerXOptions.TabIndex = 12;
            this._pipeCleanerXOptions.TabStop = false;
            this._pipeCleanerXOptions.Text = "PipecleanerOptions";
            // 
            // warningSound
            // 
            this.warningSound.AutoSize = true;
            this.warningSound.Checked = true;
            this.warningSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this.warningSound.Location = new System.Drawing.Point(244, 35);
            this.warningSound.Name = "warningSound";
            this.warningSound.Size = new System.Drawing.Size(104, 20);
            this.warningSound.TabIndex = 3;
            this.warningSound.Text = "warnSound?";
            this.warningSound.UseVisualStyleBackColor = true;
            // 
            // _spriteScalingComboBox
            // 
            this._spriteScalingComboBox.FormattingEnabled = true;
            this._spriteScalingComboBox.Location = new System.Drawing.Point(160, 89);
            this._spriteScalingComboBox.Name = "_spriteScalingComboBox";
            this._spriteScalingComboBox.Size = new System.Drawing.Size(59, 24);
            this._spriteScalingComboBox.TabIndex = 2;
            this._spriteScalingComboBox.SelectedIndexChanged += new System.EventHandler(this._spriteScalingComboBox_SelectedIndexChanged);
            // 
            // maximumDirt
            // 
            this.maximumDirt.Location = new System.Drawing.Point(160, 119);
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
            this._unitSpawnFrequency.Location = new System.Drawing.Point(160, 59);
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
            this._levelScaleOption.Location = new System.Drawing.Point(160, 33);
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
            this.Controls.Add(this._pipeCleanerXOptions);
            this.Name = "PipeCleanerXAdvancedOptions";
            this.Size = new System.Drawing.Size(388, 524);
            this.Load += new System.EventHandler(this.PipeCleanerXAdvancedOptions_Load);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._pipeCleanerXOptions, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._pipeCleanerXOptions.ResumeLayout(false);
            this._pipeCleanerXOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maximumDirt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._unitSpawnFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._levelScaleOption)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The difficulty handler is attached only here, so values set in the constructor and by
        /// loadDefaultSettings are not replaced by a preset. Only this group's texts are swapped
        /// for resource strings; the inherited controls keep the texts set in InitializeComponent.
        /// </summary>
        private void PipeCleanerXAdvancedOptions_Load(object sender, EventArgs e)
        {
            this._comboBoxDifficulty.SelectedIndexChanged += new EventHandler(this.difficultyChangedHandler);
            this._pipeCleanerXOptions.Text = Resource.S_PipeCleanerXAdvancedOptions_Text;
            this._unitSpawnFrequencyLabel.Text = Resource.S_PipeCleanerAdvancedOptions_UnitSpawnFrequency_Text;
            this._spriteScalingLabel.Text = Resource.S_PipeCleanerAdvancedOptions_SpriteScaling_Text;
            this._levelScaleLabel.Text = Resource.S_PipeCleanerAdvancedOptions_LevelScaling_Text;
            this.maximumDirtLabel.Text = Resource.S_PipeCleanerAdvancedOptions_maxDirt_Text;
            this.warningSound.Text = Resource.S_PipeCleanerAdvancedOptions_warningSound;
        }

        /// <summary>
        /// While difficulty 0, 1 or 2 is selected, any level scale other than 9, 5 or 2
        /// respectively moves the box to index 3; with index 3 or any other index nothing happens.
        /// Example: at index 1, changing the value from 5 to 6 selects index 3.
        /// </summary>
        private void _levelScaleOption_ValueChanged(object sender, EventArgs e)
        {
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                default:
                    return;
                case (int)0:
                    if (this._levelScaleOption.Value == new decimal(9))
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)1:
                    if (this._levelScaleOption.Value == 5)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)2:
                    if (this._levelScaleOption.Value == 2)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
            }
        }

        /// <summary>
        /// Same rule as level scale, with the preset numbers 2, 5 and 8.
        /// </summary>
        private void _unitSpawnFrequency_ValueChanged(object sender, EventArgs e)
        {
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                default:
                    return;
                case (int)0:
                    if (this._unitSpawnFrequency.Value == 2)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)1:
                    if (this._unitSpawnFrequency.Value == 5)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)2:
                    if (this._unitSpawnFrequency.Value == 8)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
            }
        }

        /// <summary>
        /// Same rule, with the preset indexes 2, 1 and 0, the reverse of the difficulty order.
        /// </summary>
        private void _spriteScalingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                default:
                    return;
                case (int)0:
                    if (this._spriteScalingComboBox.SelectedIndex == 2)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)1:
                    if (this._spriteScalingComboBox.SelectedIndex == 1)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)2:
                    if (this._spriteScalingComboBox.SelectedIndex == 0)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
            }
        }

        /// <summary>
        /// Same rule, with the preset numbers 25, 20 and 15.
        /// </summary>
        private void maximumDirt_ValueChanged(object sender, EventArgs e)
        {
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                default:
                    return;
                case (int)0:
                    if (this.maximumDirt.Value == 25)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)1:
                    if (this.maximumDirt.Value == 20)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
                case (int)2:
                    if (this.maximumDirt.Value == 15)
                        return;
                    this._comboBoxDifficulty.SelectedIndex = 3;
                    return;
            }
        }
    }
}
