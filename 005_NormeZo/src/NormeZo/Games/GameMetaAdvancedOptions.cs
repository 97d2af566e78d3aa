/*
 * Base user control for a game's advanced options: difficulty, point and time limits, sound, and a
 * sensitivity slider whose positions index ReadModule.ZoomFactors. Loading takes two steps:
 * optionsReferDatabaseInformation maps XML element names to controls, then fillOptions sets each
 * mapped control from the child element of that name, or applies loadDefaultSettings when no
 * XElement is given. Editing the point or time values checks the matching checkbox, and the
 * checkbox handlers show the infinite-game warning only while neither is checked. Moving the
 * slider caches the zoom factor, raises SensitivityChanged and relabels it, while the
 * individual-sensitivity checkbox enables the slider and raises UseIndividualSensitivityChanged.
 * Derived classes supply saveOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    public abstract partial class GameMetaAdvancedOptions : UserControl
    {
        /// <summary>
        /// Element name to control; null until optionsReferDatabaseInformation() creates it, so
        /// fillOptions must not run before that.
        /// </summary>
        protected Dictionary<String, Control> _optionsControls;
        protected Dictionary<Control, String> _optionsXElementStrings;
        
        public event EventHandler UseIndividualSensitivityChanged;
        public event EventHandler SensitivityChanged;
        
        /// <summary>
        /// Zoom factor of the current slider position, kept in sync only by changeSensitivity.
        /// </summary>
        private float _sensitivity = 24;
        
        public GameMetaAdvancedOptions()
        {
            InitializeComponent();

            // The item order fixes the indices Difficulty returns: Easy 0, Medium 1, Hard 2,
            // Custom 3.
            _comboBoxDifficulty.Items.Add(Resource.S_GameMetaAdvancedOptions_Difficulty_Easy);
            _comboBoxDifficulty.Items.Add(Resource.S_GameMetaAdvancedOptions_Difficulty_Medium);
            _comboBoxDifficulty.Items.Add(Resource.S_GameMetaAdvancedOptions_Difficulty_Hard);
            _comboBoxDifficulty.Items.Add(Resource.S_GameMetaAdvancedOptions_Difficulty_Custom);

            _tbSensitivity.Minimum = 0;
            // The range is set before changeSensitivity is subscribed, so these assignments cannot
            // trigger it; later Value assignments outside 0..Length-1 throw
            // ArgumentOutOfRangeException.
            _tbSensitivity.Maximum = ReadModule.ZoomFactors.Length - 1;
            _tbSensitivity.ValueChanged += changeSensitivity;

            // The float literal selects the overload that searches ZoomFactors for 24, not the one
            // that sets index 24.
            setSensitivityIndex(24f);

            // Both checkboxes start unchecked from the designer, so the warning starts visible
            // until stored options check one.
            if(PointCheckBox.Checked || TimeCheckBox.Checked)
            {
                _infiniteGameWarningLabel.Visible = false;
            }
            else
            {
                _infiniteGameWarningLabel.Visible = true;
            }
        }

        public virtual void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            // Only the combo selection is marshalled to the UI thread when called from another
            // thread.
            if(_comboBoxDifficulty.InvokeRequired)
                _comboBoxDifficulty.Invoke(new MethodInvoker(() => { _comboBoxDifficulty.SelectedIndex = 0; }));
            else
                _comboBoxDifficulty.SelectedIndex = 0;
            
            setSensitivityIndex(24f);
            _cbUseIndividualSensitivity.Checked = false;
           
        }

        /// <summary>
        /// ComboBox.SelectedIndex is -1 while nothing is selected; values match the Schwierigkeit
        /// constants, and index 3 (Custom) has none.
        /// </summary>
        public int Difficulty
        {
            get
            {
                return this._comboBoxDifficulty.SelectedIndex;
            }//get

            protected set
            {
                this._comboBoxDifficulty.SelectedIndex = value;
            }//set
        }//Difficulty

        /// <summary>
        /// The difficulty combo's indices, for switches on Difficulty.
        /// </summary>
        public static class Schwierigkeit
        {
            public const int einfach = 0;
            public const int mittel = 1;
            public const int schwer = 2;
        }

        public virtual void optionsReferDatabaseInformation()
        {
            // A new dictionary each call keeps the Add calls below from throwing on keys already
            // present.
            this._optionsControls = new Dictionary<String, Control>();
            optionsReferDatabaseInformation(this);
        }

        /// <summary>
        /// Registers this instance's controls in the given options' map; Dictionary.Add throws
        /// ArgumentException if a key is already present. Each key is the child element name
        /// fillOptions reads.
        /// </summary>
        internal void optionsReferDatabaseInformation(GameMetaAdvancedOptions options)
        {
            options._optionsControls.Add("Difficulty", this._comboBoxDifficulty);
            options._optionsControls.Add("TimeCheck", this.TimeCheckBox);
            options._optionsControls.Add("Points", this.PointEdit);
            options._optionsControls.Add("PointCheck", this.PointCheckBox);
            options._optionsControls.Add("TimeHours", this.TimeHoursEdit);
            options._optionsControls.Add("TimeMinutes", this.TimeMinutesEdit);
            options._optionsControls.Add("TimeSeconds", this.TimeSecondsEdit);
            options._optionsControls.Add("SoundCheck", this.soundCheck);
            options._optionsControls.Add("Sensitivity", this._tbSensitivity);
            options._optionsControls.Add("UseIndividualSensitivity",this._cbUseIndividualSensitivity);
        }

        /// <summary>
        /// Requires _optionsControls to be built first; entries are visited through ElementAt, and
        /// a control whose handle lives on another thread is filled through Invoke.
        /// </summary>
        public virtual void fillOptions(GameMetaAdvancedOptions AdvancedOptions, System.Xml.Linq.XElement optionsFromDB)
        {
            bool doContinue = false;

            if (optionsFromDB != null)
            {
                for (int i = 0; i < this._optionsControls.Count; i++)
                {
                    var optionsControlsPair = this._optionsControls.ElementAt(i);

                    if (optionsControlsPair.Value.InvokeRequired)
                        optionsControlsPair.Value.Invoke(new MethodInvoker(() => { doContinue = fillControlFromOptions(ref optionsControlsPair, optionsFromDB); }));
                    else
                        doContinue = fillControlFromOptions(ref optionsControlsPair, optionsFromDB);
                }//for
            }//if
            else
                loadDefaultSettings(AdvancedOptions);
        }

        /// <summary>
        /// Returns true when the element is missing, false after setting the control. A missing
        /// element resets only sensitivity and its enable checkbox; every other control keeps its
        /// current value.
        /// </summary>
        private bool fillControlFromOptions(ref KeyValuePair<string, Control> pair, XElement optionsFromDB)
        {
            if (optionsFromDB.Element(pair.Key) == null)
            {
                if (pair.Key == "UseIndividualSensitivity")
                {
                    _cbUseIndividualSensitivity.Checked = false;
                }
                else if (pair.Key == "Sensitivity")
                {
                    setSensitivityIndex(24f);
                }
                return true;
            }

            //Test if NumericUpDown control
            if (pair.Value.GetType() == typeof(NumericUpDown))
            {
                // Parsing uses the invariant culture, so "1.5" is read the same on every system. A
                // parse failure or a value outside the range falls back to the midpoint: with the
                // default range 0 to 100 that is 50.
                try
                {
                    (pair.Value as NumericUpDown).Value = decimal.Parse(optionsFromDB.Element(pair.Key).Value, System.Globalization.CultureInfo.InvariantCulture);
                }//try
                catch (Exception)
                {
                    (pair.Value as NumericUpDown).Value =
                        ((pair.Value as NumericUpDown).Minimum + (pair.Value as NumericUpDown).Maximum) / 2;
                }//catch
            }//if
            //Test if TrackBar control
            else if (pair.Value.GetType() == typeof(TrackBar))
            {
                (pair.Value as TrackBar).Value = int.Parse(optionsFromDB.Element(pair.Key).Value);
            }//if
                //Test if CheckBox control
            else if (pair.Value.GetType() == typeof(CheckBox))
            {
                (pair.Value as CheckBox).Checked = bool.Parse(optionsFromDB.Element(pair.Key).Value);
            }//if
                //Test if ComboBox control
            else if (pair.Value.GetType() == typeof(ComboBox))
            {
                // Only ArgumentOutOfRangeException is caught here, so an index outside the items is
                // ignored while a non-numeric stored difficulty propagates to the caller.
                try
                {
                    (pair.Value as ComboBox).SelectedIndex = int.Parse(optionsFromDB.Element(pair.Key).Value);
                }//try
                catch (ArgumentOutOfRangeException)
                {
                }//catch
            }//if

            return false;
        }//fillControlFromOptions

        /// <summary>
        /// Returns the first index whose factor is at least the given value; when none is, it
        /// returns 0. For example, factors {10, 24, 60} and input 20 give index 1.
        /// </summary>
        public static int findSensitivityIndex(float sensitivityValue)
        {
            int idx = 0;

            for (int i = 0; i < ReadModule.ZoomFactors.Length; i++)
            {
                if (ReadModule.ZoomFactors[i] >= sensitivityValue)
                {
                    idx = i;
                    break;
                }
            }

            return idx;
        }

        public float getSensitivityValue()
        {
            return _sensitivity;
        }

        /// <summary>
        /// TrackBar raises ValueChanged only when the value actually changes, so setting the
        /// current index leaves _sensitivity and the label untouched.
        /// </summary>
        public void setSensitivityIndex(float sensitivityValue)
        {
            this._tbSensitivity.Value = findSensitivityIndex(sensitivityValue);
        }

        public void setSensitivityIndex(int sensitivityIndex)
        {
            this._tbSensitivity.Value = sensitivityIndex;
        }

        private void changeSensitivity(Object sender, EventArgs e)
        {
            // Guards the ZoomFactors lookup below against an index outside the array.
            if (this._tbSensitivity.Value < 0 || this._tbSensitivity.Value >= ReadModule.ZoomFactors.Length)
            {
                return;
            }

            _sensitivity = ReadModule.ZoomFactors[this._tbSensitivity.Value];

            OnSensitivityChanged(_sensitivity);

            String sensitivityText = "";
            
            // Bands: below 10, below 24, exactly 24, below 120, then the rest; for example 60
            // gives the Responsive text with " (60)" appended.
            if (_sensitivity < 10)
            {
                sensitivityText = Resource.S_ReadModule_Sensitivity_VeryUnresponsive;
            }
            else if (_sensitivity < 24)
            {
                sensitivityText = Resource.S_ReadModule_Sensitivity_Unresponsive;
            }
            else if (_sensitivity == 24)
            {
                sensitivityText = Resource.S_ReadModule_Sensitivity_Normal;
            }
            else if (_sensitivity < 120)
            {
                sensitivityText = Resource.S_ReadModule_Sensitivity_Responsive;
            }
            else
            {
                sensitivityText = Resource.S_ReadModule_Sensitivity_VeryResponsive;
            }

            // String.Format renders the float with the current culture, so fractional factors may
            // show a comma.
            sensitivityText += String.Format(" ({0})", _sensitivity);

            this._labelSensitivity.Text = sensitivityText;
        }

        /// <summary>
        /// Listeners get empty EventArgs and must read the state from the sender.
        /// </summary>
        protected virtual void OnUseIndividualSensitivityChanged(bool useIt)
        {
            EventArgs e = new EventArgs();

            if (UseIndividualSensitivityChanged != null)
            {
                UseIndividualSensitivityChanged(this, e);
            }
        }

        protected virtual void OnSensitivityChanged(float sens)
        {
            EventArgs e = new EventArgs();

            if (SensitivityChanged != null)
            {
                SensitivityChanged(this, e);
            }
        }

        /// <summary>
        /// The warning appears only when both limits are off, as a game with neither has no end
        /// condition.
        /// </summary>
        protected void TimeCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (TimeCheckBox.Checked == true)
            {
                _infiniteGameWarningLabel.Hide();
            }
            else
            {
                if (PointCheckBox.Checked == false)
                    _infiniteGameWarningLabel.Show();
            }
        }//TimeCheck_CheckedChanged

        private void PointCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (PointCheckBox.Checked == true)
            {
                _infiniteGameWarningLabel.Hide();
            }
            else
            {
                if (TimeCheckBox.Checked == false)
                    _infiniteGameWarningLabel.Show();
            }
        }//PointCheck_CheckedChanged

        /// <summary>
        /// Setting PointEdit, including from fillOptions, rechecks PointCheckBox, which in turn
        /// updates the warning through PointCheck_CheckedChanged.
        /// </summary>
        private void pointEdit_ValueChanged(object sender, EventArgs e)
        {
            if (PointEdit.Value != 0)
            {
                PointCheckBox.Checked = true;
            }
            else
            {
                PointCheckBox.Checked = false;
            }
        }//pointEdit_ValueChanged

        private void timeEdit_ValueChanged(object sender, EventArgs e)
        {
            // Any nonzero part enables the limit: 0 h, 0 min, 30 sec sums to 30 and checks
            // TimeCheckBox.
            if ((TimeHoursEdit.Value + TimeMinutesEdit.Value + TimeSecondsEdit.Value) != 0)
            {
                TimeCheckBox.Checked = true;
            }
            else
            {
                TimeCheckBox.Checked = false;
            }
        }//timeEdit_ValueChanged

        /// <summary>
        /// Localised texts replace the designer placeholders only once the control loads, so before
        /// that the labels show the designer text.
        /// </summary>
        private void GameMetaAdvancedOptions_Load(object sender, EventArgs e)
        {
            PointCheckBox.Text = Resource.S_GameMetaAdvancedOptions_PointCheckBox_Text;
            TimeCheckBox.Text = Resource.S_GameMetaAdvancedOptions_TimeCheckBox_Text;
            DifficultyLabel.Text = Resource.S_GameMetaAdvancedOptions_DifficultyCheckBox_Text;
            General.Text = Resource.S_GameMetaAdvancedOptions_General_Text;
            _infiniteGameWarningLabel.Text = Resource.S_GameMetaAdvancedOptions_InfiniteGameWarning;
            labelHours.Text = Resource.S_GameMetaAdvancedOptions_Time_Hours_Unit;
            labelMinutes.Text = Resource.S_GameMetaAdvancedOptions_Time_Minutes_Unit;
            labelSeconds.Text = Resource.S_GameMetaAdvancedOptions_Time_Seconds_Unit;
            soundCheck.Text = Resource.S_GameMetaAdvancedOptions_soundCheck_Text;
            this._gbSensitivity.Text = Resource.S_GameMetaAdvancedOptions_Sensitivity;
        }

        /// <summary>
        /// The slider is usable only while individual sensitivity is chosen; otherwise it stays
        /// disabled as set in the designer.
        /// </summary>
        private void _cbUseIndividualSensitivity_CheckedChanged(object sender, EventArgs e)
        {
            if (this._cbUseIndividualSensitivity.Checked == true)
            {
                this._tbSensitivity.Enabled = true;
            }
            else
            {
                this._tbSensitivity.Enabled = false;
            }

            OnUseIndividualSensitivityChanged(this._tbSensitivity.Enabled);
        }

        /// <summary>
        /// Each game type builds its own options XElement for the given short name.
        /// </summary>
        public abstract System.Xml.Linq.XElement saveOptions(String shortName);
    }
}
