/*
 * A ring-tracking game: a target travels along one of four concentric rings while the player's
 * filtered input moves a red square, and points accrue while the two overlap. load must run first,
 * because it reads the advanced options, builds both sprites and creates _gameTime and
 * _floatingScores, which update and draw use without null checks. Each update resizes the layout,
 * advances the clock, moves the target by angle, may jump it to another ring, fades score popups
 * and scores on collision; draw then renders the same state. The target is kept in polar form (X
 * is the angle in radians, Y the radius as a fraction of the shorter side), while the player is
 * kept as a 0..1 fraction of the drawing area. updateAllTargets records both positions per time
 * step, and calcDifficultyFactor weighs the chosen options.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using NormeZo.MbpDevice;
using System.Xml.Linq;
using System.Windows.Forms;
using NormeZo.Games;

namespace NormeZo.Games
{
    internal class CatchPositionsGame : BBGame
    {
        /// <summary>
        /// Player position as a fraction of width and height, copied from the input data and
        /// multiplied by the drawing size wherever it is drawn or compared.
        /// </summary>
        private GameEntity _player;
        /// <summary>
        /// Target position in polar form: X is the angle in radians and Y is 0.1 * (ring index +
        /// 1), so rings 0..3 sit at radii 0.1..0.4 of _smallerSideLength.
        /// </summary>
        private GameEntity _target;

        /// <summary>
        /// Fractional progress toward the next point: 0.001 per millisecond of overlap, so about
        /// one point per second; cleared when a point is awarded and on every jump.
        /// </summary>
        private double _tempScore;
        private int _totalScore;

        /// <summary>
        /// "+n" popups stored in the same polar form as the target, so draw places them with the
        /// same conversion.
        /// </summary>
        private List<GameEntity> _floatingScores;

        private Size _targetSpriteSize;
        /// <summary>
        /// Shorter side of the drawing area in pixels; ring radii and the target sprite size scale
        /// with it. load sets 640 until the first update measures the real size.
        /// </summary>
        private int _smallerSideLength;
        private float _smallerSideScaling = 1.0f;

        /// <summary>
        /// Direction mode from the options: 0 adds to the angle each update, 1 subtracts, 2
        /// switches between the two.
        /// </summary>
        private int _alternatingCircling;
        private bool _circlingSwitch;

        private GameTime _gameTime;
        /// <summary>
        /// Counts milliseconds once the game has ended; update stops the game after it passes 3000.
        /// </summary>
        private GameTime _gameEndTimer = new GameTime(0, 0, 0);

        /// <summary>
        /// Square of side _smallerSideLength centred in the drawing area; draw uses it for the axis
        /// and diagonal lines.
        /// </summary>
        private Rectangle _centerSquare;

        private float _scalingHeight = 1.0f;
        private float _scalingWidth = 1.0f;

        /// <summary>
        /// Index 0..3 of the ring chosen last; -1 before any choice.
        /// </summary>
        private int _ringRolled;

        /// <summary>
        /// One flag per ring, index i mapping to radius 0.1 * (i + 1).
        /// </summary>
        private List<bool> _ringActivated;
        private const int NUMBER_OF_RINGS = 4;

        /// <summary>
        /// Sign of the target sprite's spin: 1, -1 or 0 for none.
        /// </summary>
        private int _rotation;

        /// <summary>
        /// Speed option; update divides it by 4, so a value of 4 gives the base rate of 0.0005 rad
        /// per millisecond.
        /// </summary>
        private int _moveSpeedModificator = 4;

        /// <summary>
        /// Jump interval, counted in points or in whole seconds depending on
        /// _jumpActivatedByPoints.
        /// </summary>
        private int _jumpValue;
        private bool _jumpActivatedByPoints;
        /// <summary>
        /// Cleared by a jump so one interval boundary causes only one jump; set again by a point
        /// earned after the jump (points mode) or by _jumpTimer reaching 1000 ms (time mode).
        /// </summary>
        private bool _jumpAllowed = true;
        private GameTime _jumpTimer = new GameTime(0, 0, 0);
        private int _jumpScore;

        private bool _pointsFeedbackActivated;

        /// <summary>
        /// Size from the latest update and radii and sprite widths cached by collision, read by
        /// updateAllTargets, which has no size argument.
        /// </summary>
        private Size sizeTrack;
        private int targetRadius;
        private int playerRadius;
        private int _player_Sprite_Width;
        private int _target_Sprite_Width;

        #region shortName
        public override string ShortName
        {
            // Same prefix as the CPG_ keys that calcDifficultyFactor passes to
            // getComparisonParameter.
            get { return "CPG"; }
        }
        #endregion

        public CatchPositionsGame()
            : base()
        {
            this.Name = Program.Resource.GetString("S_Catchpostionsgame_Name", Program.Culture);
            this.Description = Program.Resource.GetString("S_CatchPositionsGame_Description", Program.Culture);

            // On by default; load overwrites it from the options checkbox.
            _pointsFeedbackActivated = true;
        }

        #region load
        public override void load(XElement options, bool loadComplete)
        {
            // Everything below runs inside one try, so any exception leaves the game marked as not
            // loaded without rethrowing.
            IsCompletelyLoaded = false;

            // activate/unactivate advanced options
            try
            {
                // The options object is created only once and refilled from the XML on every later
                // load.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new CatchPositionsAdvancedOptions();
                    (AdvancedOptions as CatchPositionsAdvancedOptions).optionsReferDatabaseInformation();
                }
                (AdvancedOptions as CatchPositionsAdvancedOptions).fillOptions((AdvancedOptions as CatchPositionsAdvancedOptions), options);
                (AdvancedOptions as CatchPositionsAdvancedOptions).optionsReferDatabaseInformation();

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

                //jump value
                _jumpValue = (int)(AdvancedOptions as CatchPositionsAdvancedOptions)._jumpValue.Value;
                // Chooses whether _jumpValue counts points or seconds in update's jump test.
                _jumpActivatedByPoints = (AdvancedOptions as CatchPositionsAdvancedOptions)._jumpValuePoints.Checked;

                _pointsFeedbackActivated = (AdvancedOptions as CatchPositionsAdvancedOptions).getPointsFeedbackCheck();


                // Create a sprite for the player
                float playerSpriteSize = (10 * Properties.Settings.Default.VisualizationScaleFactor);
                // Player sprite side is 10 px times the visualization scale factor, truncated; for
                // example a factor of 1.5 gives a 15 px square.
                Bitmap _playerSprite = new Bitmap((int)playerSpriteSize, (int)playerSpriteSize);
                Graphics graphics = Graphics.FromImage(_playerSprite);
                graphics.FillRectangle(Brushes.Red, 0, 0, _playerSprite.Width, _playerSprite.Height);
                _player = new GameEntity(_playerSprite);
                _player_Sprite_Width = _player.Sprite.Width;

                _gameTime = new GameTime();
                // Both clocks start again at zero on every load.
                _gameEndTimer = new GameTime(0, 0, 0); // each game gets its own ending screen
                _gameTime.changeFormat(false, true, true);

                // Rings
                _ringActivated = new List<bool>();
                _ringRolled = -1;
                _ringActivated.AddRange((AdvancedOptions as CatchPositionsAdvancedOptions).activatedRings());
                

                int targetRotationIndex = (AdvancedOptions as CatchPositionsAdvancedOptions)._targetRotation.SelectedIndex;
                // Option index 0 gives spin +1, 1 gives -1, and 2 or any other index gives no
                // spin.
                switch (targetRotationIndex)
                {
                    case 0: _rotation = 1;
                        break;
                    case 1: _rotation = -1;
                        break;
                    case 2: _rotation = 0;
                        break;
                    default: _rotation = 0;
                        break;
                }


                // Target
                _playerSprite = new Bitmap(100, 100);
                graphics = Graphics.FromImage(_playerSprite);
                Pen pen = new Pen(Color.Blue, 5.0f);
                Random rnd = new Random();
                graphics.Clear(Color.Transparent);
                graphics.DrawEllipse(pen, 10, 10, _playerSprite.Width - 20, _playerSprite.Height - 20);

                graphics.DrawLine(pen, 0, _playerSprite.Height / 2, (_playerSprite.Width * 0.3f), _playerSprite.Height / 2);
                graphics.DrawLine(pen, (_playerSprite.Width * 0.7f), _playerSprite.Height / 2, _playerSprite.Width, _playerSprite.Height / 2);

                graphics.DrawLine(pen, _playerSprite.Width / 2, 0, _playerSprite.Width / 2, (_playerSprite.Height * 0.3f));
                graphics.DrawLine(pen, _playerSprite.Width / 2, (_playerSprite.Height * 0.7f), _playerSprite.Width / 2, _playerSprite.Height);

                _target = new GameEntity(_playerSprite);
                _target.UseOldRotation = true;
                // Places the target on the innermost active ring at a random angle in [0, 2π);
                // with no ring active the loop never breaks and Position keeps its default.
                for (int i = 0; i < NUMBER_OF_RINGS; i++)
                {
                    _ringRolled = i;
                    if (_ringActivated.ElementAt(_ringRolled) == true)
                    {
                        _target.Position = new PointF((float)(rnd.NextDouble() * 2 * Math.PI), 0.1f * (_ringRolled + 1));
                        break;
                    }
                }




                // Provisional layout for a 640 px side, giving a 64 px target, until update
                // computes the real values.
                _smallerSideLength = 640;
                _centerSquare = new Rectangle(0, 0, _smallerSideLength, _smallerSideLength);
                _targetSpriteSize = new Size((int)(_smallerSideLength * 0.1), (int)(_smallerSideLength * 0.1));

                string mode = (AdvancedOptions as CatchPositionsAdvancedOptions).getModes();

                // Compares the mode against localized resource strings; if none matches,
                // _alternatingCircling keeps its earlier value.
                if (mode.Equals(Resource.S_CatchPositionAdvancedOptions_Direction_clockwise))
                    _alternatingCircling = 0;
                else if (mode.Equals(Resource.S_CatchPositionAdvancedOptions_Direction_counterclockwise))
                    _alternatingCircling = 1;
                else if (mode.Equals(Resource.S_CatchPositionAdvancedOptions_Direction_alternating))
                    _alternatingCircling = 2;

                _moveSpeedModificator = (AdvancedOptions as CatchPositionsAdvancedOptions).getMoveSpeed();

                _tempScore = 0.0;

                _floatingScores = new List<GameEntity>();

                // eventhandler for loading new sound
                soundPlayer.LoadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(soundPlayer_LoadCompleted);
                // Reached only when every step above succeeded.
                IsCompletelyLoaded = true;

            }
            catch
            {
                IsCompletelyLoaded = false;
            }

        }
        #endregion

        #region unload
        public override void unload()
        {
            // Nulling the player makes _inputSource_NewData discard later input, and the score
            // restarts at zero.
            stop();
            _player = null;
            _target = null;
            _floatingScores = null;
            _totalScore = 0;
        }
        #endregion

        public override void pause()
        {
            // stop gathering important data
            GatherData = false;
        }

        #region event handler
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            // Discard data if the game is stopped
            if (_player == null)
                return;

            // It's a Player thing
            _player.Position = args.FilteredData;
        }
        #endregion

        #region update
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            sizeTrack = size;

            // After the ending condition holds, three seconds of end screen follow before the
            // final score is stored and the game stops. The timer adds the Milliseconds component
            // (0–999) of each elapsed span, not its total.
            if (endingCondition())
            {
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _totalScore;
                    stop();
                }
                else
                {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                soundPlayer.Stop();

                return;
            }

            // For example, 800x600 gives a side of 600, a square offset of (100, 0) and a 60 px
            // target sprite.
            _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;
            _centerSquare = new Rectangle(0, 0, _smallerSideLength, _smallerSideLength);
            _centerSquare.X += Math.Abs(size.Width - _smallerSideLength) / 2;
            _centerSquare.Y += Math.Abs(size.Height - _smallerSideLength) / 2;
            _targetSpriteSize = new Size((int)(_smallerSideLength * 0.1), (int)(_smallerSideLength * 0.1));


            // Scales relative to 640x480; the smaller factor is used to position the end-screen
            // image. 800x600 gives 1.25 on both axes.
            _scalingHeight = size.Height / 480.0f;
            _scalingWidth = size.Width / 640.0f;

            if (_scalingHeight < _scalingWidth)
                _smallerSideScaling = _scalingHeight;
            else
                _smallerSideScaling = _scalingWidth;


            _gameTime.changeTime(timeSinceLastCall.Milliseconds);

            PointF tempPosition = new PointF();
            // The angle step is (speed / 4) * 0.0005 * elapsed ms; at speed 4 a 20 ms frame moves
            // 0.01 rad, so a full circle takes about 12.6 s. The angle is only wrapped when a jump
            // happens.
            switch (_alternatingCircling)
            {
                case 0:
                    tempPosition = new PointF(_target.Position.X + ((_moveSpeedModificator/4.0f) * (0.0005f * (int)timeSinceLastCall.TotalMilliseconds)), _target.Position.Y);
                    break;
                case 1:
                    tempPosition = new PointF(_target.Position.X - ((_moveSpeedModificator/4.0f) * (0.0005f * (int)timeSinceLastCall.TotalMilliseconds)), _target.Position.Y);
                    break;
                case 2:
                    // Direction flips when the frame's millisecond component modulo 13 equals 7; a
                    // 20 ms frame (20 % 13 = 7) flips on every update, while a 16 ms frame
                    // (remainder 3) never flips.
                    if (timeSinceLastCall.Milliseconds % 13 == 7)
                        _circlingSwitch = !_circlingSwitch;
                    if (_circlingSwitch)
                        tempPosition = new PointF(_target.Position.X - ((_moveSpeedModificator / 4.0f) * (0.0005f * (int)timeSinceLastCall.TotalMilliseconds)), _target.Position.Y);
                    else
                        tempPosition = new PointF(_target.Position.X + ((_moveSpeedModificator/4.0f) * (0.0005f * (int)timeSinceLastCall.TotalMilliseconds)), _target.Position.Y);
                        break;
            }
            // Points mode jumps when a nonzero score is a multiple of _jumpValue; time mode jumps
            // when the nonzero whole seconds elapsed are a multiple. With a time value of 5, the
            // jump at 5 s resets _jumpTimer, and jumping is allowed again at about 6 s, when the
            // seconds are no longer a multiple.
            if ((((_totalScore % _jumpValue) == 0) && _jumpActivatedByPoints && (_totalScore != 0) && _jumpAllowed) ||
                (((_gameTime.MilliSeconds / 1000L) % _jumpValue) == 0L && !_jumpActivatedByPoints && _gameTime.MilliSeconds/1000L != 0L && _jumpAllowed))
            {
                // Partial progress toward a point is dropped so it does not carry over to the new
                // ring.
                _tempScore = 0;
                _jumpAllowed = false;

                if (_jumpActivatedByPoints)
                {
                    _jumpScore = 0;
                }
                else
                {
                    _jumpTimer.resetTime();
                }

                EndingScore = _totalScore;

                // C# % keeps the sign, so the wrapped angle lies in (-2π, 2π).
                tempPosition.X = tempPosition.X % ((float)2 * (float)Math.PI);
                // Y * 10 equals the current ring index + 1, so the search starts at the next ring
                // outward. It wraps to ring 0 after the last ring and takes the first active ring
                // it finds; with no active ring the target stays where it is.
                for (int i = (int)(tempPosition.Y*10); i <= NUMBER_OF_RINGS && _ringActivated.Contains(true); i++)
                {
                    _ringRolled = i;
                    if (i >= NUMBER_OF_RINGS)
                    {
                        _ringRolled = 0;
                        i = 0;
                    }
                    if (_ringActivated.ElementAt(_ringRolled) == true)
                    {
                        tempPosition = new PointF(tempPosition.X, 0.1f * (_ringRolled + 1));
                        break;
                    }
                }
            }
            else
            {
                // Re-arms jumping: in points mode once a point has been earned since the last
                // jump, in time mode once a second has passed since it.
                if (_jumpActivatedByPoints)
                {
                    if (_jumpScore > 0)
                    {
                        _jumpScore = 0;
                        _jumpAllowed = true;
                    }

                }
                else
                {
                    _jumpTimer.changeTime(timeSinceLastCall.Milliseconds);
                    if (_jumpTimer.MilliSeconds >= 1000)
                        _jumpAllowed = true;
                }
            }
            
            _target.Position = tempPosition;

            // Each update lowers a popup's alpha by 0.02 and adds 0.005 to its radius, so it fades
            // while drifting away from the centre; it is removed once alpha drops below zero.
            for (int i = 0; i < _floatingScores.Count; i++)
            {
                _floatingScores[i].Alpha -= 0.02f;
                _floatingScores[i].Position = new PointF(_floatingScores[i].Position.X, _floatingScores[i].Position.Y + 0.005f);
                if (_floatingScores[i].Alpha < 0.0f)
                {
                    _floatingScores.RemoveAt(i);
                }
            }

            // Scoring needs a nonzero angle as well as a hit; an angle of exactly 0.0 never
            // scores.
            if (_target.Position.X != 0.0f && collision(size))
            {
                // Spin is 90 degrees per second times the sign, so a 20 ms frame turns the target
                // by 1.8 degrees.
                _target.Rotation += (float)(_rotation * 90.0 / 1000.0 * timeSinceLastCall.TotalMilliseconds);
                // After about one second of overlap the accumulated value reaches 1 and its whole
                // part is awarded; addScore clears it again.
                if ((_tempScore += 0.001 * timeSinceLastCall.TotalMilliseconds) >= 1)
                {
                    addScore((int)_tempScore);
                    // Counting points after a jump lets the next update set _jumpAllowed again in
                    // points mode.
                    if (_jumpActivatedByPoints && !_jumpAllowed)
                    {
                        _jumpScore++;
                    }
                }
            }

        }
        #endregion

        #region draw
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            // Background
            if (!_isRunning)
            {
                // Before start or after stop, only a white background is drawn.
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }
            
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            if (endingCondition())
            {
                Bitmap endingScreenImage = endingScreen(gameWon(), size);
                // Places the end-screen image around 60% of the width and half the height, offset
                // by the image size times _smallerSideScaling.
                graphics.DrawImage(endingScreenImage, new Point(size.Width * 6 / 10 - (int)((float)endingScreenImage.Width * _smallerSideScaling) / 2, size.Height / 2 - (int)((float)endingScreenImage.Height * _smallerSideScaling) / 2));
                return;
            }

            float topLines = 0.0f;
            using (Font headlineFont = new Font("Tahoma", (float)(size.Width / 30), FontStyle.Bold, GraphicsUnit.Pixel))
            {
                // topLines is twice the height of one line in the smaller font; both headlines are
                // raised by their own line height so they end at the same level, time at 3/4 of
                // the width and points at the left edge.
                topLines = 2 * graphics.MeasureString("X", headlineFont).Height;
                float headlineHeight = graphics.MeasureString("X", headlineFont).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), headlineFont, Brushes.Black, new PointF((float)(size.Width * 9 / 12), topLines - headlineHeight));
            }
            using (Font headlineFont = new Font("Tahoma", (float)(size.Width / 20), FontStyle.Bold, GraphicsUnit.Pixel))
            {
                float headlineHeight = graphics.MeasureString("X", headlineFont).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _totalScore.ToString(), headlineFont, Brushes.Black, new PointF(0, topLines - headlineHeight));
            }
            



            // Diagonals of the centre square, trimmed by 21.75% of its side at each end.
            float customRatio = 0.2175f;
            graphics.DrawLine(Pens.Black, _centerSquare.Left + (customRatio * _centerSquare.Width), _centerSquare.Top + (customRatio * _centerSquare.Height), _centerSquare.Right - (customRatio * _centerSquare.Width), _centerSquare.Bottom - (customRatio * _centerSquare.Height));
            graphics.DrawLine(Pens.Black, _centerSquare.Right - (customRatio * _centerSquare.Width), _centerSquare.Top + (customRatio * _centerSquare.Height), _centerSquare.Left + (customRatio * _centerSquare.Width), _centerSquare.Bottom - (customRatio * _centerSquare.Height));

            // The four circles have diameters of 0.8, 0.6, 0.4 and 0.2 of the shorter side, so
            // their radii 0.4..0.1 match the target's ring radii. The branch only chooses which
            // side is shorter.
            if (size.Width <= size.Height)
            {
                graphics.DrawEllipse(Pens.Black, (0.1f * (float)size.Width), (0.1f * (float)size.Width) + (size.Height / 2) - (size.Width / 2), (0.8f * (float)size.Width), 0.8f * (float)size.Width);
                graphics.DrawEllipse(Pens.Black, (0.2f * (float)size.Width), (0.2f * (float)size.Width) + (size.Height / 2) - (size.Width / 2), (0.6f * (float)size.Width), 0.6f * (float)size.Width);
                graphics.DrawEllipse(Pens.Black, (0.3f * (float)size.Width), (0.3f * (float)size.Width) + (size.Height / 2) - (size.Width / 2), (0.4f * (float)size.Width), 0.4f * (float)size.Width);
                graphics.DrawEllipse(Pens.Black, (0.4f * (float)size.Width), (0.4f * (float)size.Width) + (size.Height / 2) - (size.Width / 2), (0.2f * (float)size.Width), 0.2f * (float)size.Width);

                graphics.DrawLine(Pens.Black, _centerSquare.Left + (_centerSquare.Width * 0.1f), size.Height / 2, _centerSquare.Width * 0.9f, size.Height / 2);
                graphics.DrawLine(Pens.Black, size.Width / 2, _centerSquare.Top + (_centerSquare.Width * 0.1f), size.Width / 2, (_centerSquare.Width * 0.9f) + _centerSquare.Top);

            }
            else
            {
                graphics.DrawEllipse(Pens.Black, (0.1f * (float)size.Height) + (size.Width / 2) - (size.Height / 2), (0.1f * (float)size.Height), (0.8f * (float)size.Height), 0.8f * (float)size.Height);
                graphics.DrawEllipse(Pens.Black, (0.2f * (float)size.Height) + (size.Width / 2) - (size.Height / 2), (0.2f * (float)size.Height), (0.6f * (float)size.Height), 0.6f * (float)size.Height);
                graphics.DrawEllipse(Pens.Black, (0.3f * (float)size.Height) + (size.Width / 2) - (size.Height / 2), (0.3f * (float)size.Height), (0.4f * (float)size.Height), 0.4f * (float)size.Height);
                graphics.DrawEllipse(Pens.Black, (0.4f * (float)size.Height) + (size.Width / 2) - (size.Height / 2), (0.4f * (float)size.Height), (0.2f * (float)size.Height), 0.2f * (float)size.Height);
                
                graphics.DrawLine(Pens.Black, size.Width / 2, _centerSquare.Top + (_centerSquare.Height * 0.1f), size.Width / 2, _centerSquare.Height * 0.9f);
                graphics.DrawLine(Pens.Black, _centerSquare.Left + (_centerSquare.Height * 0.1f), size.Height / 2, (_centerSquare.Height * 0.9f) + _centerSquare.Left, size.Height / 2);

            }

            // Polar to screen: cos(angle) * radius * side plus half the width, minus half the
            // sprite to centre it; angle 0, radius 0.2, side 600 and width 800 give 120 + 400 - 30
            // = 490.
            float _tempX = ((float)Math.Cos(_target.Position.X) * _target.Position.Y * _smallerSideLength + ((float)size.Width / 2.0f) - (_targetSpriteSize.Width / 2.0f));
            float _tempY = (float)Math.Sin(_target.Position.X) * _target.Position.Y * _smallerSideLength + ((float)size.Height / 2.0f) - (_targetSpriteSize.Height / 2.0f);
            
            // The target is scaled to _targetSpriteSize, and the temporary bitmap is disposed
            // after drawing.
            using (Bitmap drawn = _target.Draw(_targetSpriteSize)) graphics.DrawImageUnscaled(drawn, (int)_tempX, (int)_tempY);

            foreach (var entity in _floatingScores)
            {
                // Popups use the same conversion but centre on their own 50 px sprite.
                _tempX = ((float)Math.Cos(entity.Position.X) * entity.Position.Y * _smallerSideLength + ((float)size.Width / 2.0f) - (entity.Sprite.Width / 2.0f));
                _tempY = (float)Math.Sin(entity.Position.X) * entity.Position.Y * _smallerSideLength + ((float)size.Height / 2.0f) - (entity.Sprite.Height / 2.0f);

                using (Bitmap drawn = entity.Draw()) graphics.DrawImageUnscaled(drawn, (int)_tempX, (int)_tempY);
            }

            // Player
            using (Bitmap drawn = _player.Draw()) graphics.DrawImageUnscaled(drawn, (int)(_player.Position.X * size.Width - _player.Sprite.Width / 2), (int)(_player.Position.Y * size.Height - _player.Sprite.Height / 2));
        }
        #endregion

        #region collision
        private bool collision(Size size)
        {
            // Caches the sprite widths and the size-based values that updateAllTargets logs for
            // the same frame.
            _player_Sprite_Width = _player.Sprite.Width;
            _target_Sprite_Width = _target.Sprite.Width;

            // Uses the width of the unscaled 100 px target bitmap, so the hit radius is 65
            // whatever the window size.
            targetRadius = _target.Sprite.Width - 35;
            playerRadius = _player.Sprite.Width;

            Vector2 playerVector = new Vector2(_player.Position.X * size.Width, _player.Position.Y * size.Height);
            Vector2 targetVector = new Vector2(((float)Math.Cos(_target.Position.X) * _target.Position.Y * _smallerSideLength + ((float)size.Width / 2.0f)), 
                (float)Math.Sin(_target.Position.X) * _target.Position.Y * _smallerSideLength + ((float)size.Height / 2.0f));
            // Hit when the centres are closer than the integer half of the radius sum; a 10 px
            // player gives (65 + 10) / 2 = 37 px.
            if (playerVector.distance(targetVector) < ((targetRadius + playerRadius) / 2))
            {
                return true;
            }
	
            return false;
        }
        #endregion

        #region addScore
        private void addScore(int amount)
        {
            // The sound stream loads asynchronously, and the LoadCompleted handler attached in
            // load runs once it finishes.
            if (PlaySounds)
            {
                soundPlayer.Stream = NormeZo.Properties.Resources.consistentPoints;
                soundPlayer.LoadAsync();
            }
            _tempScore = 0;
            _totalScore += amount;
            // EndingScore follows the score at once, so it is current even if the game stops
            // early.
            EndingScore = _totalScore;

            var image = new Bitmap(50, 50);
            // Draws "+n" twice at the origin of a 50x50 bitmap: yellow at 30 pt, then green at 24
            // pt on top.
            System.Drawing.Graphics.FromImage(image).DrawString("+" + amount.ToString(), new Font("Comic Sans MS", 30f), Brushes.Yellow, Point.Empty);
            System.Drawing.Graphics.FromImage(image).DrawString("+" + amount.ToString(), new Font("Comic Sans MS", 24f), Brushes.Green, Point.Empty);

            GameEntity temp = new GameEntity(image);
            // The popup starts at the target's polar position, so draw places it on the current
            // ring.
            temp.Position = _target.Position;

            // The popup is built on every point but shown only when points feedback is on.
            if (_pointsFeedbackActivated)
                _floatingScores.Add(temp);
        }
        #endregion

        /// <summary>
        /// With both limits on, reaching the score before the time runs out is a win and running
        /// out of time is a loss; with only a time limit, running out of time counts as a win; with
        /// only a score limit, reaching it wins.
        /// </summary>
        private bool gameWon()
        {
            
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                    return false;
                if (FinalScore <= _totalScore)
                    return true;
                return false;
            }

            if (TimeActivated && FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                return true;

            if (PointsActivated && FinalScore <= _totalScore)
                return true;

            return false;
        }

        #region ending condition

        /// <summary>
        /// The game ends when any active limit is reached; with neither limit on it never ends by
        /// itself.
        /// </summary>
        private bool endingCondition()
        {

            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                    return true;
                if (FinalScore <= _totalScore)
                    return true;
                return false;
            }
            if (TimeActivated && FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                return true;
            
            if (PointsActivated && FinalScore <= _totalScore)
                return true;

            return false;
        }
        #endregion

        public override void updateAllTargets(int timeStep)
        {
            // After one failure, collection stays off for every later step.
            if (_allActors._abortDataCollection == true)
                return;

            try
            {
                base.updateAllTargets(timeStep);


                // The player is null after unload, so nothing is recorded then.
                if (_player == null)
                    return;

                // Uses the widths cached by the latest collision call, with the same 35 px offset
                // as the hit test.
                playerRadius = _player_Sprite_Width;
                targetRadius = _target_Sprite_Width - 35;

                // Pixel centres of player and target, divided by the tracked size so the logged X
                // and Y are 0..1 fractions of width and height.
                PointF playerVector = (new Vector2((_player.Position.X * sizeTrack.Width), (_player.Position.Y * sizeTrack.Height))).toPoint();
                PointF targetVector = (new Vector2(((float)Math.Cos(_target.Position.X) * _target.Position.Y * _smallerSideLength + ((float)sizeTrack.Width / 2.0f)),
                    (float)Math.Sin(_target.Position.X) * _target.Position.Y * _smallerSideLength + ((float)sizeTrack.Height / 2.0f))).toPoint();

                PointF playerParam = new PointF(playerVector.X/(float)sizeTrack.Width, playerVector.Y/(float)sizeTrack.Height);

                PointF targetParam = new PointF(targetVector.X / (float)sizeTrack.Width, targetVector.Y / (float)sizeTrack.Height);

                // Radii are half the pixel value divided by the shorter side; 65 / 600 / 2 gives
                // about 0.054.
                float playerRadiusScaled = ((float)playerRadius / (float)_smallerSideLength)/2;

                float targetRadiusScaled = ((float)targetRadius / (float)_smallerSideLength)/2;

                _allActors.addInfo(timeStep,
                        "Player",
                        new String[] { "P-X", "P-Y", "P-Radius" },
                        new String[] { playerParam.X.ToString(), playerParam.Y.ToString(), playerRadiusScaled.ToString() });

                _allActors.addInfo(timeStep,
                        "Targe1",
                        new String[] { "T1-X", "T1-Y", "T1-Radius" },
                        new String[] { targetParam.X.ToString(), targetParam.Y.ToString(), targetRadiusScaled.ToString() });

            }
            catch (Exception e)
            {
                // Sets the abort flag first so later steps skip collection, then traces the error
                // and shows a message box.
                _allActors._abortDataCollection = true;
                Trace.WriteLine(String.Format("{0}: Proble while collecting GameData: " + e.ToString(), DateTime.Now));
                MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }
        }

        #region calculate difficulty factor
        /// <summary>
        /// Returns a weighted sum of the chosen options. Ring, direction and rotation values are
        /// 0/1 flags (direction counts only for mode 2, rotation counts unless it is 2, meaning
        /// none); speed and jump value enter as raw numbers. A present key whose value is not a
        /// boxed bool or int makes its cast throw InvalidCastException.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float ring1 = 0.0f;
            if (properties.ContainsKey("Ring1") && ((bool)properties["Ring1"]) == true)
            {
                ring1 = 1.0f;
            }
            float ring2 = 0.0f;
            if (properties.ContainsKey("Ring2") && ((bool)properties["Ring2"]) == true)
            {
                ring2 = 1.0f;
            }
            float ring3 = 0.0f;
            if (properties.ContainsKey("Ring3") && ((bool)properties["Ring3"]) == true)
            {
                ring3 = 1.0f;
            }
            float ring4 = 0.0f;
            if (properties.ContainsKey("Ring4") && ((bool)properties["Ring4"]) == true)
            {
                ring4 = 1.0f;
            }
            float direction = 0.0f;
            if (properties.ContainsKey("Direction") && ((int)properties["Direction"]) == 2)
            {
                direction = 1.0f;
            }
            float speed = 0.0f;
            if (properties.ContainsKey("Speed"))
            {
                speed = (int)properties["Speed"];
            }
            float rotation = 0.0f;
            if (properties.ContainsKey("TargetRotation") && ((int)properties["TargetRotation"]) != 2)
            {
                rotation = 1.0f;
            }
            float jumpValue = 0.0f;
            if (properties.ContainsKey("JumpValue"))
            {
                jumpValue = (int)properties["JumpValue"];
            }

            // Scale each value by its comparison parameter
            ring1 *= getComparisonParameter("CPG_Ring1",13.645f);
            ring2 *= getComparisonParameter("CPG_Ring2", 0.1f);
            ring3 *= getComparisonParameter("CPG_Ring3", 0.1f);
            ring4 *= getComparisonParameter("CPG_Ring4", 0.1f);
            direction *= getComparisonParameter("CPG_Direction", -7.974f);
            speed *= getComparisonParameter("CPG_Speed", 5.15242f);
            rotation *= getComparisonParameter("CPG_TargetRotation", -28.158f);
            jumpValue *= getComparisonParameter("CPG_JumpValue", -0.6128f);

            // Returns a value for the difficulty
            return ring1 + ring2 + ring3 + ring4 + direction + speed + rotation + jumpValue;
        }
        #endregion
    }
}
