/*
 * Builds a settings panel whose group box holds numeric spinners, two track bars and check boxes,
 * and links them to the difficulty combo box inherited from the base panel. Picking difficulty
 * index 0, 1 or 2 loads a fixed preset into five of the controls. Any later edit that moves a
 * control away from the preset of the selected level switches the combo box to index 3. Seven
 * controls are mapped to string keys, which the base class uses with stored data and saveOptions
 * uses as XML element names.
 */
namespace NormeZo.Games {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class SkiAdvancedOptions : GameMetaAdvancedOptions {
        public NumericUpDown trackWidth;

        public Label slowAmountLabel;

        public Label trackWidthLabel;

        public NumericUpDown slowAmount;

        public TrackBar maxSpeed;

        public TrackBar minSpeed;

        public Label minSpeedLabel;

        public Label maxSpeedLabel;

        /// <summary>
        /// Starts checked but is hidden, and it has no key in _optionsControls, so saveOptions
        /// never writes its state.
        /// </summary>
        public CheckBox _endlessTrackCheck;

        public Label centerShiftLabel;

        /// <summary>
        /// Hidden and limited to 4–6, and like the endless-track box it has no key, so its value is
        /// never saved.
        /// </summary>
        public NumericUpDown moveCenter;

        public NumericUpDown centerShift;

        public CheckBox carColliding;

        public CheckBox offRoadSound;

        public Label moveCenterLabel;

        public GroupBox _carRacingOptions;

        /// <summary>
        /// InitializeComponent must run first so that every control exists before the base defaults
        /// are applied to this panel.
        /// </summary>
        public SkiAdvancedOptions() {
            InitializeComponent();
            loadDefaultSettings(this);
        }

        public override void optionsReferDatabaseInformation() {
            // A fresh dictionary on each call keeps a repeated call from throwing on duplicate
            // keys in Add. Each key becomes an element name in saveOptions.
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("centerShift", centerShift);
            _optionsControls.Add("trackWidth", trackWidth);
            _optionsControls.Add("minSpeed", minSpeed);
            _optionsControls.Add("maxSpeed", maxSpeed);
            _optionsControls.Add("CarCollision", carColliding);
            _optionsControls.Add("OffRoadSound", offRoadSound);
            _optionsControls.Add("slowAmount", slowAmount);
            // The base overload is called only once the map is filled, so it sees all seven
            // entries.
            optionsReferDatabaseInformation(this);
        }

        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions) {
            base.loadDefaultSettings(AdvancedOptions);
        }

        /// <summary>
        /// Setting a value here raises that control's ValueChanged handler. Each assigned value
        /// equals the preset for the new index, so no handler moves the combo box to index 3. Any
        /// Difficulty other than 0–2 leaves every value as it is.
        /// </summary>
        private void difficultyChangedHandler(object sender, EventArgs e) {
            switch (Difficulty) {
                case 0:
                    trackWidth.Value = 20;
                    slowAmount.Value = 1;
                    centerShift.Value = 1;
                    minSpeed.Value = 1;
                    maxSpeed.Value = 3;
                    break;

                case 1:
                    trackWidth.Value = 15;
                    slowAmount.Value = 5;
                    centerShift.Value = 3;
                    minSpeed.Value = 5;
                    maxSpeed.Value = 5;
                    break;

                case 2:
                    trackWidth.Value = 10;
                    slowAmount.Value = 9;
                    centerShift.Value = 5;
                    minSpeed.Value = 8;
                    maxSpeed.Value = 8;
                    break;
            }
        }

