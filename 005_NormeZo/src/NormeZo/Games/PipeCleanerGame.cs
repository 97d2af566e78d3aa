/*
 * Runs a cleaning game: the player's sprite follows filtered input positions, dirt items spawn at
 * random in four bands around a central square, touching an item removes it for one point, and a
 * player sprite that strays into any of four corner regions counts as off the field. load reads
 * the options and builds the entities, then update and draw alternate each frame; update
 * accumulates playing time, spawns dirt and resolves hits, while draw renders and accumulates
 * on-field and off-field time. The game ends when the time or points target is met or when dirt
 * reaches its maximum, with a roughly three-second ending screen before stop. updateAllTargets
 * records every rectangle as a fraction of the last window size that update saw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using System.Xml.Linq;
using System.IO;
using NormeZo.MbpDevice;


namespace NormeZo.Games
{
    class PipeCleanerGame : MBP_Addon1Game
    {
        /// <summary>
        /// The same three letters prefix the keys that calcDifficultyFactor asks for.
        /// </summary>
        public override String ShortName
        {
            get
            {
                return "PCG";
            }
        }

        /// <summary>
        /// Entity positions are fractions of the window and are multiplied by the current width and
        /// height whenever the entity is drawn or hit-tested.
        /// </summary>
        private GameEntity _player;
        /// <summary>
        /// Uncollected dirt; its count against _maximumDirtUnits drives the warning sound and the
        /// forced ending.
        /// </summary>
        private LinkedList<GameEntity> _dirtUnits;
        private GameEntity _gameBG;

        /// <summary>
        /// Assigned in calculateSmallerSide as the shorter window side in pixels.
        /// </summary>
        private int _smallerSideLength;

        // size of hole
        private int _spawnAreaLeft;
        /// <summary>
        /// These bounds are whole hundredths of the window, set in load from _levelScaling; left
        /// equals top and right equals bottom.
        /// </summary>
        private int _spawnAreaRight;
        private int _spawnAreaTop;
        private int _spawnAreaBottom;
        // time to chach when to spawn the next dirt element
        private int _timeSpawnSaver;
        // delay between 2 spawns
        private int _unitSpawnDelay;

        // variable to calculate the scaling according to the available screen size
        private float _scalingWidth = 1.0f;
        /// <summary>
        /// Window size relative to a 640x480 reference; the smaller of the two ratios becomes
        /// _smallerSideScaling.
        /// </summary>
        private float _scalingHeight = 1.0f;
        /// <summary>
        /// Sprite pixel sizes are multiplied by this and by _spriteScaling, so sprites grow with
        /// the shorter relative side of the window.
        /// </summary>
        private float _smallerSideScaling = 1.0f;
        /// <summary>
        /// Set in load from the sprite scaling combo box: 0.8, 1.2 or 1.6.
        /// </summary>
        private float _spriteScaling = 1.0f;

        // playerScore of this game
        private int _playerScore;

        // timer for time and ending screen
        private GameTime _gameTime;
        /// <summary>
        /// Counts the time spent on the ending screen; update calls stop once it passes 3000 ms.
        /// </summary>
        private GameTime _gameEndTimer;
        /// <summary>
        /// Whether the options allow the looping warning sound at all.
        /// </summary>
        private bool _warningSoundActivated;
        /// <summary>
        /// Set while the warning loop plays, so it is not restarted every frame; cleared when it is
        /// stopped or when a pickup sound replaces it.
        /// </summary>
        private bool warningSoundPlaying;
        // define maximum of dirtUnits
        private int _maximumDirtUnits;
        //define scling for bigger level
        private float _levelScaling = 1.5f;
        /// <summary>
        /// Last window size passed to update; updateAllTargets divides by it to express rectangles
        /// as fractions of the window.
        /// </summary>
        private Size sizeTrack;


        /// <summary>
        /// Gives every spawned dirt unit a distinct name for the recorded data; updateAllTargets
        /// resets it at time step 0.
        /// </summary>
        int dirtIDCounter = 0;

        // Constructor



        public PipeCleanerGame()
        {
            this.Name = Resource.S_PipeCleanerGame_Name;
            this.Description = Resource.S_PipeCleanerGame_Description;
        }

        #region implemented abstract members of BasicGame

        /// <summary>
        /// IsCompletelyLoaded is cleared first and set again only after every step succeeds, so any
        /// exception leaves the game marked as not loaded.
        /// </summary>
        public override void load(XElement options, Boolean loadComplete)
        {
            IsCompletelyLoaded = false;
            try
            {
                // The options object is created only on the first load; later loads reuse it and
                // only refill it from the XML.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new PipeCleanerAdvancedOptions();
                    PipeCleanerAdvancedOptions advOptions = AdvancedOptions as PipeCleanerAdvancedOptions;

                    advOptions.optionsReferDatabaseInformation();
                }

                (AdvancedOptions as PipeCleanerAdvancedOptions).fillOptions(AdvancedOptions as PipeCleanerAdvancedOptions, options);

                PipeCleanerAdvancedOptions pipeCleanerAdvOptions = AdvancedOptions as PipeCleanerAdvancedOptions;

                pipeCleanerAdvOptions.optionsReferDatabaseInformation();

                // Without a full license, individual sensitivity is forced off and its controls
                // are disabled before the value is read back below.
                if (!Program.License.IsFullLicense)
                {
                    this.UseIndividualSensitivity = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += SensitivityChanged;
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += UseIndividualSensitivityChanged;

                // Read after the license check, so an unlicensed run always sees the checkbox
                // unchecked.
                this.UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                this.Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                // ADD PLAYER
                Bitmap MyImage = new Bitmap(Properties.Resources.Arbeiter, new System.Drawing.Size(52, 88));
                // The worker sprite is resized to 52x88 pixels before it is scaled by window and
                // sprite factors.
                this._player = new GameEntity(MyImage);

                // load bg image
                Bitmap bgPic = new Bitmap(Properties.Resources.BG_Pipe);
                _gameBG = new GameEntity(bgPic);

                //set / reset score
                this._playerScore = 0;

                //initialize and set game timer
                this._gameTime = new GameTime(0, 0, 0);
                // The game clock accumulates time elapsed in update and is compared against
                // FinalTime in endingCondition.
                this._gameTime.changeFormat(false, true, true);
                this._gameEndTimer = new GameTime(0, 0, 0);

                // reset game timer
                this.TimeOnField = new GameTime(0, 0, 0);
                this.TimeOffField = new GameTime(0, 0, 0);

                // initialize dirtUnits
                this._dirtUnits = new LinkedList<GameEntity>();

                // take value of levelScale and calc _levelScaling
                _levelScaling = 1.0f + (int)pipeCleanerAdvOptions._levelScaleOption.Value / 10f;

                // set the dirt spawn delay according to the spawn frequency
                _unitSpawnDelay = (int)(5000f / (float)pipeCleanerAdvOptions._unitSpawnFrequency.Value);
                _timeSpawnSaver = 0;

                // set maximum of dirtUnits
                _maximumDirtUnits = (int)pipeCleanerAdvOptions.maximumDirt.Value;


                // With _levelScaling 1.5, 1.5^0.33 is about 1.143, so right and bottom become
                // (int)(52 * 1.143) = 59 and left and top become (int)(40 / 1.143) = 34; a larger
                // level widens the central square in both directions.
                this._spawnAreaRight = this._spawnAreaBottom = (int)((52) * Math.Pow(_levelScaling, (double)0.33));
                this._spawnAreaTop = this._spawnAreaLeft = (int)((40) / Math.Pow(_levelScaling, (double)0.33));


                _warningSoundActivated = pipeCleanerAdvOptions.warningSound.Checked;

                // Index 0 gives 0.8, 1 gives 1.2, 2 gives 1.6, and any other index, including no
                // selection, falls back to 1.2.
                switch (pipeCleanerAdvOptions._spriteScalingComboBox.SelectedIndex)
                {
                    case 0:
                        _spriteScaling = 0.8f;
                        break;
                    case 1:
                        _spriteScaling = 1.2f;
                        break;
                    case 2:
                        _spriteScaling = 1.6f;
                        break;
                    default:
                        _spriteScaling = 1.2f;
                        break;
                }


                warningSoundPlaying = false;


                // The pickup sound in collisionCheck is loaded asynchronously, and this handler is
                // notified when that load finishes.
                this.soundPlayer.LoadCompleted += new AsyncCompletedEventHandler(this.soundPlayer_LoadCompleted);


                IsCompletelyLoaded = true;
            }
            catch (Exception)
            {
                IsCompletelyLoaded = false;
            }

        }

        /// <summary>
        /// Clearing the player makes _inputSource_NewData and updateAllTargets return early.
        /// </summary>
        public override void unload()
        {
            this._player = null;
        }

        public override void _inputSource_NewData(Object sender, NewDataEventArgs args)
        {
            if (_player == null)
            {
                return;
            }
            // Filtered input is taken as the player's fractional position, the same units the dirt
            // positions use.
            _player.Position = args.FilteredData;
        }

        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            // Saved before the ending check so updateAllTargets still has a size while the ending
            // screen is showing.
            sizeTrack = size;
            // Reaching the dirt maximum ends the game just like the time or points target; update
            // then only advances the end timer and never spawns or scores again.
            if (endingCondition() || _dirtUnits.Count >= _maximumDirtUnits)
            {
                // Until 3000 ms have passed, the ending screen stays up; after that, the final
                // score is published and the game stops.
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    this.EndingScore = this._playerScore;
                    this.stop();
                }
                else
                {
                    // add time since playing state ended
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                // stop both activities while playing state has ended
                this.soundPlayer.Stop();

                return;
            }

            // play warningSound if allowed
            if ((_dirtUnits.Count + 5) >= _maximumDirtUnits && _warningSoundActivated && this.PlaySounds && !warningSoundPlaying)
            {
                this.soundPlayer.Stream = Properties.Resources.warningInsideWall;
                this.soundPlayer.PlayLooping();
                warningSoundPlaying = true;
            }

            // calculate smaller side of the window
            calculateSmallerSide(size);

            // set score for ending screen
            this.EndingScore = this._playerScore;

            // update timer
            _gameTime.changeTime(timeSinceLastCall.Milliseconds);

            this.TotalTime = this._gameTime;

            // spawn dirt item if there is time
            unitSpawner(timeSinceLastCall);

            // A hit removes the unit from the list and adds one point; i is stepped back so the
            // unit that shifted into slot i is examined next, and erased counts the hits, which
            // lowers the loop bound.
            for (int erased = 0, i = 0; i < _dirtUnits.Count - erased; i++)
            {
                if (collisionCheck(this._dirtUnits.ElementAt(i), size))
                {
                    i--;
                    this.addScore(1);
                    erased++;
                }
            }

        }

        private void addScore(int value)
        {
            _playerScore += value;
        }

        /// <summary>
        /// Both boxes are built from fractional positions times the window size, with pixel sizes
        /// scaled like the drawn sprites, so the hit test matches what is on screen; a hit removes
        /// the unit from _dirtUnits as a side effect.
        /// </summary>
        public bool collisionCheck(GameEntity unit, Size size)
        {
            Rectangle unitRect = new Rectangle((int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height),
                                            (int)(unit.Sprite.Size.Width * _smallerSideScaling * _spriteScaling), (int)(unit.Sprite.Size.Height * _smallerSideScaling * _spriteScaling));
            Rectangle playerRect = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height),
                                            (int)(_player.Sprite.Size.Width * _smallerSideScaling * _spriteScaling), (int)(_player.Sprite.Size.Height * _smallerSideScaling * _spriteScaling));
            // Both entities have SaveSpriteValues called on every check, hit or not.
            unit.SaveSpriteValues();
            _player.SaveSpriteValues();

                if (unitRect.IntersectsWith(playerRect))
                {
                    _dirtUnits.Remove(unit);

                    if (this.PlaySounds)
                    {
                        // The pickup sound is only used for the five tags that unitSpawner
                        // assigns; it replaces the stream, so the warning flag is cleared and the
                        // warning can start again later.
                        String tmpTag = (String) unit.Sprite.Tag;
                        if (tmpTag == "Muell" || tmpTag == "Ratte" || tmpTag == "Schuh" ||
                            tmpTag == "Flasche" || tmpTag == "Apfel")
                        {
                            this.soundPlayer.Stream = Properties.Resources.muell_sound;
                            this.soundPlayer.LoadAsync();
                            warningSoundPlaying = false;
                        }
                    }
                    return true;
                }
            return false;
        }

        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            // A stopped game paints only a white background.
            if (!this._isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }

            if (endingCondition() || _dirtUnits.Count >= _maximumDirtUnits)
            {
                // The ending image is placed centered at 60% of the width and half the height,
                // using its size scaled by _smallerSideScaling.
                Bitmap endingPic = endingScreen(gameWon(), size);

                graphics.DrawImage(endingPic, new System.Drawing.Point((size.Width * 6 / 10) - (int)(endingPic.Width * _smallerSideScaling) / 2, (size.Height / 2) - (int)(endingPic.Height * _smallerSideScaling) / 2));

                // The extra text is shown only when the ending was forced by the dirt maximum.
                if (_dirtUnits.Count >= _maximumDirtUnits)
                {
                    using (Font displayFont = new Font("Tahoma", (size.Width / 30), FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        graphics.DrawString(Resource.S_PipeCleanerGame_forcedEnding_Text, displayFont, Brushes.Black,
                                            new PointF(size.Width / 10, size.Height * 0.9f));
                    }
                }
            }
            else
            {
                // Draw BG
                graphics.DrawImage(_gameBG.Sprite, new Rectangle((int)(-(((float)size.Width * _levelScaling - (float)size.Width) / 2)), (int)(-(((float)size.Height * _levelScaling - (float)size.Height) / 2)), (int)((float)size.Width * _levelScaling), (int)((float)size.Height * _levelScaling)));

                // Two text line heights; each label is drawn one line height below the top, at
                // heightDiff - stringHeight.
                float heightDiff = 0;
                // Draw score
                using (Font displayFont = new Font("Tahoma", (size.Width/30), FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    heightDiff = 2 * graphics.MeasureString("X", displayFont).Height;
                    float stringHeight = graphics.MeasureString("X", displayFont).Height;
                    graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture)+": " + _gameTime.ToString(), displayFont, Brushes.Black, new PointF((float)(size.Width * 9 / 12), heightDiff - stringHeight));
                }

                // Points use a larger font, width / 20 against width / 30 for the time, and start
                // at the left edge.
                using (Font displayFont1 = new Font("Tahoma", (size.Width/20), FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    float stringHeight = graphics.MeasureString("X", displayFont1).Height;
                    graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _playerScore.ToString(), displayFont1, Brushes.Black, new PointF(0, heightDiff - stringHeight));
                }

                // The player is drawn before the dirt, so dirt sprites overlap it.
                using (Bitmap drawn = _player.Draw()) graphics.DrawImage(drawn, _player.Position.X * size.Width, _player.Position.Y * size.Height,
                                                    _player.Sprite.Width * _smallerSideScaling * _spriteScaling, _player.Sprite.Height * _smallerSideScaling * _spriteScaling);
                foreach (GameEntity me in _dirtUnits)
                {   // draw dirt
                    using (Bitmap drawn = me.Draw()) graphics.DrawImage(drawn, me.Position.X * size.Width, me.Position.Y * size.Height,
                                                        me.Sprite.Width * _smallerSideScaling * _spriteScaling,
                                                        me.Sprite.Height * _smallerSideScaling * _spriteScaling);
                }
                // On-field and off-field time are accumulated here in draw, not in update, so they
                // only advance while frames are drawn during play.
                if (isInPlayingField(graphics, size))
                {
                    TimeOnField.changeTime(timeSinceLastCall.Milliseconds);
                    // Back inside the field, the warning loop stops only if dirt is also below the
                    // five-unit warning margin.
                    if (warningSoundPlaying && ((_dirtUnits.Count + 5) < _maximumDirtUnits))
                    {
                        soundPlayer.Stop();
                        warningSoundPlaying = false;
                    }
                }
                else
                {
                    // Leaving the field starts the warning loop regardless of the dirt count.
                    TimeOffField.changeTime(timeSinceLastCall.Milliseconds);
                    // play warningSound if allowed
                    if (_warningSoundActivated && this.PlaySounds && !warningSoundPlaying)
                    {
                        this.soundPlayer.Stream = Properties.Resources.warningInsideWall;
                        this.soundPlayer.PlayLooping();
                        warningSoundPlaying = true;
                    }
                }
            }
        }

        /// <summary>
        /// For 1280x720 the ratios are 720 / 480 = 1.5 and 1280 / 640 = 2.0, so _smallerSideScaling
        /// is 1.5.
        /// </summary>
        private void calculateSmallerSide(Size size)
        {
            _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;
            _scalingHeight = (float)(size.Height) / (float)480;
            _scalingWidth = (float)(size.Width) / (float)640;
            if (_scalingHeight < _scalingWidth)
            {
                _smallerSideScaling = _scalingHeight;
            }
            else
            {
                _smallerSideScaling = _scalingWidth;
            }
        }

        /// <summary>
        /// With both targets active, whichever is reached first ends the game; with neither active,
        /// only the dirt maximum checked by the callers can end it.
        /// </summary>
        private Boolean endingCondition()
        {

            if (this.TimeActivated && this.PointsActivated)
            {

                if (this.FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                    return true;
                else if (this.FinalScore <= _playerScore)
                    return true;
                else
                    return false;
            }
            else if (this.TimeActivated)
            {
                if (this.FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.PointsActivated)
            {
                if (this.FinalScore <= _playerScore)
                    return true;
                else
                    return false;
            }


            return false;
        }

        /// <summary>
        /// Always reports a win, so the ending screen is always built with true.
        /// </summary>
        private Boolean gameWon()
        {
            // win condition
            return true;

        }

        // spawns dirtUnits
        private void unitSpawner(TimeSpan elapsedTime)
        {
            // The remainder beyond the delay is kept after a spawn, but at most one unit spawns
            // per call even if several delays have passed.
            _timeSpawnSaver += elapsedTime.Milliseconds;

            if (_timeSpawnSaver >= _unitSpawnDelay)
            {
                _timeSpawnSaver -= _unitSpawnDelay;

                Random ran = new Random();
                PointF pos = new PointF(0, 0);

                // Random.Next excludes its upper bound, so with bounds 34 and 59 the four cases
                // pick left, right, top and bottom bands: x in 0..33 or 59..94 with y in 34..58,
                // or x in 34..58 with y in 0..33 or 59..94, all in hundredths of the window.
                switch (ran.Next(4))
                {
                    case 0:
                        pos = new PointF((ran.Next(_spawnAreaLeft) / (float)100), (ran.Next(_spawnAreaTop, _spawnAreaBottom) / (float)100));
                        break;
                    case 1:
                        pos = new PointF((ran.Next(_spawnAreaRight, 95) / (float)100), (ran.Next(_spawnAreaTop, _spawnAreaBottom) / (float)100));
                        break;
                    case 2:
                        pos = new PointF((ran.Next(_spawnAreaLeft, _spawnAreaRight) / (float)100), (ran.Next(_spawnAreaTop) / (float)100));
                        break;
                    case 3:
                        pos = new PointF((ran.Next(_spawnAreaLeft, _spawnAreaRight) / (float)100), (ran.Next(_spawnAreaBottom, 95) / (float)100));
                        break;
                }

                Bitmap MyImage = new Bitmap(10, 10);
                // Next(5) returns 0 to 4, so one of the five named sprites is chosen; the tag set
                // here is what collisionCheck tests to pick the pickup sound.
                switch (ran.Next(5))
                {
                    case 0:
                        MyImage = new Bitmap(new Bitmap(Properties.Resources.Apfel), new Size(40, 40));
                        MyImage.Tag = "Apfel";
                        break;

                    case 1:
                        MyImage = new Bitmap(new Bitmap(Properties.Resources.Flasche), new Size(50, 42));
                        MyImage.Tag = "Flasche";
                        break;
                    case 2:
                        MyImage = new Bitmap(new Bitmap(Properties.Resources.Muell), new Size(40, 40));
                        MyImage.Tag = "Muell";
                        break;
                    case 3:
                        MyImage = new Bitmap(new Bitmap(Properties.Resources.Ratte), new Size(60, 24));
                        MyImage.Tag = "Ratte";
                        break;
                    case 4:
                        MyImage = new Bitmap(new Bitmap(Properties.Resources.Schuh), new Size(53, 50));
                        MyImage.Tag = "Schuh";
                        break;
                    default:
                        MyImage = new Bitmap(10, 10);
                        MyImage.Tag = "";
                        break;
                }

                GameEntity ge = new GameEntity(MyImage);
                // The counter gives each unit a distinct name used as the key for its recorded
                // data.
                ge.uniqeName = "" + (dirtIDCounter++);
                _dirtUnits.AddLast(ge);
                // The new unit is the last node, so this sets the position of ge itself.
                _dirtUnits.ElementAt(_dirtUnits.Count - 1).Position = pos;
            }

        }

        /// <summary>
        /// The four corner rectangles match the enlarged, centered background; for a 640x480 window
        /// at level scaling 1.5, the left ones span x -160 to 233, the right ones start at x 411,
        /// the upper ones span y -120 to 158 and the lower ones start at y 324. A player box
        /// touching any of them is off the field.
        /// </summary>
        private Boolean isInPlayingField(Graphics graphics, Size size)
        {
            // d(x/y)1: start position difference to not scaled bg
            // d(x/y)2: end position difference to not scaled bg
            // bgsize: 640x480
            // playerSize: 52x88
            Rectangle playerRect = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height),
                                            (int)(_player.Sprite.Size.Width * _smallerSideScaling * _spriteScaling), (int)(_player.Sprite.Size.Height * _smallerSideScaling * _spriteScaling));
            Rectangle uL = new Rectangle((int)( -(((float)size.Width * _levelScaling - (float)size.Width) / 2)), (int)(-(((float)size.Height * _levelScaling - (float)size.Height) / 2)), (int)(0.410f * size.Width * _levelScaling), (int)(0.387f * size.Height * _levelScaling));
            Rectangle lL = new Rectangle((int)( -(((float)size.Width * _levelScaling - (float)size.Width) / 2)), (int)((((float)size.Height * _levelScaling - (float)size.Height)/-2f )  + 0.617f * size.Height * _levelScaling), (int)(0.410f * size.Width * _levelScaling), (int)(0.387f * size.Height * _levelScaling));
            Rectangle lR = new Rectangle((int)( (((float)size.Width * _levelScaling - (float)size.Width)/-2f )  + 0.595f * size.Width * _levelScaling), (int)((((float)size.Height * _levelScaling - (float)size.Height)/-2f )  + 0.617f * size.Height * _levelScaling), (int)(0.410f * size.Width * _levelScaling), (int)(0.387f * size.Height * _levelScaling));
            Rectangle uR = new Rectangle((int)( (((float)size.Width * _levelScaling - (float)size.Width)/-2f ) + 0.595f * size.Width * _levelScaling), (int)(-(((float)size.Height * _levelScaling - (float)size.Height) / 2)), (int)(0.410f * size.Width * _levelScaling), (int)(0.387f * size.Height * _levelScaling));


            if (playerRect.IntersectsWith(uL) || playerRect.IntersectsWith(lL) || playerRect.IntersectsWith(lR) ||
                playerRect.IntersectsWith(uR))
            {
                return false;
            }
            return true;
        }

        public override void updateAllTargets(Int32 timeStep)
        {
            // Once a collection error has set the abort flag, every later call returns
            // immediately.
            if (_allActors._abortDataCollection) return;
            try
            {
                base.updateAllTargets(timeStep);

                if (_player == null)
                {
                    return;
                }

                // reset Number of units
                if (timeStep == 0)
                {
                    dirtIDCounter = 0;
                }


                // The same rectangles as in isInPlayingField and collisionCheck, divided by
                // sizeTrack so the recorded values are fractions of the window rather than pixels.
                RectangleF playerRect = new RectangleF(
                    _player.Position.X,
                    _player.Position.Y,
                    ((_player._Sprite_Size_Width * _smallerSideScaling) * _spriteScaling) / sizeTrack.Width,
                    ((_player._Sprite_Size_Height * _smallerSideScaling) * _spriteScaling) / sizeTrack.Height);

                RectangleF uL = new RectangleF(
                    -(((float)sizeTrack.Width * _levelScaling - (float)sizeTrack.Width) / 2) / sizeTrack.Width,
                    -(((float)sizeTrack.Height * _levelScaling - (float)sizeTrack.Height) / 2)/ sizeTrack.Height, 
                    ((0.410f * sizeTrack.Width) * _levelScaling) / sizeTrack.Width,
                    ((0.387f * sizeTrack.Height) * _levelScaling) / sizeTrack.Height);

                RectangleF lL = new RectangleF(
                    -(((float)sizeTrack.Width * _levelScaling - (float)sizeTrack.Width) / 2) / sizeTrack.Width ,
                    ((((float)sizeTrack.Height * _levelScaling - (float)sizeTrack.Height) / -2) + 0.617f * sizeTrack.Height * _levelScaling) / sizeTrack.Height, 
                    ((0.410f * sizeTrack.Width) * _levelScaling) / sizeTrack.Width,
                    ((0.387f * sizeTrack.Height) * _levelScaling) / sizeTrack.Height);

                RectangleF lR = new RectangleF(
                    ((((float)sizeTrack.Width * _levelScaling - (float)sizeTrack.Width) / -2) + 0.595f * sizeTrack.Width * _levelScaling) / sizeTrack.Width,
                    ((((float)sizeTrack.Height * _levelScaling - (float)sizeTrack.Height) / -2) + 0.617f * sizeTrack.Height * _levelScaling) / sizeTrack.Height, 
                    ((0.410f * sizeTrack.Width) * _levelScaling) / sizeTrack.Width,
                    ((0.387f * sizeTrack.Height) * _levelScaling) / sizeTrack.Height);

                RectangleF uR = new RectangleF(
                    ((((float)sizeTrack.Width * _levelScaling - (float)sizeTrack.Width) / -2) + 0.595f * sizeTrack.Width * _levelScaling) / sizeTrack.Width,
                    -(((float)sizeTrack.Height * _levelScaling - (float)sizeTrack.Height) / 2) / sizeTrack.Height, 
                    ((0.410f * sizeTrack.Width) * _levelScaling) / sizeTrack.Width,
                    ((0.387f * sizeTrack.Height) * _levelScaling) / sizeTrack.Height);


                // Each actor is recorded with four values under matching X, Y, W, H keys; the four
                // corner regions follow in the same form.
                _allActors.addInfo(timeStep, "Player",
                                        new[] {"P-X", "P-Y", "P-W", "P-H"},
                                        new[] {"" + playerRect.X, "" + playerRect.Y,
                                     "" + playerRect.Width, "" + playerRect.Height });

                _allActors.addInfo(timeStep, "ObenLinks",
                                        new[] { "OL-X", "OL-Y", "OL-W", "OL-H" },
                                        new[] { "" + uL.X, "" + uL.Y,
                                     "" + uL.Width, "" + uL.Height });

                _allActors.addInfo(timeStep, "UntenLinks",
                                        new[] { "UL-X", "UL-Y", "UL-W", "UL-H" },
                                        new[] { "" + lL.X, "" + lL.Y,
                                     "" + lL.Width, "" + lL.Height });

                _allActors.addInfo(timeStep, "UntenRechts",
                                        new[] { "UR-X", "UR-Y", "UR-W", "UR-H" },
                                        new[] { "" + lR.X, "" + lR.Y,
                                     "" + lR.Width, "" + lR.Height });

                _allActors.addInfo(timeStep, "ObenRechts",
                                        new[] { "OR-X", "OR-Y", "OR-W", "OR-H" },
                                        new[] { "" + uR.X, "" + uR.Y,
                                     "" + uR.Width, "" + uR.Height });
                // Only dirt still in the list is recorded, each under its own numbered name.
                foreach (GameEntity ge in _dirtUnits)
                {
                    RectangleF unitRect = new RectangleF(
                        ge.Position.X,
                        ge.Position.Y,
                        ((ge._Sprite_Size_Width * _smallerSideScaling) * _spriteScaling) / sizeTrack.Width,
                        ((ge._Sprite_Size_Height * _smallerSideScaling) * _spriteScaling) / sizeTrack.Height);

                    _allActors.addInfo(timeStep, ("Dirt"+ge.uniqeName), 
                                                new[] { "Dirt" +ge.uniqeName+"-X", "Dirt" + ge.uniqeName + "-Y", "Dirt" + ge.uniqeName + "-W", "Dirt" + ge.uniqeName + "-H" },
                                                new[] { "" + unitRect.X, "" + unitRect.Y,
                                                          "" + unitRect.Width, "" + unitRect.Height });
                }

            }
            catch (Exception e)
            {
                // Any exception stops all further data collection for this run; it is logged and
                // shown to the user.
                _allActors._abortDataCollection = true;
                System.Diagnostics.Trace.WriteLine(DateTime.Now + ": Proble while collecting GameData: " + e.ToString());
                MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }


        }

        /// <summary>
        /// A weighted sum of four settings, each 0 when missing from the dictionary; values must be
        /// boxed ints, or the casts throw. If getComparisonParameter returns its given defaults,
        /// LevelScale 5, UnitSpawnFrequency 10, SpriteScale 1 and MaximumDirt 20 give 6.194 - 2.720
        /// - 4.652 + 1.048, about -0.130.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float scale1 = 0;
            if (properties.ContainsKey("LevelScale"))
            {
                scale1 = (int)properties["LevelScale"];
            }

            float scale2 = 0;
            if (properties.ContainsKey("UnitSpawnFrequency"))
            {
                scale2 = (int)properties["UnitSpawnFrequency"];
            }

            float scale3 = 0;
            if (properties.ContainsKey("SpriteScale"))
            {
                scale3 = (int)properties["SpriteScale"];
            }

            float scale4 = 0;
            if (properties.ContainsKey("MaximumDirt"))
            {
                scale4 = (int)properties["MaximumDirt"];
            }


            // Level scale and maximum dirt add to the factor, while spawn frequency and sprite
            // scale subtract from it, following the signs of these weights.
            scale1 *= this.getComparisonParameter("PCG_LevelScale", 1.238803f);   
            scale2 *= this.getComparisonParameter("PCG_UnitSpawnFrequency", -0.27197665f);   
            scale3 *= this.getComparisonParameter("PCG_SpriteScale", -4.6521926f);
            scale4 *= this.getComparisonParameter("PCG_MaximumDirt", 0.052397285f);

            return scale1 + scale2 + scale3 + scale4;
        }

        #endregion
    }
}
