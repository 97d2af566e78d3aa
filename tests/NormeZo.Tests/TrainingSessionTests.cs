/*
 * Drives training games end to end through the TrainingsModule's own controls. The constructor
 * makes the board arrive, centres its origin, clears mirroring, and inserts and activates a new
 * client. Dispose deletes that client's game and session rows and the client, then undoes the
 * board changes. start picks a game and clicks Start; hold turns a normalized point into raw
 * samples; stopped reads the module's private running and stopping flags by reflection. One test
 * plays the sectors game to a one-point goal and checks what was saved; the other lets an
 * unlicensed add-on game run out its demo and checks that nothing was saved.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NormeZo.Games;
using NormeZo.MbpDevice;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// Games started with the module's Start button for an active client, with the board present
    /// as its USB arrival path leaves it; what the module saves is read back from the database.
    /// </summary>
    [Collection("Program")]
    public class TrainingSessionTests : IDisposable
    {
        /// <summary>
        /// Flags for the private instance fields that flag reads.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly MbpDeviceManager _board = Program.MainWnd.BalanceBoard;
        private readonly TrainingsModule _module = Program.MainWnd.TrainingsModule;
        private readonly PointF _origin;
        private readonly Client _client;

        public TrainingSessionTests()
        {
            ProgramFixture.BoardArrives();
            // The previous origin is kept for Dispose; a centred origin with no mirroring lets raw
            // values from DeNormalizePoint be fed straight back through the board.
            _origin = _board.Origin;
            _board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
            _board._mirrorX = _board._mirrorY = false;

            // A CLIENTS row inserted through the program's DBManager, logged in as the client module's login does.
            _client = ProgramFixture.Ui(() =>
            {
                DBManager clients = DBManager.getClients();
                DataRow row = clients.Data.NewRow();
                // The new ID is one more than the largest existing one, or 1 on an empty table:
                // IDs 3 and 7 give 8.
                row["CLIENTID"] = clients.Data.Rows.Cast<DataRow>().Select(r => (int)r["CLIENTID"]).DefaultIfEmpty(0).Max() + 1;
                row["LASTNAME"] = "TrainingSessionTest";
                row["FIRSTNAME"] = "Ada";
                row["BIRTHDAY"] = new DateTime(1980, 1, 2);
                // Chained assignment sets all five columns to 0.
                row["GENDER"] = row["ZIPCODE"] = row["HEIGHT"] = row["WEIGHT"] = row["DBPISVISIBLE"] = 0;
                row["SENSITIVITY"] = 24f;
                clients.Data.Rows.Add(row);
                clients.UpdateDB();
                // The main window reloads from the database before the new client is made active.
                Program.MainWnd.refreshDB(true);
                return Program.MainWnd.ActiveClient = new Client(row);
            });
        }

        public void Dispose()
        {
            ProgramFixture.Ui(() =>
            {
                Program.MainWnd.ActiveClient = null;
                // The active client is cleared first; each of the client's game rows is deleted
                // along with the reading session it points to, and the client row goes last.
                foreach (DataRow game in gameRows().Rows)
                {
                    DBManager.deleteRowFromTable(DBManager.TableGames, "GAME_ID", game["GAME_ID"]);
                    DBManager.deleteRowFromTable(DBManager.TableSessions, "SESSION_ID", game["ASSOCIATED_SESSION_ID"]);
                }
                DBManager.deleteRowFromTable(DBManager.TableClients, "CLIENTID", _client.ID);
                Program.MainWnd.refreshDB(true);
                ProgramFixture.BoardLeaves();
            });
            // Restored outside the UI call, after the board has left.
            _board.Origin = _origin;
        }

        private DataTable gameRows()
        {
            var rows = new DBManager();
            // @0 is bound to the client's ID.
            rows.fillData("select * from BB_THERAPY_GAME where CLIENT_ID = @0", _client.ID);
            return rows.Data;
        }

        /// <summary>
        /// Searches nested controls by name and takes the first match; none found throws.
        /// </summary>
        private T control<T>(string name) where T : Control => (T)_module.Controls.Find(name, true)[0];

        /// <summary>Selects the game in the module's list, sets its panel, and clicks Start.</summary>
        private T start<T>(Action<UserControl> configure) where T : BBGame => ProgramFixture.Ui(() =>
        {
            T game = _module.createAndGetGameList().OfType<T>().First();
            _module.Show();
            control<ComboBox>("_comboBoxGame").SelectedItem = game;
            configure(game.AdvancedOptions);
            // PerformClick runs the module's own Start handler; an enabled Stop button shows that
            // the game has begun.
            control<Button>("_buttonStart").PerformClick();
            Assert.True(control<Button>("_buttonStop").Enabled);
            return game;
        });

        private void hold(BBGame game, PointF position)
        {
            // The casts to ushort drop the fraction; the same sample is sent 30 times so the
            // position is held across many samples.
            PointF raw = ProgramFixture.Ui(() => game.DeNormalizePoint(position));
            for (int i = 0; i < 30; i++)
                _board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs((ushort)raw.X, (ushort)raw.Y));
        }

        /// <summary>The module's stopGame has run to its end (Start's state is no sign: the input module's ready event enables it).</summary>
        private bool stopped() => ProgramFixture.Ui(() => !flag("_isGameRunning") && !flag("_isStopping"));

        /// <summary>
        /// Reads a private bool field by name; a renamed field makes this throw.
        /// </summary>
        private bool flag(string name) => (bool)typeof(TrainingsModule).GetField(name, Hidden).GetValue(_module);

        [Fact]
        public void AGamePlayedToItsEndIsSavedForTheActiveClientWithTheInputChannelsRecordedBesideIt()
        {
            InputDataModuleTests.withOpenedModule(() => playSectorsToItsEnd());
        }

        private void playSectorsToItsEnd()
        {
            var mbp = InputDataModuleTests.connection("MBP").Manager;
            ProgramFixture.Ui(() => InputDataModuleTests.graphicStyle(mbp, "MBP001").SelectedItem = Resource.S_GraphicStyleNumerical);
            // Start waits until every used input connection is ready (the HEG sensor connected)
            InputDataModuleTests.waitFor(() => ProgramFixture.Ui(Program.MainWnd.InputDataModule.isReadyForMeasurement), 20);
            // Started before Start, so its elapsed time bounds the stored play time from above.
            var clock = Stopwatch.StartNew();
            SectorsGame sectors = start<SectorsGame>(panel =>
            {
                ((CheckBox)panel.Controls.Find("TimeCheckBox", true)[0]).Checked = false;
                ((CheckBox)panel.Controls.Find("PointCheckBox", true)[0]).Checked = true;
                panel.Controls.Find("PointEdit", true)[0].Text = "1";
                ((SectorsAdvancedOptions)panel).TargetTimeCollided = 300;
            });
            Thread.Sleep(1100); // a game of more than a second: the stored time is not only its milliseconds part
            Size size = new Size(640, 640);
            // Visits 3 rings of 8 sector midpoints around (0.5, 0.5) at radius 0.15, 0.25 and
            // 0.35, stopping once a point is scored. Ring 0, k 0 gives phi 22.5° and the point
            // (0.639, 0.557).
            for (int ring = 0; ring < 3 && sectors.EndingScore == 0; ring++)
                for (int k = 0; k < 8 && sectors.EndingScore == 0; k++)
                {
                    double r = 0.15 + 0.1 * ring, phi = (k + 0.5) * Math.PI / 4;
                    hold(sectors, new PointF((float)(0.5 + r * Math.Cos(phi)), (float)(0.5 + r * Math.Sin(phi))));
                    // Five 100 ms frames give 500 ms of game time at each position.
                    ProgramFixture.Ui(() => { for (int f = 0; f < 5; f++) sectors.update(size, TimeSpan.FromMilliseconds(100)); });
                }
            // The ending screen, then the game stops itself and the module saves the session.
            ProgramFixture.Ui(() => { for (int f = 0; f < 40 && !stopped(); f++) sectors.update(size, TimeSpan.FromMilliseconds(100)); });
            Assert.True(stopped());

            // Single asserts that exactly one game row was saved for the client.
            DataRow row = ProgramFixture.Ui(() => gameRows()).Rows.Cast<DataRow>().Single();
            GameSession saved = ProgramFixture.Ui(() => DBManager.readGameSession((int)row["ASSOCIATED_SESSION_ID"]));
            Assert.Equal(sectors.Name, saved.Type);
            Assert.Equal(1, saved.Points);
            // The stored time lies between the 1100 ms sleep and the wall time measured since
            // before Start.
            Assert.InRange(saved.PlayedTime.MilliSeconds, 1100, clock.ElapsedMilliseconds);
            Assert.Contains("<TargetTimeCollided>300</TargetTimeCollided>", saved.Options);
            var session = new DBManager();
            session.fillData("select * from BB_READING_SESSION where SESSION_ID = @0", saved.AssociatedSessionID);
            Assert.Equal(_client.ID, (int)session.Data.Rows[0]["CLIENT_ID"]);
            // NBPOINTS above 0 shows that samples were stored with the session.
            Assert.True((int)session.Data.Rows[0]["NBPOINTS"] > 0);
            // channel X of the board, recorded while the game ran, is stored with its session
            ReadingSession played = ReadingSession.FromDataRow(session.Data.Rows[0]);
            Assert.True(played.InputDataStorage.getChannelList().Single(c => c.UniqueID == "MBP001").NbSamples >= 30);
            ProgramFixture.Ui(_module.Hide);
        }

        [Fact]
        public void AnAddOnGameWithoutItsLicenceStopsAfterTheDemoAndIsNotSaved()
        {
            // Precondition: the test environment has no add-on licence.
            Assert.False(Program.License.IsGameAddon1LicenseValid);
            // Cleared under its lock so that only notices from this game are checked later.
            lock (ProgramFixture.Notices) ProgramFixture.Notices.Clear();
            var clock = Stopwatch.StartNew();
            CarRacingGame racing = start<CarRacingGame>(panel => { });
            // Keeps feeding the centre point until the module stops or 30 s pass.
            while (!stopped() && clock.Elapsed < TimeSpan.FromSeconds(30))
                hold(racing, new PointF(0.5f, 0.5f));
            Assert.True(stopped());
            // The demo must end between 20 and 30 s of wall time.
            Assert.InRange(clock.Elapsed.TotalSeconds, 20, 30);

            // The unlicensed message is looked up in the program's culture, and some notice must
            // contain it.
            string unlicensed = Program.Resource.GetString("S_MainWindow_ErrorUnlicensed", Program.Culture);
            lock (ProgramFixture.Notices) Assert.Contains(ProgramFixture.Notices, n => n.Contains(unlicensed));
            // No game rows means the demo run was not saved.
            Assert.Empty(ProgramFixture.Ui(() => gameRows()).Rows);
            ProgramFixture.Ui(_module.Hide);
        }
    }
}
