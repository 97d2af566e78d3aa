using NormeZo.MbpDevice;
using NormeZo.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Xml.Linq;

namespace NormeZo.Games
{
    /// <summary>
    /// Animated falling balls game. The drop rate of the balls, their speed, and the width of the playing field can be set.
    /// The player has to use the input device to maneuver the bucket under the falling balls to collect as many points as possible.
    /// </summary>
    class RaindropsGame : BBGame
    {
        #region variables
        private GameEntity _bucket;//the bucket that is to be controlled by the player
        private GameEntity _ballcanon;//the ball canon at the top of the screen
        private List<GameEntity>_balls;//falling balls
        private List<GameEntity>_unusedDropList = new List<GameEntity>();
        private readonly object _dropListLock = new object(); // guards _unusedDropList between the game loop and the top-up thread
        private volatile bool _dropFillRunning; // true while a top-up thread is running
        private const int MaxDropsOnScreen = 10;  // maximal number of falling drops that can be seen at the ecreen at once
        private int _totalScore;  //total score that the player reached
        private int _droppedBalls; //how many balls the player did not catch
        private int _dropRate;  //in what rate the balls are falling down
        private GameTime _gameEndTimer = new GameTime(0, 0, 0); //time at which the game changes its mode in the ending screen
        private GameTime _gameTime;  //time counter for the game
        private GameEntity _gameBG; //background picture of the game
        private float _scalingWidth = 1;//window width relative to the "Sporthalle" width of 640
        private float _scalingHeight = 1;
        private float _smallerSideScaling = 1;
        private int _smallerSideLength;
        private int _moveSpeedMultiplicator; //factor the speed is multiplied with
        private bool _startDrop;  //indicates if the first ball was released or not
        private double _timeSinceLastDrop;
        private int _rightSideDisplayLimitation; // boundary on the right side of the screen
        private int _leftSideDisplayLimitation; //boundary on the left side of the screen
        private float _bucketSpriteSizeXFloat; //captures the actual size of the bucket sprite
        private DateTime _lastChange = DateTime.Now;
        private int _nextUnusedDrop = 0;
        private int ixDrop = 0;
        private Size sizeTrack;
        private int dropnameCounter = 0;
        private int _bucket_Sprite_Width;
        private int _bucket_Sprite_Height;

        #endregion

        /// <summary>
        /// Name for logging.
        /// </summary>
        public override string ShortName { get { return "RDG"; } }

        /// <summary>
        /// Initializes the game with a name and a description.
        /// </summary>
        public RaindropsGame()
        {
            Name = Program.Resource.GetString("S_RaindropsGame_Name", Program.Culture);
            Description = Program.Resource.GetString("S_RaindropsGame_Description", Program.Culture);
        }
        
        /// <summary>
        /// Triggered whenever the input source has new data for the game.
        /// </summary>
        /// <param name="sender" data-type="object">Object that sent the call.</param>
        /// <param name="args" data-type="NormeZo.MbpDevice.NewDataEventArgs">Object with new data.</param>
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            // Input events can arrive before load has built the bucket or after unload has cleared
            // it, so they are ignored until a bucket exists.
            if (_bucket == null) return;
            
           // Limits are percentages of the window width, while the input X and bucket positions
           // are fractions from 0 to 1, hence the division by 100.
           if (args.FilteredData.X  <= _leftSideDisplayLimitation / 100f)
            {
                // Left clamp: the bucket's left edge is placed exactly on the left boundary.
                _bucket.Position = new PointF(_leftSideDisplayLimitation / 100f, 0.8f);
            }
            else if (args.FilteredData.X >= (1 - (_rightSideDisplayLimitation /100f)))
            {
                // Position is the bucket's left edge and _bucketSpriteSizeXFloat is half its
                // width, so subtracting two halves puts the right edge on the boundary. Example: a
                // 150 px sprite in a 1000 px window gives 0.075, and with a right limit of 10 the
                // left edge goes to 0.9 - 0.15 = 0.75.
                _bucket.Position = new PointF(1 - (_rightSideDisplayLimitation /100f) - (2*_bucketSpriteSizeXFloat), 0.8f);
            }
            else
            {
                // Subtracting half the width centres the bucket on the input X instead of aligning
                // its left edge to it.
                _bucket.Position = new PointF(args.FilteredData.X - _bucketSpriteSizeXFloat, 0.8f);
            }
        }

