/*
 * Runs a street game in which a player marker, positioned by filtered input data, touches cars
 * parked at four corner spawn points to send them driving across the field, and each car that
 * leaves the field scores a point. load reads the advanced options, builds the sprites and resets
 * every timer and counter. update is then called with the elapsed time and size: it advances the
 * timers, switches looping sounds depending on whether the player is on one of two crossing road
 * bands, spawns cars, starts touched cars and removes those that exit or collide, while draw
 * renders the same shared state. Player and car positions are stored as fractions of the canvas
 * and multiplied by the current size to get pixels. updateAllTargets records normalized player,
 * road and car geometry for each time step, and calcDifficultyFactor rates an options set as a
 * weighted sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using NormeZo.MbpDevice;

using System.Threading;
using System.Drawing;
using System.Xml.Linq;



namespace NormeZo.Games
{
    /// <summary>
    /// The game state lives in the fields below and is shared by load, update, draw and
    /// updateAllTargets, so those methods depend on load having run first.
    /// </summary>
    class StreetPoliceGame : MBP_Addon1Game
    {
        /// <summary>
        /// Ratio of the canvas to a 640 by 480 reference, recalculated each frame by
        /// calculateSmallerSide; _scalingHeight is the matching height ratio.
        /// </summary>
        private float _scalingWidth = 1f;
        private float _scalingHeight = 1f;
        /// <summary>
        /// The smaller of the two ratios, used by draw to centre the ending screen.
        /// </summary>
        private float _smallerSideScaling = 1f;

        /// <summary>
        /// Per-axis component of the Direction given to a car when the player first touches it; the
        /// literal -0.01f values in collisionCheck have the same magnitude.
        /// </summary>
        private const float MOVESPEED = 0.01f;
        /// <summary>
        /// Spawn corners as fractions of the canvas; unitSpawner multiplies each coordinate by
        /// _levelScaling or by (2 - _levelScaling), so a larger level pushes the spawns outward.
        /// </summary>
        private readonly PointF UPPER_LEFT_POSITION = new PointF(0.15f, 0.3f);
        private readonly PointF UPPER_RIGHT_POSITION = new PointF(0.6f, 0.1f);
        private readonly PointF LOWER_LEFT_POSITION = new PointF(0.30f, 0.7f);
        private readonly PointF LOWER_RIGHT_POSITION = new PointF(0.7f, 0.6f);

        //Player object
        private GameEntity _player;
        //Car objects storage. Objects are stored inside a linked list.
        private LinkedList<GameEntity> _vehicles;        

        //Background object (game area)
        private GameEntity _gameBG;

        //Game variables
        private int _smallerSideLength;
        /// <summary>
        /// 1 + option / 50, so an option value of 25 gives 1.5; it widens the road bands in
        /// isOnStreet, enlarges the background in draw and moves the spawn points.
        /// </summary>
        private float _levelScaling;
        /// <summary>
        /// Milliseconds collected toward the next spawn attempt, with any overflow carried over to
        /// the next one.
        /// </summary>
        private int _timeSpawnSaver;
        /// <summary>
        /// Milliseconds between spawn attempts: 5000 divided by the spawn factor option.
        /// </summary>
        private int _unitSpawnDelay;
        private int _playerScore;
        /// <summary>
        /// Accumulates played time and is compared with FinalTime by endingCondition; _gameEndTimer
        /// counts the pause shown after the game ends.
        /// </summary>
        private GameTime _gameTime;
        private GameTime _gameEndTimer;

        //StreetTime variables
        private GameTime _streetTime;
        /// <summary>
        /// Time spent off the road bands; _streetTime holds the time spent on them, and both are
        /// published through TimeOffField and TimeOnField.
        /// </summary>
        private GameTime _borderTime;

        /// <summary>
        /// Per-corner lockout: 0 means the corner may spawn, and any non-zero value is a running
        /// millisecond count that begins when a car from that corner is sent and is reset to 0 once
        /// it reaches _spawnDelay.
        /// </summary>
        private int _upperLeftSpawnDelay;
        private int _upperRightSpawnDelay;
        private int _lowerLeftSpawnDelay;
        private int _lowerRightSpawnDelay;

        /// <summary>
        /// Lockout length in milliseconds that every corner shares.
        /// </summary>
        private int _spawnDelay;

        //Sounds
        private bool _warnSoundOn;
        /// <summary>
        /// Tracks whether soundPlayer is currently looping the warning sound; _bgSoundPlaying does
        /// the same for the street loop, so each loop is only started once.
        /// </summary>
        private bool _warnSoundPlaying;
        private bool _bgSoundOn;
        private bool _bgSoundPlaying;
        /// <summary>
        /// When set, two moving cars whose collision boxes overlap are both removed.
        /// </summary>
        private bool _carsCanCollide;
        /// <summary>
        /// Milliseconds left during which the street and warning loops are not switched, so that
        /// the send-car sound can play; 0 means inactive.
        /// </summary>
        private int pointGettingSoundTimer;

        public override string ShortName { get { return "SPG"; } }

        public StreetPoliceGame()
            : base()
        {
            Name = Resource.S_StreetPoliceGame_Name;
            Description = Resource.S_StreetPoliceGame_Description;
        }

        /// <summary>
        /// Reads the options from the XML, applies the license limits, copies option values into
        /// fields and resets the game state; any exception leaves IsCompletelyLoaded false.
        /// </summary>
        public override void load(XElement options, bool loadComplete)
        {

            // Cleared first so that a failure at any later step leaves the game marked as not
            // loaded.
            IsCompletelyLoaded = false;
            try
            {
                // The options object is only created on the first load; later loads refill the
                // existing one from the XML.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new StreetPoliceAdvancedOptions();
                    (AdvancedOptions as StreetPoliceAdvancedOptions).optionsReferDatabaseInformation();
                }
                (AdvancedOptions as StreetPoliceAdvancedOptions).fillOptions(AdvancedOptions as StreetPoliceAdvancedOptions, options);
                (AdvancedOptions as StreetPoliceAdvancedOptions).optionsReferDatabaseInformation();

                // ActorBadge 0000102: Use individual sensor sensitivity 
                if (!Program.License.IsFullLicense)
                {
                    // Without a full license, individual sensitivity is forced off and its
                    // controls are disabled before the checkbox is read back below, so the forced
                    // value is the one that takes effect.
                    this.UseIndividualSensitivity = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }
                (this.AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += new EventHandler(this.SensitivityChanged);
                (this.AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(this.UseIndividualSensitivityChanged);
                // Read after the event handlers are attached and after the license block, so both
                // sensitivity values reflect the final state of the controls.
                this.UseIndividualSensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                this.Sensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();
                
                // For example, an option value of 3 gives a lockout of 3000 ms per corner.
                _spawnDelay = ((int)(this.AdvancedOptions as StreetPoliceAdvancedOptions).spawnDelay.Value)*1000; //Menu options are displayed in seconds, not in ms 

                _warnSoundOn = (this.AdvancedOptions as StreetPoliceAdvancedOptions).warningSound.Checked;
                _bgSoundOn = (this.AdvancedOptions as StreetPoliceAdvancedOptions)._backgroundSound.Checked;
                _carsCanCollide = (this.AdvancedOptions as StreetPoliceAdvancedOptions).carsColliding.Checked;

                // Sprites are only rebuilt when loadComplete is true; otherwise the earlier player
                // and background are kept, and if none exist _player stays null.
                if (loadComplete)
                {
                    //Initialize Player
                    Bitmap optionSprite = new Bitmap(NormeZo.Properties.Resources.Polizist2, new Size(52, 63));
                    // The player sprite is scaled to 52 by 63 pixels; isOnStreet and
                    // updateAllTargets use one eighth of its size as the player's footprint.
                    _player = new GameEntity(optionSprite);

                    //Initialize Background
                    optionSprite = new Bitmap(NormeZo.Properties.Resources.Strasse2);
                    _gameBG = new GameEntity(optionSprite);


                }

                //Initialize Scaling Values
                _levelScaling = (float)(1 + (int)((this.AdvancedOptions as StreetPoliceAdvancedOptions)._levelScaleOption.Value) / 50f);

                //Initialize Game Variables
                _playerScore = 0;
                // Each timer starts at zero, and the formats are set before the timers are exposed
                // to the base class.
                _gameTime = new GameTime(0, 0, 0);
                _gameTime.changeFormat(false, true, true);
                
                //math. on Street Time..

                _streetTime = new GameTime(0, 0, 0);
                _streetTime.changeFormat(false, true, true);
                _borderTime = new GameTime(0, 0, 0);
                _borderTime.changeFormat(false, true, true);
                // The base properties reference the same instances as the fields, and update
                // reassigns them each frame after advancing the time.
                this.TimeOnField = _streetTime;
                this.TimeOffField = _borderTime;

                // Starts at zero; update only advances it once endingCondition holds.
                _gameEndTimer = new GameTime(0, 0, 0);

                // All corners start unlocked, so the first spawn may pick any of them.
                _lowerLeftSpawnDelay = 0;
                _lowerRightSpawnDelay = 0;
                _upperLeftSpawnDelay = 0;
                _upperRightSpawnDelay = 0;

                _vehicles = new LinkedList<GameEntity>();
                // For example, a spawn factor of 5 gives 1000 ms; a factor of 0 throws on the
                // integer division, and the catch below leaves the game unloaded.
                _unitSpawnDelay = (5000 / (int)((this.AdvancedOptions as StreetPoliceAdvancedOptions)._spawnFactor.Value));
                _timeSpawnSaver = 0;

                // Gives the player an initial collision box so that CollisionRectangle exists
                // before collisionCheck recomputes it in pixels.
                if (_player != null)
                    _player.getCollisionBox(_player.Sprite, _player.Rotation, _player.Position);

                _warnSoundPlaying = false;
                _bgSoundPlaying = false;
                pointGettingSoundTimer = 0;

                // The handler is attached here on every load; collisionCheck then relies on it
                // after starting an asynchronous sound load.
                soundPlayer.LoadCompleted += soundPlayer_LoadCompleted;
                IsCompletelyLoaded = true;
            }
            catch
            {
                // Any failure in the steps above ends up here, and IsCompletelyLoaded is the only
                // signal of it.
                IsCompletelyLoaded = false;
            }
        }



        /// <summary>
        /// Only the player is cleared; with _player null, new input is ignored and updateAllTargets
        /// returns early.
        /// </summary>
        public override void unload()
        {
            _player = null;
        }

        /// <summary>
        /// Stores the filtered input as the player's position unchanged; the rest of the game
        /// treats it as a canvas fraction.
        /// </summary>
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            if (_player == null) 
                return;
            _player.Position = args.FilteredData;
        }
        private void addScore(int value) { _playerScore += value; }

        /// <summary>
        /// Advances one frame. Once the game has ended it only runs the three-second end delay;
        /// otherwise it updates timers and sounds, then spawning, then car movement and removal, in
        /// that order.
        /// </summary>
        public override void update(System.Drawing.Size size, TimeSpan timeSinceLastCall)
        {
            // Stored for updateAllTargets, which has no size parameter and normalizes pixel
            // coordinates with it.
            sizeTrack = size;
            if (endingCondition())
            {
                // The game stops once more than 3000 ms have passed since the ending condition
                // first held, so the ending screen drawn by draw stays up for about three seconds.
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _playerScore;
                    this.stop();
                }
                else
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                // Called on every frame of the end phase, which silences whatever loop was still
                // playing.
                soundPlayer.Stop();
            }
            else
            {
                //function to calculate smallest side to assure a square playing field
                calculateSmallerSide(size);

                // Kept current on every frame, so the ending score is correct wherever the game is
                // stopped.
                EndingScore = _playerScore;

                // Played time only advances outside the end phase, so the end delay does not count
                // toward it.
                _gameTime.changeTime(timeSinceLastCall.Milliseconds);
                this.TotalTime = _gameTime;

                //Decrease the pointGettingSoundTimer if it is active
                if (pointGettingSoundTimer > 0)
                {
                    // For example, at 500 ms and with 16 ms frames, the timer reaches 0 after 32
                    // frames, and it is clamped there rather than going negative.
                    pointGettingSoundTimer -= timeSinceLastCall.Milliseconds;
                    if (pointGettingSoundTimer <= 0) { pointGettingSoundTimer = 0; }
                }

                //check timing stuff, if player is on the street or not. Then continue

                if (isOnStreet(size))
                {
                    // The player is on a road band, so the frame counts as time on the field.
                    _streetTime.changeTime(timeSinceLastCall.Milliseconds);
                    this.TimeOnField = _streetTime;
                    // Sounds are only switched when no send-car sound is protected by
                    // pointGettingSoundTimer; the flags make the loop start once instead of
                    // restarting on every frame.
                    if (PlaySounds && pointGettingSoundTimer==0)
                    {
                        if (_warnSoundPlaying)
                        {
                            soundPlayer.Stop();
                            _warnSoundPlaying = false;
                        }
                        if (_bgSoundOn && !_bgSoundPlaying)
                        {
                            // soundPlayer is shared, so the warning loop is stopped above before
                            // the stream is replaced.
                            soundPlayer.Stream = NormeZo.Properties.Resources.backgroundStreet;
                            soundPlayer.PlayLooping();
                            _bgSoundPlaying = true;
                        }
                    }

                }
                else
                {
                    // The player is off the roads, so the frame counts as time off the field.
                    _borderTime.changeTime(timeSinceLastCall.Milliseconds);
                    this.TimeOffField = _borderTime;
                    if (PlaySounds && pointGettingSoundTimer == 0)
                    {
                        // Stops the street loop before the warning loop takes over the shared
                        // player.
                        if (_bgSoundPlaying)
                        {
                            soundPlayer.Stop();
                            _bgSoundPlaying = false;
                        }
                        if (_warnSoundOn && !_warnSoundPlaying)
                        {
                            soundPlayer.Stream = NormeZo.Properties.Resources.warningOffStreet;
                            soundPlayer.PlayLooping();
                            _warnSoundPlaying = true;
                        }
                    }
                }



                //Counter: Fahrzeuge werden in regelmaessigen Abstaenden aufgerufen (je nach Untergrenze und kollisionspruefung)

                //Update the spawndelay, if active
                if (_upperLeftSpawnDelay != 0)
                {
                    // Example: after a hit, the counter is 1; with 16 ms frames and a 3000 ms
                    // lockout it passes 3000 after about 188 frames and returns to 0, which
                    // unlocks the upper-left corner. The three blocks below follow the same rule
                    // for the other corners.
                    _upperLeftSpawnDelay = _upperLeftSpawnDelay + timeSinceLastCall.Milliseconds;
                    if (_upperLeftSpawnDelay >= _spawnDelay)
                        _upperLeftSpawnDelay = 0;
                }

                if (_upperRightSpawnDelay != 0)
                {
                    _upperRightSpawnDelay = _upperRightSpawnDelay + timeSinceLastCall.Milliseconds;
                    if (_upperRightSpawnDelay >= _spawnDelay)
                        _upperRightSpawnDelay = 0;
                }

                if (_lowerLeftSpawnDelay != 0)
                {
                    _lowerLeftSpawnDelay += timeSinceLastCall.Milliseconds;
                    if (_lowerLeftSpawnDelay >= _spawnDelay)
                        _lowerLeftSpawnDelay = 0;
                }

                if (_lowerRightSpawnDelay != 0)
                {
                    _lowerRightSpawnDelay += timeSinceLastCall.Milliseconds;
                    if (_lowerRightSpawnDelay >= _spawnDelay)
                        _lowerRightSpawnDelay = 0;
                }

                // Spawning runs after the lockouts are advanced, so a corner that unlocks this
                // frame can be chosen right away.
                unitSpawner(timeSinceLastCall, size);


                //Move cars & Update positions
                int count = 0;
                // Each car is checked against the player, moved, then either removed for leaving
                // the unit square or tested against the cars after it.
                for (int i = 0; i < _vehicles.Count - count; i++)
                {
                    //Collision Check
                    if (collisionCheck(_vehicles.ElementAt(i), size))
                    {
                        // Clearing both flags makes the looping sound restart once the 500 ms
                        // protection for the send-car sound runs out; the timer is reset to 500 on
                        // every frame in which the player overlaps a car.
                        _bgSoundPlaying = false;
                        _warnSoundPlaying = false;
                        pointGettingSoundTimer = 500;
                        
                    }

                    //Update
                    _vehicles.ElementAt(i).Update(timeSinceLastCall);

                    //Out of Area: Erase + Ticker
                    if (_vehicles.ElementAt(i).Position.X > 1 || _vehicles.ElementAt(i).Position.X < 0 || _vehicles.ElementAt(i).Position.Y < 0 || _vehicles.ElementAt(i).Position.Y > 1)
                    {
                        // A car outside the 0 to 1 range on either axis is removed and scores one
                        // point; i-- makes the next car, which now sits at index i, get visited.
                        _vehicles.Remove(_vehicles.ElementAt(i));
                        addScore(1);
                        i--;
                        count++;
                    }

                    //Cars collide - only if activated in options
                    else if (_carsCanCollide)
                    {
                        // Only cars after i are compared with it, so each pair is tested once.
                        for (int k = i + 1; k < _vehicles.Count - count; k++)
                        {
                            if (carCollisionCheck(_vehicles.ElementAt(i), _vehicles.ElementAt(k), size))
                            {
                                // Car k is removed before car i because k is greater than i, so
                                // index i still points to the same car; no point is scored for
                                // this pair.
                                _vehicles.Remove(_vehicles.ElementAt(k));
                                _vehicles.Remove(_vehicles.ElementAt(i));
                                count += 2;
                            }

                        }
                    }

                }
            }

        }

        /// <summary>
        /// Builds two quadrilaterals in pixels, one along each diagonal of the canvas and extending
        /// past its edges by amounts scaled with _levelScaling, and reports whether the player's
        /// rectangle is accepted by either one.
        /// </summary>
        public bool isOnStreet(Size size)
        {
            // Band from top-left to bottom-right; at 640 by 480 with a scaling of 1 its corners
            // are (0,-124), (796,480), (-156,0) and (640,604).
            GameQuadrilateral A = new GameQuadrilateral(new Point[]{
                new Point(0,0-(int)(0.26f*size.Height*_levelScaling)), 
                new Point(size.Width+(int)(0.245f*size.Width*_levelScaling),size.Height), 
                new Point(0-(int)(0.245f*size.Width*_levelScaling),0), 
                new Point(size.Width,size.Height+(int)(0.26f*size.Height*_levelScaling))});
            // Band from bottom-left to top-right, built the same way with 0.265 and 0.25 as the
            // width and height offsets.
            GameQuadrilateral B = new GameQuadrilateral(new Point[] { 
                new Point(0-(int)(0.265f*size.Width*_levelScaling),size.Height), 
                new Point(size.Width,0-(int)(0.25f*size.Height*_levelScaling)), 
                new Point(0,size.Height+(int)(0.25f*size.Height*_levelScaling)), 
                new Point(size.Width+(int)(0.265f*size.Width*_levelScaling),0) }); 

            // The player's footprint has its top-left corner at the player position and one eighth
            // of the sprite's size, for example 6 by 7 pixels for the 52 by 63 sprite.
            Rectangle playerRectangle = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height), (_player.Sprite.Width / 8), (_player.Sprite.Height / 8));
            _player.SaveSpriteValues();

            // The player counts as on the street if either band accepts the rectangle.
            if (A.contains(playerRectangle) || B.contains(playerRectangle))
                return true;
            else
                return false;

        }

        /// <summary>
        /// Recomputes the player's and the car's collision boxes in pixels and tests whether they
        /// overlap; on the first touch of a parked car it sets the car's direction and locks that
        /// car's spawn corner.
        /// </summary>
        public bool collisionCheck(GameEntity unit, Size size)
        {

            // Positions are converted from fractions to pixels here, so the boxes match the
            // current canvas size.
            _player.getCollisionBox(_player.Sprite, _player.Rotation, new PointF(_player.Position.X * size.Width, _player.Position.Y * size.Height));
            unit.getCollisionBox(unit.Sprite, unit.Rotation, new PointF(unit.Position.X * size.Width, unit.Position.Y * size.Height));


            // Returns true on every frame of overlap; a zero Direction marks a car that has not
            // been sent yet, so the sound and the direction change only happen once per car.
            if (unit.CollisionRectangle.intersects(_player.CollisionRectangle))
            {

                //Collision reaction only if on the first point it collides with the ball. Necessary due to calculation delay
                if (unit.Direction.Equals(new PointF(0, 0)) && PlaySounds)
                    {
                        // The send-car sound is loaded asynchronously and handed to the
                        // LoadCompleted handler attached in load.
                        soundPlayer.Stream = NormeZo.Properties.Resources.sendCar;
                        soundPlayer.LoadAsync();
                    }

                //Identify the right corner the unit is coming from
                    if (unit.Position.X - 0.5f < 0 && unit.Position.Y - 0.5f < 0 && unit.Direction.Equals(new PointF(0, 0)))
                    {
                        // An upper-left car drives toward the lower right; moving the counter off
                        // 0 starts that corner's lockout in update.
                        unit.Direction = new PointF(MOVESPEED, MOVESPEED);
                        _upperLeftSpawnDelay++;
                    }
                    else if (unit.Position.X - 0.5f > 0 && unit.Position.Y - 0.5f < 0 && unit.Direction.Equals(new PointF(0, 0)))
                    {
                        // An upper-right car drives down and to the left.
                        unit.Direction = new PointF(-0.01f, MOVESPEED);
                        _upperRightSpawnDelay++;
                    }
                    else if (unit.Position.X - 0.5f < 0 && unit.Position.Y - 0.5f > 0 && unit.Direction.Equals(new PointF(0, 0)))
                    {
                        // A lower-left car drives up and to the right.
                        unit.Direction = new PointF(MOVESPEED, -0.01f);
                        _lowerLeftSpawnDelay++;
                    }
                    else if (unit.Position.X - 0.5f > 0 && unit.Position.Y - 0.5f > 0 && unit.Direction.Equals(new PointF(0, 0)))
                    {
                        // A lower-right car drives toward the upper left.
                        unit.Direction = new PointF(-1 * MOVESPEED, -1 * MOVESPEED);
                        _lowerRightSpawnDelay++;
                    }


                   

                

                // True means only that the boxes overlap, whether or not the car was already
                // moving.
                return true;

            }
            else
            {
                
                return false;
            }





        }


        //ActorBadge 0000097: STREET POLICE GAME: implement car to car collision
        public bool carCollisionCheck(GameEntity unit, GameEntity unit2, Size size)        
        {
            // Uses the collision rectangles last computed by collisionCheck or unitSpawner, so it
            // reflects each car's position from its last player check.
            if (unit.CollisionRectangle.intersects(unit2.CollisionRectangle))
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Draws a white canvas when the game is not running, the ending screen once the game has
        /// ended, and otherwise the background, the texts, the cars and then the player on top. The
        /// background is 1.5 times the canvas times _levelScaling and is centred, for example 960
        /// wide starting at -160 for a 640-wide canvas at a scaling of 1.
        /// </summary>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {

            // Nothing in the game state is drawn before the game is running.
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
            }
            else
            {
                //Check If Game is over - draw Ending Screen in this case
                if (endingCondition())
                {
                    // The ending screen is centred at 60 percent of the width and 50 percent of
                    // the height, with its size scaled by _smallerSideScaling.
                    Bitmap finalScreen = endingScreen(gameWon(), size);
                    graphics.DrawImage(finalScreen, new Point((size.Width * 6 / 10) - ((int)(finalScreen.Width * _smallerSideScaling)) / 2, (size.Height / 2) - ((int)(finalScreen.Height * _smallerSideScaling)) / 2));

                }
                else //Draw Play-Area and Game Screen
                {
                    //Draw Background
                    graphics.DrawImage(_gameBG.Sprite, new Rectangle((int)(-size.Width * _levelScaling * 3 / 4) + (int)(size.Width * 0.5f), (int)(-size.Height * _levelScaling * 3 / 4) + (int)(size.Height * 0.5f), (int)(size.Width * _levelScaling * 6f / 4f), (int)(size.Height * _levelScaling * 6d / 4d)));

                    //Draw Score + Game Time
                    float placeHelp = 0.0f;
                    // The font height is one thirtieth of the canvas width, computed with integer
                    // division, for example 21 px at 640 wide.
                    using (Font myFont = new Font("Tahoma", (float)(size.Width / 30), FontStyle.Bold, GraphicsUnit.Pixel))//Schriftgroessen-Zaehlung: Pixel fuer die Aufloesung
                    {
                        // placeHelp is two line heights, so the time text starts one line below
                        // the top edge.
                        placeHelp = (2f * graphics.MeasureString("X", myFont).Height);
                        float fontHelp = graphics.MeasureString("X", myFont).Height;
                        // The time is placed at three quarters of the width, on the same baseline
                        // row as the points.
                        graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), myFont, Brushes.Black, new PointF((float)(size.Width * 9 / 12), placeHelp - fontHelp));
                    }
                    using (Font myFont2 = new Font("Tahoma", (float)(size.Width / 20), FontStyle.Bold, GraphicsUnit.Pixel))//Schriftgroessen-Zaehlung: Pixel fuer die Aufloesung
                    {
                        float fontHelp2 = graphics.MeasureString("X", myFont2).Height;
                        // The points use a larger font, one twentieth of the width, and start at
                        // the left edge.
                        graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _playerScore.ToString(), myFont2, Brushes.Black, new PointF(0, placeHelp - fontHelp2));
                    }

                    //Draw Cars on Field
                    foreach (GameEntity Vehicle in _vehicles)
                    {
                        // Each car's rendered bitmap is disposed right after drawing, and the car
                        // is placed unscaled at its pixel position.
                        using (Bitmap drawn = Vehicle.Draw()) graphics.DrawImageUnscaled(drawn, (int)((Vehicle.Position.X * size.Width)), (int)((Vehicle.Position.Y * size.Height)));

                    }

                    //Draw the Player   
                    using (Bitmap drawn = _player.Draw()) graphics.DrawImageUnscaled(drawn, (int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height));
                    

                }
            }

        }

        /// <summary>
        /// Stores the shorter side of the canvas and the scaling ratios against 640 by 480; for
        /// example, 1280 by 720 gives 1.5 and 2, so the smaller ratio is 1.5.
        /// </summary>
        private void calculateSmallerSide(Size size)
        {
            // The shorter side is stored but only the ratios below feed into draw.
            _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;

            // Float division keeps fractional ratios, such as 720 / 480 = 1.5.
            _scalingHeight = (float)(size.Height / 480f);
            _scalingWidth = (float)(size.Width / 640f);

            if (_scalingHeight < _scalingWidth)
                _smallerSideScaling = _scalingHeight;
            else
                _smallerSideScaling = _scalingWidth;
        }


        //Functions for Ending the game

        private bool endingCondition()
        {
            //ActorBadge 0000099: Game Timer Checkbox behaviour
            if (this.TimeActivated && this.PointsActivated)
            {
                // With both limits active, the game ends on whichever is reached first; for
                // example, with 60 s and 20 points it ends at 20 points if these come before a
                // minute has passed.
                if (this.FinalTime.MilliSeconds <= this._gameTime.MilliSeconds)
                    return true;
                if (this.FinalScore <= this._playerScore)
                    return true;
                return false;
            }
            else if (this.TimeActivated)
            {
                // Time limit alone.
                if (this.FinalTime.MilliSeconds <= this._gameTime.MilliSeconds)
                    return true;
                return false;
            }
            else if( this.PointsActivated)
            {
                // Point limit alone.
                if (this.FinalScore <= this._playerScore)
                    return true;
                return false;
            }

            // With neither limit active, the game never ends by itself.
            return false;
        }
        private bool gameWon()
        {
            return true;
        }

        //ActorBadge 0000098: STREET POLICE GAME: Change scaling so it is the same everywhere
        private System.Drawing.Size sizeTrack;

        /// <summary>
        /// Source of the names given to spawned cars, which become the labels in updateAllTargets;
        /// it is reset when time step 0 is recorded.
        /// </summary>
        private int dirtIDCounter;


        //Handling of Spawning units
        private void unitSpawner(System.TimeSpan elapsedTime, System.Drawing.Size size)
        {
            // Called every frame from update, it adds the frame time to the spawn budget.
            _timeSpawnSaver = _timeSpawnSaver + elapsedTime.Milliseconds;
            // For example, with a 1000 ms delay and a budget of 1030, a spawn is attempted and 30
            // ms carry over to the next one.
            if (_timeSpawnSaver >= _unitSpawnDelay)
            {
                //Save overflow time
                _timeSpawnSaver = _timeSpawnSaver - _unitSpawnDelay;

                //Don't spawn units, if all spawns are in delay
                if (!(_lowerLeftSpawnDelay != 0 && _lowerRightSpawnDelay != 0 && _upperLeftSpawnDelay != 0 && _upperRightSpawnDelay != 0))
                {
    
                    //Random Generator
                    System.Random random = new Random();

                    //Create Entity for new car
                    int carType = random.Next(6);

                    // Both start at zero, so a new car is parked until the player touches it.
                    System.Drawing.PointF spawnPoint = new System.Drawing.PointF(0f, 0f);
                    System.Drawing.PointF spawnDirection = new System.Drawing.PointF(0f, 0f);
                    System.Drawing.Bitmap optionSprite;
                    // The model is picked from the cases of this switch using random.Next(6).
                    switch (carType)
                    {
                        case 0:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.Auto1, new Size(48, 108));
                            break;
                        case 1:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.Auto2, new Size(48, 108));
                            break;
                        case 2:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.Auto3, new Size(48, 108));
                            break;
                        case 3:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.Auto4, new Size(48, 108));
                            break;
                        case 4:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.Auto5, new Size(48, 108));
                            break;
                        case 5:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.Auto6, new Size(48, 108));
                            break;
                        case 6:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.LKW1, new Size(52, 176));
                            break;
                        case 7:
                            optionSprite = new Bitmap(NormeZo.Properties.Resources.LKW2, new Size(52, 176));
                            break;
                        default:
                            optionSprite = new Bitmap(10, 10);
                            break;

                    }
                    var optBitm = optionSprite;

                    // The car gets the current counter value as its name, and the counter advances
                    // for every car created, including cars removed again below.
                    GameEntity newVehicle = new GameEntity(optBitm);
                    newVehicle.uniqeName = "" + dirtIDCounter;
                    dirtIDCounter++;
                    // Added before its spot is chosen, so _vehicles.Last refers to the new car in
                    // the switch below.
                    _vehicles.AddLast(newVehicle);


                    // The check above guarantees that at least one corner is unlocked, so this
                    // retry loop ends; a locked corner triggers continue and a new draw.
                    bool notOccupied = false;
                    while(!notOccupied)
                    {
                        //Pick a random spot in the list to spawn the unit
                        int index = random.Next(4);

                        // Each case sets the spawn point and rotation for its corner only if that
                        // corner's lockout is 0.
                        switch (index)
                        {
                            case 0:
                                if (_upperLeftSpawnDelay == 0)
                                {
                                    // For example, at a scaling of 1.5 the upper-left spawn is
                                    // (0.15 * 0.5, 0.3 * 0.5) = (0.075, 0.15).
                                    spawnPoint = new PointF(UPPER_LEFT_POSITION.X * (2 - _levelScaling), UPPER_LEFT_POSITION.Y * (2 - _levelScaling));
                                    _vehicles.Last.Value.Rotation = 45f+90f;
                                }
                                else
                                    continue;
                                break;
                            case 1:
                                if (_upperRightSpawnDelay == 0)
                                {
                                    // At a scaling of 1.5 this gives (0.9, 0.05): the x coordinate
                                    // grows with the level while the y coordinate shrinks.
                                    spawnPoint = new PointF(UPPER_RIGHT_POSITION.X * (_levelScaling), UPPER_RIGHT_POSITION.Y * (2 - _levelScaling));
                                    _vehicles.Last.Value.Rotation = 135f+90f;
                                }
                                else
                                    continue;
                                break;
                            case 2:
                                if (_lowerLeftSpawnDelay == 0)
                                {
                                    // At a scaling of 1.5 this gives (0.15, 1.05).
                                    spawnPoint = new PointF(LOWER_LEFT_POSITION.X * (2 - _levelScaling), LOWER_LEFT_POSITION.Y * (_levelScaling));
                                    _vehicles.Last.Value.Rotation = 45f;
                                }
                                else
                                    continue;
                                break;
                            case 3:
                                if (_lowerRightSpawnDelay == 0)
                                {
                                    // Both coordinates grow with the level, for example (1.05,
                                    // 0.9) at 1.5.
                                    spawnPoint = new PointF(LOWER_RIGHT_POSITION.X * (_levelScaling), LOWER_RIGHT_POSITION.Y * (_levelScaling));
                                    _vehicles.Last.Value.Rotation = 225f+90f;
                                }
                                else
                                    continue;
                                break;
                        }
                        
                        //If spot is not occupied...
                        notOccupied = true;

                    }

                    //Spawn the unit there
                    _vehicles.ElementAt((_vehicles.Count - 1)).Position = spawnPoint;
                    // A zero direction marks the car as parked, which collisionCheck relies on.
                    _vehicles.ElementAt((_vehicles.Count - 1)).Direction = spawnDirection;

                    // If any existing car sits at exactly the same position, usually one still
                    // parked at that spawn, the new car is dropped and no car appears this round.
                    for (int i = 0; i < (_vehicles.Count - 1); i++)
                    {
                        if (_vehicles.Last.Value.Position.Equals(_vehicles.ElementAt(i).Position))
                        {
                            // The spawn budget has already been reduced, so the next attempt waits
                            // a full delay.
                            _vehicles.RemoveLast();
                            return;
                        }
                    }
                    // A collision box in pixels is set right away, so car-to-car checks and
                    // updateAllTargets have one before collisionCheck runs for this car.
                    _vehicles.Last.Value.getCollisionBox(_vehicles.Last.Value.Sprite, _vehicles.Last.Value.Rotation, new PointF(_vehicles.Last.Value.Position.X * size.Width, _vehicles.Last.Value.Position.Y * size.Height));

                   

                }
                
            }
        }

        /// <summary>
        /// Records one time step of data: the player's rectangle, the corners of both road bands,
        /// the player's collision box and each car's collision box, all divided by the last canvas
        /// size.
        /// </summary>
        public override void updateAllTargets( int timeStep)
        {
            // Once a failure has set the abort flag, every later step is skipped.
            if (_allActors._abortDataCollection)
                return;

            try
            {
                // The base class records its own data first, even when there is no player.
                base.updateAllTargets(timeStep);

                if(_player==null)
                    return;

                // Restarts car naming at the first step, so labels begin again from 0.
                if (timeStep == 0)
                    dirtIDCounter = 0;

                PointF[] StreetAR = new PointF[4];
                PointF[] StreetBR = new PointF[4];
                float playerC1x, playerC1y, playerC2x, playerC2y, playerC3x, playerC3y, playerC4x, playerC4y;
                try
                {
                    // These expressions use the same formulas as isOnStreet, divided by sizeTrack;
                    // the integer divisions such as 0 / sizeTrack.Width throw while sizeTrack is
                    // still empty before the first update, and the catch below then skips the
                    // step.
                    StreetAR[0] = new PointF((float)(0 / sizeTrack.Width), (0f - 0.26f * sizeTrack.Height * this._levelScaling) / (float)sizeTrack.Height);
                    StreetAR[1] = new PointF((sizeTrack.Width + 0.245f * sizeTrack.Width * this._levelScaling) / (float)sizeTrack.Width, (float)(sizeTrack.Height / sizeTrack.Height));
                    StreetAR[2] = new PointF((0f - 0.245f * sizeTrack.Width * this._levelScaling) / (float)sizeTrack.Width, (float)(0 / sizeTrack.Height));
                    StreetAR[3] = new PointF((float)(sizeTrack.Width / sizeTrack.Width), (sizeTrack.Height + 0.26f * sizeTrack.Height * this._levelScaling) / (float)sizeTrack.Height);
                    StreetBR[0] = new PointF((0f - 0.265f * sizeTrack.Width * this._levelScaling) / (float)sizeTrack.Width, (float)(sizeTrack.Height / sizeTrack.Height));
                    StreetBR[1] = new PointF((float)(sizeTrack.Width / sizeTrack.Width), (0f - 0.25f * sizeTrack.Height * this._levelScaling) / (float)sizeTrack.Height);
                    StreetBR[2] = new PointF((float)(0 / sizeTrack.Width), (sizeTrack.Height + 0.25f * sizeTrack.Height * this._levelScaling) / (float)sizeTrack.Height);
                    StreetBR[3] = new PointF((sizeTrack.Width + 0.265f * sizeTrack.Width * this._levelScaling) / (float)sizeTrack.Width, (float)(0 / sizeTrack.Height));


                    // The player's collision corners are in pixels, as set by collisionCheck, and
                    // are scaled to fractions below.
                    playerC1x = this._player.CollisionRectangle.leftBottom.X;
                    playerC1y = this._player.CollisionRectangle.leftBottom.Y;

                    playerC2x = this._player.CollisionRectangle.leftTop.X;
                    playerC2y = this._player.CollisionRectangle.leftTop.Y;

                    playerC3x = this._player.CollisionRectangle.rightBottom.X;
                    playerC3y = this._player.CollisionRectangle.rightBottom.Y;

                    playerC4x = this._player.CollisionRectangle.rightTop.X;
                    playerC4y = this._player.CollisionRectangle.rightTop.Y;
                    // Dividing by the stored canvas size turns the pixel corners into canvas
                    // fractions.
                    playerC1x = playerC1x / (float)sizeTrack.Width;
                    playerC1y = playerC1y / (float)sizeTrack.Height;
                    playerC2x = playerC2x / (float)sizeTrack.Width;
                    playerC2y = playerC2y / (float)sizeTrack.Height;
                    playerC3x = playerC3x / (float)sizeTrack.Width;
                    playerC3y = playerC3y / (float)sizeTrack.Height;
                    playerC4x = playerC4x / (float)sizeTrack.Width;
                    playerC4y = playerC4y / (float)sizeTrack.Height;
                }
                catch
                {
                    return;
                }

                // Matches the footprint used by isOnStreet, but in fractions: one eighth of the
                // stored sprite size divided by the canvas size.
                RectangleF rectangleOfPlayer = new RectangleF(this._player.Position.X,
                         this._player.Position.Y,
                         ((float)(this._player._Sprite_Width) / 8f) / sizeTrack.Width,
                         ((float)(this._player._Sprite_Height) / 8f) / sizeTrack.Height
                       );
               // MATLAB: upper left corner                //                                        width                                         height 

                _allActors.addInfo(timeStep, "Player",
                    new string[] { "P-X", "P-Y", "P-W", "P-H" },
                    new string[] { rectangleOfPlayer.X + "", rectangleOfPlayer.Y + "", rectangleOfPlayer.Width + "", rectangleOfPlayer.Height + "" }
                    );

                if (StreetAR != null)
                {
                    // StreetAR is never null here, so both bands are always recorded.
                    _allActors.addInfo(timeStep, "StreetA",
                        new string[] { "StreetA-P1-X", "StreetA-P1-Y", "StreetA-P2-X", "StreetA-P2-Y", "StreetA-P3-X", "StreetA-P3-Y", "StreetA-P4-X", "StreetA-P4-Y" },
                        new string[] { StreetAR[0].X + "", StreetAR[0].Y + "", StreetAR[1].X + "", StreetAR[1].Y + "", StreetAR[2].X + "", StreetAR[2].Y + "", StreetAR[3].X + "", StreetAR[3].Y + "" }
                        );
                    _allActors.addInfo(timeStep, "StreetB",
                        new string[] { "StreetB-P1-X", "StreetB-P1-Y", "StreetB-P2-X", "StreetB-P2-Y", "StreetB-P3-X", "StreetB-P3-Y", "StreetB-P4-X", "StreetB-P4-Y" },
                        new string[] { StreetBR[0].X + "", StreetBR[0].Y + "", StreetBR[1].X + "", StreetBR[1].Y + "", StreetBR[2].X + "", StreetBR[2].Y + "", StreetBR[3].X + "", StreetBR[3].Y + "" }
                        );
                }
                // Corner order is left bottom, left top, right bottom, right top, the same order
                // used for the cars.
                _allActors.addInfo(timeStep, "PlayerCarCollision",
                    new string[] { "PC-X1", "PC-Y1", "PC-X2", "PC-Y2", "PC-X3", "PC-Y3", "PC-X4", "PC-Y4" },
                    new string[] { playerC1x + "", playerC1y + "", playerC2x + "", playerC2y + "", playerC3x + "", playerC3y + "", playerC4x + "", playerC4y + "" }
                    );
                // Only cars still in the list are recorded, so cars removed this frame have no
                // entry from this step on.
                foreach (GameEntity Vehicle in this._vehicles)
                {
                    float x1 = Vehicle.CollisionRectangle.leftBottom.X;
                    float y1 = Vehicle.CollisionRectangle.leftBottom.Y;

                    float x2 = Vehicle.CollisionRectangle.leftTop.X;
                    float y2 = Vehicle.CollisionRectangle.leftTop.Y;

                    float x3 = Vehicle.CollisionRectangle.rightBottom.X;
                    float y3 = Vehicle.CollisionRectangle.rightBottom.Y;

                    float x4 = Vehicle.CollisionRectangle.rightTop.X;
                    float y4 = Vehicle.CollisionRectangle.rightTop.Y;

                    x1 = x1 / (float)sizeTrack.Width;
                    y1 = y1 / (float)sizeTrack.Height;
                    x2 = x2 / (float)sizeTrack.Width;
                    y2 = y2 / (float)sizeTrack.Height;
                    x3 = x3 / (float)sizeTrack.Width;
                    y3 = y3 / (float)sizeTrack.Height;
                    x4 = x4 / (float)sizeTrack.Width;
                    y4 = y4 / (float)sizeTrack.Height;
                    
                    // The actor and field names include the car's name, so each car gets its own
                    // columns.
                    _allActors.addInfo(timeStep, "Car" + Vehicle.uniqeName,
                        new string[] { "C" + Vehicle.uniqeName + "-X1", "C" + Vehicle.uniqeName + "-Y1", "C" + Vehicle.uniqeName + "-X2", "C" + Vehicle.uniqeName + "-Y2", "C" + Vehicle.uniqeName + "-X3", "C" + Vehicle.uniqeName + "-Y3", "C" + Vehicle.uniqeName + "-X4", "C" + Vehicle.uniqeName + "-Y4" },
                        new string[] { x1+"", y1+"", x2 + "", y2 + "", x3 + "", y3 + "", x4 + "", y4 + "" }
                        );
                }

            }
            catch (Exception e)
            {
                // A failure stops all further data collection for the session, is written to the
                // trace and is shown to the user.
                _allActors._abortDataCollection = true;
                Trace.WriteLine(string.Format("{0}: " + "Proble while collecting GameData: " + e.ToString(), System.DateTime.Now));
                System.Windows.Forms.MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }
        }

        //ActorBadge 0000018: Difficulty level study feature
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            // Each numeric option missing from properties counts as 0, and each flag counts as 1
            // only when it is present and true; a numeric value that is not a boxed int throws on
            // the cast.
            float spawnFactor = 0f;
            if (properties.ContainsKey("SpawnFactor"))
                spawnFactor = (int)(properties["SpawnFactor"]);

            float levelScaling = 0f;
            if (properties.ContainsKey("LevelScaling"))
                levelScaling = (int)(properties["LevelScaling"]);

            float spawnDelay = 0f;
            if (properties.ContainsKey("SpawnDelay"))
                spawnDelay = (int)(properties["SpawnDelay"]);

            float warningSound = 0f;
            if (properties.ContainsKey("WarningSound") && (bool)properties["WarningSound"])
                warningSound = 1f;

            float backgroundSound = 0f;
            if (properties.ContainsKey("BGSound") && (bool)properties["BGSound"])
                backgroundSound = 1f;

            float carsColliding = 0f;
            if (properties.ContainsKey("CarsColliding")  && (bool)properties["CarsColliding"])
                carsColliding = 1f;


            // Each term is multiplied by a weight from getComparisonParameter, where the second
            // argument is its default. With the defaults, SpawnFactor 5, LevelScaling 25 and
            // SpawnDelay 3 give -46.73 + 151.35 + 1.19 = 105.81.
            spawnFactor *= getComparisonParameter("SPG_SpawnFactor", -9.345863f);
            levelScaling *= getComparisonParameter("SPG_LevelScaling", 6.053883f);
            spawnDelay *= getComparisonParameter("SPG_SpawnDelay", 0.396261f);
            warningSound *= getComparisonParameter("SPG_WarningSound", 0.01f);
            backgroundSound *= getComparisonParameter("SPG_BGSound", 0.01f);
            carsColliding *= getComparisonParameter("SPG_CarsColliding", 0.01f);

            // The result is the plain sum of the weighted terms, with no clamping, so it can be
            // negative.
            return spawnFactor + levelScaling + spawnDelay + warningSound + backgroundSound + carsColliding;

        }
    }
}
