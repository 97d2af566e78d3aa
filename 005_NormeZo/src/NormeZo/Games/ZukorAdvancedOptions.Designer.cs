using System;

namespace NormeZo.Games
{
    partial class ZukorAdvancedOptions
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.zukorGamesList = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.zukorPanel = new System.Windows.Forms.Panel();
            this.threshLbl = new System.Windows.Forms.Label();
            this.threshUpDown = new System.Windows.Forms.NumericUpDown();
            this.exitBtn = new System.Windows.Forms.Button();
            this.stopBtn = new System.Windows.Forms.Button();
            this.pauseBtn = new System.Windows.Forms.Button();
            this.focusBtn = new System.Windows.Forms.Button();
            this.startBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.fullscreenChk = new System.Windows.Forms.CheckBox();
            this.dx9Chk = new System.Windows.Forms.CheckBox();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this.zukorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.threshUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.PointCheckBox.Size = new System.Drawing.Size(60, 17);
            this.PointCheckBox.Text = "Punkte";
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.TimeCheckBox.Size = new System.Drawing.Size(44, 17);
            this.TimeCheckBox.Text = "Zeit";
            // 
            // General
            // 
            this.General.Size = new System.Drawing.Size(300, 94);
            this.General.Text = "Siegbedingungen";
            // 
            // TimeHoursEdit
            // 
            this.TimeHoursEdit.Margin = new System.Windows.Forms.Padding(1);
            // 
            // TimeMinutesEdit
            // 
            this.TimeMinutesEdit.Margin = new System.Windows.Forms.Padding(1);
            // 
            // TimeSecondsEdit
            // 
            this.TimeSecondsEdit.Margin = new System.Windows.Forms.Padding(1);
            // 
            // PointEdit
            // 
            this.PointEdit.Margin = new System.Windows.Forms.Padding(1);
            this.PointEdit.Size = new System.Drawing.Size(201, 20);
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DifficultyLabel.Size = new System.Drawing.Size(70, 13);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // soundCheck
            // 
            this.soundCheck.Margin = new System.Windows.Forms.Padding(2);
            this.soundCheck.Size = new System.Drawing.Size(63, 17);
            this.soundCheck.Text = "Sound?";
            // 
            // zukorGamesList
            // 
            this.zukorGamesList.FormattingEnabled = true;
            this.zukorGamesList.Location = new System.Drawing.Point(4, 268);
            this.zukorGamesList.Name = "zukorGamesList";
            this.zukorGamesList.Size = new System.Drawing.Size(121, 21);
            this.zukorGamesList.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(65, 19);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(165, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Zukor Interactive";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // zukorPanel
            // 
            this.zukorPanel.Controls.Add(this.threshLbl);
            this.zukorPanel.Controls.Add(this.threshUpDown);
            this.zukorPanel.Controls.Add(this.exitBtn);
            this.zukorPanel.Controls.Add(this.stopBtn);
            this.zukorPanel.Controls.Add(this.pauseBtn);
            this.zukorPanel.Controls.Add(this.focusBtn);
            this.zukorPanel.Controls.Add(this.startBtn);
            this.zukorPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.zukorPanel.Location = new System.Drawing.Point(0, 0);
            this.zukorPanel.Margin = new System.Windows.Forms.Padding(0);
            this.zukorPanel.Name = "zukorPanel";
            this.zukorPanel.Size = new System.Drawing.Size(453, 417);
            this.zukorPanel.TabIndex = 13;
            this.zukorPanel.Visible = false;
            // 
            // threshLbl
            // 
            this.threshLbl.AutoSize = true;
            this.threshLbl.Location = new System.Drawing.Point(16, 130);
            this.threshLbl.Name = "threshLbl";
            this.threshLbl.Size = new System.Drawing.Size(128, 13);
            this.threshLbl.TabIndex = 2;
            this.threshLbl.Text = "Difficulty (Lower is harder)";
            // 
            // threshUpDown
            // 
            this.threshUpDown.DecimalPlaces = 2;
            this.threshUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.threshUpDown.Location = new System.Drawing.Point(16, 149);
            this.threshUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.threshUpDown.Minimum = new decimal(new int[] {
            55,
            0,
            0,
            131072});
            this.threshUpDown.Name = "threshUpDown";
            this.threshUpDown.Size = new System.Drawing.Size(54, 20);
            this.threshUpDown.TabIndex = 1;
            this.threshUpDown.Value = new decimal(new int[] {
            55,
            0,
            0,
            131072});
            this.threshUpDown.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // exitBtn
            // 
            this.exitBtn.Location = new System.Drawing.Point(15, 96);
            this.exitBtn.Margin = new System.Windows.Forms.Padding(2);
            this.exitBtn.Name = "exitBtn";
            this.exitBtn.Size = new System.Drawing.Size(120, 22);
            this.exitBtn.TabIndex = 0;
            this.exitBtn.Text = "Exit Game";
            this.exitBtn.UseVisualStyleBackColor = true;
            this.exitBtn.Click += new System.EventHandler(this.exitBtn_Click);
            // 
            // stopBtn
            // 
            this.stopBtn.Location = new System.Drawing.Point(15, 70);
            this.stopBtn.Margin = new System.Windows.Forms.Padding(2);
            this.stopBtn.Name = "stopBtn";
            this.stopBtn.Size = new System.Drawing.Size(120, 22);
            this.stopBtn.TabIndex = 0;
            this.stopBtn.Text = "Stop Game";
            this.stopBtn.UseVisualStyleBackColor = true;
            this.stopBtn.Click += new System.EventHandler(this.stopBtn_Click);
            // 
            // pauseBtn
            // 
            this.pauseBtn.Location = new System.Drawing.Point(15, 44);
            this.pauseBtn.Margin = new System.Windows.Forms.Padding(2);
            this.pauseBtn.Name = "pauseBtn";
            this.pauseBtn.Size = new System.Drawing.Size(120, 22);
            this.pauseBtn.TabIndex = 0;
            this.pauseBtn.Text = "Pause Game";
            this.pauseBtn.UseVisualStyleBackColor = true;
            this.pauseBtn.Click += new System.EventHandler(this.pauseBtn_Click);
            // 
            // focusBtn
            // 
            this.focusBtn.Location = new System.Drawing.Point(130, 18);
            this.focusBtn.Margin = new System.Windows.Forms.Padding(2);
            this.focusBtn.Name = "focusBtn";
            this.focusBtn.Size = new System.Drawing.Size(120, 22);
            this.focusBtn.TabIndex = 0;
            this.focusBtn.Text = "Input Focus";
            this.focusBtn.UseVisualStyleBackColor = true;
            this.focusBtn.Click += new System.EventHandler(this.focusBtn_Click);
            // 
            // startBtn
            // 
            this.startBtn.Location = new System.Drawing.Point(15, 18);
            this.startBtn.Margin = new System.Windows.Forms.Padding(2);
            this.startBtn.Name = "startBtn";
            this.startBtn.Size = new System.Drawing.Size(120, 22);
            this.startBtn.TabIndex = 0;
            this.startBtn.Text = "Start Game";
            this.startBtn.UseVisualStyleBackColor = true;
            this.startBtn.Click += new System.EventHandler(this.startBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 249);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Selected Zukor Game";
            // 
            // fullscreenChk
            // 
            this.fullscreenChk.AutoSize = true;
            this.fullscreenChk.Location = new System.Drawing.Point(131, 270);
            this.fullscreenChk.Name = "fullscreenChk";
            this.fullscreenChk.Size = new System.Drawing.Size(74, 17);
            this.fullscreenChk.TabIndex = 14;
            this.fullscreenChk.Text = "Fullscreen";
            this.fullscreenChk.UseVisualStyleBackColor = true;
            // 
            // dx9Chk
            // 
            this.dx9Chk.AutoSize = true;
            this.dx9Chk.Location = new System.Drawing.Point(131, 400);
            this.dx9Chk.Name = "dx9Chk";
            this.dx9Chk.Size = new System.Drawing.Size(100, 17);
            this.dx9Chk.TabIndex = 14;
            this.dx9Chk.Text = "Force DirectX 9";
            this.dx9Chk.UseVisualStyleBackColor = true;
            // 
            // ZukorAdvancedOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zukorPanel);
            this.Controls.Add(this.dx9Chk);
            this.Controls.Add(this.fullscreenChk);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.zukorGamesList);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ZukorAdvancedOptions";
            this.Size = new System.Drawing.Size(453, 880);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this.zukorGamesList, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.fullscreenChk, 0);
            this.Controls.SetChildIndex(this.dx9Chk, 0);
            this.Controls.SetChildIndex(this.zukorPanel, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this.zukorPanel.ResumeLayout(false);
            this.zukorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.threshUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel zukorPanel;
        private System.Windows.Forms.Button startBtn;
        private System.Windows.Forms.Button pauseBtn;
        private System.Windows.Forms.Button stopBtn;
        private System.Windows.Forms.Label threshLbl;
        private System.Windows.Forms.NumericUpDown threshUpDown;
        private System.Windows.Forms.Button focusBtn;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.ComboBox zukorGamesList;
        private System.Windows.Forms.CheckBox fullscreenChk;
        private System.Windows.Forms.CheckBox dx9Chk;
        private System.Windows.Forms.Button exitBtn;
    }


}
