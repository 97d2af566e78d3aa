/*
 * Implements a minimal game loop. load reads the stored options into the settings panel and, on a
 * complete load, builds a red square player and a sky-blue background. Input events move the
 * player, and update advances the play clock until the time or point goal is met. draw renders the
 * background, clock, score and player. Once the goal is met, update counts a further three seconds
 * on a separate timer before recording the score and stopping, and draw shows the ending screen
 * instead. Scaling values computed in update are read by draw.
 */
using NormeZo;
using System;
using System.Drawing;
using System.Text;
using System.Xml.Linq;
using System.Windows.Forms;

namespace NormeZo.Games
{
    #region internal

    internal class TemplateGame : BBGame
    {
        #region variables

        private GameEntity _player;
        private GameEntity _gameBG;


        /// <summary>
        /// Profankurzeste Seitenlaenge
        /// </summary>
        private int _smallerSideLength = 0;


        /// <summary>
        /// Skalierung für Breite haengt von der >Breite< des Panels ab 
        /// </summary>
        private float _scalingWidth = 1f;

        /// <summary>
        /// Skalierung für hoehe haengt von der >Hoeht< des Panels ab 
        /// </summary>
        private float _scalingHeight = 1f;

        /// <summary>
        /// Skalierung je nach kuerzester Seite
        /// </summary>
        private float _smallerSideScaling = 1f;


        /// <summary>
        /// Spiel Variable Punkte aus AnzeigeScore
        /// </summary>
        private int _playerScore = 0;

        /// <summary>
        /// Spiel Variable Zeit die gespielt wurde (-reset)
        /// </summary>
        private GameTime _gameTime;

        /// <summary>
        /// Spiel Variable Zeit die nach beendigung des Spiels noch gezaehlt wird
        /// </summary>
        private GameTime _gameEndTimer;


        /// <summary>
        /// Score des Spielers
        /// </summary>
        private int _totalScore = 0;
        #endregion

        public override string ShortName
        {
            get { return "TG"; }
        }

        #region constructors

        public TemplateGame()
            : base()
        {
            this.Name = "GameTemplate/-Prototype - do not use it directly";
            this.Description = "Just copy from this game its a kind of an abstract game template";
        }

        #endregion

        #region methodren
        public override void load(XElement options, bool loadComplete)
        {
            // The game is marked as not loaded first, so a failure anywhere below, caught at the
            // end, leaves it flagged that way.
            this.IsCompletelyLoaded = false;

            try
            {
                #region options laden + kontrollregelungsalgo//congif sachen
                //checken ob advanced options vorhanden ist
                if (this.AdvancedOptions == null)
                {
                    // The panel is built once and reused on later loads; fillOptions then fills it
                    // from the passed options.
                    this.AdvancedOptions = new TemplateAdvancedOptions();
                    (this.AdvancedOptions as TemplateAdvancedOptions).optionsReferDatabaseInformation();
                }

                //settings aus der db holen
                (this.AdvancedOptions as TemplateAdvancedOptions).fillOptions(this.AdvancedOptions as TemplateAdvancedOptions, options);

                (this.AdvancedOptions as TemplateAdvancedOptions).optionsReferDatabaseInformation();

                //da man sich nur die 10 Minuten free Version freischalten kann: individ Empf kein sinn da kein reset moeglich ist
                if (!Program.License.IsFullLicense)
                {
                    // Without a full license, individual sensitivity is forced off and its
                    // checkbox and slider are disabled, so the checkbox value read below is false.
                    UseIndividualSensitivity = false;
                    (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (this.AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;


                }


                (this.AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += new EventHandler(SensitivityChanged);
                (this.AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(UseIndividualSensitivityChanged);
                // These game settings are read from the panel after the license check, so they
                // include any forced values.
                UseIndividualSensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                #endregion


                // Sprites are built only on a complete load. A partial load keeps the existing
                // sprites but still resets the score and both timers.
                if (loadComplete)
                {
                    //Player
                    Bitmap bmp;
                    bmp = new Bitmap(10, 10);
                    Graphics.FromImage(bmp).FillRectangle(Brushes.Red, 0, 0, bmp.Width, bmp.Height);

                    _player = new GameEntity(bmp);


                    //Background
                    bmp = new Bitmap(800, 640);
                    Graphics.FromImage(bmp).FillRectangle(Brushes.SkyBlue, 0, 0, bmp.Width, bmp.Height);

                    _gameBG = new GameEntity(bmp);


                }
                _playerScore = 0;
                _gameTime = new GameTime(0, 0, 0);
                _gameTime.changeFormat(false, true, true);
                _gameEndTimer = new GameTime(0, 0, 0);

                this.IsCompletelyLoaded = true;
            }
            catch
            {
                this.IsCompletelyLoaded = false;
            }
        }

        public override void unload()
        {
            // After unload, the input handler returns early because the player is null.
            _player = null;
        }

        public override void pause()
        {
        }


        public override void _inputSource_NewData(object sender, MbpDevice.NewDataEventArgs args)
        {
            if (_player == null)
                return;

            // The filtered position is stored unchanged, and draw multiplies it by the panel size,
            // so X = 0.5 on an 800-pixel-wide panel draws at 400.
            _player.Position = args.FilteredData;
        }

        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            //checke  auf Sieg while timed
            if (endingCondition())
            {
                //ending 3 seks
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _playerScore;
                    stop();
                }
                else
                {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                soundPlayer.Stop();


                return;
            }

            // Scaling is recomputed only before the goal is met, so the ending screen uses the
            // last size seen during play.
            calculateSmallerSide(size);
            EndingScore = _playerScore;

            _gameTime.changeTime(timeSinceLastCall.Milliseconds);

        }


        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }
            else if (endingCondition())
            {
                // The ending bitmap is centred at 60% of the width and half the height using its
                // scaled size. At 640x480 with scaling 1, a 200x100 bitmap lands at (284, 190).
                Bitmap bitmap = endingScreen(gameWon(), size);
                graphics.DrawImage(bitmap, new Point(size.Width * 6 / 10 - (int)(bitmap.Width * _smallerSideScaling) / 2, size.Height / 2 - (int)(bitmap.Height * _smallerSideScaling) / 2));
                return;
            }
            // Background
            graphics.DrawImage(_gameBG.Sprite, new Rectangle(0, 0, size.Width, size.Height));

            float lowerHeight = 0;
            // Text and ScoreBoard
            using (Font SBfont = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                lowerHeight = 2f * graphics.MeasureString("X", SBfont).Height;
                float upperHeight = graphics.MeasureString("X", SBfont).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), SBfont, Brushes.Black, new PointF(size.Width * 9 / 12, lowerHeight - upperHeight));
            }

