/*
 * Runs a game in which the player's sprite follows input positions across two crossing diagonal
 * strips and collects dirt items that spawn at intervals inside them. It continues until a time or
 * score target is met or too many dirt items pile up. Positions are kept relative to the panel and
 * multiplied by its current size whenever they are drawn or tested. load must run first; update
 * then stores the panel size and window scale that draw, collisionCheck and updateAllTargets
 * reuse. A looping warning sound is switched on and off across update, draw and collisionCheck
 * through _warningSoundPlaying, and updateAllTargets records relative geometry for each time step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using NormeZo.MbpDevice;
using NormeZo.Properties;
using NormeZo.Games;

namespace NormeZo.Games
{
    /// <summary>
    /// Holds all per-round state in instance fields; load resets the score, the timers, the dirt
    /// list and the spawn timing, so a new round starts from a load call.
    /// </summary>
    class PipeCleanerXGame : MBP_Addon1Game
    {
        #region Attributes

        //size of player and spawned dirt unit slrites scaling with game
        private float _scalingWidth = 1, _scalingHeight = 1, _smallerSideScaling = 1, _spriteScaling = 1;
        //attributes for level data and map items
        private GameEntity _player;
        /// <summary>
        /// Dirt items on the field in spawn order: unitSpawner appends new ones and collisionCheck
        /// removes hit ones. The count compared with _maximumDirtUnits decides both the forced
        /// ending and the near-maximum warning sound.
        /// </summary>
        private LinkedList<GameEntity> _dirtUnits;
        /// <summary>
        /// Background entity; draw stretches it by _levelScaling around the panel centre, so with
        /// 2.3 on an 800-pixel-wide panel it is 1840 pixels wide and starts at x = -520, and only
        /// its middle part is visible.
        /// </summary>
        private GameEntity _gameBG;
        /// <summary>
        /// Shorter side of the panel in pixels, refreshed by calculateSmallerSide on each update.
        /// </summary>
        private int _smallerSideLength;
        //attributes descibing playing area and dirt spawn area
        private int _spawnAreaLeft, _spawnAreaRight, _spawnAreaTop, _spawnAreaBottom;
        /// <summary>
        /// Track size factor, set in load to 1.8 plus a tenth of the level-scale option (option 5
        /// gives 2.3). It widens both strips used for spawning and for the on-track test, and it
        /// enlarges the background.
        /// </summary>
        private float _levelScaling=1.5f;
        /// <summary>
        /// _timeSpawnSaver accumulates milliseconds toward the next spawn, _unitSpawnDelay is the
        /// spawn interval in milliseconds, and _playerScore counts collected dirt items.
        /// </summary>
        private int _timeSpawnSaver, _unitSpawnDelay, _playerScore;
        /// <summary>
        /// _gameTime counts play time for the time target and the display; _gameEndTimer counts the
        /// grace period after an ending condition before stop is called.
        /// </summary>
        private GameTime _gameTime, _gameEndTimer;
        /// <summary>
        /// _warningSoundActivated holds the option read in load; _warningSoundPlaying records that
        /// the warning loop was started, so update and draw do not restart it every frame.
        /// </summary>
        private bool _warningSoundActivated, _warningSoundPlaying;
        /// <summary>
        /// Dirt count at which the game is forced to end; the warning loop starts once the count
        /// comes within five of it.
        /// </summary>
        private int _maximumDirtUnits;

        #endregion

        /// <summary>
        /// Only sets the display texts; all game state is built by load.
        /// </summary>
        public PipeCleanerXGame()
        {
            Name = Resource.S_PipeCleanerXGame_Name;
            Description = Resource.S_PipeCleanerXGame_Description;
        }

        // a required member to identify a game, but not communicate it to the user
        // has to be different for each game
        public override string ShortName
        {
            // The same letters prefix the comparison parameter keys used in calcDifficultyFactor.
            get { return "PXG"; }
        }
        /// <summary>
        /// Fills the advanced options from the XML, then rebuilds the entities, the timers and the
        /// derived game parameters; it can run more than once, and it creates the options object
        /// only on the first call.
        /// </summary>
        public override void load(System.Xml.Linq.XElement options, bool loadComplete)
        {
            // The flag stays false unless every step of the try block finishes; any exception, for
            // example from a resource or an option control, is swallowed and leaves it false.
            IsCompletelyLoaded = false;
            try
            {
                //create advanced option dialog if not given by database (first "load)" call
                if (AdvancedOptions == null)
                {
                    // The options object is created once and reused on later loads, while its
                    // values are always refilled from the given XML below.
                    AdvancedOptions = new PipeCleanerXAdvancedOptions();
                    (AdvancedOptions as PipeCleanerXAdvancedOptions).optionsReferDatabaseInformation();
                }
                // read rules for this game
                (AdvancedOptions as PipeCleanerXAdvancedOptions).fillOptions((AdvancedOptions as PipeCleanerXAdvancedOptions), options);
                (AdvancedOptions as PipeCleanerXAdvancedOptions).optionsReferDatabaseInformation();

                // individual sensitivity is not allowed without a full license
                if (!Program.License.IsFullLicense)
                {
                    // Without a full license the checkbox is unchecked before the values are read
                    // back below, so UseIndividualSensitivity ends up false and its controls stay
                    // disabled.
                    UseIndividualSensitivity = false;

                    ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }
                //this events are necessary for this class, subclasses have to have eventhandler "SensitivityChanged" and "UseIndividualSensitivityChanged"
                ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions).SensitivityChanged += new EventHandler(SensitivityChanged);
                ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(UseIndividualSensitivityChanged);
                // these two values have to be filled anyways
                UseIndividualSensitivity = ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                // Sensitivity is read from the options object whatever the license state.
                Sensitivity = ((AdvancedOptions as PipeCleanerXAdvancedOptions) as GameMetaAdvancedOptions).getSensitivityValue();

                //load images: create game entities for them
                Bitmap actBitmap = new Bitmap((Image)Properties.Resources.Arbeiter, new Size(52, 88));
                // The player sprite is resized to 52 x 88 pixels; collisions, drawing and
                // recording multiply this pixel size by the window scale and the sprite scaling.
                _player = new GameEntity(actBitmap);

                actBitmap = new Bitmap((Image)Properties.Resources.BG_PipeX);
                _gameBG = new GameEntity(actBitmap);

                //reset time and define a timer
                _playerScore = 0;
                _gameTime = new GameTime(0, 0, 0);
                _gameTime.changeFormat(false, true, true);
                _gameEndTimer = new GameTime(0,0,0);
                // On-track time and off-track time start at zero and are advanced in draw,
                // depending on isInPlayingField.
                TimeOnField = new GameTime(0, 0, 0);
                TimeOffField = new GameTime(0, 0, 0);

                //reset list with dirt units and wait with spawning new ones
                _dirtUnits = new LinkedList<GameEntity>();
                //calculate scaling-factor for increasing game area and calculate new playingfield edges for spawning dirt units
                //read basic options from "options" set by database options
                _levelScaling = 1.8f + (int)((AdvancedOptions as PipeCleanerXAdvancedOptions)._levelScaleOption.Value)/10.0f;
                // The spawn interval is 5000 ms divided by the frequency option and truncated to
                // int: a frequency of 2 gives 2500 ms and 3 gives 1666 ms.
                _unitSpawnDelay = (int)(5000 / (float)((AdvancedOptions as PipeCleanerXAdvancedOptions)._unitSpawnFrequency.Value));
                // Restarting the accumulator makes the first dirt item appear one full interval
                // after the start.
                _timeSpawnSaver = 0;
                _maximumDirtUnits = (int)((AdvancedOptions as PipeCleanerXAdvancedOptions).maximumDirt.Value);

                // Spawn edges follow the cube root of _levelScaling: with 2.3 the factor is about
                // 1.316, so right and bottom become 52 * 1.316, truncated to 68.
                _spawnAreaRight = _spawnAreaBottom = (int)(52 * Math.Pow(_levelScaling, 0.33));
                // With the same factor, left and top become 40 / 1.316, truncated to 30.
                _spawnAreaTop = _spawnAreaLeft = (int)(40 / Math.Pow(_levelScaling, 0.33));
                _warningSoundActivated = (AdvancedOptions as PipeCleanerXAdvancedOptions).warningSound.Checked;
                // Combo indexes 0, 1 and 2 map to 0.8, 1.2 and 1.6; any other index, including -1
                // for no selection, falls back to 1.2.
                switch ((AdvancedOptions as PipeCleanerXAdvancedOptions)._spriteScalingComboBox.SelectedIndex)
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
                _warningSoundPlaying = false;

                // The handler is attached to the shared sound player; the collect sound in
                // collisionCheck is started with LoadAsync, which raises LoadCompleted when
                // loading finishes.
                soundPlayer.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(soundPlayer_LoadCompleted);

                
                IsCompletelyLoaded = true;
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// Only drops the player; _inputSource_NewData then returns at once, and updateAllTargets
        /// skips its own recording.
        /// </summary>
        public override void unload()
        {
            _player = null;
        }
        public override void pause()
        {
        }

        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            if (_player == null)
            {
                return;
            }
            // Input data is stored directly as the relative top-left corner of the player. (0.5,
            // 0.5) puts that corner at the panel centre once it is multiplied by the panel size.
            _player.Position = args.FilteredData;
        }




        // methods concerning changes in current game situation or methods for drawing the game
        /// <summary>
        /// update game in every frame:
        /// scans games State, player and dirt unit position and uses some of the methods below
        /// </summary>
        /// <param name="size">desired size of window artefact that draws it (usually game panel object)</param>
        /// <param name="timeSinceLastCall">elapsed time since last refresh cycle</param>
        Size sizeTrack;
        /// <summary>
        /// Runs once per frame and works in this order: ending check, warning loop, scaling, time,
        /// spawning, collisions. The size is kept in sizeTrack because updateAllTargets has no size
        /// parameter.
        /// </summary>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            sizeTrack = size;
            // Once a target is met or the dirt count reaches the maximum, each frame only advances
            // the end timer and stops sound; nothing spawns and no collisions are checked.
            if (endingCondition() || _dirtUnits.Count>=_maximumDirtUnits)
            {
                // stop runs only after more than 3000 ms have accumulated, so the end screen drawn
                // by draw stays visible for about three seconds. changeTime receives the 0 to 999
                // millisecond component of the TimeSpan, as everywhere in this class.
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _playerScore;
                    stop();
                }
                else
                {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                // Stopping on every ending frame silences both the warning loop and a collect
                // sound.
                soundPlayer.Stop();
                return;
            }
            else
            {
                // The warning loop starts when the dirt count is within five of the maximum, for
                // example at 15 items with a maximum of 20, and only if both the option and
                // PlaySounds allow it.
                if (_dirtUnits.Count + 5 >= _maximumDirtUnits && _warningSoundActivated && PlaySounds && !_warningSoundPlaying) 
                {
                    soundPlayer.Stream = Properties.Resources.warningInsideWall;
                    soundPlayer.PlayLooping();
                    _warningSoundPlaying = true;
                }
            }
            //calculate sizes and scalings needed
            calculateSmallerSide(size);
            //update score
            EndingScore = _playerScore;

            //update timer
            _gameTime.changeTime(timeSinceLastCall.Milliseconds);
            TotalTime = _gameTime;

            //spawn ne dirt units 
            unitSpawner(timeSinceLastCall, size);

            //collision detection
            for (int a = 0, i = 0; i < _dirtUnits.Count - a; i++)
            {
                
                // collisionCheck removes a hit unit from _dirtUnits itself; ElementAt walks the
                // linked list from its start on every call.
                if (collisionCheck(_dirtUnits.ElementAt(i), size))
                {
                    // After a removal the following unit shifts into index i, so i is stepped back
                    // to test that slot again; each hit scores one point.
                    i--;
                    addScore(1);
                    a++;
                }
            }
        }

        /// <summary>
        ///  increases _playerScore variable and updates _EndingScore accordingly
        /// </summary>
        /// <param name="value">Indicates by how many points score is increased</param>
        private void addScore(int value)
        {
            // EndingScore is kept equal to the score after every change, so it is already correct
            // when the game stops.
            _playerScore += value;
            EndingScore = _playerScore;
        }

        /// <summary>
        /// checks for collisions between a dirt unit and the player
        /// </summary>
        /// <param name="unit">object containing bitmap and coordinates of dirt unit</param>
        /// <param name="size">actual size given from panel</param>
        /// <returns>true, if collision occurs, otherwise false</returns>
        public bool collisionCheck(GameEntity unit, Size size)
        {
            // Each hitbox has its top-left at the relative position times the panel size, and its
            // size is the pixel sprite size times the window scale and the sprite scaling. The 52
            // x 88 player at scale 1.25 and sprite scaling 1.2 becomes 78 x 132 pixels.
            Rectangle hitboxA = new Rectangle((int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height), (int)(unit.Sprite.Size.Width * _smallerSideScaling * _spriteScaling), (int)(unit.Sprite.Size.Height * _smallerSideScaling * _spriteScaling));
            Rectangle hitboxB = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height), (int)(_player.Sprite.Size.Width * _smallerSideScaling * _spriteScaling), (int)(_player.Sprite.Size.Height * _smallerSideScaling * _spriteScaling));

            _player.SaveSpriteValues();
            unit.SaveSpriteValues();

            if (hitboxA.IntersectsWith(hitboxB))
            {
                // The hit unit is removed here, which is why the loop in update steps its index
                // back.
                _dirtUnits.Remove(unit);
                if (PlaySounds)
                {
                    // Only the five tags set in unitSpawner trigger the collect sound; a sprite
                    // without a tag gives null and plays nothing.
                    string strTag = (string)unit.Sprite.Tag;
                    if (strTag == "Muell" || strTag == "Ratte" || strTag == "Schuh" || strTag == "Flasche" || strTag == "Apfel")
                    {
                        //play new sound (overrides function used once)
                        soundPlayer.Stream = Properties.Resources.muell_sound;
                        soundPlayer.LoadAsync();
                        // The collect sound replaced the warning loop's stream, so clearing the
                        // flag lets update or draw start the loop again on a later frame.
                        _warningSoundPlaying = false;
                    }
                }
                return true;
            }
            return false;
        }


        //info to draw:
        // playerImage, playerPosition, BG, dirt
        // playerScore, timer
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            // While _isRunning is false, only a white panel is drawn.
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }
            //end screen if game ended or game won
            if (endingCondition() || _dirtUnits.Count>=_maximumDirtUnits)
            {

                // The end image is centred at 60% of the width and half the height, using its size
                // scaled by the window scale. At 800 x 600 and scale 1.25, a 400-pixel-wide image
                // starts at x = 480 - 250 = 230.
                Bitmap endImage = endingScreen(gameWon(), size);

                graphics.DrawImage(endImage,
                    new Point(size.Width * 6 / 10 - ((int)(endImage.Width * _smallerSideScaling)) / 2,
                    size.Height / 2 - ((int)(endImage.Height * _smallerSideScaling)) / 2));
                // The extra text is added whenever the dirt maximum is reached, in addition to the
                // end image.
                if (_dirtUnits.Count>=_maximumDirtUnits) 
                {
                    using (Font forcedEnding_Font = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        graphics.DrawString(Resource.S_PipeCleanerGame_forcedEnding_Text, forcedEnding_Font, Brushes.Black, new PointF(size.Width / 10, size.Height * 0.90f));
                    }
                }
                return;
            }


            // scaling or resizing of game and all items to the size withiin the panel 
            graphics.DrawImage(_gameBG.Sprite, new Rectangle((int)(-(size.Width * _levelScaling - size.Width) / 2),
                    (int)(-(size.Height * _levelScaling - size.Height) / 2), (int)(size.Width * _levelScaling), (int)(size.Height * _levelScaling)));



            float Info_Height=0;
            //information text: score and time
            using (Font infoFont_Big = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                // Info_Height is two line heights of this font. The time is drawn one line down at
                // three quarters of the width: with a 900-pixel panel the font is 30 pixels and x
                // is 675.
                Info_Height = 2 * (graphics.MeasureString("X", infoFont_Big).Height);
                float Zahlenhoehe = graphics.MeasureString("X", infoFont_Big).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), infoFont_Big, Brushes.Black, new PointF(size.Width * 9 / 12, Info_Height - Zahlenhoehe));
            }

            using (Font infoFont_Small = new Font("Tahoma", size.Width / 20, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                // The points text uses a font of width / 20 pixels (45 at 900 wide) and sits at
                // the left edge, with its bottom aligned to Info_Height.
                float Zahlenhoehe = graphics.MeasureString("X", infoFont_Small).Height;

                graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _playerScore, infoFont_Small, Brushes.Black, new PointF(0, Info_Height - Zahlenhoehe));
            }




            // Sprites are drawn at their relative positions times the panel size, with the same
            // scaled sizes as the hitboxes in collisionCheck, so what is seen matches what
            // collides; each bitmap returned by Draw is disposed after use.
            using (Bitmap drawn = _player.Draw()) graphics.DrawImage(drawn, _player.Position.X * size.Width, _player.Position.Y * size.Height, _player.Sprite.Width * _smallerSideScaling * _spriteScaling, _player.Sprite.Height * _smallerSideScaling * _spriteScaling);
            // Dirt items are drawn after the player, so they cover it where they overlap.
            foreach (GameEntity dirtUnit in _dirtUnits)
            {
                using (Bitmap drawn = dirtUnit.Draw()) graphics.DrawImage(drawn, dirtUnit.Position.X * size.Width, dirtUnit.Position.Y * size.Height, dirtUnit.Sprite.Width * _smallerSideScaling * _spriteScaling, dirtUnit.Sprite.Height * _smallerSideScaling * _spriteScaling);

            }

            //warning players:
            if (isInPlayingField(graphics, size))
            {
                // On-track and off-track times are counted here, so they advance only in frames
                // that are drawn while the game runs and has not ended.
                TimeOnField.changeTime(timeSinceLastCall.Milliseconds);
                // While the player is on track, the loop is stopped only if the dirt count is no
                // longer within five of the maximum; otherwise the near-maximum warning keeps
                // playing.
                if (_warningSoundPlaying && _dirtUnits.Count+5 < _maximumDirtUnits)
                {
                    soundPlayer.Stop();
                    _warningSoundPlaying = false;
                }
            }
            else
            {
                TimeOffField.changeTime(timeSinceLastCall.Milliseconds);
                // Leaving the strips starts the warning loop under the same option and sound
                // conditions as the near-maximum warning.
                if (_warningSoundActivated && PlaySounds && !_warningSoundPlaying) 
                {
                    soundPlayer.Stream = Properties.Resources.warningInsideWall;
                    soundPlayer.PlayLooping();
                    _warningSoundPlaying = true;
                }
            }

        }

        /// <summary>
        /// calculates with and height to determine scaling factor
        /// </summary>
        /// <param name="size">actual size given from panel</param>
        private void calculateSmallerSide(Size size)
        {
            _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;


            //scaling factor given by image resolution (640 x 480 for background)
            _scalingHeight = (size.Height / 480.0f);
            _scalingWidth = (size.Width / 640.0f);

            // The smaller of the two scales against the 640 x 480 reference is used, so sprites
            // keep their proportions and fit in both directions. At 1280 x 600 the scales are 2.0
            // and 1.25, so 1.25 is used.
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
        /// Returns true once any activated target is reached, either play time reaching FinalTime
        /// or score reaching FinalScore; with neither target activated it never returns true,
        /// leaving the dirt maximum as the only ending.
        /// </summary>
        private bool endingCondition()
        {
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds) return true;
                else if (FinalScore <= _playerScore) return true;
                else return false;
            }
            else if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds) return true;
                else return false;
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _playerScore) return true;
                else return false;
            }
            return false;
        }


        /// <summary>
        /// Reports a win in every case, so the end screen is always requested in its won form.
        /// </summary>
        private bool gameWon()
        {
            return true;
        }



        //Methods concerning Spawning of Dirt units or saving information about them
        /// <summary>
        /// spawns a new dirt unit if time between spawns has passed
        /// </summary>
        /// <param name="elapsedTime"> elapsed time since last refresh cycle</param>
        /// <param name="size"> actual size given by panel</param>
        int dirtIDCounter = 0;
        /// <summary>
        /// Carries leftover time across spawns: with a 2500 ms delay and 2600 ms accumulated, one
        /// item spawns and 100 ms are kept. At most one item spawns per call, even if several
        /// intervals have passed.
        /// </summary>
        private void unitSpawner(TimeSpan elapsedTime, Size size)
        {
            _timeSpawnSaver += elapsedTime.Milliseconds;
            if (_timeSpawnSaver >= _unitSpawnDelay)
            {
                _timeSpawnSaver -= _unitSpawnDelay;


                Random rnd = new Random();
                PointF position = new PointF(0.0f, 0.0f);
                int maxtryOut = 0;
                // The two quadrilaterals lie along the panel diagonals and widen with
                // _levelScaling. At 800 x 600 and 2.3 the first has corners of about (0, -138),
                // (956, 600), (-156, 0) and (800, 738).
                GameQuadrilateral squareA = new GameQuadrilateral(new Point[]{
                new Point(0, 0 - (int)(0.1f*size.Height*_levelScaling)),
                new Point(size.Width + (int)(0.085f*size.Width*_levelScaling), size.Height),
                new Point(0 - (int)(0.085f*size.Width*_levelScaling), 0),
                new Point(size.Width, size.Height + (int)(0.1f*size.Height*_levelScaling))
                });
                GameQuadrilateral squareB = new GameQuadrilateral(new Point[]{
                new Point(0 - (int)(0.125f*size.Width*_levelScaling), size.Height),
                new Point(size.Width, 0 - (int)(0.11f*size.Height*_levelScaling)),
                new Point(0, size.Height + (int)(0.11f*size.Height*_levelScaling)),
                new Point(size.Width + (int)(0.125f*size.Width*_levelScaling), 0)
                });                
                // Up to 100 random points are tried, and a point is kept when either strip's
                // contains accepts a 100 x 100 pixel box there. If no point is kept, the position
                // stays (0, 0), the panel's top-left corner.
                while (position.Equals(new PointF(0.0f, 0.0f)) && maxtryOut < 100)
                {
                    // Each coordinate is NextDouble scaled into the range 0.1 to just under 1.0,
                    // so items never start in the top or left tenth of the panel.
                    PointF rndPosition = new PointF((float)rnd.NextDouble() * (1.0f - 0.1f) + 0.1f, (float)rnd.NextDouble() * (1.0f - 0.1f) + 0.1f);
                    Rectangle area = new Rectangle((int)(rndPosition.X * size.Width), (int)(rndPosition.Y * size.Height), 100, 100);

                    if (squareA.contains(area) || squareB.contains(area))
                    {
                        position = rndPosition;
                        break;
                    }
                    maxtryOut++;
                }

                Bitmap dirtUnit = new Bitmap(10, 10);
                // Next(5) returns 0 to 4, picking one of five sprites; each has its own pixel size
                // and a tag that collisionCheck checks before playing the collect sound.
                switch (rnd.Next(5))
                {
                    case 0:
                        dirtUnit = new Bitmap(new Bitmap((Image)Properties.Resources.Apfel), new Size(40, 40));
                        dirtUnit.Tag = "Apfel";
                        break;
                    case 1:
                        dirtUnit = new Bitmap(new Bitmap((Image)Properties.Resources.Flasche), new Size(50, 42));
                        dirtUnit.Tag = "Flasche";
                        break;
                    case 2:
                        dirtUnit = new Bitmap(new Bitmap((Image)Properties.Resources.Muell), new Size(40, 40));
                        dirtUnit.Tag = "Muell";
                        break;
                    case 3:
                        dirtUnit = new Bitmap(new Bitmap((Image)Properties.Resources.Ratte), new Size(60, 24));
                        dirtUnit.Tag = "Ratte";
                        break;
                    case 4:
                        dirtUnit = new Bitmap(new Bitmap((Image)Properties.Resources.Schuh), new Size(53, 50));
                        dirtUnit.Tag = "Schuh";
                        break;
                    default:
                        dirtUnit = new Bitmap(10, 10);
                        dirtUnit.Tag = "";
                        break;
                }

                GameEntity newEntity = new GameEntity(dirtUnit);

                // The name is just the counter value, for example "7", and becomes part of the
                // recorded keys such as Dirt7-X.
                newEntity.uniqeName = "" + dirtIDCounter;
                dirtIDCounter++;

                _dirtUnits.AddLast(newEntity);

                // The appended entity is the last element, so this sets the new item's position.
                _dirtUnits.ElementAt(_dirtUnits.Count - 1).Position = position;
            }
        }
        /// <summary>
        /// checks if player is inside playing field or outside
        /// </summary>
        /// <param name="graphics">object used for drawing</param>
        /// <param name="size">desired size of window artefact that draws it (usually game panel object)</param>
        /// <returns>true if player is in playing field; otherwise false</returns>
        private bool isInPlayingField(Graphics graphics, Size size)
        {
            // Builds the same two strips as unitSpawner for the current size, so spawning and the
            // on-track test use identical bounds.
            GameQuadrilateral squareA = new GameQuadrilateral(new Point[]{
                new Point(0, 0 - (int)(0.1f*size.Height*_levelScaling)),
                new Point(size.Width + (int)(0.085f*size.Width*_levelScaling), size.Height),
                new Point(0 - (int)(0.085f*size.Width*_levelScaling), 0),
                new Point(size.Width, size.Height + (int)(0.1f*size.Height*_levelScaling))
                });
            GameQuadrilateral squareB = new GameQuadrilateral(new Point[]{
                new Point(0 - (int)(0.125f*size.Width*_levelScaling), size.Height),
                new Point(size.Width, 0 - (int)(0.11f*size.Height*_levelScaling)),
                new Point(0, size.Height + (int)(0.11f*size.Height*_levelScaling)),
                new Point(size.Width + (int)(0.125f*size.Width*_levelScaling), 0)
                });
            // Like drawing and collisions, the player box here uses the sprite size scaled by the
            // window scale and the sprite-size option, so the track test matches what is drawn.
            Rectangle playerPos = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height), (int)(_player.Sprite.Width * _smallerSideScaling * _spriteScaling), (int)(_player.Sprite.Height * _smallerSideScaling * _spriteScaling));
            if (squareA.contains(playerPos) || squareB.contains(playerPos))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // save information for conformity of trial
        public override void updateAllTargets(int timeStep)
        {
            // While the abort flag is set, calls return at once without collecting anything.
            if (_allActors._abortDataCollection)
            {
                return;
            }
            try
            {
                // Base class data is collected before the player check, so it is still recorded
                // after unload.
                base.updateAllTargets(timeStep);
                if (_player == null)
                {
                    return;
                }
                //timeStep is used for identification of lines later -> reset for new game
                if (timeStep == 0)
                {
                    // Restarting the counter at time step 0 makes dirt names begin again at Dirt0
                    // for a new recording.
                    dirtIDCounter = 0;
                }
                //player data: Player Position: x,y and width, height (as relative values)
                RectangleF playerPos = new RectangleF(_player.Position.X, _player.Position.Y, _player._Sprite_Size_Width * _smallerSideScaling * _spriteScaling / sizeTrack.Width, _player._Sprite_Size_Height * _smallerSideScaling * _spriteScaling / sizeTrack.Height);
                _allActors.addInfo(timeStep, "Player", new string[]{
                    "P-X",
                    "P-Y",
                    "P-W",
                    "P-H"
                }, new string[]{
                    "" + playerPos.X,
                    "" + playerPos.Y,
                    "" + playerPos.Width,
                    "" + playerPos.Height
                });

                //matrix of street: pipe in variable and formula -> coordinates of side faces
                try
                {
                    // Strip corners are recorded as panel fractions, so they depend only on
                    // _levelScaling; with 2.3 the first corner's y is -0.23. Terms like
                    // sizeTrack.Height / sizeTrack.Height are integer divisions; with a zero size
                    // they throw, and the empty catch then skips only the strip rows.
                    PointF[] StreetA_P_Array = new PointF[]{
                         new PointF((float)(0 / sizeTrack.Width), (0-0.1f*sizeTrack.Height*_levelScaling) / sizeTrack.Height),
                         new PointF((sizeTrack.Width + 0.085f*sizeTrack.Width*_levelScaling)/ (float)(sizeTrack.Width), (float)(sizeTrack.Height / sizeTrack.Height)),
                         new PointF((0 - 0.085f*sizeTrack.Width*_levelScaling)/ (float)(sizeTrack.Width), (float)(0 / sizeTrack.Height)),
                         new PointF((float)(sizeTrack.Width / sizeTrack.Width), (sizeTrack.Height + (int)(0.1f*sizeTrack.Height*_levelScaling))/(float)(sizeTrack.Height))
                     };
                    _allActors.addInfo(timeStep, "StreetA", new string[]{
                         "StreetA-P1-X",
                         "StreetA-P1-Y",
                         "StreetA-P2-X",
                         "StreetA-P2-Y",
                         "StreetA-P3-X",
                         "StreetA-P3-Y",
                         "StreetA-P4-X",
                         "StreetA-P4-Y"
                     }, new string[]{
                         ""+StreetA_P_Array[0].X,
                         ""+StreetA_P_Array[0].Y,
                         ""+StreetA_P_Array[1].X,
                         ""+StreetA_P_Array[1].Y,
                         ""+StreetA_P_Array[2].X,
                         ""+StreetA_P_Array[2].Y,
                         ""+StreetA_P_Array[3].X,
                         ""+StreetA_P_Array[3].Y
                     });
                    // Second strip, recorded the same way with its 0.125 and 0.11 widening
                    // factors.
                    PointF[] StreetB_P_Array = new PointF[]{
                        new PointF((0 - 0.125f*sizeTrack.Width*_levelScaling)/(float)(sizeTrack.Width), (float)(sizeTrack.Height / sizeTrack.Height)),
                        new PointF((float)(sizeTrack.Width / sizeTrack.Width), (0-0.11f*sizeTrack.Height*_levelScaling)/(float)(sizeTrack.Height)),
                        new PointF((float)(0 / sizeTrack.Width), (sizeTrack.Height + 0.11f*sizeTrack.Height*_levelScaling)/(float)(sizeTrack.Height)),
                        new PointF((sizeTrack.Width + 0.125f*sizeTrack.Width*_levelScaling)/(float)(sizeTrack.Width), (float)(0 / sizeTrack.Height))
                    };
                    _allActors.addInfo(timeStep, "StreetB", new string[]{
                         "StreetB-P1-X",
                         "StreetB-P1-Y",
                         "StreetB-P2-X",
                         "StreetB-P2-Y",
                         "StreetB-P3-X",
                         "StreetB-P3-Y",
                         "StreetB-P4-X",
                         "StreetB-P4-Y"
                     }, new string[]{
                         ""+StreetB_P_Array[0].X,
                         ""+StreetB_P_Array[0].Y,
                         ""+StreetB_P_Array[1].X,
                         ""+StreetB_P_Array[1].Y,
                         ""+StreetB_P_Array[2].X,
                         ""+StreetB_P_Array[2].Y,
                         ""+StreetB_P_Array[3].X,
                         ""+StreetB_P_Array[3].Y
                     });

                }
                catch { }

                //append information to FileString for documentation:
                //format: each Dirt unit gets unique identifier(in background!), then: relative position, its width and height
                foreach (GameEntity dirtUnit in _dirtUnits)
                {
                    // Each dirt item gets its own row under its name, holding its relative
                    // position and scaled relative size, like the player row.
                    RectangleF pos = new RectangleF(dirtUnit.Position.X, dirtUnit.Position.Y, dirtUnit._Sprite_Size_Width * _smallerSideScaling * _spriteScaling / sizeTrack.Width, dirtUnit._Sprite_Size_Height * _smallerSideScaling * _spriteScaling / sizeTrack.Height);
                    _allActors.addInfo(timeStep, "Dirt" + dirtUnit.uniqeName, new string[]{
                    "Dirt"+dirtUnit.uniqeName+"-X",
                    "Dirt"+dirtUnit.uniqeName+"-Y",
                    "Dirt"+dirtUnit.uniqeName+"-W",
                    "Dirt"+dirtUnit.uniqeName+"-H"
                }, new string[]{
                    ""+pos.X,
                    ""+pos.Y,
                    ""+pos.Width,
                    ""+pos.Height
                });
                }
            }
            catch (Exception e)
            {
                // Any other error stops further collection for this game, writes it to the trace
                // output and shows it in a message box.
                _allActors._abortDataCollection = true;
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: Proble while collecting GameData: " + e.ToString(), DateTime.Now));
                System.Windows.Forms.MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }
        }
        /// <summary>
        /// used to calculate the comparison coefficient for this game
        /// </summary>
        /// <param name="properties">current properties for a defined game instance</param>
        /// <returns>ComparisonCoefficient used for altering time when sorting trials for training</returns>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            // Missing keys contribute zero, and present values have to be boxed ints because of
            // the casts.
            float levelScale = 0, unitSpawnFrequency = 0, spriteScale = 0, maximumDirt = 0;
            if (properties.ContainsKey("LevelScale")) levelScale = (int)properties["LevelScale"];
            if (properties.ContainsKey("UnitSpawnFrequency")) unitSpawnFrequency = (int)properties["UnitSpawnFrequency"];
            if (properties.ContainsKey("SpriteScale")) spriteScale = (int)properties["SpriteScale"];
            if (properties.ContainsKey("MaximumDirt")) maximumDirt = (int)properties["MaximumDirt"];

            // Each setting is multiplied by a comparison parameter fetched under a PXG_ key, with
            // the given number passed as the second argument, and the products are summed. With
            // LevelScale 5, UnitSpawnFrequency 2, SpriteScale 1, MaximumDirt 20 and those numbers
            // as weights, the result is about 0.634 + 0.381 + 0.212 - 0.822 = 0.405.
            levelScale *= getComparisonParameter("PXG_LevelScale", 0.12683642f);
            unitSpawnFrequency *= getComparisonParameter("PXG_UnitSpawnFrequency", 0.19063391f);
            spriteScale *= getComparisonParameter("PXG_SpriteScale", 0.21233003f);
            maximumDirt *= getComparisonParameter("PXG_MaximumDirt", -0.04112454f);

            return levelScale + unitSpawnFrequency + spriteScale + maximumDirt;
        }
    }
}
