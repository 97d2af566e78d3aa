/*
 * xUnit tests that drive the running program's statistics module through its tree, windows,
 * printing and exports, often by reflection on private members and with control access wrapped in
 * ProgramFixture.Ui. StatsData is the class fixture. Its constructor saves one client with a
 * single square-path session and a four-step script, the tests read those rows back through
 * LoadSession and LoadScript, and Dispose deletes the client's scripts, games, sessions and client
 * row. Because every reading is a perfect square, the expected path, velocity, fluctuation and
 * area follow by hand from the half side h. Tests that add rows of their own delete them in
 * finally blocks. Several tests poll with Wait or the fixture's loops, because the tree and the
 * screens finish their work in the background.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// A client made through the client module, with one single session and one four-step script
    /// saved through DBManager as the reading module saves them; all removed again afterwards.
    /// Every session is a square sway path of half side h (in tenths of the stored units) around
    /// the plate centre, walked twice in 10 s: path 7·2h, velocity 0.07·2h, fluctuation h·√2,
    /// area (2h)² / 100 cm².
    /// </summary>
    public class StatsData : IDisposable
    {
        /// <summary>
        /// The client as read back from the database after creation, so its ID and stored fields
        /// are those of the saved row.
        /// </summary>
        public Client Client;
        /// <summary>
        /// ID of the single session saved with script ID 0, outside any script.
        /// </summary>
        public long SessionID;
        /// <summary>
        /// ID of the four-step script; each of its step sessions was saved with this ID as its
        /// script ID.
        /// </summary>
        public long ScriptID;
        /// <summary>
        /// Half sides of the four step squares, in step order. With area (2h)²/100 they give 16,
        /// 64, 16 and 144 cm², the areas the four-step test relies on.
        /// </summary>
        public static readonly int[] ScriptHalfSides = { 20, 40, 20, 60 };

        /// <summary>
        /// Runs wholly on the UI thread, since the client module, the main window and the reading
        /// module are all touched.
        /// </summary>
        public StatsData()
        {
            ProgramFixture.Ui(() =>
            {
                // the database keeps the weight in tenths of a kilogram
                Client = new Client(0) { FirstName = "Stat", LastName = "Tester", Weight = 800, Height = 180,
                    BirthDay = new DateTime(1970, 1, 1), ZipCode = "", Street = "", Housenumber = "", City = "", CustomClientID = "" };
                // The ID is not taken from the object passed in. FindClientID looks it up
                // afterwards, and the client is then replaced by the row loaded under that ID.
                Program.MainWnd.ClientModule.CreateNewClient(Client, false);
                int id = Program.MainWnd.ClientModule.FindClientID(Client);
                Client = new Client(DBManager.getClients(null, "CLIENTID = " + id).Data.Rows[0]);
                // Making the client active and handing it to the reading module prepares the state
                // a reading of that client would have.
                Program.MainWnd.ActiveClient = Client;
                Program.MainWnd.ReadModule.setClient(Client);
                // Half side 50 gives the single session's figures: path 7·100 = 700, velocity
                // 0.07·100 = 7, fluctuation 50·√2 ≈ 70.711 and area 100²/100 = 100 cm².
                SessionID = Save(Square(50, "Session"), 0);
                // The Select is lazy. SaveScript's ToArray runs it after the script ID is drawn,
                // so the steps "Step 1" to "Step 4" are saved in order under that ID.
                ScriptID = SaveScript("#MTS#001", DateTime.Now, id => ScriptHalfSides.Select((h, i) => Save(Square(h, "Step " + (i + 1)), id)));
                // Refreshes the program's database views so the statistics tree can pick up the
                // new client.
                Program.MainWnd.refreshDB();
            });
        }

        /// <summary>
        /// Saves a script of the client, as the reading module does, over the sessions that
        /// <paramref name="sessions"/> saves with the script's new ID.
        /// </summary>
        public long SaveScript(string name, DateTime start, Func<long, System.Collections.Generic.IEnumerable<long>> sessions)
        {
            // The script ID is drawn from the generator before the steps are saved, because every
            // step session must already carry it. Only after that is the script row filled and
            // written.
            DBManager manager = DBManager.getScripts();
            DataRow row = manager.Data.NewRow();
            long id = manager.getGeneratorValue("GEN_BB_READING_SCRIPT_ID");
            // Calling sessions here writes the step sessions to the database before the script row
            // exists; ToArray forces every step to be saved at this point.
            long[] ids = sessions(id).ToArray();
            row["SCRIPT_ID"] = id;
            row["NBSESSIONS"] = ids.Length;
            row["NOTES"] = "";
            // SESSION_IDS is one blob holding each step ID as the eight bytes BitConverter gives a
            // long, in the machine's byte order, concatenated in step order. Four steps give 32
            // bytes.
            row["SESSION_IDS"] = ids.SelectMany(BitConverter.GetBytes).ToArray();
            row["CLIENT_ID"] = Client.ID;
            row["NAME"] = name;
            // The start time is stored as DateTime.ToBinary, which keeps the DateTimeKind along
            // with the ticks.
            row["STARTTIME"] = start.ToBinary();
            manager.Data.Rows.Add(row);
            // UpdateDB writes the row added to the manager's table. The ID returned is the
            // generator value drawn above, not one read back.
            manager.UpdateDB();
            return id;
        }

        /// <summary>
        /// Builds an unsaved session whose samples walk the four corners of a square around the
        /// plate centre (2000, 2000) twice, with a 10 s duration: eight samples in all.
        /// </summary>
        public ReadingSession Square(int h, string type)
        {
            // RealBounds of 4000 by 4000 puts the plate centre at 2000, 2000. SysCalList is ten
            // zeros.
            var session = new ReadingSession { ClientID = Client.ID, ClientName = Client.LastName + ", " + Client.FirstName,
                Duration = TimeSpan.FromSeconds(10), RealBounds = new Rectangle(0, 0, 4000, 4000), Type = type,
                DeviceID = "TEST", SysCalList = new float[10] };
            // Each corner sits at 2000 ± 10·h. For h = 50 the corners are at 1500 and 2500, a side
            // of 1000 stored units. Two rounds give eight samples and seven sides walked between
            // them, hence the 7·2h path.
            for (int round = 0; round < 2; round++)
                foreach (var corner in new[] { new PointF(-1, -1), new PointF(1, -1), new PointF(1, 1), new PointF(-1, 1) })
                    session.addValue(new PointF(2000 + corner.X * h * 10, 2000 + corner.Y * h * 10));
            return session;
        }

        /// <summary>
        /// Fails the test when saveSession reports false. The session is passed by reference, and
        /// the ID returned is the one the call leaves in it; scriptID 0 saves it as a single
        /// session.
        /// </summary>
        public static long Save(ReadingSession session, long scriptID)
        {
            Assert.True(DBManager.saveSession(ref session, scriptID));
            return session.ID;
        }

        /// <summary>
        /// Reloads the single session from its row on each call, so a test gets an object of its
        /// own that it may change or clear.
        /// </summary>
        public ReadingSession LoadSession() =>
            ReadingSession.FromDataRow(DBManager.getSessions(null, "SESSION_ID = " + SessionID).Data.Rows[0]);

        /// <summary>
        /// Reloads the script from its row on each call; a test may dispose what it gets without
        /// touching other tests.
        /// </summary>
        public ReadingScript LoadScript() =>
            ReadingScript.FromDataRow(DBManager.getScripts(null, "SCRIPT_ID = " + ScriptID).Data.Rows[0]);

        /// <summary>The client's node in the statistics tree, once the tree has been built.</summary>
        public TreeNode ClientNode(DBTreeView tree)
        {
            // Waits at most 30 s for the tree to finish building. Past that it searches anyway,
            // and First throws if the client is still missing.
            var watch = Stopwatch.StartNew();
            while (ProgramFixture.Ui(() => tree.IsBusy) && watch.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(100);
            // Client nodes are the children of the root nodes, recognised by a DataRow tag whose
            // CLIENTID matches. The tree is read on the UI thread.
            return ProgramFixture.Ui(() => tree.Nodes.Cast<TreeNode>().SelectMany(root => root.Nodes.Cast<TreeNode>())
                .First(n => n.Tag is DataRow r && (int)r["CLIENTID"] == Client.ID));
        }

        /// <summary>The client's group node (scripts, sessions or games), once the client is expanded.</summary>
        public TreeNode Group(DBTreeView tree, string name)
        {
            // Retries until the named group appears, failing after 60 s with the group name as the
            // message.
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // The client node is looked up again in each round, because a rebuild of the tree
                // can replace it.
                TreeNode client = ClientNode(tree);
                // A client with exactly one child is expanded so its groups load; the rebuild test
                // shows an unloaded client as a single "#DUMMY#" child. Find with false searches
                // only the client's direct children.
                TreeNode[] found = ProgramFixture.Ui(() => { if (client.Nodes.Count == 1) client.Expand(); return client.Nodes.Find(name, false); });
                if (found.Length > 0) return found[0];
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), name);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Removes everything the fixture's client owns once every test of the class has run.
        /// </summary>
        public void Dispose()
        {
            ProgramFixture.Ui(() =>
            {
                // the client logs out (the modules save its options) before it is deleted
                Program.MainWnd.ActiveClient = null;
                // Rows that refer to the client or its sessions go first: scripts and games, then
                // the sessions, then the client row itself.
                var db = new DBManager();
                db.fillData("delete from BB_READING_SCRIPT where CLIENT_ID=@0", Client.ID);
                db.fillData("delete from BB_THERAPY_GAME where CLIENT_ID=@0", Client.ID);
                db.fillData("delete from BB_READING_SESSION where CLIENT_ID=@0", Client.ID);
                DBManager.deleteRowFromTable("CLIENTS", "CLIENTID", Client.ID);
                // Clears the reading module's client selection, then rebuilds the views with the
                // client gone.
                Program.MainWnd.ReadModule.setClientIndex(-1);
                Program.MainWnd.refreshDB(true);
            });
        }
    }

    /// <summary>
    /// xUnit does not run tests of the "Program" collection in parallel with each other, so the
    /// tests here never touch the program at the same time. IClassFixture gives the whole class a
    /// single StatsData.
    /// </summary>
    [Collection("Program")]
    public class StatsTests : IClassFixture<StatsData>
    {
        private readonly StatsData _data;
        /// <summary>
        /// The statistics module's private tree, fetched by reflection on each use.
        /// </summary>
        private DBTreeView Tree => (DBTreeView)typeof(StatsModule).GetField("_dbTreeViewData", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Program.MainWnd.StatisticsModule);

        public StatsTests(StatsData data) { _data = data; }

        /// <summary>
        /// Evaluates the condition on the calling thread every 50 ms and fails with the given text
        /// after 60 s. Conditions that read controls wrap themselves in ProgramFixture.Ui.
        /// </summary>
        private static void Wait(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Counts page objects in the raw PDF text: "/Type /Page" followed by any character but
        /// 's', so the "/Pages" tree nodes are left out. ISO-8859-1 maps each byte to one
        /// character, so binary streams cannot break the decoding.
        /// </summary>
        private static int PdfPages(string file) =>
            Regex.Matches(File.ReadAllText(file, System.Text.Encoding.GetEncoding("ISO-8859-1")), @"/Type\s*/Page[^s]").Count;

        [Fact]
        public void TheTreeShowsTheClientWithItsSessionAndScript()
        {
            // Waits for the tree and expands the client. The second ClientNode call then waits out
            // the build that expanding may start.
            TreeNode client = _data.ClientNode(Tree);
            ProgramFixture.Ui(() => client.Expand());
            _data.ClientNode(Tree);

            // Each entry is "group name/ID". Sessions carry a ReadingSession tag and scripts a
            // DataRow with SCRIPT_ID; any other node gives an empty ID.
            string[] names = ProgramFixture.Ui(() => client.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()
                .Select(n => g.Name + "/" + (n.Tag is ReadingSession s ? s.ID.ToString() : n.Tag is DataRow r ? r["SCRIPT_ID"].ToString() : "")))
                .ToArray());

            // The single session must sit in the sessions group, whose name is matched exactly.
            Assert.Contains("##SESSIONSNODE##/" + _data.SessionID, names);
            // The script is accepted in any group whose name begins with the scripts group's name.
            Assert.Contains(names, n => n.StartsWith("##SCRIPTSNODE##") && n.EndsWith("/" + _data.ScriptID));
        }

        [Fact]
        public void SessionStatisticsComputeTheDataScreenValues()
        {
            // The statistics are computed in the background, so IsReady is polled before any value
            // is read.
            var stats = new SessionStatistics(_data.LoadSession());
            Wait(() => stats.IsReady, "session statistics");

            // Two rounds of four corners give eight samples.
            Assert.Equal(8, stats.NbPoints);
            // With h = 50 the seven sides of 2h = 100 add up to 700.
            Assert.Equal(700, stats.TotalDistanceBoth, 3);
            // Velocity 0.07·2h = 0.07·100 = 7.
            Assert.Equal(7, stats.AvgVelocity, 3);
            // Every corner lies h·√2 = 50·√2 ≈ 70.711 from the centre.
            Assert.Equal(50 * Math.Sqrt(2), stats.AvgFluctBoth, 3);
            // Area (2h)²/100 = 100²/100 = 100 cm².
            Assert.Equal(100, stats.DataArea, 3);
            // centred: the weight (80 kg) splits evenly
            Assert.Equal(40, stats.WeightMeanRight, 3);
            Assert.Equal(40, stats.WeightMeanLeft, 3);
        }

        [Fact]
        public void FourStepAnalysisGivesTheRombergQuotientsAndFallRisk()
        {
            // The step areas come from the half sides 20, 40, 20 and 60.
            var stats = new ScriptStatistics(_data.LoadScript());
            Wait(() => stats.IsReady, "script statistics");

            // areas 16, 64, 16, 144 cm²
            Assert.Equal(4, stats.PRS_RombergQuotient01.Value, 3);
            Assert.Equal(9, stats.PRS_RombergQuotient02.Value, 3);
            // Only a range is checked for the fall risk, not an exact value.
            Assert.InRange(stats.TumbleRisk.Value, 0, 10);
        }
    
        [Fact]
        public void ScriptStatisticsDisposedWhileComputingFinishTheirRunBeforeFreeingIt()
        {
            // A freshly loaded script, so disposing its statistics leaves the fixture's data
            // alone.
            var stats = new ScriptStatistics(_data.LoadScript());
            // Polls the private _sessionStatistics field until the background run has set it, so
            // that Dispose lands while the computation is under way.
            Wait(() => typeof(ScriptStatistics).GetField("_sessionStatistics", Private).GetValue(stats) != null, "the run started");
            stats.Dispose();
            // IsReady is read right after Dispose returns, so the test holds Dispose to waiting
            // until the run has ended.
            Assert.True(stats.IsReady);
        }

        [Fact]
        public void TheSessionWindowShowsItsScreensAndWritesThemAsPdf()
        {
            // The screen selection is a saved user setting. It is kept here and put back in
            // finally, so other tests see its earlier value.
            uint saved = Properties.Settings.Default.SM_SDScreens;
            // The file is deleted first, so a file left from an earlier run cannot satisfy the
            // page count.
            string pdf = Path.Combine(Path.GetTempPath(), "normezo-session.pdf");
            File.Delete(pdf);
            Properties.Settings.Default.SM_SDScreens = 255;
            try
            {
                // Calls the module's private method that opens a session's statistics, then takes
                // the last StatsDisplay among the main window's MDI children.
                StatsDisplay window = ProgramFixture.Ui(() =>
                {
                    typeof(StatsModule).GetMethod("showStatsDisplaySession", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(Program.MainWnd.StatisticsModule, new object[] { _data.LoadSession() });
                    return Program.MainWnd.MdiChildren.OfType<StatsDisplay>().Last();
                });
                Assert.True(window.IsCompletelyLoaded);
                // Symmetry needs the full licence: seven of the eight screens
                Assert.Equal(7, ProgramFixture.Ui(() => window.Controls.Find("_tableLayoutLeft", true)[0].Controls.Count
                                                       + window.Controls.Find("_tableLayoutRight", true)[0].Controls.Count));
                // as the user sees them: each screen has drawn its session
                Wait(() => ProgramFixture.Ui(() => window.Controls.Find("_tableLayoutLeft", true)[0].Controls.Cast<Control>()
                    .Concat(window.Controls.Find("_tableLayoutRight", true)[0].Controls.Cast<Control>())
                    .All(box => ((StatScreen)box.Controls[0]).IsReady)), "screens loaded");
                // the window's zoom menu sets the level of the left column's screens that zoom (the notes do not)
                float[] zooms = ProgramFixture.Ui(() =>
                {
                    ((ToolStripMenuItem)typeof(StatsDisplay).GetField("_tsmiZoom", Private).GetValue(window)).DropDownItems["x200"].PerformClick();
                    // Only the left column is read, with the notes screen left out. Five screens
                    // remain there, and each must now be at zoom 200.
                    return window.Controls.Find("_tableLayoutLeft", true)[0].Controls.Cast<Control>().Select(box => (StatScreen)box.Controls[0])
                        .Where(screen => !(screen is StatScreen_Notes)).Select(screen => screen.Zoom).ToArray();
                });
                Assert.Equal(5, zooms.Length);
                Assert.All(zooms, zoom => Assert.Equal(200f, zoom));
                // printPdf writes the file checked at the end of the test.
                ProgramFixture.Ui(() => window.printPdf(pdf));
                // what the print preview shows, drawn for the (virtual) printer
                int previewPages = ProgramFixture.Ui(() =>
                {
                    // A PreviewPrintController renders the pages into images instead of sending
                    // them to a printer. GetPreviewPageInfo then has one entry per page.
                    var preview = new System.Drawing.Printing.PreviewPrintController();
                    window.PrintEngine.PrintController = preview;
                    window.PrintEngine.Print();
                    return preview.GetPreviewPageInfo().Length;
                });
                // The window is closed before the counts are checked.
                ProgramFixture.Ui(() => window.Close());

                Assert.Equal(2, previewPages);

                // The PDF written by printPdf must have as many pages as the preview shows.
                Assert.Equal(2, PdfPages(pdf));
            }
            finally
            {
                Properties.Settings.Default.SM_SDScreens = saved;
            }
        }

        [Fact]
        public void TheSessionWindowPrintedBeforeItsDataScreenIsReadyWritesThePdf()
        {
            // Kept and restored in finally, as in the test above.
            uint saved = Properties.Settings.Default.SM_SDScreens;
            string pdf = Path.Combine(Path.GetTempPath(), "normezo-session-early.pdf");
            File.Delete(pdf);
            Properties.Settings.Default.SM_SDScreens = 8;
            try
            {
                // the data screen becomes ready through the window's own thread, which printing waits on
                IAsyncResult print = Program.MainWnd.BeginInvoke((Action)(() =>
                {
                    // Opening, printing and closing are queued with BeginInvoke and run on the UI
                    // thread, while this thread only waits on the handle. A print that blocked the
                    // UI thread while waiting for the data screen would never signal it.
                    typeof(StatsModule).GetMethod("showStatsDisplaySession", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(Program.MainWnd.StatisticsModule, new object[] { _data.LoadSession() });
                    StatsDisplay window = Program.MainWnd.MdiChildren.OfType<StatsDisplay>().Last();
                    window.printPdf(pdf);
                    window.Close();
                }));
                // WaitOne returns false after 60 s, which fails the test with the message.
                Assert.True(print.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "printing waits for ever");
                // Any page count passes here; the test only checks that the PDF was written.
                Assert.True(PdfPages(pdf) > 0);
            }
            finally
            {
                Properties.Settings.Default.SM_SDScreens = saved;
            }
        }

        [Fact]
        public void TheScriptWindowWritesItsTwoPagesAsPdfAndLeavesTheSessionScreensAlone()
        {
            uint saved = Properties.Settings.Default.SM_SDScreens;
            string pdf = Path.Combine(Path.GetTempPath(), "normezo-script.pdf");
            File.Delete(pdf);
            // Printing happens inside withScriptWindow, so the window is closed again before the
            // file is read.
            withScriptWindow(window => window.printPdf(pdf));

            Assert.Equal(2, PdfPages(pdf));
            // The session window's screen setting must come out of the script window's printing
            // unchanged.
            Assert.Equal(saved, Properties.Settings.Default.SM_SDScreens);
            // each page is one JPEG image, found by its start marker, and shows the report drawn
            byte[] bytes = File.ReadAllBytes(pdf);
            // JPEG data begins with the bytes FF D8 FF. Each offset where they occur is taken as a
            // page image and decoded from a stream that runs from there to the end of the file, so
            // a PDF holding two JPEGs yields two bitmaps.
            var pages = Enumerable.Range(0, bytes.Length - 2).Where(i => bytes[i] == 0xFF && bytes[i + 1] == 0xD8 && bytes[i + 2] == 0xFF)
                .Select(i => new Bitmap(new MemoryStream(bytes, i, bytes.Length - i))).ToList();
            Assert.Equal(2, pages.Count);
            // The part (0, 0, 1, 1) is the whole page. Every second pixel is sampled in both
            // directions, so more than 5000 dark samples means the report was drawn on the page.
            Assert.All(pages, page => Assert.True(DarkPixels(page, new RectangleF(0, 0, 1, 1)) > 5000));
        }

        /// <summary>Runs an action on the four-step window of the saved script, shown in the main window, then closes it.</summary>
        private void withScriptWindow(Action<StatsDisplayScriptFourStep> action) => ProgramFixture.Ui(() =>
        {
            // Runs on the UI thread: the window is created, shown as an MDI child of the main
            // window, handed to the action and then closed.
            var window = new StatsDisplayScriptFourStep(_data.LoadScript()) { MdiParent = Program.MainWnd };
            window.Show();
            action(window);
            window.Close();
        });

        /// <summary>Pixels darker than mid grey in a part of the page given in fractions of its size (every second one).</summary>
        private static int DarkPixels(Bitmap page, RectangleF part)
        {
            int count = 0;
            // Bounds are the fractions times the page size, and x and y both step by 2. Scanning a
            // whole 1000 × 1400 page therefore takes 500 · 700 = 350,000 samples.
            for (int x = (int)(part.Left * page.Width); x < part.Right * page.Width; x += 2)
                for (int y = (int)(part.Top * page.Height); y < part.Bottom * page.Height; y += 2)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f) count++;
            return count;
        }

        [Fact]
        public void TheScriptWindowWithoutItsLineGraphKeepsItsOtherBoxes()
        {
            // The window is created and shown on the UI thread. Its public left table is then kept
            // for the later calls.
            var window = ProgramFixture.Ui(() => { var shown = new StatsDisplayScriptFourStep(_data.LoadScript()) { MdiParent = Program.MainWnd }; shown.Show(); return shown; });
            TableLayoutPanel left = window._tableLayoutLeft;
            try
            {
                // drawn first: a screen disposed while its worker still draws is a race of its own
                Wait(() => ProgramFixture.Ui(() => left.Controls.Cast<Control>().SelectMany(box => box.Controls.OfType<StatScreen>()).All(screen => screen.IsReady && !screen.Worker.IsBusy)), "the screens drawn");
                int boxes = ProgramFixture.Ui(() => left.Controls.Count);
                // Removing the line graph must take exactly one box out of the left column.
                ProgramFixture.Ui(() => window.removeDisplay(StatsDisplayMode.LineGraph));
                Assert.Equal(boxes - 1, ProgramFixture.Ui(() => left.Controls.Count));
                // None of the remaining boxes may have been disposed along with it.
                Assert.DoesNotContain(ProgramFixture.Ui(() => left.Controls.Cast<Control>().ToArray()), box => box.IsDisposed);
            }
            finally
            {
                ProgramFixture.Ui(() => window.Close());
            }
        }

        [Fact]
        public void TheScriptReportsFirstPageShowsItsHeaderAndEachSessionsGraph()
        {
            // drawn for the (virtual) printer, as the print preview shows it
            var preview = new System.Drawing.Printing.PreviewPrintController();
            // The preview controller is set on the window's print engine before printing, so the
            // pages land in its images. They are read after withScriptWindow has closed the
            // window.
            withScriptWindow(window =>
            {
                window.PrintEngine.PrintController = preview;
                window.PrintEngine.Print();
            });
            Bitmap page = ProgramFixture.Ui(() =>
            {
                // The first preview page is drawn onto a white bitmap of the same size, so
                // GetPixel reads its content against a white background.
                Image first = preview.GetPreviewPageInfo()[0].Image;
                var bitmap = new Bitmap(first.Width, first.Height);
                using (Graphics g = Graphics.FromImage(bitmap)) { g.Clear(Color.White); g.DrawImage(first, 0, 0, bitmap.Width, bitmap.Height); }
                return bitmap;
            });

            // the header line, then the four graphs two by two (a 1 inch margin on A4)
            Assert.True(DarkPixels(page, new RectangleF(0.12f, 0.08f, 0.76f, 0.03f)) > 20);
            // Four areas of 36% by 25% of the page, at lefts 13% and 51% and tops 21% and 52%, one
            // per step. Each needs more than 100 dark samples.
            foreach (float top in new[] { 0.21f, 0.52f })
                foreach (float left in new[] { 0.13f, 0.51f })
                    Assert.True(DarkPixels(page, new RectangleF(left, top, 0.36f, 0.25f)) > 100, $"graph at {left}, {top}");
        }

        [Fact]
        public void TheScriptReportPrintedOnThePrinterLeavesTheProgramRunningOnceItsScreensAreFinalized()
        {
            // on the default printer (CUPS PDF), as the print dialog's OK prints
            withScriptWindow(window => window.PrintEngine.Print());

            // what is left of the screens is finalized; the test host died here when the program did
            for (int i = 0; i < 3; i++)
            {
                // Three rounds of collecting and running pending finalizers, a second apart. The
                // test passes if the process is still alive afterwards.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Thread.Sleep(1000);
            }
        }

        [Fact]
        public void TheFourStepComparisonOfTwoScriptsHoldsEachSessionsValues()
        {
            // Both entries are the same saved script, so every chart must hold two equal values.
            var parameters = new Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters
            {
                m_inputType = Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts,
                m_scripts = new[] { _data.LoadScript(), _data.LoadScript() },
                m_scriptType = new Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters.ScriptType { RealName = "#MTS#001", Name = "4" },
                parentNode = ProgramFixture.Ui(() => _data.ClientNode(Tree).Nodes[0]),
                m_chartParameter = new Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters.ChartParameter[3, 4],
            };
            // showScriptComparison fills m_chartParameter in the background, after this call
            // returns.
            ProgramFixture.Ui(() => Program.MainWnd.StatisticsModule.showScriptComparison(parameters));
            var window = ProgramFixture.Ui(() => Program.MainWnd.MdiChildren.OfType<Analyse.ScriptFourStepComparisonDisplay>().Last());
            // The test waits for slot [2, 3], one of the two slots it reads.
            Wait(() => parameters.m_chartParameter[2, 3] != null, "comparison values");
            ProgramFixture.Ui(() => window.Close());

            // velocity 0.14·h mm/s and area 0.04·h² cm² of the fourth session (h = 60), in metric units
            Assert.Equal(new[] { 8.4, 8.4 }, parameters.m_chartParameter[1, 3].m_resultList.Select(v => Math.Round(v, 3)));
            // With h = 60 the fourth step gives velocity 0.14·60 = 8.4 and area 0.04·3600 = 144.
            Assert.Equal(new[] { 144.0, 144.0 }, parameters.m_chartParameter[2, 3].m_resultList.Select(v => Math.Round(v, 3)));
        }

        /// <summary>
        /// Compares the entries of a group node whose IDs are in <paramref name="ids"/> as the tree's Compare item
        /// does (its handler, behind the subscription gate): the selection dialog gets them checked and OK.
        /// </summary>
        private T CompareThroughTheTree<T>(TreeNode group, params long[] ids) where T : Form => ProgramFixture.Ui(() =>
        {
            // The group is selected first, and showComparison is then called with a null sender.
            Tree.SelectedNode = group;
            // BeginInvoke queues the dialog work behind the current call. It runs once
            // showComparison's modal dialog pumps messages, finds that dialog and accepts it,
            // which lets showComparison return.
            Tree.BeginInvoke((Action)(() =>
            {
                var dialog = Application.OpenForms.OfType<Analyse.ComparisonSelectionDialog>().Single();
                var list = dialog.Controls.OfType<CheckedListBox>().Single();
                for (int i = 0; i < list.Items.Count; i++)
                {
                    // Each list item holds its tree node in a field named Node, and the node's
                    // DataRow tag gives the ID.
                    var row = (DataRow)((TreeNode)list.Items[i].GetType().GetField("Node").GetValue(list.Items[i])).Tag;
                    // Game rows are recognised by a GAME_ID column, and any other row gives its
                    // SCRIPT_ID. Only items whose ID is in ids are checked.
                    list.SetItemChecked(i, ids.Contains(Convert.ToInt64(row[row.Table.Columns.Contains("GAME_ID") ? "GAME_ID" : "SCRIPT_ID"])));
                }
                // The private updateOK is invoked after the checks change and before the click, so
                // the OK state matches the new checks.
                typeof(Analyse.ComparisonSelectionDialog).GetMethod("updateOK", Private).Invoke(dialog, null);
                dialog.AcceptButton.PerformClick();
            }));
            Tree.showComparison(null, EventArgs.Empty);
            // Once the dialog has closed, the comparison window is the last MDI child of type T.
            return Program.MainWnd.MdiChildren.OfType<T>().Last();
        });

        /// <summary>Draws the window's print document as the print preview does and counts its pages.</summary>
        private static int PreviewPages(Form window) => ProgramFixture.Ui(() =>
        {
            // Each window passed here keeps its print document in a private field named
            // m_printDocument.
            var document = (System.Drawing.Printing.PrintDocument)window.GetType().GetField("m_printDocument", Private).GetValue(window);
            var preview = new System.Drawing.Printing.PreviewPrintController();
            document.PrintController = preview;
            document.Print();
            return preview.GetPreviewPageInfo().Length;
        });

        [Fact]
        public void TwoScriptsOfOneNameComparedThroughTheTreeShowEachScriptsValuesOnOnePage()
        {
            // Two one-step scripts with half sides 10 and 30, started 10 and 30 minutes from now,
            // so the h = 10 script is the older one.
            long[] scripts = ProgramFixture.Ui(() => new[] { 10, 30 }.Select(h =>
                _data.SaveScript("Standardmessung", DateTime.Now.AddMinutes(h), id => new[] { StatsData.Save(_data.Square(h, "Step 1"), id) })).ToArray());
            ProgramFixture.Ui(() => Program.MainWnd.refreshDB());
            try
            {
                TreeNode group = _data.Group(Tree, "##SCRIPTSNODE##");
                // Waits until both new scripts appear in the scripts group, identified by the
                // SCRIPT_ID of their DataRow tags.
                Wait(() => ProgramFixture.Ui(() => group.Nodes.Cast<TreeNode>().Count(n => scripts.Contains(Convert.ToInt64(((DataRow)n.Tag)["SCRIPT_ID"])))) == 2, "scripts in the tree");
                var window = CompareThroughTheTree<Analyse.ScriptGeneralComparisonDisplay>(group, scripts);
                var parameters = window.m_scriptComparisonParameters;
                // Slot [2, 0] holds each script's area: (2·10)²/100 = 4 and (2·30)²/100 = 36.
                Wait(() => parameters.m_chartParameter[2, 0] != null, "comparison values");
                int pages = PreviewPages(window);
                ProgramFixture.Ui(() => window.Close());

                // area (2h)² / 100 cm² of each script's session, oldest first, in metric units
                Assert.Equal(new[] { 4.0, 36.0 }, parameters.m_chartParameter[2, 0].m_resultList.Select(v => Math.Round(v, 3)));
                // Both scripts must fit on one preview page.
                Assert.Equal(1, pages);
            }
            finally
            {
                // Only the script rows are deleted here. Their step sessions stay with the client
                // until the fixture removes them.
                foreach (long id in scripts) DBManager.deleteRowFromTable("BB_READING_SCRIPT", "SCRIPT_ID", id);
            }
        }

        [Fact]
        public void TwoGamesComparedThroughTheTreeScoreTheirPointsPerSecondAndExportThePicture()
        {
            // Two games of type "Compared" with 10 and 20 points, each saved with a square reading
            // as its played session.
            long[] games = ProgramFixture.Ui(() => new[] { 10, 20 }.Select(points =>
            {
                ReadingSession played = _data.Square(10, Resource.S_TypeModifier_Game);
                var game = new Games.GameSession { ClientID = _data.Client.ID, Type = "Compared", Points = points, PlayedTime = new Games.GameTime(0, 0, 10), Options = "" };
                // saveGameSession takes the played session by reference together with the game,
                // and the game's ID is read after the call.
                DBManager.saveGameSession(ref played, game);
                return game.ID;
            }).ToArray());
            ProgramFixture.Ui(() => Program.MainWnd.refreshDB());
            string export = Program.CommonAppFolderPath + "Export";
            // Starts a second early, so a file whose time stamp is rounded down still counts as
            // written by this test.
            DateTime start = DateTime.Now.AddSeconds(-1);
            try
            {
                TreeNode group = _data.Group(Tree, "##GAMESNODE##");
                // Game nodes are recognised by "##Compared", the games' type, in their names.
                Wait(() => ProgramFixture.Ui(() => group.Nodes.Cast<TreeNode>().Count(n => n.Name.Contains("##Compared"))) == 2, "games in the tree");
                var window = CompareThroughTheTree<Analyse.GameComparisonDisplay>(group, games);
                // The private print menu item turning enabled is taken as the sign that the values
                // are in.
                Wait(() => ProgramFixture.Ui(() => ((ToolStripMenuItem)typeof(Analyse.GameComparisonDisplay).GetField("m_druckenToolStripMenuItem", Private).GetValue(window)).Enabled), "comparison values");
                int pages = PreviewPages(window);
                // the export's folder choice is cancelled: the program's Export folder
                ProgramFixture.Ui(() => typeof(Analyse.GameComparisonDisplay).GetMethod("exportPictureToolStripMenuItem_Click", Private).Invoke(window, new object[] { null, EventArgs.Empty }));
                ProgramFixture.Ui(() => window.Close());

                // Points per second: 10 and 20 points over 10 s give 1 and 2.
                Assert.Equal(new[] { 1.0, 2.0 }, window.Parameter.m_chartParameter[0, 0].m_resultList.Select(v => Math.Round(v, 3)));
                Assert.Equal(1, pages);
                // Single fails unless exactly one comparison XML file has been written since
                // start.
                string xml = File.ReadAllText(new DirectoryInfo(export).GetFiles("*_GameComparison.xml").Single(f => f.LastWriteTime >= start).FullName);
                Assert.Contains("<GameSuccess value=\"2\"", xml);
                Assert.Contains("History", xml);
            }
            finally
            {
                // This statement deletes only BB_THERAPY_GAME rows of the test's type. The played
                // sessions stay with the client until the fixture removes them.
                new DBManager().fillData("delete from BB_THERAPY_GAME where TYPE=@0", "Compared");
            }
        }

        [Fact]
        public void TheExcelExportWritesTheSessionValuesOfTheCheckedClient()
        {
            string xlsx = Path.Combine(Path.GetTempPath(), "normezo-export.xlsx");
            // Deleted first, so only this run's export can be read back.
            File.Delete(xlsx);
            TreeNode client = _data.ClientNode(Tree);
            // The fixture's client node is checked for the export and unchecked again in finally.
            ProgramFixture.Ui(() => client.Checked = true);
            try
            {
                // The dialog is created on the UI thread over the module's tree.
                var dialog = ProgramFixture.Ui(() => new Analyse.ExcelExportDialog(Tree));
                // as the start button sets it before the export runs
                ((System.ComponentModel.BackgroundWorker)typeof(Analyse.ExcelExportDialog).GetField("_backgroundWorker1",
                    BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).WorkerReportsProgress = true;
                // collectDataAndExport is invoked on the test thread with the flags as passed. The
                // workbook it fills is then taken from a private field.
                typeof(Analyse.ExcelExportDialog).GetMethod("collectDataAndExport", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(dialog, new object[] { true, true, true, false, true, 1 });
                var workbook = (Microsoft.Office.Interop.Excel.Workbook)typeof(Analyse.ExcelExportDialog)
                    .GetField("workbook", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                // Closing with SaveChanges true and a file name saves the workbook to the xlsx
                // path.
                workbook.Close(true, xlsx, Type.Missing);
            }
            finally
            {
                ProgramFixture.Ui(() => client.Checked = false);
            }

            // The file is read back with OfficeOpenXml, apart from the Excel interop that wrote
            // it.
            using (var package = new OfficeOpenXml.ExcelPackage(new FileInfo(xlsx)))
            {
                // The sheet is looked up by its localised resource name.
                var sheet = package.Workbook.Worksheets[Resource.S_ExcelExport_SingleMeasurement];
                // Every cell of the used range as text, with null for empty cells.
                var values = sheet.Cells[sheet.Dimension.Address].Select(c => c.Value?.ToString()).ToList();
                Assert.Contains("Tester", values);
                Assert.Contains(values, v => double.TryParse(v, out double d) && Math.Abs(d - 7) < 1e-3);   // velocity
                Assert.Contains(values, v => double.TryParse(v, out double d) && Math.Abs(d - 100) < 1e-3); // area
            }
        }

        [Fact]
        public void TheCsvExportOfASessionWritesItsResults()
        {
            string folder = Program.CommonAppFolderPath + "Export";
            // A second early, for the same time stamp rounding as above.
            DateTime before = DateTime.Now.AddSeconds(-1);
            // The files are searched for in the program's Export folder below.
            ProgramFixture.Ui(() => MelvariaConnector.Exporter.exportSession(_data.LoadSession(), true, false));

            // Only CSV files written since before count.
            var files = Directory.GetFiles(folder, "*.csv").Where(f => File.GetLastWriteTime(f) >= before).ToList();
            try
            {
                Assert.Contains(files, f => f.EndsWith("Samples.csv"));
                // The path total 700 must appear in one of them.
                Assert.Contains(files, f => File.ReadAllText(f).Contains("700"));
            }
            finally
            {
                // Every file written to the folder since before is deleted, CSV or not.
                foreach (string f in Directory.GetFiles(folder).Where(f => File.GetLastWriteTime(f) >= before)) File.Delete(f);
            }
        }

        [Fact]
        public void ClickingASessionNodeOffersItsActionsAsButtons()
        {
            TreeNode client = _data.ClientNode(Tree);
            ProgramFixture.Ui(() => client.Expand());
            // The first session node of the client's sessions group.
            TreeNode session = ProgramFixture.Ui(() => client.Nodes.Find("##SESSIONSNODE##", false)[0].Nodes[0]);
            // The module's private click handler, invoked directly with a synthetic left click.
            var click = typeof(StatsModule).GetMethod("treeNodeClicked", BindingFlags.NonPublic | BindingFlags.Instance);
            Button[] buttons = ProgramFixture.Ui(() =>
            {
                // twice: the second click first clears the handlers of the first
                for (int i = 0; i < 2; i++)
                    click.Invoke(Program.MainWnd.StatisticsModule, new object[] { Tree, new TreeNodeMouseClickEventArgs(session, MouseButtons.Left, 1, 0, 0) });
                // Only the first three action buttons are read.
                return ((Button[])typeof(StatsModule).GetField("_nodeActionButtons", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Program.MainWnd.StatisticsModule)).Take(3).ToArray();
            });

            Assert.Equal(Resource.S_StatsModule_ContextMenu_Delete, buttons[0].Text);
            Assert.Equal(Resource.S_CSV_Export, buttons[1].Text);
            Assert.False(buttons[1].Enabled); // without a service subscription
        }

        [Fact]
        public void WithoutSubscriptionTheTreeOffersNeitherCsvExportNorComparison()
        {
            // Every private ContextMenuStrip field of the tree, read from the module's tree.
            var menus = typeof(DBTreeView).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => f.FieldType == typeof(ContextMenuStrip)).Select(f => (ContextMenuStrip)f.GetValue(Tree));

            // In the two-item menu the second item must be disabled, and in the one-item menu its
            // only item. Single fails if either size occurs more than once.
            Assert.False(menus.Single(m => m.Items.Count == 2).Items[1].Enabled);
            Assert.False(menus.Single(m => m.Items.Count == 1).Items[0].Enabled);
        }

        /// <summary>
        /// Shorthand for private instance members, used in the reflection lookups throughout the
        /// class.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>The reading module's last reading, as a finished reading leaves it.</summary>
        private static void LastReading(ReadingScript script, ReadingSession session)
        {
            // The fields are set directly, without running a reading.
            typeof(ReadModule).GetField("_currentScript", Private).SetValue(Program.MainWnd.ReadModule, script);
            typeof(ReadModule).GetField("_currentSession", Private).SetValue(Program.MainWnd.ReadModule, session);
        }

        /// <summary>
        /// The quick buttons are private fields of the main window. PerformClick runs their Click
        /// handlers on the UI thread.
        /// </summary>
        private static void ClickQuickButton(string name) =>
            ProgramFixture.Ui(() => ((Button)typeof(MainWindow).GetField(name, Private).GetValue(Program.MainWnd)).PerformClick());

        [Fact]
        public void QuickStatisticsShowTheLastScriptElseTheLastSession()
        {
            try
            {
                // With a session only, quick statistics must open a session window.
                LastReading(null, _data.LoadSession());
                ClickQuickButton("_buttonQuickStatistics");
                StatsDisplay session = ProgramFixture.Ui(() => Program.MainWnd.MdiChildren.OfType<StatsDisplay>().Last());
                // With a script as well, the script's four-step window must open instead.
                LastReading(_data.LoadScript(), _data.LoadSession());
                ClickQuickButton("_buttonQuickStatistics");
                var script = ProgramFixture.Ui(() => Program.MainWnd.MdiChildren.OfType<StatsDisplayScriptFourStep>().Last());
                // The IDs are read before the windows are closed.
                long[] shown = { session.Session.ID, script.Script.ID };
                ProgramFixture.Ui(() => { session.Close(); script.Close(); });

                Assert.Equal(new[] { _data.SessionID, _data.ScriptID }, shown);
            }
            finally
            {
                // Cleared so that later tests start without a last reading.
                LastReading(null, null);
            }
        }

        [Fact]
        public void QuickPrintPreviewsTheLastScriptAndRefusesASingleSession()
        {
            // The error text is the resource string in the program's culture, looked for inside
            // the notice.
            string noReading = Program.Resource.GetString("S_QuickStatistics_ErrorNoSession", Program.Culture);
            int before;
            // Notices is read under its lock, and only notices added after this count belong to
            // the test.
            lock (ProgramFixture.Notices) before = ProgramFixture.Notices.Count;
            try
            {
                LastReading(null, _data.LoadSession());
                ClickQuickButton("_buttonQuickPrint");
                LastReading(_data.LoadScript(), null);
                ClickQuickButton("_buttonQuickPrint");
            }
            finally
            {
                LastReading(null, null);
            }

            // the session alone is refused; the script's print preview opens (and is closed as a notice)
            string[] shown;
            lock (ProgramFixture.Notices) shown = ProgramFixture.Notices.Skip(before).ToArray();
            // One notice for each click.
            Assert.Equal(2, shown.Length);
            Assert.Contains(noReading, shown[0]);
            Assert.DoesNotContain(noReading, shown[1]);
        }

        [Fact]
        public void AScreenLeftToTheCollectorLeavesItsControlsToTheUiThread()
        {
            // The screen is created on the UI thread but never placed on a form.
            StatScreen dropped = ProgramFixture.Ui(() => StatsDisplay.createScreen(StatsDisplayMode.LineGraph, _data.LoadSession()));
            // finalized as the finalizer thread does it, off the UI thread; its controls disposed there
            // raced the UI thread building the next statistics window, and the program closed
            typeof(object).GetMethod("Finalize", Private).Invoke(dropped, null);
            // Finalize is looked up on object but invoked on the screen, so its override runs,
            // here on the test thread. The screen's context menu must not have been disposed by
            // it.
            Assert.False(dropped.ContextMenuStrip.IsDisposed);
            // The screen is then disposed on the UI thread.
            ProgramFixture.Ui(() => dropped.Dispose());
        }

        [Fact]
        public void AQuickPrintWindowLeftToTheCollectorLeavesItsControlsToTheUiThread()
        {
            // made as QuickPrint makes it, never shown; its finalizer disposed its menus off the UI thread, which ended the program
            var dropped = ProgramFixture.Ui(() => { var window = new StatsDisplayScriptFourStep(_data.LoadScript()); window.Load(); return window; });
            // As above, the window's finalizer override runs on the test thread. Its main menu
            // must stay undisposed.
            typeof(object).GetMethod("Finalize", Private).Invoke(dropped, null);
            Assert.False(dropped.MainMenuStrip.IsDisposed);
            ProgramFixture.Ui(() => dropped.Dispose());
        }

        [Fact]
        public void ScreensOfASessionThatNeverLeftTheCentreOrLeftThePlateAreDrawnAtFullSize()
        {
            // With h = 0 all eight samples sit at the centre. With h = 250 the corners sit at 2000
            // ± 2500, that is −500 and 4500, outside the 0 to 4000 plate.
            foreach (int h in new[] { 0, 250 })
            {
                StatScreen screen = ProgramFixture.Ui(() => StatsDisplay.createScreen(StatsDisplayMode.LineGraph, _data.Square(h, "Wide")));
                // as the screen is printed: the auto zoom, then the picture at that zoom
                ProgramFixture.Ui(() => screen.createBitMap(400, 400).Dispose());
                // Both sessions must end at zoom 1.
                Assert.Equal(1f, screen.Zoom);
                // AutoZoomLevel is checked only for the session that stays at the centre.
                if (h == 0) Assert.Equal(1f, screen.AutoZoomLevel);
                ProgramFixture.Ui(() => screen.Dispose());
            }
        }

        [Fact]
        public void TheSymmetryScreenOfAnEmptySessionPutsItsBalancePointAtTheCentre()
        {
            // A square session emptied of all its samples.
            ReadingSession empty = _data.Square(30, "Empty");
            empty.Values.Clear();
            StatScreen screen = ProgramFixture.Ui(() => StatsDisplay.createScreen(StatsDisplayMode.Symmetry, empty));
            // With no samples the private _center must be PointF.Empty, which is (0, 0).
            Assert.Equal(PointF.Empty, (PointF)screen.GetType().GetField("_center", Private).GetValue(screen));
            ProgramFixture.Ui(() => screen.Dispose());
        }

        [Fact]
        public void WithTheLegendUncheckedTheSymmetryAndDistanceScreensKeepTheirScaleBelowTheChart()
        {
            foreach (var mode in new[] { StatsDisplayMode.Symmetry, StatsDisplayMode.DistanceOverTime })
            {
                // upright, the legend takes room above the chart only, so the scale below it stays where it is
                Bitmap[] pictures = new[] { true, false }.Select(legend =>
                {
                    // A fresh screen for each picture, disposed by the using below once its 400 ×
                    // 600 picture is taken.
                    StatScreen screen = ProgramFixture.Ui(() => StatsDisplay.createScreen(mode, _data.LoadSession()));
                    // unchecking the legend draws the screen again in the background; the picture is taken once that is done
                    ProgramFixture.Ui(() => screen.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(item => item.Tag?.ToString() == "Legend").Checked = legend);
                    // Wait returns at once in the checked case; only the unchecked case waits for
                    // the background redraw.
                    Wait(() => legend || (screen.IsReady && !screen.Worker.IsBusy), "the screen drawn again");
                    return ProgramFixture.Ui(() => { using (screen) return screen.createBitMap(400, 600); });
                }).ToArray();
                // Rows 573 to 597 across x 2 to 397, near the bottom of the 600-pixel pictures
                // where the scale sits, must match pixel for pixel.
                for (int y = 573; y < 598; y++)
                    for (int x = 2; x < 398; x++)
                        Assert.Equal(pictures[0].GetPixel(x, y), pictures[1].GetPixel(x, y));
            }
        }

        [Fact]
        public void LineAndAreaScreensDrawAgainAtAnotherZoomOnceTheirSessionsValuesAreFreed()
        {
            // readings not saved: the values a screen frees once it has drawn cannot be read back
            var form = ProgramFixture.Ui(() => new Form());
            // Both screens go on a plain form, so showing the form has them drawn.
            StatScreen[] screens = ProgramFixture.Ui(() => new[] { StatsDisplayMode.LineGraph, StatsDisplayMode.Area }.Select(mode =>
            {
                // An unsaved square session with h = 30.
                StatScreen screen = StatsDisplay.createScreen(mode, _data.Square(30, "Unsaved"));
                form.Controls.Add(screen);
                return screen;
            }).ToArray());
            try
            {
                ProgramFixture.Ui(() => form.Show());
                Wait(() => screens.All(screen => screen.IsReady), "screens drawn");
                // Changing the zoom has each screen draw again in the background.
                ProgramFixture.Ui(() => { foreach (StatScreen screen in screens) screen.SetZoomLevel(ZoomLevels.x16); });
                Wait(() => screens.All(screen => screen.IsReady && !screen.Worker.IsBusy), "screens drawn again");
                // After the redraw the line graph must still hold all eight samples.
                Assert.Equal(8, ((PointF[])typeof(StatScreen_LineGraph).GetField("_graphData", Private).GetValue(screens[0])).Length);
            }
            finally
            {
                // Disposing the form also disposes the screens added to it.
                ProgramFixture.Ui(() => form.Dispose());
            }
        }

        [Fact]
        public void TheFourStepAnalysisIsPaintedOnlyWhenItIsAskedTo()
        {
            var form = ProgramFixture.Ui(() => new Form { Width = 600, Height = 800 });
            var analysis = ProgramFixture.Ui(() => new StatScreen_FourStepAnalysis(_data.LoadScript()));
            // Paint count, raised on the UI thread and read through ProgramFixture.Ui.
            int paints = 0;
            try
            {
                ProgramFixture.Ui(() => { form.Controls.Add(analysis); analysis.Paint += (s, e) => paints++; form.Show(); });
                Wait(() => analysis.IsReady, "analysis computed");
                // Half a second lets the paints from showing the form settle.
                Thread.Sleep(500);
                // Refresh paints at once, and the count after it is the baseline.
                int before = ProgramFixture.Ui(() => { analysis.Refresh(); return paints; });
                Thread.Sleep(1000);
                // The count must not change in the following second, when nothing asks for a
                // paint.
                Assert.Equal(before, ProgramFixture.Ui(() => paints));
            }
            finally
            {
                ProgramFixture.Ui(() => form.Dispose());
            }
        }

        [Fact]
        public void DeletingAClientsNodeDeletesEachOfItsSessionsAndScripts()
        {
            // a client of its own with two single sessions and a script, so that the other tests keep theirs
            var other = (StatsData)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(StatsData));
            // GetUninitializedObject gives a StatsData whose constructor never ran, so no fixture
            // client is created and only the fields set here are used. It is never disposed; the
            // finally block below deletes its rows.
            ProgramFixture.Ui(() =>
            {
                var client = new Client(0) { FirstName = "Node", LastName = "Deleted", Weight = 800, Height = 180,
                    BirthDay = new DateTime(1970, 1, 1), ZipCode = "", Street = "", Housenumber = "", City = "", CustomClientID = "" };
                Program.MainWnd.ClientModule.CreateNewClient(client, false);
                // The client is read back by the ID FindClientID returns, as the fixture does.
                other.Client = new Client(DBManager.getClients(null, "CLIENTID = " + Program.MainWnd.ClientModule.FindClientID(client)).Data.Rows[0]);
                // Two single sessions and then a one-step script.
                StatsData.Save(other.Square(10, "First"), 0);
                StatsData.Save(other.Square(20, "Second"), 0);
                other.SaveScript("Standardmessung", DateTime.Now, id => new[] { StatsData.Save(other.Square(10, "Step 1"), id) });
                Program.MainWnd.refreshDB(true);
            });
            // Counts the client's rows in a table. The table name is written into the SQL text,
            // and the client ID is passed as a parameter.
            Func<string, int> count = table => { var db = new DBManager(); db.fillData("select count(*) from " + table + " where CLIENT_ID=@0", other.Client.ID); return Convert.ToInt32(db.Data.Rows[0][0]); };
            try
            {
                // the tree is built again until it holds the client (a build already running when the client came ignores the call)
                Wait(() => ProgramFixture.Ui(() =>
                {
                    // A client node is named "##CLIENT##" followed by its ID, and Find with true
                    // searches the whole tree.
                    if (Tree.Nodes.Find("##CLIENT##" + other.Client.ID, true).Length > 0) return true;
                    if (!Tree.IsBusy) Program.MainWnd.refreshDB(true);
                    return false;
                }), "the client in the tree");
                other.Group(Tree, "##SESSIONSNODE##"); // expanded, as the user sees the client's entries
                // The client node is fetched again after the expansion.
                TreeNode client = other.ClientNode(Tree);
                ProgramFixture.Ui(() =>
                {
                    Tree.SelectedNode = client;
                    // deleteNode is the tree's private handler, invoked on the selected client
                    // node with the tree as sender.
                    typeof(DBTreeView).GetMethod("deleteNode", Private).Invoke(Tree, new object[] { Tree, EventArgs.Empty });
                });
                // No session of the client may be left.
                Assert.Equal(0, count("BB_READING_SESSION"));
                Assert.Equal(0, count("BB_READING_SCRIPT"));
            }
            finally
            {
                ProgramFixture.Ui(() =>
                {
                    var db = new DBManager();
                    // Cleanup runs whether or not the delete worked: scripts, then sessions, then
                    // the client row.
                    db.fillData("delete from BB_READING_SCRIPT where CLIENT_ID=@0", other.Client.ID);
                    db.fillData("delete from BB_READING_SESSION where CLIENT_ID=@0", other.Client.ID);
                    DBManager.deleteRowFromTable("CLIENTS", "CLIENTID", other.Client.ID);
                    Program.MainWnd.refreshDB(true);
                });
            }
        }

        [Fact]
        public void AClientNodeWhoseRebuildFailsIsShownUnloadedAndTheErrorIsNoticed()
        {
            // Waits for the tree first, so the client node exists before the notice count is
            // taken.
            _data.ClientNode(Tree);
            int before;
            lock (ProgramFixture.Notices) before = ProgramFixture.Notices.Count;
            var db = new DBManager();
            // a game whose session is gone: the rebuild fails on the game's label
            db.fillData("insert into BB_THERAPY_GAME (GAME_ID, CLIENT_ID, TYPE, POINTS, \"TIME\", ASSOCIATED_SESSION_ID) values (@0, @1, 'test', 3, 5, -1)",
                db.getGeneratorValue("GEN_BB_THERAPY_GAME_ID"), _data.Client.ID);
            try
            {
                // The client's node is rebuilt with the flags passed, and the failure must show up
                // as a new notice.
                ProgramFixture.Ui(() => Tree.refreshClientNode(_data.Client.ID, true, true, true));
                Wait(() => { lock (ProgramFixture.Notices) return ProgramFixture.Notices.Count > before; }, "the error's notice");
                TreeNode client = _data.ClientNode(Tree);
                // The node still shows the client as last name, comma, first name.
                Assert.Equal("Tester, Stat", ProgramFixture.Ui(() => client.Text));
                // It must hold only the "#DUMMY#" child, the unloaded state that Group later
                // expands.
                Assert.Equal("#DUMMY#", ProgramFixture.Ui(() => Assert.Single(client.Nodes.Cast<TreeNode>()).Name));
            }
            finally
            {
                // Removes only the inserted game, recognised by its ASSOCIATED_SESSION_ID of -1.
                db.fillData("delete from BB_THERAPY_GAME where CLIENT_ID=@0 and ASSOCIATED_SESSION_ID=-1", _data.Client.ID);
            }
        }

        [Fact]
        public void WithoutSubscriptionASessionWithInputDataOpensOnlyItsStatistics()
        {
            TreeNode sessions = _data.Group(Tree, "##SESSIONSNODE##");
            // A session node is named "##SESSION##" followed by its ID.
            TreeNode node = ProgramFixture.Ui(() => sessions.Nodes.Find("##SESSION##" + _data.SessionID, false)[0]);
            // Visible input data viewers are counted before and after the double click.
            int viewers = ProgramFixture.Ui(() => Program.MainWnd.MdiChildren.OfType<InputDataModuleView>().Count(v => v.Visible));
            StatsDisplay window = ProgramFixture.Ui(() =>
            {
                ((ReadingSession)node.Tag).InputDataStorage = new DeviceInput.InputDataStorage();
                // The node's session was given an empty InputDataStorage just above, and the node
                // is then selected.
                Tree.SelectedNode = node;
                // The module's private double-click handler, called with a click count of 2.
                typeof(StatsModule).GetMethod("_dbTreeViewData_NodeMouseDoubleClick", Private).Invoke(Program.MainWnd.StatisticsModule,
                    new object[] { Tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
                return Program.MainWnd.MdiChildren.OfType<StatsDisplay>().Last();
            });
            int viewersAfter = ProgramFixture.Ui(() => Program.MainWnd.MdiChildren.OfType<InputDataModuleView>().Count(v => v.Visible));
            long shown = window.Session.ID;
            ProgramFixture.Ui(() => window.Close());

            Assert.Equal(_data.SessionID, shown);
            // The double click must not show any extra viewer.
            Assert.Equal(viewers, viewersAfter);
        }

        [Fact]
        public void WithoutSubscriptionTheScriptsAndGamesNodesOfferTheComparisonGreyedOut()
        {
            var click = typeof(StatsModule).GetMethod("treeNodeClicked", Private);
            foreach (string group in new[] { "##SCRIPTSNODE##", "##GAMESNODE##" })
            {
                TreeNode node = _data.Group(Tree, group);
                Button compare = ProgramFixture.Ui(() =>
                {
                    // A single left click on the group node, through the module's private handler.
                    click.Invoke(Program.MainWnd.StatisticsModule, new object[] { Tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
                    // Only the first action button is read.
                    return ((Button[])typeof(StatsModule).GetField("_nodeActionButtons", Private).GetValue(Program.MainWnd.StatisticsModule))[0];
                });

                Assert.Equal(Resource.S_Compare_Session6, compare.Text);
                Assert.False(compare.Enabled);
            }
        }

        [Fact]
        public void DeleteFromTheTreeRemovesASessionAGameAndAScriptButNoSessionOfAScript()
        {
            // The IDs are filled inside the UI lambda below.
            long session = 0, game = 0, played = 0, script = 0;
            ProgramFixture.Ui(() =>
            {
                // A single session, a game with its played session and a one-step script, all for
                // the fixture's client.
                session = StatsData.Save(_data.Square(10, "Single"), 0);
                ReadingSession playedSession = _data.Square(10, Resource.S_TypeModifier_Game);
                var gameSession = new Games.GameSession { ClientID = _data.Client.ID, Type = "Deleted", Points = 1, PlayedTime = new Games.GameTime(0, 0, 10), Options = "" };
                DBManager.saveGameSession(ref playedSession, gameSession);
                game = gameSession.ID;
                played = playedSession.ID;
                script = _data.SaveScript("Standardmessung", DateTime.Now, id => new[] { StatsData.Save(_data.Square(10, "Step 1"), id) });
                Program.MainWnd.refreshDB();
            });
            TreeNode scripts = _data.Group(Tree, "##SCRIPTSNODE##"), sessions = _data.Group(Tree, "##SESSIONSNODE##"), games = _data.Group(Tree, "##GAMESNODE##");
            TreeNode[] delete = ProgramFixture.Ui(() =>
            {
                // The new script's node, found by SCRIPT_ID.
                TreeNode scriptNode = scripts.Nodes.Cast<TreeNode>().First(n => (int)((DataRow)n.Tag)["SCRIPT_ID"] == script);
                // Order: the script's step session first, then the single session and the game,
                // and the script itself last. The game name is matched with its trailing "##", so
                // game 12 cannot match the node of game 123.
                return new[] { scriptNode.Nodes[0], sessions.Nodes.Find("##SESSION##" + session, false)[0],
                               games.Nodes.Cast<TreeNode>().First(n => n.Name.StartsWith("##GAME##" + game + "##")), scriptNode };
            });
            int before;
            lock (ProgramFixture.Notices) before = ProgramFixture.Notices.Count;
            // Counts rows whose key column equals the ID.
            Func<string, string, object, int> count = (table, key, id) => { var db = new DBManager(); db.fillData("select count(*) from " + table + " where " + key + "=@0", id); return Convert.ToInt32(db.Data.Rows[0][0]); };
            // The step session's ID is read before any delete runs.
            var sessionOfScript = ((ReadingSession)delete[0].Tag).ID;
            // as the user does: right-click (selects the node), then Delete
            ProgramFixture.Ui(() => { Tree.SelectedNode = delete[0]; delete[0].ContextMenuStrip.Items[0].PerformClick(); });
            // The step session must survive its own delete.
            Assert.Equal(1, count("BB_READING_SESSION", "SESSION_ID", sessionOfScript));
            // the error box (its text is drawn, not a control's)
            lock (ProgramFixture.Notices) Assert.Single(ProgramFixture.Notices.Skip(before));

            // Each remaining node is deleted through the first item of its context menu.
            foreach (TreeNode node in delete.Skip(1))
                ProgramFixture.Ui(() => { Tree.SelectedNode = node; node.ContextMenuStrip.Items[0].PerformClick(); });

            Assert.Equal(0, count("BB_READING_SESSION", "SESSION_ID", session));
            Assert.Equal(0, count("BB_THERAPY_GAME", "GAME_ID", game));
            Assert.Equal(0, count("BB_READING_SESSION", "SESSION_ID", played));
            Assert.Equal(0, count("BB_READING_SCRIPT", "SCRIPT_ID", script));
            // Deleting the script also removed its step session.
            Assert.Equal(0, count("BB_READING_SESSION", "SESSION_ID", sessionOfScript));
            // Every deleted node must be detached from the tree, with TreeView null.
            Assert.All(delete, node => Assert.Null(ProgramFixture.Ui(() => node.TreeView)));
            // the emptied games group went with its last game: the client's node is rebuilt for the other tests
            ProgramFixture.Ui(() => Program.MainWnd.refreshDB());
        }
    }
}
