/*
 * Plays the training module's games headlessly and checks their scoring, goals, stopping and
 * option presets. Each test takes a game from the module's list and sets options on its panel,
 * which are saved as XML and loaded back before start. It then drives the game by passing raw
 * board samples straight into the board manager's data-received handler and calling update with
 * fixed frame times. The constructor centres the board origin and clears both mirror flags so
 * positions given to hold reach the game unshifted; Dispose restores only the origin. Private game
 * fields are read by reflection to aim at live targets and check counters.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NormeZo.Games;
using NormeZo.MbpDevice;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The training module's games as the module lists them, configured on their options panel,
    /// fed at the board's data entry and updated as the draw panel does.
    /// </summary>
    [Collection("Program")]
    public class TrainingGameTests : IDisposable
    {
        /// <summary>
        /// The main window's single board manager, shared by every test in the "Program"
        /// collection, so settings changed here must be put back.
        /// </summary>
        private readonly MbpDeviceManager _board = Program.MainWnd.BalanceBoard;
        /// <summary>
        /// The origin as found at construction, put back by Dispose.
        /// </summary>
        private readonly PointF _origin;

        public TrainingGameTests()
        {
            _origin = _board.Origin;
            // The middle device value on both axes, with mirroring off on both, gives every test
            // the same mapping from game positions to board samples.
            _board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
            _board._mirrorX = false;
            _board._mirrorY = false;
        }

        public void Dispose()
        {
            _board.Origin = _origin;
        }

        /// <summary>
        /// Asks the module for a new game list on every call; OfType also matches subclasses of T,
        /// and First throws if no game of that type is listed.
        /// </summary>
        private static T game<T>() where T : BBGame =>
            ProgramFixture.Ui(() => Program.MainWnd.TrainingsModule.createAndGetGameList().OfType<T>().First());

        /// <summary>Options set on the game's panel, then saved and loaded as the module's Start does.</summary>
        private static void configureAndStart(BBGame game, Action<UserControl> configure)
        {
            // The steps must stay in this order: the first load, with null options and false, sets
            // up AdvancedOptions before any control on it is touched.
            ProgramFixture.Ui(() =>
            {
                game.load(null, false);
                // Sound is switched off before the test's own settings are applied, so a test
                // could still turn it back on.
                control<CheckBox>(game.AdvancedOptions, "soundCheck").Checked = false;
                configure(game.AdvancedOptions);
                // The panel's state goes through saveOptions under the game's short name and a
                // second load with true, so the game runs on the reloaded options rather than the
                // live controls.
                XElement options = ((GameMetaAdvancedOptions)game.AdvancedOptions).saveOptions(game.ShortName);
                game.load(options, true);
                game.start();
            });
        }

        /// <summary>
        /// Find searches nested controls too; indexing [0] throws when no control has that name,
        /// and the cast throws when it is of another type.
        /// </summary>
        private static T control<T>(UserControl panel, string name) where T : Control => (T)panel.Controls.Find(name, true)[0];

        /// <summary>A normalised game position held on the board: fed until the filter has settled.</summary>
        private void hold(BBGame game, PointF position)
        {
            // DeNormalizePoint turns the 0..1 game position into raw board values, and the ushort
            // casts drop any fraction.
            PointF raw = game.DeNormalizePoint(position);
            // Thirty identical samples go straight into the board manager's data-received handler,
            // as if the device had sent them.
            for (int i = 0; i < 30; i++)
                _board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs((ushort)raw.X, (ushort)raw.Y));
        }

        [Fact]
        public void SectorsScoresWhenTheActiveSectorIsHeldAndEndsAtItsPointGoal()
        {
            SectorsGame sectors = game<SectorsGame>();
            bool stopped = false;
            // Set by the stopped event, so the test can tell the game reaching its goal apart from
            // the game stopping.
            sectors.stopped += (s, e) => stopped = true;
            configureAndStart(sectors, panel =>
            {
                control<CheckBox>(panel, "TimeCheckBox").Checked = false;
                control<CheckBox>(panel, "PointCheckBox").Checked = true;
                // With the time goal off and a goal of one point, the first scored sector ends the
                // game; the 300 set next is how long a target must be held.
                control<Control>(panel, "PointEdit").Text = "1";
                ((SectorsAdvancedOptions)panel).TargetTimeCollided = 300;
            });
            try
            {
                Size size = new Size(640, 640);
                // The centre circle (a target after a jump to the centre), then the centres of the
                // 3 rings x 8 sectors, clockwise on the screen from the right.
                for (int ring = -1; ring < 3 && sectors.EndingScore == 0; ring++)
                    for (int k = 0; k < 8 && sectors.EndingScore == 0; k++)
                    {
                        // Ring -1 gives radius 0, the centre circle; rings 0, 1 and 2 give 0.15,
                        // 0.25 and 0.35, and phi steps by a quarter pi from pi/8. For ring 1, k 2:
                        // r 0.25, phi about 1.963, so the point is about (0.404, 0.731).
                        double r = ring < 0 ? 0 : 0.15 + 0.1 * ring, phi = (k + 0.5) * Math.PI / 4;
                        hold(sectors, new PointF((float)(0.5 + r * Math.Cos(phi)), (float)(0.5 + r * Math.Sin(phi))));
                        // Five 100 ms frames hold each point for 500 ms, longer than the 300 set
                        // as the collision time.
                        ProgramFixture.Ui(() => { for (int f = 0; f < 5; f++) sectors.update(size, TimeSpan.FromMilliseconds(100)); });
                    }
                // Reaching the goal sets the score while the game keeps running for its ending
                // screen, so stopped must still be false.
                Assert.Equal(1, sectors.EndingScore);
                Assert.False(stopped);

                // The ending screen stays about 3 s, then the game stops itself with its score.
                ProgramFixture.Ui(() => { for (int f = 0; f < 40; f++) sectors.update(size, TimeSpan.FromMilliseconds(100)); });
                // Forty 100 ms frames give 4 s, past the ending screen.
                Assert.True(stopped);
                Assert.Equal(1, sectors.EndingScore);
            }
            finally
            {
                // Stopped in finally so that a failed assertion does not leave a running game for
                // the next test.
                ProgramFixture.Ui(sectors.stop);
            }
        }

        [Fact]
        public void PongPaddleHeldAtTheBallReturnsEveryBall()
        {
            PongGame pong = game<PongGame>();
            configureAndStart(pong, panel => { });
            try
            {
                Size size = new Size(640, 480);
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // The live ball entity: its Position and Direction change with each update, so
                // they are read afresh every frame.
                var ball = (GameEntity)typeof(PongGame).GetField("_ball", flags).GetValue(pong);
                // A local function reads the enemy's score through reflection on each call, so it
                // reports the current value rather than the value at start.
                int enemy() => (int)typeof(PongGame).GetField("_enemyScore", flags).GetValue(pong);
                int returns = 0;
                for (int frame = 0; frame < 1200; frame++)
                {
                    // Direction X read before the frame; a change from negative to positive across
                    // the update counts as one return.
                    float towardsPlayer = ball.Direction.X;
                    // The board follows the ball's height (the game stretches board Y by 1.1).
                    hold(pong, new PointF(0.5f, ball.Position.Y / 1.1f));
                    // 1200 frames of 50 ms are 60 s of play without a single point to the enemy.
                    ProgramFixture.Ui(() => pong.update(size, TimeSpan.FromMilliseconds(50)));
                    if (towardsPlayer < 0 && ball.Direction.X > 0) returns++;
                }
                Assert.Equal(0, enemy());
                Assert.True(returns > 1);
            }
            finally
            {
                ProgramFixture.Ui(pong.stop);
            }
        }

        [Fact]
        public void StartIsRefusedWithoutABoard()
        {
            TrainingsModule module = Program.MainWnd.TrainingsModule;
            // Single throws unless exactly one Button named _buttonStart exists in the module.
            Button start = ProgramFixture.Ui(() => module.Controls.Find("_buttonStart", true).OfType<Button>().Single());
            // Every access to Notices here is made under a lock on the list itself.
            lock (ProgramFixture.Notices) ProgramFixture.Notices.Clear();

            // Shown, clicked and hidden within one ProgramFixture.Ui call, so the click happens
            // while the module is visible.
            ProgramFixture.Ui(() => { module.Show(); start.PerformClick(); module.Hide(); });

            // The refusal text is looked up in the program's resources with its culture, so the
            // check does not depend on the display language.
            string refusal = Program.Resource.GetString("S_TrainingsModule_NoDeviceNoGame", Program.Culture);
            lock (ProgramFixture.Notices) Assert.Contains(ProgramFixture.Notices, n => n.Contains(refusal));
            // Stop staying disabled shows that no game was started.
            Assert.False(ProgramFixture.Ui(() => module.Controls.Find("_buttonStop", true).Single().Enabled));
        }

        private static T field<T>(object o, string name)
        {
            // Walks from the runtime type up through base types, because GetField with NonPublic
            // on a derived type does not return private fields declared in its base classes.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                // The most derived declaration wins if two types declare the same name; the cast
                // throws if the field holds another type.
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        private static void pointGoal(UserControl panel, int points)
        {
            // Points only: the time goal off, the point goal on, and the count written as the edit
            // control's text.
            control<CheckBox>(panel, "TimeCheckBox").Checked = false;
            control<CheckBox>(panel, "PointCheckBox").Checked = true;
            control<Control>(panel, "PointEdit").Text = points.ToString();
        }

        /// <summary>
        /// Frames of the draw panel's loop, each after the board is held where steer says (if anywhere),
        /// until the game stops itself (its goal, then the ending screen of about 3 s).
        /// </summary>
        private bool playsUntilItStops(BBGame game, Size size, int frameMs, int maxFrames, Func<PointF?> steer)
        {
            bool stopped = false;
            // Kept in a variable so the same delegate can be removed at the end; a lambda written
            // again would not match it.
            BBGame.GameStoppedEventHandler handler = (s, e) => stopped = true;
            game.stopped += handler;
            // Returns false when maxFrames pass before the game stops itself.
            for (int f = 0; f < maxFrames && !stopped; f++)
            {
                // A null from steer means no samples this frame, so the board keeps whatever was
                // fed last.
                PointF? at = ProgramFixture.Ui(steer);
                if (at.HasValue) hold(game, at.Value);
                ProgramFixture.Ui(() => game.update(size, TimeSpan.FromMilliseconds(frameMs)));
            }
            // Unsubscribed so that a later stop of the same game does not touch this call's flag.
            game.stopped -= handler;
            return stopped;
        }

        [Fact]
        public void TheGameListHoldsTheGamesInTheirOrder()
        {
            // SaveTheSweets appears twice: the list holds two instances, told apart by the
            // ShortName check below.
            Type[] order = { typeof(SectorsGame), typeof(GoToGame), typeof(CatchPositionsGame), typeof(RaindropsGame), typeof(PongGame),
                typeof(EnemyBoxingGame), typeof(CarRacingGame), typeof(SkiGame), typeof(PipeCleanerGame), typeof(PipeCleanerXGame),
                typeof(StreetPolicePlusGame), typeof(StreetPoliceGame), typeof(SaveTheSweets), typeof(SaveTheSweets), typeof(TcpIpGameTest), typeof(ZukorInteractive) };
            TrainingsModule module = Program.MainWnd.TrainingsModule;
            var games = ProgramFixture.Ui(() => module.createAndGetGameList());
            // Compared by exact runtime type and position, so a reordered or missing game fails.
            Assert.Equal(order, games.Select(g => g.GetType()));
            Assert.Equal(new[] { "StS_Run", "StS_Puzzle" }, games.OfType<SaveTheSweets>().Select(g => g.ShortName));
            // The module's list, filled when it is first shown.
            var listed = ProgramFixture.Ui(() =>
            {
                // The combo box is filled when the module is first shown, so it is shown before
                // its items are read and hidden again afterwards.
                module.Show();
                var items = module.Controls.Find("_comboBoxGame", true).OfType<ComboBox>().Single().Items.Cast<BBGame>().ToList();
                module.Hide();
                return items;
            });
            // Element by element, the combo box must hold the same games in the same order as the
            // list returned above.
            Assert.Equal(games, listed);
        }

        [Fact]
        public void GoToScoresATargetHeldForItsTimeAndEndsAtItsPointGoal()
        {
            GoToGame goTo = game<GoToGame>();
            // A goal of two points and 300 as the time the target must be held.
            configureAndStart(goTo, panel => { pointGoal(panel, 2); ((GoToAdvancedOptions)panel).TargetTimeCollided = 300; });
            try
            {
                Size size = new Size(640, 640);
                // The live target entity; steer reads its Position each frame, so the board
                // follows each move.
                GameEntity target = field<GameEntity>(goTo, "_target");
                var visited = new System.Collections.Generic.HashSet<PointF>();
                // The board on the target (the square is the whole 640 x 640 panel).
                Assert.True(playsUntilItStops(goTo, size, 100, 80, () => { visited.Add(target.Position); return target.Position; }));
                Assert.Equal(2, goTo.EndingScore);
                Assert.True(visited.Count >= 2); // each hit moves the target on
            }
            finally
            {
                ProgramFixture.Ui(goTo.stop);
            }
        }

        [Fact]
        public void CatchPositionsScoresOnItsCirclingTargetJumpsToTheNextRingAndEnds()
        {
            CatchPositionsGame catching = game<CatchPositionsGame>();
            configureAndStart(catching, panel =>
            {
                pointGoal(panel, 2);
                // Only rings 1 and 2 are checked, and the target jumps to the next ring after each
                // point.
                field<CheckBox>(panel, "_ring1Check").Checked = field<CheckBox>(panel, "_ring2Check").Checked = true;
                field<CheckBox>(panel, "_ring3Check").Checked = field<CheckBox>(panel, "_ring4Check").Checked = false;
                field<CheckBox>(panel, "_jumpValuePoints").Checked = true;
                field<NumericUpDown>(panel, "_jumpValue").Value = 1;
            });
            try
            {
                Size size = new Size(640, 640);
                GameEntity target = field<GameEntity>(catching, "_target");
                // The target's Y is its radius, so the innermost checked ring shows as 0.1.
                Assert.Equal(0.1f, target.Position.Y, 3); // the innermost checked ring
                var rings = new System.Collections.Generic.HashSet<float>();
                // The board on the target, whose position is polar: angle, and radius as a part of the panel's side.
                Assert.True(playsUntilItStops(catching, size, 100, 100, () =>
                {
                    PointF polar = target.Position;
                    // Radii are rounded to three places so that float noise does not add extra set
                    // entries.
                    rings.Add((float)Math.Round(polar.Y, 3));
                    // Polar to board position around the centre: angle 0 at radius 0.1 gives (0.6,
                    // 0.5), angle pi/2 at radius 0.2 gives (0.5, 0.7).
                    return new PointF(0.5f + (float)Math.Cos(polar.X) * polar.Y, 0.5f + (float)Math.Sin(polar.X) * polar.Y);
                }));
                Assert.Equal(2, catching.EndingScore);
                Assert.Equal(new[] { 0.1f, 0.2f }, rings.OrderBy(r => r)); // the jump after the first point
            }
            finally
            {
                ProgramFixture.Ui(catching.stop);
            }
        }

        [Fact]
        public void CatchPositionsWithAllRingsUncheckedKeepsRunningPastItsRingJump()
        {
            CatchPositionsGame catching = game<CatchPositionsGame>();
            configureAndStart(catching, panel =>
            {
                // No time or point goal and no ring at all, with a ring jump due after each second
                // of play.
                control<CheckBox>(panel, "TimeCheckBox").Checked = control<CheckBox>(panel, "PointCheckBox").Checked = false;
                foreach (string ring in new[] { "_ring1Check", "_ring2Check", "_ring3Check", "_ring4Check" })
                    field<CheckBox>(panel, ring).Checked = false;
                field<CheckBox>(panel, "_jumpValueTime").Checked = true;
                field<NumericUpDown>(panel, "_jumpValue").Value = 1;
            });
            try
            {
                // A jump is due after a second; with no ring to jump to the frame returns (it once looped for ever).
                var frames = System.Threading.Tasks.Task.Run(() => ProgramFixture.Ui(() =>
                {
                    for (int f = 0; f < 20; f++) catching.update(new Size(640, 640), TimeSpan.FromMilliseconds(100));
                }));
                // Twenty frames of 100 ms must finish within 60 s of real time.
                Assert.True(frames.Wait(TimeSpan.FromSeconds(60)), "the ring jump with no ring checked does not return");
                // 20 frames of 100 ms give 2000 ms, so every frame was counted in the game time.
                Assert.Equal(2000L, field<GameTime>(catching, "_gameTime").MilliSeconds);
            }
            finally
            {
                ProgramFixture.Ui(catching.stop);
            }
        }

        [Fact]
        public void RaindropsCatchesTheBallsTheBucketIsHeldUnderAndEndsAtItsPointGoal()
        {
            RaindropsGame raindrops = game<RaindropsGame>();
            configureAndStart(raindrops, panel =>
            {
                pointGoal(panel, 2);
                // Drop rate and ball speed at their maximums so balls arrive within the frame
                // limit.
                NumericUpDown rate = field<NumericUpDown>(panel, "_dropRate"), speed = field<NumericUpDown>(panel, "_ballSpeed");
                rate.Value = rate.Maximum;
                speed.Value = speed.Maximum;
            });
            try
            {
                Size size = new Size(640, 480);
                // A local function, so the private count is read afresh at each check.
                int dropped() => field<int>(raindrops, "_droppedBalls");
                // The live ball list, read by steer as the game adds and removes balls.
                var balls = field<System.Collections.Generic.List<GameEntity>>(raindrops, "_balls");
                // The bucket centred under the lowest ball.
                Assert.True(playsUntilItStops(raindrops, size, 50, 700, () =>
                    balls.OrderByDescending(b => b.Position.Y).Select(b => (PointF?)new PointF(b.Position.X + b.Sprite.Width / 2f / size.Width, 0.5f)).FirstOrDefault()));
                Assert.Equal(2, raindrops.EndingScore);
                // Two catches and no dropped ball show the bucket was under every ball it met.
                Assert.Equal(0, dropped());
            }
            finally
            {
                ProgramFixture.Ui(raindrops.stop);
            }
        }

        [Fact]
        public void EnemyBoxingScoresForAKnockedEnemyAndEndsWhenThePrincessHasNoLifeLeft()
        {
            EnemyBoxingGame boxing = game<EnemyBoxingGame>();
            configureAndStart(boxing, panel =>
            {
                // No goals; the start delay and the spawn multiplicator at their minimums and the
                // move speed at its maximum, so enemies come early and fast.
                control<CheckBox>(panel, "TimeCheckBox").Checked = control<CheckBox>(panel, "PointCheckBox").Checked = false;
                foreach (string name in new[] { "_spawnDelayAfterStart", "_enemySpawnMultiplicator" })
                    field<NumericUpDown>(panel, name).Value = field<NumericUpDown>(panel, name).Minimum;
                field<NumericUpDown>(panel, "_moveSpeedMultiplicator").Value = field<NumericUpDown>(panel, "_moveSpeedMultiplicator").Maximum;
            });
            try
            {
                Size size = new Size(640, 480);
                // The live enemy list; enemies whose lifeEnds is set are skipped when choosing one
                // to aim at.
                var enemies = field<System.Collections.Generic.LinkedList<EnemyBoxingGame.EnemyEntity>>(boxing, "_enemies");
                // The knight on the first enemy that comes.
                for (int frame = 0; frame < 400 && boxing.EndingScore == 0; frame++)
                {
                    // Read within ProgramFixture.Ui, like every other read of the list while the
                    // game updates it.
                    var enemy = ProgramFixture.Ui(() => enemies.FirstOrDefault(e => !e.lifeEnds));
                    if (enemy != null) hold(boxing, enemy.Position);
                    ProgramFixture.Ui(() => boxing.update(size, TimeSpan.FromMilliseconds(50)));
                }
                // One knocked enemy scores one point.
                Assert.Equal(1, boxing.EndingScore);

                // The knight in the top left corner, where no enemy comes: they reach the princess.
                hold(boxing, new PointF(0.02f, 0.02f));
                // Up to 4000 frames of 50 ms, 200 s of play, stopping as soon as the princess's
                // life reaches 0.
                ProgramFixture.Ui(() => { for (int f = 0; f < 4000 && field<int>(boxing, "_princessLife") > 0; f++) boxing.update(size, TimeSpan.FromMilliseconds(50)); });
                Assert.Equal(0, field<int>(boxing, "_princessLife"));
                // A steer that returns null feeds nothing; up to 60 frames of 100 ms, 6 s, are
                // given for the ending screen.
                Assert.True(playsUntilItStops(boxing, size, 100, 60, () => null));
                // Losing does not change the score already earned.
                Assert.Equal(1, boxing.EndingScore);
            }
            finally
            {
                ProgramFixture.Ui(boxing.stop);
            }
        }

        [Fact]
        public void SaveTheSweetsRunsItsOutsideGameWithTheBoardAndStopsWhenTheGameExits()
        {
            SaveTheSweets sweets = game<SaveTheSweets>();
            bool stopped = false;
            sweets.stopped += (s, e) => stopped = true;
            configureAndStart(sweets, panel => { });
            try
            {
                // launchGame is called before any sample is fed.
                ProgramFixture.Ui(sweets.launchGame); // as the module's Start does first
                // The game (here its stand-in) makes the board mapping; the board's samples arrive there.
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // NaN fails every comparison, so the loop keeps going until a real value near 0.25
                // has been read.
                float x = float.NaN;
                while (clock.Elapsed < TimeSpan.FromSeconds(60) && !(Math.Abs(x - 0.25f) < 0.01f))
                {
                    hold(sweets, new PointF(0.25f, 0.5f));
                    try
                    {
                        // OpenExisting throws FileNotFoundException until the mapping named
                        // board_communication exists; the loop then waits 100 ms and tries again,
                        // up to 60 s.
                        using (var map = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting("board_communication"))
                        using (var view = map.CreateViewAccessor())
                            x = view.ReadSingle(0);
                    }
                    catch (System.IO.FileNotFoundException) { System.Threading.Thread.Sleep(100); }
                }
                Assert.Equal(0.25f, x, 2); // the lean to the left, as the game reads it
                Assert.False(stopped);

                // totalScore and isExiting are static values, set here as the game sets them when
                // the player leaves.
                Candyland.SharedData.totalScore = 7;
                Candyland.SharedData.isExiting = true; // the player leaves the game
                // A single update is enough to notice the exit and stop.
                ProgramFixture.Ui(() => sweets.update(new Size(640, 480), TimeSpan.FromMilliseconds(50)));
                Assert.True(stopped);
                // The ending score is taken from the value in totalScore.
                Assert.Equal(7, sweets.EndingScore);
                // Stopping again after the game has stopped itself must not throw.
                Assert.Null(Record.Exception(() => ProgramFixture.Ui(sweets.stop)));
            }
            finally
            {
                // The static score outlives this test, so it is reset for later ones.
                Candyland.SharedData.totalScore = 0;
                ProgramFixture.Ui(sweets.stop);
            }
        }

        [Fact]
        public void ZukorInteractiveStartsAndStopsThroughItsFeedbackSystem()
        {
            ZukorInteractive zukor = game<ZukorInteractive>();
            bool stopped = false;
            zukor.stopped += (s, e) => stopped = true;
            var log = new System.Collections.Generic.List<string>();
            // Entries are added under a lock on the list, and read under the same lock below.
            ZukorFeedback.ZukorGlobals.Event_String entry = e => { lock (log) log.Add(e); };
            // The handler is on a static event, so it is removed again in finally.
            ZukorFeedback.ZukorFeedbackSystem.OnLogEntry += entry;
            try
            {
                // Nothing installed: the start in full screen finds no launcher and the game waits for Stop.
                ProgramFixture.Ui(() => { zukor.load(null, true); zukor.start(); });
                // No Zukor game is counted.
                Assert.Equal(0, zukor.ZukorGamesCount);
                // A board sample fed while it waits must not stop the game.
                hold(zukor, new PointF(0.3f, 0.6f));
                Assert.False(stopped);
                ProgramFixture.Ui(zukor.stop);
                // Only Stop ends the game here, and it raises stopped.
                Assert.True(stopped);
                lock (log)
                {
                    // The log must show creation and the RemoteOver and Exit statuses; the status
                    // entries are compared ignoring case.
                    Assert.Contains(log, e => e.StartsWith("Created"));
                    Assert.Contains(log, e => e.Equals("Status RemoteOver", StringComparison.OrdinalIgnoreCase));
                    Assert.Contains(log, e => e.Equals("Status Exit", StringComparison.OrdinalIgnoreCase));
                }
            }
            finally
            {
                ZukorFeedback.ZukorFeedbackSystem.OnLogEntry -= entry;
                // unload is called even when an assertion above fails.
                ProgramFixture.Ui(zukor.unload);
            }
        }

        /// <summary>
        /// Matches the exact runtime type, unlike game&lt;T&gt;, which also accepts subclasses; the
        /// cast throws for a game that is not an MBP_Addon1Game.
        /// </summary>
        private static MBP_Addon1Game addOnGame(Type type) =>
            (MBP_Addon1Game)ProgramFixture.Ui(() => Program.MainWnd.TrainingsModule.createAndGetGameList().First(g => g.GetType() == type));

        [Theory]
        [InlineData(typeof(PipeCleanerGame), "_dirtUnits")]
        [InlineData(typeof(PipeCleanerXGame), "_dirtUnits")]
        public void PipeCleanersScoreForTheDirtTheyReachAndEndAtTheirPointGoal(Type type, string units)
        {
            MBP_Addon1Game cleaner = addOnGame(type);
            configureAndStart(cleaner, panel => pointGoal(panel, 2));
            try
            {
                Size size = new Size(640, 480);
                // The live dirt list, named by the theory's data so both cleaners share one test.
                var dirt = field<System.Collections.Generic.LinkedList<GameEntity>>(cleaner, units);
                // The cleaner on the first dirt in the pipe.
                Assert.True(playsUntilItStops(cleaner, size, 50, 1000, () => dirt.Select(u => (PointF?)u.Position).FirstOrDefault()));
                Assert.Equal(2, cleaner.EndingScore);
                // The game counted some play time before it stopped.
                Assert.True(cleaner.TotalTime.MilliSeconds > 0);
            }
            finally
            {
                ProgramFixture.Ui(cleaner.stop);
            }
        }

        [Theory]
        [InlineData(typeof(StreetPolicePlusGame))]
        [InlineData(typeof(StreetPoliceGame))]
        public void StreetPoliceHoldsALaneLongestAfterAVehicleWhenEasyAndShortestWhenHard(Type type)
        {
            MBP_Addon1Game police = addOnGame(type);
            decimal[] delays = ProgramFixture.Ui(() =>
            {
                // load with null options and false, then the protected OnLoad of UserControl is
                // invoked through reflection to raise the panel's Load.
                police.load(null, false);
                // the panel as the module shows it: its Load makes the difficulty choose the presets
                typeof(UserControl).GetMethod("OnLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(police.AdvancedOptions, new object[] { EventArgs.Empty });
                ComboBox difficulty = control<ComboBox>(police.AdvancedOptions, "_comboBoxDifficulty");
                // The levels are chosen in the order HARD, NORMAL, EASY, and each one's enum value
                // is used as the combo box index.
                return new[] { AdvancedOptionsDifficulty.HARD, AdvancedOptionsDifficulty.NORMAL, AdvancedOptionsDifficulty.EASY }.Select(level =>
                {
                    difficulty.SelectedIndex = (int)level;
                    Assert.Equal((int)level, difficulty.SelectedIndex); // the preset's values keep it chosen
                    // The spawn delay the preset has just filled in.
                    return control<NumericUpDown>(police.AdvancedOptions, "spawnDelay").Value;
                }).ToArray();
            });
            // Hard waits 1 after a vehicle, normal 3, easy 5.
            Assert.Equal(new decimal[] { 1, 3, 5 }, delays);
        }

        [Theory]
        [InlineData(typeof(StreetPolicePlusGame), "_vehicels", 0.05f, false)] // streets in a cross, vehicles met by their box
        [InlineData(typeof(StreetPoliceGame), "_vehicles", 0.5f, true)] // streets in an X, vehicles met by their turned outline
        public void StreetPoliceCountsStreetTimeAndScoresForTheVehiclesItSendsOff(Type type, string vehicles, float offStreetX, bool byOutline)
        {
            MBP_Addon1Game police = addOnGame(type);
            configureAndStart(police, panel => pointGoal(panel, 2));
            try
            {
                Size size = new Size(640, 480);
                // The policeman at the top, off the streets.
                hold(police, new PointF(offStreetX, 0.05f));
                // Ten frames of 50 ms, all 500 ms of them counted as off the field and none on it.
                ProgramFixture.Ui(() => { for (int f = 0; f < 10; f++) police.update(size, TimeSpan.FromMilliseconds(50)); });
                Assert.Equal(500, police.TimeOffField.MilliSeconds);
                Assert.Equal(0, police.TimeOnField.MilliSeconds);

                // The policeman (his corner) at a waiting vehicle's corner or in its outline: it drives off, and leaving the field scores.
                var waiting = field<System.Collections.Generic.LinkedList<GameEntity>>(police, vehicles);
                // In the turned outline: the middle of three of its corners (in pixels).
                Func<GameEntity, PointF> meet = v => !byOutline ? v.Position : new PointF(
                    (v.CollisionRectangle.leftTop.X + v.CollisionRectangle.rightTop.X + v.CollisionRectangle.rightBottom.X) / 3f / size.Width,
                    (v.CollisionRectangle.leftTop.Y + v.CollisionRectangle.rightTop.Y + v.CollisionRectangle.rightBottom.Y) / 3f / size.Height);
                // A waiting vehicle has an empty Direction. For the turned outline, the average of
                // three corners is the centroid of a triangle covering half the rectangle, so it
                // lies inside; dividing by the panel size makes it 0..1. With none waiting, the
                // board goes to the centre.
                Assert.True(playsUntilItStops(police, size, 50, 1000, () => waiting.Where(v => v.Direction.IsEmpty)
                    .Select(v => (PointF?)meet(v)).FirstOrDefault() ?? new PointF(0.5f, 0.5f)));
                // Two vehicles sent off reach the goal of two points.
                Assert.Equal(2, police.EndingScore);
                Assert.True(police.TimeOnField.MilliSeconds > 0);
            }
            finally
            {
                ProgramFixture.Ui(police.stop);
            }
        }
    }
}
