namespace NormeZo.Games
{
	partial class RaindropsAdvancedOptions
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._RaindropsOptionsGroupBox = new System.Windows.Forms.GroupBox();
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
			this.droprateLabel = new System.Windows.Forms.Label();
			this._dropRate = new System.Windows.Forms.NumericUpDown();
			this.ballspeedLabel = new System.Windows.Forms.Label();
			this._ballSpeed = new System.Windows.Forms.NumericUpDown();
			this.General.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
			this._RaindropsOptionsGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._lowerSideTrack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._upperSideTrack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dropRate)).BeginInit();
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
			// _RaindropsOptionsGroupBox
			// 
			this._RaindropsOptionsGroupBox.Controls.Add(this._lowerSideMask);
			this._RaindropsOptionsGroupBox.Controls.Add(this._upperSideMask);
			this._RaindropsOptionsGroupBox.Controls.Add(this._upperSideTrack);
			this._RaindropsOptionsGroupBox.Controls.Add(this._leftShowMore);
			this._RaindropsOptionsGroupBox.Controls.Add(this._rightShowLess);
			this._RaindropsOptionsGroupBox.Controls.Add(this._rightHalfLabel);
			this._RaindropsOptionsGroupBox.Controls.Add(this._leftShowLess);
			this._RaindropsOptionsGroupBox.Controls.Add(this._rightShowMore);
			this._RaindropsOptionsGroupBox.Controls.Add(this._leftHalfLabel);
			this._RaindropsOptionsGroupBox.Controls.Add(this.droprateLabel);
			this._RaindropsOptionsGroupBox.Controls.Add(this._dropRate);
			this._RaindropsOptionsGroupBox.Controls.Add(this.ballspeedLabel);
			this._RaindropsOptionsGroupBox.Controls.Add(this._ballSpeed);
			this._RaindropsOptionsGroupBox.Controls.Add(this._lowerSideTrack);
			this._RaindropsOptionsGroupBox.Location = new System.Drawing.Point(12, 369);
			this._RaindropsOptionsGroupBox.Margin = new System.Windows.Forms.Padding(4);
			this._RaindropsOptionsGroupBox.Name = "_RaindropsOptionsGroupBox";
			this._RaindropsOptionsGroupBox.Padding = new System.Windows.Forms.Padding(4);
			this._RaindropsOptionsGroupBox.Size = new System.Drawing.Size(367, 292);
			this._RaindropsOptionsGroupBox.TabIndex = 12;
			this._RaindropsOptionsGroupBox.TabStop = false;
			this._RaindropsOptionsGroupBox.Text = "Raindrops Options";
			// 
			// _lowerSideMask
			// 
			this._lowerSideMask.Location = new System.Drawing.Point(193, 204);
			this._lowerSideMask.Margin = new System.Windows.Forms.Padding(4);
			this._lowerSideMask.Name = "_lowerSideMask";
			this._lowerSideMask.ReadOnly = true;
			this._lowerSideMask.Size = new System.Drawing.Size(83, 22);
			this._lowerSideMask.TabIndex = 15;
			// 
			// _upperSideMask
			// 
			this._upperSideMask.Location = new System.Drawing.Point(193, 112);
			this._upperSideMask.Margin = new System.Windows.Forms.Padding(4);
			this._upperSideMask.Name = "_upperSideMask";
			this._upperSideMask.ReadOnly = true;
			this._upperSideMask.Size = new System.Drawing.Size(83, 22);
			this._upperSideMask.TabIndex = 16;
			// 
			// _lowerSideTrack
			// 
			this._lowerSideTrack.Location = new System.Drawing.Point(81, 235);
			this._lowerSideTrack.Margin = new System.Windows.Forms.Padding(4);
			this._lowerSideTrack.Maximum = 30;
			this._lowerSideTrack.Name = "_lowerSideTrack";
			this._lowerSideTrack.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this._lowerSideTrack.Size = new System.Drawing.Size(225, 61);
			this._lowerSideTrack.TabIndex = 14;
			// 
			// _upperSideTrack
			// 
			this._upperSideTrack.Location = new System.Drawing.Point(81, 138);
			this._upperSideTrack.Margin = new System.Windows.Forms.Padding(4);
			this._upperSideTrack.Maximum = 30;
			this._upperSideTrack.Name = "_upperSideTrack";
			this._upperSideTrack.Size = new System.Drawing.Size(225, 61);
			this._upperSideTrack.TabIndex = 13;
			// 
			// _leftShowMore
			// 
			this._leftShowMore.AutoSize = true;
			this._leftShowMore.Location = new System.Drawing.Point(30, 142);
			this._leftShowMore.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._leftShowMore.Name = "_leftShowMore";
			this._leftShowMore.Size = new System.Drawing.Size(31, 16);
			this._leftShowMore.TabIndex = 12;
			this._leftShowMore.Text = "weit";
			// 
			// _rightShowLess
			// 
			this._rightShowLess.AutoSize = true;
			this._rightShowLess.Location = new System.Drawing.Point(19, 238);
			this._rightShowLess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._rightShowLess.Name = "_rightShowLess";
			this._rightShowLess.Size = new System.Drawing.Size(43, 16);
			this._rightShowLess.TabIndex = 8;
			this._rightShowLess.Text = "enger";
			// 
			// _rightHalfLabel
			// 
			this._rightHalfLabel.AutoSize = true;
			this._rightHalfLabel.Location = new System.Drawing.Point(77, 201);
			this._rightHalfLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._rightHalfLabel.Name = "_rightHalfLabel";
			this._rightHalfLabel.Size = new System.Drawing.Size(89, 16);
			this._rightHalfLabel.TabIndex = 7;
			this._rightHalfLabel.Text = "Rechte Hälfte";
			// 
			// _leftShowLess
			// 
			this._leftShowLess.AutoSize = true;
			this._leftShowLess.Location = new System.Drawing.Point(314, 142);
			this._leftShowLess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._leftShowLess.Name = "_leftShowLess";
			this._leftShowLess.Size = new System.Drawing.Size(31, 16);
			this._leftShowLess.TabIndex = 10;
			this._leftShowLess.Text = "eng";
			// 
			// _rightShowMore
			// 
			this._rightShowMore.AutoSize = true;
			this._rightShowMore.Location = new System.Drawing.Point(305, 238);
			this._rightShowMore.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._rightShowMore.Name = "_rightShowMore";
			this._rightShowMore.Size = new System.Drawing.Size(43, 16);
			this._rightShowMore.TabIndex = 9;
			this._rightShowMore.Text = "weiter";
			// 
			// _leftHalfLabel
			// 
			this._leftHalfLabel.AutoSize = true;
			this._leftHalfLabel.Location = new System.Drawing.Point(77, 116);
			this._leftHalfLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this._leftHalfLabel.Name = "_leftHalfLabel";
			this._leftHalfLabel.Size = new System.Drawing.Size(78, 16);
			this._leftHalfLabel.TabIndex = 11;
			this._leftHalfLabel.Text = "Linke Hälfte";
			// 
			// droprateLabel
			// 
			this.droprateLabel.AutoSize = true;
			this.droprateLabel.Location = new System.Drawing.Point(8, 68);
			this.droprateLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.droprateLabel.Name = "droprateLabel";
			this.droprateLabel.Size = new System.Drawing.Size(61, 16);
			this.droprateLabel.TabIndex = 1;
			this.droprateLabel.Text = "Droprate";
			// 
			// _dropRate
			// 
			this._dropRate.Location = new System.Drawing.Point(153, 65);
			this._dropRate.Margin = new System.Windows.Forms.Padding(4);
			this._dropRate.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this._dropRate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this._dropRate.Name = "_dropRate";
			this._dropRate.Size = new System.Drawing.Size(77, 22);
			this._dropRate.TabIndex = 0;
			this._dropRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this._dropRate.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this._dropRate.ValueChanged += new System.EventHandler(this._dropRate_ValueChanged);
			// 
			// ballspeedLabel
			// 
			this.ballspeedLabel.AutoSize = true;
			this.ballspeedLabel.Location = new System.Drawing.Point(8, 26);
			this.ballspeedLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.ballspeedLabel.Name = "ballspeedLabel";
			this.ballspeedLabel.Size = new System.Drawing.Size(70, 16);
			this.ballspeedLabel.TabIndex = 1;
			this.ballspeedLabel.Text = "Ballspeed";
			// 
			// _ballSpeed
			// 
			this._ballSpeed.Location = new System.Drawing.Point(153, 23);
			this._ballSpeed.Margin = new System.Windows.Forms.Padding(4);
			this._ballSpeed.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this._ballSpeed.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this._ballSpeed.Name = "_ballSpeed";
			this._ballSpeed.Size = new System.Drawing.Size(77, 22);
			this._ballSpeed.TabIndex = 0;
			this._ballSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this._ballSpeed.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this._ballSpeed.ValueChanged += new System.EventHandler(this._ballSpeed_ValueChanged);
			// 
			// RaindropsAdvancedOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._RaindropsOptionsGroupBox);
			this.Margin = new System.Windows.Forms.Padding(5);
			this.Name = "RaindropsAdvancedOptions";
			this.Size = new System.Drawing.Size(394, 672);
			this.Load += new System.EventHandler(this.RaindropsAdvancedOptions_Load);
			this.Controls.SetChildIndex(this._RaindropsOptionsGroupBox, 0);
			this.Controls.SetChildIndex(this.soundCheck, 0);
			this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
			this.Controls.SetChildIndex(this.DifficultyLabel, 0);
			this.Controls.SetChildIndex(this.General, 0);
			this.General.ResumeLayout(false);
			this.General.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
			this._RaindropsOptionsGroupBox.ResumeLayout(false);
			this._RaindropsOptionsGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._lowerSideTrack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._upperSideTrack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dropRate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._ballSpeed)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.GroupBox _RaindropsOptionsGroupBox;
		private System.Windows.Forms.Label ballspeedLabel;
		public System.Windows.Forms.NumericUpDown _ballSpeed;
		private System.Windows.Forms.Label droprateLabel;
		public System.Windows.Forms.NumericUpDown _dropRate;
		private System.Windows.Forms.Label _rightHalfLabel;
		private System.Windows.Forms.Label _leftHalfLabel;
		private System.Windows.Forms.Label _leftShowMore;
		private System.Windows.Forms.Label _leftShowLess;
		private System.Windows.Forms.Label _rightShowLess;
		private System.Windows.Forms.Label _rightShowMore;
		public System.Windows.Forms.MaskedTextBox _lowerSideMask;
		public System.Windows.Forms.MaskedTextBox _upperSideMask;
		public System.Windows.Forms.TrackBar _lowerSideTrack;
		public System.Windows.Forms.TrackBar _upperSideTrack;
	}
}