        /// <summary>
        /// Thread entry point that adds five more pooled drops off the game loop.
        /// </summary>
        public void DoWork()
        {
            try
            {
                fillNewDropList();
            }
            finally
            {
                _dropFillRunning = false;
            }
        }



      /// <summary>
      /// fill up the "container"/the list, which is supposed to be called when the game starts or when less than 40 balls are left to ensure that there are always balls in the container ready to go
      /// </summary>
        public void fillNewDropList()
        {
            // Each call grows the pool by exactly five drops.
            for (int i = 0; i < 5; i++)
            {
                GameEntity drop = createNewDrop();
                lock (_dropListLock) { _unusedDropList.Add(drop); }
            }
        }
        /// <summary>
        /// Gets new drop of a falling thing on the screen.
        /// </summary>
        private GameEntity getNewDrop()
        {
            // Below 40 pooled drops the pool keeps growing; from 40 on, existing drops are reused
            // in a cycle.
            lock (_dropListLock)
            if (_unusedDropList.Count < 40)
            {
                // Starts a background top-up when fewer than five unused drops are left, so later
                // calls do not have to build sprites on the game loop.
                if (_unusedDropList.Count - _nextUnusedDrop < 5 && !_dropFillRunning)
                {
                    _dropFillRunning = true;
                    Thread k = new Thread(DoWork);
                    k.Start();
                }
                ixDrop++;
                // The top-up may not have finished yet, so a drop is built directly when the pool
                // is exhausted.
                if (_nextUnusedDrop < _unusedDropList.Count)
                {
                    return _unusedDropList[_nextUnusedDrop++];
                }
                else return createNewDrop();
            }
            else 
             {
            ixDrop++;
            if (_nextUnusedDrop < _unusedDropList.Count)
            {
                return  _unusedDropList[_nextUnusedDrop++];
            }
            else 
            {
                // With a full pool the index wraps to the start, so the same entities are handed
                // out again in order.
                _nextUnusedDrop = 0;
                return _unusedDropList[_nextUnusedDrop++];
            }
            }
            
        }


        /// <summary>
        /// create a new drop by random through a selection of different types of drops (basketball, football, fussball, softball, volleyball) with their sprite in different sizes
        /// </summary>
        private GameEntity createNewDrop()
        {

            Random ran = new Random();
            GameEntity t = new GameEntity();
            // Picks one of five sprites. Four are 50x50; the football is 39x65, so it is narrower
            // and taller than the other balls.
            switch (ran.Next(5))
            {
                case 0: t = new GameEntity(new Bitmap(new Bitmap(Resources.basketball), new Size(50, 50))); break;
                case 1: t = new GameEntity(new Bitmap(new Bitmap(Resources.football), new Size(39, 65))); break;
                case 2: t = new GameEntity(new Bitmap(new Bitmap(Resources.fussball), new Size(50, 50))); break;
                case 3: t = new GameEntity(new Bitmap(new Bitmap(Resources.softball), new Size(50, 50))); break;
                case 4: t = new GameEntity(new Bitmap(new Bitmap(Resources.volleyball), new Size(50, 50))); break;
            }
            // Vertical speed is fixed when the drop is created: 0.003 of the window height per
            // step times the ball speed setting. Example: BallSpeed 4 gives 0.012. A changed
            // BallSpeed only affects drops created afterwards.
            t.Direction = new PointF(0, 0.003f * _moveSpeedMultiplicator); // gets a new drop direction because it is always starting at the canon in the same way, because of that the direction has to be changed first so it goes down from the canon
            return t;
        }



        /// <summary>
        /// Updates the game logic.
        /// </summary>
        /// <param name="size" data-type="System.Drawing.Size">Current size of the game window.</param>
        /// <param name="timeSinceLastCall" data-type="System.TimeSpan">Timespan since last call of this function.</param>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
           
            // Kept for updateAllTargets, which has no size parameter of its own.
            sizeTrack = size;

