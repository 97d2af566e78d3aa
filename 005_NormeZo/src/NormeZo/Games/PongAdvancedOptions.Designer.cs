namespace NormeZo.Games
{
    partial class PongAdvancedOptions
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._PongOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this._lowerSideMask = new System.Windows.Forms.MaskedTextBox();
            this._upperSideMask = new System.Windows.Forms.MaskedTextBox();
            this._lowerSideTrack = new System.Windows.Forms.TrackBar();
            this._upperSideTrack = new System.Windows.Forms.TrackBar();
            this._leftShowMore = new System.Windows.Forms.Label();
            this._rightShowLess = new System.Windows.Forms.Label();
            this._rightHalfLabel = new System.Windows.Forms.Label();
            this._leftShowLess = new System.Windows.Forms.Label();
            this._rightShowMore = new System.Windows.Forms.Label();
            this._leftHalfLabel = new System.Windows.Forms.Label();
            this.enemyspeedLabel = new System.Windows.Forms.Label();
            this._enemyMaxSpeed = new System.Windows.Forms.NumericUpDown();
            this.ballspeedLabel = new System.Windows.Forms.Label();
            this._ballSpeed = new System.Windows.Forms.NumericUpDown();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this._PongOptionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lowerSideTrack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._upperSideTrack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._enemyMaxSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._ballSpeed)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.Margin = new System.Windows.Forms.Padding(5);
            this.PointCheckBox.Size = new System.Drawing.Size(71, 20);
            this.PointCheckBox.Text = "Punkte";
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Margin = new System.Windows.Forms.Padding(5);
            this.TimeCheckBox.Size = new System.Drawing.Size(52, 20);
            this.TimeCheckBox.Text = "Zeit";
            // 
            // General
            // 
            this.General.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.General.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.General.Size = new System.Drawing.Size(355, 116);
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
            this.PointEdit.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.PointEdit.Size = new System.Drawing.Size(75, 22);
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // soundCheck
            // 
            this.soundCheck.Margin = new System.Windows.Forms.Padding(5);
            this.soundCheck.Size = new System.Drawing.Size(76, 20);
            this.soundCheck.Text = "Sound?";
            // 
            // _PongOptionsGroupBox
            // 
            this._PongOptionsGroupBox.Controls.Add(this._lowerSideMask);
            this._PongOptionsGroupBox.Controls.Add(this._upperSideMask);
            this._PongOptionsGroupBox.Controls.Add(this._lowerSideTrack);
            this._PongOptionsGroupBox.Controls.Add(this._upperSideTrack);
            this._PongOptionsGroupBox.Controls.Add(this._leftShowMore);
            this._PongOptionsGroupBox.Controls.Add(this._rightShowLess);
            this._PongOptionsGroupBox.Controls.Add(this._rightHalfLabel);
            this._PongOptionsGroupBox.Controls.Add(this._leftShowLess);
            this._PongOptionsGroupBox.Controls.Add(this._rightShowMore);
            this._PongOptionsGroupBox.Controls.Add(this._leftHalfLabel);
            this._PongOptionsGroupBox.Controls.Add(this.enemyspeedLabel);
            this._PongOptionsGroupBox.Controls.Add(this._enemyMaxSpeed);
            this._PongOptionsGroupBox.Controls.Add(this.ballspeedLabel);
            this._PongOptionsGroupBox.Controls.Add(this._ballSpeed);
            this._PongOptionsGroupBox.Location = new System.Drawing.Point(10, 359);
            this._PongOptionsGroupBox.Margin = new System.Windows.Forms.Padding(4);
            this._PongOptionsGroupBox.Name = "_PongOptionsGroupBox";
            this._PongOptionsGroupBox.Padding = new System.Windows.Forms.Padding(4);
            this._PongOptionsGroupBox.Size = new System.Drawing.Size(385, 304);
            this._PongOptionsGroupBox.TabIndex = 11;
            this._PongOptionsGroupBox.TabStop = false;
            this._PongOptionsGroupBox.Text = "Pong Options";
            // 
            // _lowerSideMask
            // 
            this._lowerSideMask.Location = new System.Drawing.Point(196, 219);
            this._lowerSideMask.Margin = new System.Windows.Forms.Padding(4);
            this._lowerSideMask.Name = "_lowerSideMask";
            this._lowerSideMask.ReadOnly = true;
            this._lowerSideMask.Size = new System.Drawing.Size(83, 22);
            this._lowerSideMask.TabIndex = 6;
            // 
            // _upperSideMask
            // 
            this._upperSideMask.Location = new System.Drawing.Point(196, 127);
            this._upperSideMask.Margin = new System.Windows.Forms.Padding(4);
            this._upperSideMask.Name = "_upperSideMask";
            this._upperSideMask.ReadOnly = true;
            this._upperSideMask.Size = new System.Drawing.Size(83, 22);
            this._upperSideMask.TabIndex = 6;
            // 
            // _lowerSideTrack
            // 
            this._lowerSideTrack.Location = new System.Drawing.Point(84, 250);
            this._lowerSideTrack.Margin = new System.Windows.Forms.Padding(4);
            this._lowerSideTrack.Maximum = 30;
            this._lowerSideTrack.Name = "_lowerSideTrack";
            this._lowerSideTrack.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this._lowerSideTrack.Size = new System.Drawing.Size(225, 61);
            this._lowerSideTrack.TabIndex = 5;
            this._lowerSideTrack.Scroll += new System.EventHandler(this.trackBar2_Scroll);
            // 
            // _upperSideTrack
            // 
            this._upperSideTrack.Location = new System.Drawing.Point(84, 153);
            this._upperSideTrack.Margin = new System.Windows.Forms.Padding(4);
            this._upperSideTrack.Maximum = 30;
            this._upperSideTrack.Name = "_upperSideTrack";
            this._upperSideTrack.Size = new System.Drawing.Size(225, 61);
            this._upperSideTrack.TabIndex = 5;
            // 
            // _leftShowMore
            // 
            this._leftShowMore.AutoSize = true;
            this._leftShowMore.Location = new System.Drawing.Point(33, 157);
            this._leftShowMore.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._leftShowMore.Name = "_leftShowMore";
            this._leftShowMore.Size = new System.Drawing.Size(43, 16);
            this._leftShowMore.TabIndex = 4;
            this._leftShowMore.Text = "weiter";
            this._leftShowMore.Click += new System.EventHandler(this._leftShowMore_Click);
            // 
            // _rightShowLess
            // 
            this._rightShowLess.AutoSize = true;
            this._rightShowLess.Location = new System.Drawing.Point(33, 254);
            this._rightShowLess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._rightShowLess.Name = "_rightShowLess";
            this._rightShowLess.Size = new System.Drawing.Size(43, 16);
            this._rightShowLess.TabIndex = 4;
            this._rightShowLess.Text = "enger";
            this._rightShowLess.Click += new System.EventHandler(this._rightShowLess_Click);
            // 
            // _rightHalfLabel
            // 
            this._rightHalfLabel.AutoSize = true;
            this._rightHalfLabel.Location = new System.Drawing.Point(80, 215);
            this._rightHalfLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._rightHalfLabel.Name = "_rightHalfLabel";
            this._rightHalfLabel.Size = new System.Drawing.Size(86, 16);
            this._rightHalfLabel.TabIndex = 4;
            this._rightHalfLabel.Text = "Untere Hälfte";
            // 
            // _leftShowLess
            // 
            this._leftShowLess.AutoSize = true;
            this._leftShowLess.Location = new System.Drawing.Point(310, 157);
            this._leftShowLess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._leftShowLess.Name = "_leftShowLess";
            this._leftShowLess.Size = new System.Drawing.Size(43, 16);
            this._leftShowLess.TabIndex = 4;
            this._leftShowLess.Text = "enger";
            this._leftShowLess.Click += new System.EventHandler(this._leftShowLess_Click);
            // 
            // _rightShowMore
            // 
            this._rightShowMore.AutoSize = true;
            this._rightShowMore.Location = new System.Drawing.Point(309, 254);
            this._rightShowMore.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._rightShowMore.Name = "_rightShowMore";
            this._rightShowMore.Size = new System.Drawing.Size(43, 16);
            this._rightShowMore.TabIndex = 4;
            this._rightShowMore.Text = "weiter";
            this._rightShowMore.Click += new System.EventHandler(this._rightShowMore_Click);
            // 
            // _leftHalfLabel
            // 
            this._leftHalfLabel.AutoSize = true;
            this._leftHalfLabel.Location = new System.Drawing.Point(80, 130);
            this._leftHalfLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._leftHalfLabel.Name = "_leftHalfLabel";
            this._leftHalfLabel.Size = new System.Drawing.Size(84, 16);
            this._leftHalfLabel.TabIndex = 4;
            this._leftHalfLabel.Text = "Obere Hälfte";
            this._leftHalfLabel.Click += new System.EventHandler(this._leftHalfLabel_Click);
            // 
            // enemyspeedLabel
            // 
            this.enemyspeedLabel.AutoSize = true;
            this.enemyspeedLabel.Location = new System.Drawing.Point(14, 74);
            this.enemyspeedLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.enemyspeedLabel.Name = "enemyspeedLabel";
            this.enemyspeedLabel.Size = new System.Drawing.Size(89, 16);
            this.enemyspeedLabel.TabIndex = 3;
            this.enemyspeedLabel.Text = "Enemyspeed";
            // 
            // _enemyMaxSpeed
            // 
            this._enemyMaxSpeed.Location = new System.Drawing.Point(171, 74);
            this._enemyMaxSpeed.Margin = new System.Windows.Forms.Padding(4);
            this._enemyMaxSpeed.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this._enemyMaxSpeed.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._enemyMaxSpeed.Name = "_enemyMaxSpeed";
            this._enemyMaxSpeed.Size = new System.Drawing.Size(54, 22);
            this._enemyMaxSpeed.TabIndex = 2;
            this._enemyMaxSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._enemyMaxSpeed.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this._enemyMaxSpeed.ValueChanged += new System.EventHandler(this._enemyMaxSpeed_ValueChanged);
            // 
            // ballspeedLabel
            // 
            this.ballspeedLabel.AutoSize = true;
            this.ballspeedLabel.Location = new System.Drawing.Point(14, 37);
            this.ballspeedLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ballspeedLabel.Name = "ballspeedLabel";
            this.ballspeedLabel.Size = new System.Drawing.Size(70, 16);
            this.ballspeedLabel.TabIndex = 3;
            this.ballspeedLabel.Text = "Ballspeed";
            // 
            // _ballSpeed
            // 
            this._ballSpeed.Location = new System.Drawing.Point(171, 31);
            this._ballSpeed.Margin = new System.Windows.Forms.Padding(4);
            this._ballSpeed.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this._ballSpeed.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._ballSpeed.Name = "_ballSpeed";
            this._ballSpeed.Size = new System.Drawing.Size(54, 22);
            this._ballSpeed.TabIndex = 2;
            this._ballSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._ballSpeed.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this._ballSpeed.ValueChanged += new System.EventHandler(this._ballSpeed_ValueChanged);
            // 
            // PongAdvancedOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._PongOptionsGroupBox);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "PongAdvancedOptions";
            this.Size = new System.Drawing.Size(406, 674);
            this.Load += new System.EventHandler(this.PongAdvancedOptions_Load);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this._PongOptionsGroupBox, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._PongOptionsGroupBox.ResumeLayout(false);
            this._PongOptionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lowerSideTrack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._upperSideTrack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._enemyMaxSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._ballSpeed)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox _PongOptionsGroupBox;
        private System.Windows.Forms.Label ballspeedLabel;
        private System.Windows.Forms.Label enemyspeedLabel;
        public System.Windows.Forms.NumericUpDown _ballSpeed;
        public System.Windows.Forms.NumericUpDown _enemyMaxSpeed;
        private System.Windows.Forms.Label _rightShowLess;
        private System.Windows.Forms.Label _leftHalfLabel;
        private System.Windows.Forms.Label _leftShowMore;
        private System.Windows.Forms.Label _rightHalfLabel;
        private System.Windows.Forms.Label _leftShowLess;
        private System.Windows.Forms.Label _rightShowMore;
        public System.Windows.Forms.TrackBar _lowerSideTrack;
        public System.Windows.Forms.TrackBar _upperSideTrack;
        public System.Windows.Forms.MaskedTextBox _upperSideMask;
        public System.Windows.Forms.MaskedTextBox _lowerSideMask;
    }
}
