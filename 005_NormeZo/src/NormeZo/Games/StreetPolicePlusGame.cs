/*
 * Runs a traffic game in which the player's position comes straight from the input device, and the
 * player releases parked vehicles by touching them. load reads the options, builds the sprites and
 * resets every timer, so it has to run before update, draw or updateAllTargets. update then moves
 * time forward, handles spawning, releasing, vehicles leaving and vehicle-on-vehicle hits, and
 * chooses the looping sound. draw renders the result. All positions are fractions of the drawing
 * surface in 0..1 and are multiplied by the current Size to get pixels. updateAllTargets logs each
 * time step into _allActors, and calcDifficultyFactor turns option values into a weighted sum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NormeZo.Properties;
using System.Xml.Linq;
using System.Diagnostics;


namespace NormeZo.Games {
    /// <summary>
    /// Game state is rebuilt by load, advanced by update and rendered by draw. A single soundPlayer
    /// inherited from the base class is shared by the street, warning and release sounds, so
    /// starting one of them replaces whichever stream is loaded.
    /// </summary>
    class StreetPolicePlusGame : MBP_Addon1Game {
        /// <summary>
        /// Same text as the prefix of the comparison-parameter keys used in calcDifficultyFactor.
        /// </summary>
        public override string ShortName {
            get { return "SPPG"; }
        }

        /// <summary>
        /// Speed given to vehicles released from the upper-left and upper-right points. The other
        /// two points use the literal 0.01f with a negative sign, so all four released directions
        /// have the same magnitude.
        /// </summary>
        private const float MOVESPEED = 0.01f;

        /// <summary>
        /// Its Position is overwritten by every input event, and unload sets it to null, which
        /// makes the input handler and updateAllTargets return early.
        /// </summary>
        private GameEntity _player;

        /// <summary>
        /// Vehicles in spawn order. One leaves the list when its position goes outside the unit
        /// square, which scores a point, or when it collides with another vehicle while
        /// _carsCanCollide is set.
        /// </summary>
        private LinkedList<GameEntity> _vehicels;
        /// <summary>
        /// Drawn centred and enlarged by _levelScaling, so a larger level option shows a smaller
        /// section of the street image.
        /// </summary>
        private GameEntity _gameBG;

        private int _smallerSideLength;
        private float _scalingWidth = 1f;
        private float _scalingHeight = 1f;
        /// <summary>
        /// Smaller of width/640 and height/480, recomputed every update and used only to offset the
        /// ending image in draw.
        /// </summary>
        private float _smallerSideScaling = 1f;
        /// <summary>
        /// Set in load to 1 + option/50; for example, option 25 gives 1.5.
        /// </summary>
        private float _levelScaling;

        /// <summary>
        /// Milliseconds accumulated toward the next spawn attempt; unitSpawner subtracts
        /// _unitSpawnDelay each time it fires, so any remainder carries over.
        /// </summary>
        private int _timeSpawnSaver;
        private int _unitSpawnDelay;

        private int _playerScore;

        private GameTime _gameTime;
        private GameTime _gameEndTimer;
        private GameTime _streetTime;
        private GameTime _borderTime;

        /// <summary>
        /// Per-spawn-point cooldowns. A value of 0 means the point is free. collisionCheck raises
        /// the value to 1 when it releases a vehicle from that point, and update then adds the
        /// elapsed milliseconds until the value reaches _spawnDelay and drops back to 0.
        /// </summary>
        private int _upperLeftSpawnDelay;
        private int _upperRightSpawnDelay;
        private int _lowerLeftSpawnDelay;
        private int _lowerRightSpawnDelay;
        private int _spawnDelay;

        /// <summary>
        /// Each spawn point lies in its own quadrant around the centre (0.5, 0.5). collisionCheck
        /// relies on this to work out which point a stationary vehicle belongs to.
        /// </summary>
        private readonly System.Drawing.PointF UPPER_LEFT_POSITION = new System.Drawing.PointF(0.1f, 0.55f);
        private readonly System.Drawing.PointF UPPER_RIGHT_POSITION = new System.Drawing.PointF(0.4f, 0.1f);
        private readonly System.Drawing.PointF LOWER_LEFT_POSITION = new System.Drawing.PointF(0.55f, 0.8f);
        private readonly System.Drawing.PointF LOWER_RIGHT_POSITION = new System.Drawing.PointF(0.8f, 0.4f);

        /// <summary>
        /// The *On flags come from the options. The *Playing flags record which loop, if any, the
        /// shared soundPlayer is currently running, so each loop is started only once.
        /// </summary>
        private bool _warnSoundOn;
        private bool _warnSoundPlaying;
        private bool _bgSoundOn;
        private bool _bgSoundPlaying;

        private bool _carsCanCollide;

        /// <summary>
        /// Milliseconds during which street and border sound switching is held off after a release,
        /// giving the sendCar sound time to play. It is set to 500 and counted down in update.
        /// </summary>
        private int pointGettingSoundTimer;

        /// <summary>
        /// Last surface size passed to update, kept because updateAllTargets receives no size. It
        /// stays empty until update has run at least once.
        /// </summary>
        private System.Drawing.Size sizeTrack;

        public StreetPolicePlusGame() {
            Name = Resource.S_StreetPolicePlusGame_Name;
            Description = Resource.S_StreetPolicePlusGame_Description;
        }

        /// <summary>
        /// Every state field is reset here. Any exception inside the try block leaves
        /// IsCompletelyLoaded false instead of propagating.
        /// </summary>
        public override void load(XElement options, bool loadComplete) {
            IsCompletelyLoaded = false;
            try {
                // The options object is created only on the first load; later loads refill the
                // same instance from the XML.
                if (AdvancedOptions == null) {
                    AdvancedOptions = new StreetPolicePlusAdvancedOptions();
                    ((StreetPolicePlusAdvancedOptions)AdvancedOptions).optionsReferDatabaseInformation();
                }
                ((StreetPolicePlusAdvancedOptions)AdvancedOptions).fillOptions((StreetPolicePlusAdvancedOptions)AdvancedOptions, options);
                ((StreetPolicePlusAdvancedOptions)AdvancedOptions).optionsReferDatabaseInformation();
                // Without a full license, individual sensitivity is forced off and its controls
                // are disabled before the value is read back below, so the forced value is the one
                // applied.
                if (!Program.License.IsFullLicense) {
                    UseIndividualSensitivity = false;
                    ((StreetPolicePlusAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    ((StreetPolicePlusAdvancedOptions)AdvancedOptions)._tbSensitivity.Enabled = false;
                    ((StreetPolicePlusAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                ((StreetPolicePlusAdvancedOptions)AdvancedOptions).SensitivityChanged += SensitivityChanged;
                ((StreetPolicePlusAdvancedOptions)AdvancedOptions).UseIndividualSensitivityChanged += UseIndividualSensitivityChanged;
                // Read after the event hookups and the license block, so the game starts with the
                // value the dialog now shows.
                UseIndividualSensitivity = ((StreetPolicePlusAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = ((StreetPolicePlusAdvancedOptions)AdvancedOptions).getSensitivityValue();

                // Converts the option from seconds to milliseconds; for example, 3 becomes 3000.
                _spawnDelay = (int)((StreetPolicePlusAdvancedOptions)AdvancedOptions).spawnDelay.Value * 1000;
                _warnSoundOn = ((StreetPolicePlusAdvancedOptions)AdvancedOptions).warningSound.Checked;
                _bgSoundOn = ((StreetPolicePlusAdvancedOptions)AdvancedOptions)._backgroundSound.Checked;
                _carsCanCollide = ((StreetPolicePlusAdvancedOptions)AdvancedOptions).carsColliding.Checked;

                // The player sprite is rescaled to 52x63 pixels. isOnStreet uses one eighth of
                // these sizes, and collisionCheck uses the full sizes.
                Bitmap img = new Bitmap(NormeZo.Properties.Resources.Polizist2, new Size(52, 63));
                _player = new GameEntity(img);

                img = new Bitmap(NormeZo.Properties.Resources.Strasse1);
                _gameBG = new GameEntity(img);

                // The option is truncated to an int before the division; for example, 30 gives 1 +
                // 0.6 = 1.6.
                _levelScaling = 1f + (int)((StreetPolicePlusAdvancedOptions)AdvancedOptions)._levelScaleOption.Value / 50f;

                _playerScore = 0;

                _gameTime = new GameTime(0, 0, 0);
                _gameTime.changeFormat(false, true, true);
                _streetTime = new GameTime(0, 0, 0);
                _streetTime.changeFormat(false, true, true);
                _borderTime = new GameTime(0, 0, 0);
                _borderTime.changeFormat(false, true, true);
                _gameEndTimer = new GameTime(0, 0, 0);

                // The base-class properties point to the same GameTime objects, so later
                // changeTime calls also show up through them.
                TimeOnField = _streetTime;
                TimeOffField = _borderTime;

                _lowerLeftSpawnDelay = 0;
                _lowerRightSpawnDelay = 0;
                _upperLeftSpawnDelay = 0;
                _upperRightSpawnDelay = 0;

                _vehicels = new LinkedList<GameEntity>();

                // Integer division; for example, a factor of 2 gives 2500 ms between spawn
                // attempts. A factor of 0 would throw here, and the catch block would then leave
                // the game unloaded.
                _unitSpawnDelay = 5000 / (int)((StreetPolicePlusAdvancedOptions)AdvancedOptions)._spawnFactor.Value;
                _timeSpawnSaver = 0;

                _player.getCollisionBox(_player.Sprite, _player.Rotation, _player.Position);

                _warnSoundPlaying = false;
                _bgSoundPlaying = false;

                pointGettingSoundTimer = 0;

                // collisionCheck loads the sendCar stream with LoadAsync, and its completion is
                // reported to soundPlayer_LoadCompleted.
                soundPlayer.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(soundPlayer_LoadCompleted);

                IsCompletelyLoaded = true;
            } catch {
                IsCompletelyLoaded = false;
            }
        }

        public override void unload() {
            _player = null;
        }

        public override void pause() {
        }

        /// <summary>
        /// FilteredData is taken as the player's normalised position without any scaling or
        /// clamping.
        /// </summary>
        public override void _inputSource_NewData(object sender, MbpDevice.NewDataEventArgs args) {
            if (_player == null) {
                return;
            }
            _player.Position = args.FilteredData;
        }

        private void addScore(int value) {
            _playerScore += value;
        }

        /// <summary>
        /// Elapsed time throughout is TimeSpan.Milliseconds, the 0–999 component, so a 1.2 s gap
        /// between calls counts as 200 ms.
        /// </summary>
        public override void update(Size size, TimeSpan timeSinceLastCall) {
            sizeTrack = size;
            // Once the ending condition holds, the world freezes. The ending timer must pass 3000
            // ms before stop is called, and the sound is stopped on every frame until then.
            if (endingCondition()) {
                if (_gameEndTimer.MilliSeconds > 3000) {
                    EndingScore = _playerScore;
                    this.stop();
                } else {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                soundPlayer.Stop();
                return;
            }

            // Recomputed every frame so that draw uses scaling that matches the latest window
            // size.
            calculateSmallerSide(size);
            this.EndingScore = _playerScore;

            _gameTime.changeTime(timeSinceLastCall.Milliseconds);
            this.TotalTime = _gameTime;

            if (pointGettingSoundTimer > 0) {
                pointGettingSoundTimer -= timeSinceLastCall.Milliseconds;
                if (pointGettingSoundTimer <= 0) {
                    pointGettingSoundTimer = 0;
                }
            }

            // Time is credited to the street or the border. The looping sound is switched only
            // after the release cooldown is over; the other loop is stopped first, because both
            // share one player.
            if (isOnStreet(size)) {
                _streetTime.changeTime(timeSinceLastCall.Milliseconds);
                this.TimeOnField = _streetTime;
                if (PlaySounds && pointGettingSoundTimer == 0) {
                    if (_warnSoundPlaying) {
                        soundPlayer.Stop();
                        _warnSoundPlaying = false;
                    }                    
                    if (_bgSoundOn && !_bgSoundPlaying) {
                        soundPlayer.Stream = NormeZo.Properties.Resources.backgroundStreet;
                        soundPlayer.PlayLooping();
                        _bgSoundPlaying = true;
                    }
                }                
            } else {
                _borderTime.changeTime(timeSinceLastCall.Milliseconds);
                this.TimeOffField = _borderTime;
                if (PlaySounds && pointGettingSoundTimer == 0) {
                    if (_bgSoundPlaying) {
                        soundPlayer.Stop();
                        _bgSoundPlaying = false;
                    }
                    if (_warnSoundOn && !_warnSoundPlaying) {
                        soundPlayer.Stream = NormeZo.Properties.Resources.warningOffStreet;
                        soundPlayer.PlayLooping();
                        _warnSoundPlaying = true;
                    }
                }
            }

            // Cooldown counters advance only while they are non-zero. For example, with
            // _spawnDelay 3000, a point released at value 1 becomes usable again after about 3 s
            // of accumulated frames.
            if (_lowerLeftSpawnDelay != 0) {
                _lowerLeftSpawnDelay += timeSinceLastCall.Milliseconds;
                if (_lowerLeftSpawnDelay >= _spawnDelay) {
                    _lowerLeftSpawnDelay = 0;
                }
            }
            if (_lowerRightSpawnDelay != 0) {
                _lowerRightSpawnDelay += timeSinceLastCall.Milliseconds;
                if (_lowerRightSpawnDelay >= _spawnDelay) {
                    _lowerRightSpawnDelay = 0;
                }
            }

            if (_upperLeftSpawnDelay != 0) {
                _upperLeftSpawnDelay += timeSinceLastCall.Milliseconds;
                if (_upperLeftSpawnDelay >= _spawnDelay) {
                    _upperLeftSpawnDelay = 0;
                }
            }
            if (_upperRightSpawnDelay != 0) {
                _upperRightSpawnDelay += timeSinceLastCall.Milliseconds;
                if (_upperRightSpawnDelay >= _spawnDelay) {
                    _upperRightSpawnDelay = 0;
                }
            }

            // Spawning runs before the vehicle loop, so a vehicle added this frame is checked and
            // moved in the same frame.
            unitSpawner(timeSinceLastCall, size);

            // z counts the vehicles removed during this pass and shrinks the loop bound. After a
            // removal, vehicle-- makes the same index be visited again, because it now holds the
            // next vehicle.
            for (int z = 0, vehicle = 0; vehicle < (_vehicels.Count - z); vehicle++) {
                // A release replaces the soundPlayer stream with sendCar. Clearing both *Playing
                // flags lets the street or warning loop start again once pointGettingSoundTimer is
                // back to 0.
                if (collisionCheck(_vehicels.ElementAt(vehicle), size)) {
                    _bgSoundPlaying = false;
                    _warnSoundPlaying = false;
                    pointGettingSoundTimer = 500;
                }
                _vehicels.ElementAt(vehicle).Update(timeSinceLastCall);

                // A vehicle whose top-left position leaves the unit square is removed and scores
                // one point.
                if (_vehicels.ElementAt(vehicle).Position.X > 1 || _vehicels.ElementAt(vehicle).Position.X < 0 || _vehicels.ElementAt(vehicle).Position.Y < 0 || _vehicels.ElementAt(vehicle).Position.Y > 1) {
                    _vehicels.Remove(_vehicels.ElementAt(vehicle));
                    addScore(1);
                    vehicle--;
                    z++;                    
                } else {
                    // Each vehicle is tested only against the vehicles after it. When a pair hits,
                    // both are removed with no score, and z grows by 2.
                    if (_carsCanCollide) {
                        for (int car = (vehicle + 1); car < (_vehicels.Count - z); car++) {
                            if (carCollisionCheck(_vehicels.ElementAt(vehicle), _vehicels.ElementAt(car), size)) {
                                _vehicels.Remove(_vehicels.ElementAt(car));
                                _vehicels.Remove(_vehicels.ElementAt(vehicle));
                                z += 2;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The street is a vertical band from 33% to 67% of the width together with a horizontal
        /// band from 33% to 67% of the height. For example, at 640x480 the bands are x 211..428 and
        /// y 158..321. The player is tested as a 6x7 rectangle (52/8, 63/8) at its pixel position.
        /// </summary>
        public bool isOnStreet(Size size) {
            GameQuadrilateral street1 = new GameQuadrilateral(
                new Point((int)(0.33f * size.Width), 0),
                new Point((int)(0.33f * size.Width), size.Height),
                new Point((int)(0.67f * size.Width), 0),
                new Point((int)(0.67f * size.Width), size.Height)
                );

            GameQuadrilateral street2 = new GameQuadrilateral(
                new Point(0, (int)(0.33f * size.Height)),
                new Point(size.Width, (int)(0.33f * size.Height)),
                new Point(0, (int)(0.67f * size.Height)),
                new Point(size.Width, (int)(0.67f * size.Height))
                );

            Rectangle player = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height), _player.Sprite.Width / 8, _player.Sprite.Height / 8);
            _player.SaveSpriteValues();

            if (street1.contains(player) || street2.contains(player)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when this call releases a stationary vehicle. The vehicle's quadrant
        /// relative to the centre chooses its direction and which cooldown to start. A car sprite
        /// of 48x108 gives a 48-wide, 108-tall unitRect and a 108x48 unitRectRot, with the sides
        /// swapped for vehicles drawn turned sideways.
        /// </summary>
        public bool collisionCheck(GameEntity unit, Size size) {
            _player.getCollisionBox(_player.Sprite, _player.Rotation, new PointF(_player.Position.X * size.Width, _player.Position.Y * size.Height));

            Rectangle player = new Rectangle((int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height), Convert.ToInt32(_player.Sprite.Width), Convert.ToInt32(_player.Sprite.Height));
            Rectangle unitRect = new Rectangle((int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height), unit.Sprite.Width, unit.Sprite.Height);
            Rectangle unitRectRot = new Rectangle((int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height), unit.Sprite.Height, unit.Sprite.Width);

            if (unitRect.IntersectsWith(player) || unitRectRot.IntersectsWith(player)) {
                // Vehicles that move horizontally (upper-left moves +X, lower-right moves -X) are
                // tested with the swapped rectangle.
                if (unitRectRot.IntersectsWith(player)) {
                    if (unit.Position.X - 0.5f < 0) {
                        if (unit.Position.Y - 0.5f > 0) {
                            // An exact (0,0) comparison limits releases to vehicles that have not
                            // moved yet, so touching a moving vehicle does nothing.
                            if (unit.Direction.Equals(new System.Drawing.PointF(0, 0))) {
                                unit.Direction = new System.Drawing.PointF(MOVESPEED, 0);
                                // Raising the cooldown from 0 to 1 marks the upper-left point as
                                // busy; update then advances the value each frame.
                                _upperLeftSpawnDelay++;
                                if (PlaySounds) {
                                    soundPlayer.Stream = NormeZo.Properties.Resources.sendCar;
                                    soundPlayer.LoadAsync();
                                }
                                return true;
                            }
                        }
                    }
                    if (unit.Position.X - 0.5f > 0) {
                        if (unit.Position.Y - 0.5f < 0) {
                            if (unit.Direction.Equals(new System.Drawing.PointF(0, 0))) {
                                unit.Direction = new System.Drawing.PointF(-0.01f, 0);
                                _lowerRightSpawnDelay++;
                                if (PlaySounds) {
                                    soundPlayer.Stream = NormeZo.Properties.Resources.sendCar;
                                    soundPlayer.LoadAsync();
                                }
                                return true;
                            }
                        }
                    }
                }
                // Vehicles that move vertically (upper-right moves +Y, lower-left moves -Y) are
                // tested with the unswapped rectangle.
                if (unitRect.IntersectsWith(player)) {
                    if (unit.Position.X - 0.5f < 0) {
                        if (unit.Position.Y - 0.5f < 0) {
                            if (unit.Direction.Equals(new System.Drawing.PointF(0, 0))) {
                                unit.Direction = new System.Drawing.PointF(0, MOVESPEED);
                                _upperRightSpawnDelay++;
                                if (PlaySounds) {
                                    soundPlayer.Stream = NormeZo.Properties.Resources.sendCar;
                                    soundPlayer.LoadAsync();
                                }
                                return true;
                            }
                        }
                    }
                    if (unit.Position.X - 0.5f > 0) {
                        if (unit.Position.Y - 0.5f > 0) {
                            if (unit.Direction.Equals(new System.Drawing.PointF(0, 0))) {
                                unit.Direction = new System.Drawing.PointF(0, -0.01f);
                                _lowerLeftSpawnDelay++;
                                if (PlaySounds) {
                                    soundPlayer.Stream = NormeZo.Properties.Resources.sendCar;
                                    soundPlayer.LoadAsync();
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// After any overlap between the two rectangle pairs, the moving vehicle's orientation
        /// decides which overlap counts. A vehicle with direction (0,0) never reports a hit as the
        /// first argument. unit2 is ignored while its X equals a vertical-lane spawn X (for a
        /// vertical mover) or its Y equals a horizontal-lane spawn Y (for a horizontal mover),
        /// using exact float equality.
        /// </summary>
        public bool carCollisionCheck(GameEntity unit, GameEntity unit2, Size size) {
            Rectangle unit1Rect = new Rectangle((int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height), unit.Sprite.Width, unit.Sprite.Height);
            Rectangle unit1RectRot = new Rectangle((int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height), unit.Sprite.Height, unit.Sprite.Width);
            unit.SaveSpriteValues();
            Rectangle unit2Rect = new Rectangle((int)(unit2.Position.X * size.Width), (int)(unit2.Position.Y * size.Height), unit2.Sprite.Width, unit2.Sprite.Height);
            Rectangle unit2RectRot = new Rectangle((int)(unit2.Position.X * size.Width), (int)(unit2.Position.Y * size.Height), unit2.Sprite.Height, unit2.Sprite.Width);

            if (unit1Rect.IntersectsWith(unit2Rect) || unit1Rect.IntersectsWith(unit2RectRot) || unit1RectRot.IntersectsWith(unit2Rect) || unit1RectRot.IntersectsWith(unit2RectRot)) {
                if (unit.Direction.Y != 0) {
                    if (!unit2.Position.X.Equals(UPPER_RIGHT_POSITION.X) && !unit2.Position.X.Equals(LOWER_LEFT_POSITION.X) && unit1Rect.IntersectsWith(unit2RectRot)) {
                        return true;
                    }
                } else if (unit.Direction.X != 0 && !unit2.Position.Y.Equals(LOWER_RIGHT_POSITION.Y) && !unit2.Position.Y.Equals(UPPER_LEFT_POSITION.Y) && unit1RectRot.IntersectsWith(unit2Rect)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Before the game runs, only a white surface is drawn. After the ending condition holds,
        /// only the ending image is drawn, offset from 60% of the width and half the height by half
        /// its size scaled by _smallerSideScaling.
        /// </summary>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall) {
            if(_isRunning == false) {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }
            if (endingCondition()) {
                Bitmap endingImage = endingScreen(gameWon(), size);
                graphics.DrawImage(
                    endingImage,
                    new Point(
                        (int)(size.Width * 6 / 10) - (int)(endingImage.Width * _smallerSideScaling) / 2,
                        (int)(size.Height / 2) - (int)(endingImage.Height * _smallerSideScaling) / 2
                    )
                );
                return;
            }

            // The background is 1.5 × _levelScaling times the surface size and is centred on it.
            // For example, at width 640 and scaling 1, x = -480 + 320 = -160 with width 960,
            // covering -160..800.
            graphics.DrawImage(
                _gameBG.Sprite,
                new Rectangle(
                    (int)(-size.Width * _levelScaling * 3 / 4) + (int)(size.Width * 0.5),
                    (int)(-size.Height * _levelScaling * 3 / 4) + (int)(size.Height * 0.5),
                    (int)(size.Width * _levelScaling * 6 / 4),
                    (int)(size.Height * _levelScaling * 6.0 / 4.0)
                    )
                );

            float br = 0;

            // The font size uses integer division of the width; for example, 640/30 gives 21 px.
            // br is two line heights, so the time text sits one line below the top at three
            // quarters of the width.
            using (Font arial = new Font("Tahoma", (float)(size.Width / 30), FontStyle.Bold, GraphicsUnit.Pixel)) {
                br = 2 * graphics.MeasureString("X", arial).Height;
                float br2 = graphics.MeasureString("X", arial).Height;

                graphics.DrawString(
                    Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(),
                    arial,
                    Brushes.Black,
                    new PointF(
                        (int)(size.Width * 9 / 12),
                        (br - br2)
                    )
                );
            }
            // The larger score font (width/20) is placed at br minus its own height, so it shares
            // the layout baseline with the time text.
            using (Font arial = new Font("Tahoma", (float)(size.Width / 20), FontStyle.Bold, GraphicsUnit.Pixel)) {
                float br2 = graphics.MeasureString("X", arial).Height;
                graphics.DrawString(
                    Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _playerScore.ToString(),
                    arial,
                    Brushes.Black,
                    new PointF(
                        0,
                        (br - br2)
                    )
                );
            }
        
            // Vehicles and player are drawn at their top-left pixel positions without scaling, and
            // each bitmap returned by Draw is disposed after it is drawn.
            foreach (var unit in _vehicels) {
                using (Bitmap drawn = unit.Draw()) graphics.DrawImageUnscaled(drawn, (int)(unit.Position.X * size.Width), (int)(unit.Position.Y * size.Height));
            }

            using (Bitmap drawn = _player.Draw()) graphics.DrawImageUnscaled(drawn, (int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height));
        }

        /// <summary>
        /// For example, at 800x480 the width scale is 1.25 and the height scale is 1.0, so
        /// _smallerSideScaling becomes 1.0.
        /// </summary>
        private void calculateSmallerSide(Size size) {
            _smallerSideLength = (size.Width <= size.Height) ? size.Width : size.Height;

            _scalingHeight = (float)size.Height / (480f);
            _scalingWidth = (float)size.Width / (640f);

            if (_scalingHeight < _scalingWidth) {
                _smallerSideScaling = _scalingHeight;
            } else {
                _smallerSideScaling = _scalingWidth;
            }
        }

        /// <summary>
        /// When both limits are active, whichever is reached first ends the game. Because the
        /// comparisons use &lt;=, reaching a limit exactly counts as the end.
        /// </summary>
        private bool endingCondition() {
            if (this.TimeActivated && this.PointsActivated) {
                if (this.FinalTime.MilliSeconds <= _gameTime.MilliSeconds) {
                    return true;
                }
                if (this.FinalScore <= _playerScore) {
                    return true;
                }
                return false;
            }
            if (this.TimeActivated) {
                if (this.FinalTime.MilliSeconds <= _gameTime.MilliSeconds) {
                    return true;
                }
                return false;
            }
            if (this.PointsActivated) {
                if (this.FinalScore <= _playerScore) {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Because this always returns true, draw always passes true to endingScreen.
        /// </summary>
        private bool gameWon() {
            return true;
        }

        /// <summary>
        /// At most one vehicle is added per call. For example, with a delay of 2500 and 2600
        /// accumulated, one spawn attempt runs and 100 ms carries over. Nothing spawns while all
        /// four points are in cooldown.
        /// </summary>
        private void unitSpawner(TimeSpan elapsedTime, Size size) {
            _timeSpawnSaver += elapsedTime.Milliseconds;
            if (_timeSpawnSaver >= _unitSpawnDelay) {
                _timeSpawnSaver  -= _unitSpawnDelay;
                if (_lowerLeftSpawnDelay == 0 || _lowerRightSpawnDelay == 0 || _upperLeftSpawnDelay == 0 || _upperRightSpawnDelay == 0) {
                    Random ran = new Random();

                    System.Drawing.PointF startPosition = new System.Drawing.PointF(0, 0);
                    System.Drawing.PointF startDirection = new System.Drawing.PointF(0, 0);

                    Bitmap img;

                    // ran.Next(6) returns 0..5, which selects one of the six 48x108 car sprites.
                    int random = ran.Next(6);
                    switch (random) {
                        case 0:
                            img = new Bitmap(NormeZo.Properties.Resources.Auto1, new Size(48, 108));
                            break;
                        case 1:
                            img = new Bitmap(NormeZo.Properties.Resources.Auto2, new Size(48, 108));
                            break;
                        case 2:
                            img = new Bitmap(NormeZo.Properties.Resources.Auto3, new Size(48, 108));
                            break;
                        case 3:
                            img = new Bitmap(NormeZo.Properties.Resources.Auto4, new Size(48, 108));
                            break;
                        case 4:
                            img = new Bitmap(NormeZo.Properties.Resources.Auto5, new Size(48, 108));
                            break;
                        case 5:
                            img = new Bitmap(NormeZo.Properties.Resources.Auto6, new Size(48, 108));
                            break;
                        case 6:
                            img = new Bitmap(NormeZo.Properties.Resources.LKW1, new Size(52, 176));
                            break;
                        case 7:
                            img = new Bitmap(NormeZo.Properties.Resources.LKW2, new Size(52, 176));
                            break;
                        default:
                            img = new Bitmap(10, 10);
                            break;
                    }
                    _vehicels.AddLast(new GameEntity(img));

                    // The id is taken before the placement check below, so a vehicle that is then
                    // discarded still uses up a counter value.
                    _vehicels.Last.Value.uniqeName = "" + dirtIDCounter;
                    dirtIDCounter++;

                    bool isPlaced = false;
                    // The loop keeps drawing random points until a free one is found. It always
                    // ends, because the guard above guarantees at least one cooldown is 0, and
                    // continue simply restarts the draw.
                    while (isPlaced == false) {
                        switch (ran.Next(4)) {
                            case 0:
                                if (_upperLeftSpawnDelay == 0) {
                                    startPosition = new System.Drawing.PointF(UPPER_LEFT_POSITION.X, UPPER_LEFT_POSITION.Y);
                                    _vehicels.Last.Value.Rotation = 90;
                                } else {
                                    continue;
                                }
                                break;
                            case 1:
                                if (_upperRightSpawnDelay == 0) {
                                    startPosition = new System.Drawing.PointF(UPPER_RIGHT_POSITION.X, UPPER_RIGHT_POSITION.Y);
                                    _vehicels.Last.Value.Rotation = 180;
                                } else {
                                    continue;
                                }
                                break;
                            case 2:
                                if (_lowerLeftSpawnDelay == 0) {
                                    startPosition = new System.Drawing.PointF(LOWER_LEFT_POSITION.X, LOWER_LEFT_POSITION.Y);
                                } else {
                                    continue;
                                }
                                break;
                            case 3:
                                if (_lowerRightSpawnDelay == 0) {
                                    startPosition = new System.Drawing.PointF(LOWER_RIGHT_POSITION.X, LOWER_RIGHT_POSITION.Y);
                                    _vehicels.Last.Value.Rotation = 270;
                                } else {
                                    continue;
                                }
                                break;
                        }
                        isPlaced = true;
                    }

                    _vehicels.ElementAt(_vehicels.Count - 1).Position = startPosition;
                    _vehicels.ElementAt(_vehicels.Count - 1).Direction = startDirection;
                    // If an earlier vehicle sits at exactly the chosen spawn position (usually one
                    // still waiting there), the new vehicle is dropped, so parked vehicles never
                    // stack.
                    for (int z = 0; z < (_vehicels.Count - 1); z++) {
                        if (_vehicels.Last.Value.Position.Equals(_vehicels.ElementAt(z).Position)) {
                            _vehicels.RemoveLast();
                            return;
                        }
                    }

                    // The collision box is computed from the spawn position converted to pixels
                    // using the current surface size.
                    _vehicels.Last.Value.getCollisionBox(_vehicels.Last.Value.Sprite, _vehicels.Last.Value.Rotation, new PointF(_vehicels.Last.Value.Position.X * size.Width, _vehicels.Last.Value.Position.Y * size.Height));                    
                }

            }
        }

        /// <summary>
        /// Source of each vehicle's uniqeName, which becomes part of the per-vehicle keys in
        /// updateAllTargets. It is reset to 0 at time step 0.
        /// </summary>
        private int dirtIDCounter;

        /// <summary>
        /// Logs the player rectangle and both street bands in normalised units, and each vehicle's
        /// two rectangles in pixels, under keys built from fixed names and uniqeName. An exception
        /// outside the inner try blocks sets _abortDataCollection, and every later call then
        /// returns immediately.
        /// </summary>
        public override void updateAllTargets(int timeStep) {
            if (this._allActors._abortDataCollection) {
                return;
            }
            try {
                base.updateAllTargets(timeStep);
                if (_player == null) {
                    return;
                }
                if (timeStep == 0) {
                    dirtIDCounter = 0;
                }

                RectangleF p;
                PointF[] streetA;
                PointF[] streetB;
                try {
                    // Integer divisions such as 0/Height give 0 and Height/Height gives 1, so the
                    // band corners come out as (0.33,0),(0.33,1),(0.67,0),(0.67,1). If update has
                    // not run yet, sizeTrack is empty and the integer division throws, which skips
                    // this step without aborting collection.
                    p = new RectangleF((float)_player.Position.X, (float)_player.Position.Y, (float)(_player._Sprite_Width / this.sizeTrack.Width), (float)(_player._Sprite_Height / this.sizeTrack.Height));
                    streetA = new PointF[]{
                        new PointF((float)(0.33f * sizeTrack.Width) / (float)sizeTrack.Width, (float)(0 / sizeTrack.Height)),
                        new PointF((float)(0.33f * sizeTrack.Width) / (float)sizeTrack.Width, (float)(sizeTrack.Height / sizeTrack.Height)),
                        new PointF((float)(0.67f * sizeTrack.Width) / (float)sizeTrack.Width, (float)(0 / sizeTrack.Height)),
                        new PointF((float)(0.67f * sizeTrack.Width) / (float)sizeTrack.Width, (float)(sizeTrack.Height / sizeTrack.Height))
                    };
                    streetB = new PointF[]{
                        new PointF((float)(0 / sizeTrack.Width), (float)(0.33f * sizeTrack.Height) / (float)sizeTrack.Height),
                        new PointF((float)(sizeTrack.Width / sizeTrack.Width), (float)(0.33f * sizeTrack.Height) / (float)sizeTrack.Height),
                        new PointF((float)(0 / sizeTrack.Width), (float)(0.67f * sizeTrack.Height) / (float)sizeTrack.Height),
                        new PointF((float)(sizeTrack.Width / sizeTrack.Width), (float)(0.67f * sizeTrack.Height) / (float)sizeTrack.Height)
                    };
                } catch (Exception) {
                    return;
                }
                _allActors.addInfo(timeStep, "Player",
                    new[] { "P-X", "P-Y", "P-W", "P-H" },
                    new[] { "" + p.X, "" + p.Y, "" + p.Width, "" + p.Height });

                _allActors.addInfo(timeStep, "StreetA",
                    new[] { "StreetA-P1-X", "StreetA-P1-Y", "StreetA-P2-X", "StreetA-P2-Y", "StreetA-P3-X", "StreetA-P3-Y", "StreetA-P4-X", "StreetA-P4-Y" },
                    new[] { "" + streetA[0].X, "" + streetA[0].Y, "" + streetA[1].X, "" + streetA[1].Y, "" + streetA[2].X, "" + streetA[2].Y, "" + streetA[3].X, "" + streetA[3].Y });

                _allActors.addInfo(timeStep, "StreetB",
                    new[] { "StreetB-P1-X", "StreetB-P1-Y", "StreetB-P2-X", "StreetB-P2-Y", "StreetB-P3-X", "StreetB-P3-Y", "StreetB-P4-X", "StreetB-P4-Y" },
                    new[] { "" + streetB[0].X, "" + streetB[0].Y, "" + streetB[1].X, "" + streetB[1].Y, "" + streetB[2].X, "" + streetB[2].Y, "" + streetB[3].X, "" + streetB[3].Y });

                // A failure on one vehicle ends the whole call, so the vehicles after it are not
                // logged for this step.
                foreach (var car in _vehicels) {
                    try {
                        RectangleF c1 = new RectangleF(
                            (float)(car.Position.X * sizeTrack.Width),
                            (float)(car.Position.Y * sizeTrack.Height),
                            (float)car._Sprite_Width, (float)car._Sprite_Height);
                        RectangleF c2 = new RectangleF(
                            (float)(car.Position.X * sizeTrack.Width),
                            (float)(car.Position.Y * sizeTrack.Height),
                            (float)car._Sprite_Height, (float)car._Sprite_Width);

                        _allActors.addInfo(timeStep, "Car" + car.uniqeName,
                            new[] { "Car" + car.uniqeName + "-X1", "Car" + car.uniqeName + "-Y1", "Car" + car.uniqeName + "-W1", "Car" + car.uniqeName + "-H1", "Car" + car.uniqeName + "-X2", "Car" + car.uniqeName + "-Y2", "Car" + car.uniqeName + "-W2", "Car" + car.uniqeName + "-H2" },
                            new[] { "" + c1.X, "" + c1.Y, "" + c1.Width, "" + c1.Height, "" + c2.X, "" + c2.Y, "" + c2.Width, "" + c2.Height });
                    } catch (Exception) {
                        return;
                    }
                }
            } catch (Exception exc) {
                // Collection is switched off before the trace entry and the message box, so the
                // error is reported only once.
                this._allActors._abortDataCollection = true;
                Trace.WriteLine(string.Format(DateTime.Now + ": Proble while collecting GameData: " + exc.ToString()));
                System.Windows.Forms.MessageBox.Show("Problem while collecting GameData: " + exc.ToString());
            }
        }

        /// <summary>
        /// Each option present in the dictionary is multiplied by its comparison weight, and the
        /// weighted values are summed. Missing keys and false flags contribute 0. The three numeric
        /// entries are unboxed as int, so any other boxed type throws. For example, SpawnFactor 2
        /// alone with the default weight gives 2 × -13.791524 = -27.583048.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties) {
            float SpawnFactor = 0;
            float LevelScaling = 0;
            float SpawnDelay = 0;
            float WarningSound = 0;
            float BGSound = 0;
            float CarsColliding = 0;

            if (properties.ContainsKey("SpawnFactor")) {
                SpawnFactor = (int)properties["SpawnFactor"];
            }
            if (properties.ContainsKey("LevelScaling")) {
                LevelScaling = (int)properties["LevelScaling"];
            }
            if (properties.ContainsKey("SpawnDelay")) {
                SpawnDelay = (int)properties["SpawnDelay"];
            }
            if (properties.ContainsKey("WarningSound") && (bool)properties["WarningSound"]) {
                WarningSound = 1;
            }
            if (properties.ContainsKey("BGSound") && (bool)properties["BGSound"]) {
                BGSound = 1;
            }
            if (properties.ContainsKey("CarsColliding") && (bool)properties["CarsColliding"]) {
                CarsColliding = 1;
            }
            SpawnFactor *= getComparisonParameter("SPPG_SpawnFactor", -13.791524F);
            LevelScaling *= getComparisonParameter("SPPG_LevelScaling", 8.956504F);
            SpawnDelay *= getComparisonParameter("SPPG_SpawnDelay", 0.001f);
            WarningSound *= getComparisonParameter("SPPG_WarningSound", 0.01f);
            BGSound *= getComparisonParameter("SPPG_BGSound", 0.01f);
            CarsColliding *= getComparisonParameter("SPPG_CarsColliding", 0.01f);


            return SpawnFactor + LevelScaling + SpawnDelay + WarningSound + BGSound + CarsColliding;
        }
    }
}
