namespace NormeZo.Games
{
    partial class GameMetaAdvancedOptions
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.PointCheckBox = new System.Windows.Forms.CheckBox();
            this.TimeCheckBox = new System.Windows.Forms.CheckBox();
            this.General = new System.Windows.Forms.GroupBox();
            this.labelMinutes = new System.Windows.Forms.Label();
            this.labelSeconds = new System.Windows.Forms.Label();
            this.labelHours = new System.Windows.Forms.Label();
            this.TimeHoursEdit = new System.Windows.Forms.NumericUpDown();
            this.TimeMinutesEdit = new System.Windows.Forms.NumericUpDown();
            this.TimeSecondsEdit = new System.Windows.Forms.NumericUpDown();
            this.PointEdit = new System.Windows.Forms.NumericUpDown();
            this._infiniteGameWarningLabel = new System.Windows.Forms.Label();
            this.DifficultyLabel = new System.Windows.Forms.Label();
            this._comboBoxDifficulty = new System.Windows.Forms.ComboBox();
            this.soundCheck = new System.Windows.Forms.CheckBox();
            this._gbSensitivity = new System.Windows.Forms.GroupBox();
            this._labelSensitivity = new System.Windows.Forms.Label();
            this._tbSensitivity = new System.Windows.Forms.TrackBar();
            this._cbUseIndividualSensitivity = new System.Windows.Forms.CheckBox();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this._gbSensitivity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.AutoSize = true;
            this.PointCheckBox.Enabled = false;
            this.PointCheckBox.Location = new System.Drawing.Point(7, 27);
            this.PointCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.PointCheckBox.Name = "PointCheckBox";
            this.PointCheckBox.Size = new System.Drawing.Size(69, 21);
            this.PointCheckBox.TabIndex = 5;
            this.PointCheckBox.Text = "Points";
            this.PointCheckBox.UseVisualStyleBackColor = true;
            this.PointCheckBox.CheckedChanged += new System.EventHandler(this.PointCheck_CheckedChanged);
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.AutoSize = true;
            this.TimeCheckBox.Enabled = false;
            this.TimeCheckBox.Location = new System.Drawing.Point(8, 71);
            this.TimeCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.TimeCheckBox.Name = "TimeCheckBox";
            this.TimeCheckBox.Size = new System.Drawing.Size(61, 21);
            this.TimeCheckBox.TabIndex = 6;
            this.TimeCheckBox.Text = "Time";
            this.TimeCheckBox.UseVisualStyleBackColor = true;
            this.TimeCheckBox.CheckedChanged += new System.EventHandler(this.TimeCheck_CheckedChanged);
            // 
            // General
            // 
            this.General.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.General.AutoSize = true;
            this.General.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.General.Controls.Add(this.labelMinutes);
            this.General.Controls.Add(this.labelSeconds);
            this.General.Controls.Add(this.labelHours);
            this.General.Controls.Add(this.TimeHoursEdit);
            this.General.Controls.Add(this.TimeMinutesEdit);
            this.General.Controls.Add(this.TimeSecondsEdit);
            this.General.Controls.Add(this.PointEdit);
            this.General.Controls.Add(this.TimeCheckBox);
            this.General.Controls.Add(this.PointCheckBox);
            this.General.Location = new System.Drawing.Point(6, 4);
            this.General.Margin = new System.Windows.Forms.Padding(4);
            this.General.Name = "General";
            this.General.Padding = new System.Windows.Forms.Padding(4);
            this.General.Size = new System.Drawing.Size(314, 115);
            this.General.TabIndex = 8;
            this.General.TabStop = false;
            // 
            // labelMinutes
            // 
            this.labelMinutes.AutoSize = true;
            this.labelMinutes.Location = new System.Drawing.Point(195, 73);
            this.labelMinutes.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMinutes.Name = "labelMinutes";
            this.labelMinutes.Size = new System.Drawing.Size(30, 17);
            this.labelMinutes.TabIndex = 7;
            this.labelMinutes.Text = "min";
            // 
            // labelSeconds
            // 
            this.labelSeconds.AutoSize = true;
            this.labelSeconds.Location = new System.Drawing.Point(276, 73);
            this.labelSeconds.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSeconds.Name = "labelSeconds";
            this.labelSeconds.Size = new System.Drawing.Size(30, 17);
            this.labelSeconds.TabIndex = 7;
            this.labelSeconds.Text = "sec";
            // 
            // labelHours
            // 
            this.labelHours.AutoSize = true;
            this.labelHours.Location = new System.Drawing.Point(123, 73);
            this.labelHours.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelHours.Name = "labelHours";
            this.labelHours.Size = new System.Drawing.Size(16, 17);
            this.labelHours.TabIndex = 7;
            this.labelHours.Text = "h";
            // 
            // TimeHoursEdit
            // 
            this.TimeHoursEdit.Location = new System.Drawing.Point(75, 70);
            this.TimeHoursEdit.Margin = new System.Windows.Forms.Padding(4);
            this.TimeHoursEdit.Name = "TimeHoursEdit";
            this.TimeHoursEdit.Size = new System.Drawing.Size(45, 22);
            this.TimeHoursEdit.TabIndex = 1;
            this.TimeHoursEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TimeHoursEdit.ValueChanged += new System.EventHandler(this.timeEdit_ValueChanged);
            // 
            // TimeMinutesEdit
            // 
            this.TimeMinutesEdit.Location = new System.Drawing.Point(143, 70);
            this.TimeMinutesEdit.Margin = new System.Windows.Forms.Padding(4);
            this.TimeMinutesEdit.Name = "TimeMinutesEdit";
            this.TimeMinutesEdit.Size = new System.Drawing.Size(48, 22);
            this.TimeMinutesEdit.TabIndex = 2;
            this.TimeMinutesEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TimeMinutesEdit.ValueChanged += new System.EventHandler(this.timeEdit_ValueChanged);
            // 
            // TimeSecondsEdit
            // 
            this.TimeSecondsEdit.Location = new System.Drawing.Point(228, 70);
            this.TimeSecondsEdit.Margin = new System.Windows.Forms.Padding(4);
            this.TimeSecondsEdit.Name = "TimeSecondsEdit";
            this.TimeSecondsEdit.Size = new System.Drawing.Size(48, 22);
            this.TimeSecondsEdit.TabIndex = 3;
            this.TimeSecondsEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TimeSecondsEdit.ValueChanged += new System.EventHandler(this.timeEdit_ValueChanged);
            // 
            // PointEdit
            // 
            this.PointEdit.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.PointEdit.AutoSize = true;
            this.PointEdit.Location = new System.Drawing.Point(90, 27);
            this.PointEdit.Margin = new System.Windows.Forms.Padding(4);
            this.PointEdit.Name = "PointEdit";
            this.PointEdit.Size = new System.Drawing.Size(48, 22);
            this.PointEdit.TabIndex = 0;
            this.PointEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.PointEdit.ValueChanged += new System.EventHandler(this.pointEdit_ValueChanged);
            // 
            // _infiniteGameWarningLabel
            // 
            this._infiniteGameWarningLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._infiniteGameWarningLabel.ForeColor = System.Drawing.Color.Black;
            this._infiniteGameWarningLabel.Location = new System.Drawing.Point(8, 126);
            this._infiniteGameWarningLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._infiniteGameWarningLabel.Name = "_infiniteGameWarningLabel";
            this._infiniteGameWarningLabel.Size = new System.Drawing.Size(316, 77);
            this._infiniteGameWarningLabel.TabIndex = 9;
            this._infiniteGameWarningLabel.Text = "Infinite Game Warning Label";
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.AutoSize = true;
            this.DifficultyLabel.Location = new System.Drawing.Point(19, 222);
            this.DifficultyLabel.Margin = new System.Windows.Forms.Padding(4);
            this.DifficultyLabel.Name = "DifficultyLabel";
            this.DifficultyLabel.Size = new System.Drawing.Size(61, 17);
            this.DifficultyLabel.TabIndex = 11;
            this.DifficultyLabel.Text = "Difficulty";
            // 
            // _comboBoxDifficulty
            // 
            this._comboBoxDifficulty.Location = new System.Drawing.Point(15, 241);
            this._comboBoxDifficulty.Margin = new System.Windows.Forms.Padding(4);
            this._comboBoxDifficulty.Name = "_comboBoxDifficulty";
            this._comboBoxDifficulty.Size = new System.Drawing.Size(160, 24);
            this._comboBoxDifficulty.TabIndex = 0;
            // 
            // soundCheck
            // 
            this.soundCheck.AutoSize = true;
            this.soundCheck.Location = new System.Drawing.Point(213, 243);
            this.soundCheck.Margin = new System.Windows.Forms.Padding(4);
            this.soundCheck.Name = "soundCheck";
            this.soundCheck.Size = new System.Drawing.Size(108, 21);
            this.soundCheck.TabIndex = 12;
            this.soundCheck.Text = "soundCheck";
            this.soundCheck.UseVisualStyleBackColor = true;
            // 
            // _gbSensitivity
            // 
            this._gbSensitivity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this._gbSensitivity.Controls.Add(this._labelSensitivity);
            this._gbSensitivity.Controls.Add(this._tbSensitivity);
            this._gbSensitivity.Location = new System.Drawing.Point(15, 278);
            this._gbSensitivity.Margin = new System.Windows.Forms.Padding(4);
            this._gbSensitivity.Name = "_gbSensitivity";
            this._gbSensitivity.Padding = new System.Windows.Forms.Padding(4);
            this._gbSensitivity.Size = new System.Drawing.Size(283, 79);
            this._gbSensitivity.TabIndex = 16;
            this._gbSensitivity.TabStop = false;
            this._gbSensitivity.Text = "gbSensitivity";
            // 
            // _labelSensitivity
            // 
            this._labelSensitivity.AutoSize = true;
            this._labelSensitivity.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._labelSensitivity.Location = new System.Drawing.Point(8, 50);
            this._labelSensitivity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelSensitivity.Name = "_labelSensitivity";
            this._labelSensitivity.Size = new System.Drawing.Size(71, 17);
            this._labelSensitivity.TabIndex = 13;
            this._labelSensitivity.Text = "Sensitivity";
            // 
            // _tbSensitivity
            // 
            this._tbSensitivity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this._tbSensitivity.BackColor = System.Drawing.SystemColors.Control;
            this._tbSensitivity.Enabled = false;
            this._tbSensitivity.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._tbSensitivity.Location = new System.Drawing.Point(51, 23);
            this._tbSensitivity.Margin = new System.Windows.Forms.Padding(4);
            this._tbSensitivity.Name = "_tbSensitivity";
            this._tbSensitivity.Size = new System.Drawing.Size(216, 61);
            this._tbSensitivity.TabIndex = 14;
            this._tbSensitivity.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // _cbUseIndividualSensitivity
            // 
            this._cbUseIndividualSensitivity.AutoSize = true;
            this._cbUseIndividualSensitivity.Location = new System.Drawing.Point(33, 306);
            this._cbUseIndividualSensitivity.Name = "_cbUseIndividualSensitivity";
            this._cbUseIndividualSensitivity.Size = new System.Drawing.Size(18, 17);
            this._cbUseIndividualSensitivity.TabIndex = 17;
            this._cbUseIndividualSensitivity.UseVisualStyleBackColor = true;
            this._cbUseIndividualSensitivity.CheckedChanged += new System.EventHandler(this._cbUseIndividualSensitivity_CheckedChanged);
            // 
            // GameMetaAdvancedOptions
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._cbUseIndividualSensitivity);
            this.Controls.Add(this._gbSensitivity);
            this.Controls.Add(this.soundCheck);
            this.Controls.Add(this._comboBoxDifficulty);
            this.Controls.Add(this.DifficultyLabel);
            this.Controls.Add(this._infiniteGameWarningLabel);
            this.Controls.Add(this.General);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "GameMetaAdvancedOptions";
            this.Size = new System.Drawing.Size(329, 367);
            this.Load += new System.EventHandler(this.GameMetaAdvancedOptions_Load);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._gbSensitivity.ResumeLayout(false);
            this._gbSensitivity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.CheckBox PointCheckBox;
        public System.Windows.Forms.CheckBox TimeCheckBox;
        public System.Windows.Forms.GroupBox General;
        public System.Windows.Forms.NumericUpDown TimeHoursEdit;
        public System.Windows.Forms.NumericUpDown TimeMinutesEdit;
        public System.Windows.Forms.NumericUpDown TimeSecondsEdit;
        public System.Windows.Forms.NumericUpDown PointEdit;
        private System.Windows.Forms.Label _infiniteGameWarningLabel;
        private System.Windows.Forms.Label labelMinutes;
        private System.Windows.Forms.Label labelSeconds;
        private System.Windows.Forms.Label labelHours;
        public System.Windows.Forms.Label DifficultyLabel;
        public System.Windows.Forms.ComboBox _comboBoxDifficulty;
        public System.Windows.Forms.CheckBox soundCheck;
        private System.Windows.Forms.GroupBox _gbSensitivity;
        private System.Windows.Forms.Label _labelSensitivity;
        public System.Windows.Forms.TrackBar _tbSensitivity;
        public System.Windows.Forms.CheckBox _cbUseIndividualSensitivity;
    }
}