        private void InitializeComponent() {
            _carRacingOptions = new GroupBox();
            offRoadSound = new CheckBox();
            carColliding = new CheckBox();
            _endlessTrackCheck = new CheckBox();
            maxSpeed = new TrackBar();
            minSpeed = new TrackBar();
            minSpeedLabel = new Label();
            maxSpeedLabel = new Label();
            moveCenterLabel = new Label();
            centerShiftLabel = new Label();
            slowAmountLabel = new Label();
            trackWidthLabel = new Label();
            moveCenter = new NumericUpDown();
            centerShift = new NumericUpDown();
            slowAmount = new NumericUpDown();
            trackWidth = new NumericUpDown();
            General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) TimeHoursEdit).BeginInit();
            ((System.ComponentModel.ISupportInitialize) TimeMinutesEdit).BeginInit();
            ((System.ComponentModel.ISupportInitialize) TimeSecondsEdit).BeginInit();
            ((System.ComponentModel.ISupportInitialize) PointEdit).BeginInit();
            _carRacingOptions.SuspendLayout();
            (maxSpeed).BeginInit();
            (minSpeed).BeginInit();
            (moveCenter).BeginInit();
            (centerShift).BeginInit();
            (slowAmount).BeginInit();
            (trackWidth).BeginInit();
            SuspendLayout();

            PointCheckBox.Size = new System.Drawing.Size(71, 20);
            PointCheckBox.Text = "Punkte";

            TimeCheckBox.Size = new System.Drawing.Size(52, 20);
            TimeCheckBox.Text = "Zeit";

            General.Text = "Siegbedingungen";

            DifficultyLabel.Location = new System.Drawing.Point(19, 204);
            DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            DifficultyLabel.Text = "Schwierigkeit";

            _comboBoxDifficulty.Location = new System.Drawing.Point(15, 223);

            soundCheck.Checked = true;
            soundCheck.CheckState = CheckState.Checked;
            soundCheck.Location = new System.Drawing.Point(248, 229);
            soundCheck.Size = new System.Drawing.Size(76, 20);
            soundCheck.Text = "Sound?";

            _carRacingOptions.Controls.Add(offRoadSound);
            _carRacingOptions.Controls.Add(carColliding);
            _carRacingOptions.Controls.Add(_endlessTrackCheck);
            _carRacingOptions.Controls.Add(maxSpeed);
            _carRacingOptions.Controls.Add(minSpeed);
            _carRacingOptions.Controls.Add(minSpeedLabel);
            _carRacingOptions.Controls.Add(maxSpeedLabel);
            _carRacingOptions.Controls.Add(moveCenterLabel);
            _carRacingOptions.Controls.Add(centerShiftLabel);
            _carRacingOptions.Controls.Add(slowAmountLabel);
            _carRacingOptions.Controls.Add(trackWidthLabel);
            _carRacingOptions.Controls.Add(moveCenter);
            _carRacingOptions.Controls.Add(centerShift);
            _carRacingOptions.Controls.Add(slowAmount);
            _carRacingOptions.Controls.Add(trackWidth);
            _carRacingOptions.Location = new System.Drawing.Point(13, 365);
            _carRacingOptions.Name = "_carRacingOptions";
            _carRacingOptions.Size = new System.Drawing.Size(404, 199);
            _carRacingOptions.TabIndex = 12;
            _carRacingOptions.TabStop = false;
            _carRacingOptions.Text = "CarRacingOptions";

            offRoadSound.AutoSize = true;
            offRoadSound.Location = new System.Drawing.Point(241, 105);
            offRoadSound.Name = "offRoadSound";
            offRoadSound.Size = new System.Drawing.Size(117, 20);
            offRoadSound.TabIndex = 9;
            offRoadSound.Text = "offRoadSound";
            offRoadSound.UseVisualStyleBackColor = true;

            carColliding.AutoSize = true;
            carColliding.Location = new System.Drawing.Point(241, 70);
            carColliding.Name = "carColliding";
            carColliding.Size = new System.Drawing.Size(101, 20);
            carColliding.TabIndex = 8;
            carColliding.Text = "carColliding";
            carColliding.UseVisualStyleBackColor = true;

            _endlessTrackCheck.AutoSize = true;
            _endlessTrackCheck.Checked = true;
            _endlessTrackCheck.CheckState = CheckState.Checked;
            _endlessTrackCheck.Location = new System.Drawing.Point(241, 142);
            _endlessTrackCheck.Name = "_endlessTrackCheck";
            _endlessTrackCheck.Size = new System.Drawing.Size(113, 20);
            _endlessTrackCheck.TabIndex = 3;
            _endlessTrackCheck.Text = "endlessTrack";
            _endlessTrackCheck.UseVisualStyleBackColor = true;
            _endlessTrackCheck.Visible = false;

            maxSpeed.Location = new System.Drawing.Point(102, 146);
            maxSpeed.Minimum = 1;
            maxSpeed.Name = "maxSpeed";
            maxSpeed.Size = new System.Drawing.Size(119, 61);
            maxSpeed.TabIndex = 2;
            maxSpeed.Value = 3;
            maxSpeed.ValueChanged += maxSpeed_ValueChanged;

            minSpeed.Location = new System.Drawing.Point(102, 98);
            minSpeed.Minimum = 1;
            minSpeed.Name = "minSpeed";
            minSpeed.Size = new System.Drawing.Size(119, 61);
            minSpeed.TabIndex = 2;
            minSpeed.Value = 1;
            minSpeed.ValueChanged += minSpeed_ValueChanged;

            minSpeedLabel.AutoSize = true;
            minSpeedLabel.Location = new System.Drawing.Point(9, 109);
            minSpeedLabel.Name = "minSpeedLabel";
            minSpeedLabel.Size = new System.Drawing.Size(73, 16);
            minSpeedLabel.TabIndex = 1;
            minSpeedLabel.Text = "min Speed";

            maxSpeedLabel.AutoSize = true;
            maxSpeedLabel.Location = new System.Drawing.Point(9, 146);
            maxSpeedLabel.Name = "maxSpeedLabel";
            maxSpeedLabel.Size = new System.Drawing.Size(77, 16);
            maxSpeedLabel.TabIndex = 1;
            maxSpeedLabel.Text = "max Speed";

            moveCenterLabel.AutoSize = true;
            moveCenterLabel.Location = new System.Drawing.Point(19, 180);
            moveCenterLabel.Name = "moveCenterLabel";
            moveCenterLabel.Size = new System.Drawing.Size(84, 16);
            moveCenterLabel.TabIndex = 1;
            moveCenterLabel.Text = "move Center";
            moveCenterLabel.Visible = false;

            centerShiftLabel.AutoSize = true;
            centerShiftLabel.Location = new System.Drawing.Point(199, 34);
            centerShiftLabel.Name = "centerShiftLabel";
            centerShiftLabel.Size = new System.Drawing.Size(73, 16);
            centerShiftLabel.TabIndex = 1;
            centerShiftLabel.Text = "center Shift";

            slowAmountLabel.AutoSize = true;
            slowAmountLabel.Location = new System.Drawing.Point(9, 74);
            slowAmountLabel.Name = "slowAmountLabel";
            slowAmountLabel.Size = new System.Drawing.Size(83, 16);
            slowAmountLabel.TabIndex = 1;
            slowAmountLabel.Text = "slow Amount";

            trackWidthLabel.AutoSize = true;
            trackWidthLabel.Location = new System.Drawing.Point(9, 33);
            trackWidthLabel.Name = "trackWidthLabel";
            trackWidthLabel.Size = new System.Drawing.Size(74, 16);
            trackWidthLabel.TabIndex = 1;
            trackWidthLabel.Text = "track Width";

            moveCenter.Location = new System.Drawing.Point(119, 178);
            moveCenter.Maximum = 6;
            moveCenter.Minimum = 4;
            moveCenter.Name = "moveCenter";
            moveCenter.Size = new System.Drawing.Size(48, 22);
            moveCenter.TabIndex = 0;
            moveCenter.TextAlign = HorizontalAlignment.Right;
            moveCenter.Value = 5;
            moveCenter.Visible = false;

            centerShift.Location = new System.Drawing.Point(329, 31);
            centerShift.Maximum = 5;
            centerShift.Minimum = 1;
            centerShift.Name = "centerShift";
            centerShift.Size = new System.Drawing.Size(48, 22);
            centerShift.TabIndex = 0;
            centerShift.TextAlign = HorizontalAlignment.Right;
            centerShift.Value = 1;
            centerShift.ValueChanged += centerShift_ValueChanged;

            slowAmount.Location = new System.Drawing.Point(127, 72);
            slowAmount.Maximum = 9;
            slowAmount.Minimum = 1;
            slowAmount.Name = "slowAmount";
            slowAmount.Size = new System.Drawing.Size(48, 22);
            slowAmount.TabIndex = 0;
            slowAmount.TextAlign = HorizontalAlignment.Right;
            slowAmount.Value = 1;
            slowAmount.ValueChanged += slowAmount_ValueChanged;

            trackWidth.Location = new System.Drawing.Point(127, 31);
            trackWidth.Maximum = 20;
            trackWidth.Minimum = 10;
            trackWidth.Name = "trackWidth";
            trackWidth.Size = new System.Drawing.Size(48, 22);
            trackWidth.TabIndex = 0;
            trackWidth.TextAlign = HorizontalAlignment.Right;
            trackWidth.Value = 20;
            trackWidth.ValueChanged += trackWidth_ValueChanged;

            Controls.Add(_carRacingOptions);
            Name = "SkiAdvancedOptions";
            Size = new System.Drawing.Size(434, 581);
            Load += SkiAdvancedOptions_Load;
            Controls.SetChildIndex(soundCheck, 0);
            Controls.SetChildIndex(_carRacingOptions, 0);
            Controls.SetChildIndex(General, 0);
            Controls.SetChildIndex(DifficultyLabel, 0);
            Controls.SetChildIndex(_comboBoxDifficulty, 0);
            General.ResumeLayout(false);
            General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) TimeHoursEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize) TimeMinutesEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize) TimeSecondsEdit).EndInit();
            ((System.ComponentModel.ISupportInitialize) PointEdit).EndInit();
            _carRacingOptions.ResumeLayout(false);
            _carRacingOptions.PerformLayout();
            (maxSpeed).EndInit();
            (minSpeed).EndInit();
            (moveCenter).EndInit();
            (centerShift).EndInit();
            (slowAmount).EndInit();
            (trackWidth).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The preset handler is attached on Load and not in the constructor, so difficulty changes
        /// made before the panel first loads apply no preset. The resource strings replace the
        /// designer's placeholder texts.
        /// </summary>
        private void SkiAdvancedOptions_Load(object sender, EventArgs e) {
            _comboBoxDifficulty.SelectedIndexChanged += difficultyChangedHandler;
            _carRacingOptions.Text = Resource.S_SkiAdvancedOptions_Text;
            slowAmountLabel.Text = Resource.S_CarRacingAdvancedOptions_SlowAmount;
            minSpeedLabel.Text = Resource.S_CarRacingAdvancedOptions_minSpeed;
            maxSpeedLabel.Text = Resource.S_CarRacingAdvancedOptions_maxSpeed;
            trackWidthLabel.Text = Resource.S_CarRacingAdvancedOptions_TrackWidth;
            moveCenterLabel.Text = Resource.S_CarRacingAdvancedOptions_MoveCenter;
            centerShiftLabel.Text = Resource.S_CarRacingAdvanedOptions_CenterShiftFactor;
            offRoadSound.Text = Resource.S_SkiAdvancedOptions_OffRoadSound_Text;
            carColliding.Text = Resource.S_SkiAdvancedOptions_CarCollision_Text;
        }

        /// <summary>
        /// For example, with index 1 selected, entering 12 gives 12 != 15, so the combo box moves
        /// to index 3. When the index is outside 0–2, the handler changes nothing.
        /// </summary>
        private void trackWidth_ValueChanged(object sender, EventArgs e) {
            switch (_comboBoxDifficulty.SelectedIndex) {
                case 0:
                if (trackWidth.Value != 20) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 1:
                if (trackWidth.Value != 15) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 2:
                if (trackWidth.Value != 10) _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// Same rule as trackWidth, with presets 1, 5 and 9.
        /// </summary>
        private void slowAmount_ValueChanged(object sender, EventArgs e) {
            switch (_comboBoxDifficulty.SelectedIndex) {
                case 0:
                if (slowAmount.Value != 1) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 1:
                if (slowAmount.Value != 5) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 2:
                if (slowAmount.Value != 9) _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// Same rule, with presets 1, 3 and 5.
        /// </summary>
        private void centerShift_ValueChanged(object sender, EventArgs e) {
            switch (_comboBoxDifficulty.SelectedIndex) {
                case 0:
                if (centerShift.Value != 1) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 1:
                if (centerShift.Value != 3) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 2:
                if (centerShift.Value != 5) _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// Same rule, with presets 1, 5 and 8.
        /// </summary>
        private void minSpeed_ValueChanged(object sender, EventArgs e) {
            switch (_comboBoxDifficulty.SelectedIndex) {
                case 0:
                if (minSpeed.Value != 1) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 1:
                if (minSpeed.Value != 5) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 2:
                if (minSpeed.Value != 8) _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// Same rule, with presets 3, 5 and 8.
        /// </summary>
        private void maxSpeed_ValueChanged(object sender, EventArgs e) {
            switch (_comboBoxDifficulty.SelectedIndex) {
                case 0:
                if (maxSpeed.Value != 3) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 1:
                if (maxSpeed.Value != 5) _comboBoxDifficulty.SelectedIndex = 3;
                    break;

                case 2:
                if (maxSpeed.Value != 8) _comboBoxDifficulty.SelectedIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// Exact GetType equality means a control whose type derives from one of the four listed
        /// types is skipped without notice. An empty map returns an element that has no children.
        /// </summary>
        public override System.Xml.Linq.XElement saveOptions(string shortName) {
            System.Xml.Linq.XElement options = new System.Xml.Linq.XElement(shortName);
            foreach (KeyValuePair<string, Control> kvp in _optionsControls) {
                // The decimal spinner value is cast to int, which drops any fraction, so 15.0 is
                // written as 15.
                if (kvp.Value.GetType() == typeof(NumericUpDown)) options.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(kvp.Key, (int) (kvp.Value as NumericUpDown).Value)));
                else if (kvp.Value.GetType() == typeof(TrackBar)) options.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(kvp.Key, (kvp.Value as TrackBar).Value)));
                else if (kvp.Value.GetType() == typeof(CheckBox)) options.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(kvp.Key, (kvp.Value as CheckBox).Checked)));
                else if (kvp.Value.GetType() == typeof(ComboBox)) options.Add(new System.Xml.Linq.XElement(new System.Xml.Linq.XElement(kvp.Key, (kvp.Value as ComboBox).SelectedIndex)));
            }

            // Child order follows the enumeration order of _optionsControls.
            return options;
        }
    }
}
