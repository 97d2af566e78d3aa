/*
 * Runs a balance game on a target made of a small center circle and three rings, each ring split
 * into eight 45° sectors. One sector is highlighted, and the player, a red square moved by the
 * input device's filtered position, must stay inside it for a configured dwell time to score a
 * point and get a new sector. load reads the advanced options and picks the first sector, and the
 * input handler only stores the player position. update does the hit test, timing, scoring and
 * sector choice, and draw renders the target and highlight from the state update leaves behind.
 * Positions are unit coordinates of the largest centered square, with (0.5, 0.5) at its middle and
 * radii as fractions of its side. When the time or point limit is reached, update shows the ending
 * screen for three seconds and then stops the game, while updateAllTargets logs the player and
 * active sector per time step.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml.Linq;
using System.Security.Principal;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Text;

namespace NormeZo.Games
{
    internal class SectorsGame : BBGame
    {
        /// <summary>
        /// Side in pixels of the largest square that fits the client area; set to 640 in load and
        /// recomputed from the size on every running update.
        /// </summary>
        private int _smallerSideLength;
        /// <summary>
        /// That square centered in the client area; unit-coordinate positions and radii are mapped
        /// onto it when drawing.
        /// </summary>
        private Rectangle _centerSquare;

        private GameEntity _player;
        /// <summary>
        /// Index 0 is the center circle, and index r*8+s+1 is slot s (0–7) of ring r (0–2), e.g.
        /// ring 1 slot 3 is index 12.
        /// </summary>
        private readonly sector[] _sectors;

        /// <summary>
        /// Copy of the sector that must be hit, kept in step with _activeSectorIndex; until one is
        /// picked it holds default values (both radii 0), which update never counts as a hit and
        /// draw does not highlight.
        /// </summary>
        private sector _activeSector;
        private int _activeSectorIndex;
        /// <summary>
        /// Points scored so far; compared with FinalScore by endingCondition and gameWon.
        /// </summary>
        private int _totalScore;

        /// <summary>
        /// Overlays showing the points just scored, created by addScore at the scoring position;
        /// update fades each by 0.02 alpha and drops it once alpha falls below zero.
        /// </summary>
        private List<GameEntity> _floatingScores;

        /// <summary>
        /// Client size relative to a 640×480 base; the smaller of the two factors,
        /// _smallerSideScaling, scales the ending screen's placement in draw.
        /// </summary>
        private float _scalingHeight = 1.0f;
        private float _scalingWidth = 1.0f;
        private float _smallerSideScaling = 1.0f;

        /// <summary>
        /// When true, the next target becomes the center circle after a number of scored ring
        /// sectors.
        /// </summary>
        private bool _centerCheckActivated;
        /// <summary>
        /// When false, addScore still counts the point but shows no floating overlay.
        /// </summary>
        private bool _pointsFeedbackActivated;

        private const int NUMBER_OF_RINGS = 3;
        private const int NUMBER_OF_SECTORS_PER_RING = 8;

        /// <summary>
        /// Ring index 0–2 last rolled when choosing a sector; -1 after load until the first roll.
        /// </summary>
        private int _ringRolled;
        /// <summary>
        /// Per-ring flags from the options; entry r allows the sectors of ring r, whose radii run
        /// from 0.1·(r+1) to 0.1·(r+2).
        /// </summary>
        private List<bool> _ringActivated;

        /// <summary>
        /// Ring sectors scored since the last center visit in center-check mode; set to -1 on a
        /// jump to the center so that scoring the center brings it back to 0.
        /// </summary>
        private int _sectorCounter;
        /// <summary>
        /// Selected index of the ring-jump option: 0 means a random count from
        /// _randomMaxSectorValue, any other value is the fixed number of ring sectors between
        /// center visits.
        /// </summary>
        private int _jumpToCenterValue;
        /// <summary>
        /// Random count of 1–5 ring sectors before the next center jump, used only when
        /// _jumpToCenterValue is 0 and rolled again on each jump.
        /// </summary>
        private int _randomMaxSectorValue;

        /// <summary>
        /// Running game time, advanced by update until an ending condition holds; compared with
        /// FinalTime.
        /// </summary>
        private GameTime _gameTime;
        /// <summary>
        /// Time spent on the ending screen; update stops the game once it passes 3000 ms.
        /// </summary>
        private GameTime _gameEndTimer = new GameTime(0, 0, 0);

        /// <summary>
        /// Milliseconds the player has been inside the active sector; -1 means outside, and the
        /// first frame inside sets it to 0 instead of adding that frame's time.
        /// </summary>
        private float _timeCollided = -1.0f;
        /// <summary>
        /// Dwell time needed to score; load replaces it with the option value.
        /// </summary>
        private float _targetTimeCollided = 2000.0f;

        //list of allPlayerPositions in last update-block
        private List<PointF> _playerLastPositions;

        /// <summary>
        /// Player polar coordinates about the square's center from the last update: radius in side
        /// units, and angle in radians clockwise from the right as on screen.
        /// </summary>
        private double playerR;
        private double playerPhi;

        //Width of player-image
        private float _player_Sprite_Width;

        //old input-size
        private Size oldSize;

        public override string ShortName
        {
            get { return "SG"; }
        }

        public SectorsGame()
        {
            this.Name = Program.Resource.GetString("S_SectorsGame_Name", Program.Culture);
            this.Description = Program.Resource.GetString("S_SectorsGame_Description", Program.Culture);

            // Three rings of eight sectors plus the center circle at index 0.
            _sectors = new sector[3 * 8 + 1];
            _centerCheckActivated = false;
            _pointsFeedbackActivated = true;

            //feed _sectors
            double startAngleTemp = 0.0, sweepAngleTemp = Math.PI / 4.0;
            float innerRingTemp = 0.1f, outerRingTemp = 0.2f;

            //circle in center
            sector tempSector;
            // Center target: a full circle starting at radius 0; load rescales its outer radius by
            // the circle-size option.
            tempSector.innerRad = 0;
            tempSector.outerRad = 0.025f;
            tempSector.startAngle = 0;
            tempSector.sweepAngle = 2.0 * Math.PI;
            _sectors[0] = tempSector;

            //rest
            for (int i = 1; i < _sectors.Length; i++)
            {
                tempSector.innerRad = innerRingTemp;
                tempSector.outerRad = outerRingTemp;
                tempSector.startAngle = startAngleTemp;
                tempSector.sweepAngle = sweepAngleTemp;

                _sectors[i] = tempSector;
                startAngleTemp += sweepAngleTemp;
                // After eight steps of π/4 the angle reaches 2π; wrapping to 0 and widening both
                // radii by 0.1 starts the next ring, giving 0.1–0.2 for indices 1–8, 0.2–0.3 for
                // 9–16 and 0.3–0.4 for 17–24.
                if (startAngleTemp >= 2.0 * Math.PI)
                {
                    startAngleTemp = 0.0;
                    innerRingTemp += 0.1f;
                    outerRingTemp += 0.1f;
                }
            }
        }

        public override void load(XElement options, bool loadComplete)
        {
            // Stays false unless every step below succeeds; any exception leaves the game marked
            // as not loaded.
            this.IsCompletelyLoaded = false;
            try
            {
                //check if options are set
                if (this.AdvancedOptions == null)
                {
                    // On first load the options object is created and referred to the database
                    // before being filled from the XML.
                    this.AdvancedOptions = new SectorsAdvancedOptions();
                    ((this.AdvancedOptions as SectorsAdvancedOptions)).optionsReferDatabaseInformation();
                }
                ((this.AdvancedOptions as SectorsAdvancedOptions)).fillOptions(
                                                                                (this.AdvancedOptions as SectorsAdvancedOptions),
                                                                                options);

                ((this.AdvancedOptions as SectorsAdvancedOptions)).optionsReferDatabaseInformation();
                //Check if license is full -> full = true, else false
                if (!Program.License.IsFullLicense)
                {
                    // Without a full license, individual sensitivity is forced off and its
                    // controls disabled, so the checkbox state read back below is false.
                    this.UseIndividualSensitivity = false;
                    (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (this.AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }


                (this.AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += SensitivityChanged;
                (this.AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += UseIndividualSensitivityChanged;


                this.UseIndividualSensitivity = ((this.AdvancedOptions as GameMetaAdvancedOptions))._cbUseIndividualSensitivity.Checked;

                this.Sensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                _targetTimeCollided = (this.AdvancedOptions as SectorsAdvancedOptions).TargetTimeCollided;

                _playerLastPositions = new List<PointF>();
                _ringActivated = new List<bool>();

                // Reset on each load so the sector choice below starts fresh.
                _ringRolled = -1;
                _ringActivated.AddRange((this.AdvancedOptions as SectorsAdvancedOptions).activatedRings());
                _centerCheckActivated = (this.AdvancedOptions as SectorsAdvancedOptions).getCenterCheck();
                _pointsFeedbackActivated = (this.AdvancedOptions as SectorsAdvancedOptions).getPointsFeedbackCheck();
                // Center radius is 0.025 side units times the chosen circle size, e.g. size 2
                // gives 0.05.
                _sectors[0].outerRad = 0.025f * (this.AdvancedOptions as SectorsAdvancedOptions).getCircleSize();

                Random _random = new Random();
                // Next(5)+1 gives 1 to 5 ring sectors before the first random center jump.
                _randomMaxSectorValue = _random.Next(5) + 1;

                //Parameter for jumpToCenter
                _jumpToCenterValue = (this.AdvancedOptions as SectorsAdvancedOptions)._ringJumpCounter.SelectedIndex;

                _gameTime = new GameTime();
                _gameEndTimer = new GameTime(0, 0, 0); // each game gets its own ending screen
                _gameTime.changeFormat(false, true, true);

                // Starting square until the first running update measures the real client size;
                // updateAllTargets divides by this side.
                _smallerSideLength = 640;
                _centerSquare = new Rectangle(0, 0, _smallerSideLength, _smallerSideLength);

                Random sectorPositionRnd = new Random();
                // Up to 100 rolls for an activated ring, then a random slot in it: ring 1 with
                // Next(8)=3 gives index 3+1+8=12. If no ring is activated, _activeSector keeps its
                // previous value.
                for (int i = 0; i < 100; i++)
                {
                    _ringRolled = sectorPositionRnd.Next(3);
                    if (_ringActivated.ElementAt(_ringRolled))
                    {
                        _activeSectorIndex = sectorPositionRnd.Next(8) + 1 + (_ringRolled * 8);
                        _activeSector = _sectors[_activeSectorIndex];
                        break;
                    }
                }

                _floatingScores = new List<GameEntity>();
                _totalScore = 0;

                // addScore loads the point sound asynchronously; this handler is notified when
                // that load finishes.
                this.soundPlayer.LoadCompleted += this.soundPlayer_LoadCompleted;

                this.IsCompletelyLoaded = true;
                
            }
            catch
            {
                this.IsCompletelyLoaded = false;
            }
        }

        public override void unload()
        {
            // With the player gone, input is ignored until update builds a new player entity.
            _player = null;
        }

        public override void start()
        {
            base.start();
        }

        public override void pause()
        {
            // Only stops data gathering; nothing here halts update or draw.
            this.GatherData = false;   
        }

        public override void _inputSource_NewData(object sender, MbpDevice.NewDataEventArgs args)
        {
            if (_player == null)
                return;

            // Stores the filtered device position as is; update and draw read it as unit
            // coordinates of the center square.
            _player.Position = args.FilteredData;
        }

        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            // Builds the player sprite on the first call and again whenever the client size
            // changes, so its pixel size follows VisualizationScaleFactor; an existing entity is
            // passed to the new one's constructor.
            if (_player == null || size.Height != oldSize.Height || size.Width != oldSize.Width)
            {
                // Side is 10 pixels times the scale factor, e.g. a factor of 2.0 gives a 20×20 red
                // square.
                float playerSpriteSide = 10.0f * global::NormeZo.Properties.Settings.Default.VisualizationScaleFactor;
                Bitmap playerSprite = new Bitmap((int)playerSpriteSide, (int) playerSpriteSide);
                Graphics.FromImage(playerSprite).FillRectangle(Brushes.Red, 0, 0, playerSprite.Width, playerSprite.Height);

                if (_player != null)
                {
                    _player = new GameEntity(playerSprite, _player);
                }
                else
                {
                    _player = new GameEntity(playerSprite);
                }
                oldSize = size;
                // Cached for updateAllTargets, which turns it into a radius in side units.
                _player_Sprite_Width = _player.Sprite.Width;
            }


            // Once a limit is reached, game time freezes and the ending timer runs until it passes
            // 3000 ms; then the final score is stored and the game stops. Sound is stopped on
            // every such frame.
            if (endingCondition()) {
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    this.EndingScore = _totalScore;
                    this.stop();
                }
                else
                {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }

                soundPlayer.Stop();
                return;
            }
            _gameTime.changeTime(timeSinceLastCall.Milliseconds);

            // Largest centered square: for 800×600 the side is 600 and the square starts at (100,
            // 0).
            _smallerSideLength = (size.Width <= size.Height) ? size.Width : size.Height;
            _centerSquare = new Rectangle(0, 0, _smallerSideLength, _smallerSideLength);
            _centerSquare.X += Math.Abs(size.Width - _smallerSideLength) / 2;
            _centerSquare.Y += Math.Abs(size.Height - _smallerSideLength) / 2;
            _scalingHeight = (float)size.Height / 480.0f;
            _scalingWidth = (float)size.Width / 640.0f;
            if (_scalingHeight < _scalingWidth)
                _smallerSideScaling = _scalingHeight;
            else _smallerSideScaling = _scalingWidth;

            //Calculate new alpha-value for floatingScores
            for (int i = 0; i < _floatingScores.Count; i++)
            {
                _floatingScores[i].Alpha -= 0.02f;
                //Delete lights that aren't visible anymore
                if (_floatingScores[i].Alpha < 0.0f)
                {
                    _floatingScores.RemoveAt(i);
                }
            }

            if (_player != null)
            {
                //calculate in-circle-coordinates
                float xP = _player.Position.X - 0.5f;
                float yP = (_player.Position.Y - 0.5f) * -1.0f;
                playerR = Math.Sqrt(Math.Pow(xP, 2.0) + Math.Pow(yP, 2.0));
                // Angle measured clockwise from the right, matching the GDI+ arcs in draw: for yP
                // ≥ 0 it is 2π minus the usual counter-clockwise angle, and for yP < 0 the two
                // subtractions leave acos(xP/r). The example above gives acos(0.9487) ≈ 0.32 rad,
                // inside sector 1 (0 to π/4, radius 0.1–0.2).
                playerPhi = 2.0 * Math.PI - ((yP >= 0.0f) ? Math.Acos(xP / playerR) : 2.0 * Math.PI - Math.Acos(xP / playerR));

                //if player is inside activated sector-section -> add point and calculate new sector
                if (_activeSector.innerRad < playerR && _activeSector.outerRad > playerR  &&
                    _activeSector.startAngle < playerPhi &&
                    _activeSector.startAngle + _activeSector.sweepAngle > playerPhi)
                {
                    if (_timeCollided < 0.0f)
                        _timeCollided = 0.0f;
                    else _timeCollided += timeSinceLastCall.Milliseconds;

                    //long enough inside wanted sector
                    if (_timeCollided >= _targetTimeCollided)
                    {
                        addScore(1);
                        Random ringRandomizer = new Random();
                        // Without center check, pick a new ring sector: up to 100 rolls for an
                        // activated ring, then roll the slot again until the index differs from
                        // the previous one. With no ring activated, the sector stays unchanged.
                        if (!_centerCheckActivated)
                        {
                            for (int i = 0; i < 100; i++)
                            {
                                _ringRolled = ringRandomizer.Next(3);
                                if (_ringActivated.ElementAt(_ringRolled))
                                {
                                    int tempActiveSector = _activeSectorIndex;
                                    while (tempActiveSector == _activeSectorIndex)
                                    {
                                        _activeSectorIndex = ringRandomizer.Next(8) + 1 + (_ringRolled * 8);
                                    }
                                    _activeSector = _sectors[_activeSectorIndex];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Trace with a fixed jump value of 2: scores take the counter to 1,
                            // then 2, which selects the center and sets -1; scoring the center
                            // gives 0, then two more ring sectors come before the next center.
                            _sectorCounter += 1;

                            // Random mode: jump to the center after _randomMaxSectorValue ring
                            // sectors and roll a new count of 1–5.
                            if ((_jumpToCenterValue == 0) && (_sectorCounter >= _randomMaxSectorValue))
                            {
                                Random counterRandomizer = new Random();
                                _randomMaxSectorValue = counterRandomizer.Next(5) + 1;
                                _sectorCounter = -1;
                                _activeSectorIndex = 0;
                                _activeSector = _sectors[0];
                            }

                            else if ((_jumpToCenterValue != 0) && (_sectorCounter >= _jumpToCenterValue))
                            {
                                _sectorCounter = -1;
                                _activeSectorIndex = 0;
                                _activeSector = _sectors[0];
                            }
                            else
                            {
                                // Center not yet due: choose a ring sector the same way as in the
                                // branch without center check.
                                for (int i = 0; i < 100; i++)
                                {
                                    _ringRolled = ringRandomizer.Next(3);
                                    if (_ringActivated.ElementAt(_ringRolled))
                                    {
                                        int tempActiveSector = _activeSectorIndex;
                                        while (tempActiveSector == _activeSectorIndex)
                                        {
                                            _activeSectorIndex = ringRandomizer.Next(8) + 1 + (_ringRolled * 8);
                                        }
                                        _activeSector = _sectors[_activeSectorIndex];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Leaving the sector discards any dwell time gathered so far.
                    _timeCollided = -1.0f;
                }
            }
        }

        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            // Before start or after stop, only a white background is drawn.
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }

            Graphics gra = graphics;
            gra.SmoothingMode = SmoothingMode.HighQuality;

            //Draw score on top of screen if game is NOT over
            //Draw the winning or losing picture and begin countdown otherwise

            if (endingCondition()) {
                //Pass size because last image is drawn modified and on fullscreen
                Bitmap endScreen = endingScreen(gameWon(), size);
                // Ending screen is centered at 60 % of the width and half the height, with its
                // offsets scaled by _smallerSideScaling.
                gra.DrawImage(endScreen, new Point(size.Width*6/10 - (int)(endScreen.Width * this._smallerSideScaling) / 2, size.Height / 2 - (int)(endScreen.Height * this._smallerSideScaling) / 2));
                return;
            }

            float heightString = 0.0f;

            using (Font f = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                // Time text uses a font of width/30 pixels; heightString is twice the height of an
                // "X" in that font, and each text is placed so its bottom lies near that height.
                heightString = 2.0f * gra.MeasureString("X", f).Height;
                float heightString2 = gra.MeasureString("X", f).Height;
                gra.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), f, Brushes.Black, new PointF(size.Width * 9 / 12, heightString - heightString2));
            }


            using (Font f = new Font("Tahoma", size.Width / 20, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                float heightString2 = gra.MeasureString("X", f).Height;
                gra.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _totalScore.ToString(), f, Brushes.Black, new PointF(0.0f, heightString - heightString2));
            }

            // Diagonals run from 0.2175 to 0.7825 of the square; their ends lie 0.2825·√2 ≈ 0.3995
            // side units from the center, on the outer ring.
            float distFac = 0.2175f;
            //crossPoints for inner circle
            gra.DrawLine(Pens.Black, _centerSquare.Left + (distFac) * _centerSquare.Width,
                              _centerSquare.Top + (distFac) * _centerSquare.Height,
                              _centerSquare.Right - (distFac) * _centerSquare.Width,
                              _centerSquare.Bottom - (distFac) * _centerSquare.Height);

            gra.DrawLine(Pens.Black, _centerSquare.Right - (distFac) * _centerSquare.Width,
                              _centerSquare.Top + (distFac) * _centerSquare.Height,
                              _centerSquare.Left + (distFac) * _centerSquare.Width,
                              _centerSquare.Bottom - (distFac) * _centerSquare.Height);


            //circles

            if (size.Width <= size.Height)
            {
                // Ring outlines of radius 0.4, 0.3, 0.2 and 0.1 side units, matching the sector
                // radii; the added offset centers them along the longer side of the client area.
                gra.DrawEllipse(Pens.Black, 0.100f * size.Width, 0.100f * size.Width + size.Height / 2 - size.Width / 2, 0.8f * size.Width, 0.8f * size.Width);
                gra.DrawEllipse(Pens.Black, 0.200f * size.Width, 0.200f * size.Width + size.Height / 2 - size.Width / 2, 0.6f * size.Width, 0.6f * size.Width);
                gra.DrawEllipse(Pens.Black, 0.300f * size.Width, 0.300f * size.Width + size.Height / 2 - size.Width / 2, 0.4f * size.Width, 0.4f * size.Width);
                gra.DrawEllipse(Pens.Black, 0.400f * size.Width, 0.400f * size.Width + size.Height / 2 - size.Width / 2, 0.2f * size.Width, 0.2f * size.Width);

                //cross for circle
                gra.DrawLine(Pens.Black, _centerSquare.Left + _centerSquare.Width * 0.100f, size.Height / 2, _centerSquare.Width * 0.900f, size.Height / 2);
                gra.DrawLine(Pens.Black, size.Width / 2, _centerSquare.Top + _centerSquare.Width * 0.1f, size.Width / 2, _centerSquare.Width * 0.9f + _centerSquare.Top);
            }
            else
            {
                gra.DrawEllipse(Pens.Black, 0.100f * size.Height + size.Width / 2 - size.Height / 2, 0.100f * size.Height, 0.8f * size.Height, 0.8f * size.Height);
                gra.DrawEllipse(Pens.Black, 0.200f * size.Height + size.Width / 2 - size.Height / 2, 0.200f * size.Height, 0.6f * size.Height, 0.6f * size.Height);
                gra.DrawEllipse(Pens.Black, 0.300f * size.Height + size.Width / 2 - size.Height / 2, 0.300f * size.Height, 0.4f * size.Height, 0.4f * size.Height);
                gra.DrawEllipse(Pens.Black, 0.400f * size.Height + size.Width / 2 - size.Height / 2, 0.400f * size.Height, 0.2f * size.Height, 0.2f * size.Height);

                //cross for circle
                gra.DrawLine(Pens.Black, size.Width / 2, _centerSquare.Top + _centerSquare.Height * 0.1f, size.Width / 2, _centerSquare.Height * 0.9f);
                gra.DrawLine(Pens.Black, _centerSquare.Left + _centerSquare.Height * 0.1f, size.Height / 2, _centerSquare.Height * 0.9f + _centerSquare.Left, size.Height / 2);
            }

            // Skips the highlight for a default-valued sector, whose radii are both 0.
            if (_activeSector.innerRad < _activeSector.outerRad)
            {
                Rectangle outerBorder = _centerSquare;
                GraphicsPath gp = new GraphicsPath();
                //calculate graphics for picture
                int widthHeight = (int)(_centerSquare.Width / 2 - (_activeSector.outerRad * _centerSquare.Width));
                outerBorder.X += widthHeight;
                outerBorder.Y += widthHeight;
                outerBorder.Width = (int)(_activeSector.outerRad * _centerSquare.Width * 2.0f);
                outerBorder.Height = (int)(_activeSector.outerRad * _centerSquare.Height * 2.0f);


                // Radians converted to degrees; GDI+ angles run clockwise from the right, like
                // playerPhi.
                gp.AddArc(outerBorder, (float)(_activeSector.startAngle * 180.0 / Math.PI), (float)(_activeSector.sweepAngle * 180.0 / Math.PI));

                if (_activeSector.innerRad > 0.0f)
                {
                    // Inner box is inset further by the radius difference, e.g. 0.1 on a 480 side
                    // adds 48 pixels and gives a 96-pixel box. Its arc is added in reverse so the
                    // figure outlines the ring wedge.
                    outerBorder.X += (int)(_centerSquare.Width * (_activeSector.outerRad - _activeSector.innerRad));
                    outerBorder.Y += (int)(_centerSquare.Height * (_activeSector.outerRad - _activeSector.innerRad));
                    outerBorder.Width = (int)(_activeSector.innerRad * _centerSquare.Width * 2.0f);
                    outerBorder.Height = (int)(_activeSector.innerRad * _centerSquare.Height * 2.0f);
                    gp.AddArc(outerBorder, (float)((_activeSector.startAngle + _activeSector.sweepAngle) * 180.0 / Math.PI), (float)(-_activeSector.sweepAngle * 180.0 / Math.PI));
                }
                else
                {
                    // Center circle: a zero-length line at the center joins the full arc to the
                    // middle before the figure is closed.
                    gp.AddLine(new Point(_centerSquare.Left + _centerSquare.Width / 2, _centerSquare.Top + _centerSquare.Height / 2), new Point(_centerSquare.Left + _centerSquare.Width / 2, _centerSquare.Top + _centerSquare.Height / 2));
                }
                gp.CloseFigure();
                gra.FillPath(Brushes.LightBlue, gp);

                //Make sure we're not in the center circle. That is a circle, not a pie slice
                if (_activeSectorIndex == 0 || _activeSector.Equals(_sectors[0]))
                {
                    gra.DrawEllipse(new Pen(Color.Blue, 7.0f), outerBorder);
                }
                else
                {
                    gra.DrawPath(new Pen(Color.Blue, 7.0f), gp);
                }
            }

            //Draw any outstanding scores
            foreach (GameEntity light in _floatingScores)
            {
                // Floating scores are placed using _smallerSideLength and the player using the
                // square's width and height, which equal the same side.
                using (Bitmap drawn = light.Draw()) gra.DrawImageUnscaled(drawn, (int)(_centerSquare.Left + light.Position.X * _smallerSideLength - light.Sprite.Width / 2.0f), (int)(_centerSquare.Top + light.Position.Y * _smallerSideLength - light.Sprite.Height / 2.0f));
            }
            
            // Refreshes the width cached for updateAllTargets.
            _player_Sprite_Width = _player.Sprite.Width;
            using (Bitmap drawn = _player.Draw()) gra.DrawImageUnscaled(drawn, (int)(_centerSquare.Left + _player.Position.X * _centerSquare.Width - _player.Sprite.Width / 2.0f), (int)(_centerSquare.Top + _player.Position.Y * _centerSquare.Height - _player.Sprite.Height / 2.0f));
        }

        //add new lighting effect to _floatingScores and play sound
        private void addScore(int amount)
        {
            //play sound
            if (this.PlaySounds)
            {
                // Loading finishes asynchronously and raises the LoadCompleted handler subscribed
                // in load.
                this.soundPlayer.Stream = global::NormeZo.Properties.Resources.getPoints;
                this.soundPlayer.LoadAsync();
            }
            //paint effect with amount of scoreing
            _totalScore += amount;
            // Also set on every point, not only when update stops the game.
            this.EndingScore = _totalScore;
            // The text is drawn twice on a 50×50 overlay, larger in yellow and then smaller in
            // green on top, and the overlay starts at the player's position.
            Bitmap score_overlay = new Bitmap(50, 50);
            Graphics.FromImage(score_overlay).DrawString("+" + amount.ToString(), new Font("Comic Sans MS", 30), Brushes.Yellow, Point.Empty);
            Graphics.FromImage(score_overlay).DrawString("+" + amount.ToString(), new Font("Comic Sans MS", 24), Brushes.Green, Point.Empty);
            GameEntity new_score = new GameEntity(score_overlay);
            new_score.Position = _player.Position;
            if(_pointsFeedbackActivated)
                _floatingScores.Add(new_score);
        }

        private bool gameWon()
        {
            // With both limits, running out of time is a loss and reaching FinalScore before that
            // is a win. With only a time limit, lasting until FinalTime is a win, and with only a
            // point limit, reaching FinalScore is a win. With no limit it returns false.
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return false;
                }
                if (FinalScore <= _totalScore)
                {
                    return true;
                }
                return false;
            }
            else if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                return false;
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _totalScore)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private bool endingCondition()
        {
            // True once any active limit is reached; with neither limit active, this never ends
            // the game.
            if (TimeActivated && PointsActivated) {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                if (FinalScore <= _totalScore)
                {
                    return true;
                }
                return false;
            }
            else if (TimeActivated) {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                return false;
            }
            else if (PointsActivated) {
                if (FinalScore <= _totalScore)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public override void updateAllTargets(int timeStep)
        {
            // A previous failure sets this flag and stops all further logging.
            if (this._allActors._abortDataCollection) return;

            try
            {
                base.updateAllTargets(timeStep); //Update Timestamps in here. Needed later for drawing dots

                if (_player == null)
                    return;

                //Scaling for player - position so that size of player is considered
                //also take into consideration, that no rounding errors occur
                float scalingFactorPlayer = _player_Sprite_Width / _smallerSideLength;

                this._allActors.addInfo(timeStep, "Player", new string[] { "P-X", "P-Y", "P-Radius" }, new string[] { _player.Position.X + "", _player.Position.Y + "", (scalingFactorPlayer / 2.0f) + "" }); //Add targets-information. Simple, right?
                this._allActors.addInfo(timeStep, "Sector", new string[] { "innerEdge", "outerEdge", "startAngle", "sweepAngle" }, new string[] { _activeSector.innerRad + "", _activeSector.outerRad + "" , _activeSector.startAngle + "", _activeSector.sweepAngle + "" });
            }
            catch (Exception e)
            {
                // A failure disables collection for the rest of the run and is reported both in
                // the trace and in a message box.
                this._allActors._abortDataCollection = true;
                Trace.WriteLine(string.Format("{0}: Proble while collecting GameData: " + e.ToString(), DateTime.Now));
                MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }
        }

        public override double calcDifficultyFactor(Dictionary<String, Object> properties)
        {
            // Weighted sum of the ring and center options: each flag that is present and true
            // counts 1, a missing key counts 0, and CenterCircleSize counts its integer value,
            // each times a comparison parameter. With the fallback weights, inner and outer rings
            // on and circle size 2 give 6.06252 + 0.2884675 − 2·0.8901305 ≈ 4.5707.
            float innerRing, middleRing, outerRing, balanceCenter, circleSize;
            if (properties.ContainsKey("innerRing") && (bool)properties["innerRing"])
            {
                innerRing = 1;
            }
            else
            {
                innerRing = 0;
            }
            if (properties.ContainsKey("middleRing") && (bool)properties["middleRing"])
            {
                middleRing = 1;
            }
            else
            {
                middleRing = 0;
            }
            if (properties.ContainsKey("outerRing") && (bool)properties["outerRing"])
            {
                outerRing = 1;
            }
            else
            {
                outerRing = 0;
            }
            if (properties.ContainsKey("BalanceCenter") && (bool)properties["BalanceCenter"])
            {
                balanceCenter = 1;
            }
            else
            {
                balanceCenter = 0;
            }
            if (properties.ContainsKey("CenterCircleSize"))
            {
                circleSize = (int)properties["CenterCircleSize"];
            }
            else
            {
                circleSize = 0;
            }
            innerRing *= getComparisonParameter("SG_innerRing", 6.06252f);
            middleRing *= getComparisonParameter("SG_middleRing", -2.622268f);
            outerRing *= getComparisonParameter("SG_outerRing", 0.2884675f);
            balanceCenter *= getComparisonParameter("SG_BalanceCenter", -0.05f);
            circleSize *= getComparisonParameter("SG_CenterCircleSize", -0.8901305f);
            return innerRing + middleRing + outerRing + balanceCenter + circleSize;
        }

        /// <summary>
        /// One target region in polar coordinates about the square's center: angles in radians
        /// clockwise from the right, radii in side units. A point is inside when both of its
        /// coordinates lie strictly between the bounds.
        /// </summary>
        private struct sector
        {
            //start_angle - beginning of section
            //sweep_angle - sweeping of sweep section
            public double startAngle, sweepAngle;
            //inner and outer border
            public float innerRad, outerRad;
        }
    }
}
