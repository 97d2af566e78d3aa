/*
 * Runs a target game in which filtered input data moves a small player square, and the player must
 * keep it overlapping a spinning target circle for a set hold time to score a point. After each
 * point the target jumps to a random point on one of the activated rings, or first back to the
 * centre when that option is on. load reads the advanced options and builds the sprites. update
 * advances the timers, recomputes the layout fields, keeps the hold time and checks for the end of
 * the game, and draw renders from those same fields. Once time or points end the game, update
 * shows the ending screen for a little over three seconds and then stops. updateAllTargets logs
 * positions and radii, and calcDifficultyFactor weights the option settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using NormeZo;
using NormeZo.MbpDevice;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace NormeZo.Games
{
    class GoToGame : BBGame
    {
        #region FIELDS
        /// <summary>
        /// Its Position is a fraction of the whole drawing area, written straight from the input
        /// data and scaled by the full width and height when drawn.
        /// </summary>
        GameEntity _player;
        /// <summary>
        /// Its Position is a fraction of the centred square _centerSquare, not of the whole area,
        /// so it scales by _smallerSideLength and is offset by the square's corner.
        /// </summary>
        GameEntity _target;
        /// <summary>
        /// Base target size, 10% of the shorter side once update has run; drawing and hit testing
        /// multiply it by _circleSizeMultiplicator.
        /// </summary>
        Size _targetSpriteSize;

        /// <summary>
        /// Shorter side of the drawing area in pixels; load sets 640 until the first update
        /// measures the real size.
        /// </summary>
        int _smallerSideLength;
        /// <summary>
        /// Square of side _smallerSideLength centred in the drawing area; target and floating score
        /// positions are relative to its top-left corner.
        /// </summary>
        Rectangle _centerSquare;

        int _totalScore;
        List<GameEntity> _floatingScores;

        /// <summary>
        /// Sixteen points in fractions of the centre square, grouped as NUMBER_OF_RINGS rings of
        /// VALUES_PER_RING entries: ring r fills indices r*4 to r*4+3 and holds the left, lower,
        /// right and upper points at distance 0.1*(r+1) from the centre (Y grows downward). For
        /// example, index 6 is ring 1, third entry, (0.7, 0.5).
        /// </summary>
        readonly PointF[] _targetPositions = { 
                                       new PointF(0.4f, 0.5f),
                                       new PointF(0.5f, 0.6f),
                                       new PointF(0.6f, 0.5f),
                                       new PointF(0.5f, 0.4f),

                                       new PointF(0.3f, 0.5f),
                                       new PointF(0.5f, 0.7f),
                                       new PointF(0.7f, 0.5f),
                                       new PointF(0.5f, 0.3f),
                                       
                                       new PointF(0.2f, 0.5f),
                                       new PointF(0.5f, 0.8f),
                                       new PointF(0.8f, 0.5f),
                                       new PointF(0.5f, 0.2f),
                                       
                                       new PointF(0.1f, 0.5f),
                                       new PointF(0.5f, 0.9f),
                                       new PointF(0.9f, 0.5f),
                                       new PointF(0.5f, 0.1f),
                                   };

        /// <summary>
        /// Compared with the target position after a point to decide whether the next target is the
        /// centre.
        /// </summary>
        readonly PointF _centerPosition = new PointF(0.5f, 0.5f);
        /// <summary>
        /// Ratio of the drawing area to a 640x480 reference, the smaller of the two axes; draw uses
        /// it to centre the ending screen.
        /// </summary>
        float _smallerSideScaling = 1;
        float _scalingWidth = 1;
        float _scalingHeight = 1;

        /// <summary>
        /// Milliseconds spent showing the ending screen, advanced only while the ending condition
        /// holds.
        /// </summary>
        GameTime _gameEndTimer = new GameTime(0, 0, 0);

        float _timeCollided = -1; //Time when the ball collided with the target (-1 not collided)
        /// <summary>
        /// Overwritten in load by the hold time from the options.
        /// </summary>
        float _targetTimeCollided = 2000; //Time until target is Touched in milliseconds
        const int VALUES_PER_RING = 4;
        const int NUMBER_OF_RINGS = 4;
        /// <summary>
        /// One flag per ring, indexed 0 to NUMBER_OF_RINGS-1; a ring's points are chosen only when
        /// its flag is true.
        /// </summary>
        List<bool> _ringActivated;
        int _ringRolled;
        int _currentTargetIndex; //Index of the current target in _targetPositions
        /// <summary>
        /// Added to the target's Rotation on every update: +3, -3 or 0, depending on the selected
        /// option.
        /// </summary>
        int _rotation;
        int _imageWidth;
        int _imageHeight;
        bool _doGoToCenter;
        GameTime _gameTime;
        /// <summary>
        /// 0.2 times the option's circle size; for example, a size of 5 gives 1.0, so the target
        /// keeps its full 10% of the shorter side.
        /// </summary>
        float _circleSizeMultiplicator;
        bool _pointsFeedbackActivated;
        /// <summary>
        /// Player sprite width, copied in load and update and read by updateAllTargets for the
        /// logged player radius.
        /// </summary>
        float _player_Sprite_Width;
        #endregion

        #region CONSTRUCTOR
        public GoToGame()
        {
            // Name and description come from the localized resources; points feedback stays on
            // until load reads the option.
            Name = Program.Resource.GetString("S_GoToGame_Name", Program.Culture);
            Description = Program.Resource.GetString("S_GoToGame_Description", Program.Culture);
            _pointsFeedbackActivated = true;
        }
        #endregion
        public override string ShortName
        {
            get {
                // Also the prefix of the weight keys used in calcDifficultyFactor.
                return "GTG";
            }
        }

        /// <summary>
        /// Reads every setting from the options on each call, but builds the sprites and picks the
        /// first target only when loadComplete is true. Any exception leaves IsCompletelyLoaded
        /// false.
        /// </summary>
        public override void load(XElement options, bool loadComplete)
        {
            IsCompletelyLoaded = false;

            try
            {
                // The options object is created on the first load only; later loads refill the
                // same instance from the XML.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new GoToAdvancedOptions();
                    (AdvancedOptions as GoToAdvancedOptions).optionsReferDatabaseInformation();
                }

                (AdvancedOptions as GoToAdvancedOptions).fillOptions((AdvancedOptions as GoToAdvancedOptions), options);
                (AdvancedOptions as GoToAdvancedOptions).optionsReferDatabaseInformation();

                // Without a full licence, individual sensitivity is forced off and its controls
                // are disabled, so the checkbox read below yields false.
                if (!Program.License.IsFullLicense)
                {
                    UseIndividualSensitivity = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += new EventHandler(SensitivityChanged);
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(UseIndividualSensitivityChanged);
                UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();
                _pointsFeedbackActivated = (AdvancedOptions as GoToAdvancedOptions).getPointsFeedbackCheck();
                _targetTimeCollided = (AdvancedOptions as GoToAdvancedOptions).TargetTimeCollided;
                _doGoToCenter = (AdvancedOptions as GoToAdvancedOptions)._centerCheckBox.Checked;
                _circleSizeMultiplicator = 0.2f * (AdvancedOptions as GoToAdvancedOptions).CircleSize;
                // Rebuilt from the options on each load; the target choice indexes it by ring
                // number, so it must hold NUMBER_OF_RINGS entries.
                _ringActivated = new List<bool>();
                _ringRolled = -1;
                _ringActivated.AddRange((AdvancedOptions as GoToAdvancedOptions).activatedRings());
                _gameTime = new GameTime();
                _gameEndTimer = new GameTime(0, 0, 0); // each game gets its own ending screen
                _gameTime.changeFormat(false, true, true);

                _imageHeight = 100;
                _imageWidth = 100;
                // Index 0 spins the target at +3 per update and index 1 at -3; index 2 and any
                // other value leave it still.
                switch ((AdvancedOptions as GoToAdvancedOptions)._targetRotation.SelectedIndex){
                    case 0:
                        _rotation = 3;
                        break;

                    case 1:
                        _rotation = -3;
                        break;

                    case 2:
                        _rotation = 0;
                        break;

                    default:
                        _rotation = 0;
                        break;
                }

                Random rand = new Random();


                // Only a complete load replaces the player, target and floating score list, so a
                // partial load keeps the existing entities.
                if (loadComplete)
                {
                    //Player
                    float playerSize = 10 * Properties.Settings.Default.VisualizationScaleFactor;
                    //Default player
                    Bitmap stubBitmap = new Bitmap((int)playerSize, (int)playerSize);
                    Graphics.FromImage(stubBitmap).FillRectangle(Brushes.Red, 0, 0, stubBitmap.Width, stubBitmap.Height);
                    _player = new GameEntity(stubBitmap  );
                    _player_Sprite_Width = _player.Sprite.Width;


                    //Target
                    //Default target
                    stubBitmap = new Bitmap(_imageWidth, _imageHeight);
                    Graphics graphicsStub = Graphics.FromImage(stubBitmap);
                    Pen penStub = new Pen(Color.Blue, 5);
                    graphicsStub.Clear(Color.Transparent);
                    graphicsStub.DrawEllipse(penStub, 10, 10, stubBitmap.Width - 20, stubBitmap.Height - 20);
                    graphicsStub.DrawLine(penStub, 0, stubBitmap.Height / 2, stubBitmap.Width * 0.3f, stubBitmap.Height / 2);
                    graphicsStub.DrawLine(penStub, stubBitmap.Width * 0.7f, stubBitmap.Height / 2, stubBitmap.Width, stubBitmap.Height / 2);
                    graphicsStub.DrawLine(penStub, stubBitmap.Width / 2, 0, stubBitmap.Width / 2, stubBitmap.Height * 0.3f);
                    graphicsStub.DrawLine(penStub, stubBitmap.Width / 2, stubBitmap.Height * 0.7f, stubBitmap.Width / 2,  stubBitmap.Height);
                    _target = new GameEntity(stubBitmap);
                    _target.UseOldRotation = true;

                    // Up to 100 rolls to land on an activated ring. For example, rolling ring 2
                    // gives an index of 8 to 11, a point 0.3 from the centre. If no roll succeeds,
                    // the target keeps its default position.
                    for (int i = 0; i < 100; i++)
                    {
                        _ringRolled = rand.Next(NUMBER_OF_RINGS);
                        if (_ringActivated.ElementAt(_ringRolled))
                        {
                            _currentTargetIndex = rand.Next(VALUES_PER_RING) + (_ringRolled * VALUES_PER_RING);
                            _target.Position = _targetPositions[_currentTargetIndex];
                            break;
                        }
                    }

                    _floatingScores = new List<GameEntity>();
                    // addScore only starts LoadAsync, so finishing the points sound depends on
                    // this completion handler.
                    soundPlayer.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(soundPlayer_LoadCompleted);
                }

                // Placeholder layout for a 640 px square, used until update computes the layout
                // from the real size.
                _smallerSideLength = 640;
                _targetSpriteSize = new Size(_smallerSideLength, _smallerSideLength);
                _centerSquare = new Rectangle(0, 0, _smallerSideLength, _smallerSideLength);

                _totalScore = 0;

                IsCompletelyLoaded = true;
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// Stops first, then clears the entities; the null player makes _inputSource_NewData and
        /// updateAllTargets return early.
        /// </summary>
        public override void unload()
        {
            stop();
            _player = null;
            _target = null;
            _floatingScores = null;
        }

        public override void pause()
        {
            // Only stops data gathering; the game clock moves only when update is called.
            GatherData = false;
        }

        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            if (_player == null) return;
            // Filtered data is taken as the player's fractional position in the whole drawing
            // area, as draw and collision scale it.
            _player.Position = args.FilteredData;
        }

        /// <summary>
        /// Does the game logic once per frame, in this order: ending check, layout, clock and spin,
        /// fading of floating scores, then the hold time and scoring. Any exception is swallowed,
        /// and the rest of that frame's logic is skipped.
        /// </summary>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            try
            {
                // Once the game has ended, only the ending timer advances. When it passes 3000 ms,
                // the final score is stored and the game stops. The sound is stopped on every such
                // frame.
                if (endingCondition())
                {
                    if (_gameEndTimer.MilliSeconds > 3000)
                    {
                        EndingScore = _totalScore;
                        stop();
                    }
                    else
                    {
                        // TimeSpan.Milliseconds is only the 0 to 999 millisecond part of the
                        // interval, not its total length.
                        _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                    }
                    soundPlayer.Stop();
                    return;
                }

                // Example: an 800x600 area gives a side of 600, a 60x60 target base and a centre
                // square at X=100, Y=0.
                _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;
                _targetSpriteSize = new Size((int)(_smallerSideLength * 0.1), (int)(_smallerSideLength * 0.1));

                _centerSquare = new Rectangle(0, 0, _smallerSideLength, _smallerSideLength);
                _centerSquare.X += Math.Abs(size.Width - _smallerSideLength) / 2;
                _centerSquare.Y += Math.Abs(size.Height - _smallerSideLength) / 2;

                // For 800x600 both ratios are 1.25; for 1280x480 the height ratio of 1.0 is the
                // smaller one and is used.
                _scalingHeight = ((float)size.Height / 480);
                _scalingWidth = ((float)size.Width / 640);

                if(_scalingHeight < _scalingWidth) {
                    _smallerSideScaling = _scalingHeight;
                }
                else {
                    _smallerSideScaling = _scalingWidth;
                }
                _gameTime.changeTime(timeSinceLastCall.Milliseconds);
                _player_Sprite_Width = _player.Sprite.Width;
                // The spin is applied per update, so its speed follows the update rate.
                _target.Rotation += _rotation;

                // Each update, a floating score loses 0.02 alpha and rises 0.005 of the square
                // side, so it fades out after about 50 updates.
                for (int i = 0; i < _floatingScores.Count; i++)
                {
                    _floatingScores[i].Alpha -= 0.02f;
                    _floatingScores[i].Position = new PointF(_floatingScores[i].Position.X, _floatingScores[i].Position.Y - 0.005f);

                    if (_floatingScores[i].Alpha < 0)
                    {
                        _floatingScores.RemoveAt(i);
                    }
                }

                // The first overlapping frame starts the hold time at 0, and later frames add
                // their elapsed time. With a 2000 ms hold and 50 ms frames, the point comes on the
                // 41st consecutive overlapping update.
                if (collision(size) == true)
                {
                    if (_timeCollided >= 0)
                    {
                        _timeCollided = _timeCollided + timeSinceLastCall.Milliseconds;
                    }
                    else
                    {
                        _timeCollided = 0;
                    }
                    // When the hold time is reached, a point is scored and the target moves on.
                    // _timeCollided is reset to -1, so holding starts over for the next target.
                    if (_timeCollided >= _targetTimeCollided)
                    {
                        _timeCollided = -1;
                        addScore(1);

                        Random rand = new Random();
                        // With the centre option on, targets alternate: after a ring point the
                        // target goes to the centre, and after the centre it goes to a random ring
                        // point. PointF equality compares X and Y.
                        if (_doGoToCenter == true && _target.Position != _centerPosition)
                        {
                            _target.Position = _centerPosition;
                        }
                        else
                        {
                            // Same 100-roll choice as in load; if no ring is activated, the target
                            // stays where it is.
                            for (int i = 0; i < 100; i++){
                                _ringRolled = rand.Next(NUMBER_OF_RINGS);
                                if (_ringActivated.ElementAt(_ringRolled))
                                {
                                    _currentTargetIndex = rand.Next(VALUES_PER_RING) + (_ringRolled * VALUES_PER_RING);
                                    _target.Position = _targetPositions[_currentTargetIndex];
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Leaving the target resets the hold time completely, so the whole hold must
                    // start over.
                    _timeCollided = -1;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws from the layout fields that update computed, so a frame drawn before the first
        /// update uses the placeholder layout from load. Any exception abandons the rest of the
        /// frame.
        /// </summary>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            try
            {
                // A game that is not running shows only a white background.
                if (!_isRunning)
                {
                    graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                    return;
                }

                Graphics g = graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias; 

                if (endingCondition())
                {
                    // The ending screen is placed at 60% of the width and centred vertically,
                    // using its size times _smallerSideScaling.
                    Bitmap endingSprite = endingScreen(gameWon(), size);
                    g.DrawImage(endingSprite, new Point(size.Width * 6 / 10 - (int)(endingSprite.Width * _smallerSideScaling) / 2, 
                                                        size.Height / 2 - (int)(endingSprite.Height * _smallerSideScaling) / 2));
                    return;
                }

                // deltaYL is twice the height of an "X" in the small font. Each label is drawn
                // with its top at deltaYL minus its own font height, so the time and the points
                // share the bottom edge deltaYL despite their different font sizes.
                float deltaYL = 0;
                float yOffset;
                using (Font stringfont = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    deltaYL = 2 * g.MeasureString("X", stringfont).Height;
                    yOffset = g.MeasureString("X", stringfont).Height;

                    g.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), stringfont, Brushes.Black, new PointF(size.Width * 9 / 12, deltaYL - yOffset));
                }

                using (Font stringfont = new Font("Tahoma", size.Width / 20, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    yOffset = g.MeasureString("X", stringfont).Height;
                    g.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _totalScore.ToString(), stringfont, Brushes.Black, new PointF(0, deltaYL - yOffset));
                }

                // Each diagonal starts 0.2175 of the square in from a corner, 0.2825 of the side
                // from the centre on each axis. That is about 0.2825*1.414 ≈ 0.4 along the
                // diagonal, so the diagonals end on the outermost ring.
                float circlePixelGap = 0.2175f;

                g.DrawLine(Pens.Black, _centerSquare.Left + circlePixelGap * _centerSquare.Width, _centerSquare.Top + circlePixelGap * _centerSquare.Height, _centerSquare.Right - circlePixelGap * _centerSquare.Width, _centerSquare.Bottom - circlePixelGap*_centerSquare.Height);
                g.DrawLine(Pens.Black, _centerSquare.Right - circlePixelGap * _centerSquare.Width, _centerSquare.Top + circlePixelGap * _centerSquare.Height, _centerSquare.Left + circlePixelGap * _centerSquare.Width, _centerSquare.Bottom - circlePixelGap * _centerSquare.Height);             

                // The four circles have radii of 0.4, 0.3, 0.2 and 0.1 of the shorter side, around
                // the centre, matching the rings of _targetPositions. In portrait mode the
                // square's Left is 0, so the end points can use Width*0.9 without it.
                if (size.Width <= size.Height)
                {
                    g.DrawEllipse(Pens.Black, 0.1f * size.Width, 0.1f * size.Width + size.Height / 2 - size.Width / 2, 0.8f * size.Width, 0.8f * size.Width);
                    g.DrawEllipse(Pens.Black, 0.2f * size.Width, 0.2f * size.Width + size.Height / 2 - size.Width / 2, 0.6f * size.Width, 0.6f * size.Width);
                    g.DrawEllipse(Pens.Black, 0.3f * size.Width, 0.3f * size.Width + size.Height / 2 - size.Width / 2, 0.4f * size.Width, 0.4f * size.Width);
                    g.DrawEllipse(Pens.Black, 0.4f * size.Width, 0.4f * size.Width + size.Height / 2 - size.Width / 2, 0.2f * size.Width, 0.2f * size.Width);

                    g.DrawLine(Pens.Black, _centerSquare.Left + _centerSquare.Width * 0.1f, size.Height / 2, _centerSquare.Width * 0.9f, size.Height / 2);
                    g.DrawLine(Pens.Black, size.Width / 2, _centerSquare.Top + _centerSquare.Width * 0.1f, size.Width / 2, _centerSquare.Width * 0.9f + _centerSquare.Top);
                }
                else
                {
                    // Landscape mirror of the branch above: the square's Top is 0 here, so the
                    // vertical axis can end at Height*0.9 without adding Top.
                    g.DrawEllipse(Pens.Black, 0.1f * size.Height + size.Width / 2 - size.Height / 2, 0.1f * size.Height, 0.8f * size.Height, 0.8f * size.Height);
                    g.DrawEllipse(Pens.Black, 0.2f * size.Height + size.Width / 2 - size.Height / 2, 0.2f * size.Height, 0.6f * size.Height, 0.6f * size.Height);
                    g.DrawEllipse(Pens.Black, 0.3f * size.Height + size.Width / 2 - size.Height / 2, 0.3f * size.Height, 0.4f * size.Height, 0.4f * size.Height);
                    g.DrawEllipse(Pens.Black, 0.4f * size.Height + size.Width / 2 - size.Height / 2, 0.4f * size.Height, 0.2f * size.Height, 0.2f * size.Height);

                    g.DrawLine(Pens.Black, size.Width / 2, _centerSquare.Top + _centerSquare.Height * 0.1f, size.Width / 2, _centerSquare.Height * 0.9f);
                    g.DrawLine(Pens.Black, _centerSquare.Left + _centerSquare.Height * 0.1f, size.Height / 2, _centerSquare.Height * 0.9f + _centerSquare.Left, size.Height / 2);
                }

                // Floating scores are placed like the target, relative to the centre square and
                // centred on their sprite.
                foreach (GameEntity score in _floatingScores)
                {
                    using (Bitmap drawn = score.Draw()) g.DrawImageUnscaled(drawn, 
                        (int)(_centerSquare.Left + score.Position.X * _smallerSideLength - score.Sprite.Width / 2f), //x
                        (int)(_centerSquare.Top + score.Position.Y * _smallerSideLength - score.Sprite.Height / 2f));
                }

                // The player is scaled by the full width and height, unlike the target, and
                // centred on its sprite.
                using (Bitmap drawn = _player.Draw()) g.DrawImageUnscaled(drawn, (int)(_player.Position.X * size.Width - _player.Sprite.Width / 2), //x
                                                    (int)(_player.Position.Y * size.Height - _player.Sprite.Height / 2)); //y

                // The target is drawn at its base size times the multiplicator and centred on its
                // point in the square. Its Rotation is set by update.
                using (Bitmap drawn = _target.Draw(new Size((int)(_targetSpriteSize.Width * _circleSizeMultiplicator),
                                                          (int)(_targetSpriteSize.Height * _circleSizeMultiplicator))))
                g.DrawImageUnscaled(drawn,
                                    (int)(_centerSquare.Left + _target.Position.X * _smallerSideLength - (_targetSpriteSize.Width * _circleSizeMultiplicator  / 2f)), //x
                                    (int)(_centerSquare.Top + _target.Position.Y * _smallerSideLength - (_targetSpriteSize.Height * _circleSizeMultiplicator / 2f))); //y

            }                  
            
            catch
            {
            }
        }

        /// <summary>
        /// Treats both entities as circles in window pixels: the target's diameter is its base size
        /// less 20 px, times the multiplicator, and the player's is its sprite width. Example: a
        /// side of 600 and a multiplicator of 1 give tSize 40; with a 10 px player, a hit needs a
        /// distance under (40+10)/2 = 25 px, using integer division.
        /// </summary>
        private bool collision(Size size)
        {
            int tSize = (int)((_targetSpriteSize.Width - 20) * _circleSizeMultiplicator);
            int pSize = _player.Sprite.Width;
            Vector2 p = new Vector2(_player.Position.X * size.Width, _player.Position.Y * size.Height);
            Vector2 t = new Vector2(_centerSquare.Left + _target.Position.X * _smallerSideLength,
                                    _centerSquare.Top + _target.Position.Y * _smallerSideLength);

            if (p.distance(t) < (tSize + pSize) / 2)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds the amount to the score at once and stores it as EndingScore. The "+n" sprite
        /// starts at the target's position and joins the fading list only when points feedback is
        /// on.
        /// </summary>
        private void addScore(int amount)
        {
            if(PlaySounds)
            {
                soundPlayer.Stream = Properties.Resources.getPoints;
                soundPlayer.LoadAsync();
            }
            _totalScore += amount;
            EndingScore = _totalScore;

            Bitmap bitmap = new Bitmap(50, 50);
            // The text is drawn twice at the same origin, large yellow and then smaller green, so
            // the green figure sits over a yellow backing.
            Graphics.FromImage(bitmap).DrawString("+" + amount, new Font("Comic Sans MS", 30), Brushes.Yellow, Point.Empty);
            Graphics.FromImage(bitmap).DrawString("+" + amount, new Font("Comic Sans MS", 24), Brushes.Green, Point.Empty);

            GameEntity score = new GameEntity(bitmap);
            score.Position = _target.Position;

            if (_pointsFeedbackActivated) 
            { 
                _floatingScores.Add(score);
            }
        }
        /// <summary>
        /// With both limits on, running out of time is checked first and means a loss, so reaching
        /// the score on the frame the time expires still loses. With time only, reaching the time
        /// is a win. With points only, reaching the score is a win. With neither, the game is never
        /// won.
        /// </summary>
        private bool gameWon()
        {
            if (TimeActivated && PointsActivated)
            {
                if ((FinalTime.MilliSeconds <= _gameTime.MilliSeconds))
                {
                    return false;
                }
                else if (FinalScore <= _totalScore)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                else {
                    return false;
                }
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _totalScore)
                {
                    return true;
                }
                else{
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The game ends when any active limit is reached: the time, the score, or either one when
        /// both are on. With neither limit active, it never ends by itself.
        /// </summary>
        private bool endingCondition()
        {
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                else if (FinalScore <= _totalScore)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _totalScore)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Once collection has been aborted, every later call returns at once. Positions are logged
        /// as fractions, and radii as fractions of the shorter side.
        /// </summary>
        public override void updateAllTargets(int timeStep)
        {
            if (_allActors._abortDataCollection) return;
            try
            {
                base.updateAllTargets(timeStep);

                if (_player == null)
                {
                    return;
                }

                // Example: a 10 px player on a 600 px side gives 0.0167, logged as a radius of
                // about 0.0083.
                float tmpSize = _player_Sprite_Width / _smallerSideLength ;
                _allActors.addInfo(timeStep, "Player", new string[] { "P-X", "P-Y", "P-Radius" }, new string[] { _player.Position.X + "", _player.Position.Y + "", (tmpSize / 2) + "" });

                // Uses the same diameter as collision, base size less 20 px times the
                // multiplicator, so the logged radius matches the hit test.
                tmpSize = ((_targetSpriteSize.Width - 20) * _circleSizeMultiplicator) / _smallerSideLength;
                _allActors.addInfo(timeStep, "Targe1", new string[] { "T1-X", "T1-Y", "T1-Radius" }, new string[] { _target.Position.X + "", _target.Position.Y + "", (tmpSize / 2) + "" });
            }
            catch (Exception e)
            {
                // Setting the abort flag makes later calls skip collection, so the error is
                // reported only once.
                _allActors._abortDataCollection = true;
                Trace.WriteLine(String.Format("{0}: Proble while collecting GameData: " + e.ToString(), DateTime.Now));
                MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }
        }

        /// <summary>
        /// Linear score: each ring flag and each of the centre and rotation flags counts as 0 or 1,
        /// circle size counts as its raw integer, and each is multiplied by a weight looked up
        /// under a GTG_ key. Missing keys count as 0. A value of an unexpected type makes its cast
        /// throw.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float ring1 = 0;
            if (properties.ContainsKey("Ring1") && (bool)properties["Ring1"])
            {
                ring1 = 1;
            }
            
            float ring2 = 0;
            if (properties.ContainsKey("Ring2") && (bool)properties["Ring2"])
            {
                ring2 = 1;
            }
            float ring3 = 0;
            if (properties.ContainsKey("Ring3") && (bool)properties["Ring3"])
            {
                ring3 = 1;
            }
            float ring4 = 0;
            if (properties.ContainsKey("Ring4") && (bool)properties["Ring4"])
            {
                ring4 = 1;
            }

            float circleSize = 0;
            if (properties.ContainsKey("CircleSize"))
            {
                circleSize = (int)properties["CircleSize"];
            }

            float centerActivated = 0;
            if (properties.ContainsKey("Balance_Center") && (bool)properties["Balance_Center"])
            {
                centerActivated = 1;
            }
            float targetRotation = 0;
            // Any non-zero rotation index counts as 1, whichever direction it stands for.
            if (properties.ContainsKey("TargetRotation") && (int)properties["TargetRotation"] != 0)
            {
                targetRotation = 1;
            }


            ring1 *= getComparisonParameter("GTG_Ring1", 5.56538867950439f);
            ring2 *= getComparisonParameter("GTG_Ring2", 0.931563020008479f);
            ring3 *= getComparisonParameter("GTG_Ring3", 0.955885649337297f);
            ring4 *= getComparisonParameter("GTG_Ring4", -0.0637816637605148f);
            circleSize *= getComparisonParameter("GTG_CircleSize", -0.358732339420885f);
            centerActivated *= getComparisonParameter("GTG_Balance_Center", -2.8298318008888f);
            targetRotation *= getComparisonParameter("GTG_TargetRotation", 0.849592014124031f);

            // If each lookup returns the number passed here, rings 1 and 2 with circle size 5 give
            // 5.5654 + 0.9316 - 1.7937 ≈ 4.703.
            return ring1 + ring2 + ring3 + ring4 + circleSize + centerActivated + targetRotation;
        }
    }
}
