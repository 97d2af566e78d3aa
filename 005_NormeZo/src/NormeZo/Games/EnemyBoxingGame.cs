/*
 * Runs a defend-the-princess game. The player's knight sprite follows the filtered input position.
 * Enemy sprites spawn at the four edges of the field below a top status bar and move inward. An
 * enemy that gets fully inside the princess's box costs one of her three lives, while touching an
 * enemy with the knight scores a point and knocks it away. load reads the advanced options and, on
 * a complete load, builds the sprites; update then advances time, spawns, moves and collides
 * entities and removes expired enemies, draw renders that state scaled to the window, and
 * updateAllTargets logs normalized positions and collider rectangles per time step.
 * endingCondition and gameWon decide from princess life, elapsed time and score when the round
 * stops and whether it counts as won.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using NormeZo.MbpDevice;


namespace NormeZo.Games
{
    class EnemyBoxingGame : BBGame
    {
        /// <summary>
        /// Princess sprites in insertion order; the last node is the one drawn and hit-tested, and
        /// each hit removes it so the previous sprite takes its place.
        /// </summary>
        LinkedList<GameEntity> _princess= new LinkedList<GameEntity>();
        GameEntity _player;
        const int EnemyRadiusValue = 40;
        LinkedList<EnemyEntity> _enemies = new LinkedList<EnemyEntity>();
        /// <summary>
        /// Filled in load as 30, 20, 10 (AddFirst of 10, then 20, then 30) and shortened by one
        /// from the end on every princess hit, in step with _princess.
        /// </summary>
        LinkedList<int> _princessRadius = new LinkedList<int>();
        /// <summary>
        /// Gets one EnemyRadiusValue entry per spawned enemy; entries are only cleared in unload.
        /// </summary>
        private LinkedList<int> _enemyRadius = new LinkedList<int>();
        /// <summary>
        /// Player hit radius in reference pixels (15 after load), scaled by _smallerSideScaling for
        /// collisions.
        /// </summary>
        private int _playerRadius;
        private int _maximumEnemies;
        private int _playerScore;
        private int _princessLife;
        /// <summary>
        /// Milliseconds accumulated toward the next spawn; enemySpawner subtracts _enemySpawnDelay
        /// each time it spawns on time.
        /// </summary>
        private int _timeSaver;
        private float _enemySpeed;
        private Random _randomizer;
        private GameTime _gameTime;
        /// <summary>
        /// Player position in window pixels as seen by the previous playerCollision call; it sets
        /// the direction in which a hit enemy is knocked away.
        /// </summary>
        private Vector2 _oldPlayerPosition = new Vector2();
        private GameEntity _gameBG;
        private GameTime _gameEndTimer = new GameTime(0, 0, 0); //to let the ending screen stay for a bit (3 seconds)
        private float _scalingWidth = 0.01f;
        private float _scalingHeight = 0.01f;
        /// <summary>
        /// Smaller of _scalingWidth and _scalingHeight, so sprites keep their aspect ratio; e.g. a
        /// 1280x720 window gives 2.0 and 1.5, and 1.5 is used.
        /// </summary>
        private float _smallerSideScaling = 0.01f;
        /// <summary>
        /// Shorter window side in pixels; updateAllTargets divides radii by it to log them relative
        /// to the window.
        /// </summary>
        private int _smallerSideLength;
        private int _enemySpawnDelay;
        private int _spawnDelayAtStart;
        /// <summary>
        /// Set after the forced first spawn, so that path runs only once per load.
        /// </summary>
        private bool _firstSpawnSpawned;
        /// <summary>
        /// Window size from the latest update call; updateAllTargets uses it to normalize collider
        /// rectangles.
        /// </summary>
        private Size sizeTrack;

        public override string ShortName
        {
            get { return "EBG"; }
        }

        /// <summary>
        /// enemySpawner draws movement patterns from 0 up to this value minus one, i.e. 0, 1 or 2.
        /// </summary>
        const int MaxEnemyMovementPatterns = 3;
        

        public EnemyBoxingGame()
        {
            Name = Program.Resource.GetString("S_EnemyBoxingGame_Name", Program.Culture);
            Description = Program.Resource.GetString("S_EnemyBoxingGame_Description", Program.Culture);
        }

        /// <summary>
        /// Applies the XML options and resets the per-round values on every call; the randomizer,
        /// sprites and princess list are only built when loadComplete is true, so update and draw
        /// need at least one complete load first. Any exception leaves IsCompletelyLoaded false.
        /// </summary>
        public override void load(XElement options, bool loadComplete)
        {
            IsCompletelyLoaded = false;
            try
            {
                // The options object is created once and reused on later loads; fillOptions then
                // overwrites it from the XML.
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new EnemyBoxingAdvancedOptions();
                    (AdvancedOptions as EnemyBoxingAdvancedOptions).optionsReferDatabaseInformation();
                }

                (AdvancedOptions as EnemyBoxingAdvancedOptions).fillOptions((AdvancedOptions as EnemyBoxingAdvancedOptions), options);
                (AdvancedOptions as EnemyBoxingAdvancedOptions).optionsReferDatabaseInformation();

                // no full license? no change in sensitivity!
                if (!Program.License.IsFullLicense)
                {
                    UseIndividualSensitivity = false;

                    // disable controls for sensitivity
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                // tell game advanced options about changes on sensitivity
                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += SensitivityChanged;
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += UseIndividualSensitivityChanged;

                // set sensitivity to actual value
                UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                _gameTime = new GameTime();
                _gameEndTimer = new GameTime(0, 0, 0); // each game gets its own ending screen
                _gameTime.changeFormat(false, true, true);
                _firstSpawnSpawned = false;

                _playerRadius = 15;
                _maximumEnemies = (AdvancedOptions as EnemyBoxingAdvancedOptions).maxEnemies;
                // Option values are whole seconds, stored here as milliseconds; e.g. a
                // multiplicator of 3 gives a 3000 ms spawn interval.
                _enemySpawnDelay = 1000 * (AdvancedOptions as EnemyBoxingAdvancedOptions).spawnDelayMultiplicator;
                _spawnDelayAtStart = 1000 * (AdvancedOptions as EnemyBoxingAdvancedOptions).afterStartSpawnDelay;
                // Base speed applied to each spawn direction in enemySpawner; e.g. a multiplicator
                // of 5 gives 0.01, turning a direction of (0.3, 0.5) into (0.003, 0.005) window
                // fractions per 60 ms.
                _enemySpeed = 0.002f * (AdvancedOptions as EnemyBoxingAdvancedOptions).moveSpeedMultiplicator;
                // Three lives, matching the three princess sprites created below, so three hits
                // empty _princess.
                _princessLife = 3;
                _playerScore = 0;

                if (loadComplete)
                {
                    _randomizer = new Random();
                    // Sprites are resized to fixed reference sizes here and scaled again by
                    // _smallerSideScaling when drawn.
                    Bitmap temp = new Bitmap(Properties.Resources.ritter_gut, new Size(80, 100));
                    _player = new GameEntity(temp);
                    _player.Position = new PointF(0.0f, 0.0f);
                    _player.Direction = new PointF(0.01f, 0.01f);
                    _gameBG = new GameEntity(new Bitmap(Properties.Resources.schlossgarten_hintergrund, new Size(800, 640)));

                    for (int i = 1; i <= _princessLife; i++)
                    {
                        _princessRadius.AddFirst(i * 10);                      
                    }

                    // Cleared so a repeated complete load does not stack a second set of princess
                    // sprites.
                    if (_princess.Count!=0) _princess.Clear();

                    for (int i = 0; i < _princessLife; i++)
                    {
                        // Only cases 0 to 2 exist, so the loop relies on _princessLife being 3;
                        // the sprite added last (i = 2) is shown first.
                        switch (i)
                        {
                            case 0:_princess.AddLast(new GameEntity(new Bitmap(Properties.Resources.prinzessin_erschreckt, new Size(120, 180))));
                                break;
                            case 1: _princess.AddLast(new GameEntity(new Bitmap(Properties.Resources.prinzessin_unwohl, new Size(120, 180))));
                                break;
                            case 2: _princess.AddLast(new GameEntity(new Bitmap(Properties.Resources.prinzessin_gluecklich, new Size(120, 180))));
                                break;
                        }                                
                        // Normalized center of the princess; draw and enemyCollision place her
                        // sprite half its scaled size around this point, unlike enemies and the
                        // player, whose positions are top-left corners.
                        _princess.ElementAt(i).Position = new PointF(0.5f, 0.59f);
                        _princess.ElementAt(i).Direction = new PointF(0.0f, 0.0f);
                    }
                    // update assigns a stream and calls LoadAsync for hit sounds; SoundPlayer
                    // raises LoadCompleted when that load finishes.
                    soundPlayer.LoadCompleted += soundPlayer_LoadCompleted;
                    }
                }               
            catch
            {
                // Any load error is swallowed; callers only see IsCompletelyLoaded staying false.
                IsCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// Drops the player and all list contents; with _player null, _inputSource_NewData and
        /// updateAllTargets return early.
        /// </summary>
        public override void unload()
        {
            _player = null;
            _princess.Clear();
            _enemies.Clear();
            _princessRadius.Clear();
            _enemyRadius.Clear();
            _playerScore = 0;
        }

        public override void pause()
        {            
            GatherData = false;
        }

        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {

            if (_player == null)
                return;

            // Filtered input is stored directly as the normalized position; draw uses it as the
            // knight sprite's top-left corner and playerCollision as its hit center.
            _player.Position = new PointF(args.FilteredData.X, args.FilteredData.Y);
        }

        /// <summary>
        /// Advances one frame: once endingCondition holds it only runs the end timer, otherwise it
        /// recomputes scaling, spawns, moves and collides enemies, then removes enemies whose
        /// LifeTime has run out.
        /// </summary>
        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
            sizeTrack = size;
            if (endingCondition())
            {
                // Stops the game once the ending screen has been shown for more than 3000 ms;
                // sound is stopped on every frame of this phase.
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    stop();
                }
                else
                {
                    _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
                }
                soundPlayer.Stop();

                return;
            }
            else
            {
                _smallerSideLength = size.Width <= size.Height ? size.Width : size.Height;
                // Scaling is relative to a 640x480 reference; e.g. 800x600 gives 1.25 on both
                // axes.
                _scalingHeight = size.Height / 480f;
                _scalingWidth = size.Width / 640f;
                if (_scalingHeight < _scalingWidth)
                {
                    _smallerSideScaling = _scalingHeight;
                }
                else
                {
                    _smallerSideScaling = _scalingWidth;
                }
                _gameTime.changeTime(timeSinceLastCall.Milliseconds);
                //spawn enemies
                if (_enemies.Count < _maximumEnemies && _gameTime.MilliSeconds > _spawnDelayAtStart)
                {
                    // Regular spawns: enemySpawner only adds an enemy once _timeSaver passes
                    // _enemySpawnDelay, and only while the count is below _maximumEnemies.
                    enemySpawner(timeSinceLastCall, false);
                }
                if (_enemies.Count == 0 && _gameTime.MilliSeconds > _spawnDelayAtStart && !_firstSpawnSpawned)
                {
                    // Forced spawn so the first enemy appears right after the start delay instead
                    // of one spawn interval later; since it only checks for an empty list, it
                    // spawns one enemy even when the maximum is zero.
                    enemySpawner(timeSinceLastCall, true);
                    _firstSpawnSpawned = true;
                }
                //update all existing enemies, check collision
                foreach (EnemyEntity enemy in _enemies)
                {
                    // Moves the enemy by its pattern and, for enemies with lifeEnds set, counts
                    // down LifeTime.
                    enemy.Update(timeSinceLastCall);

                    // An enemy pushed up into the top bar (the bar ends at 0.18), or one that has
                    // passed the princess and left the field, has its remaining life time cut to zero.
                    if (enemy.Position.Y < 0.17f || enemy.Position.Y > 1.05f || enemy.Position.X < -0.2f || enemy.Position.X > 1.05f)
                    {
                        enemy.lifeEnds = true;
                        enemy.LifeTime = 0;
                    }
                    // Only an enemy fully inside the princess box counts; each hit takes one life
                    // and one princess sprite.
                    if (enemyCollision(enemy, size))
                    {
                        //---Sound, when princess is being hit
                        _princessLife -= 1;

                        if (PlaySounds)
                        {
                            soundPlayer.Stream = Properties.Resources.princessBeingHit;
                            soundPlayer.LoadAsync();
                        }
                        _princess.RemoveLast();
                        _princessRadius.RemoveLast();
                        if (_princess.Count == 0)
                        {
                            // No princess sprite left means _princessLife is 0, so the next update
                            // takes the ending branch; returning skips the player check and
                            // cleanup for this frame.
                            return;
                        }
                        // enemyCollision already removed the enemy from _enemies, and continuing a
                        // foreach over a modified LinkedList throws InvalidOperationException, so
                        // at most one princess hit is handled per frame.
                        break;
                    }
                }
                // At most one enemy is knocked per frame, since playerCollision returns on the
                // first contact.
                if (playerCollision(size))
                {
                    _playerScore += 1;
                    
                    //---play Sound, when player hit an enemy
                    if (PlaySounds)
                    {
                        soundPlayer.Stream = Properties.Resources.hitKnights;
                        soundPlayer.LoadAsync();
                    }

                    // EndingScore is refreshed only when the score changes.
                    EndingScore = _playerScore;
                }
                //remove every enemy, that has no life time left
                for (int i = 0; i < _enemies.Count; i++)
                {
                    EnemyEntity temp = _enemies.ElementAt(i);
                    if (temp.LifeTime <= 0)
                    {
                        _enemies.Remove(temp);
                    }
                }
            }            
        }

        /// <summary>
        /// Renders the state update left behind: positions are multiplied by the window size and
        /// sprites scaled by _smallerSideScaling; any drawing exception is swallowed so that frame
        /// is skipped.
        /// </summary>
        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
            try
            {
                if (!_isRunning)
                {
                    // Blank white frame while the game is not running.
                    graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                    return;
                }
                Graphics g = graphics;
                if (endingCondition())
                {
                    // Placement offsets use the image size times _smallerSideScaling around a
                    // point at 60% of the width and half the height.
                    Bitmap endingScreenPicture = endingScreen(gameWon(), size);
                    g.DrawImage(endingScreenPicture, new Point(size.Width * 6 / 10 - (int)(endingScreenPicture.Width * _smallerSideScaling) / 2,
                        size.Height / 2 - (int)(endingScreenPicture.Height * _smallerSideScaling) / 2));
                    return;
                }

                // The background fills the area below the status bar, which takes the top 18% of
                // the height; e.g. at 480 px the bar is 86 px tall.
                g.DrawImage(_gameBG.Sprite, new Rectangle(0, (int)(0.18f * size.Height), size.Width, (int)(0.82f * size.Height)));
                g.FillRectangle(Brushes.Gray, 0, 0, size.Width, (int)(0.18f * size.Height));
                using (Font f = new Font("Tahoma", size.Width / 35, FontStyle.Bold, GraphicsUnit.Pixel))
                    g.DrawString(Program.Resource.GetString("S_Games_Time", Program.Culture) + ": " + _gameTime.ToString(), f, Brushes.Black,
                        new PointF(size.Width * 0.42f, 0.06f * size.Height));
                g.DrawString(Program.Resource.GetString("S_Games_Points", Program.Culture) + ":" + _playerScore, new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel),
                    Brushes.Black,
                    new PointF(size.Width * 0.45f, 0));
                using (Font f = new Font("Tahoma", size.Width / 30, FontStyle.Bold, GraphicsUnit.Pixel))
                    g.DrawString(Program.Resource.GetString("S_EnemyBoxingGame_Life", Program.Culture) + ":" + _princessLife, f, Brushes.Black,
                        new PointF(size.Width * 0.65f, 0));
                // Only the last princess sprite, the current one, is drawn, centered on her
                // position.
                if (_princess.Count != 0)
                    using (Bitmap drawn = _princess.Last().Draw()) g.DrawImage(drawn,
                        (int)(_princess.Last().Position.X * size.Width) - (int)(_princess.Last().Sprite.Size.Width * _smallerSideScaling / 2.0f),
                        (int)(_princess.Last().Position.Y * size.Height) - (int)(_princess.Last().Sprite.Size.Height * _smallerSideScaling / 2.0f),
                        (int)(_princess.Last().Sprite.Width * _smallerSideScaling), (int)(_princess.Last().Sprite.Height * _smallerSideScaling));
                // Enemies and the player are drawn with their position as the top-left corner;
                // e.g. an 80x100 sprite at scaling 1.5 is drawn at 120x150 px.
                foreach (var enemy in _enemies)
                    using (Bitmap drawn = enemy.Draw()) g.DrawImage(drawn, (int)(enemy.Position.X * size.Width), (int)(enemy.Position.Y * size.Height),
                        (int)(enemy.Sprite.Width * _smallerSideScaling), (int)(enemy.Sprite.Height * _smallerSideScaling));
                using (Bitmap drawn = _player.Draw()) g.DrawImage(drawn, (int)(_player.Position.X * size.Width), (int)(_player.Position.Y * size.Height),
                    (int)(_player.Sprite.Width * _smallerSideScaling), (int)(_player.Sprite.Height * _smallerSideScaling));
                // Thick line on the bar edge at 0.18, the same height top-side enemies spawn at.
                g.DrawLine(new Pen(Color.Black, 10), new Point(0, (int)(0.18f * size.Height)), new Point(size.Width, (int)(0.18f * size.Height)));

            }
            catch
            {                
            }
        }

        /// <summary>
        /// Enemy sprite with a movement pattern and a countdown: once lifeEnds is set, Update
        /// subtracts elapsed milliseconds from LifeTime, and the game's update removes the enemy
        /// when it reaches 0.
        /// </summary>
        public class EnemyEntity : GameEntity
        {
            /// <summary>
            /// 2000 ms of flight left after lifeEnds is set, e.g. after being knocked away by the
            /// player.
            /// </summary>
            private int lifeTime = 2000;
            public float moveSpeed = 1.0f;
            public int myID;
            public int radius;
            public int movementPattern;
            public bool lifeEnds;
            /// <summary>
            /// Shared source for myID; updateAllTargets resets it to 0 at time step 0, so enemies
            /// created afterwards number from 0 again.
            /// </summary>
            static public int counter;
            /// <summary>
            /// Milliseconds within the current pattern cycle (patterns 1 to 3); separate from the
            /// game's own _timeSaver.
            /// </summary>
            private int timeSaver;
            private Random enemyRandomizer;
            private PointF newPos;
            private bool movementRandomX;

            /// <summary>
            /// Leaves movementPattern at 0; enemySpawner sets the pattern right after construction.
            /// </summary>
            public EnemyEntity(GameEntity givenEnemy, int givenRadius)
            {
                clone(givenEnemy);
                radius = givenRadius;
                enemyRandomizer = new Random();
                myID = counter;
                counter++;
            }
            public EnemyEntity(GameEntity givenEnemy, int givenRadius, int givenMovementPattern)
            {
                clone(givenEnemy);
                radius = givenRadius;
                movementPattern = givenMovementPattern;
                enemyRandomizer = new Random();
                myID = counter;
                counter++;
            }

            /// <summary>
            /// Copies the template entity's display properties, position and direction onto this
            /// enemy.
            /// </summary>
            private void clone(GameEntity entity)
            {
                Alpha = entity.Alpha;
                ClipRectangle = entity.ClipRectangle;
                Direction = entity.Direction;
                Position = entity.Position;
                Rotation = entity.Rotation;
                Size = entity.Size;
                Sprite = entity.Sprite;
            }

            /// <summary>
            /// Moves by Direction times elapsed ms / 60, so a direction component is the distance
            /// per 60 ms; e.g. 30 ms with Direction (0.004, 0.006) moves (0.002, 0.003). Returns 2
            /// above 66 ms, 1 above 50 ms and 0 otherwise.
            /// </summary>
            public override int Update(TimeSpan timeElapsed)
            {               

                float factor = (timeElapsed.Milliseconds) / 60.0f;
                float moveX = Direction.X * factor;
                float moveY = Direction.Y * factor;
                
                if (lifeEnds)
                {
                    lifeTime -= timeElapsed.Milliseconds;
                }

                switch (movementPattern)
                {
                    // Pattern 0: straight line along Direction.
                    case 0:
                        newPos.X = Position.X + moveX;
                        newPos.Y = Position.Y + moveY;
                        Position = newPos;
                        break;
                    case 1:
                        // Pattern 1 alternates axes: up to 1000 ms into the cycle it moves along Y
                        // only, after that along X only; above 2000 the cycle wraps, e.g. 2010
                        // becomes 10, still moving on X this frame and on Y from the next.
                        timeSaver += timeElapsed.Milliseconds;
                        if (timeSaver > 1000)
                        {
                            if (timeSaver > 2000)
                            {
                                timeSaver -= 2000;
                            }
                            newPos.X = Position.X + moveX;
                            newPos.Y = Position.Y;
                        }
                        else
                        {
                            newPos.Y = Position.Y + moveY;
                            newPos.X = Position.X;
                        }
                        Position = newPos;
                        break;
                    case 2:
                        // Pattern 2 tosses a coin every 100 ms to move along X only or along Y
                        // only, giving a random staircase path along Direction.
                        timeSaver += timeElapsed.Milliseconds;
                        if (timeSaver > 100)
                        {
                            timeSaver -= 100;
                            if (enemyRandomizer.Next(2) == 1)
                            {
                                movementRandomX = true;
                            }
                            else
                            {
                                movementRandomX = false;
                            }
                        }
                        if (movementRandomX)
                        {
                            newPos.X = Position.X + moveX;
                            newPos.Y = Position.Y;
                        }
                        else
                        {
                            newPos.Y = Position.Y + moveY;
                            newPos.X = Position.X;
                        }
                        Position = newPos;
                        break;     
                    case 3:
                        // Pattern 3 shifts the position by 0.5, takes it as a Polar2, sets the
                        // radius to exp(-0.001 * timeSaver) and shifts back; timeSaver grows by a
                        // tenth of the elapsed ms, so after 10000 ms it is about 1000 and the
                        // radius about 0.37.
                        timeSaver +=timeElapsed.Milliseconds/10;
                        Polar2 polar= new Polar2(Position.X+0.5f, Position.Y+0.5f, false);
                        polar.setRadius(Convert.ToSingle(Math.Exp(-0.001 * timeSaver)));
                        PointF cartesian = polar.toCartesian();
                        Position = new PointF(cartesian.X-0.5f,cartesian.Y-0.5f);
                        break;
                }                             

                if (timeElapsed.Milliseconds > 66)
                {
                    return 2;
                }
                if (timeElapsed.Milliseconds > 50)
                {
                    return 1;
                }
                return 0;
            }

            public int LifeTime
            {
                get { return lifeTime; }
                set { lifeTime = value; }
            }


        }

        /// <summary>
        /// Tests one enemy against the current princess in pixels. The enemy box is the middle half
        /// of its scaled sprite, inset a quarter from its top-left position, and the princess box
        /// is her full scaled sprite centered on her position; only full containment counts. E.g.
        /// at 640x480 the princess box spans x 260 to 380 and y 193 to 373, and an 80x100 enemy at
        /// (0.45, 0.5) gives box (308, 265, 40, 50), which lies inside.
        /// </summary>
        bool enemyCollision(EnemyEntity enemy, Size size)
        {
            try
            {
                Rectangle collisionBox = new Rectangle((int)(enemy.Position.X * size.Width + enemy.Sprite.Size.Width * _smallerSideScaling / 4.0f),
                    (int)(enemy.Position.Y * size.Height + enemy.Sprite.Size.Height * _smallerSideScaling / 4.0f),
                    (int)(enemy.Sprite.Size.Width * _smallerSideScaling * 0.5f),
                    (int)(enemy.Sprite.Size.Height * _smallerSideScaling * 0.5f));
                Rectangle princessBox = new Rectangle((int)(_princess.Last().Position.X * size.Width - _princess.Last().Sprite.Size.Width * _smallerSideScaling / 2.0f),
                    (int)(_princess.Last().Position.Y * size.Height - _princess.Last().Sprite.Size.Height * _smallerSideScaling / 2.0f),
                    (int)(_princess.Last().Sprite.Size.Width * _smallerSideScaling),
                    (int)(_princess.Last().Sprite.Size.Height * _smallerSideScaling));
                // updateAllTargets later builds the same rectangles from _Sprite_Size_Width and
                // _Sprite_Size_Height of these entities.
                enemy.SaveSpriteValues();
                _princess.Last().SaveSpriteValues();
                if (princessBox.Contains(collisionBox) == true)
                {
                    // The hit enemy is removed here, not in update's cleanup loop.
                    _enemies.Remove(enemy);
                    return true;
                }
                return false;
            }
            catch
            {
                // Returns false on any exception, e.g. Last() on an empty _princess.
                return false;
            }
        }

        /// <summary>
        /// Checks the knight against each enemy still in play, using the pixel distance between the
        /// two position points, which are the top-left corners of the drawn sprites. The hit
        /// distance is (_playerRadius + enemy.radius) * _smallerSideScaling, e.g. (15 + 40) * 1.5 =
        /// 82.5 px at 1280x720.
        /// </summary>
        bool playerCollision(Size size)
        {
            Vector2 _playerVector = new Vector2(new PointF(_player.Position.X * size.Width, _player.Position.Y * size.Height));
            foreach (var enemy in _enemies)
            {
                Vector2 _enemyVector = new Vector2(new PointF(enemy.Position.X * size.Width, enemy.Position.Y * size.Height));
                // Enemies already knocked away (lifeEnds) are skipped so each scores only once.
                if (enemy.lifeEnds == false && _enemyVector.distance(_playerVector) < (_playerRadius + enemy.radius) * _smallerSideScaling)
                {
                    // Pattern 0 makes the knocked enemy fly in a straight line.
                    enemy.movementPattern = 0;
                    // The knock direction comes from the player's previous-frame position relative
                    // to the window center, divided by 10, and is not multiplied by _enemySpeed;
                    // e.g. a previous position of (0.8, 0.3) of the window gives (0.03, -0.02).
                    enemy.Direction = new PointF((_oldPlayerPosition.toPoint().X / size.Width - 0.5f) / 10.0f, (_oldPlayerPosition.toPoint().Y / size.Height - 0.5f) / 10.0f);
                    _oldPlayerPosition = _playerVector;
                    enemy.lifeEnds = true;
                    return true;
                }
            }
            // _oldPlayerPosition is updated on both exits, so the next call uses this frame's
            // position.
            _oldPlayerPosition = _playerVector;
            return false;
        }

        /// <summary>
        /// Adds one enemy when _timeSaver exceeds _enemySpawnDelay or when forceSpawn is set, using
        /// _randomizer from a complete load. A random side fixes the start point, the pattern is
        /// drawn from 0 to 2, and the direction has a fixed 0.5 component across the field plus a
        /// sideways part, then is scaled by _enemySpeed. E.g. with a 2000 ms delay and 50 ms
        /// frames, the 41st call reaches 2050, spawns, and keeps 50.
        /// </summary>
        void enemySpawner(TimeSpan timeSinceLastUpdateCall, bool forceSpawn)
        {

            _timeSaver += timeSinceLastUpdateCall.Milliseconds;
            if ((_timeSaver > _enemySpawnDelay) | forceSpawn)
            {
                // The delay is only subtracted when it was actually exceeded, so a forced spawn
                // does not push _timeSaver below zero.
                if (_timeSaver > _enemySpawnDelay) _timeSaver -= _enemySpawnDelay;
                                         
                // Next(4) yields 0 to 3: top, right, bottom and left side.
                int switchTemp = _randomizer.Next(4);                
                switch (switchTemp)
                {
                    case 0: _enemyRadius.AddLast(EnemyRadiusValue);
                        Bitmap _temp0 = new Bitmap(Properties.Resources.ritter_boese);
                        Bitmap temp = new Bitmap(_temp0, new Size(80, 100));
                        _enemies.AddLast(new EnemyEntity(new GameEntity(temp), _enemyRadius.ElementAt(_enemyRadius.Count - 1)));
                        // Top spawn at a random x from 0.00 to 0.99 on the bar edge; e.g. x 0.3
                        // gives direction (0.3, 0.5), x 0.8 gives (-0.3, 0.5), and exactly 0.5
                        // goes straight down.
                        PointF newEnemy0 = new PointF(_randomizer.Next(100) / 100.0f, 0.18f);
                        _enemies.ElementAt(_enemies.Count - 1).Position = newEnemy0;
                        _enemies.Last().movementPattern = _randomizer.Next(MaxEnemyMovementPatterns);
                        if (newEnemy0.X <= 0.5f)
                        {
                            if (newEnemy0.X == 0.5f)
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(0.0f, 0.5f);    
                            }
                            else
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(newEnemy0.X, 0.5f);    
                            }
                        }
                        else
                        {
                            PointF _tempPoint0 = new PointF((newEnemy0.X - 0.5f) * (-1.0f), 0.5f);
                            _enemies.ElementAt(_enemies.Count - 1).Direction = _tempPoint0;
                        }
                        break;
                    case 1: _enemyRadius.AddLast(EnemyRadiusValue);
                        Bitmap _temp1 = new Bitmap(Properties.Resources.ritter_boese);
                        Bitmap temp1 = new Bitmap(_temp1, new Size(80, 100));
                        _enemies.AddLast(new EnemyEntity(new GameEntity(temp1), _enemyRadius.ElementAt(_enemyRadius.Count - 1)));
                        int randomY1;
                        // Redraws until y is at least 0.18, so side spawns start below the status
                        // bar.
                        do
                        {
                            randomY1 = _randomizer.Next(100);
                        } while (randomY1 < 18);//spawn enemy under UI
                        // Right-edge spawn moving left; e.g. y 0.3 gives (-0.5, 0.3) and y 0.7
                        // gives (-0.5, -0.2).
                        PointF newEnemy1 = new PointF(1.0f, randomY1 / 100.0f);
                        _enemies.ElementAt(_enemies.Count - 1).Position = newEnemy1;
                        _enemies.Last().movementPattern = _randomizer.Next(MaxEnemyMovementPatterns);
                        if (newEnemy1.Y <= 0.5f)
                        {
                            if (newEnemy1.Y == 0.5f)
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(-0.5f, 0.0f);
                            }
                            else
                            {
                                PointF _tempPoint1 = new PointF(-0.5f, newEnemy1.Y);
                                _enemies.ElementAt(_enemies.Count - 1).Direction = _tempPoint1;
                            }
                        }
                        else
                        {                            
                            PointF _tempPoint1 = new PointF(-0.5f, (newEnemy1.Y - 0.5f) * (-1.0f));
                            _enemies.ElementAt(_enemies.Count - 1).Direction = _tempPoint1;
                        }
                        break;
                    case 2: _enemyRadius.AddLast(EnemyRadiusValue);
                        Bitmap _temp2 = new Bitmap(Properties.Resources.ritter_boese);
                        Bitmap temp2 = new Bitmap(_temp2, new Size(80, 100));
                        _enemies.AddLast(new EnemyEntity(new GameEntity(temp2), _enemyRadius.ElementAt(_enemyRadius.Count - 1)));
                        // Bottom spawn at y 1.0 moving up, with the same sideways rule as the top
                        // side.
                        PointF newEnemy2 = new PointF(_randomizer.Next(100) / 100.0f, 1.0f);
                        _enemies.ElementAt(_enemies.Count - 1).Position = newEnemy2;
                        _enemies.Last().movementPattern = _randomizer.Next(MaxEnemyMovementPatterns);
                        if (newEnemy2.X <= 0.5f)
                        {
                            if (newEnemy2.X == 0.5f)
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(0.0f, -0.5f);
                            }
                            else
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(newEnemy2.X, -0.5f);
                            }                            
                        }
                        else
                        {
                            PointF _tempPoint2 = new PointF((newEnemy2.X - 0.5f) * (-1.0f), -0.5f);
                            _enemies.ElementAt(_enemies.Count - 1).Direction = _tempPoint2;
                        }
                        break;
                    case 3: _enemyRadius.AddLast(EnemyRadiusValue);
                        Bitmap _temp3 = new Bitmap(Properties.Resources.ritter_boese);
                        Bitmap temp3 = new Bitmap(_temp3, new Size(80, 100));
                        _enemies.AddLast(new EnemyEntity(new GameEntity(temp3), _enemyRadius.ElementAt(_enemyRadius.Count - 1)));
                        int randomY3;
                        do
                        {
                            randomY3 = _randomizer.Next(100);
                        } while (randomY3 < 18);//spawn enemy under UI
                        // Left-edge spawn moving right, mirroring the right side; e.g. y 0.7 gives
                        // (0.5, -0.2).
                        PointF newEnemy3 = new PointF(0.0f, randomY3 / 100.0f);
                        _enemies.ElementAt(_enemies.Count - 1).Position = newEnemy3;
                        _enemies.Last().movementPattern = _randomizer.Next(MaxEnemyMovementPatterns);
                        if (newEnemy3.Y <= 0.5f)
                        {
                            if (newEnemy3.Y == 0.5f)
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(0.5f, 0.0f);
                            }
                            else
                            {
                                _enemies.ElementAt(_enemies.Count - 1).Direction = new PointF(0.5f, newEnemy3.Y);
                            }  
                        }
                        else
                        {
                            PointF _tempPoint3 = new PointF(0.5f, (newEnemy3.Y - 0.5f) * (-1.0f));
                            _enemies.ElementAt(_enemies.Count - 1).Direction = _tempPoint3;
                        }
                        break;
                }
                // Scales whichever direction was chosen by _enemySpeed; e.g. 0.01 turns (-0.5,
                // 0.3) into (-0.005, 0.003).
                _enemies.Last().Direction = new PointF(_enemies.Last().Direction.X * _enemySpeed, _enemies.Last().Direction.Y * _enemySpeed);                
            }
        }
        /// <summary>
        /// Decides the result shown on the ending screen. No lives left is a loss. With both limits
        /// active, the player wins only by reaching FinalScore before FinalTime. With only a time
        /// limit, surviving until FinalTime wins; with only a score limit, reaching FinalScore
        /// wins. With neither, the round can only end by losing all lives.
        /// </summary>
        bool gameWon()
        {
            if (_princessLife == 0)
                return false;
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return false;
                }
                if (FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                return false;
            }
            if (PointsActivated)
            {
                if (FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same cases as gameWon, but only asks whether the round is over: lives at 0, or an active
        /// time or score limit reached; with both limits, either one ends it.
        /// </summary>
        bool endingCondition()
        {
            if (_princessLife == 0)
                return true;
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                if (FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds)
                {
                    return true;
                }
                return false;
            }
            if (PointsActivated)
            {
                if (FinalScore <= _playerScore)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Logs one set of game data per time step through _allActors: the player's position and
        /// radius, the princess collider and, for each enemy, its position, radius and collider,
        /// all as fractions of the window. Radii are divided by the shorter side, e.g. 15 / 480 =
        /// 0.03125 for the player and 40 / 480 ≈ 0.083 for enemies. The rectangles are
        /// enemyCollision's pixel boxes divided by sizeTrack.
        /// </summary>
        public override void updateAllTargets(int timeStep)
        {
            // Once an error has aborted collection, later calls return at once.
            if (_allActors._abortDataCollection)
                return;

            try
            {
                base.updateAllTargets(timeStep);
                // Nothing to log before a complete load, after unload or once all princess sprites
                // are gone.
                if (_player == null || _princess == null || _princess.Count == 0)
                {
                    return;
                }

                if (timeStep == 0)
                {
                    // Enemies created from here on get IDs starting again at 0 for the new
                    // recording.
                    EnemyEntity.counter = 0;
                }

                float playerRelativeRadius = (float)_playerRadius / _smallerSideLength;
                _allActors.addInfo(timeStep, "Player", new string[] { "P-X", "P-Y", "P-Radius" }, new string[] { _player.Position.X + "", _player.Position.Y + "", playerRelativeRadius + "" });

                RectangleF princessCollider = new RectangleF(
                    (_princess.Last().Position.X * sizeTrack.Width - _princess.Last()._Sprite_Size_Width * _smallerSideScaling / 2.0f) / sizeTrack.Width,
                    (_princess.Last().Position.Y * sizeTrack.Height - _princess.Last()._Sprite_Size_Height * _smallerSideScaling / 2.0f) / sizeTrack.Height,
                    (_princess.Last()._Sprite_Size_Width * _smallerSideScaling) / sizeTrack.Width,
                    (_princess.Last()._Sprite_Size_Height * _smallerSideScaling) / sizeTrack.Height);

                _allActors.addInfo(timeStep, "Princes", new string[] { "PrincesRectangle-X", "PrincesRectangle-Y", "PrincesRectangle-W", "PrincesRectangle-H" }, new string[] { princessCollider.X + "", princessCollider.Y + "", princessCollider.Width + "", princessCollider.Height + "" });

                float enemyRelativeRadius = (float)EnemyRadiusValue / _smallerSideLength;

                foreach (EnemyEntity enemy in _enemies)
                {
                    RectangleF enemyCollider = new RectangleF(
                        (enemy.Position.X * sizeTrack.Width + enemy._Sprite_Size_Width * _smallerSideScaling / 4.0f) / sizeTrack.Width,
                        (enemy.Position.Y * sizeTrack.Height + enemy._Sprite_Size_Height * _smallerSideScaling / 4.0f) / sizeTrack.Height,
                        (enemy._Sprite_Size_Width * _smallerSideScaling * 0.5f) / sizeTrack.Width,
                        (enemy._Sprite_Size_Height * _smallerSideScaling * 0.5f) / sizeTrack.Height);                    

                    // Keys carry myID so each enemy gets its own columns; the key strings are used
                    // as written.
                    _allActors.addInfo(timeStep, "Enemy" + enemy.myID,
                        new string[] { "Enemy" + enemy.myID + "-X", "Enemy"+enemy.myID+"-Y", "Enemy"+enemy.myID+"-Radius",
                        "Enemy"+enemy.myID+"Ractangle-X","Enemy"+enemy.myID+"Ractangle-Y","Enemy"+enemy.myID+"Ractangle-W","Enemy"+enemy.myID+"Ractangle-H" },
                        new string[] { enemy.Position.X + "", enemy.Position.Y + "", enemyRelativeRadius + "",enemyCollider.X+"",enemyCollider.Y+"",enemyCollider.Width+"",enemyCollider.Height+"" });
                }
            }
            catch (Exception ex)
            {
                // Setting the abort flag first makes later calls return before reaching this
                // handler again, so the message box appears once per failure.
                _allActors._abortDataCollection = true;
                Trace.WriteLine(string.Format("{0}: Proble while collecting GameData: " + ex.ToString(), DateTime.Now));
                System.Windows.Forms.MessageBox.Show("Problem while collecting GameData: " + ex.ToString());
            }
        }

        /// <summary>
        /// Weighted sum of three settings: each present key is unboxed as int, missing keys
        /// contribute 0, and each value is multiplied by a comparison parameter. If
        /// getComparisonParameter returns the given defaults, maxEnemies 5, EnemySpeed 3 and
        /// EnemySpawnDelay 2 give -35.05 + 10.75 + 8.88 ≈ -15.41, so more enemies lower the result.
        /// </summary>
        public override double calcDifficultyFactor(Dictionary<string, object> properties)
        {
            float maxEnemies = 0.0f;
            float EnemySpeed = 0.0f;
            float EnemySpawnDelay = 0.0f;

            if (properties.ContainsKey("maxEnemies"))
            {
                // The (int) cast unboxes, so the stored value must be a boxed int.
                maxEnemies = ((int)properties["maxEnemies"]);
            }
            if (properties.ContainsKey("EnemySpeed"))
            {
                EnemySpeed = (int)properties["EnemySpeed"];
            }
            if (properties.ContainsKey("EnemySpawnDelay"))
            {
                EnemySpawnDelay = ((int)properties["EnemySpawnDelay"]);
            }
            
            maxEnemies *= getComparisonParameter("EBG_maxEnemies", -7.0091243f);
            EnemySpeed *= getComparisonParameter("EBG_EnemySpeed", 3.5849786f);
            EnemySpawnDelay *= getComparisonParameter("EBG_EnemySpawnDelay", 4.440827f);
                        

            return maxEnemies + EnemySpeed + EnemySpawnDelay ;
        }

    }
}
