/*
 * Builds the car-racing settings panel on top of the shared advanced-options control, fills it
 * with difficulty presets and writes the registered values to XML. optionsReferDatabaseInformation
 * fills _optionsControls, the key-to-control map that saveOptions walks, so it has to run before
 * saving for those controls to appear in the output. Picking a difficulty copies a fixed preset
 * into five controls. Editing one of those five away from the value expected for the selected
 * index 0, 1 or 2 moves _comboBoxDifficulty to index 3. Label texts are swapped for resource
 * strings when the control loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    /// <summary>
    /// The car racing advanced options.
    /// </summary>
    public class CarRacingAdvancedOptions : GameMetaAdvancedOptions
    {
        /// <summary>
        /// The track width
        /// </summary>
        public NumericUpDown trackWidth;

        /// <summary>
        /// The slow amount label
        /// </summary>
        public Label slowAmountLabel;

        /// <summary>
        /// The track width label
        /// </summary>
        public Label trackWidthLabel;

        /// <summary>
        /// The slow amount
        /// </summary>
        public NumericUpDown slowAmount;

        /// <summary>
        /// The maximum speed
        /// </summary>
        public TrackBar maxSpeed;

        /// <summary>
        /// The minimum speed
        /// </summary>
        public TrackBar minSpeed;

        /// <summary>
        /// The <c>Label</c> for <c>minSpeed</c>.
        /// </summary>
        public Label minSpeedLabel;

        /// <summary>
        /// The <c>Label</c> for <c>maxSpeed</c>.
        /// </summary>
        public Label maxSpeedLabel;

        /// <summary>
        /// The endless track check
        /// </summary>
        public CheckBox _endlessTrackCheck;

        /// <summary>
        /// The move center label
        /// </summary>
        public Label moveCenterLabel;

        /// <summary>
        /// The center shift label
        /// </summary>
        public Label centerShiftLabel;

        /// <summary>
        /// The move center
        /// </summary>
        public NumericUpDown moveCenter;

        /// <summary>
        /// The center shift
        /// </summary>
        public NumericUpDown centerShift;

        /// <summary>
        /// The car colliding
        /// </summary>
        public CheckBox carColliding;

        /// <summary>
        ///  Option OffRoadSound checkbox
        /// </summary>
        public CheckBox offRoadSound;

        /// <summary>
        /// The box for all game specific options.
        /// </summary>
        public System.Windows.Forms.GroupBox _carRacingOptions;

        /// <summary>
        /// Standard constructor, which calls <code>loadDefaultSettings</code>
        /// and allows to adjust the shape of the class within Visual Studio.
        /// </summary>
        public CarRacingAdvancedOptions()
        {
            // The fields stay null until InitializeComponent creates them, so it runs before
            // anything else in the constructor can touch them.
            InitializeComponent();
            // Passes this instance as the options to apply. The override below adds nothing and
            // only forwards to the base version.
            loadDefaultSettings(this);
        }

        /// <summary>
        /// See <see cref="GameMetaAdvancedOptions.optionsReferDatabaseInformation()"/> for details.
        /// </summary>
        public override void optionsReferDatabaseInformation()
        {
            // A new map is built on each call, so earlier registrations are replaced rather than
            // duplicated. Within one call, Dictionary.Add would throw on a repeated key.
            _optionsControls = new Dictionary<string, Control>();
            // Each key becomes a child element name in the XML from saveOptions, so renaming a key
            // changes the saved format. The keys differ in case style, as in "CarCollision" next
            // to "trackWidth".
            _optionsControls.Add("centerShift", centerShift);
            _optionsControls.Add("trackWidth", trackWidth);
            _optionsControls.Add("minSpeed", minSpeed);
            _optionsControls.Add("maxSpeed", maxSpeed);
            _optionsControls.Add("CarCollision", carColliding);
            _optionsControls.Add("OffRoadSound", offRoadSound);
            _optionsControls.Add("slowAmount", slowAmount);

            // The map is filled first, so it is complete when the base overload receives this
            // instance.
            optionsReferDatabaseInformation(this);
        }

        /// <summary>
        /// See <see cref="GameMetaAdvancedOptions.loadDefaultSettings"/> for details.
        /// </summary>
        /// <param name="AdvancedOptions">The options which should be applied.</param>
        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            // Apart from what the base method does, the starting values are those set in
            // InitializeComponent: trackWidth 20, slowAmount 1, centerShift 1, minSpeed 1 and
            // maxSpeed 3. These are the same numbers as the Simple preset.
            base.loadDefaultSettings(AdvancedOptions);
        }

        /// <summary>
        /// See <see cref="GameMetaAdvancedOptions.saveOptions"/> for details.
        /// </summary>
        /// <param name="shortName">The name under which the options are saved.</param>
        /// <returns>The saved options.</returns>
        public override XElement saveOptions(string shortName)
        {
            // The root element is named after shortName. Each registered control adds one child
            // named by its key, in the dictionary's enumeration order.
            XElement xml = new XElement(shortName);
            foreach (KeyValuePair<string, Control> c in _optionsControls)
            {
                // The comparison is on the exact type, so a control of a derived class matches no
                // branch and is not written.
                if (c.Value.GetType() == typeof(NumericUpDown))
                {
                    // The decimal is cast to int, so any fractional part is dropped. A trackWidth
                    // of 15 is written as <trackWidth>15</trackWidth>.
                    xml.Add(new XElement(new XElement(c.Key, (int)(c.Value as NumericUpDown).Value)));
                }
                else if (c.Value.GetType() == typeof(TrackBar))
                {
                    // TrackBar values are already int and are written as they are, for example
                    // <maxSpeed>5</maxSpeed> after the Medium preset.
                    xml.Add(new XElement(new XElement(c.Key, (c.Value as TrackBar).Value)));
                }
                else if (c.Value.GetType() == typeof(CheckBox))
                {
                    // XElement writes a bool as the text true or false.
                    xml.Add(new XElement(new XElement(c.Key, (c.Value as CheckBox).Checked)));
                }
                else if (c.Value.GetType() == typeof(ComboBox))
                {
                    // For a ComboBox, the selected index is stored rather than the item text.
                    xml.Add(new XElement(new XElement(c.Key, (c.Value as ComboBox).SelectedIndex)));
                }
            }
            return xml;
        }

        /// <summary>
        /// Reaction on changes of the difficulty.
        /// </summary>
        /// <param name="sender">The object which calls this method.</param>
        /// <param name="e">The event.</param>
        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            // Each preset sets all five tuned controls, and every assignment raises that control's
            // ValueChanged handler below. Those handlers expect the same numbers for index 0, 1
            // and 2 as Simple, Medium and Hard set here. So while the selection sits on the
            // matching index, applying a preset does not push it to index 3.
            switch (Difficulty)
            {
                // In Simple, trackWidth 20 is that control's maximum, and slowAmount 1 and
                // centerShift 1 are their minimums.
                case (int)XmlGameWithParameters.DifficultyOptions.Simple:
                    trackWidth.Value = 20;
                    slowAmount.Value = 1;
                    centerShift.Value = 1;
                    minSpeed.Value = 1;
                    maxSpeed.Value = 3;
                    break;

                // Medium sets minSpeed and maxSpeed to the same value, 5. Hard does likewise with
                // 8.
                case (int)XmlGameWithParameters.DifficultyOptions.Medium:
                    trackWidth.Value = 15;
                    slowAmount.Value = 5;
                    centerShift.Value = 3;
                    minSpeed.Value = 5;
                    maxSpeed.Value = 5;
                    break;

                // In Hard, trackWidth 10, slowAmount 9 and centerShift 5 each sit at the opposite
                // limit of their control from Simple.
                case (int)XmlGameWithParameters.DifficultyOptions.Hard:
                    trackWidth.Value = 10;
                    slowAmount.Value = 9;
                    centerShift.Value = 5;
                    minSpeed.Value = 8;
                    maxSpeed.Value = 8;
                    break;

                // Custom leaves every control as it is, which keeps the values the user just
                // edited when a handler below moved the selection to index 3.
                case (int)XmlGameWithParameters.DifficultyOptions.Custom:
                    break;
            }
        }

        /// <summary>
        /// The method, which is called within the constructor to initialize the
        /// components of this class. The method handles the Window-Size, Visibility
        /// and Position for each element of this class.
        /// </summary>
        private void InitializeComponent()
        {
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
            ((ISupportInitialize)TimeHoursEdit).BeginInit();
            ((ISupportInitialize)TimeMinutesEdit).BeginInit();
            ((ISupportInitialize)TimeSecondsEdit).BeginInit();
            ((ISupportInitialize)PointEdit).BeginInit();
            _carRacingOptions.SuspendLayout();
            ((ISupportInitialize)maxSpeed).BeginInit();
            ((ISupportInitialize)minSpeed).BeginInit();
            ((ISupportInitialize)moveCenter).BeginInit();
            ((ISupportInitialize)centerShift).BeginInit();
            ((ISupportInitialize)slowAmount).BeginInit();
            ((ISupportInitialize)trackWidth).BeginInit();
            SuspendLayout();
            //
            // PointCheckBox
            //
            PointCheckBox.Margin = new System.Windows.Forms.Padding(5);
            PointCheckBox.Size = new System.Drawing.Size(71, 20);
            PointCheckBox.Text = "Punkte";
            //
            // TimeCheckBox
            //
            TimeCheckBox.Margin = new System.Windows.Forms.Padding(5);
            TimeCheckBox.Size = new System.Drawing.Size(52, 20);
            TimeCheckBox.Text = "Zeit";
            //
            // General
            //
            General.Text = "Siegbedingungen";
            //
            // DifficultyLabel
            //
            DifficultyLabel.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            DifficultyLabel.Text = "Schwierigkeit";
            //
            // soundCheck
            //
            soundCheck.Checked = true;
            soundCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            soundCheck.Margin = new System.Windows.Forms.Padding(5);
            soundCheck.Size = new System.Drawing.Size(76, 20);
            soundCheck.Text = "Sound?";
            //
            // _carRacingOptions
            //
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
            _carRacingOptions.Location = new System.Drawing.Point(4, 364);
            _carRacingOptions.Margin = new System.Windows.Forms.Padding(4);
            _carRacingOptions.Name = "_carRacingOptions";
            _carRacingOptions.Padding = new System.Windows.Forms.Padding(4);
            _carRacingOptions.Size = new System.Drawing.Size(416, 252);
            _carRacingOptions.TabIndex = 12;
            _carRacingOptions.TabStop = false;
            _carRacingOptions.Text = "CarRacingOptions";
            //
            // offRoadSound
            //
            offRoadSound.AutoSize = true;
            offRoadSound.Location = new System.Drawing.Point(281, 134);
            offRoadSound.Margin = new System.Windows.Forms.Padding(4);
            offRoadSound.Name = "offRoadSound";
            offRoadSound.Size = new System.Drawing.Size(117, 20);
            offRoadSound.TabIndex = 8;
            offRoadSound.Text = "offRoadSound";
            offRoadSound.UseVisualStyleBackColor = true;
            offRoadSound.CheckedChanged += new EventHandler(offRoadSound_CheckedChanged);
            //
            // carColliding
            //
            carColliding.AutoSize = true;
            carColliding.Location = new System.Drawing.Point(281, 91);
            carColliding.Margin = new System.Windows.Forms.Padding(4);
            carColliding.Name = "carColliding";
            carColliding.Size = new System.Drawing.Size(101, 20);
            carColliding.TabIndex = 7;
            carColliding.Text = "carColliding";
            carColliding.UseVisualStyleBackColor = true;
            carColliding.CheckedChanged += new EventHandler(carColliding_CheckedChanged);
            //
            // _endlessTrackCheck
            //
            _endlessTrackCheck.AutoSize = true;
            _endlessTrackCheck.Checked = true;
            _endlessTrackCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            _endlessTrackCheck.Location = new System.Drawing.Point(281, 180);
            _endlessTrackCheck.Margin = new System.Windows.Forms.Padding(4);
            _endlessTrackCheck.Name = "_endlessTrackCheck";
            _endlessTrackCheck.Size = new System.Drawing.Size(113, 20);
            _endlessTrackCheck.TabIndex = 3;
            _endlessTrackCheck.Text = "endlessTrack";
            _endlessTrackCheck.UseVisualStyleBackColor = true;
            _endlessTrackCheck.Visible = false;
            //
            // maxSpeed
            //
            maxSpeed.Location = new System.Drawing.Point(124, 180);
            maxSpeed.Margin = new System.Windows.Forms.Padding(4);
            maxSpeed.Minimum = 1;
            maxSpeed.Name = "maxSpeed";
            maxSpeed.Size = new System.Drawing.Size(139, 61);
            maxSpeed.TabIndex = 2;
            maxSpeed.Value = 3;
            maxSpeed.ValueChanged += new EventHandler(maxSpeed_ValueChanged);
            //
            // minSpeed
            //
            minSpeed.Location = new System.Drawing.Point(124, 121);
            minSpeed.Margin = new System.Windows.Forms.Padding(4);
            minSpeed.Minimum = 1;
            minSpeed.Name = "minSpeed";
            minSpeed.Size = new System.Drawing.Size(139, 61);
            minSpeed.TabIndex = 2;
            minSpeed.Value = 1;
            minSpeed.ValueChanged += new EventHandler(minSpeed_ValueChanged);
            //
            // minSpeedLabel
            //
            minSpeedLabel.AutoSize = true;
            minSpeedLabel.Location = new System.Drawing.Point(13, 134);
            minSpeedLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            minSpeedLabel.Name = "minSpeedLabel";
            minSpeedLabel.Size = new System.Drawing.Size(73, 16);
            minSpeedLabel.TabIndex = 1;
            minSpeedLabel.Text = "min Speed";
            //
            // maxSpeedLabel
            //
            maxSpeedLabel.AutoSize = true;
            maxSpeedLabel.Location = new System.Drawing.Point(13, 180);
            maxSpeedLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            maxSpeedLabel.Name = "maxSpeedLabel";
            maxSpeedLabel.Size = new System.Drawing.Size(77, 16);
            maxSpeedLabel.TabIndex = 1;
            maxSpeedLabel.Text = "max Speed";
            //
            // moveCenterLabel
            //
            moveCenterLabel.AutoSize = true;
            moveCenterLabel.Location = new System.Drawing.Point(13, 222);
            moveCenterLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            moveCenterLabel.Name = "moveCenterLabel";
            moveCenterLabel.Size = new System.Drawing.Size(84, 16);
            moveCenterLabel.TabIndex = 1;
            moveCenterLabel.Text = "move Center";
            moveCenterLabel.Visible = false;
            //
            // centerShiftLabel
            //
            centerShiftLabel.AutoSize = true;
            centerShiftLabel.Location = new System.Drawing.Point(215, 40);
            centerShiftLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            centerShiftLabel.Name = "centerShiftLabel";
            centerShiftLabel.Size = new System.Drawing.Size(73, 16);
            centerShiftLabel.TabIndex = 1;
            centerShiftLabel.Text = "center Shift";
            //
            // slowAmountLabel
            //
            slowAmountLabel.AutoSize = true;
            slowAmountLabel.Location = new System.Drawing.Point(13, 91);
            slowAmountLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            slowAmountLabel.Name = "slowAmountLabel";
            slowAmountLabel.Size = new System.Drawing.Size(83, 16);
            slowAmountLabel.TabIndex = 1;
            slowAmountLabel.Text = "slow Amount";
            //
            // trackWidthLabel
            //
            trackWidthLabel.AutoSize = true;
            trackWidthLabel.Location = new System.Drawing.Point(13, 41);
            trackWidthLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            trackWidthLabel.Name = "trackWidthLabel";
            trackWidthLabel.Size = new System.Drawing.Size(74, 16);
            trackWidthLabel.TabIndex = 1;
            trackWidthLabel.Text = "track Width";
            //
            // moveCenter
            //
            moveCenter.Location = new System.Drawing.Point(159, 219);
            moveCenter.Margin = new System.Windows.Forms.Padding(4);
            moveCenter.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            moveCenter.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            moveCenter.Name = "moveCenter";
            moveCenter.Size = new System.Drawing.Size(64, 22);
            moveCenter.TabIndex = 0;
            moveCenter.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            moveCenter.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            moveCenter.Visible = false;
            //
            // centerShift
            //
            centerShift.Location = new System.Drawing.Point(341, 38);
            centerShift.Margin = new System.Windows.Forms.Padding(4);
            centerShift.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            centerShift.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            centerShift.Name = "centerShift";
            centerShift.Size = new System.Drawing.Size(64, 22);
            centerShift.TabIndex = 0;
            centerShift.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            centerShift.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            centerShift.ValueChanged += new EventHandler(centerShift_ValueChanged);
            //
            // slowAmount
            //
            slowAmount.Location = new System.Drawing.Point(124, 89);
            slowAmount.Margin = new System.Windows.Forms.Padding(4);
            slowAmount.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            slowAmount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            slowAmount.Name = "slowAmount";
            slowAmount.Size = new System.Drawing.Size(64, 22);
            slowAmount.TabIndex = 0;
            slowAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            slowAmount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            slowAmount.ValueChanged += new EventHandler(slowAmount_ValueChanged);
            //
            // trackWidth
            //
            trackWidth.Location = new System.Drawing.Point(124, 38);
            trackWidth.Margin = new System.Windows.Forms.Padding(4);
            trackWidth.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            trackWidth.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            trackWidth.Name = "trackWidth";
            trackWidth.Size = new System.Drawing.Size(64, 22);
            trackWidth.TabIndex = 0;
            trackWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            trackWidth.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            trackWidth.ValueChanged += new EventHandler(trackWidth_ValueChanged);
            //
            // CarRacingAdvancedOptions
            //
            Controls.Add(_carRacingOptions);
            Margin = new System.Windows.Forms.Padding(5);
            Name = "CarRacingAdvancedOptions";
            Size = new System.Drawing.Size(432, 623);
            Load += new EventHandler(CarRacingAdvancedOptions_Load);
            Controls.SetChildIndex(soundCheck, 0);
            Controls.SetChildIndex(_carRacingOptions, 0);
            Controls.SetChildIndex(General, 0);
            Controls.SetChildIndex(DifficultyLabel, 0);
            Controls.SetChildIndex(_comboBoxDifficulty, 0);
            General.ResumeLayout(false);
            General.PerformLayout();
            ((ISupportInitialize)TimeHoursEdit).EndInit();
            ((ISupportInitialize)TimeMinutesEdit).EndInit();
            ((ISupportInitialize)TimeSecondsEdit).EndInit();
            ((ISupportInitialize)PointEdit).EndInit();
            _carRacingOptions.ResumeLayout(false);
            _carRacingOptions.PerformLayout();
            ((ISupportInitialize)maxSpeed).EndInit();
            ((ISupportInitialize)minSpeed).EndInit();
            ((ISupportInitialize)moveCenter).EndInit();
            ((ISupportInitialize)centerShift).EndInit();
            ((ISupportInitialize)slowAmount).EndInit();
            ((ISupportInitialize)trackWidth).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Handles the Load event of the CarRacingAdvancedOptions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CarRacingAdvancedOptions_Load(object sender, EventArgs e)
        {
            // The handler is attached here rather than in the constructor, so selection changes
            // made before Load do not apply presets.
            _comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);

            // Replaces the texts set in InitializeComponent with resource strings, so the
            // localized labels appear only after Load.
            _carRacingOptions.Text = Resource.S_CarRacingAdvancedOptions_Text;
            slowAmountLabel.Text = Resource.S_CarRacingAdvancedOptions_SlowAmount;
            minSpeedLabel.Text = Resource.S_CarRacingAdvancedOptions_minSpeed;
            maxSpeedLabel.Text = Resource.S_CarRacingAdvancedOptions_maxSpeed;
            trackWidthLabel.Text = Resource.S_CarRacingAdvancedOptions_TrackWidth;
            moveCenterLabel.Text = Resource.S_CarRacingAdvancedOptions_MoveCenter;
            centerShiftLabel.Text = Resource.S_CarRacingAdvancedOptions_CenterShiftFactor;
            offRoadSound.Text = Resource.S_CarRacingAdvancedOptions_OffRoadSound_Text;
            carColliding.Text = Resource.S_CarRacingAdvancedOptions_CarCollision_Text;
        }

        /// <summary>
        /// Handles the ValueChanged event of the trackWidth control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void trackWidth_ValueChanged(object sender, EventArgs e)
        {
            // Index 0, 1 and 2 expect trackWidth 20, 15 and 10, the Simple, Medium and Hard preset
            // values. Any other value moves the selection to index 3. Setting SelectedIndex raises
            // SelectedIndexChanged, which runs difficultyChangedHandler again once Load has
            // attached it.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    // With index 0 selected, entering 18 fails the check against 20 and the
                    // selection moves to index 3. At index 3 no case matches, so further edits
                    // change nothing.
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
        /// Handles the ValueChanged event of the centerShift control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void centerShift_ValueChanged(object sender, EventArgs e)
        {
            // Same pattern as trackWidth_ValueChanged, with expected values 1, 3 and 5 for index
            // 0, 1 and 2.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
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
        /// Handles the ValueChanged event of the slowAmount control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void slowAmount_ValueChanged(object sender, EventArgs e)
        {
            // Expected values are 1, 5 and 9 for index 0, 1 and 2. Any other value moves the
            // selection to index 3.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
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
        /// Handles the CheckedChanged event of the carColliding control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void carColliding_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the ValueChanged event of the minSpeed control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void minSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Expected values are 1, 5 and 8 for index 0, 1 and 2. Any other value moves the
            // selection to index 3.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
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
        /// Handles the CheckedChanged event of the offRoadSound control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void offRoadSound_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the ValueChanged event of the maxSpeed control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void maxSpeed_ValueChanged(object sender, EventArgs e)
        {
            // Expected values are 3, 5 and 8 for index 0, 1 and 2. minSpeed and maxSpeed are
            // checked independently, so nothing here keeps minSpeed at or below maxSpeed.
            switch (_comboBoxDifficulty.SelectedIndex)
            {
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
    }
}
