/*
 * Drives the reading module end to end through the running program's window, board manager and
 * database. Each ReadingTests test works on a client that its constructor inserts and its Dispose
 * deletes, together with that client's sessions and scripts. feedUntil pushes samples straight
 * into the board manager's data handler and records each point in _fed, so assertFedInOrder can
 * check that a saved session holds an unbroken run of what was sent. Private controls are reached
 * by reflection, UI actions run on the window's thread through ProgramFixture.Ui, and results are
 * read from collected notices, the module's current session or script, and rows read back from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NormeZo.MbpDevice;
using NormeZo.Properties;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The reading module as a user drives it, on the program's own window, board and database.
    /// Samples enter at the board manager's data entry; where a board must be present, it is made
    /// present as the manager's device-arrival path does (a found port name, then ConnectToMbpDevice).
    /// </summary>
    [Collection("Program")]
    public class ReadingTests : IDisposable
    {
        /// <summary>
        /// Used to read private fields of ReadModule and InputDataModuleView by name.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Module and board belong to the shared fixture's main window, so every test in the
        /// collection uses the same instances and must restore what it changes.
        /// </summary>
        private readonly ReadModule _module = Program.MainWnd.ReadModule;
        private readonly MbpDeviceManagerUSB _board = (MbpDeviceManagerUSB)Program.MainWnd.BalanceBoard;
        /// <summary>
        /// The board's origin before the test, put back in Dispose.
        /// </summary>
        private readonly PointF _origin;
        private readonly int _clientId;
        /// <summary>
        /// Every point feedUntil has sent, in sending order; assertFedInOrder searches it.
        /// </summary>
        private readonly List<PointF> _fed = new List<PointF>();

        public ReadingTests()
        {
            // The origin is saved first, because the next line overwrites it with the middle value
            // on both axes for the duration of the test.
            _origin = _board.Origin;
            _board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
            // Random.Next(99999) gives 0 to 99998, so the id lies between 900000 and 999998;
            // LogOutInTheClientModuleLeavesTheClientBoxEmpty also uses _clientId + 1, which
            // reaches at most 999999.
            _clientId = 900000 + new Random().Next(99999);
            var clients = DBManager.getClients();
            DataRow row = clients.Data.NewRow();
            row["CLIENTID"] = _clientId;
            row["FIRSTNAME"] = "Rea";
            row["LASTNAME"] = "Ding" + _clientId;
            row["BIRTHDAY"] = new DateTime(1950, 1, 1);
            row["GENDER"] = 1;
            row["WEIGHT"] = 700;
            row["HEIGHT"] = 1750;
            clients.Data.Rows.Add(row);
            // The row is written to the database before the module reloads its list, otherwise
            // getClients would not find the new client.
            clients.UpdateDB();
            ProgramFixture.Ui(() =>
            {
                _module.getClients();
                // The module reloads its client list, then the new client is made current.
                _module.setClient(new Client(row), true);
            });
            // Cleared after setup so that noticed only matches texts raised by this test.
            lock (ProgramFixture.Notices) ProgramFixture.Notices.Clear();
        }

        /// <summary>
        /// Order matters: the board leaves and its origin is restored, the client is logged out,
        /// and only then are the client's rows deleted.
        /// </summary>
        public void Dispose()
        {
            ProgramFixture.BoardLeaves();
            _board.Origin = _origin;
            // the client logs out (the modules save its options) before it is deleted
            ProgramFixture.Ui(() => Program.MainWnd.ActiveClient = null);
            var db = new DBManager();
            // Sessions and scripts are deleted one row at a time by id, then the client row
            // itself.
            db.fillData("select SESSION_ID from BB_READING_SESSION where CLIENT_ID=@0", _clientId);
            foreach (DataRow r in db.Data.Rows)
                DBManager.deleteRowFromTable("BB_READING_SESSION", "SESSION_ID", r[0]);
            db.fillData("select SCRIPT_ID from BB_READING_SCRIPT where CLIENT_ID=@0", _clientId);
            foreach (DataRow r in db.Data.Rows)
                DBManager.deleteRowFromTable("BB_READING_SCRIPT", "SCRIPT_ID", r[0]);
            DBManager.deleteRowFromTable("CLIENTS", "CLIENTID", _clientId);
            // Reloaded so the deleted client no longer appears in the module's list.
            ProgramFixture.Ui(_module.getClients);
        }

        /// <summary>
        /// Reads a private field of the module by name; an unknown name makes GetField return null,
        /// and the next call on it throws.
        /// </summary>
        private T control<T>(string name) => (T)typeof(ReadModule).GetField(name, Private).GetValue(_module);

        /// <summary>The board's arrival path: a port name was found, then the manager connects.</summary>
        private void boardArrives()
        {
            ProgramFixture.BoardArrives();
            // Checked at once, so a failed connection stops the test here instead of in a later
            // timeout.
            Assert.True(_board.IsDevicePresent);
        }

        private static bool noticed(string text)
        {
            // Substring match against any collected text, taken under the same lock the fixture
            // uses when adding a dialog's text.
            lock (ProgramFixture.Notices) return ProgramFixture.Notices.Any(n => n.Contains(text));
        }

        /// <summary>Feeds board samples on a circle, as the board's thread does, until done.</summary>
        private void feedUntil(Func<bool> done, int seconds)
        {
            // Sends one sample per pass until done returns true, and fails once the given number
            // of seconds has passed.
            var watch = Stopwatch.StartNew();
            for (int i = 0; !done(); i++)
            {
                // The failure message includes every collected notice, because a refused start or
                // an error dialog usually explains why the reading never ended.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "the reading did not end; notices: " + string.Join(" | ", ProgramFixture.Notices));
                // Example: at i = 0 the point is (33068, 32768); at i = 7 it is round(32768 +
                // 162.09 + 7) = 32937 and round(32768 + 168.29) = 32936. The i % 50 term shifts X
                // between laps of the circle (one lap is about 44 samples), so points repeat less
                // often.
                var pt = new PointF((float)Math.Round(32768 + 300 * Math.Cos(i / 7.0) + i % 50), (float)Math.Round(32768 + 200 * Math.Sin(i / 7.0)));
                lock (_fed) _fed.Add(pt);
                // The manager's receive handler is called directly with a sample built from the
                // point, the test itself passed as sender.
                _board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs((ushort)pt.X, (ushort)pt.Y));
                // An 8 ms pause allows at most about 125 samples per second, which still leaves
                // more than 100 samples in a 5 s reading.
                Thread.Sleep(8);
            }
        }

        /// <summary>
        /// Finds where the first value occurs in _fed and requires the following values to match
        /// one for one, so the session kept a contiguous run with nothing dropped, added or
        /// reordered; an empty list fails.
        /// </summary>
        private void assertFedInOrder(List<PointF> values)
        {
            Assert.NotEmpty(values);
            int first = _fed.IndexOf(values[0]);
            Assert.True(first >= 0);
            Assert.Equal(_fed.Skip(first).Take(values.Count), values);
        }

        /// <summary>
        /// Runs a query with one parameter and returns its first row; throws if the query finds no
        /// row.
        /// </summary>
        private static DataRow row(string sql, object id)
        {
            var db = new DBManager();
            db.fillData(sql, id);
            return db.Data.Rows[0];
        }

        /// <summary>
        /// No board is present: the constructor connects none and every test's Dispose makes it
        /// leave.
        /// </summary>
        [Fact]
        public void StartWithoutBoardIsRefusedWithANotice()
        {
            ProgramFixture.Ui(() =>
            {
                control<TabControl>("_tabControlBasic").SelectedTab = control<TabPage>("_tpSingle");
                control<Button>("_btnStart").PerformClick();
            });

            Assert.True(noticed(Program.Resource.GetString("S_ReadModule_NoDeviceNoSession", Program.Culture)));
            // The click raised the notice and left the module not running.
            Assert.False(_module.isRunningReading);
        }

        /// <summary>
        /// The quick button starts the currently selected script: its first instruction is shown,
        /// then the start is refused for lack of a board.
        /// </summary>
        [Fact]
        public void QuickButtonStartsTheSelectedScriptWithItsInstruction()
        {
            ProgramFixture.Ui(_module.QuickButtonPressed);

            Assert.True(noticed("Stand still on the board."));
            Assert.True(noticed(Program.Resource.GetString("S_ReadModule_NoDeviceNoSession", Program.Culture)));
            Assert.False(_module.isRunningReading);
            // The script box stays enabled, so the refused start does not leave the module locked
            // as if it were running.
            Assert.True(ProgramFixture.Ui(() => control<ComboBox>("_cbScripts").Enabled));
        }

        [Fact]
        public void SingleReadingRecordsTheSamplesOverItsDurationIsSavedReadBackAndExported()
        {
            boardArrives();
            var events = new List<string>();
            // Records the order in which the module raises its three events.
            EventHandler countdown = (s, e) => events.Add("countdown"), start = (s, e) => events.Add("start"), stop = (s, e) => events.Add("stop");
            _module.StartCountdown += countdown;
            _module.StartMeasurement += start;
            _module.StopMeasurement += stop;
            // Export is switched on so that the saved reading also writes a file; the finally
            // block switches it off again.
            Settings.Default.DoExportNewData = true;
            // no script in the list, as without script files: a single reading needs none
            var scripts = control<ComboBox>("_cbScripts");
            // The script list is emptied and its items kept, so the single reading runs as if no
            // script files existed; the finally block adds them back and selects
            // "Standardmessung".
            object[] listed = ProgramFixture.Ui(() => { object[] all = scripts.Items.Cast<object>().ToArray(); scripts.Items.Clear(); return all; });
            try
            {
                ProgramFixture.Ui(() =>
                {
                    control<TabControl>("_tabControlBasic").SelectedTab = control<TabPage>("_tpSingle");
                    control<NumericUpDown>("_numericUpDownDuration").Value = 5;
                    control<NumericUpDown>("_numericUpDownCountDown").Value = 1;
                    control<Button>("_btnStart").PerformClick();
                });
                // Running right after the click, before any sample arrives.
                Assert.True(_module.isRunningReading);
                // a redo asked from outside finds no script session to redo, and the reading goes on
                ProgramFixture.Ui(() => _module.redoSessionFromOutside(this, EventArgs.Empty));

                // Samples are fed until the save notice appears, for at most 30 s.
                feedUntil(() => noticed(Resource.S_ReadModule_SaveSessionSuccessful), 30);
            }
            finally
            {
                ProgramFixture.Ui(() => { scripts.Items.AddRange(listed); scripts.SelectedIndex = scripts.FindString("Standardmessung"); });
                Settings.Default.DoExportNewData = false;
                _module.StartCountdown -= countdown;
                _module.StartMeasurement -= start;
                _module.StopMeasurement -= stop;
            }

            // Each event was raised exactly once, in this order.
            Assert.Equal(new[] { "countdown", "start", "stop" }, events);
            ReadingSession session = ProgramFixture.Ui(() => _module.getCurrentSession());
            Assert.True(session.RealValues.Count > 100, "a 5 s reading keeps the samples of its whole duration");
            assertFedInOrder(session.RealValues);

            // The saved row is read back, and its client, duration, type, samples and bounds are
            // compared with the live session.
            ReadingSession back = ReadingSession.FromDataRow(row("select * from BB_READING_SESSION where SESSION_ID=@0", session.ID));
            Assert.Equal(_clientId, back.ClientID);
            Assert.Equal(TimeSpan.FromSeconds(5), back.Duration);
            Assert.Equal(Program.Resource.GetString("S_ReadModule_DefaultType", Program.Culture), back.Type);
            Assert.Equal(session.RealValues, back.RealValues);
            // The stored bounds cover the full 16-bit range of board values.
            Assert.Equal(new Rectangle(0, 0, 65535, 65535), back.RealBounds);

            // Export file names contain the start time in this format plus "Samples"; the matches
            // are deleted once found.
            string stamp = session.StartTime.ToString("yyyy-MM-dd_HH-mm-ss");
            var exported = Directory.GetFiles(Program.CommonAppFolderPath + "Export", "*" + stamp + "*Samples*");
            Assert.NotEmpty(exported);
            foreach (var file in exported)
                File.Delete(file);
        }

        [Fact]
        public void ReadingWithTheInputModuleOpenStoresItsChannelsWithTheSessionForTheViewer()
        {
            boardArrives();
            // The helpers of InputDataModuleTests open the input module and reach the connection
            // named "MBP".
            var mbp = InputDataModuleTests.connection("MBP").Manager;
            InputDataModuleTests.withOpenedModule(() =>
            {
                ProgramFixture.Ui(() =>
                {
                    // the user shows channel X as a number: only displayed channels are recorded
                    InputDataModuleTests.graphicStyle(mbp, "MBP001").SelectedItem = Resource.S_GraphicStyleNumerical;
                    control<TabControl>("_tabControlBasic").SelectedTab = control<TabPage>("_tpSingle");
                    control<NumericUpDown>("_numericUpDownDuration").Value = 5;
                    control<NumericUpDown>("_numericUpDownCountDown").Value = 1;
                });
                // Start waits until every used connection is ready: the board present, the HEG sensor connected
                InputDataModuleTests.waitFor(() => ProgramFixture.Ui(() => control<Button>("_btnStart").Enabled), 20);
                ProgramFixture.Ui(() => control<Button>("_btnStart").PerformClick());
                feedUntil(() => noticed(Resource.S_ReadModule_SaveSessionSuccessful), 30);
            });

            ReadingSession session = ProgramFixture.Ui(() => _module.getCurrentSession());
            ReadingSession back = ReadingSession.FromDataRow(row("select * from BB_READING_SESSION where SESSION_ID=@0", session.ID));
            // Single also checks that the stored data holds channel MBP001 exactly once.
            DeviceInput.InputDataStorageChannel channel = back.InputDataStorage.getChannelList().Single(c => c.UniqueID == "MBP001");
            // recorded beside the reading: about one channel sample for each sample the reading kept
            Assert.InRange(channel.NbSamples, session.RealValues.Count - 5, session.RealValues.Count + 5);
            // The stored view properties keep the numerical style chosen before the reading.
            Assert.Contains(back.InputDataViewProperties.InputDataPropertyList.SelectMany(c => c.ChannelPropertyList),
                c => c.UniqueChannelId == "MBP001" && c.GraphicStyle == DeviceInput.ChannelInputViewController.ViewProperties.GraphicStyleType.Numerical);

            // the statistics tree opens the stored session in a viewer of its own (behind the subscription gate)
            string shown = ProgramFixture.Ui(() =>
            {
                var viewer = new InputDataModuleView(Program.MainWnd);
                try
                {
                    viewer.fillAndOpenWith(back);
                    var numerical = (System.Windows.Forms.DataVisualization.Charting.Chart)typeof(InputDataModuleView).GetField("_chartNumerical", Private).GetValue(viewer);
                    return numerical.Annotations.OfType<System.Windows.Forms.DataVisualization.Charting.TextAnnotation>().Single(a => a.Name.StartsWith("NUM_Value")).Text;
                }
                finally
                {
                    viewer.Dispose();
                }
            });
            // The viewer shows the channel's last stored sample with two decimals.
            Assert.Equal(channel.getSampleValue(channel.NbSamples - 1).ToString("0.00"), shown);
        }

        [Fact]
        public void FourStepScriptRunsItsSessionsInOrderAndItsStatisticsComeFromThePrsTable()
        {
            boardArrives();
            var combo = control<ComboBox>("_cbScripts");
            // Single requires exactly one listed script with this name.
            ReadingScript script = ProgramFixture.Ui(() => combo.Items.Cast<ReadingScript>().Single(s => s.RealName == "#MTS#001"));
            // The selection before the test is kept and restored in the finally block.
            object previous = ProgramFixture.Ui(() => combo.SelectedItem);
            string[] pdfs;
            // The handshake folder name contains the client id, so parallel runs use separate
            // folders; it is deleted afterwards.
            string handshake = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "normezo-dm-" + _clientId)).FullName;
            Program.ConnectorToDiagnosticManager.HandshakeDirectory = handshake;
            // With logging on, the connector writes its result into the handshake folder.
            Program.ConnectorToDiagnosticManager.IsLogging = true;
            try
            {
                foreach (ReadingSession s in script.Sessions)
                    s.Duration = s.CountDown = TimeSpan.FromSeconds(1);
                ProgramFixture.Ui(() =>
                {
                    combo.SelectedItem = script;
                    control<TabControl>("_tabControlBasic").SelectedTab = control<TabPage>("_tpScript");
                    control<Button>("_btnStart").PerformClick();
                });

                // All four sessions must run and the script must be saved within 60 s.
                feedUntil(() => noticed(Resource.S_ReadModule_SaveSuccessful), 60);
                // The logging diagnostic manager then gets the four-step result as a PDF in its folder.
                var watch = Stopwatch.StartNew();
                // The PDF may appear after the save notice, so the folder is polled for at most 30
                // s.
                while (Directory.GetFiles(handshake, "*.pdf").Length == 0 && watch.Elapsed.TotalSeconds < 30)
                    Thread.Sleep(100);
                pdfs = Directory.GetFiles(handshake, "*.pdf");
            }
            finally
            {
                Program.ConnectorToDiagnosticManager.IsLogging = false;
                Program.ConnectorToDiagnosticManager.HandshakeDirectory = null;
                Directory.Delete(handshake, true);
                foreach (ReadingSession s in script.Sessions)
                {
                    s.Duration = TimeSpan.FromSeconds(20);
                    s.CountDown = TimeSpan.FromSeconds(5);
                }
                ProgramFixture.Ui(() => combo.SelectedItem = previous);
            }

            List<string> notices;
            lock (ProgramFixture.Notices) notices = ProgramFixture.Notices.ToList();
            // For each session, the index of the first notice containing its instruction; -1 means
            // that instruction was never shown.
            var instructions = script.Sessions.Select(s => notices.FindIndex(n => n.Contains(s.Instruktion))).ToList();
            Assert.DoesNotContain(-1, instructions);
            // Indices in ascending order mean the instructions appeared in the script's own order.
            Assert.Equal(instructions.OrderBy(i => i), instructions);

            // Exactly one PDF reached the diagnostic manager.
            Assert.Single(pdfs);

            ReadingScript current = ProgramFixture.Ui(() => _module.getCurrentScript());
            // The script read back from the database has the same name and the same session ids in
            // the same order.
            ReadingScript saved = ReadingScript.FromDataRow(row("select * from BB_READING_SCRIPT where SCRIPT_ID=@0", current.ID));
            Assert.Equal("#MTS#001", saved.RealName);
            Assert.Equal(current.Sessions.Select(s => s.ID), saved.Sessions.Select(s => s.ID));
            Assert.True(saved.IsFourStepProtocol);
            foreach (ReadingSession s in saved.Sessions)
                assertFedInOrder(s.RealValues);

            // Statistics become ready in the background, so IsReady is polled for at most 30 s.
            var stats = new ScriptStatistics(saved);
            var watchStats = Stopwatch.StartNew();
            while (!stats.IsReady)
            {
                Assert.True(watchStats.Elapsed.TotalSeconds < 30);
                Thread.Sleep(50);
            }
            for (int d = 0; d < 4; d++)
            {
                // For step d the threshold is the p95 value of the PRS table entry "afluct1" to
                // "afluct4", and the PRS values equal the per-session values.
                Assert.Equal(new PrsValue("afluct" + (d + 1)).getValueOfPercent("p95"), stats.getSession(d).ThumbleRiskFluctuationThreshold);
                Assert.Equal(stats.getSession(d).AvgFluctBoth, stats.PRS_AvgFluctBoth[d].Value);
                Assert.Equal(stats.getSession(d).DataArea, stats.PRS_DataArea[d].Value);
            }
            // The Romberg quotient is session 1's data area divided by session 0's, compared to
            // six decimal places.
            Assert.Equal(stats.getSession(1).DataArea / stats.getSession(0).DataArea, stats.PRS_RombergQuotient01.Value, 6);
            Assert.InRange(stats.TumbleRisk.Value, 0, 10);

            // Closing statistics of the module's current script keeps its notes and times.
            current.Sessions[0].Notes = "kept";
            // The same stopwatch keeps running, so the two waits share a 60 s limit.
            var quick = new ScriptStatistics(current);
            while (!quick.IsReady)
            {
                Assert.True(watchStats.Elapsed.TotalSeconds < 60);
                Thread.Sleep(50);
            }
            // Disposing the statistics of the current script must leave the note set just before
            // it unchanged.
            quick.Dispose();
            Assert.Equal("kept", current.Sessions[0].Notes);
        }

        [Fact]
        public void LogOutInTheClientModuleLeavesTheClientBoxEmpty()
        {
            // another client listed before this one (the box lists them by last name), so this one is not its first row
            var clients = DBManager.getClients();
            // The copy gets id _clientId + 1 and a last name starting with "A", so it is listed
            // before the test client.
            DataRow other = clients.Data.Rows.Add(clients.Data.Select("CLIENTID=" + _clientId)[0].ItemArray);
            other["CLIENTID"] = _clientId + 1;
            other["LASTNAME"] = "A" + _clientId;
            clients.UpdateDB();
            try
            {
                ProgramFixture.Ui(() =>
                {
                    _module.getClients();
                    Program.MainWnd.ClientModule.Show();
                    ((Button)Program.MainWnd.ClientModule.Controls.Find("_buttonLogout", true)[0]).PerformClick();
                });
                Assert.Null(Program.MainWnd.ActiveClient);
                // After logging out the box must be empty instead of falling back to its first
                // row, which is the other client.
                Assert.Equal("", ProgramFixture.Ui(() => control<ComboBox>("_cbClients").Text));
            }
            finally
            {
                // Only the extra client is removed here; Dispose removes the test client.
                DBManager.deleteRowFromTable("CLIENTS", "CLIENTID", _clientId + 1);
            }
        }

        [Fact]
        public void DensityGraphShowsTheReadingsSpots()
        {
            boardArrives();
            var mode = control<ComboBox>("_comboBoxGraphMode");
            // The graph mode setting is stored as an int and restored through the enum in the
            // finally block.
            int saved = Settings.Default.RMDisplay;
            try
            {
                ProgramFixture.Ui(() =>
                {
                    mode.SelectedItem = ReadModule.GraphDisplayMode.Density;
                    control<TabControl>("_tabControlBasic").SelectedTab = control<TabPage>("_tpSingle");
                    control<NumericUpDown>("_numericUpDownDuration").Value = 5;
                    control<NumericUpDown>("_numericUpDownCountDown").Value = 1;
                    control<Button>("_btnStart").PerformClick();
                });
                feedUntil(() => noticed(Resource.S_ReadModule_SaveSessionSuccessful), 30);
                var panel = control<Panel>("_panelDraw");
                // Draws the panel to a bitmap and counts strongly blue pixels: blue above 200, red
                // and green below 100.
                Func<int> blue = () => ProgramFixture.Ui(() =>
                {
                    using (var shown = new Bitmap(panel.Width, panel.Height))
                    {
                        panel.DrawToBitmap(shown, new Rectangle(Point.Empty, shown.Size));
                        // a spot's first hits take the gradient's first colour, blue
                        return Enumerable.Range(0, shown.Width * shown.Height).Select(i => shown.GetPixel(i % shown.Width, i / shown.Width)).Count(c => c.B > 200 && c.R < 100 && c.G < 100);
                    }
                });
                int spots = blue();
                // More than 1000 such pixels are expected after a 5 s reading in density mode.
                Assert.True(spots > 1000, "the panel shows " + spots + " pixels of spots");
                // switched to Line, the reading is drawn again as a line, without the spots
                ProgramFixture.Ui(() => mode.SelectedItem = ReadModule.GraphDisplayMode.Line);
                // Redrawn as a line, the panel must show none of those pixels.
                Assert.Equal(0, blue());
            }
            finally
            {
                ProgramFixture.Ui(() => mode.SelectedItem = (ReadModule.GraphDisplayMode)saved);
            }
        }

        [Fact]
        public void GraphModeTime01IsRefusedWithoutSubscriptionAndLineAndDensityAreKept()
        {
            var mode = control<ComboBox>("_comboBoxGraphMode");
            int saved = Settings.Default.RMDisplay;
            try
            {
                // Line, Density and Time01 are selected in turn; the last one is refused.
                foreach (var wanted in new[] { ReadModule.GraphDisplayMode.Line, ReadModule.GraphDisplayMode.Density, ReadModule.GraphDisplayMode.Time01 })
                    ProgramFixture.Ui(() => mode.SelectedItem = wanted);
                // Precondition: without a valid subscription the refusal is expected.
                Assert.False(Program.License.IsServiceSubscriptionLicenseValid);
                // After the refusal the box shows None, not Time01.
                Assert.Equal(ReadModule.GraphDisplayMode.None, ProgramFixture.Ui(() => mode.SelectedItem));

                ProgramFixture.Ui(() => mode.SelectedItem = ReadModule.GraphDisplayMode.Density);
                // Density is still accepted and stored in the settings as its int value.
                Assert.Equal((int)ReadModule.GraphDisplayMode.Density, Settings.Default.RMDisplay);
            }
            finally
            {
                ProgramFixture.Ui(() => mode.SelectedItem = (ReadModule.GraphDisplayMode)saved);
            }
        }
    }

    /// <summary>
    /// Tests the script file parser alone, outside the program collection.
    /// </summary>
    public class ReadingScriptFileTests
    {
        [Fact]
        public void ScriptFileParserReadsEachKeyAndItsDefaults()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[]
            {
                "Messscriptname=#MTS#009",
                "anzahl_messungen=3",
                "",
                "(1)messtyp=186",
                "(1)messdauer=2.5",
                "(1)selbststart=1.5",
                "(1)signalton=1",
                "(1)instruktion=Eyes closed, please.",
                "(2)messtyp=6",
                "(3)messtyp=on one leg",
            });
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma for decimals, so this checks that "2.5" and "1.5" are still read
            // as 2.5 s and 1.5 s.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var script = new ReadingScript();
            try
            {
                Assert.True(script.read(file));
            }
            finally
            {
                // Culture and temporary file are restored and removed even when read throws.
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }

            Assert.Equal("#MTS#009", script.RealName);
            Assert.Equal(3, script.Sessions.Count);
            // A script of three sessions is not a four-step protocol.
            Assert.False(script.IsFourStepProtocol);
            ReadingSession first = script.Sessions[0], second = script.Sessions[1];
            Assert.Equal(ReadModule.getTypeString(1), first.Type);
            Assert.Equal(TimeSpan.FromSeconds(2.5), first.Duration);
            Assert.Equal(TimeSpan.FromSeconds(1.5), first.CountDown);
            Assert.True(first.PlayBeep);
            Assert.Equal("Eyes closed, please.", first.Instruktion);
            // A session with only a type gets defaults: 15 s duration, 5 s countdown, no beep.
            Assert.Equal(ReadModule.getTypeString(6), second.Type);
            Assert.Equal(TimeSpan.FromSeconds(15), second.Duration);
            Assert.Equal(TimeSpan.FromSeconds(5), second.CountDown);
            Assert.False(second.PlayBeep);
            // A type that is not a number is kept as the given text.
            Assert.Equal("on one leg", script.Sessions[2].Type);
        }
    }
}