            if (endingCondition()) // if the game is over the last amount of points before the condition to end the game was fulfilled are saved and the game is stopped
            {
                // Once a goal is reached the ending screen stays up for about 3000 ms, then the
                // score is stored and the game stops.
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    EndingScore = _totalScore;
                    stop();
                }
                else
                {
                    // Adds only the millisecond component of the TimeSpan (0 to 999), not its
                    // total length.
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
            }
            else
            {
                _gameTime.changeTime(timeSinceLastCall.Milliseconds);
                // Uses TotalMilliseconds, so the drop timer counts the full frame time.
                _timeSinceLastDrop += timeSinceLastCall.TotalMilliseconds;


                // Length of the shorter window side in pixels.
                _smallerSideLength = (size.Width <= size.Height) ? size.Width : size.Height;
                /// Scaling
                _scalingHeight = ((float)size.Height) / 480; // 480 = "Sporthalle"height // calculation is needed to size elements of the game proportionally to the window 
                _scalingWidth = ((float)size.Width) / 640;          // 640 = "Sporthalle"width   
                if (_scalingHeight < _scalingWidth)
                {
                    _smallerSideScaling = _scalingHeight;
                }
                else
                {
                    _smallerSideScaling = _scalingWidth;
                }

                // The sprite sizes are copied into fields so updateAllTargets can read them.
                _bucket_Sprite_Width = _bucket.Sprite.Width;
                _bucket_Sprite_Height = _bucket.Sprite.Height;
                // Half the bucket width as a fraction of the window width, used by the clamping in
                // _inputSource_NewData.
                _bucketSpriteSizeXFloat = (float)_bucket.Sprite.Width / 2 / size.Width;

                // The first ball is thrown only once, after 3000 ms, and only while the game time
                // is still below the drop interval. With an interval of 3000 ms or less this
                // branch does not run, and the first ball comes from the regular timer below.
                if (_gameTime.MilliSeconds > 3000 && _gameTime.MilliSeconds < _dropRate && !_startDrop)   //at the starting moment of the game the first ball is leaving the ball cannon
                {
                    GameEntity tmpBall;

                    tmpBall = getNewDrop();
                    tmpBall.uniqeName = "B-" + dropnameCounter;
                    dropnameCounter++;
                    tmpBall.Position = new PointF(_ballcanon.Position.X + (((float)_ballcanon.Sprite.Size.Width) / 2 / size.Width), (_ballcanon.Position.Y * (float)size.Height + _ballcanon.Sprite.Size.Height) / size.Height);
                    _balls.Add(tmpBall);
                    // Restarts the interval so the next ball comes one full drop interval after
                    // the first.
                    _timeSinceLastDrop = 0;
                    _startDrop = true;
                }


                if (_timeSinceLastDrop >= _dropRate)  // time is checked if it fulfills the values which indicate the drop rate
                {
                    Random rnd2 = new Random();
                    double index = rnd2.NextDouble(); // a random value picked to make the game a bit more intresting
                    if (index <= 1)
                    {
                        GameEntity tmpBall;

                        tmpBall = getNewDrop();
                        tmpBall.uniqeName = "B-" + dropnameCounter;
                        dropnameCounter++;
                        // The ball starts horizontally at the cannon's centre and vertically just
                        // below its bottom edge, both scaled to the current window.
                        tmpBall.Position = new PointF(_ballcanon.Position.X + (_ballcanon.Sprite.Size.Width * _smallerSideScaling / 2 / size.Width), (_ballcanon.Position.Y * (float)size.Height + _ballcanon.Sprite.Size.Height * _smallerSideScaling) / size.Height);
                        _balls.Add(tmpBall); //put the new ball together the other ball which fell down yet
                        // Only one interval is subtracted, not a reset to zero, so leftover time
                        // carries over and the average spacing stays at _dropRate. Example: with a
                        // 2000 ms rate, a drop at 2030 ms leaves 30 ms toward the next one.
                        _timeSinceLastDrop = _timeSinceLastDrop - _dropRate;
                    }

                }

                // The bucket's hit box in pixels, with the same scaling used to draw it.
                RectangleF bucketRect = new RectangleF(
                    _bucket.Position.X * size.Width , _bucket.Position.Y * size.Height,
                    _bucket.Sprite.Width * _smallerSideScaling, _bucket.Sprite.Height * _smallerSideScaling);

              
                // Checks if falling balls were caught or missed by the player , Also told us when player collects a ball.
                for (int i = 0; i < _balls.Count; i++)
                {

                    // The ball moves before it is tested, so collisions use this frame's position.
                    _balls[i].Update(timeSinceLastCall);
 
                    _balls[i]._Sprite_Width = _balls[i].Sprite.Width;
                    _balls[i]._Sprite_Height = _balls[i].Sprite.Height;


                    RectangleF ballRect = new RectangleF(
                     _balls[i].Position.X * size.Width , _balls[i].Position.Y * size.Height,
                     _balls[i].Sprite.Width * _smallerSideScaling, _balls[i].Sprite.Height * _smallerSideScaling);
                    
                    // A catch needs the whole ball rectangle inside the bucket rectangle; merely
                    // overlapping the rim does not count.
                    if (bucketRect.Contains(ballRect))
                    {
                        _totalScore++;
                        this.EndingScore = _totalScore;
                        // The index is decremented after removal so the element that moves into
                        // slot i is not skipped.
                        _balls.RemoveAt(i--);

                        if((PlaySounds))
                        {
                            soundPlayer.Stream = Resources.catchDrop;
                            soundPlayer.LoadAsync();
                            
                        }
                    }
                    else if (_balls[i].Position.Y >= 1 || _balls[i].Position.X >= 1 || _balls[i].Position.X <= -0.1)
                    {
                        _droppedBalls++;
                        _balls.RemoveAt(i--);

                        if (PlaySounds) { soundPlayer.Stream = Resources.missDrop; soundPlayer.LoadAsync(); }
                    }
                }

                // update automatic control of the ball cannon on the upper screen side
                _ballcanon.Update(timeSinceLastCall); 

                // The right test is done in pixels and includes the cannon's scaled width, so the
                // cannon turns before its right edge crosses the boundary. The left test compares
                // its left edge as a fraction.
                if ((_ballcanon.Position.X * size.Width >= (size.Width * (1 - (_rightSideDisplayLimitation / 100f)) - (_ballcanon.Sprite.Width * _smallerSideScaling))) || (_ballcanon.Position.X <= _leftSideDisplayLimitation / 100f))
                {
                    // After each turn, further turns are blocked for 500 ms; otherwise a cannon
                    // still past the boundary would reverse on every frame and stay stuck.
                    if (DateTime.Now > _lastChange)
                    {
                        PointF tmpPoint = _ballcanon.Direction;
                        tmpPoint.X = tmpPoint.X * (-1);
                        _lastChange = DateTime.Now;
                        _lastChange = _lastChange.AddMilliseconds(500);
                        _ballcanon.Direction = tmpPoint;
                    }
                }
            }
        }
        /// <summary>
        /// Draws the game.
        /// </summary>
        /// <param name="graphics" data-type="System.Drawing.Graphics">Graphics object to use.</param>
        /// <param name="size" data-type="System.Drawing.Size">Current size of the game window.</param>
        /// <param name="timeSinceLastCall" data-type="System.TimeSpan">Timespan since last call of this function.</param>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        { 
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
            }
            else
            {

                Graphics g = graphics; // if the game should end the player has the opportunity to see if he won/lost and also his amount of scored points
                if (endingCondition())
                {
                    Bitmap tmpBitmap = endingScreen(gameWon(), size);
                    // The ending image is centred at 60 % of the window width and half the height.
                    g.DrawImage(tmpBitmap, new Point((((int)(size.Width * 6 / 10)) - (((int)(tmpBitmap.Width * _smallerSideScaling)) / 2)), ((size.Height / 2) - ((int)(tmpBitmap.Height * _smallerSideScaling) / 2))));
                 }
                else
                {
                   
                    /*tell the player about the measured time and other relevant information which help the player to engage and stay committed to the game 
                     realized using drawings / game sprite pictures from the chosen ball game, different fonts, text and the possibility to display this on any size of the screen of the used monitor (full screen option)*/

                    g.DrawImage(_gameBG.Sprite, new Rectangle(0, (int)(0.18f * size.Height), size.Width, (int)(0.82f * size.Height))); // also a gap in the game background is created to guide the player to place the "miniballbasket" around the track ball under the ball cannon
                    // The top 18 % of the window is the gray status bar, and the background image
                    // fills the remaining 82 %.
                    g.FillRectangle(Brushes.Gray, 0, 0, size.Width, (int)(0.18f * size.Height));
                    // Translucent bands cover the blocked margins on the left and right, showing
                    // where the bucket cannot go.
                    g.FillRectangle(new SolidBrush(Color.FromArgb(200, Color.Gray)), 0, (int)(0.18f * size.Height), (int)(size.Width * (_leftSideDisplayLimitation / 100f)), (int)(0.82f * size.Height));
                    g.FillRectangle(new SolidBrush(Color.FromArgb(200, Color.Gray)), size.Width - (int)(size.Width * (_rightSideDisplayLimitation / 100f)), (int)(0.18f * size.Height), (int)(size.Width * (_rightSideDisplayLimitation / 100f)), (int)(0.82f * size.Height));

                   
                    // The font is created from the window width, so the text scales with the
                    // window; the using block disposes it.
                    using (Font _rdgFont2 = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        g.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), _rdgFont2, Brushes.Black, new PointF(size.Width * 0.42f, 0.05f * size.Height));
                    }

                    g.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ":" + _totalScore.ToString(), new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel), Brushes.Black, new PointF(size.Width * 0.45f, 0));

                    foreach (GameEntity ball in _balls)   //the falling drops are displayed according to their settings and position on the screen
                    {
                        using (Bitmap drawn = ball.Draw()) g.DrawImage(drawn,
                            (int)(ball.Position.X * size.Width),
                            (int)(ball.Position.Y * size.Height),
                            ball.Sprite.Width * _smallerSideScaling,
                            ball.Sprite.Height * _smallerSideScaling);

                    }
                    using (Bitmap drawn = _ballcanon.Draw()) g.DrawImage(drawn, (int)(_ballcanon.Position.X * size.Width),
                            (int)(_ballcanon.Position.Y * size.Height),
                            _ballcanon.Sprite.Width * _smallerSideScaling,
                            _ballcanon.Sprite.Height * _smallerSideScaling);

                    using (Bitmap drawn = _bucket.Draw()) g.DrawImage(drawn,
                        (int)(_bucket.Position.X * size.Width),
                        (int)(_bucket.Position.Y * size.Height),
                        _bucket.Sprite.Width * _smallerSideScaling,
                        _bucket.Sprite.Height * _smallerSideScaling);

                    g.DrawLine(new Pen(Color.Black, 10), new Point(0, (int)(0.18f *size.Height)), new Point(size.Width, (int)(0.18f * size.Height)));         
                }
            }
        }

        /// <summary>
        /// Returns if the game is won.
        /// Condition for winning the game, Condition is frully upon the various different goals the player can set before play.
        /// </summary>
         private bool gameWon()
         {
             // With both goals, reaching the time limit first counts as a loss, even if the score
             // is also reached at the same moment; only reaching the score before time runs out
             // wins.
             if (TimeActivated && PointsActivated) 
                 {
                     
                      if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                      {
                          return false;
                      }

                      else if (FinalScore <= _totalScore)
                      {
                          return true;
                      }

                      else {
                          return false;
                      }
                 }

             else if (TimeActivated)
                 {

                     // With only a time goal, lasting until the time limit is a win.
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

            // With no goal active there is neither a win nor an end, see endingCondition.
            return false; 
        }

        /// <summary>
        /// Returns if the ending screen of the game should be shown.
        /// This method tells us if any of the predefined "game"-goals/-exits/-finishing terms/-conditions are fulfilled in order to perform the closing actions to end the game and show the player his/her achievements and score
        /// e.g. the game should end when either a certain amount of time passes and/or a measured amount of points are surpassed.
        /// </summary>
        private bool endingCondition()
        {
            // The game ends as soon as any active goal is met. With no goal active it never ends
            // by itself.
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
            else return false;
        }
        /// <summary>
        /// Loads the game.
        /// </summary>
        /// <param name="options" data-type="System.Xml.Linq.XElement">The options to use.</param>
        /// <param name="loadComplete" data-type="bool">If true, not only the ui will be loaded but also loaded everything else.</param>
        public override void load(XElement options, bool loadComplete)
        {
            IsCompletelyLoaded = false;
            try
            {   
                // The options object is created once and reused by later loads; each load refills
                // it from the XML options.
                if (AdvancedOptions == null) { AdvancedOptions = new RaindropsAdvancedOptions(); (AdvancedOptions as RaindropsAdvancedOptions).optionsReferDatabaseInformation(); } //create 
                (AdvancedOptions as RaindropsAdvancedOptions).fillOptions(AdvancedOptions as RaindropsAdvancedOptions, options);
                (AdvancedOptions as RaindropsAdvancedOptions).optionsReferDatabaseInformation();
                // Without a full license, individual sensitivity is forced off and its controls
                // are disabled.
                if (!Program.License.IsFullLicense)
                {

                    UseIndividualSensitivity = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += this.SensitivityChanged;
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += this.UseIndividualSensitivityChanged;

                // Read after the license check, so a restricted license always results in false
                // here.
                this.UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                this.Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();


                // The lower track setting becomes the right margin and the upper one the left
                // margin, both as a percent of the width.
                _rightSideDisplayLimitation = (AdvancedOptions as RaindropsAdvancedOptions)._lowerSideTrack.Value;
                _leftSideDisplayLimitation = (AdvancedOptions as RaindropsAdvancedOptions)._upperSideTrack.Value;
                _startDrop = false;
                // Converts the drop rate setting to milliseconds between drops. Example: a setting
                // of 5 gives 2000 ms. A setting of 0 throws, which the catch turns into
                // IsCompletelyLoaded = false.
                _dropRate = 10000 / (AdvancedOptions as RaindropsAdvancedOptions).DropRate;

                _moveSpeedMultiplicator = (AdvancedOptions as RaindropsAdvancedOptions).BallSpeed;

                // Game objects are built only on a complete load; a UI-only load just reads the
                // options.
                if (loadComplete)
                {
                    //Time Timer starts
                    _gameTime = new GameTime();
                    _gameEndTimer = new GameTime(0, 0, 0); // each game gets its own ending screen
                    _gameTime.changeFormat(false, true, true);

                    //Initialization
                    _droppedBalls = 0;
                    // The bucket sprite is 150x150 before window scaling.
                    _bucket = new GameEntity(new Bitmap(Resources.ballkorb, new Size(150, 150)));
                    _bucket_Sprite_Width = _bucket.Sprite.Width;
                    _bucket_Sprite_Height = _bucket.Sprite.Height;

                  

                    _ballcanon = new GameEntity(new Bitmap(Resources.sportler_2, new Size(180, 120)));
                    // Positions are fractions of the window; the cannon starts at 40 % of the
                    // width and 20 % of the height, just below the status bar.
                    _ballcanon.Position = new PointF(0.4f, 0.2f); // Initial ballcanon position.
                    // The cannon moves only horizontally, 0.01 of the width per step, and is
                    // turned around in update.
                    _ballcanon.Direction = new PointF(0.01f, 0);

                    _balls = new List<GameEntity>(MaxDropsOnScreen);
                    _gameBG = new GameEntity(new Bitmap(Resources.sporthalle, new Size(800, 640)));

                    _totalScore = 0;
                    _timeSinceLastDrop = 0;
                    ixDrop = 0;
                    //list is filled up with some drops when the game starts
                    
                    fillNewDropList();
                    _dropFillRunning = true;
                    Thread t = new Thread(DoWork);
                    t.Start();
                    // The first turn of the cannon is blocked for the first 500 ms.
                    _lastChange = DateTime.Now;
                    _lastChange = _lastChange.AddMilliseconds(500);

                }
               
                soundPlayer.LoadCompleted += new AsyncCompletedEventHandler(soundPlayer_LoadCompleted);
                // Set only when everything above has run without an exception.
                IsCompletelyLoaded = true;
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// Unloads the game.
        /// </summary>
        public override void unload()
        {
            this._bucket = null;
            this._ballcanon = null;
            this._balls = null;
            // The pool is emptied so a new load starts from zero pooled drops.
            lock (_dropListLock) { this._unusedDropList.Clear(); }
        }
      ///<summary>
      ///Starts the game.
      ///</summary>
        public override void start()
        {
            base.start();
        }

        /// <summary>
        /// Pauses the game.
        /// </summary>
        public override void pause()
        {
            // Pausing only stops data collection; the update and draw methods do not check this
            // flag.
            GatherData = false;
        }
         /// <summary>
        /// Updates all actors and collects information about targets in the game.
        /// </summary>
        /// <param name="timeStep" data-type="int">Number that is resetted after the end of the game and defines the iteration of the game.</param>
       public override void updateAllTargets(int timeStep)
        {
        // After one failure the abort flag is set, so later calls return at once and the error
        // message is not repeated every step.
        if (this._allActors._abortDataCollection)
                return;
            try
            {
                base.updateAllTargets(timeStep);
                if (_bucket == null)
                    return;

                // Ball names restart at B-0 for every new recording.
                if (timeStep == 0)
                {
                    dropnameCounter = 0;
                }
                // Multiplying and then dividing by the window size cancels out, so positions stay
                // as 0 to 1 fractions. Width and height are converted to fractions of the window
                // as well.
                RectangleF rectF1 = new RectangleF(_bucket.Position.X * sizeTrack.Width / sizeTrack.Width, _bucket.Position.Y * sizeTrack.Height/sizeTrack.Height,(_bucket_Sprite_Width * _smallerSideScaling / sizeTrack.Width), (_bucket_Sprite_Height * _smallerSideScaling /sizeTrack.Height));

                this._allActors.addInfo(timeStep, "Player",
                            new string[] { "P-X", "P-Y", "P-W", "P-H" },
                            new string[] { rectF1.X + "", rectF1.Y + "", rectF1.Width + "", rectF1.Height + "" });

                if (this._balls!=null)
                {
                    foreach (var ball in _balls)
                    {
                        // Uses the sprite sizes cached in update, in the same normalized units as
                        // the player rectangle.
                        RectangleF rectF = new RectangleF(ball.Position.X * sizeTrack.Width / sizeTrack.Width, ball.Position.Y * sizeTrack.Height / sizeTrack.Height, (ball._Sprite_Width  * _smallerSideScaling / sizeTrack.Width), (ball._Sprite_Height * _smallerSideScaling / sizeTrack.Height));
 
                        this._allActors.addInfo(timeStep, ball.uniqeName,
                            new string[] { ball.uniqeName + "-X", ball.uniqeName + "-Y", ball.uniqeName + "-W", ball.uniqeName + "-H" },
                            new string[] { rectF.X + "", rectF.Y + "", rectF.Width + "", rectF.Height + "" });
                    }
                }
            }
            catch (Exception e)
            {
                this._allActors._abortDataCollection = true;
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: Proble while collecting GameData: " + e.ToString(), DateTime.Now));
                System.Windows.Forms.MessageBox.Show("Problem while collecting GameData: " + e.ToString());
            }
           
        }
        /// <summary>
        /// Calculates a difficulty Factor from the configured Properties.
        /// </summary>
        /// <param name="properties">The configured properties as keyvaluepair; elements are set via konfigurationfile; properties are elements of the radiobuttoms</param>
        /// <returns>The calculates difficulty factor.</returns>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float ballspeed = 0;
            if (properties.ContainsKey("Ballspeed"))
            {
                // The value must be a boxed int; any other type throws InvalidCastException.
                ballspeed = (int)properties["Ballspeed"];
            }
          
            // Settings that are missing stay 0 and so add nothing to the result.
            float droprate = 0;
            if (properties.ContainsKey("Droprate"))
            {
                droprate = (int)properties["Droprate"];
            }
         
            float lefttrack = 0;
            if (properties.ContainsKey("LeftTrack"))
            {
                lefttrack = (int)properties["LeftTrack"];
            }
          
            float righttrack = 0;
            if (properties.ContainsKey("RightTrack"))
            {
                righttrack = (int)properties["RightTrack"];
            }

            // The difficulty is a weighted sum of the four settings, with each weight taken from
            // comparison parameters and the given constant as fallback. Example: a ball speed of 3
            // with the default weight contributes about -12.85.
            ballspeed *= getComparisonParameter("RDG_Ballspeed", -4.2835298f);
            droprate *= getComparisonParameter("RDG_Droprate", 4.715057f);
            lefttrack *= getComparisonParameter("RDG_LeftTrack", -3.098581f);
            righttrack *= getComparisonParameter("RDG_RightTrack", -3.302493f);

            
            //Calculates difficulty. For each configured value isset
            return ballspeed + droprate + lefttrack + righttrack;

        }
    }

}
