namespace NormeZo.Games
{
    partial class StreetPoliceAdvancedOptions
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            // PointEdit
            // 
            this.PointEdit.Location = new System.Drawing.Point(99, 25);
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Location = new System.Drawing.Point(19, 219);
            this.DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // _comboBoxDifficulty
            // 
            this._comboBoxDifficulty.Location = new System.Drawing.Point(15, 238);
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
            this._streetPoliceOptions.Location = new System.Drawing.Point(15, 362);
            this._streetPoliceOptions.Name = "_streetPoliceOptions";
            this._streetPoliceOptions.Size = new System.Drawing.Size(243, 190);
            this._streetPoliceOptions.TabIndex = 12;
            this._streetPoliceOptions.TabStop = false;
            this._streetPoliceOptions.Text = "PrototypeOptions";
            // 
            // carsColliding
            // 
            this.carsColliding.AutoSize = true;
            this.carsColliding.Location = new System.Drawing.Point(12, 167);
            this.carsColliding.Name = "carsColliding";
            this.carsColliding.Size = new System.Drawing.Size(108, 20);
            this.carsColliding.TabIndex = 5;
            this.carsColliding.Text = "carsColliding";
            this.carsColliding.UseVisualStyleBackColor = true;
            // 
            // _backgroundSound
            // 
            this._backgroundSound.AutoSize = true;
            this._backgroundSound.Checked = true;
            this._backgroundSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this._backgroundSound.Location = new System.Drawing.Point(12, 141);
            this._backgroundSound.Name = "_backgroundSound";
            this._backgroundSound.Size = new System.Drawing.Size(140, 20);
            this._backgroundSound.TabIndex = 4;
            this._backgroundSound.Text = "Backgroundsound";
            this._backgroundSound.UseVisualStyleBackColor = true;
            // 
            // warningSound
            // 
            this.warningSound.AutoSize = true;
            this.warningSound.Checked = true;
            this.warningSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this.warningSound.Location = new System.Drawing.Point(12, 115);
            this.warningSound.Name = "warningSound";
            this.warningSound.Size = new System.Drawing.Size(83, 20);
            this.warningSound.TabIndex = 4;
            this.warningSound.Text = "Warning!";
            this.warningSound.UseVisualStyleBackColor = true;
            // 
            // spawnDelay
            // 
            this.spawnDelay.Location = new System.Drawing.Point(181, 83);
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
            this._levelScaleOption.Location = new System.Drawing.Point(181, 57);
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
            this._spawnFactor.Location = new System.Drawing.Point(181, 31);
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
            // StreetPoliceAdvancedOptions
            // 
            this.Controls.Add(this._streetPoliceOptions);
            this.Name = "StreetPoliceAdvancedOptions";
            this.Size = new System.Drawing.Size(369, 562);
            this.Load += new System.EventHandler(this.StreetPoliceAdvancedOptions_Load);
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

        #endregion

        private void StreetPoliceAdvancedOptions_Load(object sender, System.EventArgs e)
        {
            _comboBoxDifficulty.SelectedIndexChanged += new System.EventHandler(this.difficultyChangedHandler);
            this._streetPoliceOptions.Text = NormeZo.Resource.S_StreetPoliceAdvancedOptions_Text;
            this._spawnFactorLabel.Text = NormeZo.Resource.S_StreetPoliceAdvancedOptions_SpawnFactor;
            this._levelScaleLabel.Text = NormeZo.Resource.S_StreetPoliceAdvancedOptions_LevelScale;
            this.warningSound.Text = NormeZo.Resource.S_PipeCleanerAdvancedOptions_warningSound;
            this.spawnDelayLabel.Text = NormeZo.Resource.S_StreetPoliceAdvnacedOptions_SpawnDelay;
            this._backgroundSound.Text = NormeZo.Resource.S_StreetPoliceAdvancedOptions_BackgroundSound_Text;
            this.carsColliding.Text = NormeZo.Resource.S_StreetPoliceAdvancedOptions_CarsColliding_Text;
        }

        private void _spawnFactor_ValueChanged(object sender, System.EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case (int)AdvancedOptionsDifficulty.EASY:
                    if (_spawnFactor.Value != 2)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                case (int)AdvancedOptionsDifficulty.NORMAL:
                    if (_spawnFactor.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                case (int)AdvancedOptionsDifficulty.HARD:
                    if (_spawnFactor.Value != 8)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                default:
                    break;
            }
        }

        private void _levelScaleOption_ValueChanged(object sender, System.EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case (int)AdvancedOptionsDifficulty.EASY:
                    if (_levelScaleOption.Value != 2)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                case (int)AdvancedOptionsDifficulty.NORMAL:
                    if (_levelScaleOption.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                case (int)AdvancedOptionsDifficulty.HARD:
                    if (_levelScaleOption.Value != 8)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;   
                default:
                    break;
            }
        }
        private void spawnDelay_ValueChanged(object sender, System.EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case (int)AdvancedOptionsDifficulty.EASY:
                    if (spawnDelay.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                case (int)AdvancedOptionsDifficulty.NORMAL:
                    if (spawnDelay.Value != 3)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                case (int)AdvancedOptionsDifficulty.HARD:
                    if (spawnDelay.Value != 1)
                        _comboBoxDifficulty.SelectedIndex = (int)AdvancedOptionsDifficulty.CUSTOM;
                    break;
                default:
                    break;
            }
        }
    }
}
