/*
 * Provides the settings panel for the template game. It takes the inherited general controls,
 * renames and resizes them, and adds an empty group box for game-specific options. Defaults are
 * loaded right after the layout is built. saveOptions turns the inherited control dictionary into
 * XML, one child element per control, under a root element named by the caller. The difficulty
 * handler is attached only on Load, so selection changes made while defaults load in the
 * constructor do not reach it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    #region public

    public class TemplateAdvancedOptions : GameMetaAdvancedOptions
    {
        #region variables
        //controls, initalisiert bei initalizeComponent()
       private GroupBox _prototypeOptions;
        #endregion

        #region constructors
        public TemplateAdvancedOptions()
            : base()
        {
            InitializeComponent();

            // defaults laden da hier noch nicht die main wegen reset aufgerufen wird
            loadDefaultSettings(this);
        }

        #endregion
        #region methodes
        //muss immer implementiert werden um die Gui Options zu speichern
        public override XElement saveOptions(string shortName)
        {
            XElement root = new XElement(shortName);

            // Controls are matched by exact type with GetType(), so a subclass of these controls,
            // or any other control type, is left out of the XML. NumericUpDown values are
            // truncated to int, so 2.7 is stored as 2. A ComboBox with no selection stores -1.
            foreach (KeyValuePair<string, Control> aKeyValue in _optionsControls)
            {
                if (aKeyValue.Value.GetType() == typeof(NumericUpDown))
                {
                    int value = (int)(aKeyValue.Value as NumericUpDown).Value;
                    root.Add(new XElement(new XElement(aKeyValue.Key, value)));
                }
                else if (aKeyValue.Value.GetType() == typeof(TrackBar))
                {
                    int value = (aKeyValue.Value as TrackBar).Value;
                    root.Add(new XElement(new XElement(aKeyValue.Key, value)));

                }
                else if (aKeyValue.Value.GetType() == typeof(CheckBox))
                {
                    bool value = (aKeyValue.Value as CheckBox).Checked;
                    root.Add(new XElement(new XElement(aKeyValue.Key, value)));

                }
                else if (aKeyValue.Value.GetType() == typeof(ComboBox))
                {
                    int value = (aKeyValue.Value as ComboBox).SelectedIndex;
                    root.Add(new XElement(new XElement(aKeyValue.Key, value)));
                }
            }

            return root;
        }

        #endregion
        #region EventsHandling methodes

        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            switch (Difficulty)
            {
                case (int)Games.Difficulty.easy:

                    break;
                case (int)Games.Difficulty.medium:

                    break;
                case (int)Games.Difficulty.hard:

                    break;

                case (int)Games.Difficulty.difficult:

                    break;
            }
        }

        #endregion

        #region initalizeme

        /// <summary>
        /// Inherited controls are suspended before any property changes and resumed afterwards, so
        /// layout runs once with the final values. Each SetChildIndex(..., 0) moves a control to
        /// the front, which leaves the difficulty combo box frontmost.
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
            this.PointCheckBox.UseVisualStyleBackColor = true;
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Size = new System.Drawing.Size(52, 20);
            this.TimeCheckBox.Text = "Zeit";
            this.TimeCheckBox.UseVisualStyleBackColor = true;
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

        private void TemplateAdvancedOptions_Load(object sender, EventArgs e)
        {
            _comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);
        }
        #endregion
    }
    #endregion
}
