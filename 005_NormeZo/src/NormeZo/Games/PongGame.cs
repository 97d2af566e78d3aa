/*
 * Runs a Pong-style game in which the left paddle follows a filtered input signal and a computer
 * paddle on the right chases a ball position it re-predicts every 500 ms. Entity positions are
 * kept as fractions of the window. update turns them into pixel rectangles for the current size
 * and handles wall bounces, paddle hits, points and the end of the game. It also stores the size
 * and vertical values that updateAllTargets reuses to log each step's rectangles as fractions of
 * the window. draw maps vertical positions the same way: an 18% gray header above an 82% field.
 * load must run first to create the entities, and unload clears them again.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Diagnostics;

using System.IO;
using System.ComponentModel;

using System.Runtime.CompilerServices;

using System.Drawing;
using System.Drawing.Drawing2D;

using NormeZo.MbpDevice;
using NormeZo.Properties;

using System.Windows.Forms;



using NormeZo.Games;

#endregion

namespace NormeZo.Games
{
    /// <summary>
    /// Derives from BBGame and overrides its load, input, update, draw, data-logging and difficulty
    /// hooks; the ShortName "PG" matches the prefix of the comparison-parameter keys used in
    /// calcDifficultyFactor.
    /// </summary>
    class PongGame : BBGame
    {
        // _player,_playerScore - left side, parameters of the player
        // _opponent,_enemyScore - right side, parameters of the computer
        // _paddleSize - size of the small rectangles which serves as a THE paddle or opponent
        // _ballSize - size of the ball
        GameTime _gameEndTimer = new GameTime(0, 0, 0);
        /// <summary>
        /// Window size relative to 640x480, recomputed every update; for example, 1280x720 gives
        /// 2.0 across and 1.5 down.
        /// </summary>
        float _scalingWidth = 1;
        float _scalingHeight = 1;
        /// <summary>
        /// The smaller of the two scalings (1.5 in the 1280x720 example), used for sprite sizes
        /// both in draw and in the collision rectangles so hits match what is shown.
        /// </summary>
        float _smallerSideScaling = 1;
        /// <summary>
        /// Counts time since the last wall bounce; while _collisionWithField is set, further
        /// bounces are ignored until this passes COLLISION_DELAY ms, so the ball cannot flip
        /// direction every frame while it is still inside the border band.
        /// </summary>
        GameTime _fieldCollisionTimer = new GameTime(0, 0, 0);
        /// <summary>
        /// update releases the paddle-hit lock on the first frame in which this timer's
        /// MilliSeconds is above zero, and advances the timer otherwise; its starting state comes
        /// from these constructor arguments.
        /// </summary>
        GameTime _racketCollisionTimer = new GameTime(COLLISION_DELAY, true);

        /// <summary>
        /// Player on the left, computer opponent on the right, and the ball, all positioned as
        /// window fractions; they are created in load and set to null in unload.
        /// </summary>
        GameEntity _player;
        GameEntity _opponent;
        GameEntity _ball;
        Size _paddleSize;
        Size _ballSize;
        int _playerScore;
        int _enemyScore;
        /// <summary>
        /// Upper limit on the opponent's vertical direction per decision, set in load as 0.001
        /// times the EnemySpeed option; for example, EnemySpeed 5 gives 0.005.
        /// </summary>
        float MaxEnemySpeed;
        /// <summary>
        /// Accumulates played milliseconds; it is compared against FinalTime to end the game and is
        /// printed in the header by draw.
        /// </summary>
        GameTime _gameTime;

        // The length of the smaller side of the window so scaling doesn't get messed up
        int _smallerSideLength;

        // multiplicator of the angle for the speed of the ball contacting the ball
        // while player or opponent are moving
        // does not represend tha speed itself
        int _ballMoveSpeedMultiplicator;
        /// <summary>
        /// Last drawn window height, written by draw; the input handler computes 834 / dispH, so a
        /// height of 834 gives 1 and a height of 1668 gives 0.5.
        /// </summary>
        public float dispH = 834;

        // How long is the ball frozen after a collision with the field or a player (in milliseconds)
        const int COLLISION_DELAY = 30;
        /// <summary>
        /// Set on a wall bounce or a paddle hit and cleared by the timers in update; while set, the
        /// same kind of collision is not handled again.
        /// </summary>
        bool _collisionWithField = false;
        bool _collisionWithRacket = false;
        // The field would be from 0.18f*Sizeheight to 0.82f*SizeHeight when displaying the full field.
        const float FIELD_UPPER_BORDER = 0.155f;
        const float FIELD_LOWER_BORDER = 0.830f;
        // Maximal speed of the ball
        const float BALL_MAX_SPEED = .002f;
        // The normal size of the field without using restrictions will be 67.5% of
        // FIELD_LOWER_BORDER minus FIELD_UPPER_BORDER
        const float FIELD_SIZE = 0.67499995f;

        public override string ShortName
        {
            get { return "PG"; }
        }

        /// <summary>
        /// Takes the display name and description from the localized resources for the current
        /// culture.
        /// </summary>
        public PongGame()
        {
            Name = Program.Resource.GetString("S_PongGame_Name", Program.Culture);
            Description = Program.Resource.GetString("S_PongGame_Description", Program.Culture);
        }

        /// <summary>
        /// Builds or refreshes the options, reads the game settings from them and creates all
        /// entities and timers; any exception leaves IsCompletelyLoaded false instead of
        /// propagating, so a partial load is reported as incomplete.
        /// </summary>
        public override void load(XElement options, bool loadComplete)
        {
            IsCompletelyLoaded = false;

            try
            {
                // Create default options if there are none.
                if (AdvancedOptions == null)
                {
                    // The options object is created only once; later loads reuse it and only
                    // refill it from the XML below.
                    AdvancedOptions = new PongAdvancedOptions();

                    ((PongAdvancedOptions)AdvancedOptions).optionsReferDatabaseInformation();
                }

                ((PongAdvancedOptions)AdvancedOptions).fillOptions((PongAdvancedOptions)AdvancedOptions, options);

                ((PongAdvancedOptions)AdvancedOptions).optionsReferDatabaseInformation();

                // Without a full license, individual sensitivity is forced off and its controls
                // are disabled before the checkbox is read back below, so the game always falls
                // back to the shared sensitivity.
                if (Program.License.IsFullLicense == false)
                {
                    UseIndividualSensitivity = false;
                    ((GameMetaAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    ((GameMetaAdvancedOptions)AdvancedOptions)._tbSensitivity.Enabled = false;
                    ((GameMetaAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                ((GameMetaAdvancedOptions)AdvancedOptions).SensitivityChanged += new EventHandler(SensitivityChanged);
                ((GameMetaAdvancedOptions)AdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(UseIndividualSensitivityChanged);

                // Read after the event handlers are attached, so the initial values and later
                // changes both reach the game.
                UseIndividualSensitivity = ((GameMetaAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = ((GameMetaAdvancedOptions)AdvancedOptions).getSensitivityValue();

                // Trackbar values that are divided by 100 and multiplied by FIELD_SIZE wherever
                // the band is narrowed: in input clamping, wall bounces and the gray overlays in
                // draw.
                _lowerSideDisplayLimitation = ((PongAdvancedOptions)AdvancedOptions)._lowerSideTrack.Value;
                _upperSideDisplayLimitation = ((PongAdvancedOptions)AdvancedOptions)._upperSideTrack.Value;
                _ballMoveSpeedMultiplicator = ((PongAdvancedOptions)AdvancedOptions).BallSpeed;
                MaxEnemySpeed = .001f * ((PongAdvancedOptions)AdvancedOptions).EnemySpeed;

                // Resets the paddle and ball sizes and the timers for a fresh round; only
                // _ballSize.Height is read later, in the lower wall check.
                FinalTime = new GameTime();

                _paddleSize = new Size(20, 100);
                _ballSize = new Size(20, 20);

                // Set proportions to the high resolution
                _player = new GameEntity(new Bitmap(Resources.tennisschlaeger_rot, new Size(60, 100)));
                // Player at 5% of the width and the opponent at 90%, both centred vertically.
                _player.Position = new PointF(.05f, .5f);

                _opponent = new GameEntity(new Bitmap(Resources.tennisschlaeger_blau, new Size(60, 100)));
                _opponent.Position = new PointF(.90f, .5f);

                _gameTime = new GameTime();
                // A fresh ending timer for each game, so the 3-second ending screen in update
                // starts from zero again.
                _gameEndTimer = new GameTime(0, 0, 0); // each game gets its own ending screen
                _gameTime.changeFormat(false, true, true);

                _ball = new GameEntity(new Bitmap(Resources.tennisball, new Size(32, 32)));
                _ball.Position = new PointF(.2f, .5f);
                // Serves from the left third, moving right and down at equal speed on both axes.
                _ball.Direction = new PointF(BALL_MAX_SPEED*_ballMoveSpeedMultiplicator, BALL_MAX_SPEED*_ballMoveSpeedMultiplicator);

                // Load Sound
                soundPlayer.LoadCompleted += new AsyncCompletedEventHandler(soundPlayer_LoadCompleted);
                _gameBG = new GameEntity(new Bitmap(Resources.tennisplatz, new Size(800, 640)));

                _playerScore = _enemyScore = 0;

                IsCompletelyLoaded = true;
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
        }


        /// <summary>
        /// The input handler and updateAllTargets check these for null and return early after this
        /// call.
        /// </summary>
        public override void unload()
        {
            _player = _opponent = _ball = null;
        }

        public override void pause()
        {
            // Stops only data gathering; the game state and timers are left as they are.
            GatherData = false;
        }

        /// <summary>
        /// There are two incoming Informations:
        /// 
        /// arg.RawData - Position of the strap, according to the scaling
        /// arg.PointF  - Position of the strap, relative to the surface (0.0f to 1.0f), for both, X and Y
        /// </summary>
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            // Input can arrive before load has created the player or after unload has cleared it.
            if (_player == null)
                return;

            // Scales the lower bound with the current display height taken from draw; it is 1 when
            // the window is 834 pixels high.
            float mm_ymax = 834f / this.dispH;

            // The filtered Y is scaled by 1.1, then clamped to the band. With no limitation, input
            // 0.1 gives 0.11, which is at or above the top bound of 0.155 and is pinned there.
            // With mm_ymax 1 and a half sprite of 0.06, the lower bound is 0.83 - 0.06 = 0.77, so
            // input 0.75 gives 0.825 and is pinned to 0.77.
            if (args.FilteredData.Y * 1.1f <= FIELD_UPPER_BORDER + 
                ((float)_upperSideDisplayLimitation / 100) *
                FIELD_SIZE)
            {
                _player.Position = new PointF(_player.Position.X, 
                    FIELD_UPPER_BORDER + ((float)_upperSideDisplayLimitation / 100) *
                    FIELD_SIZE
                    );
            }
            else if (args.FilteredData.Y * 1.1f >= mm_ymax *
                FIELD_LOWER_BORDER - 
                ((float)_lowerSideDisplayLimitation / 100) *
                FIELD_SIZE * 
                mm_ymax -
                _playerSpriteSizeYFloat * 0.5f / mm_ymax)
            {
                _player.Position = new PointF(_player.Position.X, 
                    mm_ymax *
                    FIELD_LOWER_BORDER -
                    ((float)_lowerSideDisplayLimitation / 100) * 
                    FIELD_SIZE * 
                    mm_ymax - 
                    _playerSpriteSizeYFloat * 0.5f / mm_ymax);
            }
            else
            {
                // Between the bounds the paddle follows the scaled input directly; X never
                // changes.
                _player.Position = new PointF(_player.Position.X, 
                    args.FilteredData.Y*1.1f);
            }
        }

        /// <summary>
        /// Calculate a random target for the opponent to move to - something imperfect
        /// </summary>
        PointF calculateProbableBallPosition(Size size)
        {
            // Only calculate if it makes any sense ...
            if (_ball.Direction.X < 0 || _opponent.Position.X - _ball.Position.X > .5f)
                return _opponent.Position;

            // Works on copies, so the real ball is not moved by the prediction.
            Vector2 predBallPosition = new Vector2(_ball.Position);
            Vector2 predBallDirection = new Vector2(_ball.Direction);

            // how many seconds does the ball need to go from one border to another?
            float secondsPlayable = FIELD_SIZE / (float)((PongAdvancedOptions)AdvancedOptions)._enemyMaxSpeed.Value;

            // | 
            //  \
            //  /
            // |
            while (predBallPosition.toPoint().X <= _opponent.Position.X)
            {
                predBallPosition = predBallPosition.add(predBallDirection);

                if (
                    predBallPosition.toPoint().Y > FIELD_LOWER_BORDER ||
                    predBallPosition.toPoint().Y < FIELD_UPPER_BORDER
                )
                    predBallDirection = new Vector2(predBallDirection.toPoint().X, -1 * predBallDirection.toPoint().Y);
            }

            Random ranGen = new Random();

            // Picks up or down with equal chance, then an offset drawn uniformly from 0 to twice
            // the range; with a range of 0.135 the target can land up to 0.27 above or below the
            // predicted Y.
            int randomDirection = ranGen.Next(2) > 0 ? 1 : -1;
            secondsPlayable = (float)(ranGen.NextDouble() * 2 * secondsPlayable);

            // X is set to zero here; the caller reads only Y.
            predBallPosition = new Vector2(
                0,
                predBallPosition.toPoint().Y + secondsPlayable * randomDirection
                );
            return predBallPosition.toPoint();
        }

        /// <summary>
        /// The player sprite height as a fraction of the window height, set in update and used by
        /// the input handler's lower bound.
        /// </summary>
        float _playerSpriteSizeYFloat;
        int _lowerSideDisplayLimitation;
        int _upperSideDisplayLimitation;

        GameEntity _gameBG;
        /// <summary>
        /// Milliseconds since the opponent's last decision; update subtracts 500 each time it
        /// decides and keeps the remainder.
        /// </summary>
        long elapsedTimeSinceLastThink = 0; // Ugly - TimeSpan should be used

        /// <summary>
        /// Values computed in update and kept for updateAllTargets, which gets no size argument and
        /// so logs the state of the last update.
        /// </summary>
        Size sizeTrack;
        float playerYValueTrack;
        float opponentYValueTrack;
        RectangleF ballRect = new RectangleF();
        RectangleF playerRect = new RectangleF();
        RectangleF oppRect = new RectangleF();
        PointF probBallPos = new PointF();
        /// <summary>
        /// Number of points played so far, reset at time step 0; it names the logged ball series,
        /// so each served ball is logged as a separate actor.
        /// </summary>
        int ballCounter;

        /// <summary>
        /// Once per frame: either runs out the ending screen, or moves the ball, advances the
        /// clock, rebuilds the pixel rectangles and the opponent's decision, and then handles
        /// exactly one event (player hit, opponent hit, point or wall bounce) in that order of
        /// priority.
        /// </summary>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            sizeTrack = size;
            // After the end is reached, the game keeps running for more than 3000 ms of ending
            // screen, shown by draw, before the final score is set and the game stops; sound is
            // stopped on every ending frame.
            if (endingCondition())
            {
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _playerScore - _enemyScore;
                    this.stop();
                }
                else
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                // Stop the sound after the ending in the timer is freezed
                soundPlayer.Stop();
            }
            else
            {
                _ball.Update(timeSinceLastCall);
                _gameTime.changeTime(timeSinceLastCall.Milliseconds);
                _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;

                // For example, 1280x720 gives a height scaling of 1.5 and a width scaling of 2.0,
                // so 1.5 becomes the shared sprite scaling.
                _scalingHeight = (float)(size.Height) / 480;
                _scalingWidth = ((float)size.Width) / 640;

                if (_scalingHeight < _scalingWidth)
                {
                    _smallerSideScaling = _scalingHeight;
                }
                else
                {
                    _smallerSideScaling = _scalingWidth;
                }

                // Checks whether the ball hitted a wall recently (<30 ms). Else if there is timeSinceLastCall left,
                // subtract it from the counter. If the time is up the collision_wall gets freezed
                if (_collisionWithField)
                {
                    if (_fieldCollisionTimer.MilliSeconds > COLLISION_DELAY)
                    {
                        _fieldCollisionTimer.resetTime();
                        _collisionWithField = false;
                    }
                    else
                        _fieldCollisionTimer.changeTime(timeSinceLastCall.Milliseconds);
                }

                // The hit sound is played when the paddle lock is released, not on the frame of
                // contact; until then both paddle branches below are skipped.
                if (_collisionWithRacket)
                {
                    if (_racketCollisionTimer.MilliSeconds > 0)
                    {
                        _racketCollisionTimer.resetTime();

                        if (PlaySounds)
                        {
                            soundPlayer.Stream = Resources.batHit;
                            soundPlayer.LoadAsync();
                        }

                        _collisionWithRacket = false;
                    }

                    else
                        _racketCollisionTimer.changeTime(timeSinceLastCall.Milliseconds);
                }

                // For example, a 100-pixel sprite in a 600-pixel window gives 0.167.
                _playerSpriteSizeYFloat = (float)(_player.Sprite.Height) / size.Height;

                // The X edge is shifted half a direction step ahead of the ball; Y maps the
                // fraction into the field below the header, so Y 0.5 at a height of 600 gives 0.5
                // * 0.82 * 600 + 108 = 354.
                ballRect = new RectangleF((_ball.Position.X + _ball.Direction.X * .5f) * size.Width,
                    _ball.Position.Y * 0.82f * size.Height + (0.18f * size.Height),
                    _ball.Sprite.Width * _smallerSideScaling,
                    _ball.Sprite.Height * _smallerSideScaling);

                _ball.SaveSpriteValues(); // Saves the sprite values so that they can be accessed in update all targets


                playerYValueTrack = 0;

                /* Frame is currently 10% shorter than the image displayed. This would cause the
                 * racket to leave the playfield completely if the player swings his/her strap to
                 * the upper or the lower side of the display. Its a dirty fix for the time being.
                 */
                if (_player.Position.Y > 0.88f)
                {
                    playerYValueTrack = (0.7216f) * size.Height + (0.18f * size.Height);
                }
                else if (_player.Position.Y < 0.008f)
                {
                    playerYValueTrack = (0.00656f) * size.Height + (0.18f * size.Height);
                }
                else
                {
                    playerYValueTrack = _player.Position.Y * 0.82f * size.Height + (0.18f * size.Height);
                }


                // Centred on the track value vertically, offset by half the sprite width
                // horizontally, and only 0.001 of the scaled sprite width wide, so the hit area is
                // almost a vertical line; a 60-pixel sprite at scaling 1.5 gives 0.09 pixels.
                playerRect = new RectangleF(
                    _player.Position.X * size.Width + (_player.Sprite.Size.Width / 2f),
                    playerYValueTrack - _player.Sprite.Height / 2f,
                    (0.001f) * _player.Sprite.Width * _smallerSideScaling,
                    _player.Sprite.Height * _smallerSideScaling);

                _player.SaveSpriteValues(); // Saves the sprite values so that they can be accessed in update all targets

                opponentYValueTrack = 0;
                if (_opponent.Position.Y > 0.88f)
                {
                    opponentYValueTrack = (0.7216f) * size.Height + (0.18f * size.Height);
                }
                else if (_opponent.Position.Y < 0.008f)
                {
                    opponentYValueTrack = (0.00656f) * size.Height + (0.18f * size.Height);
                }
                else
                {
                    opponentYValueTrack = _opponent.Position.Y * 0.82f * size.Height + (0.18f * size.Height);
                }

                // Unlike the player, the opponent rectangle's top is the track value itself, not
                // centred on it, which matches where draw places the opponent sprite.
                oppRect = new RectangleF(
                    _opponent.Position.X * size.Width + (_opponent.Sprite.Size.Width / 2f),
                    opponentYValueTrack,
                    (0.001f) * _opponent.Sprite.Width * _smallerSideScaling,
                    _opponent.Sprite.Height * _smallerSideScaling);

                _opponent.SaveSpriteValues(); // Saves the sprite values so that they can be accessed in update all targets
                // The tops of the rectangles, from which the hit branches below compute each
                // middle point.
                float ballOverallPos = ballRect.Top;
                float playerOverallPos = playerRect.Top;
                float oppOverallPos = oppRect.Top;


                // Every 500 ms a new probable position of the ball is calculated
                // so that the opponent tries to move within this spot. Roaming behaviour is thereby avoided.
                elapsedTimeSinceLastThink += (long)timeSinceLastCall.Milliseconds;
                // Decides at most once per frame after 500 ms have passed; the remainder is kept,
                // so 520 ms leaves 20 ms toward the next decision.
                if(elapsedTimeSinceLastThink > 500)
                {
                    elapsedTimeSinceLastThink-=500;

                    // Calculate the probable position of the ball (opponents turf)
                        probBallPos = calculateProbableBallPosition(size);

                        float distance = (calculateProbableBallPosition(size).Y - _opponent.Position.Y);

                        // Close targets are reached in one step unless the opponent is currently
                        // moving the other way, in which case it just stops. Far targets are
                        // chased at full speed: with MaxEnemySpeed 0.005, a distance of -0.02
                        // gives a direction of -0.005.
                        if (distance != 0)
                        {
                            if (Math.Abs(distance) < MaxEnemySpeed)
                            {
                                if ((distance < 0 && _opponent.Direction.Y > 0) || (distance > 0 && _opponent.Direction.Y < 0))
                                {
                                    _opponent.Direction = new PointF(0, 0);
                                }
                                else
                                {
                                    _opponent.Direction = new PointF(0, distance);
                                }
                            }
                            else if (distance < 0)
                            {
                                _opponent.Direction = new PointF(0, -1 * MaxEnemySpeed);
                            }
                            else
                            {
                                _opponent.Direction = new PointF(0, MaxEnemySpeed);
                            }
                        }
                        else // No movement with distance = 0
                        {
                            _opponent.Direction = new PointF(0, 0);
                        }
                    
                }

                // Moves the opponent every frame with the direction from its last decision, so it
                // keeps drifting between decisions.
                _opponent.Update(timeSinceLastCall);

                

                // Reverses X and sets Y from where the ball meets the racket. For example, a ball
                // middle 30 pixels below the racket middle at a height of 600 gives 0.05, and with
                // a multiplier of 3 this gives Y = 0.002 * 0.05 * 20 * 3 = 0.006, so hits farther
                // from the centre deflect more steeply.
                if (ballRect.IntersectsWith(playerRect) && !_collisionWithRacket)
                {
                    
                    float ballMiddle = ballOverallPos + (ballRect.Height / 2);
                    float racketMiddle = playerOverallPos + (playerRect.Height / 2);
                    float result = (ballMiddle - racketMiddle) / size.Height;
                    _ball.Direction = new PointF(_ball.Direction.X * -1, BALL_MAX_SPEED*result*20*_ballMoveSpeedMultiplicator);


                    // Get the angle between of the racket and the ball to check whether they are orthodox,
                    // i.e. the angle between them is 90 degrees. If not, dirty fix :|
                    Vector2 plToOpp = new Vector2(
                        playerRect.Right - playerRect.Left,
                        playerRect.Bottom - playerRect.Top);
                    Vector2 ballDirectionVec = new Vector2(_ball.Direction);
                    Vector2 plToOppNormal = plToOpp.normalize();
                    ballDirectionVec = ballDirectionVec.normalize();
                    float angleToRacket = plToOppNormal.angle(ballDirectionVec);

                    if (angleToRacket < 0.5f)
                    {
                        // The player branch uses a fixed ±0.01, while the opponent branch scales
                        // ±0.001 by the ball speed multiplier.
                        _ball.Direction = new Vector2(_ball.Direction.X, 0.01f).toPoint();
                    }
                    else if (angleToRacket > 2.5f)
                    {
                        _ball.Direction = new Vector2(_ball.Direction.X, -0.01f).toPoint();
                    }
                    // Locks paddle collisions until the racket timer releases them, so the ball,
                    // which is not pushed out of the rectangle, is not reflected again on the next
                    // frame.
                    _collisionWithRacket = true;

                }
                else if (ballRect.IntersectsWith(oppRect) && !_collisionWithRacket)
                {
                    
                    float ballMiddle = ballOverallPos + (ballRect.Height / 2);
                    float racketMiddle = oppOverallPos + (oppRect.Height / 2);
                    float result = (ballMiddle - racketMiddle) /size.Height;
                    _ball.Direction = new PointF(_ball.Direction.X * -1, BALL_MAX_SPEED*result*20*_ballMoveSpeedMultiplicator);

                    // Get the angle between of the racket and the ball to check whether they are orthodox,
                    // i.e. the angle between them is 90 degrees. If not, dirty fix :|
                    Vector2 plToOpp = new Vector2(
                        oppRect.Right - oppRect.Left, 
                        oppRect.Bottom - oppRect.Top);
                    Vector2 ballDirectionVec = new Vector2(_ball.Direction);
                    Vector2 plToOppNormal = plToOpp.normalize();
                    ballDirectionVec = ballDirectionVec.normalize();
                    float angleToRacket = plToOppNormal.angle(ballDirectionVec);

                    if (angleToRacket < 0.5f)
                    {
                        _ball.Direction = new Vector2(_ball.Direction.X, 0.001f * _ballMoveSpeedMultiplicator).toPoint();
                    }
                    else if (angleToRacket > 2.5f)
                    {
                        _ball.Direction = new Vector2(_ball.Direction.X, -0.001f * _ballMoveSpeedMultiplicator).toPoint();
                    }
                    _collisionWithRacket = true;

                }
                else if (_ball.Position.X < 0)
                {
                    _ball.Direction = new PointF(_ball.Direction.X * -1, _ball.Direction.Y);
                    _enemyScore++;
                    EndingScore = _playerScore - _enemyScore;
                    _ball.Position = new PointF(.2f, .5f);
                    ballCounter++;
                    _ball.Direction = new PointF(BALL_MAX_SPEED * _ballMoveSpeedMultiplicator, BALL_MAX_SPEED * _ballMoveSpeedMultiplicator);
                }
                else if (_ball.Position.X > 1)
                {
                    _ball.Direction = new PointF(_ball.Direction.X * -1, _ball.Direction.Y);
                    _playerScore++;
                    EndingScore = _playerScore - _enemyScore;
                    _ball.Position = new PointF(.8f, .5f);
                    ballCounter++;
                    _ball.Direction = new PointF(-1 * BALL_MAX_SPEED * _ballMoveSpeedMultiplicator, BALL_MAX_SPEED * _ballMoveSpeedMultiplicator);
                }
                else if (_ball.Position.Y <= (FIELD_UPPER_BORDER + ((float)_upperSideDisplayLimitation / 100 * FIELD_SIZE)) ||
                    (_ball.Position.Y * size.Height + _ballSize.Height) >= ((FIELD_LOWER_BORDER - ((float)_lowerSideDisplayLimitation / 100) * FIELD_SIZE) * size.Height))
                {

                    // Only the first frame inside the band reverses Y; the flag blocks further
                    // reversals until the field timer clears it.
                    if (!_collisionWithField)
                    {
                        _ball.Direction = new PointF(_ball.Direction.X, _ball.Direction.Y * -1);
                        _collisionWithField = true;
                    }

                }
            }
        }

        /// <summary>
        /// Paints white when not running, the ending image when the end is reached, and otherwise
        /// the field, gray header, limitation overlays, time, scores and sprites, using the same
        /// vertical mapping as update.
        /// </summary>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new System.Drawing.Rectangle(0, 0, size.Width, size.Height));
            }
            else
            {
                Graphics G = graphics;
                // Feeds the input handler's lower bound with the current height.
                this.dispH = (float)size.Height;
                if (endingCondition())
                {
                    Bitmap image = endingScreen(gameWon(), size);
                    // Centres the ending image at 60% of the width and half the height, scaled by
                    // the shared sprite scaling from update.
                    G.DrawImage(image, new Point((size.Width * 6 / 10) - (int)(image.Width * _smallerSideScaling) / 2, (size.Height / 2) - (int)(image.Height * _smallerSideScaling) / 2));
                }
                else
                {
                    G.DrawImage(_gameBG.Sprite, new System.Drawing.Rectangle(0, (int)(0.18f * size.Height), size.Width, (int)(0.82f * size.Height)));
                    G.FillRectangle(Brushes.Gray, 0, 0, size.Width, (int)(0.18f * size.Height));

                    // Check whether the playing field is limited from above.
                    // If so, paint a somehow transparent barrier(gray) between the playing field and the min + upper limit.
                    // i. e. the space between 0.18f and FIELD_UPPER_BORDER + ((float) upperDisplayLimit / 100 * FIELD_SIZE)
                    G.FillRectangle(new SolidBrush(Color.FromArgb(200, Color.Gray)), 
                        0, 
                        (int)(0.18f * size.Height), 
                        size.Width, 
                        (int)((FIELD_UPPER_BORDER + (float)_upperSideDisplayLimitation / 100 * FIELD_SIZE) * 0.82f * size.Height));


                    // ..from below
                    G.FillRectangle(new SolidBrush(Color.FromArgb(200, Color.Gray)), 
                        0,
                        (int)((FIELD_LOWER_BORDER - (float)_lowerSideDisplayLimitation / 100 * FIELD_SIZE) * 0.82f * size.Height + 0.18f * size.Height), 
                        size.Width, 
                        size.Height);

                    // The font height scales with the width; COLLISION_DELAY is the divisor, so a
                    // width of 900 gives 30 pixels.
                    using (var fnt = new Font("Tahoma", size.Width / COLLISION_DELAY, FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        G.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime, fnt, Brushes.Black, new PointF(size.Width / 2 - 50, .06f * size.Height));
                    }
                    // The player score is drawn at one third of the width and the opponent score
                    // at two thirds, on the top edge of the header.
                    G.DrawString(_playerScore.ToString(), new Font("Tahoma", size.Width / 35), Brushes.Black, new PointF(size.Width / 3, 0));
                    G.DrawString(_enemyScore.ToString(), new Font("Tahoma", size.Width / 35), Brushes.Black, new PointF(size.Width * 2 / 3, 0));

                    // Because the racket sprite is significantly smaller than the actual displayed racket, clipping has to be avoided.
                    // Range between 0.18*size.Height+0.5*sprite height and 0.82*size.Height+0.5*sprite height.


                    float playerDrawingYPosition = 0;
                    // The same edge clamping as update, so the drawn paddle lines up with its hit
                    // rectangle.
                    playerDrawingYPosition = 0;
                    if (_player.Position.Y > 0.88f)
                    {
                        playerDrawingYPosition = (0.7216f) * size.Height + (0.18f * size.Height);
                    }
                    else if (_player.Position.Y < 0.008f)
                    {
                        playerDrawingYPosition = (0.00656f) * size.Height + (0.18f * size.Height);
                    }
                    else
                    {
                        playerDrawingYPosition = _player.Position.Y * 0.82f * size.Height + (0.18f * size.Height);
                    }




                    // The player is drawn with its top half an unscaled sprite height above the
                    // track value, matching playerRect.
                    using (Bitmap drawn = _player.Draw()) G.DrawImage(drawn, (int)(_player.Position.X * size.Width),
                        (int)(playerDrawingYPosition - _player.Sprite.Height / 2f),
                        _player.Sprite.Width * _smallerSideScaling,
                        _player.Sprite.Height * _smallerSideScaling);

                    float opponentDrawingYPosition = 0;
                    opponentDrawingYPosition = 0;
                    if (_opponent.Position.Y > 0.88f)
                    {
                        opponentDrawingYPosition = (0.7216f) * size.Height + (0.18f * size.Height);
                    }
                    else if (_opponent.Position.Y < 0.008f)
                    {
                        opponentDrawingYPosition = (0.00656f) * size.Height + (0.18f * size.Height);
                    }
                    else
                    {
                        opponentDrawingYPosition = _opponent.Position.Y * 0.82f * size.Height + (0.18f * size.Height);
                    }

                    // The opponent is drawn with its top at the track value, matching oppRect.
                    using (Bitmap drawn = _opponent.Draw()) G.DrawImage(drawn, (int)(_opponent.Position.X * size.Width),
                        (int)(opponentDrawingYPosition),
                        _opponent.Sprite.Width * _smallerSideScaling,
                        _opponent.Sprite.Height * _smallerSideScaling);

                    // The ball is not clamped; the fraction is mapped straight into the field
                    // below the header.
                    float ballYPosition = _ball.Position.Y * 0.82f * size.Height + (0.18f * size.Height);
                    using (Bitmap drawn = _ball.Draw()) G.DrawImage(drawn, (int)(_ball.Position.X * size.Width),
                        (int)ballYPosition,
                        _ball.Sprite.Width * _smallerSideScaling,
                        _ball.Sprite.Height * _smallerSideScaling);



                    // Paint a border so the playing field looks like its 3d.
                    G.DrawLine(new Pen(Color.Black, 10.0f), new Point(0, (int)(0.18f * size.Height)), new Point(size.Width, (int)(0.18f * size.Height)));

                }
            }
        }

        /// <summary>
        /// Decides the result shown on the ending screen. When time is up, a tie or lead counts as
        /// a win. Before time is up, a win requires that one score has reached FinalScore and that
        /// the player is not behind. With neither mode active it returns false.
        /// </summary>
        private bool gameWon()
        {
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    if (FinalScore <= _playerScore || FinalScore <= _enemyScore)
                    {
                        if (_playerScore >= _enemyScore)
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        if (_playerScore >= _enemyScore)
                            return true;
                        else
                            return false;
                    }
                }
                else
                {
                    if (FinalScore <= _playerScore || FinalScore <= _enemyScore)
                    {
                        if (_playerScore >= _enemyScore)
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
            }
            else if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    if (_playerScore >= _enemyScore)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _playerScore || FinalScore <= _enemyScore)
                {
                    if (_playerScore >= _enemyScore)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// With time and points both active, either limit ends the game. With neither active it
        /// returns false, so update never stops the game by itself.
        /// </summary>
        private bool endingCondition()
        {
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                else
                {
                    if (FinalScore <= _playerScore || FinalScore <= _enemyScore)
                        return true;
                    else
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
                    return false;
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _playerScore || FinalScore <= _enemyScore)
                    return true;
                else
                    return false;

            }
            return false;

        }

        // Consider all updates from the function above
        public override void updateAllTargets(int timeStep)
        {
            if (_allActors._abortDataCollection)
            {
                return;
            }
            try
            {
                base.updateAllTargets(timeStep);

                if (_player == null || _opponent == null || _ball == null)
                {
                    return;
                }


                if (timeStep == 0)
                {
                    // Step 0 starts a new recording, so ball numbering begins again at Ball-0.
                    ballCounter = 0;
                }

                // Calculate all positional datapoints here. Every calculation here follows the#
                // same routine as its used in the original version as shown above.

                RectangleF playerRectTrackRef = new RectangleF((_player.Position.X * sizeTrack.Width + _player._Sprite_Size_Width / 2f)/ sizeTrack.Width,
                    (playerYValueTrack - _player._Sprite_Height / 2f)/ sizeTrack.Height,
                    (0.001f) * _player._Sprite_Width * _smallerSideScaling/ sizeTrack.Width,
                    _player._Sprite_Height * _smallerSideScaling/ sizeTrack.Height);

                RectangleF oppRectTrackRef = new RectangleF((_opponent.Position.X * sizeTrack.Width + _opponent._Sprite_Size_Width / 2f)/ sizeTrack.Width,
                    opponentYValueTrack/ sizeTrack.Height,
                    (0.001f) * _opponent._Sprite_Width * _smallerSideScaling/ sizeTrack.Width,
                    _opponent._Sprite_Height * _smallerSideScaling/ sizeTrack.Height);

                RectangleF ballRectTrackRef = new RectangleF((_ball.Position.X + _ball.Direction.X * .5f) * sizeTrack.Width/ sizeTrack.Width,
                    (_ball.Position.Y * 0.82f * sizeTrack.Height + (0.18f * sizeTrack.Height))/ sizeTrack.Height,
                    _ball._Sprite_Width * _smallerSideScaling/ sizeTrack.Width,
                    _ball._Sprite_Height * _smallerSideScaling/ sizeTrack.Height);

                // Add the values fo the rectangles (_Width, _Height) and their X and Y values to our
                // ActorCollection. Every list component is refering to the database name in a field
                // and renders in a document head name in our XML file :3

                _allActors.addInfo(timeStep,
                    "Player",
                    new string[] { "P-X", "P-Y", "P-W", "P-H" },
                    new string[] { playerRectTrackRef.X + "", playerRectTrackRef.Y + "", playerRectTrackRef.Width + "", playerRectTrackRef.Height + "" });

                _allActors.addInfo(timeStep,
                    "Opponent",
                    new string[] { "O-X", "O-Y", "P-W", "P-H" },
                    new string[] { oppRectTrackRef.X + "", oppRectTrackRef.Y + "", oppRectTrackRef.Width + "", oppRectTrackRef.Height + "" });

                _allActors.addInfo(timeStep,
                    "Ball-" + ballCounter,
                    new string[] { "B-" + ballCounter + "-X", "B-" + ballCounter + "-Y", "B-" + ballCounter + "-W", "B-" + ballCounter + "-H" },
                    new string[] { ballRectTrackRef.X + "", ballRectTrackRef.Y + "", ballRectTrackRef.Width + "", ballRectTrackRef.Height + "" });
            }
            catch (Exception ex)
            {

                _allActors._abortDataCollection = true;
                Trace.WriteLine(String.Format("{0}: Proble while collecting GameData: {1}", DateTime.Now, ex.ToString()));
                MessageBox.Show("Problem while collecting GameData: " + ex.ToString());
            }
        }
        #region DifficultyFactor

        /// <summary>
        /// A weighted sum of four settings; a missing key counts as 0, and a present value must be
        /// a boxed int, or the cast throws. If getComparisonParameter yields its second argument,
        /// Ballspeed 5 with no other keys gives 5 * 10.874125 = 54.37.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float ballSpeed = 0.0f;
            if (properties.ContainsKey("Ballspeed"))
            {
                ballSpeed = (int)properties["Ballspeed"];
            }
            float enemySpeed = 0.0f;
            if (properties.ContainsKey("Enemyspeed"))
            {
                enemySpeed = (int)properties["Enemyspeed"];
            }
            float upperTrack = 0.0f;
            if (properties.ContainsKey("UpperTrack"))
            {
                upperTrack = (int)properties["UpperTrack"];
            }
            float lowerTrack = 0.0f;
            if (properties.ContainsKey("LowerTrack"))
            {
                lowerTrack = (int)properties["LowerTrack"];
            }

            ballSpeed = ballSpeed * getComparisonParameter("PG_Ballspeed", 10.874125f);
            enemySpeed = enemySpeed * getComparisonParameter("PG_Enemyspeed", -18.603619f);
            upperTrack = upperTrack * getComparisonParameter("PG_UpperTrack", 3.1985693f);
            lowerTrack = lowerTrack * getComparisonParameter("PG_LowerTrack", -1.4657426f);


            return (ballSpeed + enemySpeed + upperTrack + lowerTrack);
        }

        #endregion
    }
}
