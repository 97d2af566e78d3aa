/*
 * A Pong options panel built on GameMetaAdvancedOptions that keeps each of two trackbars in step
 * with a read-only masked text box, and ties the ball and enemy speed fields to the difficulty
 * combo box. The constructor loads the stored trackbar positions from application settings and
 * then wires the sync handlers, which share one re-entrancy flag. Picking a difficulty applies its
 * speed presets, and editing a speed away from its preset switches the combo to index 3.
 * saveOptions writes out the controls that optionsReferDatabaseInformation registers, one child
 * element per registered key.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NormeZo.Games
{
    /// <summary>
    /// Implements a UserControl for advanced settings for Pong.
    /// </summary>
    public partial class PongAdvancedOptions : GameMetaAdvancedOptions
    {
        public PongAdvancedOptions()
        {
            InitializeComponent();

            // initialize dependencies between trackbars and corresponding mask fields
            _upperSideTrack.Value = Properties.Settings.Default.TM_PG_UpperTrack;
            _upperSideTrack.ValueChanged += upperSideTrackChangedHandler;

            _lowerSideTrack.Value = Properties.Settings.Default.TM_PG_LowerTrack;
            _lowerSideTrack.ValueChanged += lowerSideTrackChangedHandler;

            // The mask text is set before TextChanged is subscribed, so it starts mirroring the
            // trackbar without a call back into the handler.
            _upperSideMask.Text = _upperSideTrack.Value.ToString();
            // The text box and the trackbar share one handler; the sender decides which way the
            // value is copied.
            _upperSideMask.TextChanged += upperSideTrackChangedHandler;

            _lowerSideMask.Text = _lowerSideTrack.Value.ToString();
            _lowerSideMask.TextChanged += lowerSideTrackChangedHandler;
            
            // This runs after the sync wiring, so any trackbar value the base method assigns is
            // mirrored into the text box.
            loadDefaultSettings(this);
        }

        /// <summary>
        /// Determines the ball's speed.
        /// </summary>
        public int BallSpeed { get { return (int)_ballSpeed.Value; } }

        /// <summary>
        /// Determines the player's counterpart's speed.
        /// </summary>
        public int EnemySpeed { get { return (int)_enemyMaxSpeed.Value; } }

        /// <summary>
        /// Flag to determine whether the value of a control is currently being changed.
        /// </summary>
        private bool _valueChanging;

        /// <summary>
        /// Modifies the mask field and upper trackbar's value relating to each other.
        /// </summary>
        private void upperSideTrackChangedHandler(object sender, EventArgs e)
        {
            // Copying a value raises the other control's change event, which re-enters this
            // handler. The flag makes that nested call return at once. The flag is shared with the
            // lower handler.
            if (_valueChanging)
                return;

            _valueChanging = true;
            if (sender == _upperSideMask)
            {
                int val;
                // Text that does not parse, such as an empty box, leaves the trackbar unchanged.
                if (Int32.TryParse(_upperSideMask.Text, out val))
                {
                    // A value below 1 is raised to 1 before the trackbar minimum is applied, e.g.
                    // "0" or "-4" becomes 1. A value above the trackbar maximum is lowered to
                    // that maximum.
                    val = Math.Max(1, val);
                    _upperSideTrack.Value = Math.Min(_upperSideTrack.Maximum, Math.Max(_upperSideTrack.Minimum, val));
                }
            }
            else if (sender == _upperSideTrack)
                _upperSideMask.Text = _upperSideTrack.Value.ToString();
            _valueChanging = false;
        }

        /// <summary>
        /// Modifies the mask field and lower trackbar's value relating to each other.
        /// </summary>
        private void lowerSideTrackChangedHandler(object sender, EventArgs e)
        {
            if (_valueChanging)
                return;

            _valueChanging = true;
            if (sender == _lowerSideMask)
            {
                int val;
                // Unparsable text leaves the trackbar where it is.
                if (Int32.TryParse(_lowerSideMask.Text, out val))
                {
                    val = Math.Max(1, val);
                    // Same clamping as the upper pair: "0" becomes 1 and "99" becomes 30, the
                    // designer's maximum.
                    _lowerSideTrack.Value = Math.Min(_lowerSideTrack.Maximum, Math.Max(_lowerSideTrack.Minimum, val));
                }
            }
            else if (sender == _lowerSideTrack)
                _lowerSideMask.Text = _lowerSideTrack.Value.ToString();
            _valueChanging = false;
        }

        public override void optionsReferDatabaseInformation()
        {
            // A new dictionary on each call keeps Dictionary.Add from throwing on duplicate keys
            // when this method runs again. The keys also become element names in saveOptions.
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("Ballspeed", _ballSpeed);
            _optionsControls.Add("Enemyspeed", _enemyMaxSpeed);
            _optionsControls.Add("UpperTrack", _upperSideTrack);
            _optionsControls.Add("LowerTrack", _lowerSideTrack);
            optionsReferDatabaseInformation(this);
        }

        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            base.loadDefaultSettings(AdvancedOptions);
        }

        /// <summary>
        /// Returns the used advanced settings in XElement format for storage.
        /// </summary>
        /// <param name="shortName">Short name of the game.</param>
        public override XElement saveOptions(string shortName)
        {
            var options = new XElement(shortName);
            foreach (var opt in _optionsControls)
            {
                // Types are compared exactly, so a control of any other type is left out.
                // Subclasses of these four types are also left out. The decimal is cast to int,
                // which drops any fraction, so a ball speed of 2 yields an element Ballspeed with
                // the text 2.
                if (opt.Value.GetType() == typeof(NumericUpDown))
                    options.Add(new XElement(new XElement(opt.Key, (int)(opt.Value as NumericUpDown).Value)));
                else if (opt.Value.GetType() == typeof(TrackBar))
                    options.Add(new XElement(new XElement(opt.Key, (opt.Value as TrackBar).Value)));
                else if (opt.Value.GetType() == typeof(CheckBox))
                    options.Add(new XElement(new XElement(opt.Key, (opt.Value as CheckBox).Checked)));
                else if (opt.Value.GetType() == typeof(ComboBox))
                    options.Add(new XElement(new XElement(opt.Key, (opt.Value as ComboBox).SelectedIndex)));
            }
            // With the four controls registered above, the element has four children.
            return options;
        }       

        /// <summary>
        /// Determines the right advanced settings for each difficulty.
        /// </summary>
        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            // Index 3 leaves both speeds as they are. When Difficulty equals the combo's selected
            // index, the presets match what the ValueChanged handlers check, so applying them does
            // not flip the combo to index 3.
            switch (Difficulty)
            {
                case 0:
                    _ballSpeed.Value = 2;
                    _enemyMaxSpeed.Value = 1;
                    break;
                case 1:
                    _ballSpeed.Value = 5;
                    _enemyMaxSpeed.Value = 5;
                    break;
                case 2:
                    _ballSpeed.Value = 10;
                    _enemyMaxSpeed.Value = 10;
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// Compares changed ball speed setting with selected difficulty.
        /// </summary>
        private void _ballSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Example: with index 0 selected, setting ball speed to 3 selects index 3. That raises
            // SelectedIndexChanged, and the difficulty handler's case 3 changes nothing. No check
            // is made when index 3 is already selected.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (_ballSpeed.Value != 2)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1:
                    if (_ballSpeed.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2:
                    if (_ballSpeed.Value != 10)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// Compares changed enemy speed setting with selected difficulty.
        /// </summary>
        private void _enemyMaxSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Enemy presets are 1, 5 and 10 for indices 0, 1 and 2. Any other value selects index
            // 3.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (_enemyMaxSpeed.Value != 1)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1:
                    if (_enemyMaxSpeed.Value != 5)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2:
                    if (_enemyMaxSpeed.Value != 10)
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        private void PongAdvancedOptions_Load(object sender, EventArgs e)
        {
            // The preset handler is attached at Load, not in the constructor, so changes to the
            // combo before Load apply no presets.
            _comboBoxDifficulty.SelectedIndexChanged += difficultyChangedHandler;

            // These two labels are looked up by key with the program's culture; the rest use typed
            // resource properties.
            this.ballspeedLabel.Text = Program.Resource.GetString("S_PongAdvancedOptions_Ballspeed", Program.Culture);

            this.enemyspeedLabel.Text = Program.Resource.GetString("S_PongAdvancedOptions_enemyMaxSpeed", Program.Culture);

            this._PongOptionsGroupBox.Text = Resource.S_PongAdvancedOptions_PongOptionen_Text;
            this._leftHalfLabel.Text = Resource.S_PongAdvancedOptions_upperHalfLabel_Text;
            this._rightHalfLabel.Text = Resource.S_PongAdvancedOptions_lowerHalfLabel_Text;

            // The "right" labels sit in the lower trackbar row and the "left" labels in the upper
            // row, as placed by the designer.
            this._rightShowLess.Text = Resource.S_RaindropsAdvancedOptions_showLess_Text;
            this._rightShowMore.Text = Resource.S_RaindropsAdvancedOptions_showMore_Text;
            this._leftShowLess.Text = Resource.S_RaindropsAdvancedOptions_showLess_Text;
            this._leftShowMore.Text = Resource.S_RaindropsAdvancedOptions_showMore_Text;

        }

        private void _leftHalfLabel_Click(object sender, EventArgs e)
        {

        }

        private void _leftShowMore_Click(object sender, EventArgs e)
        {

        }

        private void _leftShowLess_Click(object sender, EventArgs e)
        {

        }

        private void _rightShowMore_Click(object sender, EventArgs e)
        {

        }

        private void trackBar2_Scroll(object sender, EventArgs e)
        {

        }

        private void _rightShowLess_Click(object sender, EventArgs e)
        {

        }
    }
}
