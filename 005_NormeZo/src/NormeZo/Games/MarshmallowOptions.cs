/*
 * Builds the options panel for the Marshmallow game and turns the user's choices into level names
 * and numeric settings. The constructor reads a world XML file next to the executing assembly,
 * counts its easy, medium and hard areas, and fills the level list in that order, so list index
 * ranges map to difficulties. Three track bars hold movement speed, camera speed and resting
 * radius, with per-difficulty presets for running and puzzle mode. The difficulty combo box and
 * the value handlers keep each other in step: choosing a preset writes the values and the first
 * level of that tier, and any mismatch switches the combo box to index 3. The selected control
 * values are stored as XML by saveOptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NormeZo;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Candyland;

namespace NormeZo.Games
{
    public partial class MarshmallowOptions : GameMetaAdvancedOptions
    {
        /// <summary>
        /// Set once in the constructor; chooses the world file, the preset table (run_ or puz_) and
        /// whether level names get the "_Run" suffix.
        /// </summary>
        private Boolean isRunningGame;

        /// <summary>
        /// Counts of area ids starting with "e", "m" and "h". The level list holds easy, then
        /// medium, then hard entries, so these counts give the index boundaries used by
        /// selectedLevel and the handlers.
        /// </summary>
        private int numEasyLevels;
        private int numMediumLevels;
        private int numHardLevels;

        /// <summary>
        /// Presets per mode, difficulty and setting (rest, cam, move), written by
        /// difficultyChangedHandler and compared by the ValueChanged handlers. All lie within the
        /// track bars' 0 to 20 range; a value outside it would throw when assigned.
        /// </summary>
        private int run_easy_rest = 5;
        private int run_easy_cam = 4;
        private int run_easy_move = 4;
        private int run_medium_rest = 5;
        private int run_medium_cam = 10;
        private int run_medium_move = 10;
        private int run_hard_rest = 5;
        private int run_hard_cam = 15;
        private int run_hard_move = 15;
        private int puz_easy_rest = 5;
        private int puz_easy_cam = 5;
        private int puz_easy_move = 5;
        private int puz_medium_rest = 5;
        private int puz_medium_cam = 10;
        private int puz_medium_move = 10;
        private int puz_hard_rest = 5;
        private int puz_hard_cam = 15;
        private int puz_hard_move = 15;

        #region public members
        /// <summary>
        /// Constructor, sets the min and max values and sets events up
        /// </summary>
        public MarshmallowOptions(Boolean runningGame)
        {
            // Must run first, because every later line uses controls that the designer code
            // creates.
            InitializeComponent();
            isRunningGame = runningGame;

            string path = Assembly.GetExecutingAssembly().Location;
            if (path.StartsWith("file:///"))
            {
                path = path.Substring("file:///".Length);
            }
            // Scene files are looked up in Content\Scenes under the assembly's folder; a missing
            // file makes Load throw and the constructor fails.
            string directory = System.IO.Path.GetDirectoryName(path) + "\\Content\\Scenes\\";


            // open worldfile to check for number of levels available
            XmlDocument worldFile = new XmlDocument();
            // Running mode and puzzle mode read different world files, so their level counts can
            // differ.
            if (isRunningGame)
                worldFile.Load(directory + "world_Run.xml");
            else
                worldFile.Load(directory + "world.xml");

            numEasyLevels = 0;
            numMediumLevels = 0;
            numHardLevels = 0;

            // Only the first character of each area_id counts; ids with any other first letter are
            // ignored. Order in the file does not matter, since only totals are kept.
            foreach (var areaID in worldFile.GetElementsByTagName("area_id"))
            {
                // An empty area_id makes Substring(0, 1) throw ArgumentOutOfRangeException.
                switch (((XmlNode)areaID).InnerText.Substring(0, 1))
                {
                    case "e":
                        numEasyLevels++;
                        break;
                    case "m":
                        numMediumLevels++;
                        break;
                    case "h":
                        numHardLevels++;
                        break;
                    default:
                        break;
                }
            }

            // add movement speed trackbar
            _movementSpeed.Maximum = 20;
            // The value is set before the handler is attached, so this initial assignment does not
            // run _movementSpeed_ValueChanged; the same holds for the next two bars.
            _movementSpeed.Value = (isRunningGame ? run_easy_move : puz_easy_move);
            _movementSpeed.ValueChanged += this._movementSpeed_ValueChanged;

            // add camera speed trackbar
            _cameraSpeed.Maximum = 20;
            _cameraSpeed.Value = (isRunningGame ? run_easy_cam : puz_easy_cam);
            _cameraSpeed.ValueChanged += this._cameraSpeed_ValueChanged;

            // add resting radius trackbar
            _restingRadius.Maximum = 20;
            _restingRadius.Value = (isRunningGame ? run_easy_rest : puz_easy_rest);
            _restingRadius.ValueChanged += this._restingRadius_ValueChanged;

            // add level options
            for (Int32 i = 1; i <= numEasyLevels; ++i)
                _levelSelection.Items.Add(ResourceMarshmallow.ResourceManager.GetString("easy", Program.Culture) + " " + i.ToString());

            // Medium entries follow all easy ones and hard entries follow all medium ones, which
            // is the layout selectedLevel decodes.
            for (Int32 i = 1; i <= numMediumLevels; ++i)
                _levelSelection.Items.Add(ResourceMarshmallow.ResourceManager.GetString("medium", Program.Culture) + " " + i.ToString());
            
            for (Int32 i = 1; i <= numHardLevels; ++i)
                _levelSelection.Items.Add(ResourceMarshmallow.ResourceManager.GetString("hard", Program.Culture) + " " + i.ToString());

            // If the world file held no counted ids the list is empty and this assignment throws.
            // levelChangedHandler is not attached yet, so this does not touch the difficulty combo
            // box.
            _levelSelection.SelectedIndex = 0;
        }

        /// <summary>
        /// Gives outside functions access to the game session configuration parameters.
        /// </summary>
        public string selectedLevel
        {
            get
            {
                // Decodes the index by range. Example with 3 easy and 4 medium levels: index 5 is
                // at least 3 but below 7, so level = 5 + 1 - 3 = 3 and the result is "medium3" (or
                // "medium_Run3"); index 8 gives 8 + 1 - 7 = 2, "hard2".
                if (_levelSelection.SelectedIndex >= numEasyLevels + numMediumLevels)
                {
                    Int32 level = _levelSelection.SelectedIndex + 1 - numEasyLevels - numMediumLevels;

                    if (isRunningGame)
                        return "hard_Run" + level.ToString();
                    else
                        return "hard" + level.ToString();
                }
                else if (_levelSelection.SelectedIndex >= numEasyLevels)
                {
                    Int32 level = _levelSelection.SelectedIndex + 1 - numEasyLevels;

                    if (isRunningGame)
                        return "medium_Run" + level.ToString();
                    else
                        return "medium" + level.ToString();
                }
                else
                {
                    Int32 level = _levelSelection.SelectedIndex + 1;

                    if (isRunningGame)
                        return "easy_Run" + level.ToString();
                    else
                        return "easy" + level.ToString();
                }
            }

            set
            {
                // Reverse of the getter: the first letter picks the tier and the digits after the
                // name prefix give the 1-based level within it. Example with 3 easy levels:
                // "medium3" gives 3 + 3 = 6 and selects index 5. An empty value or a non-numeric
                // suffix throws.
                String difficulty = "e";
                difficulty = value.Substring(0, 1);
                Int32 i = 0;


                Int32 mediumSub;
                Int32 hardSub;

                // The offsets are the lengths of the prefixes "medium_Run"/"medium" (10/6) and
                // "hard_Run"/"hard" (8/4); the easy case uses 8 or 4 inline for "easy_Run"/"easy".
                if (isRunningGame)
                {
                    mediumSub = 10;
                    hardSub = 8;
                }
                else
                {
                    mediumSub = 6;
                    hardSub = 4;
                }

                switch (difficulty)
                {
                    case "e":
                        i += Int32.Parse(isRunningGame ? value.Substring(8) : value.Substring(4));
                        break;
                    case "m":
                        i += Int32.Parse(value.Substring(mediumSub)) + numEasyLevels;
                        break;
                    case "h":
                        i += Int32.Parse(value.Substring(hardSub)) + numEasyLevels + numMediumLevels;
                        break;
                    default:
                        break;
                }
                // A first letter other than e, m or h leaves i at 0, so this sets SelectedIndex to
                // -1 and clears the selection. A number larger than the tier's count yields an
                // index that is out of range or falls in the next tier.
                _levelSelection.SelectedIndex = i - 1;
            }
        }

        /// <summary>
        /// Gives outside functions access to the game session configuration parameters.
        /// </summary>
        public Int32 restingRadius
        {
            get
            {
                return _restingRadius.Value;
            }
            set
            {
                // Values outside 0 to 20 throw. Setting a value that differs from the current
                // preset makes the ValueChanged handler switch the difficulty combo box to index
                // 3; the other two setters behave the same.
                _restingRadius.Value = value;
            }
        }

        /// <summary>
        /// Gives outside functions access to the game session configuration parameters.
        /// </summary>
        public Int32 cameraSpeed
        {
            get
            {
                return _cameraSpeed.Value;
            }
            set
            {
                _cameraSpeed.Value = value;
            }
        }

        /// <summary>
        /// Gives outside functions access to the game session configuration parameters.
        /// </summary>
        public Int32 movementSpeed
        {
            get
            {
                return _movementSpeed.Value;
            }
            set
            {
                _movementSpeed.Value = value;
            }
        }

        /// <summary>
        /// Gives outside functions access to the game session configuration parameters.
        /// </summary>
        public bool soundsChecked { get { return this.soundCheck.Checked; } }
        #endregion

        #region form components
        private void MarshmallowOptions_Load(object sender, EventArgs e)
        {
            // These two handlers are attached in Load rather than in the constructor, so index
            // changes made during construction do not trigger them.
            _comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);
            _levelSelection.SelectedIndexChanged += new EventHandler(levelChangedHandler);
            // Replaces the designer's label texts with culture-specific strings from the program's
            // resources.
            _restingRadiusLabel.Text = Program.Resource.GetString("S_MarshmallowGame_restingRadius", Program.Culture);
            _cameraSpeedLabel.Text = Program.Resource.GetString("S_MarshmallowGame_cameraSpeed", Program.Culture);
            _movementSpeedLabel.Text = Program.Resource.GetString("S_MarshmallowGame_movementSpeed", Program.Culture);
            _MarshmallowOptionsGroupBox.Text = Program.Resource.GetString("S_MarshmallowGame_Options" , Program.Culture);
            _levelSelectionLabel.Text = Program.Resource.GetString("S_MarshmallowGame_LevelSelection_Text", Program.Culture);
        }
        #endregion 

        /// <summary>
        /// Fills database information into applicable fields
        /// </summary>
        public override void optionsReferDatabaseInformation()
        {
            // Maps option names to the controls whose values are stored; saveOptions walks this
            // same dictionary, so only these four controls are saved by this class.
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("restingRadius", _restingRadius);
            _optionsControls.Add("cameraSpeed", _cameraSpeed);
            _optionsControls.Add("movementSpeed", _movementSpeed);
            _optionsControls.Add("selectedLevel", _levelSelection);
            base.optionsReferDatabaseInformation(this);
        }

        /// <summary>
        /// Loads all options from a GameMetaAdvanced picking objects regarding their type
        /// </summary>
        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            // The cast with as yields null for a panel that is not a MarshmallowOptions, and the
            // access then throws NullReferenceException. Resetting to index 0 selects the first
            // easy level.
            base.loadDefaultSettings(AdvancedOptions);
            (AdvancedOptions as MarshmallowOptions)._levelSelection.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the options set as XElement
        /// </summary>
        /// <returns>the options set as XElement</returns>
        public override XElement saveOptions(string shortName)
        {
            XElement Root = new XElement(shortName);
            foreach (var pair in _optionsControls)
            {
                // Types are compared exactly, so a control of a subclass of these types is skipped
                // and writes no element.
                if (pair.Value.GetType() == typeof(NumericUpDown))
                {
                    Root.Add(new XElement(new XElement(pair.Key, (Int32)(pair.Value as NumericUpDown).Value)));
                }
                else if (pair.Value.GetType() == typeof(TrackBar))
                {
                    Root.Add(new XElement(new XElement(pair.Key, (pair.Value as TrackBar).Value)));
                }
                else if (pair.Value.GetType() == typeof(CheckBox))
                {
                    Root.Add(new XElement(new XElement(pair.Key, (pair.Value as CheckBox).Checked)));
                }
                else if (pair.Value.GetType() == typeof(ComboBox))
                {
                    // The level is saved as its list index, not as the name selectedLevel returns,
                    // so it only stays meaningful while the world file's counts are unchanged.
                    Root.Add(new XElement(new XElement(pair.Key, (pair.Value as ComboBox).SelectedIndex)));
                }
            }
            return Root;
        }
        #region private helper methods

        /// <summary>
        /// handles level change. if the selected level does not belong to the chosen difficulty, the combobox will be set to misc.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void levelChangedHandler(Object sender, EventArgs e)
        {
            // && binds tighter than ||, so this is three separate checks: easy range with combo
            // index not 0, medium range with index not 1, and hard range with index not 2. Any
            // match means the level does not belong to the shown difficulty.
            if (_levelSelection.SelectedIndex < numEasyLevels && _comboBoxDifficulty.SelectedIndex != 0 ||
                _levelSelection.SelectedIndex < numEasyLevels + numMediumLevels &&
                _levelSelection.SelectedIndex >= numEasyLevels
                && _comboBoxDifficulty.SelectedIndex != 1 ||
                _levelSelection.SelectedIndex >= numMediumLevels + numEasyLevels && _comboBoxDifficulty.SelectedIndex != 2)
            {
                // Index 3 is the entry that difficultyChangedHandler leaves alone, so the user's
                // current values are kept.
                _comboBoxDifficulty.SelectedIndex = 3;
            }
        }

        /// <summary>
        /// handles difficulty change by combobox. sets values for each selection except misc.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void difficultyChangedHandler(Object sender, EventArgs e)
        {
            // Cases 0 to 2 write the same presets the ValueChanged handlers compare against for
            // combo indices 0 to 2, so those handlers find a match and leave the combo box as it
            // is. Case 3 and any other value change nothing.
            switch (Difficulty)
            {
                case 0:
                    _cameraSpeed.Value = (isRunningGame ? run_easy_cam : puz_easy_cam);
                    _movementSpeed.Value = (isRunningGame ? run_easy_move : puz_easy_move);
                    _restingRadius.Value = (isRunningGame ? run_easy_rest : puz_easy_rest);
                    // The level is set last, to the first entry of the chosen tier; this fires
                    // levelChangedHandler, which finds the level in the matching range and leaves
                    // the difficulty unchanged.
                    _levelSelection.SelectedIndex = 0;
                    break;
                case 1:
                    _cameraSpeed.Value = (isRunningGame ? run_medium_cam : puz_medium_cam);
                    _movementSpeed.Value = (isRunningGame ? run_medium_move : puz_medium_move);
                    _restingRadius.Value = (isRunningGame ? run_medium_rest : puz_medium_rest);
                    _levelSelection.SelectedIndex = numEasyLevels;
                    break;
                case 2:
                    _cameraSpeed.Value = (isRunningGame ? run_hard_cam : puz_hard_cam);
                    _movementSpeed.Value = (isRunningGame ? run_hard_move : puz_hard_move);
                    _restingRadius.Value = (isRunningGame ? run_hard_rest : puz_hard_rest);
                    _levelSelection.SelectedIndex = numEasyLevels + numMediumLevels;
                    break;
                case 3:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// handles changes made to camera speed scrollbar. if the scrollbar is changed, the combobox will be set to "misc".
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _cameraSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Only acts while a preset (index 0 to 2) is shown: if the bar no longer equals that
            // preset's camera value, the combo box switches to index 3. The movement and resting
            // radius handlers below work the same way for their own bars.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (_cameraSpeed.Value != (isRunningGame ? run_easy_cam : puz_easy_cam))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1:
                    if (_cameraSpeed.Value != (isRunningGame ? run_medium_cam : puz_medium_cam))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2:
                    if (_cameraSpeed.Value != (isRunningGame ? run_hard_cam : puz_hard_cam))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// handles changes made to movement speed scrollbar. if the scrollbar is changed, the combobox will be set to "misc".
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _movementSpeed_ValueChanged(object sender, EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (_movementSpeed.Value != (isRunningGame ? run_easy_move : puz_easy_move))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1:
                    if (_movementSpeed.Value != (isRunningGame ? run_medium_move : puz_medium_move))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2:
                    if (_movementSpeed.Value != (isRunningGame ? run_hard_move : puz_hard_move))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// handles changes made to resting radius scrollbar. if the scrollbar is changed, the combobox will be set to "misc".
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _restingRadius_ValueChanged(object sender, EventArgs e)
        {
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (_restingRadius.Value != (isRunningGame ? run_easy_rest : puz_easy_rest))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 1:
                    if (_restingRadius.Value != (isRunningGame ? run_medium_rest : puz_easy_rest))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                case 2:
                    if (_restingRadius.Value != (isRunningGame ? run_hard_rest : puz_easy_rest))
                        _comboBoxDifficulty.SelectedIndex = 3;
                    break;
                default:
                    break;
            }
        }
        #endregion

        private void PointEdit_ValueChanged(object sender, EventArgs e)
        {

        }

        private void _restingRadius_Scroll(object sender, EventArgs e)
        {

        }
    }

}
