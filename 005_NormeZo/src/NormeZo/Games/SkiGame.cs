/*
 * Runs a vertically scrolling ski game: device input steers a skier sideways and changes speed,
 * while a track with two lane edges scrolls past. The nested TrackGenerator builds each track part
 * from one of nine fixed point layouts and derives the left and right lanes from the centre line.
 * load builds a first part and appends a second. In endless mode, update appends another part
 * whenever a closing point is passed. Each frame, update moves the track position, trees and
 * clocks, and draw renders the visible window through trackZoomer, then samples the screen to set
 * the on-track flag that the next update uses.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Linq;
using NormeZo.MbpDevice;
using NormeZo.Properties;
using System.IO;

namespace NormeZo.Games
{
    /// <summary>
    /// Holds all state for one run. load must succeed before update, draw or updateAllTargets run,
    /// because they index the track, lane and tree lists that load creates. The input handler is
    /// the only entry point that checks for an unloaded game, by testing _car.
    /// </summary>
    class SkiGame : MBP_Addon1Game
    {
        #region Variables for the artist

        /// <summary>
        /// Skier sprite. Its Position is in fractions of the panel size: X comes from the input and
        /// Y is fixed at 0.5. Draw places the sprite's top-left corner at Position, so the
        /// collision and sampling code add parts of the sprite size to reach its middle.
        /// </summary>
        private GameEntity _car;
        /// <summary>
        /// Full-panel background, painted once in load and stretched to the current panel size on
        /// every frame.
        /// </summary>
        private GameEntity _gameBG;
        /// <summary>
        /// Ratios of the panel to a 640 by 480 reference, recomputed each running update by
        /// calculateSmallerSide. _smallerSideScaling holds the smaller of the two and is used to
        /// centre the ending screen.
        /// </summary>
        private float _scalingWidth = 1f;
        private float _scalingHeight = 1f;
        private float _smallerSideScaling = 1f;
        private int _smallerSideLength;

        #endregion

        #region game logic variables

        /// <summary>
        /// Count of track points the skier has passed after the first second of play. It also
        /// triggers a tree or hut spawn at every multiple of five and is copied to EndingScore.
        /// </summary>
        private int _playerScore;
        /// <summary>
        /// _gameTime is the total running clock and the basis for time-limited endings.
        /// _gameEndTimer only runs after an ending condition holds, to delay the call to stop.
        /// </summary>
        private GameTime _gameTime;
        private GameTime _gameEndTimer;
        /// <summary>
        /// Off-track and on-track time accumulators. They are the same objects published through
        /// TimeOffField and TimeOnField.
        /// </summary>
        private GameTime _grasTime;
        private GameTime _streetTime;
        /// <summary>
        /// A track vertex in normalised coordinates. X is a fraction of the panel width and Y is a
        /// distance along the course, where each part's Start has the largest Y and its closing
        /// point the smallest. Type can be reassigned, which is how a part's closing point becomes
        /// a joint when the next part is appended.
        /// </summary>
        public class TrackPoint
        {
            private PointF _position;
            private TrackType _type;

            public PointF Position{ get { return _position; } }
            public TrackType Type{ get { return _type; } set { _type = value; } }

            /// <summary>
            /// Start opens a generated part, and Finish or Intermedian closes it. trackZoomer stops
            /// walking at Start and Finish but crosses Intermedian. update appends a new part on
            /// reaching either closing type, and endingCondition ends a finite run at Finish.
            /// </summary>
            public enum TrackType { Straight, CurveLeft, CurveRight, Start, Finish, Intermedian };

            public TrackPoint(PointF position, TrackType type)
            {
                _position = position;
                _type = type;
            }
            /// <summary>
            /// Keeps another point's position under a new type. PointF is a struct, so the position
            /// is copied and later changes to either point do not reach the other.
            /// </summary>
            public TrackPoint(TrackPoint point, TrackType type)
            {
                _position = point.Position;
                _type = type;
            }
            /// <summary>
            /// Divides X by maxValue, turning an absolute X into a fraction of that value. Under
            /// float rules a zero maxValue gives infinity or NaN rather than an exception.
            /// </summary>
            public void NormalizeX(float maxValue)
            {
                _position.X = _position.X / maxValue;
            }
        }
        /// <summary>
        /// _track is the centre line and the lanes are its offset edges. The three lists are kept
        /// index-aligned, one lane point per centre point, because _lastPassedPoint and the
        /// interpolation code index all three with the same number.
        /// </summary>
        private LinkedList<TrackPoint> _track, _leftLane, _rightLane;
        /// <summary>
        /// Track Y shown at the top edge of the panel. It falls as the skier advances. The skier's
        /// row sits at this value plus 0.5, since the skier is drawn at half the panel height and
        /// trackZoomer maps Y to (Y - position) times the height.
        /// </summary>
        private float _currentTrackPosition;
        /// <summary>
        /// Total Y span generated so far. It is passed as lastTrackPosition so each new part starts
        /// where the previous one ended. Example: after load it is 1.9 + 1.9 = 3.8, so the next
        /// part runs from Y -1.9 down to -3.8.
        /// </summary>
        private float _currentTrackLength;
        /// <summary>
        /// _currentMovespeed is in track units per millisecond and is clamped between _minMoveSpeed
        /// and _maxMoveSpeed by the input handler. _trackWidth is each lane's X offset from the
        /// centre line. _slowAmount multiplies the distance covered while the skier is off the
        /// track.
        /// </summary>
        private float _currentMovespeed, _maxMoveSpeed, _minMoveSpeed, _trackWidth, _slowAmount;
        private TrackGenerator _trackGenerator;
        /// <summary>
        /// Records which looping sound is playing, so update starts or stops each loop only when
        /// the on-track state changes instead of restarting it every frame.
        /// </summary>
        private bool _skiOnTrackSoundPlaying, _skiOnSnowSoundplaying;
        private Random _rnd;
        private bool _endlessTrack;
        /// <summary>
        /// Multiplies every lateral offset in the level layouts. At 0 every level runs straight
        /// down the centre.
        /// </summary>
        private float _centerShiftFactor;
        /// <summary>
        /// X of the track centre, as a fraction of the panel width.
        /// </summary>
        private float _moveCenter;
        /// <summary>
        /// Positions of spawned trees and huts, index-aligned with _environmentGraphics, which
        /// holds their sprites. Adds and removes must happen at the same index in both lists,
        /// because drawing and collision pair them by index.
        /// </summary>
        private LinkedList<PointF> _treeList;
        private LinkedList<GameEntity> _environmentGraphics;
        #endregion

        #region Member Variables
        /// <summary>
        /// Index of the next point to test for having been passed, used on all three track lists.
        /// update raises it by at most one per call, so several points crossed in one frame are
        /// counted over the following frames.
        /// </summary>
        private int _lastPassedPoint;
        /// <summary>
        /// Latch so only one object spawns for each multiple of five. It is cleared again once the
        /// score is no longer a multiple of five.
        /// </summary>
        private bool treeWasSpawned;
        /// <summary>
        /// Written at the end of draw and read by the following update, so speed, timers and sounds
        /// react to the previous frame's sample. It is false until the first draw, which means the
        /// first moves use the slowed rate.
        /// </summary>
        private bool isCarOnTrack;
        /// <summary>
        /// Option flags copied in load: whether the off-track loop sound plays, and whether
        /// touching a tree or hut ends the game.
        /// </summary>
        private bool playOnSnowSound, carCanCollide;
        /// <summary>
        /// Set by a collision. update and draw treat it like a met ending condition, and draw adds
        /// the forced-ending message while it is set.
        /// </summary>
        private bool endGame;
        /// <summary>
        /// Milliseconds left in the starting countdown: 4500 when sounds are on, 0 otherwise.
        /// Neither ski loop sound starts until it reaches 0.
        /// </summary>
        private int _StartSoundTime;
        private bool _startSoundPlaying;
        /// <summary>
        /// Also the prefix of the parameter keys that calcDifficultyFactor looks up.
        /// </summary>
        public override string ShortName { get { return "SKG"; } }
        #endregion


        /// <summary>
        /// Only sets the display texts. All game state is built in load.
        /// </summary>
        public SkiGame()
        {
            Name = Resource.S_SkiGame_Name;
            Description = Resource.S_SkiGame_Description;
        }    
        /// <summary>
        /// Builds track parts as linked lists ordered from the Start point, which has the largest
        /// Y, to the closing point, which has the smallest Y. It also derives the two lane lists
        /// from each centre list. LeftLane and RightLane are replaced on every generation, so
        /// callers must read them straight after calculateTrack or addTrackPart.
        /// </summary>
        private class TrackGenerator
        {
            private float _trackWidth;
            private float _trackCenterShift;
            private float _trackLength;
            /// <summary>
            /// Matches the 22 points that each of the nine level layouts in choosePart produces.
            /// </summary>
            private const int NUMBER_OF_POINTS = 22;
            private const float MAX_ANGLE = 1.6580628f;
            private const float MIN_ANGLE = 1.4835298f;
            private const int MIN_TRACK_PARTS = 10;
            private LinkedList<TrackPoint> leftLaneResult, centerResult, rightLaneResult;
            private bool _endlessTrack;
            private float _centerShiftFactor;

            /// <summary>
            /// calculateTrack sets this to the Start Y of the first part, which is 1.9 for every
            /// level. addTrackPart leaves it unchanged, so callers add it once for each part they
            /// append.
            /// </summary>
            public float TrackLength { get { return _trackLength; } }
            public int NumberOfPoints { get { return NUMBER_OF_POINTS; } }
            public LinkedList<TrackPoint> LeftLane { get { return leftLaneResult; } }
            public LinkedList<TrackPoint> CenterTrack { get { return centerResult; } }
            public LinkedList<TrackPoint> RightLane { get { return rightLaneResult; } }
            public Random rnd = new Random();

            /// <summary>
            /// Stores the lane offset, track centre and shift factor that every later part uses.
            /// The length passed in is overwritten by calculateTrack.
            /// </summary>
            public TrackGenerator(float TrackWidth, float Tracklength, float TrackCenterShift, bool endlessTrack, float centerShiftFactor)
            {
                _trackLength = Tracklength;
                _trackCenterShift = TrackCenterShift;
                _trackWidth = TrackWidth;
                _centerShiftFactor = centerShiftFactor;
                
                leftLaneResult = new LinkedList<TrackPoint>();
                centerResult = new LinkedList<TrackPoint>();
                rightLaneResult = new LinkedList<TrackPoint>();

                _endlessTrack = endlessTrack;
            }

            /// <summary>
            /// Builds new lane lists by moving each centre point's X by minus and plus the track
            /// width, keeping its Y and type, so the lanes stay index-aligned with the centre list.
            /// Example: centre X 0.5 with width 0.15 gives lane points at 0.35 and 0.65. The
            /// previous lane lists are replaced, not extended.
            /// </summary>
            private void calculateSideTracks(LinkedList<TrackPoint> centerTrack)
            {
                leftLaneResult = new LinkedList<TrackPoint>();
                rightLaneResult = new LinkedList<TrackPoint>();

                foreach (TrackPoint point in centerTrack)
                {
                    leftLaneResult.AddLast(new TrackPoint(new PointF(point.Position.X - _trackWidth, point.Position.Y), point.Type));
                    rightLaneResult.AddLast(new TrackPoint(new PointF(point.Position.X + _trackWidth, point.Position.Y), point.Type));
                }
            }
            private void orderListInYDirection(LinkedList<TrackPoint> list)
            {
                int numberOfElements = list.Count;
            }

            #region different variations for addRoadPart
            /// <summary>
            /// These overloads fill in what is not given. A random level from 1 to 9 is used when
            /// none is given, because Next(9) returns 0 to 8. lastTrackPosition defaults to 0. The
            /// centre and shift factor come from the constructor.
            /// </summary>
            private LinkedList<TrackPoint> choosePart()
            {
                return choosePart(this.rnd.Next(9)+ 1, 0);
            }
            private LinkedList<TrackPoint> choosePart(int levelNumber)
            {
                return choosePart(levelNumber, 0);
            }
            private LinkedList<TrackPoint> choosePart(float lastTrackPosition)
            {
                return this.choosePart(rnd.Next(9) + 1, lastTrackPosition);
            }
            private LinkedList<TrackPoint> choosePart(int levelNumber, float lastTrackPosition)
            {
                return choosePart(levelNumber, lastTrackPosition, _trackCenterShift, _centerShiftFactor);
            }
            #endregion

            /// <summary>
            /// Builds one part with AddFirst in rising Y, so the Start point, added last at Y 1.9,
            /// ends up first and the closing point at Y 0 ends up last. Every Y is shifted down by
            /// lastTrackPosition, so parts stack end to start. Each X is the centre plus a
            /// level-specific offset times centerShiftFactor. Example: level 1 with centre 0.5,
            /// factor 1 and lastTrackPosition 1.9 reaches X 0.3 between Y -1.1 and -0.7.
            /// </summary>
            private LinkedList<TrackPoint> choosePart(int levelNumber, float lastTrackPosition, float movementCenter, float centerShiftFactor)
            {
                LinkedList<TrackPoint> EntireTrack = new LinkedList<TrackPoint>();

                switch (levelNumber)
                {
                    // Level 1 bends left (smaller X): the offset grows from 0.05 at Y 0.2 to 0.2
                    // from Y 0.8 to 1.2, then eases back to 0.05 near Y 1.8. The ends, at Y 0 to
                    // 0.15 and at 1.9, sit on the centre.
                    case 1:
                        #region level 1
                        // The closing point is Intermedian only for the first part of an endless
                        // track, where lastTrackPosition is 0. Appended parts always close with
                        // Finish, which update relabels when it appends the next part.
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.15f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.07f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.09f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.16f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.18f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.18f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.15f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.07f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 2 uses the same offsets as level 1 but to the right. The one exception
                    // is the point at Y 1.85, which sits at +0.02 instead of -0.05.
                    case 2:
                        #region level 2
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.15f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.07f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.09f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.16f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.18f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.18f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.15f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.07f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.02f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 3 stays centred up to Y 0.4, then alternates sides: left near 0.6 to
                    // 0.7, right at 0.8, left 0.1 from 0.9 to 1.0, right 0.08 to 0.1 from 1.05 to
                    // 1.25, and finally left 0.2 from 1.6 to 1.85 before the centred Start.
                    case 3:
                        #region level 3
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.05f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.65f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.02f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 1.15f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.25f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.03f * centerShiftFactor), 1.35f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.55f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.65f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 4 switches hard between sides: right 0.2 from Y 0.3 to 0.5, left 0.2
                    // from 0.6 to 0.8, near the centre around 0.9 to 1.0, right 0.1 from 1.05 to
                    // 1.2, back through the centre at 1.4, and left 0.2 from 1.6 to 1.8.
                    case 4:
                        #region level 4
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 5 makes one smooth right bend. The offset rises from 0.01 at Y 0.2 to
                    // 0.2 from Y 0.85 to 0.95, then falls back to 0.03 at Y 1.8.
                    case 5:
                        #region level 5
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.01f * centerShiftFactor), 0.2f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.15f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.17f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.17f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.17f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.15f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.12f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.07f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.03f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 6 keeps every point on the centre, so it is a straight run whatever
                    // centerShiftFactor is.
                    case 6:
                        #region level 6
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.05f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.65f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.15f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.25f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.35f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.55f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.65f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 7 has level 5's offsets on the left side, making one smooth left bend
                    // of up to 0.2 times the factor.
                    case 7:
                        #region level 7
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.01f * centerShiftFactor), 0.2f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.15f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.17f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.17f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.17f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.15f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.12f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.07f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.03f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 8 is level 3 mirrored: every offset has the opposite sign at the same
                    // Y.
                    case 8:
                        #region level 8
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.05f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.65f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.02f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 1.15f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.25f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.03f * centerShiftFactor), 1.35f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.55f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.65f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    // Level 9 is level 4 mirrored: every offset has the opposite sign at the same
                    // Y.
                    case 9:
                        #region level 9
                        if (_endlessTrack && lastTrackPosition == 0)
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0 - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.0f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        EntireTrack.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        #endregion
                        break;
                    default:
                        // Any level outside 1 to 9 throws. The random overloads cannot reach this
                        // case, because they only draw 1 to 9.
                        throw new Exception("Non-existent car-racing game level chosen");
                }
                return EntireTrack;
            }
            /// <summary>
            /// Generates a first part from a random level at lastTrackPosition 0, makes it the
            /// centre list, records its Start Y (1.9) as TrackLength and rebuilds the lanes. The
            /// game keeps and extends the very list objects that CenterTrack, LeftLane and
            /// RightLane return after this call.
            /// </summary>
            public void calculateTrack()
            {
                LinkedList<TrackPoint> part = new LinkedList<TrackPoint>(choosePart());
                centerResult = part;

                _trackLength = centerResult.First.Value.Position.Y;

                calculateSideTracks(centerResult);
            }

            /// <summary>
            /// Same as calculateTrack but with a fixed level. A level outside 1 to 9 throws from
            /// choosePart.
            /// </summary>
            public void calculateTrack(int levelNumber)
            {
                LinkedList<TrackPoint> part = new LinkedList<TrackPoint>(choosePart(levelNumber));
                centerResult = part;

                _trackLength = centerResult.First.Value.Position.Y;

                calculateSideTracks(centerResult);
            }
            /// <summary>
            /// Generates a random part starting at lastTrackPosition and drops its Start point,
            /// which would share its Y with the previous part's closing point. Example:
            /// lastTrackPosition 1.9 leaves 21 points from just below Y 0 down to -1.9. The lanes
            /// are rebuilt for these 21 points only.
            /// </summary>
            public LinkedList<TrackPoint> addTrackPart(float lastTrackPosition)
            {
                LinkedList<TrackPoint> trackPart = new LinkedList<TrackPoint>(choosePart(lastTrackPosition));
                trackPart.RemoveFirst();
                calculateSideTracks(trackPart);
                return trackPart;
            }
            /// <summary>
            /// Like the random version but for a fixed level. It also drops the closing point, so
            /// the 20 returned points carry no Finish or Intermedian marker.
            /// </summary>
            public LinkedList<TrackPoint> addTrackPart(int levelNumber, float lastTrackPosition)
            {
                LinkedList<TrackPoint> trackPart = new LinkedList<TrackPoint>(choosePart(levelNumber, lastTrackPosition));
                trackPart.RemoveFirst();
                trackPart.RemoveLast();
                calculateSideTracks(trackPart);
                return trackPart;
            }
            /// <summary>
            /// This Method calculates the intermedian points for a straight line path.
            /// xChange the x coordinate value by which the xValue of the trackpoints changes in a linar way over the defined path length
            /// yChange the y coordinate value by which the yValue of the trackpoints changes in a linar way over the defined path length
            /// numberOfPoints defines the number of points the method should calculate (one Start point, numberOfPoints calculated points, one end point, numberOfPoints % 3 == 1 when entering numberOfPoints)
            /// </summary>
            /// <param name="lineStartPoint"></param>
            /// <param name="xChange"></param>
            /// <param name="yChange"></param>
            /// <param name="numberOfPoints"></param>
            /// <returns></returns>
            private LinkedList<TrackPoint> calculateLine(TrackPoint lineStartPoint, float xChange, float yChange, int numberOfPoints)
            {
                // numberOfPoints must be at least 7 and one more than a multiple of three (7, 10,
                // 13 and so on). Otherwise a notice is shown and an empty list is returned, so
                // callers get no exception and must handle an empty result.
                if (numberOfPoints % 3 != 1 || numberOfPoints < 7)
                {
                    NotifyForm.Show("Wrong number of Trackpoints the number should be (n%3) == 1");
                    return new LinkedList<TrackPoint>(); 
                }
                LinkedList<TrackPoint> result = new LinkedList<TrackPoint>();
                TrackPoint startPoint = new TrackPoint(lineStartPoint, TrackPoint.TrackType.Straight);
                result.AddFirst(startPoint);
                // Spreads the points evenly: point i lies i/numberOfPoints of the way along
                // (xChange, yChange). Example: with 7 points and a yChange of 0.7, the middle
                // points get Y offsets 0.1 to 0.6 and the end point 0.7, eight points in all.
                for (int i = 1; i < numberOfPoints; i++)
                {
                    TrackPoint newPoint = new TrackPoint(new PointF(startPoint.Position.X + ((xChange * i) / numberOfPoints), startPoint.Position.Y + ((yChange * i) / numberOfPoints)),TrackPoint.TrackType.Straight);
                    result.AddLast(newPoint);
                }
                TrackPoint endPoint = new TrackPoint(new PointF(startPoint.Position.X + xChange, startPoint.Position.Y + yChange), TrackPoint.TrackType.Straight);
                result.AddLast(endPoint);
                return result;
            }
            /// <summary>
            /// This Method calculates the intermedian points of an straight line.
            /// Length defines the overall Length of the straight line part 
            /// angle defines the angle of the straight line
            /// numberOfPoints defines the number of points the method should calculate (one Start point, numberOfPoints calculated points, one end point, numberOfPoints % 3 == 1 when entering numberOfPoints)
            /// </summary>
            /// <param name="Length"></param>
            /// <param name="angle"></param>
            /// <param name="lineStartPoint"></param>
            /// <param name="numberOfPoints"></param>
            /// <returns></returns>
            private LinkedList<TrackPoint> calculateLine(float Length, float angle, TrackPoint lineStartPoint, int numberOfPoints)
            {
                if (numberOfPoints % 3 != 1 || numberOfPoints < 7)
                {
                    NotifyForm.Show("Wrong number of Trackpoints the number should be (n%3) == 1");
                    return new LinkedList<TrackPoint>(); 
                }
                LinkedList<TrackPoint> result = new LinkedList<TrackPoint>();
                TrackPoint startPoint = new TrackPoint(lineStartPoint, TrackPoint.TrackType.Straight);
                result.AddFirst(startPoint);
                for (int i = 1; i < numberOfPoints; i++)
                {
                    float xChange = (float)(Math.Sin(angle) / ((i * Length) / numberOfPoints));
                    float yChange = (i * Length) / numberOfPoints;
                    TrackPoint newPoint = new TrackPoint(new PointF(lineStartPoint.Position.X + xChange, lineStartPoint.Position.Y + yChange),TrackPoint.TrackType.Straight);
                    result.AddLast(newPoint);
                }
                float xLengthChange = (float)(Math.Tan(angle) * Length);
                float yLengthChange = Length;
                TrackPoint endPoint = new TrackPoint(new PointF(lineStartPoint.Position.X + xLengthChange, lineStartPoint.Position.Y + yLengthChange), TrackPoint.TrackType.Straight);
                result.AddLast(endPoint);
                return result;
            }
            /// <summary>
            /// This Method calculates the intermedian points of an curve.
            /// Length defines the Length of the total curve part
            /// angle defines the end angle of the curve
            /// leftCurve defines the curve direction
            /// numberOfPoints defines the number of points the method should calculate (one Start point, numberOfPoints calculated points, one end point, numberOfPoints % 3 == 1 when entering numberOfPoints)
            /// </summary>
            /// <param name="Length"></param>
            /// <param name="angle"></param>
            /// <param name="curveStartPoint"></param>
            /// <param name="numberOfPoints"></param>
            /// <returns></returns>
            private LinkedList<TrackPoint> calculateCurve(float Length, float angle, TrackPoint curveStartPoint, Boolean leftCurve, int numberOfPoints)
            {
                if (numberOfPoints % 3 != 1 || numberOfPoints < 7)
                {
                    NotifyForm.Show("Wrong number of Trackpoints the number should be (n%3) == 1 ");
                    return new LinkedList<TrackPoint>(); 
                }

                LinkedList<TrackPoint> CurveTrackList = new LinkedList<TrackPoint>();
                // The middle point lies half the length along Y and is pushed sideways by
                // tan(angle) times half the length. The push is positive for a left curve and
                // negated for a right one. The start and end points keep the start X.
                float xAxisChange = (float)(Math.Tan(angle) * (Length / 2));
                if (!leftCurve)
                    xAxisChange *= -1;
                TrackPoint startPoint = new TrackPoint(curveStartPoint, leftCurve ? (TrackPoint.TrackType.CurveLeft) : (TrackPoint.TrackType.CurveRight));
                TrackPoint midPoint = new TrackPoint(new PointF(curveStartPoint.Position.X + xAxisChange, curveStartPoint.Position.Y + (Length / 2)), leftCurve ? (TrackPoint.TrackType.CurveLeft) : (TrackPoint.TrackType.CurveRight));
                TrackPoint endPoint = new TrackPoint(new PointF(curveStartPoint.Position.X, curveStartPoint.Position.Y + Length), leftCurve ? (TrackPoint.TrackType.CurveLeft) : (TrackPoint.TrackType.CurveRight));
                CurveTrackList.AddFirst(startPoint);
                // Number of steps per half. Example: numberOfPoints 7 gives (8 / 2) - 1 = 3, so
                // each loop adds 2 points, and with start, middle and end the list holds 7 points.
                int numberOfPointsInCurve = (numberOfPoints + 1) / 2 - 1;
                for (int i = 1; i < numberOfPointsInCurve; i++)
                {
                    float xPointChangeSecondHalf = midPoint.Position.X + (1 - (float)i / numberOfPointsInCurve * (midPoint.Position.X - endPoint.Position.X));
                    float yPointChangeSecondHalf = midPoint.Position.Y + (float)i / numberOfPointsInCurve * (midPoint.Position.Y - endPoint.Position.Y);
                    TrackPoint newPointSecondHalf = new TrackPoint(new PointF(xPointChangeSecondHalf, yPointChangeSecondHalf), leftCurve ? (TrackPoint.TrackType.CurveLeft) : (TrackPoint.TrackType.CurveRight));
                    CurveTrackList.AddLast(newPointSecondHalf);
                }
                CurveTrackList.AddLast(midPoint);
                for (int i = 1; i < numberOfPointsInCurve; i++)
                {
                    float xPointChangeFirstHalf = curveStartPoint.Position.X + (float)i / numberOfPointsInCurve * (curveStartPoint.Position.X - midPoint.Position.X);
                    float yPointChangeFirstHalf = curveStartPoint.Position.Y + (1 - (float)i / numberOfPointsInCurve * (curveStartPoint.Position.Y - midPoint.Position.Y));
                    TrackPoint newPointFirstHalf = new TrackPoint(new PointF(xPointChangeFirstHalf, yPointChangeFirstHalf), leftCurve ? (TrackPoint.TrackType.CurveLeft) : (TrackPoint.TrackType.CurveRight));
                    CurveTrackList.AddLast(newPointFirstHalf);
                }
                CurveTrackList.AddLast(endPoint);
                return CurveTrackList;
            }
        }
        /// <summary>
        /// This Method loads the game into the Game class. IsCompletelyLoaded will be true if loading succeeded.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="loadComplete"></param>
        public override void load(XElement options, bool loadComplete)
        {
            // Stays false unless every step below completes. The catch swallows any exception and
            // leaves it false, which is how callers learn that loading failed.
            IsCompletelyLoaded = false;

            try
            {
                //get advanced options on first load
                if (AdvancedOptions == null)
                {
                    // The options object is created once and kept across loads. Each load then
                    // refills it from the XML options and refreshes its database-related settings.
                    AdvancedOptions = new SkiAdvancedOptions();
                    (AdvancedOptions as SkiAdvancedOptions).optionsReferDatabaseInformation();
                }
                (AdvancedOptions as SkiAdvancedOptions).fillOptions(AdvancedOptions as SkiAdvancedOptions, options);
                (AdvancedOptions as SkiAdvancedOptions).optionsReferDatabaseInformation();

                // Without a full licence, individual sensitivity is switched off and its checkbox
                // and slider are disabled before the values are read below.
                if (!Program.License.IsFullLicense)
                {
                    UseIndividualSensitivity = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                //register event for changes in the sensitivity
                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += new EventHandler(SensitivityChanged);
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(UseIndividualSensitivityChanged);
                // The current sensitivity settings are copied after subscribing, so later changes
                // reach the game only through the two handlers.
                UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                playOnSnowSound = (AdvancedOptions as SkiAdvancedOptions).offRoadSound.Checked;
                carCanCollide = (AdvancedOptions as SkiAdvancedOptions).carColliding.Checked;
                //initialize the ski player and the environment
                Bitmap carImage = new Bitmap(Resources.SkiFahrer, new Size(93, 108));
                // The skier sprite is scaled to 93 by 108 pixels. This size also sets the
                // collision box in update and the sampled pixel in carOnTrack.
                _car = new GameEntity(carImage);
                // The background bitmap has a fixed size and is stretched to the panel in draw, so
                // its pixel size does not affect the layout.
                Bitmap environmentBitmap = new Bitmap(800, 640);
                Graphics environmentGrapics = Graphics.FromImage(environmentBitmap);

                environmentGrapics.FillRectangle(Brushes.WhiteSmoke,0, 0, environmentBitmap.Width, environmentBitmap.Height);

                _gameBG = new GameEntity(environmentBitmap);
                _rnd = new Random();
                treeWasSpawned = false;
                _skiOnSnowSoundplaying = false;
                _skiOnTrackSoundPlaying = false;
                _playerScore = 0;

                _gameTime = new GameTime(0, 0, 0);
                _gameTime.changeFormat(false, true, true);

                _grasTime = new GameTime(0, 0, 0);
                _streetTime = new GameTime(0, 0, 0);
                // These properties refer to the same GameTime objects that update advances, and
                // update assigns them again after each change.
                TimeOnField = this._streetTime;
                TimeOffField = this._grasTime;
                
                _gameEndTimer = new GameTime(0, 0, 0);

                // Options become normalised units. trackWidth 15 puts each lane 0.15 of the panel
                // width from the centre. slowAmount 2 gives 0.5 / 2 = 0.25, so the skier covers a
                // quarter of the distance while off the track.
                _trackWidth = ((float)(AdvancedOptions as SkiAdvancedOptions).trackWidth.Value) / 100.0f;
                _slowAmount = 0.5f / ((float)(AdvancedOptions as SkiAdvancedOptions).slowAmount.Value);

                // Speeds are track units per millisecond. Example: maxSpeed 10 gives 0.0005, or
                // 0.5 units per second, so a 1.9-unit part takes 3.8 s. minSpeed 10 gives 0.0002.
                _maxMoveSpeed = (AdvancedOptions as SkiAdvancedOptions).maxSpeed.Value / 20000.0f;
                _minMoveSpeed = (AdvancedOptions as SkiAdvancedOptions).minSpeed.Value / 50000.0f;
                // centerShift 5 gives a factor of 1, so the level offsets apply as written, up to
                // 0.2 of the width. moveCenter 5 puts the track centre at mid-panel.
                _centerShiftFactor = (float)(AdvancedOptions as SkiAdvancedOptions).centerShift.Value / 5.0f;
                _moveCenter = (float)(AdvancedOptions as SkiAdvancedOptions).moveCenter.Value / 10.0f;
                _endlessTrack = (AdvancedOptions as SkiAdvancedOptions)._endlessTrackCheck.Checked;
                
                // The length passed here is overwritten when calculateTrack runs below.
                _trackGenerator = new TrackGenerator(_trackWidth, 9001, _moveCenter, _endlessTrack, _centerShiftFactor);

                // Shows the wait cursor while the first part is generated and then restores the
                // previous cursor.
                Cursor lastCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                _trackGenerator.calculateTrack();
                Cursor.Current = lastCursor;

                // These are the generator's own list objects, which the game extends from here on.
                // The lane references must be taken before addTrackPart runs, because it replaces
                // the generator's lane lists.
                _track = _trackGenerator.CenterTrack;
                _leftLane = _trackGenerator.LeftLane;
                _rightLane = _trackGenerator.RightLane;
                _lastPassedPoint = 0;
                // Starting at 1.9 - 1 = 0.9 puts the Start point at the bottom edge, (1.9 - 0.9)
                // times the height, and the skier row at track Y 1.4.
                _currentTrackPosition = (float)_trackGenerator.TrackLength - 1f;
                _currentTrackLength = _trackGenerator.TrackLength;
                _treeList = new LinkedList<PointF>();
                _environmentGraphics = new LinkedList<GameEntity>();
                // Relabels the first part's closing point as Intermedian, so neither
                // endingCondition nor trackZoomer's forward walk treats the joint to the second
                // part as the end of the track.
                _track.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                _leftLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                _rightLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                // Appends a second part straight away, so track exists beyond the first part's
                // end. Its lane parts are read immediately because the next generation would
                // replace them.
                LinkedList<TrackPoint> _newTrackPart = _trackGenerator.addTrackPart(_currentTrackLength);
                LinkedList<TrackPoint> _newLeftLanePart = _trackGenerator.LeftLane;
                LinkedList<TrackPoint> _newRightLanePart = _trackGenerator.RightLane;


                // Appends point by point at the same index in all three lists, which keeps the
                // centre and lane lists aligned for _lastPassedPoint.
                for (int i = 0; i < _newTrackPart.Count; i++)
                {
                    _track.AddLast(_newTrackPart.ElementAt(i));
                    _leftLane.AddLast(_newLeftLanePart.ElementAt(i));
                    _rightLane.AddLast(_newRightLanePart.ElementAt(i));
                }
                // TrackLength still holds the first part's 1.9, so the total becomes 3.8.
                _currentTrackLength += _trackGenerator.TrackLength;

                _startSoundPlaying = false;

                // The 4500 ms countdown only applies with sounds on. Without sounds the game moves
                // straight to its normal sound handling, which then stays silent.
                if (this.PlaySounds)
                {
                    _StartSoundTime = 4500;
                }
                else
                {
                    _StartSoundTime = 0;
                }

                endGame = false;

                // LoadCompleted fires when the LoadAsync call in update has finished loading the
                // starting beep.
                soundPlayer.LoadCompleted += new AsyncCompletedEventHandler(soundPlayer_LoadCompleted);

                IsCompletelyLoaded = true;
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// This Method should be used to unload the Game for cleaning memory
        /// </summary>
        public override void unload()
        {
            // Only the skier is released. Clearing it is what makes the input handler ignore
            // further data.
            _car = null;
        }

        #region private functions
        #region game logic functions

        /// <summary>
        /// This methods sets the teritory of the player dependent on the device input. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            if (_car == null)
                return;

            // X follows the filtered horizontal input directly. Y stays at mid-panel, so the skier
            // row always maps to track Y _currentTrackPosition + 0.5.
            this._car.Position = new PointF(args.FilteredData.X, 0.5f);

            // Dead zone: when the vertical input is within about 0.224 of 0.5 (the square root of
            // 0.05), the speed stays as it is.
            if (Math.Pow(args.FilteredData.Y - 0.5f, 2) < 0.05f)
                return;
            // Input below 0.5 speeds up and input above 0.5 slows down, by the offset divided by
            // 5000 per sample. Example: Y 0.9 subtracts 0.00008 and Y 0.1 adds 0.00008 units per
            // millisecond.
            _currentMovespeed += (-1*(args.FilteredData.Y - 0.5f))/5000.0f;
            // Clamps to the option limits. Until the first input outside the dead zone, the speed
            // keeps its initial 0, so the course does not move.
            if (this._currentMovespeed > _maxMoveSpeed)
            {
                _currentMovespeed = _maxMoveSpeed;
                return;
            }
            if (this._currentMovespeed < _minMoveSpeed)
            {
                _currentMovespeed = _minMoveSpeed;
                return;
            }
        }
        /// <summary>
        /// This method updates the game logic such as calculation and changes in the track and the track generation
        /// </summary>
        /// <param name="size"></param>
        /// <param name="timeSinceLastCall"></param>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            // After an ending, the end timer runs past 3000 ms so the ending screen stays visible
            // before stop is called. EndingScore is set just before stopping.
            if (endingCondition() || endGame)
            {
                if(this._gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _playerScore;
                    stop();
                }
                else
                {
                    this._gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }

                // Runs on every frame after the ending, so no loop sound survives into the ending
                // screen.
                soundPlayer.Stop();
            }
            else
            {
                // Refreshes the scaling ratios on every running frame, so a resized panel is
                // picked up before the next ending screen is drawn.
                calculateSmallerSide(size);
                EndingScore = _playerScore;

                // Counts the start countdown down by the frame time. It is snapped to exactly 0
                // once it runs out, because the loop-sound branches below test for equality with
                // 0.
                if (this._StartSoundTime > 0)
                {
                    this._StartSoundTime -= timeSinceLastCall.Milliseconds;
                    if (!this._startSoundPlaying)
                    {
                        // The beep is requested once, guarded by _startSoundPlaying, and loads
                        // asynchronously.
                        soundPlayer.Stream = Resources.startingBeep;
                        soundPlayer.LoadAsync();
                        _startSoundPlaying = true;
                    }
                }
                else
                {
                    this._StartSoundTime = 0;
                }
                
                // Uses the flag from the previous draw. On the track the position falls by speed
                // times elapsed milliseconds. Example: speed 0.0005 over 20 ms moves 0.01 on the
                // track, or 0.0025 off it with _slowAmount 0.25.
                if (isCarOnTrack)
                {
                    _currentTrackPosition -= _currentMovespeed * (timeSinceLastCall.Milliseconds);
                    this._streetTime.changeTime(timeSinceLastCall.Milliseconds);
                    TimeOnField = this._streetTime;
                    // Switches to the on-track loop: the snow loop is stopped if it is playing,
                    // and the track loop starts only if it is not already playing.
                    if (this.PlaySounds && this._StartSoundTime == 0)
                    {
                        if (this._skiOnSnowSoundplaying)
                        {
                            soundPlayer.Stop();
                            this._skiOnSnowSoundplaying = false;
                        }
                        if (!this._skiOnTrackSoundPlaying)
                        {
                            soundPlayer.Stream = Resources.skiOnTrack;
                            soundPlayer.PlayLooping();
                            this._skiOnTrackSoundPlaying = true;
                        }
                    }
                }
                else
                {
                    // Off the track the same distance is scaled by _slowAmount, and the time goes
                    // to the off-track clock instead.
                    _currentTrackPosition -= _currentMovespeed * (timeSinceLastCall.Milliseconds) * _slowAmount;
                    this._grasTime.changeTime(timeSinceLastCall.Milliseconds);
                    TimeOffField = this._grasTime;
                    if (this.PlaySounds && this._StartSoundTime == 0)
                    {
                        if (this._skiOnTrackSoundPlaying)
                        {
                            soundPlayer.Stop();
                            this._skiOnTrackSoundPlaying = false;
                        }
                        // The snow loop plays only when that option is set. Otherwise being off
                        // the track is silent once the track loop has stopped.
                        if (this.playOnSnowSound && !this._skiOnSnowSoundplaying)
                        {
                            soundPlayer.Stream = Resources.skiOnSnow;
                            soundPlayer.PlayLooping();
                            this._skiOnSnowSoundplaying = true;
                        }
                    }
                }

                // PointF is a struct held by value in the list, so each object is moved by
                // inserting a shifted copy after it and then removing the original. The shift
                // equals the track's on-screen scroll, so objects move down the panel together
                // with the track.
                for (int i = 0; i < _treeList.Count; i++)//Bewegt die Position der Bäume
                {
                    _treeList.AddAfter(_treeList.Find(_treeList.ElementAt(i)),
                        new PointF(_treeList.ElementAt(i).X,
                        _treeList.ElementAt(i).Y + (_currentMovespeed * (timeSinceLastCall.Milliseconds) * (isCarOnTrack ? 1 : _slowAmount))));
                    _treeList.Remove(_treeList.ElementAt(i));
                    // The object's box uses its full sprite at its top-left position.
                    if (this.carCanCollide)
                    {
                        Rectangle movedObject = 
                            new Rectangle((int)(this._treeList.ElementAt(i).X * size.Width), 
                                            (int)(this._treeList.ElementAt(i).Y * size.Height), 
                                            this._environmentGraphics.ElementAt(i).Sprite.Width, 
                                            this._environmentGraphics.ElementAt(i).Sprite.Height);
                        // The skier's box is the middle half of its sprite, inset by a quarter on
                        // each side, so contact with the sprite's outer quarter does not count.
                        // Example: the 93 by 108 sprite gives a 46 by 54 box.
                        Rectangle ownCar = new Rectangle((int)(this._car.Position.X * size.Width + this._car.Sprite.Width/4f), (int)(this._car.Position.Y * size.Height + this._car.Sprite.Height/4f), this._car.Sprite.Width/2, this._car.Sprite.Height/2);
                        if (movedObject.IntersectsWith(ownCar))
                        {
                            this.endGame = true;
                        }
                    }

                    // Objects are dropped once their top passes 1.05 of the panel height, at the
                    // same index in both parallel lists.
                    if (_treeList.ElementAt(i).Y > 1.05f)//entfernt die Bäume aus den Listen
                    {
                        _treeList.Remove(_treeList.ElementAt(i));
                        _environmentGraphics.Remove(_environmentGraphics.ElementAt(i));
                    }
                }

                // The skier row is at track Y _currentTrackPosition + 0.5. Once that row has moved
                // below the tested point's Y, the point counts as passed and the index moves one
                // point along.
                if (_currentTrackPosition + 0.5f < _track.ElementAt(_lastPassedPoint).Position.Y)//checks if the end of a track part was passed, and generates a new one if this is true, also adds score.
                {
                    _lastPassedPoint++;
                    // Points passed during the first second of game time are not scored, which
                    // excludes the points already behind the skier at the start.
                    if (_gameTime.MilliSeconds > 1000)
                    {
                        addScore(1);
                    }
                    // In endless mode, reaching a closing point relabels the current last points
                    // as Intermedian and appends a fresh part, keeping generated track ahead of
                    // the skier. The lane parts must again be read immediately after addTrackPart.
                    if (_endlessTrack)
                    {
                        if (_track.ElementAt(_lastPassedPoint).Type == TrackPoint.TrackType.Finish ||
                           _track.ElementAt(_lastPassedPoint).Type == TrackPoint.TrackType.Intermedian)
                        {
                            _track.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                            _leftLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                            _rightLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                            LinkedList<TrackPoint> _newTrackPart = _trackGenerator.addTrackPart(_currentTrackLength);
                            LinkedList<TrackPoint> _newLeftLanePart = _trackGenerator.LeftLane;
                            LinkedList<TrackPoint> _newRightLanePart = _trackGenerator.RightLane;


                            for (int i = 0; i < _newTrackPart.Count; i++)
                            {
                                _track.AddLast(_newTrackPart.ElementAt(i));
                                _leftLane.AddLast(_newLeftLanePart.ElementAt(i));
                                _rightLane.AddLast(_newRightLanePart.ElementAt(i));
                            }
                            _currentTrackLength += _trackGenerator.TrackLength;
                        }
                    }
                }
                // The game clock only advances while no ending condition holds, so the time shown
                // freezes when the game ends.
                _gameTime.changeTime(timeSinceLastCall.Milliseconds);
                TotalTime = this._gameTime;
            }
        }
        #endregion

        #region drawing Functions
        /// <summary>
        /// This method draws the ski Game
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="size"></param>
        /// <param name="timeSinceLastCall"></param>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            // Before start, or after stop, only a blank panel is painted.
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }

            #region Draw EndGameScreen
            // The ending screen is drawn every frame while the end timer runs, centred vertically
            // at 60% of the width using the smaller-side scaling. The track is no longer drawn.
            if (endingCondition()|| endGame)
            {
                Bitmap endScreenBitmap = endingScreen(gameWon(), size);
                graphics.DrawImage(endScreenBitmap, new Point(size.Width * 6 / 10 - ((int)(endScreenBitmap.Width * _smallerSideScaling)) / 2, size.Height / 2 - ((int)(endScreenBitmap.Height * this._smallerSideScaling)) / 2));
                // Only a collision adds the forced-ending message near the bottom of the panel.
                if (endGame)
                {
                    using (Font PleaseUseResponsibleFont = new Font("Tahoma", (float)(size.Width / 30), FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        graphics.DrawString(Resource.S_CarRacingGame_forcedEnding_Text, PleaseUseResponsibleFont, Brushes.Black, new PointF((float)(size.Width / 10), (float)size.Height * 0.9f));
                    }
                }
                // Show EndingScreen
                return;
            }
            #endregion
            // The background is drawn first, so the track fill, lanes, objects, text and skier all
            // paint over it.
            graphics.DrawImage(_gameBG.Sprite, new Rectangle(0, 0, size.Width, size.Height));

            trackZoomer(size, _track);
            // The padding in trackZoomer gives both lane arrays a count of the form 3n + 1, which
            // DrawBeziers and AddBeziers require for n joined cubic Bézier segments.
            Point[] pointArrayLeft = trackZoomer(size, _leftLane);
            Point[] pointArrayRight = trackZoomer(size, _rightLane);
            List<Point> pointList = new List<Point>();
            List<Point> testList = pointArrayRight.ToList();
            pointList.AddRange(testList);
            List<Point> testList2 = pointArrayLeft.ToList();
            // The left edge is sorted by falling pixel Y. Joined with the right edge's own order
            // in one path, the two Bézier chains outline the track surface, which is then filled.
            testList2.Sort(comparePointsByYReverseValue);
            pointList.AddRange(testList2); ;
            pointList.Sort(comparePointsByYValue);
            SolidBrush sBrush = new SolidBrush(Color.White);

                GraphicsPath paintablePath = new GraphicsPath();
                paintablePath.AddBeziers(testList2.ToArray());
                paintablePath.AddBeziers(pointArrayRight);
                paintablePath.FillMode = FillMode.Winding;
                // The fill goes under the lane lines drawn next, so the lane edges stay visible on
                // top of it.
                graphics.FillPath(sBrush, new GraphicsPath(paintablePath.PathPoints, paintablePath.PathTypes, paintablePath.FillMode));


            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Each lane edge is drawn as a 10-pixel antialiased Bézier chain over the fill.
            graphics.DrawBeziers(new Pen(Brushes.DarkRed, 10), pointArrayLeft);
            
            float[] dashValues = { 10, 10 };
            Pen p = new Pen(Color.AntiqueWhite, 3);

            p.DashPattern = dashValues;
            graphics.DrawBeziers(new Pen(Brushes.DarkRed, 10), pointArrayRight);

            // One object spawns for each multiple of five the score reaches, including the opening
            // score of 0. The latch stops repeats while the score stays on that value.
            if (_playerScore % 5 == 0 || _playerScore == 0)
            {
                if (!treeWasSpawned)
                {
                    treeSpawner(size, graphics);
                    treeWasSpawned = true;
                }
            }
            else
            {
                treeWasSpawned = false;
            }
            for (int i = 0; i < _treeList.Count; i++)//Malen der Bäume
            {
                // Objects are drawn with their top-left corner at their fractional position. Each
                // bitmap from Draw is disposed right after it is painted.
                using (Bitmap drawn = _environmentGraphics.ElementAt(i).Draw()) graphics.DrawImage(drawn, (int)(this._treeList.ElementAt(i).X * size.Width), (int)(this._treeList.ElementAt(i).Y * size.Height));
            }

            // The time line is drawn one text line below the top at three quarters of the width.
            // The score, in a larger font, is placed so its baseline region ends two time-font
            // lines down.
            float heightOfText = 0.0f;
            using (Font timefont = new Font("Tahoma", (float)(size.Width / 30), FontStyle.Bold, GraphicsUnit.Pixel))
            {
                heightOfText = graphics.MeasureString("X", timefont).Height * 2;
                float lineHeight = (graphics.MeasureString("X", timefont).Height);
                graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(),
                        timefont, Brushes.Black, new PointF((float)(size.Width * 9 / 12), (heightOfText - lineHeight)));
            }

            using (Font scorefont = new Font("Tahoma", (float)(size.Width / 20), FontStyle.Bold, GraphicsUnit.Pixel))
            {
                float heighOfText = graphics.MeasureString("X", scorefont).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ": " + _playerScore.ToString(),
                    scorefont, Brushes.Black, new PointF(0, (heightOfText - heighOfText)));
            }

            // The skier is painted last among the scene elements, with its top-left corner at
            // Position scaled to the panel.
            using (Bitmap drawn = _car.Draw()) graphics.DrawImage(drawn, _car.Position.X * size.Width, _car.Position.Y * size.Height);//Malen des Spielers

            // The screen is sampled only after everything is painted, and the result steers the
            // next update's speed, timers and sounds.
            isCarOnTrack = carOnTrack(graphics, size);
        }

        /// <summary>
        /// This method zooms and returns the part of a track which is shown in the current frame.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="track"></param>
        /// <returns></returns>
        public Point[] trackZoomer(Size size, LinkedList<TrackPoint> track)
        {
            // The frame reaches one unit either side of the position. These bounds let the walks
            // below continue past runs of differing type until the visible range is covered.
            float frameTop = this._currentTrackPosition + 1.0f;
            float frameBottom = this._currentTrackPosition - 1.0f;
            int pointOnTop = _lastPassedPoint;
            // The walks start from the point at _lastPassedPoint. Its node is found so the code
            // can follow Next and Previous from it.
            LinkedListNode<TrackPoint> addedPoint = track.Find(track.ElementAt(pointOnTop));
            LinkedList<TrackPoint> TrackPointList = new LinkedList<TrackPoint>();
                TrackPointList.AddFirst(addedPoint.Value);
            Point[] TrackPointArray;
            LinkedListNode<TrackPoint> previousPoint = addedPoint.Next;
            float lastPointHighValue;
            // When the start point is already the last node, the forward walk begins from the
            // list's first node instead.
            if (previousPoint != null)
            {
                lastPointHighValue = this._currentTrackPosition + 0.5f;
            }
            else
            {
                lastPointHighValue = 0f;
                previousPoint = addedPoint.List.First;
            }
            // Walks toward smaller Y, adding each point at the front. It continues while the point
            // shares the newest collected point's type, while the frame top has not been passed,
            // or while the newest point is a Start. It stops before a Finish point or at the list
            // end.
            while ((TrackPointList.First.Value.Type == previousPoint.Value.Type || frameTop > lastPointHighValue || TrackPointList.First.Value.Type == TrackPoint.TrackType.Start) && previousPoint.Value.Type != TrackPoint.TrackType.Finish)
            {
                TrackPointList.AddFirst(previousPoint.Value);
                previousPoint = previousPoint.Next;
                
                if (previousPoint == null)
                {
                    previousPoint = addedPoint.List.First;
                    break;
                }
                lastPointHighValue = previousPoint.Value.Position.Y;
                
            }
            // A Start point that stopped the walk is still added, so the curve reaches the part
            // boundary.
            if (previousPoint.Value.Type == TrackPoint.TrackType.Start)
            {
                    TrackPointList.AddFirst(previousPoint.Value);
            }
            if (addedPoint.Previous != null)
            {
                previousPoint = addedPoint.Previous;
            }
            else
            {
                previousPoint = addedPoint;
            }
            lastPointHighValue = this._currentTrackPosition;
            // Walks toward larger Y from the point before the start, adding each point at the
            // back, under the mirrored rules. It stops before a Start point or at the list head.
            while ((TrackPointList.Last.Value.Type == previousPoint.Value.Type || frameBottom < lastPointHighValue || TrackPointList.Last.Value.Type == TrackPoint.TrackType.Finish)  && previousPoint.Value.Type != TrackPoint.TrackType.Start)
            {
                TrackPointList.AddLast(previousPoint.Value);
                previousPoint = previousPoint.Previous;
                if (previousPoint == null)
                {
                    previousPoint = addedPoint.List.Last;
                    break;
                }
                lastPointHighValue = previousPoint.Value.Position.Y;
            }
            if (previousPoint.Value.Type == TrackPoint.TrackType.Start)
            {
                    TrackPointList.AddLast(previousPoint.Value);
            }
            // Pads the count to 3n + 1 for the Bézier calls. The larger-Y end is extended unless
            // it is a Finish point; in that case the smaller-Y end is extended, or a point is
            // dropped when nothing lies beyond. Example: 9 collected points become 10.
            while (TrackPointList.Count % 3 != 1)
            {
                if (TrackPointList.Last.Value.Type != TrackPoint.TrackType.Finish)
                {
                    if (previousPoint == null)
                    {
                        previousPoint = track.Find(TrackPointList.Last.Value).Next;
                    }
                    TrackPointList.AddLast(previousPoint.Value);
                    previousPoint = previousPoint.Previous;
                }
                else
                {
                    previousPoint = addedPoint.List.Find(TrackPointList.First.Value).Next;
                    if (previousPoint != null)
                    {
                        TrackPointList.AddFirst(previousPoint.Value);
                    }
                    else
                    {
                        TrackPointList.RemoveLast();
                    }
                }
            }

            // The window is copied into a pixel array, because the Bézier drawing and path calls
            // take arrays.
            TrackPointArray = new Point[TrackPointList.Count];
            for (int n = 0; n < TrackPointArray.Length; n++)
            {
                // X scales by the width. Y is measured from the position and scaled by the height,
                // so a point at the position's value plus 0.5 lands at half the panel height
                // beside the skier. Example: Y 1.4 with position 0.9 on a 640-high panel gives row
                // 320.
                TrackPointArray[n] = new Point((int)(TrackPointList.ElementAt(n).Position.X * size.Width), (int)((TrackPointList.ElementAt(n).Position.Y - _currentTrackPosition) * size.Height));
            }
            return TrackPointArray;
        }

        #endregion

        /// <summary>
        /// This method returns a boolean if the car is currently on the track
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private bool carOnTrack(Graphics graphics, Size size)
        {
            // Only pixel (0,0) of this small capture is read afterwards.
            Bitmap carPositionCapture = new Bitmap(5, 5, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics gr = Graphics.FromImage(carPositionCapture))
            {
                // Samples at the centre of the skier sprite, converted from panel to screen
                // coordinates through the control named _panelDraw.
                Point screenPosition = Program.MainWnd.TrainingsModule.Controls.Find("_panelDraw", true)[0].PointToScreen(new Point((int)(this._car.Position.X * size.Width + this._car.Sprite.Size.Width / 2f), (int)(this._car.Position.Y * size.Height + this._car.Sprite.Size.Height / 2f)));
                try { gr.CopyFromScreen(screenPosition.X, screenPosition.Y, 0, 0, carPositionCapture.Size, CopyPixelOperation.SourceCopy); } catch (InvalidOperationException) { } // Mono throws off the screen ("XGetImage returned NULL"): the pixel stays empty, off the track as on Windows
            }
            Color carPosition = carPositionCapture.GetPixel(0, 0);

            // A pixel whose colour name matches any of these three values counts as on the track
            // at once, without the geometric test.
            if (carPosition.Name.Equals("ffffffff") || carPosition.Name.Equals("ff8b0000") || carPosition.Name.Equals("fffaebd7"))
            {
                if (!carPosition.Name.Equals("fff5f5f5"))
                    return true;
            }

            // Otherwise the lane edges are interpolated at the skier row between the tested point
            // and the one before it. Index 0 is replaced by 1 so that the earlier neighbour
            // exists.
            int numberOfPoint = this._lastPassedPoint == 0 ? 1 : this._lastPassedPoint;
            Vector2 Point1 = new Vector2(_leftLane.ElementAt(numberOfPoint - 1).Position);
            Vector2 Point2 = new Vector2(_rightLane.ElementAt(numberOfPoint - 1).Position);
            Vector2 Point3 = new Vector2(_leftLane.ElementAt(numberOfPoint).Position);
            Vector2 Point4 = new Vector2(_rightLane.ElementAt(numberOfPoint).Position);

            Vector2 Line1 = Point3.substract(Point1).multiply(1);//Richtungsektor
            // r1 is the fraction of the way from Point1's Y toward Point3's Y at which the skier
            // row lies. Example: Y 1.0 and 0.9 with the row at 0.95 give r1 = 0.5, the midpoint of
            // the lane segment.
            float r1 = (Point1.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (Point1.toPoint().Y - Point3.toPoint().Y);
            PointF leftPointOnLine = Point1.add(Line1.multiply(r1)).toPoint();

            Vector2 Line2 = Point4.substract(Point2).multiply(1);//Richtungsektor
            float r2 = (Point2.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (Point2.toPoint().Y - Point4.toPoint().Y);
            PointF rightPointOnLine = Point2.add(Line2.multiply(r2)).toPoint();

            // The skier's X plus 0.05 must lie between the two interpolated lane X values to count
            // as on the track.
            if (this._car.Position.X + 0.05f < leftPointOnLine.X || this._car.Position.X + 0.05f > rightPointOnLine.X)
                return false;
            return true;
        }
        /// <summary>
        /// This method takes a placement position and calculates if it is within the path or not.
        /// </summary>
        /// <param name="placementX"></param>
        /// <param name="graphics"></param>
        /// <param name="size"></param>
        /// <param name="SpriteWidth"></param>
        /// <returns></returns>
        private bool placementPositionNotOnTrack(float placementX, Graphics graphics, Size size, int SpriteWidth)
        {
            // Captures a strip at pixel row 20 of the panel, taking two samples: one at half the
            // sprite width and one at the full sprite width to the right of placementX.
            Bitmap carPositionCapture = new Bitmap(SpriteWidth, 5);
            using (Graphics gr = Graphics.FromImage(carPositionCapture))
            {
                Point screenPosition1 = Program.MainWnd.TrainingsModule.Controls.Find("_panelDraw", true)[0].PointToScreen(new Point((int)(placementX * size.Width + SpriteWidth / 2), 20));
                Point screenPosition2 = Program.MainWnd.TrainingsModule.Controls.Find("_panelDraw", true)[0].PointToScreen(new Point((int)(placementX * size.Width + SpriteWidth), 20));

                gr.CopyFromScreen(screenPosition1.X, screenPosition1.Y, 0, 0, carPositionCapture.Size, CopyPixelOperation.SourceCopy);
                // The second copy lands one pixel down and right, so pixel (1,1) holds the second
                // sample while (0,0) keeps the first.
                gr.CopyFromScreen(screenPosition2.X, screenPosition2.Y, 1, 1, carPositionCapture.Size, CopyPixelOperation.SourceCopy);
            }
            Color positionLeft = carPositionCapture.GetPixel(0, 0);
            Color positionRight = carPositionCapture.GetPixel(1, 1);
            // A match with any of the listed colour names in either sample rejects the position.
            if (positionLeft.Name.Equals("ff808080") || positionLeft.Name.Equals("fffaebd7") || positionLeft.Name.Equals("ffff4500"))
                return false;
            if (positionRight.Name.Equals("ff808080") || positionRight.Name.Equals("fffaebd7") || positionRight.Name.Equals("ffff4500"))
                return false;
            return true;
        }

        /// <summary>
        /// This method creates the environment and places it at the left or right edge of the screen.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="graphics"></param>
        private void treeSpawner(Size size, Graphics graphics)
        {
            
            GameEntity theTreeOrHouse;
            // Next(5) yields 0 to 4, choosing one of three tree sprites or two hut sprites, each
            // rescaled to a fixed size.
            switch (_rnd.Next(5))
            {
                case 0:
                    theTreeOrHouse = new GameEntity(new Bitmap(new Bitmap(Resources.Tanne1), new Size(75, 80)));
                    break;
                case 1:
                    theTreeOrHouse = new GameEntity(new Bitmap(new Bitmap(Resources.Tanne2), new Size(75, 75)));
                    break;
                case 2:
                    theTreeOrHouse = new GameEntity(new Bitmap(new Bitmap(Resources.Tanne3), new Size(80, 85)));
                    break;
                case 3:
                    theTreeOrHouse = new GameEntity(new Bitmap(new Bitmap(Resources.SkiHaus1), new Size(60, 64)));
                    break;
                case 4:
                    theTreeOrHouse = new GameEntity(new Bitmap(new Bitmap(Resources.SkiHaus2), new Size(60, 64)));
                    break;
                default:
                    theTreeOrHouse = new GameEntity(new Bitmap(new Bitmap(Resources.Tanne1), new Size(37, 30)));
                    break;
            }


           
            float treeX;
            // Places the object on either the left edge or the right edge with a coin flip. On the
            // right, its right side sits flush with the panel: a 75-pixel tree on an 800-pixel
            // panel sits at 1 - 75/800 = 0.90625.
            if (_rnd.Next(2) < 1)
            {
                treeX = 0f;
            }
            else
            {
                treeX = 1.0f - (float)theTreeOrHouse.Sprite.Width / size.Width;
            }
                // New objects start at Y -0.1, just above the panel, and are appended to both
                // parallel lists together so their indices match.
                _treeList.AddLast(new PointF(treeX, -0.1f));
                _environmentGraphics.AddLast(theTreeOrHouse);
        }


        ///<summary>
        ///Compares two Points and prioritises them by their Y coordinate
        ///</summary>
        private static int comparePointsByYValue(Point firstPoint, Point secondPoint)
        {
            // Orders points by rising Y for List.Sort, keeping ties in place.
            if (firstPoint.Y > secondPoint.Y)
                return 1;
            if (firstPoint.Y < secondPoint.Y)
                return -1;
            return 0;
        }
        ///<summary>
        ///Compares two Points and prioritises them by their Y coordinate with the reverse sorting
        ///</summary>
        private static int comparePointsByYReverseValue(Point firstPoint, Point secondPoint)
        {
            // The reverse order: larger Y first.
            if (firstPoint.Y > secondPoint.Y)
                return -1;
            if (firstPoint.Y < secondPoint.Y)
                return 1;
            return 0;
        }

        /// <summary>
        /// This method manages the game score
        /// </summary>
        /// <param name="value"></param>
        private void addScore(int value)
        {
            // The only place the score changes. update calls it with 1 for each passed track
            // point.
            _playerScore += value;
        }

        /// <summary>
        /// This method calculates the length the smallest side of the "game window" has.
        /// </summary>
        /// <param name="size"></param>
        private void calculateSmallerSide(Size size)
        {
            // Picks the smaller of the two ratios to the 640 by 480 reference. Example: a 1280 by
            // 720 panel gives width 2.0 and height 1.5, so the scaling is 1.5.
            _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;
            _scalingHeight = (float)size.Height / 480.0f;
            _scalingWidth = (float)size.Width / 640.0f;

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
        /// This method checks the various game ending conditions
        /// </summary>
        /// <returns></returns>
        private bool endingCondition()
        {
            // Time and points limits take precedence: when either is active, the track end is
            // never checked. With both active, whichever limit is reached first ends the game.
            if (this.TimeActivated && this.PointsActivated)
            {
                if (this.FinalTime.MilliSeconds <= this._gameTime.MilliSeconds)
                {
                    return true;
                }
                else if (this.FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            else if (this.TimeActivated)
            {
                if (this.FinalTime.MilliSeconds <= this._gameTime.MilliSeconds)
                {
                    return true;
                }
                return false;
            }
            else if (this.PointsActivated)
            {
                if (this.FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            // With no limits set, a finite track ends on reaching a Finish point or when the
            // position drops below -0.5, which puts the skier row past Y 0, the end of the first
            // part. An endless track never ends here.
            if (this._track.ElementAt(_lastPassedPoint).Type == TrackPoint.TrackType.Finish || _currentTrackPosition < -0.5f)
            {
                if (_endlessTrack)
                    return false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// This method checks the finishcondition.
        /// </summary>
        /// <returns></returns>
        private bool gameWon()
        {
            // Always reports a win, so the ending screen always shows the winning version.
            return true;
        }

        public override void start()
        {
            base.start();
        }

        /// <summary>
        /// This Method collects the game Data and adds them to the data list, to update the current time step
        /// </summary>
        /// <param name="timeStep"></param>
        public override void updateAllTargets(int timeStep)
        {
            // Once a collection error has set the shared abort flag, every later call returns at
            // once.
            if (_allActors._abortDataCollection)
                return;

            try
            {
                // Interpolates the lane edges at the skier row in the same way as carOnTrack,
                // including the index substitution at 0.
                base.updateAllTargets(timeStep);
                int numberOfPoint = this._lastPassedPoint == 0 ? 1 : this._lastPassedPoint;
                Vector2 Point1 = new Vector2(_leftLane.ElementAt(numberOfPoint - 1).Position);
                Vector2 Point2 = new Vector2(_rightLane.ElementAt(numberOfPoint - 1).Position);
                Vector2 Point3 = new Vector2(_leftLane.ElementAt(numberOfPoint).Position);
                Vector2 Point4 = new Vector2(_rightLane.ElementAt(numberOfPoint).Position);

                Vector2 Line1 = Point3.substract(Point1).multiply(1);
                float r1 = (Point1.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (Point1.toPoint().Y - Point3.toPoint().Y);
                PointF leftPointOnLine = Point1.add(Line1.multiply(r1)).toPoint();

                Vector2 Line2 = Point4.substract(Point2).multiply(1);
                float r2 = (Point2.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (Point2.toPoint().Y - Point4.toPoint().Y);
                PointF rightPointOnLine = Point2.add(Line2.multiply(r2)).toPoint();

                // Ski-X uses the same +0.05 offset as carOnTrack, so the logged skier and lane
                // values compare the way the on-track test does. Values are formatted with the
                // current culture's ToString.
                _allActors.addInfo(timeStep, "Player", new string[] { "Ski-X" }, new string[] { (this._car.Position.X + 0.05f).ToString() });
                _allActors.addInfo(timeStep, "Track", new string[] { "X-left", "X-right" }, new string[] { leftPointOnLine.X.ToString(), rightPointOnLine.X.ToString()});
                
            }
            catch (Exception ex)
            {
                // Any failure stops collection for the rest of the run through the shared abort
                // flag, after tracing the error and showing it in a message box.
                _allActors._abortDataCollection = true;
                Trace.WriteLine(String.Format("{0}: Proble while collecting GameData: " + ex.ToString(), DateTime.Now));
                MessageBox.Show("Problem while collecting GameData: " + ex.ToString());
            }
        }

        /// <summary>
        /// This method calculates the difficulty factor which is used in the course to divide the course in several difficulty levels.
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            // Missing keys contribute 0. A present numeric value must be a boxed int, because the
            // unboxing cast throws for any other type. Collision adds a flat term when its flag is
            // true.
            float os1 = 0, os2 = 0, os3 = 0, os4 = 0, os5 = 0, os6 = 0;
            //--------get the values
            if (properties.ContainsKey("trackWidth"))
                os1 = (int)properties["trackWidth"];
            if (properties.ContainsKey("centerShift"))
                os2 = (int)properties["centerShift"];
            if (properties.ContainsKey("slowAmount"))
                os3 = (int)properties["slowAmount"];
            if (properties.ContainsKey("CarCollision") && (bool)properties["CarCollision"])
                os4 = 1;
            if (properties.ContainsKey("minSpeed"))
                os5 = (int)properties["minSpeed"];
            if (properties.ContainsKey("maxSpeed"))
                os6 = (int)properties["maxSpeed"];
            //-------Gewichtung
            os1 *= getComparisonParameter("SKG_trackWidth", 0.031068232f);
            // Each value is multiplied by the weight getComparisonParameter returns for its SKG_
            // key, which is also given a fixed constant. slowAmount, minSpeed and maxSpeed come
            // with negative constants.
            os2 *= getComparisonParameter("SKG_centerShift", 0.08184613f);
            os3 *= getComparisonParameter("SKG_slowAmount", -0.017281273f);
            os4 *= getComparisonParameter("SKG_CarCollision", 0.2696373f);
            os5 *= getComparisonParameter("SKG_minSpeed", -0.050947204f);
            os6 *= getComparisonParameter("SKG_maxSpeed", -0.0160423f);
            // Example: if those constants are the weights, trackWidth 20 with collision on gives
            // 20 × 0.031068232 + 0.2696373 ≈ 0.891, with every other term zero.
            return os1 + os2 + os3 + os4 + os5 + os6;
        }
        #endregion Functions
    }
}
