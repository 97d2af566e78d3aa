using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NormeZo.Games;
using NormeZo.MbpDevice;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The racing games tell the road from the grass by the colour their own drawing leaves on the
    /// screen, so they are played as the module plays them: started with its Start button (board
    /// present as its USB arrival path leaves it, no client), drawn on its shown draw panel by its
    /// update timer, steered at the board's data entry, and stopped with its Stop button.
    /// </summary>
    [Collection("Program")]
    public class GameFamilyTests : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly MbpDeviceManager _board = Program.MainWnd.BalanceBoard;
        private readonly TrainingsModule _module = Program.MainWnd.TrainingsModule;
        private readonly PointF _origin;
        private readonly bool _noClientWarning = Properties.Settings.Default.ShowNoClientWarning;

        public GameFamilyTests()
        {
            ProgramFixture.BoardArrives();
            _origin = _board.Origin;
            _board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
            _board._mirrorX = _board._mirrorY = false;
            Properties.Settings.Default.ShowNoClientWarning = false; // a game without a client is not saved
        }

        public void Dispose()
        {
            Properties.Settings.Default.ShowNoClientWarning = _noClientWarning;
            ProgramFixture.BoardLeaves();
            _board.Origin = _origin;
        }

        private T control<T>(string name) where T : Control => (T)_module.Controls.Find(name, true)[0];

        private bool flag(string name) => (bool)typeof(TrainingsModule).GetField(name, Hidden).GetValue(_module);

        private static T field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>The board held at a position the game's own steering gives, for a while of real play.</summary>
        private void play(BBGame game, TimeSpan duration, Func<PointF> steer)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed < duration;)
            {
                PointF raw = ProgramFixture.Ui(() => game.DeNormalizePoint(steer()));
                for (int i = 0; i < 30; i++)
                    _board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs((ushort)raw.X, (ushort)raw.Y));
                System.Threading.Thread.Sleep(20);
            }
        }

        private Form[] _others;

        /// <summary>
        /// The game started with the module's Start button, without goals or collisions. The other windows
        /// open in the main window (the reading window since the start, and those other tests left open) are
        /// hidden for the game: Mono's MDI can leave them above the training window, whose panel they would
        /// then cover (the game reads its own drawing from the screen).
        /// </summary>
        private MBP_Addon1Game startRacing(Type type)
        {
            _others = ProgramFixture.Ui(() => Program.MainWnd.MdiChildren.Where(f => f != _module && f.Visible).ToArray());
            return (MBP_Addon1Game)ProgramFixture.Ui(() =>
            {
                BBGame game = _module.createAndGetGameList().First(g => g.GetType() == type);
                foreach (Form other in _others) other.Hide();
                // Opened with the main window's Training button.
                ((ToolStripItem)typeof(MainWindow).GetField("_btnModTraining", Hidden).GetValue(Program.MainWnd)).PerformClick();
                control<ComboBox>("_comboBoxGame").SelectedItem = game;
                ((CheckBox)game.AdvancedOptions.Controls.Find("TimeCheckBox", true)[0]).Checked = false;
                ((CheckBox)game.AdvancedOptions.Controls.Find("PointCheckBox", true)[0]).Checked = false;
                field<CheckBox>(game.AdvancedOptions, "carColliding").Checked = false; // a tree on the grass would end the game
                ((CheckBox)game.AdvancedOptions.Controls.Find("soundCheck", true)[0]).Checked = false;
                control<Button>("_buttonStart").PerformClick();
                Assert.True(control<Button>("_buttonStop").Enabled);
                return game;
            });
        }

        /// <summary>The game stopped with the module's Stop button, and the windows shown again.</summary>
        private void stopRacing()
        {
            ProgramFixture.Ui(() => control<Button>("_buttonStop").PerformClick());
            var clock = Stopwatch.StartNew();
            while ((ProgramFixture.Ui(() => flag("_isGameRunning") || flag("_isStopping"))) && clock.Elapsed < TimeSpan.FromSeconds(60))
                System.Threading.Thread.Sleep(100);
            ProgramFixture.Ui(() => { _module.Hide(); foreach (Form other in _others) other.Show(); });
        }

        [Theory]
        [InlineData(typeof(SkiGame))]
        public void RacingCountsItsTimeOffAndOnTheTrackAsTheCarIsSteered(Type type)
        {
            var racing = startRacing(type);
            try
            {
                float lane(string name)
                {
                    object point = ((System.Collections.IEnumerable)field<object>(racing, name)).Cast<object>().ElementAt(field<int>(racing, "_lastPassedPoint") + 1);
                    return ((PointF)point.GetType().GetProperty("Position").GetValue(point)).X;
                }
                long on() => ProgramFixture.Ui(() => racing.TimeOnField.MilliSeconds);
                long off() => ProgramFixture.Ui(() => racing.TimeOffField.MilliSeconds);

                // Far left on the grass (the car's X is its left edge), until the window first shown is drawn.
                for (var shown = Stopwatch.StartNew(); off() == 0 && shown.Elapsed < TimeSpan.FromSeconds(30);)
                    play(racing, TimeSpan.FromSeconds(1), () => new PointF(0.01f, 0.5f));
                long on0 = on(), off0 = off();
                play(racing, TimeSpan.FromSeconds(2), () => new PointF(0.01f, 0.5f));
                Assert.Equal(on0, on());
                Assert.True(off() - off0 > 1000, $"off the track {off() - off0} ms of 2000");

                // Between the lanes.
                Func<PointF> road = () => new PointF((lane("_leftLane") + lane("_rightLane")) / 2 - 0.05f, 0.5f);
                play(racing, TimeSpan.FromSeconds(1), road);
                on0 = on(); off0 = off();
                play(racing, TimeSpan.FromSeconds(2), road);
                Assert.Equal(off0, off());
                Assert.True(on() - on0 > 1000, $"on the track {on() - on0} ms of 2000");
            }
            finally
            {
                stopRacing();
            }
        }

        [Fact]
        public void SkiLeanedFarBeyondTheScreenCountsOffTheTrackAndGoesOn()
        {
            var ski = startRacing(typeof(SkiGame));
            try
            {
                // About 3000 raw units left of centre: the skier's point lies left of the screen.
                PointF far = ProgramFixture.Ui(() => _board.normalizePoint(new PointF(MbpDeviceManager.MbpDeviceMiddleValue - 3000, MbpDeviceManager.MbpDeviceMiddleValue), ski.Sensitivity, _board.HardwareBounds, _board.SysCal));
                play(ski, TimeSpan.FromSeconds(3), () => far);
                Assert.True(ProgramFixture.Ui(() => ski.TimeOffField.MilliSeconds) > 1000);
            }
            finally
            {
                stopRacing();
            }
        }
    }
}
