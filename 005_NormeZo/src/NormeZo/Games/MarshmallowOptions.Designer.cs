namespace NormeZo.Games
{
    partial class MarshmallowOptions
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components =  null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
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
            this._MarshmallowOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this._levelSelectionLabel = new System.Windows.Forms.Label();
            this._levelSelection = new System.Windows.Forms.ComboBox();
            this._movementSpeed = new System.Windows.Forms.TrackBar();
            this._cameraSpeed = new System.Windows.Forms.TrackBar();
            this._restingRadius = new System.Windows.Forms.TrackBar();
            this._cameraSpeedLabel = new System.Windows.Forms.Label();
            this._movementSpeedLabel = new System.Windows.Forms.Label();
            this._restingRadiusLabel = new System.Windows.Forms.Label();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this._MarshmallowOptionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._movementSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._cameraSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._restingRadius)).BeginInit();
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
            this.PointEdit.ValueChanged += new System.EventHandler(this.PointEdit_ValueChanged);
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Location = new System.Drawing.Point(17, 226);
            this.DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // _comboBoxDifficulty
            // 
            this._comboBoxDifficulty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxDifficulty.Location = new System.Drawing.Point(20, 242);
            // 
            // soundCheck
            // 
            this.soundCheck.Size = new System.Drawing.Size(76, 20);
            this.soundCheck.TabIndex = 1;
            this.soundCheck.Text = "Sound?";
            // 
            // _MarshmallowOptionsGroupBox
            // 
            this._MarshmallowOptionsGroupBox.Controls.Add(this._levelSelectionLabel);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._levelSelection);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._movementSpeed);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._cameraSpeed);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._restingRadius);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._cameraSpeedLabel);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._movementSpeedLabel);
            this._MarshmallowOptionsGroupBox.Controls.Add(this._restingRadiusLabel);
            this._MarshmallowOptionsGroupBox.Location = new System.Drawing.Point(13, 365);
            this._MarshmallowOptionsGroupBox.Name = "_MarshmallowOptionsGroupBox";
            this._MarshmallowOptionsGroupBox.Size = new System.Drawing.Size(383, 191);
            this._MarshmallowOptionsGroupBox.TabIndex = 10;
            this._MarshmallowOptionsGroupBox.TabStop = false;
            this._MarshmallowOptionsGroupBox.Text = "Marshmallow Options";
            // 
            // _levelSelectionLabel
            // 
            this._levelSelectionLabel.AutoSize = true;
            this._levelSelectionLabel.Location = new System.Drawing.Point(15, 148);
            this._levelSelectionLabel.Name = "_levelSelectionLabel";
            this._levelSelectionLabel.Size = new System.Drawing.Size(100, 16);
            this._levelSelectionLabel.TabIndex = 6;
            this._levelSelectionLabel.Text = "Level Selection";
            // 
            // _levelSelection
            // 
            this._levelSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._levelSelection.FormattingEnabled = true;
            this._levelSelection.Location = new System.Drawing.Point(176, 148);
            this._levelSelection.Name = "_levelSelection";
            this._levelSelection.Size = new System.Drawing.Size(160, 24);
            this._levelSelection.TabIndex = 5;
            // 
            // _movementSpeed
            // 
            this._movementSpeed.AutoSize = false;
            this._movementSpeed.Location = new System.Drawing.Point(176, 25);
            this._movementSpeed.Maximum = 20;
            this._movementSpeed.Name = "_movementSpeed";
            this._movementSpeed.Size = new System.Drawing.Size(160, 30);
            this._movementSpeed.TabIndex = 4;
            // 
            // _cameraSpeed
            // 
            this._cameraSpeed.AutoSize = false;
            this._cameraSpeed.Location = new System.Drawing.Point(176, 64);
            this._cameraSpeed.Maximum = 20;
            this._cameraSpeed.Name = "_cameraSpeed";
            this._cameraSpeed.Size = new System.Drawing.Size(160, 40);
            this._cameraSpeed.TabIndex = 3;
            // 
            // _restingRadius
            // 
            this._restingRadius.AutoSize = false;
            this._restingRadius.Location = new System.Drawing.Point(176, 102);
            this._restingRadius.Maximum = 20;
            this._restingRadius.Name = "_restingRadius";
            this._restingRadius.Size = new System.Drawing.Size(160, 37);
            this._restingRadius.TabIndex = 2;
            this._restingRadius.Scroll += new System.EventHandler(this._restingRadius_Scroll);
            // 
            // _cameraSpeedLabel
            // 
            this._cameraSpeedLabel.AutoSize = true;
            this._cameraSpeedLabel.Location = new System.Drawing.Point(15, 62);
            this._cameraSpeedLabel.Name = "_cameraSpeedLabel";
            this._cameraSpeedLabel.Size = new System.Drawing.Size(100, 16);
            this._cameraSpeedLabel.TabIndex = 1;
            this._cameraSpeedLabel.Text = "Camera Speed";
            // 
            // _movementSpeedLabel
            // 
            this._movementSpeedLabel.AutoSize = true;
            this._movementSpeedLabel.Location = new System.Drawing.Point(15, 25);
            this._movementSpeedLabel.Name = "_movementSpeedLabel";
            this._movementSpeedLabel.Size = new System.Drawing.Size(115, 16);
            this._movementSpeedLabel.TabIndex = 1;
            this._movementSpeedLabel.Text = "Movement Speed";
            // 
            // _restingRadiusLabel
            // 
            this._restingRadiusLabel.AutoSize = true;
            this._restingRadiusLabel.Location = new System.Drawing.Point(15, 102);
            this._restingRadiusLabel.Name = "_restingRadiusLabel";
            this._restingRadiusLabel.Size = new System.Drawing.Size(100, 16);
            this._restingRadiusLabel.TabIndex = 1;
            this._restingRadiusLabel.Text = "Resting Radius";
            // 
            // MarshmallowOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._MarshmallowOptionsGroupBox);
            this.Name = "MarshmallowOptions";
            this.Size = new System.Drawing.Size(412, 567);
            this.Load += new System.EventHandler(this.MarshmallowOptions_Load);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.Controls.SetChildIndex(this._MarshmallowOptionsGroupBox, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._MarshmallowOptionsGroupBox.ResumeLayout(false);
            this._MarshmallowOptionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._movementSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._cameraSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._restingRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.GroupBox _MarshmallowOptionsGroupBox;
        private System.Windows.Forms.Label _restingRadiusLabel;
        private System.Windows.Forms.Label _movementSpeedLabel;
        private System.Windows.Forms.Label _cameraSpeedLabel;
        private System.Windows.Forms.TrackBar _movementSpeed;
        private System.Windows.Forms.TrackBar _restingRadius;
        private System.Windows.Forms.TrackBar _cameraSpeed;
        private System.Windows.Forms.ComboBox _levelSelection;
        private System.Windows.Forms.Label _levelSelectionLabel;
    }
}
