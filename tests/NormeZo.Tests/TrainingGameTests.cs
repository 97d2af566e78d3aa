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
        private readonly MbpDeviceManager _board = Program.MainWnd.BalanceBoard;
        private readonly PointF _origin;

        public TrainingGameTests()
        {
            _origin = _board.Origin;
            _board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
            _board._mirrorX = false;
            _board._mirrorY = false;
        }

        public void Dispose()
        {
            _board.Origin = _origin;
        }

        private static T game<T>() where T : BBGame =>
            ProgramFixture.Ui(() => Program.MainWnd.TrainingsModule.createAndGetGameList().OfType<T>().First());

        /// <summary>Options set on the game's panel, then saved and loaded as the module's Start does.</summary>
        private static void configureAndStart(BBGame game, Action<UserControl> configure)
        {
            ProgramFixture.Ui(() =>
            {
                game.load(null, false);
                configure(game.AdvancedOptions);
                XElement options = ((GameMetaAdvancedOptions)game.AdvancedOptions).saveOptions(game.ShortName);
                game.load(options, true);
                game.start();
            });
        }

        private static T control<T>(UserControl panel, string name) where T : Control => (T)panel.Controls.Find(name, true)[0];

        /// <summary>A normalised game position held on the board: fed until the filter has settled.</summary>
        private void hold(BBGame game, PointF position)
        {
            PointF raw = game.DeNormalizePoint(position);
            for (int i = 0; i < 30; i++)
                _board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs((ushort)raw.X, (ushort)raw.Y));
        }

        [Fact]
        public void SectorsScoresWhenTheActiveSectorIsHeldAndEndsAtItsPointGoal()
        {
            SectorsGame sectors = game<SectorsGame>();
            bool stopped = false;
            sectors.stopped += (s, e) => stopped = true;
            configureAndStart(sectors, panel =>
            {
                control<CheckBox>(panel, "TimeCheckBox").Checked = false;
                control<CheckBox>(panel, "PointCheckBox").Checked = true;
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
                        double r = ring < 0 ? 0 : 0.15 + 0.1 * ring, phi = (k + 0.5) * Math.PI / 4;
                        hold(sectors, new PointF((float)(0.5 + r * Math.Cos(phi)), (float)(0.5 + r * Math.Sin(phi))));
                        ProgramFixture.Ui(() => { for (int f = 0; f < 5; f++) sectors.update(size, TimeSpan.FromMilliseconds(100)); });
                    }
                Assert.Equal(1, sectors.EndingScore);
                Assert.False(stopped);

                // The ending screen stays about 3 s, then the game stops itself with its score.
                ProgramFixture.Ui(() => { for (int f = 0; f < 40; f++) sectors.update(size, TimeSpan.FromMilliseconds(100)); });
                Assert.True(stopped);
                Assert.Equal(1, sectors.EndingScore);
            }
            finally
            {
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
                var ball = (GameEntity)typeof(PongGame).GetField("_ball", flags).GetValue(pong);
                int enemy() => (int)typeof(PongGame).GetField("_enemyScore", flags).GetValue(pong);
                int returns = 0;
                for (int frame = 0; frame < 1200; frame++)
                {
                    float towardsPlayer = ball.Direction.X;
                    // The board follows the ball's height (the game stretches board Y by 1.1).
                    hold(pong, new PointF(0.5f, ball.Position.Y / 1.1f));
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
            Button start = ProgramFixture.Ui(() => module.Controls.Find("_buttonStart", true).OfType<Button>().Single());
            lock (ProgramFixture.Notices) ProgramFixture.Notices.Clear();

            ProgramFixture.Ui(() => { module.Show(); start.PerformClick(); module.Hide(); });

            string refusal = Program.Resource.GetString("S_TrainingsModule_NoDeviceNoGame", Program.Culture);
            lock (ProgramFixture.Notices) Assert.Contains(ProgramFixture.Notices, n => n.Contains(refusal));
            Assert.False(ProgramFixture.Ui(() => module.Controls.Find("_buttonStop", true).Single().Enabled));
        }
    }
}
