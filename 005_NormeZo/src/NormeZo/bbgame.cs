/*
 * Base class for balance-board games run from the main window: it connects the board's data event
 * to the derived game, reads shared settings from the AdvancedOptions controls and reports the end
 * of a game to the training module. start reads the options, subscribes to board data through
 * GatherData and clears recorded actors. Each sample then passes through _newData, which
 * normalizes raw and filtered points with the current Sensitivity before calling the abstract
 * _inputSource_NewData. stop unsubscribes and goes through OnStopped, which raises stopped,
 * silences sound and notifies the training module.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Collections.Generic;
using NormeZo.Games;


namespace NormeZo
{
    public abstract class BBGame
    {
        /// <summary>
        /// Taken from the main window in the constructor; all normalization and event subscription
        /// go through it.
        /// </summary>
        private NormeZo.MbpDevice.MbpDeviceManager _inputSource;
        public delegate void GameStoppedEventHandler(object sender, EventArgs e);
        bool _gatherData;
        float _sensitivity;

        protected System.Media.SoundPlayer soundPlayer;
        /// <summary>
        /// Declared volatile, so a write on one thread is seen by reads on other threads.
        /// </summary>
        protected volatile bool _isRunning = false;
        bool _isCompletelyLoaded = false;
        public abstract string ShortName { get; }
        public abstract void load(XElement options, bool loadComplete);
        public abstract void unload();
        public abstract void pause();
        public abstract void _inputSource_NewData(object sender, NormeZo.MbpDevice.NewDataEventArgs args);
        public abstract void update(Size size, TimeSpan timeSinceLastCall);
        public abstract void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall);
        public AllActors _allActors = new AllActors();

        /// <summary>
        /// The base version only clears the recorded actors when a run restarts at step 0.
        /// </summary>
        public virtual void updateAllTargets(int timeStep)
        {
            if (timeStep == 0)
                _allActors.reset();
        }

        /// <summary>
        /// Neutral factor of 1 unless a derived game computes its own.
        /// </summary>
        public virtual double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            return 1d;
        }

        #region Properties
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        public int MaxLevel { get; protected set; }
        public UserControl AdvancedOptions { get; protected set; }
        public Panel OptionsPanel { get; protected set; }
        public bool PlaySounds { get; protected set; }

        /// <summary>
        /// Optionen des Spieles, welche gesetzt wurden mit AdvancedOptions
        /// </summary>
        public string Options { get; set; }
        public GameTime FinalTime { get; protected set; }
        public int FinalScore { get; protected set; }
        public int Difficulty { get; protected set; }
        public bool PointsActivated { get; protected set; }
        public bool DifficultyActivated { get; protected set; }
        public bool TimeActivated { get; protected set; }
        public int EndingScore { get; protected set; }

        public float Sensitivity
        {
            get { return _sensitivity; }
            // When AdvancedOptions is null the assignment is ignored and the old value stays.
            // Otherwise the value is stored and the "_tbSensitivity" slider is moved to the
            // matching index; Find(...)[0] throws if that control is missing.
            set
            {
                if (AdvancedOptions != null)
                {
                    _sensitivity = value;
                    ((TrackBar)AdvancedOptions.Controls.Find("_tbSensitivity", true)[0]).Value = GameMetaAdvancedOptions.findSensitivityIndex(value);
                }
            }
        }
        public bool UseIndividualSensitivity
        {
            get;
            protected set;
        }
        public bool GatherData
        {
            get { return _gatherData; }
            // Each true adds another _newData subscription, so true and false have to alternate or
            // each sample is delivered more than once.
            protected set
            {
                if (value)
                    _inputSource.NewData += new NormeZo.MbpDevice.MbpDeviceManager.NewDataEventHandler(_newData);
                else
                    _inputSource.NewData -= _newData;
                _gatherData = value;
            }
        }

        /// <summary>
        /// Raw and filtered points are normalized with the same sensitivity, hardware bounds and
        /// calibration; FilteredDataPresent passes through unchanged.
        /// </summary>
        private void _newData(object sender, NormeZo.MbpDevice.NewDataEventArgs args)
        {
            PointF rawData = new PointF();
            rawData = _inputSource.normalizePoint(args.Data,Sensitivity,_inputSource.HardwareBounds,_inputSource.SysCal);
            PointF filteredData = _inputSource.normalizePoint(args.FilteredData, Sensitivity, _inputSource.HardwareBounds, _inputSource.SysCal);
            NormeZo.MbpDevice.NewDataEventArgs newDataEvArgs = new NormeZo.MbpDevice.NewDataEventArgs(rawData, filteredData, args.FilteredDataPresent);
            _inputSource_NewData(sender, newDataEvArgs);
        }

        public event GameStoppedEventHandler stopped;
        #endregion
        #region Methods
        /// <summary>
        /// Program.MainWnd must already exist; a NullReferenceException is rethrown with a hint to
        /// create games in the form's Load event. ShortName is read here before the derived
        /// constructor body runs, so it must not depend on fields that body sets.
        /// </summary>
        public BBGame()
        {
            try
            {
                this._inputSource = Program.MainWnd.BalanceBoard;
            }
            catch (NullReferenceException e)
            {
                throw new NullReferenceException(e.Message + "\nGames must be instanced in the Forms Load-Event, not in the constructor.");
            }

            Name = "";
            Description = "";
            MaxLevel = -1;
            PlaySounds = true;

            soundPlayer = new System.Media.SoundPlayer();
            _allActors._headerInfo = ShortName;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Get the basic advanced options of the generic games
        /// </summary>
        public void getBasicAdvancedOptions()
        {
            // Each Find searches nested controls, and the [0] indexing throws when a name is
            // absent, so the options control must contain all of these names.
            System.Windows.Forms.Control[] TimeCheck = AdvancedOptions.Controls.Find("TimeCheckBox", true);
            System.Windows.Forms.Control[] PointCheck = AdvancedOptions.Controls.Find("PointCheckBox", true);
            System.Windows.Forms.Control[] DifficultyCheck = AdvancedOptions.Controls.Find("DifficultyCheckBox", true);
            System.Windows.Forms.Control[] AudioCheck = AdvancedOptions.Controls.Find("soundCheck", true);
            TrackBar sensitivitySlider = (TrackBar)AdvancedOptions.Controls.Find("_tbSensitivity", true)[0];
            CheckBox individualSensitivityCheckBox = (CheckBox)AdvancedOptions.Controls.Find("_cbUseIndividualSensitivity", true)[0];
            System.Windows.Forms.Control[] PointText = AdvancedOptions.Controls.Find("PointEdit", true);
            System.Windows.Forms.Control[] TimeTextHours = AdvancedOptions.Controls.Find("TimeHoursEdit", true);
            System.Windows.Forms.Control[] TimeTextMinutes = AdvancedOptions.Controls.Find("TimeMinutesEdit", true);
            System.Windows.Forms.Control[] TimeTextSeconds = AdvancedOptions.Controls.Find("TimeSecondsEdit", true);
            System.Windows.Forms.Control[] cbDifficulty = AdvancedOptions.Controls.Find("_comboBoxDifficulty", true);

            PointsActivated = (PointCheck[0] as CheckBox).Checked;
            TimeActivated = (TimeCheck[0] as CheckBox).Checked;

            // Text that does not convert, such as "abc", sets FinalScore to 0, writes "0" back and
            // unchecks the points box, which leaves points deactivated.
            try
            {
                FinalScore = Convert.ToInt32(PointText[0].Text);
            }
            catch (Exception ex)
            {
                FinalScore = 0;
                PointsActivated = false;
                PointText[0].Text = "0";
                (PointCheck[0] as CheckBox).CheckState = CheckState.Unchecked;
            }

            try
            {
                // If any one of the three fields fails to convert, all three are reset to "0" and
                // the time limit is switched off.
                FinalTime = new GameTime(Convert.ToInt32(TimeTextHours[0].Text), Convert.ToInt32(TimeTextMinutes[0].Text), Convert.ToInt32(TimeTextSeconds[0].Text));
            }
            catch (Exception ex)
            {
                FinalTime = new GameTime(0,0,0);
                TimeTextHours[0].Text = "0";
                TimeTextMinutes[0].Text = "0";
                TimeTextSeconds[0].Text = "0";

                TimeActivated = false;
                (TimeCheck[0] as CheckBox).CheckState = CheckState.Unchecked;
            }

            // The selected index of the combo box, which is -1 when nothing is selected.
            Difficulty = (cbDifficulty[0] as ComboBox).SelectedIndex;
            PlaySounds = (AudioCheck[0] as CheckBox).Checked;
            UseIndividualSensitivity = individualSensitivityCheckBox.Checked;
            // The individual setting uses the slider position as an index into
            // ReadModule.ZoomFactors; otherwise the training module's sensitivity applies.
            if (UseIndividualSensitivity)
                Sensitivity = ReadModule.ZoomFactors[sensitivitySlider.Value];
            else
                Sensitivity = Program.MainWnd.TrainingsModule.getSensitivity();
            // Runs on every call, so each start adds another handler that stops playback when the
            // stream changes.
            soundPlayer.StreamChanged += new EventHandler(soundPlayer_StreamChanged);
        }

        public void SensitivityChanged(object sender, EventArgs e)
        {
            Sensitivity = ReadModule.ZoomFactors[(AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Value];
        }
        /// <summary>
        /// Whichever way the box is toggled, the sensitivity is reloaded from the training module.
        /// </summary>
        public void UseIndividualSensitivityChanged(object sender, EventArgs e)
        {
            UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
            Sensitivity = Program.MainWnd.TrainingsModule.getSensitivity();
        }
        /// <summary>
        /// Starts playback once loading finishes; playback errors are written to the trace, not
        /// rethrown.
        /// </summary>
        protected void soundPlayer_LoadCompleted(Object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {

            try
            {
                soundPlayer.Play();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        protected void soundPlayer_StreamChanged(object sender, EventArgs e)
        {
            soundPlayer.Stop();
        }

        /// <summary>
        /// Looks the name up in the training module's comparison parameters and falls back to
        /// defaultValue when it is absent.
        /// </summary>
        public float getComparisonParameter(String name, float defaultValue)
        {
            if (Program.MainWnd.TrainingsModule.ComparisonParameters.ContainsKey(name))
                return Program.MainWnd.TrainingsModule.ComparisonParameters[name];
            else
                return defaultValue;
        }

        /// <summary>
        /// Options are read before GatherData is set, so Sensitivity is in place before the first
        /// sample is normalized; the reset discards the previous run's recording.
        /// </summary>
        public virtual void start()
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: --> BBGame.start() 000: {1}", System.DateTime.Now, this));
            getBasicAdvancedOptions();
            GatherData = true;

            this._isRunning = true;
            EndingScore = 0; // not the last game's score, which saveGame would store for a game stopped before it scores
            _allActors.reset();
        }

        public bool IsCompletelyLoaded
        {
            get { return _isCompletelyLoaded; }
            protected set { _isCompletelyLoaded = value; }
        }

        /// <summary>
        /// Reverses the normalization with the current Sensitivity, bounds and calibration, mapping
        /// a game point back to device coordinates.
        /// </summary>
        public PointF DeNormalizePoint(PointF normalizedPoint)
        {
            PointF devicePoint = _inputSource.DeNormalizePoint(normalizedPoint, Sensitivity, _inputSource.HardwareBounds, _inputSource.SysCal);
            return devicePoint;
        }

        /// <summary>
        /// Returns early when the game is not running, so repeated calls unsubscribe and raise
        /// stopped only once.
        /// </summary>
        public void stop()
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: BBGame.stop() 000: {1}", DateTime.Now, this));
            if (!_isRunning)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: BBGame.stop() 999 1: {1}", DateTime.Now, this));
                return;
            }
            _isRunning = false;
            GatherData = false;
            OnStopped(EventArgs.Empty);
        }

        /// <summary>
        /// Order: stopped subscribers run first, then sound stops, then the training module is
        /// told. Overrides need to call this to keep those steps.
        /// </summary>
        protected virtual void OnStopped(EventArgs e)
        {
            this._isRunning = false;
            if (stopped != null)
                stopped(this, e);
            soundPlayer.Stop();
            Program.MainWnd.TrainingsModule.stopGame(this, e);
        }

        /// <summary>
        /// Example for 600x400: min is 400, so font1 is 20pt (integer division). If message1
        /// measures 30px high, font2 is 20*(400/30)/6, about 44.4pt, making the text roughly a
        /// sixth of the image height. Both messages are placed using message1's measured size, at
        /// one third and two thirds of the image.
        /// </summary>
        protected Bitmap endingScreen(bool gameWon, Size size)
        {
            Bitmap image = new Bitmap(size.Width, size.Height);
            Graphics graphics = Graphics.FromImage(image);
            String message1 = Resource.S_Games_GameOver1;
            String message2 = Resource.S_Games_GameOver2;
            int min = (size.Width <= size.Height) ? size.Width : size.Height;

            Font font1 = new Font("Verdana", (float)(min / 20));
            SizeF stringSize = graphics.MeasureString(message1, font1);

            Font font2 = new Font("Verdana", font1.Size * (size.Height / stringSize.Height) / 6);
            stringSize = graphics.MeasureString(message1, font2);

            graphics.DrawString(message1, font2, Brushes.Red, new PointF(image.Width / 3 - stringSize.Width / 3, image.Height / 3 - stringSize.Height / 2));
            graphics.DrawString(message2, font2, Brushes.Red, new PointF(image.Width * 2 / 3 - stringSize.Width / 2, image.Height * 2 / 3 - stringSize.Height / 2));
            return image;
        }
        #endregion



    }
}