            //Punkte
            using (Font scoreFont = new Font("Tahoma", size.Width / 20, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                float textSize = graphics.MeasureString("X", scoreFont).Height;

                // The score uses the larger width/20 font against the same lowerHeight, so its
                // text starts higher than the clock's.
                graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _totalScore, scoreFont, Brushes.Black, new PointF(0, lowerHeight - textSize));
            }

            // The bitmap returned by Draw is disposed right after it is drawn.
            using (Bitmap drawn = _player.Draw()) graphics.DrawImage(drawn, _player.Position.X * size.Width, _player.Position.Y * size.Height);

        }

        /// <summary>
        /// _smallerSideSize wird errechnet und in variable gespeichert
        /// sowie die _smallerSideScaling
        /// </summary>
        /// <param name="size"></param>
        private void calculateSmallerSide(Size size)
        {
            // Scaling is relative to a 640x480 base. A 1280x720 panel gives a width scale of 2.0
            // and a height scale of 1.5, so the smaller-side scaling is 1.5 and the smaller side
            // length is 720.
            _smallerSideLength = (size.Width <= size.Height) ? size.Width : size.Height;

            _scalingHeight = (float)size.Height / 480f;
            _scalingWidth = (float)size.Width / 640f;

            if (_scalingHeight < _scalingWidth)
                _smallerSideScaling = _scalingHeight;
            else
                _smallerSideScaling = _scalingWidth;
        }

        /// <summary>
        /// überprüft die Bedingungen unter denen Sieg oder Niederlage eintritt
        /// </summary>
        private bool endingCondition()
        {
            //wenn Zeit und Pkte aktiv
            if (this.TimeActivated && this.PointsActivated)
            {
                // With both goals active, reaching either one ends the game, and <= means hitting
                // a target exactly counts. With neither active, this check never ends the game.
                if (this.FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                if (this.FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            //wenn Zeit aktiv
            else if (this.TimeActivated)
            {
                if (this.FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                return false;
            }
            //wenn Pkte aktiv
            else if (this.PointsActivated)
            {
                if (this.FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            //wenn keins aktiv
            else
                return false;
        }

        /// <summary>
        /// gibt zurueck ob der User gewonnen hat oder nicht
        /// </summary>
        private bool gameWon()
        {
            return true;
        }
        #endregion
    }
    #endregion
}
