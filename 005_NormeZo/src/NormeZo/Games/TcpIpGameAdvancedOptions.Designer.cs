namespace NormeZo.Games
   {
   partial class TcpIpGameAdvancedOptions
      {
      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
         {
         this._prototypeOptions = new System.Windows.Forms.GroupBox();
         this.General.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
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
         this.General.Size = new System.Drawing.Size(356, 117);
         this.General.Text = "Siegbedingungen";
            // 
            // TimeHoursEdit
            // 
         this.TimeHoursEdit.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // TimeMinutesEdit
            // 
         this.TimeMinutesEdit.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // TimeSecondsEdit
            // 
         this.TimeSecondsEdit.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            // 
            // PointEdit
            // 
         this.PointEdit.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
         this.PointEdit.Size = new System.Drawing.Size(102, 22);
            // 
            // DifficultyLabel
            // 
         this.DifficultyLabel.Location = new System.Drawing.Point(19, 220);
         this.DifficultyLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
         this.DifficultyLabel.Size = new System.Drawing.Size(87, 16);
         this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // _comboBoxDifficulty
            // 
         this._comboBoxDifficulty.Location = new System.Drawing.Point(15, 239);
         this._comboBoxDifficulty.Margin = new System.Windows.Forms.Padding(5);
            // 
            // soundCheck
            // 
         this.soundCheck.Size = new System.Drawing.Size(76, 20);
         this.soundCheck.Text = "Sound?";
            // 
            // _prototypeOptions
            // 
         this._prototypeOptions.Location = new System.Drawing.Point(13, 368);
         this._prototypeOptions.Margin = new System.Windows.Forms.Padding(4);
         this._prototypeOptions.Name = "_prototypeOptions";
         this._prototypeOptions.Padding = new System.Windows.Forms.Padding(4);
         this._prototypeOptions.Size = new System.Drawing.Size(407, 148);
         this._prototypeOptions.TabIndex = 12;
         this._prototypeOptions.TabStop = false;
         this._prototypeOptions.Text = "PrototypeOptions";
            // 
            // TemplateAdvancedOptions
            // 
         this.Controls.Add(this._prototypeOptions);
         this.Margin = new System.Windows.Forms.Padding(5);
         this.Name = "TemplateAdvancedOptions";
         this.Size = new System.Drawing.Size(434, 536);
         this.Load += new System.EventHandler(this.TemplateAdvancedOptions_Load);
         this.Controls.SetChildIndex(this.soundCheck, 0);
         this.Controls.SetChildIndex(this._prototypeOptions, 0);
         this.Controls.SetChildIndex(this.General, 0);
         this.Controls.SetChildIndex(this.DifficultyLabel, 0);
         this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
         this.General.ResumeLayout(false);
         this.General.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

         }

      #endregion
      }
   }
