/*
 * Runs a scrolling driving game: a road made of track points moves down the panel, the input's X
 * value steers the car sideways, its Y value acts as a throttle, and time on and off the road is
 * counted. load builds a random first segment and then appends one more through the nested
 * TrackGenerator. The generator picks one of nine fixed shapes and derives both road edges by
 * shifting the center line sideways. In endless mode update keeps appending segments as the car
 * reaches joints. update moves the shared track position, scenery, score, clocks and sounds, using
 * the on-road flag that draw computes after rendering the slice chosen by trackZoomer. Depending
 * on the options the run ends by time, score, collision with scenery or the end of the track, and
 * stop is called after about three seconds of showing the end screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Media;

namespace NormeZo.Games
{
    /// <summary>
    /// State lives in fields shared by the input handler, update and draw. The input handler writes
    /// the car X and the speed, update moves everything, and draw both renders and computes the
    /// on-road flag that the following update reads. TrackGenerator is only touched in load and in
    /// the endless-track branch of update.
    /// </summary>
    class CarRacingGame : MBP_Addon1Game
    {
        /// <summary>
        /// Player sprite. Position holds normalized coordinates of its top-left corner as fractions
        /// of the panel size: X comes from the input and Y is pinned to 0.5. unload sets this to
        /// null, and the input handler then ignores new samples.
        /// </summary>
        private GameEntity _car;
        /// <summary>
        /// Solid green 800x640 bitmap that draw stretches over the whole panel each frame as grass,
        /// before the road is painted over it.
        /// </summary>
        private GameEntity _gameBG;
        private int _smallerSideLength;
        /// <summary>
        /// Raised by one for each track point the car passes after the first second of game time.
        /// It is also compared against FinalScore, and draw uses it to time scenery spawns.
        /// </summary>
        private int _playerScore;

        /// <summary>
        /// Spielzeit in Millisekunden
        /// </summary>
        private GameTime _gameTime;
        /// <summary>
        /// Counts milliseconds after an ending condition or collision is met. While it stays at or
        /// below 3000, update does nothing else; past 3000 the score is reported and stop is
        /// called.
        /// </summary>
        private GameTime _gameEndTimer;
        /// <summary>
        /// Accumulated off-road and on-road time. update advances whichever one matches
        /// isCarOnTrack and republishes it through TimeOffField or TimeOnField.
        /// </summary>
        private GameTime _grasTime;
        private GameTime _streetTime;


        /// <summary>
        /// _track, _leftLane and _rightLane are index-aligned: element i of each lane is center
        /// point i shifted sideways by the track width, with the same Y and type. The lists run
        /// from the Start point at the largest Y toward smaller Y, so later elements lie further
        /// ahead of the car.
        /// </summary>
        private LinkedList<TrackPoint> _track;
        private LinkedList<TrackPoint> _leftLane;
        private LinkedList<TrackPoint> _rightLane;
        /// <summary>
        /// Track Y shown at the top edge of the panel. A point is drawn at (Y - this) * height, so
        /// the car at screen Y 0.5 sits at track Y this + 0.5. Moving forward lowers this value.
        /// </summary>
        private float _currentTrackPosition;
        /// <summary>
        /// Sum of the lengths of all segments built so far. It is passed as the offset for the next
        /// appended segment, so that segment continues below the current end; each segment adds
        /// 1.9.
        /// </summary>
        private float _currentTrackLength;
        /// <summary>
        /// Track units per millisecond. It starts at 0 and is not reset by load. It is only clamped
        /// into the min/max range once an input sample leaves the dead zone, so the car stands
        /// still until the throttle is first used.
        /// </summary>
        private float _currentMovespeed;
        private float _maxMoveSpeed;
        private float _minMoveSpeed;
        /// <summary>
        /// Half the road width as a fraction of the panel width. The two edge lanes sit this far
        /// left and right of the center line, so 0.15 gives a road 0.3 of the panel wide.
        /// </summary>
        private float _trackWidth;

        /// <summary>
        /// Multiplier for movement while off the road. It is 0.5 divided by the slowAmount option,
        /// so option 2 gives a quarter of the normal step and option 1 gives half.
        /// </summary>
        private float _slowAmount;
        private TrackGenerator _trackGenerator;
        /// <summary>
        /// Debounce counter in milliseconds for the on-road test. The flag turns on once the
        /// counter has climbed to 50 and off once it has fallen to 0. Between flips it can
        /// overshoot by one frame's milliseconds before it is clamped back to 50 or 0.
        /// </summary>
        private int _onTrackTimeCounter;

        private Random _rnd;
        /// <summary>
        /// When set, a new segment is appended each time the car passes a joint or final point, and
        /// the end of the track no longer ends the game.
        /// </summary>
        private bool _endlessTrack;

        /// <summary>
        /// Looping engine sounds for road and grass. The two flags below record which loop is
        /// running, so PlayLooping and Stop are only called when the surface changes.
        /// </summary>
        private SoundPlayer onStreetSoundPlayer;
        private SoundPlayer onGrasSoundPlayer;
        private Boolean onStreetPlaying;
        private Boolean onGrasPlaying;

        /// <summary>
        /// Scales every sideways offset in the segment tables. It is the centerShift option divided
        /// by 5, so option 5 keeps the table offsets as written and option 10 doubles them.
        /// </summary>
        private float _centerShiftFactor;
        /// <summary>
        /// Base X of the center line, the moveCenter option divided by 10. Every segment starts and
        /// ends at this X.
        /// </summary>
        private float _moveCenter;
        /// <summary>
        /// Scenery positions in normalized panel coordinates, index-aligned with
        /// _environmentGraphics. Entries are always added and removed from both lists at the same
        /// index.
        /// </summary>
        private LinkedList<PointF> _treeList;
        private LinkedList<GameEntity> _environmentGraphics;
        /// <summary>
        /// Index in _track and both lanes of the first point the car has not yet passed. It
        /// advances by at most one per update, and endingCondition, trackZoomer, carOnTrack and
        /// updateAllTargets all read it.
        /// </summary>
        private int _lastPassedPoint;

        /// <summary>
        /// Latch so that only one scenery item is spawned per score value that is a multiple of
        /// five.
        /// </summary>
        private bool treeWasSpawned = false;
        /// <summary>
        /// Debounced on-road state. draw writes it after testing the pixels under the car, and
        /// update reads it to choose speed, clock and sound.
        /// </summary>
        private bool isCarOnTrack;
        private bool playOffRoadSound;
        private bool carCanCollide;

        private bool endGame = false;
        /// <summary>
        /// Milliseconds left of the start-beep countdown. Engine loops stay silent until update
        /// pins this to exactly zero.
        /// </summary>
        private int _StartSoundTime;
        private Boolean _startSoundPlaying;
        public override string ShortName { get { return "CRG"; } }


        /// scaling coefficient for width
        private float _scalingWidth = 1f;
        /// scaling coefficient for height
        private float _scalingHeight = 1f;
        /// scaling coefficient for the smaller side
        /// This scaling should always be used when objects, that should keep the ratio
        /// are drawn and resized
        private float _smallerSideScaling = 1f;
       
        /// <summary>
        /// ctor
        /// </summary>
        public CarRacingGame()
        {
            this.Name = Resource.S_CarRacingGame_Name;
            this.Description = Resource.S_CarRacingGame_Description;
       
        }

        #region UI
        /// <summary>
        /// lädt das Spiel
        /// </summary>
        /// <param name="options"></param>
        public override void load(XElement options, bool loadComplete)
        {
            // Cleared first, so a failure anywhere below leaves the game marked as not loaded. The
            // catch at the end swallows the exception and keeps this false.
            IsCompletelyLoaded = false;
            try
            {
                // The options object is created only on the first load and reused afterwards. It
                // is refilled from the XML options on every load.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new CarRacingAdvancedOptions();
                    ((CarRacingAdvancedOptions)AdvancedOptions).optionsReferDatabaseInformation();
                }
                ((CarRacingAdvancedOptions)AdvancedOptions).fillOptions((CarRacingAdvancedOptions)AdvancedOptions, options);
                ((CarRacingAdvancedOptions)AdvancedOptions).optionsReferDatabaseInformation();
                // Without a full license, individual sensitivity is forced off and its controls
                // are disabled before the checkbox is read back below.
                if (!Program.License.IsFullLicense)
                {
                    UseIndividualSensitivity = false;
                    ((CarRacingAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    ((CarRacingAdvancedOptions)AdvancedOptions)._tbSensitivity.Enabled = false;
                    ((CarRacingAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }
                ((CarRacingAdvancedOptions)AdvancedOptions).SensitivityChanged += new EventHandler(this.SensitivityChanged);
                ((CarRacingAdvancedOptions)AdvancedOptions).UseIndividualSensitivityChanged += new EventHandler(this.UseIndividualSensitivityChanged);
                // Read after the license block, so a forced-off checkbox is what ends up in
                // UseIndividualSensitivity.
                UseIndividualSensitivity = ((CarRacingAdvancedOptions)AdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = ((CarRacingAdvancedOptions)AdvancedOptions).getSensitivityValue();


                // Scenery collision and the grass sound are fixed for the whole run from the
                // option checkboxes.
                this.carCanCollide = ((CarRacingAdvancedOptions)AdvancedOptions).carColliding.Checked;
                this.playOffRoadSound = ((CarRacingAdvancedOptions)AdvancedOptions).offRoadSound.Checked;


                // Car sprite scaled to 50x100 pixels. The collision box in update and the
                // half-sprite offsets in carOnTrack depend on this sprite size.
                var image = new Bitmap(Properties.Resources.Auto, new Size(50, 100));
                this._car = new GameEntity(image);

                image = new Bitmap(800, 640);
                Graphics.FromImage(image).FillRectangle(Brushes.Green, 0, 0, image.Width, image.Height);
                this._gameBG = new GameEntity(image);

                // Both players are created from embedded resources on each load; update starts and
                // stops them as the surface changes.
                this.onStreetSoundPlayer = new System.Media.SoundPlayer(Properties.Resources.carOnTrack);
                this.onGrasSoundPlayer = new System.Media.SoundPlayer(Properties.Resources.carOnGras);
                this.onGrasPlaying = false;
                this.onStreetPlaying = false;

                this._rnd = new Random();
                this.treeWasSpawned = false;

                this._playerScore = 0;
                this._gameTime = new GameTime(0, 0, 0);
                this._gameTime.changeFormat(false, true, true);
                this._grasTime = new GameTime(0, 0, 0);
                this._streetTime = new GameTime(0, 0, 0);
                // The road and grass clocks are published right away, so the base properties read
                // zero before the first update.
                this.TimeOnField = this._streetTime;
                this.TimeOffField = this._grasTime;
                this._onTrackTimeCounter = 0;
                this._gameEndTimer = new GameTime(0, 0, 0);
                // Option values are scaled into game units. trackWidth 15 gives 0.15, maxSpeed 10
                // gives 0.0005 units per ms (0.5 per second), minSpeed 10 gives 0.0002,
                // centerShift 5 gives 1 and moveCenter 5 gives 0.5.
                this._trackWidth = (float)((CarRacingAdvancedOptions)AdvancedOptions).trackWidth.Value / 100;
                this._slowAmount = 0.5f / (float)((CarRacingAdvancedOptions)AdvancedOptions).slowAmount.Value;
                this._maxMoveSpeed = ((CarRacingAdvancedOptions)AdvancedOptions).maxSpeed.Value / 20000f;
                this._minMoveSpeed = ((CarRacingAdvancedOptions)AdvancedOptions).minSpeed.Value / 50000f;
                this._centerShiftFactor = (float)((CarRacingAdvancedOptions)AdvancedOptions).centerShift.Value / 5f;
                this._moveCenter = (float)((CarRacingAdvancedOptions)AdvancedOptions).moveCenter.Value / 10f;
                this._endlessTrack = ((CarRacingAdvancedOptions)AdvancedOptions)._endlessTrackCheck.Checked;

                // The length argument 9001 is only held until calculateTrack replaces it with the
                // Y of the chosen segment's Start point.
                this._trackGenerator = new TrackGenerator(this._trackWidth, 9001, this._moveCenter, this._endlessTrack, this._centerShiftFactor);

                // Shows the wait cursor only around the synchronous track build and restores the
                // previous cursor afterwards.
                var lastCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                this._trackGenerator.calculateTrack();
                Cursor.Current = lastCursor;

                // The lists from calculateTrack are kept here. addTrackPart below replaces the
                // generator's lane lists, so these references have to be taken before it runs.
                this._track = this._trackGenerator.CenterTrack;
                this._leftLane = this._trackGenerator.LeftLane;
                this._rightLane = this._trackGenerator.RightLane;

                this._lastPassedPoint = 0;

                // The track Y at the screen top starts one unit above the segment's start height,
                // e.g. 1.9 - 1 = 0.9. The Start point is then drawn at (1.9 - 0.9) * height, the
                // bottom edge, and the car begins at track Y 1.4.
                this._currentTrackPosition = this._trackGenerator.TrackLength - 1;
                this._currentTrackLength = this._trackGenerator.TrackLength;


                this._treeList = new LinkedList<PointF>();
                this._environmentGraphics = new LinkedList<GameEntity>();

                // The first segment's final point becomes a joint marker. It then neither matches
                // the Finish test in endingCondition nor stops the forward walk in trackZoomer,
                // and in endless mode passing it triggers the next append.
                this._track.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                this._leftLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                this._rightLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;

                // A second segment is always appended at offset 1.9. Its duplicate Start point is
                // dropped, so its first kept point lies just below Y 0 (e.g. -0.05 for level 1)
                // and its final point at -1.9.
                LinkedList<TrackPoint> newTrack = this._trackGenerator.addTrackPart(this._currentTrackLength);
                LinkedList<TrackPoint> newLeftLane = this._trackGenerator.LeftLane;
                LinkedList<TrackPoint> newRightLane = this._trackGenerator.RightLane;
                // Copies the new center and lane points by index, so all three lists stay aligned.
                // The lane lists here hold only the new segment, because addTrackPart rebuilt
                // them.
                for (int i = 0; i < newTrack.Count; i++)
                {
                    this._track.AddLast(newTrack.ElementAt(i));
                    this._leftLane.AddLast(newLeftLane.ElementAt(i));
                    this._rightLane.AddLast(newRightLane.ElementAt(i));
                }
                // TrackLength keeps the first segment's 1.9 because addTrackPart does not change
                // it, so the running offset becomes 3.8.
                this._currentTrackLength = this._currentTrackLength + this._trackGenerator.TrackLength;

                this._startSoundPlaying = false;

                if (this.PlaySounds)
                {
                    this._StartSoundTime = 4500;  // hier liegt der grund warum der start kurz verzögert wird
                }
                else
                {
                    this._StartSoundTime = 0;
                }

                this.endGame = false;

                // The start beep is loaded asynchronously in update, and its completion is
                // delivered to this handler.
                this.soundPlayer.LoadCompleted += soundPlayer_LoadCompleted;

                this.IsCompletelyLoaded = true;
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// entfernt das Spiel aus dem Arbeitsspeicher
        /// </summary>
        public override void unload()
        {
            // Only the car reference is cleared, which makes _inputSource_NewData ignore further
            // samples. All other state stays until the next load.
            this._car = null;
        }

        public override void pause()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Handles each input sample: X positions the car directly, and Y changes the speed as a
        /// throttle that keeps its value between samples.
        /// </summary>
        public override void _inputSource_NewData(object sender, MbpDevice.NewDataEventArgs args)
        {
            if (_car == null)
                return;
            // The X value is used by draw and carOnTrack as a fraction of the panel width for the
            // car's left edge.
            _car.Position = new PointF(args.FilteredData.X, 0.5f);

            // hier kann der Eingabewert bearbeitet werden
            float input = args.FilteredData.Y - 0.5f;

            // Dead zone: a sample with input squared below 0.05 (|input| under about 0.224, so Y
            // between roughly 0.28 and 0.72) leaves the speed unchanged.
            if (Math.Pow(input, 2) < 0.05f)
                return;

            // Y above the middle slows the car and Y below it speeds it up. For example, Y 0.9
            // gives input 0.4 and lowers the speed by 0.00008 per sample; Y 0.1 raises it by the
            // same amount.
            _currentMovespeed = _currentMovespeed + (-1 * input) / 5000f;
            // The clamp only happens here, so the speed is first pulled into range by the first
            // sample outside the dead zone.
            if (_currentMovespeed > _maxMoveSpeed)
            {
                _currentMovespeed = _maxMoveSpeed;
            }
            else if (_currentMovespeed < _minMoveSpeed)
            {
                _currentMovespeed = _minMoveSpeed;
            }
        }

        /// <summary>
        /// Per-frame logic in a fixed order: ending delay, scale refresh, start countdown, movement
        /// with surface clock and sound, scenery movement and collision, passing a track point with
        /// scoring and endless appending, then the game clock.
        /// </summary>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            // Once ending (by condition or by collision), all sounds are stopped on every call and
            // nothing else moves. After more than 3000 ms of this delay the score is reported and
            // stop is called.
            if (this.endingCondition() || this.endGame)
            {
                this.onStreetSoundPlayer.Stop();
                this.onGrasSoundPlayer.Stop();
                this.soundPlayer.Stop();
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    this.EndingScore = this._playerScore;
                    this.stop();
                }
                else
                {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                return;
            }
               

            

            // Refreshes the scale factors that draw uses to place the end screen.
            this.calculateSmallerSide(size);
            this.EndingScore = this._playerScore;

            // The beep is loaded once, on the first counting frame. The countdown then loses each
            // frame's milliseconds until it drops to zero or below, and the else branch pins it to
            // exactly zero, which the sound checks below test for.
            if (_StartSoundTime > 0)
            {
                _StartSoundTime -= timeSinceLastCall.Milliseconds;
                if (_startSoundPlaying == false)
                {
                    soundPlayer.Stream = Properties.Resources.startingBeep;
                    soundPlayer.LoadAsync();
                    _startSoundPlaying = true;
                }
            }
            else
            {
                _StartSoundTime = 0; //Want to remove Startsound after played ones
            }

            if (this.isCarOnTrack)
            {
                // Moving forward lowers the track position. For example, speed 0.0005 over a 20 ms
                // frame moves 0.01 units, which is 6 px on a 600 px high panel.
                _currentTrackPosition = _currentTrackPosition - _currentMovespeed * timeSinceLastCall.Milliseconds;

                this._streetTime.changeTime(timeSinceLastCall.Milliseconds);
                this.TimeOnField = this._streetTime;
                //play onStreet sound
                if (PlaySounds && _StartSoundTime == 0)
                {
                    if (onGrasPlaying == true)
                    {
                        onGrasSoundPlayer.Stop();
                        onGrasPlaying = false;
                    }
                    if (onStreetPlaying == false)
                    {
                        onStreetSoundPlayer.PlayLooping();
                        onStreetPlaying = true;
                    }
                }
            }
            else
            {
                // Off the road the same step is scaled by _slowAmount, e.g. 0.01 * 0.25 = 0.0025
                // with slowAmount option 2.
                _currentTrackPosition = _currentTrackPosition - _currentMovespeed * timeSinceLastCall.Milliseconds * this._slowAmount;

                this._grasTime.changeTime(timeSinceLastCall.Milliseconds);
                this.TimeOffField = this._grasTime;
                //play onGras sound
                if (PlaySounds && _StartSoundTime == 0)
                {
                    if (onStreetPlaying == true)
                    {
                        onStreetSoundPlayer.Stop();
                        onStreetPlaying = false;
                    }
                    // The grass loop only plays when the option allows it, but the road loop is
                    // stopped either way when the car leaves the road.
                    if (playOffRoadSound && onGrasPlaying == false)
                    {
                        onGrasSoundPlayer.PlayLooping();
                        onGrasPlaying = true;
                    }
                }
            }

            // Each scenery item moves down by exactly the distance the track scrolled this frame
            // (same speed and slow factor), so it stays fixed relative to the road. PointF is a
            // value type, so the moved point is inserted after the old node and the old value is
            // removed, which leaves the new point at index i.
            for (int i = 0; i < _treeList.Count; i++)
            {
                _treeList.AddAfter(_treeList.Find(_treeList.ElementAt(i)), new PointF(_treeList.ElementAt(i).X, _treeList.ElementAt(i).Y + (_currentMovespeed * timeSinceLastCall.Milliseconds * (isCarOnTrack ? 1f : this._slowAmount))));
                _treeList.Remove(_treeList.ElementAt(i));

                //Car has collision with trees
                if (this.carCanCollide)
                {
                    // The scenery box uses the unscaled sprite size at the item's top-left pixel.
                    // The car box is the central half of the car sprite: 25x50 px, inset 12.5 px
                    // from the left and 25 px from the top of the car's corner. Any overlap sets
                    // the collision ending.
                    Rectangle treeRec = new Rectangle((int)(_treeList.ElementAt(i).X * size.Width), (int)(_treeList.ElementAt(i).Y * size.Height), _environmentGraphics.ElementAt(i).Sprite.Width, _environmentGraphics.ElementAt(i).Sprite.Height);
                    Rectangle carRec = new Rectangle((int)(_car.Position.X * size.Width + _car.Sprite.Width / 4f), (int)(_car.Position.Y * size.Height + _car.Sprite.Height / 4f), _car.Sprite.Width / 2, _car.Sprite.Height / 2);
                    if (carRec.IntersectsWith(treeRec))
                    {
                        this.endGame = true;
                    }
                }


                // Items lower than 1.05 of the panel height are dropped from both parallel lists
                // at the same index.
                if (_treeList.ElementAt(i).Y > 1.05f)
                {
                    _treeList.Remove(_treeList.ElementAt(i));
                    _environmentGraphics.Remove(_environmentGraphics.ElementAt(i));

                }
            }

            // The car sits at track Y position + 0.5. Once that drops below the Y of the next
            // unpassed point, the point counts as passed. Only one point is passed per call, so a
            // fast car catches up over several frames.
            if (_currentTrackPosition + 0.5f < _track.ElementAt(_lastPassedPoint).Position.Y)
            {
                _lastPassedPoint++;
                // Points passed during the first second of game time give no score.
                if (_gameTime.MilliSeconds > 1000)
                {
                    this.addScore(1);
                }
                // In endless mode, passing a joint or final point appends another segment. The
                // current last points are first relabelled as joints, so only the newest segment's
                // end carries the final type.
                if (this._endlessTrack)
                {
                    if (_track.ElementAt(_lastPassedPoint).Type == TrackPoint.TrackType.Finish || _track.ElementAt(_lastPassedPoint).Type == TrackPoint.TrackType.Intermedian)
                    {
                        this._track.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                        this._leftLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;
                        this._rightLane.Last.Value.Type = TrackPoint.TrackType.Intermedian;

                        // Each append adds 21 points to all three lists and 1.9 to the running
                        // offset. For example, the append at offset 3.8 fills Y -1.95 down to -3.8
                        // for level 1.
                        var newTrack = this._trackGenerator.addTrackPart(this._currentTrackLength);
                        var newLeftLane = this._trackGenerator.LeftLane;
                        LinkedList<TrackPoint> newRightLane = this._trackGenerator.RightLane;
                        for (int i = 0; i < newTrack.Count; i++)
                        {
                            this._track.AddLast(newTrack.ElementAt(i));
                            this._leftLane.AddLast(newLeftLane.ElementAt(i));
                            this._rightLane.AddLast(newRightLane.ElementAt(i));
                        }

                        this._currentTrackLength = this._currentTrackLength + this._trackGenerator.TrackLength;

                    }
                }
            }
            // The game clock runs from the first update on, also during the start countdown, and
            // feeds the time limit in endingCondition.
            this._gameTime.changeTime(timeSinceLastCall.Milliseconds);
            this.TotalTime = this._gameTime;
        }

        /// <summary>
        /// Paints one of three things: a white panel before the game runs, the end screen, or the
        /// scene of grass, road, lines, scenery, texts and car. After painting the scene it runs
        /// the pixel test under the car and updates the debounced on-road flag for the next update.
        /// </summary>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }

            if (this.endingCondition() || this.endGame)
            {
                // The end image's top-left is placed so that it centers on 60% of the width and
                // half of the height, using sizes scaled by _smallerSideScaling.
                Bitmap endScreen = endingScreen(this.gameWon(), size);
                graphics.DrawImage(endScreen, new Point(size.Width * 6 / 10 - (int)(endScreen.Width * this._smallerSideScaling) / 2, size.Height / 2 - (int)(endScreen.Height * this._smallerSideScaling) / 2));
                // A collision ending adds an extra message near the bottom left, at 10% of the
                // width and 90% of the height.
                if (this.endGame)
                {
                    using (Font endTextFont = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        graphics.DrawString(Resource.S_CarRacingGame_forcedEnding_Text, endTextFont, Brushes.Black, new PointF(size.Width / 10, size.Height * 0.9f));
                    }
                }
                return;
            }
               

            // The grass background is stretched to the panel before anything else, so the road
            // fill covers it.
            graphics.DrawImage(this._gameBG.Sprite, new Rectangle(0, 0, size.Width, size.Height));


            // Each call returns screen points of the visible slice with a count of 3n+1, as
            // DrawBeziers and AddBeziers require. The lanes copy Y and type from the center
            // points, so all three walks pick the same indices.
            var centerPoints = trackZoomer(size, _track);
            // zeichnet die linke Spur
            var leftLanePoints = trackZoomer(size, _leftLane);
            // zeichnet die rechte Spur
            var rightLanePoints = trackZoomer(size, _rightLane);
            // Combine
            List<Point> streetPoints = new List<Point>();
            List<Point> rightPointsList = rightLanePoints.ToList();
            streetPoints.AddRange(rightPointsList);
            List<Point> leftPointsList = leftLanePoints.ToList();
            // The left edge is reversed to run from the bottom of the screen to the top, while the
            // right edge runs from top to bottom. The path therefore goes up the left edge and
            // down the right one, outlining the road that is filled gray below.
            leftPointsList.Sort(comparePointsByYReverseValue);
            streetPoints.AddRange(leftPointsList);
            //need new Sort
            streetPoints.Sort(comparePointsByYValue);

            SolidBrush streetColor = new SolidBrush(Color.Gray);
            GraphicsPath GPath = new GraphicsPath();
            GPath.AddBeziers(leftPointsList.ToArray());
            GPath.AddBeziers(rightLanePoints);
            GPath.FillMode = FillMode.Winding;
            graphics.FillPath(streetColor, new GraphicsPath(GPath.PathPoints, GPath.PathTypes, GPath.FillMode));


            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.DrawBeziers(new Pen(Brushes.AntiqueWhite, 10), leftLanePoints);
            // Center line: a 3 px pen with dash pattern 10/10. The pattern is given in pen widths,
            // so dashes and gaps are about 30 px each.
            var dashValues = new float[] { 10, 10 };
            var blackPen = new Pen(Color.AntiqueWhite, 3);
            blackPen.DashPattern = dashValues;
            graphics.DrawBeziers(blackPen, centerPoints);
            graphics.DrawBeziers(new Pen(Brushes.AntiqueWhite, 10), rightLanePoints);


            // One scenery item is spawned when the score reaches a multiple of five, including the
            // starting 0. The latch resets as soon as the score leaves that value, so scores 4, 5,
            // 5, 6 spawn once at 5, and the next spawn comes at 10.
            if (this._playerScore % 5 == 0 || this._playerScore == 0)
            {
                if (treeWasSpawned == false)
                {
                    this.treeSpawner(size, graphics);
                    this.treeWasSpawned = true;
                }
            }
            else
            {
                this.treeWasSpawned = false;
            }

            // Scenery is drawn at its normalized position scaled to the panel. The bitmap returned
            // by Draw is disposed right after each use.
            for (int i = 0; i < _treeList.Count; i++)
            {
                using (Bitmap drawn = _environmentGraphics.ElementAt(i).Draw()) graphics.DrawImage(drawn, (int)(_treeList.ElementAt(i).X * size.Width), (int)(_treeList.ElementAt(i).Y * size.Height));
            }
            // offset is twice the height of the time font's 'X', and each text is drawn at offset
            // minus its own line height so both lines end at the same height. Font sizes follow
            // the panel width: at 900 px the time font is 30 px and the score font 45 px.
            float offset = 0;
            using (Font offsetFont = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                offset = 2 * graphics.MeasureString("X", offsetFont).Height;
                float timeStringOffset = graphics.MeasureString("X", offsetFont).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + this._gameTime.ToString(), offsetFont, Brushes.Black, new PointF(size.Width * 9 / 12, offset - timeStringOffset));
            }
            using (Font scoreFont = new Font("Tahoma", size.Width / 20, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                float scoreStringOffset = graphics.MeasureString("X", scoreFont).Height;
                graphics.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) +": " + this._playerScore.ToString(), scoreFont, Brushes.Black, new PointF(0, offset - scoreStringOffset));
            }

            // The car is drawn with its top-left corner at Position scaled to the panel.
            using (Bitmap drawn = this._car.Draw()) graphics.DrawImage(drawn, this._car.Position.X * size.Width, this._car.Position.Y * size.Height);

            // Debounce: the raw test must hold while the counter climbs to 50 ms before the flag
            // turns on, and fail while it falls to 0 before it turns off. With 16 ms frames from
            // 0, the counter goes 16, 32, 48, 64, and the fifth on-road frame sets the flag and
            // clamps the counter to 50.
            if (carOnTrack(graphics, size))
            {
                if (this._onTrackTimeCounter >= 50)
                {
                    this.isCarOnTrack = true;
                    this._onTrackTimeCounter = 50;
                }
                else
                    this._onTrackTimeCounter += timeSinceLastCall.Milliseconds;
            }
            else
            {
                if (this._onTrackTimeCounter <= 0)
                {
                    this.isCarOnTrack = false;
                    this._onTrackTimeCounter = 0;
                }
                else
                    this._onTrackTimeCounter -= timeSinceLastCall.Milliseconds;
            }
        }

        /// <summary>
        /// Collects the points of a track list around _lastPassedPoint into a new list ordered from
        /// the smallest Y (top of the screen) to the largest, and pads the list to 3n+1 points.
        /// Each point is then converted to pixels as X * width and (Y - _currentTrackPosition) *
        /// height.
        /// </summary>
        public Point[] trackZoomer(Size size, LinkedList<TrackPoint> track)
        {
            // minIntervall is the track Y at the bottom edge of the panel; maxIntervall is the Y
            // one panel height above the top edge.
            float minIntervall = _currentTrackPosition + 1f;
            float maxIntervall = _currentTrackPosition - 1f;
            LinkedListNode<TrackPoint> beginningTrackPoint = track.Find(track.ElementAt(_lastPassedPoint));
            LinkedList<TrackPoint> trackPoints = new LinkedList<TrackPoint>();
            trackPoints.AddFirst(beginningTrackPoint.Value);
            LinkedListNode<TrackPoint> nextTrackPoint = beginningTrackPoint.Next;
            float nextPositionY;
            // If the start point has a successor, the first loop test is primed with the car's Y
            // (position + 0.5), which is below minIntervall. The next point is then taken unless
            // it is a final point. At the end of the list the walk is pointed at the list's first
            // element with Y 0 instead.
            if (nextTrackPoint != null)
            {
                nextPositionY = _currentTrackPosition + 0.5f;
            }
            else
            {
                nextPositionY = 0f;
                nextTrackPoint = beginningTrackPoint.List.First;
            }


            // Walks ahead toward smaller Y, adding each point to the front. Points ahead of the
            // car normally have Y below minIntervall, which keeps the loop going until a final
            // point (not added) or the end of the list.
            while ((trackPoints.First.Value.Type == nextTrackPoint.Value.Type
                    || minIntervall > nextPositionY
                    || trackPoints.First.Value.Type == TrackPoint.TrackType.Start)
                    && nextTrackPoint.Value.Type != TrackPoint.TrackType.Finish)
            {
                trackPoints.AddFirst(nextTrackPoint.Value);

                nextTrackPoint = nextTrackPoint.Next;
                if (nextTrackPoint == null)
                {
                    nextTrackPoint = beginningTrackPoint.List.First;
                    break;
                }
                nextPositionY = nextTrackPoint.Value.Position.Y;
            }

            // If the walk wrapped to the list head, whose element is the Start point, that point
            // is added at the front as well.
            if (nextTrackPoint.Value.Type == TrackPoint.TrackType.Start)
            {
                trackPoints.AddFirst(nextTrackPoint.Value);
            }
            // finds previous Trackpoint
            if (beginningTrackPoint.Previous != null)
            {
                nextTrackPoint = beginningTrackPoint.Previous;

            }
            else
            {
                nextTrackPoint = beginningTrackPoint;
            }
            nextPositionY = _currentTrackPosition;
            // Walks back toward larger Y from the point before the start, adding to the end.
            // Points behind the car have Y above maxIntervall, so this normally runs until the
            // Start point, which is added after the loop. At index 0 the Start point itself is
            // examined, the loop does not run, and the point is added a second time after it.
            while ((trackPoints.Last.Value.Type == nextTrackPoint.Value.Type
                || maxIntervall < nextPositionY
                || trackPoints.Last.Value.Type == TrackPoint.TrackType.Finish)
                && nextTrackPoint.Value.Type != TrackPoint.TrackType.Start)
            {
                trackPoints.AddLast(nextTrackPoint.Value);

                nextTrackPoint = nextTrackPoint.Previous;
                if (nextTrackPoint == null)
                {
                    nextTrackPoint = beginningTrackPoint.List.Last;
                    break;
                }
                nextPositionY = nextTrackPoint.Value.Position.Y;
            }

            if (nextTrackPoint.Value.Type == TrackPoint.TrackType.Start)
            {
                trackPoints.AddLast(nextTrackPoint.Value);
            }

            //dealing with sparse trackpoints
            while (trackPoints.Count % 3 != 1)
            {
                // Padding up to 3n+1 points, e.g. 23 points become 25. If the list ends in a final
                // point, the successor of the current first element is added at the front, or the
                // last point is removed if there is none. Otherwise the Start point is appended
                // again and then its successor as needed, both at or below the bottom edge once
                // the car has moved.
                if (trackPoints.Last.Value.Type == TrackPoint.TrackType.Finish)
                {
                    nextTrackPoint = beginningTrackPoint.List.Find(trackPoints.First.Value).Next;
                    if (nextTrackPoint != null)
                    {
                        trackPoints.AddFirst(nextTrackPoint.Value);
                    }
                    else
                    {
                        trackPoints.RemoveLast();
                    }

                }
                else
                {
                    if (nextTrackPoint == null)
                        nextTrackPoint = track.Find(trackPoints.Last.Value).Next;

                    trackPoints.AddLast(nextTrackPoint.Value);

                    nextTrackPoint = nextTrackPoint.Previous;

                }

            }
            Point[] drawPointsOfTrack = new Point[trackPoints.Count];
            for (int i = 0; i < drawPointsOfTrack.Length; i++)
            {
                // For example, X 0.35 and Y 1.2 with position 0.7 on an 800x600 panel give pixel
                // (280, 300).
                drawPointsOfTrack[i] = new Point((int)(trackPoints.ElementAt(i).Position.X * size.Width), (int)((trackPoints.ElementAt(i).Position.Y - _currentTrackPosition) * size.Height));
            }
            return drawPointsOfTrack;
        }

        /// <summary>
        /// Decides whether the car is on the road. It first reads the screen pixel under the car's
        /// center. If that color is not in the accepted list, it computes the road edges at the
        /// car's track Y from the lane points instead. The result is true when either test passes.
        /// </summary>
        private bool carOnTrack(Graphics graphics, Size size)
        {
            // A 5x5 bitmap receives a copy of the screen starting at the car's center point.
            var checkImage = new Bitmap(5, 5);

            using (var checkGraph = Graphics.FromImage(checkImage))
            {
                var carSize = _car.Sprite.Size;

                // The car's center in panel pixels is its top-left plus half the sprite size. It
                // is converted to screen coordinates through the control named _panelDraw; if no
                // such control exists, indexing [0] on the empty result throws.
                var point1 = Program.MainWnd.TrainingsModule.Controls.Find("_panelDraw", true)[0].PointToScreen(new Point((int)(_car.Position.X * size.Width + _car.Sprite.Size.Width / 2f), (int)(_car.Position.Y * size.Height + _car.Sprite.Size.Height / 2f)));

                try { checkGraph.CopyFromScreen(point1.X, point1.Y, 0, 0, checkImage.Size, CopyPixelOperation.SourceCopy); } catch (InvalidOperationException) { } // Mono throws off the screen ("XGetImage returned NULL"): the pixel stays empty, off the road as on Windows
            }
            // Only the copied pixel at (0,0) is examined. The Name of a color read from a bitmap
            // is its ARGB value in hex, so this is an exact match against a fixed list; any other
            // value falls through to the geometric test.
            Color colorMiddle = checkImage.GetPixel(0, 0);

            //für level 2
            if (colorMiddle.Name.Equals("ff808080") || colorMiddle.Name.Equals("fffaebd7")
                || colorMiddle.Name.Equals("ffff4500") || colorMiddle.Name.Equals("ffbd6ac")
                || colorMiddle.Name.Equals("ffa29e98") || colorMiddle.Name.Equals("ffc5bcb1")
                || colorMiddle.Name.Equals("ffaaa59e") || colorMiddle.Name.Equals("fff2e4d2"))
            {
                return true;
            }


            // Ein alternativer Versuch bei dem ich probieren wollt die eigentlich Position zu berechnen, was bisher aber auch noch nicht ganz ohne probleme kommt.

            int lp = this._lastPassedPoint == 0 ? 1 : this._lastPassedPoint;

            // Uses the stretch between points lp-1 and lp of each lane; index 0 is raised to 1 so
            // that lp - 1 stays valid.
            Vector2 leftLanePoint1 = new Vector2(_leftLane.ElementAt(lp - 1).Position);
            Vector2 rightLanePoint1 = new Vector2(_rightLane.ElementAt(lp - 1).Position);

            Vector2 leftLanePoint2 = new Vector2(_leftLane.ElementAt(lp).Position);
            Vector2 rightLanePoint2 = new Vector2(_rightLane.ElementAt(lp).Position);

            Vector2 vLeftLane = (leftLanePoint2.substract(leftLanePoint1)).multiply(1);
            // Linear interpolation along the lane: factor = (y1 - carY) / (y1 - y2) with carY =
            // position + 0.5. For example, y1 1.4, y2 1.3 and carY 1.37 give 0.3, so the edge X is
            // x1 + 0.3 * (x2 - x1).
            float vLeftLengthFactor = (leftLanePoint1.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (leftLanePoint1.toPoint().Y - leftLanePoint2.toPoint().Y);
            PointF lRes = leftLanePoint1.add(vLeftLane.multiply(vLeftLengthFactor)).toPoint();

            Vector2 vRightLane = (rightLanePoint2.substract(rightLanePoint1)).multiply(1);
            float vRightLengthFactor = (rightLanePoint1.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (rightLanePoint1.toPoint().Y - rightLanePoint2.toPoint().Y);
            PointF rRes = rightLanePoint1.add(vRightLane.multiply(vRightLengthFactor)).toPoint();

            // The car X plus 0.05 of the panel width is compared with both edges. On a 500 px wide
            // panel that offset is 25 px, the center of the 50 px sprite.
            if ((this._car.Position.X + 0.05f < lRes.X) || (this._car.Position.X + 0.05f > rRes.X))
                return false;
            return true;
        }


        private bool placementPositionNotOnTrack(float placementX, Graphics graphics, Size size, int SpriteWidth)
        {
            var checkImage = new Bitmap(SpriteWidth, 5);

            using (var checkGraph = Graphics.FromImage(checkImage))
            {
                var carSize = _car.Sprite.Size;

                var point1 = Program.MainWnd.TrainingsModule.Controls.Find("_panelDraw", true)[0].PointToScreen(new Point((int)(placementX * size.Width + SpriteWidth / 2), 20));
                var point2 = Program.MainWnd.TrainingsModule.Controls.Find("_panelDraw", true)[0].PointToScreen(new Point((int)(placementX * size.Width + SpriteWidth), 20));


                checkGraph.CopyFromScreen(point1.X, point1.Y, 0, 0, checkImage.Size, CopyPixelOperation.SourceCopy);
                checkGraph.CopyFromScreen(point2.X, point2.Y, 1, 1, checkImage.Size, CopyPixelOperation.SourceCopy);
            }

            Color colorRight = checkImage.GetPixel(0, 0);
            Color colorLeft = checkImage.GetPixel(1, 1);

            if (colorRight.Name.Equals("ff808080") || colorRight.Name.Equals("fffaebd7") || colorRight.Name.Equals("ffff4500"))
            {
                return false;
            }

            if (colorLeft.Name.Equals("ff808080") || colorLeft.Name.Equals("fffaebd7") || colorLeft.Name.Equals("ffff4500"))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Adds one scenery item: a sprite chosen from Next(10) at a fixed pixel size, placed flush
        /// with the left edge or, with equal chance, flush with the right edge. Its start position
        /// is recorded in _treeList and the sprite in _environmentGraphics.
        /// </summary>
        private void treeSpawner(Size size, Graphics graphics)
        {
            float position;


            GameEntity tree;
            // Next(10) returns 0 to 9, one value per listed sprite, each with equal chance.
            switch (this._rnd.Next(10))
            {
                case 0:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Baum1), new Size(75, 60)));
                    break;
                case 1:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Baum2), new Size(75, 75)));
                    break;
                case 2:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Baum3), new Size(80, 64)));
                    break;
                case 3:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Baum4), new Size(75, 75)));
                    break;
                case 4:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Haus1), new Size(60, 100)));
                    break;
                case 5:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Haus2), new Size(60, 100)));
                    break;
                case 6:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Haus3), new Size(64, 80)));
                    break;
                case 7:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Haus4), new Size(65, 70)));
                    break;
                case 8:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Kirche1), new Size(90, 126)));
                    break;
                case 9:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Kirche2), new Size(78, 126)));
                    break;
                default:
                    tree = new GameEntity(new Bitmap(new Bitmap(Properties.Resources.Baum1), new Size(37, 30)));
                    break;
            }
            if (this._rnd.Next(2) < 1)
            {
                position = 0;
            }
            else
            {
                // Right placement leaves exactly the sprite's width free, e.g. 1 - 75/800 =
                // 0.90625 for a 75 px sprite on an 800 px panel.
                position = 1 - (float)tree.Sprite.Width / size.Width;
            }
            // The item starts at Y -0.1, just above the panel, so it slides in from the top. Both
            // lists get their entry together to keep the indices aligned.
            this._treeList.AddLast(new PointF(position, -0.1f));
            this._environmentGraphics.AddLast(tree);
        }

        /// <summary>
        /// Ascending comparison by Y for List.Sort. X is ignored, and List.Sort is not stable, so
        /// points with equal Y end up in no defined order.
        /// </summary>
        private static int comparePointsByYValue(Point firstPoint, Point secondPoint)
        {
            if (firstPoint.Y > secondPoint.Y)
            {
                return 1;
            }
            else if (firstPoint.Y < secondPoint.Y)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Descending comparison by Y. draw uses it to turn the left edge into a bottom-to-top
        /// sequence for the road outline.
        /// </summary>
        private static int comparePointsByYReverseValue(Point firstPoint, Point secondPoint)
        {
            if (firstPoint.Y > secondPoint.Y)
            {
                return -1;
            }
            else if (firstPoint.Y < secondPoint.Y)
            {
                return 1;
            }
            return 0;
        }

        #endregion

        private void addScore(int value)
        {
            this._playerScore = _playerScore + value;
        }

        /// <summary>
        /// Scale factors relative to a 640x480 reference. For example, 1280x720 gives 2.0 across,
        /// 1.5 down and 1.5 as the smaller scaling that draw uses for the end screen.
        /// </summary>
        private void calculateSmallerSide(Size size)
        {
            this._smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;
            this._scalingHeight = size.Height / 480f;
            this._scalingWidth = size.Width / 640f;
            this._smallerSideScaling = (this._scalingHeight < this._scalingWidth) ? this._scalingHeight : this._scalingWidth;
        }
        /// <summary>
        /// looks at the conditions that were set by user, when to end the game
        /// </summary>
        /// <returns> returns true if end condition is true, otherwise false</returns>
        private Boolean endingCondition()
        {
            // With both limits active, whichever is reached first ends the game. With neither, the
            // track decides, and in endless mode it never ends the game, which leaves collision as
            // the only ending.
            if (this.TimeActivated && this.PointsActivated)
            {
                if (this.FinalTime.MilliSeconds <= this._gameTime.MilliSeconds)
                {
                    return true;
                }
                else if (this.FinalScore <= this._playerScore)
                {
                    return true;
                }
                else return false;
            }
            else if (this.TimeActivated)
            {
                if (this.FinalTime.MilliSeconds <= this._gameTime.MilliSeconds)
                {
                    return true;
                }
                else return false;
            }
            else if (this.PointsActivated)
            {
                if (this.FinalScore <= this._playerScore)
                {
                    return true;
                }
                else return false;
            }
            else
            {
                // Without limits, the position test fires first in a normal run: -0.5 puts the car
                // at track Y 0, the end of the first segment. Reaching the appended final point at
                // -1.9 would need a position of about -2.4.
                if (this._track.ElementAt(this._lastPassedPoint).Type == TrackPoint.TrackType.Finish || this._currentTrackPosition < -0.5f)
                {
                    if (this._endlessTrack)
                        return false;

                    return true;
                }
                else return false;
            }
        }
        /// <summary>
        /// returns true if game was won, false if game was lost, has to be extend if a certain condition for winning is needed
        /// </summary>
        /// <returns> returns true if game is won, otherwise false</returns>
        private Boolean gameWon()
        {
            // Constant result, so the end screen is always built in its won form.
            return true;
        }


        /// <summary>
        /// Records data for each timestep. It calls the base, then logs the car X under Player
        /// (with the same 0.05 offset as carOnTrack) and the interpolated left and right road edges
        /// under Track. Any exception sets the abort flag and is written to the trace and shown in
        /// a message box.
        /// </summary>
        public override void updateAllTargets(int timeStep)
        {
            // Set after the first failure, so data collection is skipped for the rest of the run
            // and the message box appears only once.
            if (_allActors._abortDataCollection)
                return;
            try
            {
                base.updateAllTargets(timeStep);
                // Same stretch choice and interpolation as the geometric test in carOnTrack, so
                // the logged edges match what that test compares against.
                int lp = this._lastPassedPoint == 0 ? 1 : this._lastPassedPoint;

                Vector2 leftLanePoint1 = new Vector2(_leftLane.ElementAt(lp - 1).Position);
                Vector2 rightLanePoint1 = new Vector2(_rightLane.ElementAt(lp - 1).Position);

                Vector2 leftLanePoint2 = new Vector2(_leftLane.ElementAt(lp).Position);
                Vector2 rightLanePoint2 = new Vector2(_rightLane.ElementAt(lp).Position);

                //analog zum Test verfahren

                Vector2 vLeftLane = (leftLanePoint2.substract(leftLanePoint1)).multiply(1);
                float vLeftLengthFactor = (leftLanePoint1.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (leftLanePoint1.toPoint().Y - leftLanePoint2.toPoint().Y);
                PointF lRes = leftLanePoint1.add(vLeftLane.multiply(vLeftLengthFactor)).toPoint();

                Vector2 vRightLane = (rightLanePoint2.substract(rightLanePoint1)).multiply(1);
                float vRightLengthFactor = (rightLanePoint1.toPoint().Y - (this._currentTrackPosition + 0.5f)) / (rightLanePoint1.toPoint().Y - rightLanePoint2.toPoint().Y);
                PointF rRes = rightLanePoint1.add(vRightLane.multiply(vRightLengthFactor)).toPoint();


                // Values are written with float.ToString, which formats them in the current
                // culture.
                this._allActors.addInfo(timeStep, "Player", new string[] { "Car-X" }, new string[] { (this._car.Position.X + 0.05f).ToString() });
                this._allActors.addInfo(timeStep, "Track", new string[] { "X-left", "X-right" }, new string[] { lRes.X.ToString(), rRes.X.ToString() });
            }
            catch (Exception ex)
            {
                _allActors._abortDataCollection = true;
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: Proble while collecting GameData: " + ex.ToString(), DateTime.Now));
                System.Windows.Forms.MessageBox.Show("Problem while collecting GameData: " + ex.ToString());
            }
        }

        /// <summary>
        /// Weighted sum of up to four raw option values; missing keys contribute 0. The numbers are
        /// unboxed with (int), so a value boxed as another numeric type throws
        /// InvalidCastException. If getComparisonParameter returns the given defaults, trackWidth
        /// 15, centerShift 5, slowAmount 2 and collision on give 0.6 - 3.25 + 1.04 - 0.69 = -2.3.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float trackwidthA = 0f;
            if (properties.ContainsKey("trackWidth"))
            {
                trackwidthA = (int)properties["trackWidth"];
            }
            float centerShiftA = 0f;
            if (properties.ContainsKey("centerShift"))
            {
                centerShiftA = (int)properties["centerShift"];
            }
            float slowAmountA = 0f;
            if (properties.ContainsKey("slowAmount"))
            {
                slowAmountA = (int)properties["slowAmount"];
            }
            float CarCollisionA = 0f;
            if (properties.ContainsKey("CarCollision"))
            {
                if ((bool)properties["CarCollision"])
                    CarCollisionA = 1f;
            }

            trackwidthA = trackwidthA * this.getComparisonParameter("CRG_trackWidth", 0.04f);
            centerShiftA = centerShiftA * this.getComparisonParameter("CRG_centerShift", -0.65f);
            slowAmountA = slowAmountA * this.getComparisonParameter("CRG_slowAmount", 0.52f);
            CarCollisionA = CarCollisionA * this.getComparisonParameter("CRG_CarCollision", -0.69f);

            return trackwidthA + centerShiftA + slowAmountA + CarCollisionA;
        }

        /// <summary>
        /// One point of a track line: a position (X as a fraction of the panel width, Y along the
        /// track) and a type. Position cannot change after construction, while Type can be set, so
        /// joints can be relabelled when segments are appended.
        /// </summary>
        public class TrackPoint
        {
            /// <summary>
            /// trackZoomer and endingCondition test for Start, Finish and Intermedian. The curve
            /// and straight labels only take part in the same-type tests of trackZoomer.
            /// </summary>
            public enum TrackType { Straight, CurveLeft, CurveRight, Start, Finish, Intermedian /* für Zwischenstrecken beim endless track*/};

            private PointF _position;
            private TrackType _type;

            public PointF Position
            {
                get { return this._position; }
            }

            /// <summary>
            /// Set by load and by the endless branch of update when they turn the current last
            /// points into joints before appending.
            /// </summary>
            public TrackType Type
            {
                get { return this._type; }
                set { this._type = value; }
            }

            public TrackPoint(PointF position, TrackType type)
            {
                this._position = position;
                this._type = type;
            }

            public TrackPoint(TrackPoint point, TrackType type)
            {
                this._position = point.Position;
                this._type = type;
            }

            public void NormalizeX(float maxValue)
            {
                this._position.X = this._position.X / maxValue;
            }
        }
        /// <summary>
        /// Builds track segments from nine fixed tables and derives their edge lanes.
        /// calculateTrack creates the first segment and records its length; addTrackPart builds a
        /// further segment shifted down by a given offset. Both replace LeftLane and RightLane with
        /// lanes for just the segment built, so callers copy them before the next call.
        /// </summary>
        private class TrackGenerator
        {
            private float _trackWidth;
            private float _trackCenterShift;
            private float _trackLength;
            private const int NUMBER_OF_POINTS = 22;
            private const float MAX_ANGLE = 1.6580628f;
            private const float MIN_ANGLE = 1.4835298f;
            private const int MIN_TRACK_PARTS = 10;

            private LinkedList<TrackPoint> leftLaneResult;
            private LinkedList<TrackPoint> centerResult;
            private LinkedList<TrackPoint> rightLaneResult;

            private bool _endlessTrack;
            private float _centerShiftFactor;

            public float TrackLength
            {
                get { return this._trackLength; }
            }
            public int NumberOfPoints
            {
                get { return NUMBER_OF_POINTS; }
            }
            public LinkedList<TrackPoint> LeftLane { get { return this.leftLaneResult; } }
            public LinkedList<TrackPoint> CenterTrack { get { return this.centerResult; } }
            public LinkedList<TrackPoint> RightLane { get { return this.rightLaneResult; } }

            /// <summary>
            /// A generator of its own, separate from the game's _rnd, used to pick segment levels.
            /// </summary>
            public Random rnd = new Random();

            public TrackGenerator(float TrackWidth, float Tracklength, float TrackCenterShift, bool endlessTrack, float centerShiftFactor)
            {
                this._trackLength = Tracklength;
                this._trackCenterShift = TrackCenterShift;
                this._trackWidth = TrackWidth;
                this._centerShiftFactor = centerShiftFactor;

                this.leftLaneResult = new LinkedList<TrackPoint>();
                this.centerResult = new LinkedList<TrackPoint>();
                this.rightLaneResult = new LinkedList<TrackPoint>();

                this._endlessTrack = endlessTrack;


            }

            /// <summary>
            /// Each lane gets new TrackPoint objects with X shifted by minus or plus the track
            /// width and the same Y and type. For example, center X 0.5 with width 0.15 gives edges
            /// at 0.35 and 0.65. New lists are created on each call, so lists handed out earlier
            /// are left unchanged.
            /// </summary>
            private void calculateSideTracks(LinkedList<TrackPoint> centerTrack)
            {
                this.leftLaneResult = new LinkedList<TrackPoint>();
                this.rightLaneResult = new LinkedList<TrackPoint>();

                foreach (var item in centerTrack)
                {
                    this.leftLaneResult.AddLast(new TrackPoint(new PointF(item.Position.X - _trackWidth, item.Position.Y), item.Type));
                    this.rightLaneResult.AddLast(new TrackPoint(new PointF(item.Position.X + _trackWidth, item.Position.Y), item.Type));
                }

            }


            /// <summary>
            /// Random level 1 to 9 (Next(9) returns 0 to 8) with no offset; calculateTrack uses
            /// this for the first segment.
            /// </summary>
            private LinkedList<TrackPoint> choosePart()
            {
                return choosePart((rnd.Next(9) + 1), 0);
            }

            private LinkedList<TrackPoint> choosePart(int levelNumber)
            {
                return choosePart(levelNumber, 0);
            }
#pragma warning disable
            /// <summary>
            /// Random level at the given offset; addTrackPart uses this for appended segments.
            /// </summary>
            private LinkedList<TrackPoint> choosePart(float lastTrackPosition)
            {
                return choosePart((rnd.Next(9) + 1), lastTrackPosition);
            }

            private LinkedList<TrackPoint> choosePart(int levelNumber, float lastTrackPosition)
            {
                return choosePart(levelNumber, lastTrackPosition, this._trackCenterShift, this._centerShiftFactor);
            }

            /// <summary>
            /// Returns the 22 points of one level, built with AddFirst, so the list starts at the
            /// Start point (Y 1.9 - offset) and ends at the final point (Y 0 - offset). Every level
            /// starts and ends at X = movementCenter, so segments join without a sideways jump; in
            /// between, X is movementCenter plus table offsets times centerShiftFactor. Levels 3/8,
            /// 4/9 and 5/7 mirror each other, 6 stays centered, and 1 and 2 bend to opposite sides.
            /// </summary>
            private LinkedList<TrackPoint> choosePart(int levelNumber, float lastTrackPosition, float movementCenter, float centerShiftFactor)
            {

                LinkedList<TrackPoint> returnList = new LinkedList<TrackPoint>();

                switch (levelNumber)
                {
                    case 1:

                        // The last point is a joint marker only for the first segment of an
                        // endless track (offset 0). Every appended segment ends with a final
                        // point, which update relabels once the next segment is added.
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.10f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.15f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        // With movementCenter 0.5, centerShiftFactor 1 and offset 0, this point
                        // sits at (0.45, 0.20), and the points from Y 0.80 to 1.20 reach X 0.3.
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.20f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.07f * centerShiftFactor), 0.30f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.09f * centerShiftFactor), 0.40f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 0.50f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.16f * centerShiftFactor), 0.60f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.18f * centerShiftFactor), 0.70f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.80f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.90f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.10f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.20f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.18f * centerShiftFactor), 1.30f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.15f * centerShiftFactor), 1.40f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 1.50f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.60f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.07f * centerShiftFactor), 1.70f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.80f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));

                        break;
                    case 2:

                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.10f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.15f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.20f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.07f * centerShiftFactor), 0.30f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.09f * centerShiftFactor), 0.40f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 0.50f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.16f * centerShiftFactor), 0.60f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.18f * centerShiftFactor), 0.70f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.80f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.90f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.10f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.18f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.15f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.07f * centerShiftFactor), 1.70f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.80f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.02f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));

                        break;
                    case 3:

                        // Level 3 swings left of center, briefly right at Y 0.8, then left, right
                        // and left again, with Y spacing varying between 0.05 and 0.2.
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.05f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.65f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.02f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 1.10f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 1.15f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.25f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.03f * centerShiftFactor), 1.35f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.55f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.65f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        break;
                    case 4:
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.10f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.20f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.30f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.40f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.50f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.60f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.70f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.80f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.90f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        break;
                    // Level 5 bends steadily to the right, up to 0.2 times the factor around Y
                    // 0.85 to 0.95, and eases back toward the center by Y 1.9.
                    case 5:
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.01f * centerShiftFactor), 0.20f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.30f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.08f * centerShiftFactor), 0.40f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.50f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 0.60f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.15f * centerShiftFactor), 0.70f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.17f * centerShiftFactor), 0.80f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.90f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.17f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.17f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.15f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.13f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.12f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.07f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.03f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        break;
                    // Level 6 keeps every point at movementCenter, so it is a straight segment
                    // whatever the centerShiftFactor.
                    case 6:
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.05f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.10f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.65f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.00f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.15f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.25f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.35f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.55f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.65f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));

                        break;
                    case 7:
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.01f * centerShiftFactor), 0.20f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.30f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 0.40f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 0.50f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 0.60f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.15f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.17f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.90f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.17f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.17f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.15f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.13f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.12f * centerShiftFactor), 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.07f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.03f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        break;
                    case 8:
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.05f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.65f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.02f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.00f - lastTrackPosition), TrackPoint.TrackType.Straight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.08f * centerShiftFactor), 1.15f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.25f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.03f * centerShiftFactor), 1.35f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.1f * centerShiftFactor), 1.55f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.65f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.85f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));

                        break;
                    case 9:
                        if (_endlessTrack == true && lastTrackPosition == 0)
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Intermedian));
                        }
                        else
                        {
                            returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.0f - lastTrackPosition), TrackPoint.TrackType.Finish));
                        }

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.1f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.2f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        // Between Y 0.5 and 0.6 the line jumps from -0.2 to +0.2 times the factor.
                        // With factor 1 that is 0.4 of the panel width over 0.1 track units.
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.3f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.4f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.2f * centerShiftFactor), 0.5f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.6f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.7f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 0.8f - lastTrackPosition), TrackPoint.TrackType.CurveRight));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 0.9f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 0.95f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.05f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.1f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.1f * centerShiftFactor), 1.2f - lastTrackPosition), TrackPoint.TrackType.CurveRight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter - (0.05f * centerShiftFactor), 1.3f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.4f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.05f * centerShiftFactor), 1.5f - lastTrackPosition), TrackPoint.TrackType.CurveLeft));

                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.6f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.7f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter + (0.2f * centerShiftFactor), 1.8f - lastTrackPosition), TrackPoint.TrackType.Straight));
                        returnList.AddFirst(new TrackPoint(new PointF(movementCenter, 1.9f - lastTrackPosition), TrackPoint.TrackType.Start));
                        break;

                    // Only reached for level numbers outside 1 to 9, which the random overloads
                    // never produce.
                    default:
                        throw new Exception("Non-existent car-racing game level chosen");
                }
                return returnList;
            }
            #region CalculateTrackMethods
            /// <summary>
            /// Builds the first segment and sets TrackLength to its Start point's Y, which is 1.9
            /// for every level at offset 0, then rebuilds both lanes for it.
            /// </summary>
            public void calculateTrack()
            {
                var track = new LinkedList<TrackPoint>(choosePart());
                this.centerResult = track;
                this._trackLength = this.centerResult.First.Value.Position.Y;
                this.calculateSideTracks(this.centerResult);
            }

            public void calculateTrack(int levelNumber)
            {
                var track = new LinkedList<TrackPoint>(choosePart(levelNumber));
                this.centerResult = track;
                this._trackLength = this.centerResult.First.Value.Position.Y;
                this.calculateSideTracks(this.centerResult);
            }
            /// <summary>
            /// Builds a random segment at the given offset and drops its Start point. With the
            /// game's running offset, that point would repeat the previous end: at offset 1.9 it
            /// lands at 1.9 - 1.9 = 0, the previous final point's Y, at the same X. Returns the
            /// remaining 21 points, leaves matching lanes in LeftLane and RightLane, and does not
            /// change TrackLength.
            /// </summary>
            public LinkedList<TrackPoint> addTrackPart(float lastTrackPosition)
            {
                LinkedList<TrackPoint> track = new LinkedList<TrackPoint>(choosePart(lastTrackPosition));
                track.RemoveFirst();
                this.calculateSideTracks(track);
                return track;
            }

            public LinkedList<TrackPoint> addTrackPart(int levelNumber, float lastTrackPosition)
            {
                LinkedList<TrackPoint> track = new LinkedList<TrackPoint>(choosePart(levelNumber, lastTrackPosition));
                track.RemoveFirst();
                track.RemoveLast();
                this.calculateSideTracks(track);
                return track;
            }

            private LinkedList<TrackPoint> calculateLine(TrackPoint lineStartPoint, float xChange, float yChange, int numberOfPoints)
            {
                if (numberOfPoints % 3 != 1 || numberOfPoints < 7)
                {
                    NotifyForm.Show("Wrong number of Trackpoints the number should be (n%3) == 1");
                    return new LinkedList<TrackPoint>();
                }
                LinkedList<TrackPoint> points = new LinkedList<TrackPoint>();

                TrackPoint lastPoint = new TrackPoint(lineStartPoint, TrackPoint.TrackType.Straight);

                points.AddFirst(lastPoint);

                for (int i = 1; i < numberOfPoints; i++)
                {
                    TrackPoint newPoint = new TrackPoint(new PointF(lastPoint.Position.X + (xChange * i / numberOfPoints), lastPoint.Position.Y + (yChange * i / numberOfPoints)), TrackPoint.TrackType.Straight);
                    points.AddLast(newPoint);
                }


                TrackPoint endPoint = new TrackPoint(new PointF(lastPoint.Position.X + xChange, lastPoint.Position.Y + yChange), TrackPoint.TrackType.Straight);

                points.AddLast(endPoint);

                return points;
            }
            private LinkedList<TrackPoint> calculateLine(float Length, float angle, TrackPoint lineStartPoint, int numberOfPoints)
            {
                if (numberOfPoints % 3 != 1 || numberOfPoints < 7)
                {
                    NotifyForm.Show("Wrong number of Trackpoints the number should be (n%3) == 1");
                    return new LinkedList<TrackPoint>();
                }
                LinkedList<TrackPoint> points = new LinkedList<TrackPoint>();

                TrackPoint lastPoint = new TrackPoint(lineStartPoint, TrackPoint.TrackType.Straight);

                points.AddFirst(lastPoint);

                for (int i = 1; i < numberOfPoints; i++)
                {
                    float dx = (float)Math.Sin(angle) / (i * Length / numberOfPoints);
                    float dy = i * Length / numberOfPoints;
                    TrackPoint newPoint = new TrackPoint(new PointF(lineStartPoint.Position.X + dx, lineStartPoint.Position.Y + dy), TrackPoint.TrackType.Straight);
                    points.AddLast(newPoint);
                }

                float xChange = (float)(Math.Tan(angle) * Length);
                float yChange = Length;

                TrackPoint endPoint = new TrackPoint(new PointF(lineStartPoint.Position.X + xChange, lineStartPoint.Position.Y + yChange), TrackPoint.TrackType.Straight);

                points.AddLast(endPoint);

                return points;
            }

            #endregion

            #region CalculateCurveMethods
            private LinkedList<TrackPoint> calculateCurve(float Length, float angle, TrackPoint curveStartPoint, bool leftCurve, int numberOfPoints)
            {
                if (numberOfPoints % 3 != 1 || numberOfPoints < 7)
                {
                    NotifyForm.Show("Wrong number of Trackpoints the number should be (n%3) == 1 ");
                    return new LinkedList<TrackPoint>();
                }
                LinkedList<TrackPoint> points = new LinkedList<TrackPoint>();


                float curve = (float)Math.Tan(angle) * (Length / 2);
                if (!leftCurve)
                {
                    curve = curve * (-1);
                }

                TrackPoint firstPoint = new TrackPoint(curveStartPoint, leftCurve ? TrackPoint.TrackType.CurveLeft : TrackPoint.TrackType.CurveRight);

                TrackPoint middlePoint = new TrackPoint(new PointF(curveStartPoint.Position.X + curve, curveStartPoint.Position.Y + Length / 2), leftCurve ? TrackPoint.TrackType.CurveLeft : TrackPoint.TrackType.CurveRight);
                TrackPoint endPoint = new TrackPoint(new PointF(curveStartPoint.Position.X, curveStartPoint.Position.Y + Length), leftCurve ? TrackPoint.TrackType.CurveLeft : TrackPoint.TrackType.CurveRight);

                points.AddFirst(firstPoint);

                int segments = (numberOfPoints + 1) / 2 - 1;

                for (int i = 1; i < segments; i++)
                {
                    float tempX = middlePoint.Position.X + (1 - ((float)i / (float)segments) * (middlePoint.Position.X - endPoint.Position.X));
                    float tempY = middlePoint.Position.Y + ((float)i / (float)segments) * (middlePoint.Position.Y - endPoint.Position.Y);
                    TrackPoint newPoint = new TrackPoint(new PointF(tempX, tempY), leftCurve ? TrackPoint.TrackType.CurveLeft : TrackPoint.TrackType.CurveRight);
                    points.AddLast(newPoint);
                }

                points.AddLast(middlePoint);

                for (int i = 1; i < segments; i++)
                {
                    float tempX = curveStartPoint.Position.X + ((float)i / (float)segments) * (curveStartPoint.Position.X - middlePoint.Position.X);
                    float tempY = curveStartPoint.Position.Y + (1 - ((float)i / (float)segments) * (curveStartPoint.Position.Y - middlePoint.Position.Y));
                    TrackPoint newPoint = new TrackPoint(new PointF(tempX, tempY), leftCurve ? TrackPoint.TrackType.CurveLeft : TrackPoint.TrackType.CurveRight);
                    points.AddLast(newPoint);
                }

                points.AddLast(endPoint);

                return points;
            }
            #endregion
        }
    }
}
