/*
 * Drives the running program's client module, database manager and shared client database against
 * a live Firebird server, then checks the resulting rows by querying that database. UI work runs
 * on the program's UI thread through ProgramFixture.Ui. Actions that open confirmation boxes go
 * through ConfirmedUi, which pauses the fixture's cancelling box closer and answers the boxes
 * itself. Each test makes its last names unique with the tick count and deletes its clients at the
 * end through the module. Shared-database tests create their own database file, point the registry
 * value at it, and remove both afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Win32;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The client module's jobs and the database behind them, against the Firebird server and the
    /// database the test command made from 005_NormeZo/database.sql.
    /// </summary>
    [Collection("Program")]
    public class ClientsTests
    {
        private readonly ProgramFixture _fixture;
        /// <summary>
        /// The fixture is kept so ConfirmedUi can reach its private dialog closer.
        /// </summary>
        public ClientsTests(ProgramFixture fixture) { _fixture = fixture; }

        /// <summary>
        /// Goes five folders up from the test assembly's folder to the repository root, where the
        /// schema files lie.
        /// </summary>
        private static string RepoFile(string name) =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ClientsTests).Assembly.Location), "../../../../..", name));

        /// <summary>
        /// A shared client database (schema clientsdb.sql) that another program uses and that holds one client,
        /// inserted by the given SQL with its last name as @l; the program's registry value names it.
        /// </summary>
        private static string SharedDatabaseHolding(string insertClient, string lastName)
        {
            // A new GUID per call, so each test gets its own file.
            string file = "/tmp/normezo-allclients-" + Guid.NewGuid().ToString("N") + ".fdb";
            CreateDatabase(file, RepoFile("005_NormeZo/clientsdb.sql"));
            using (var con = new FbConnection($"User=sysdba;Password=masterkey;Database=127.0.0.1:{file};Charset=UNICODE_FSS"))
            {
                con.Open();
                var cmd = new FbCommand(insertClient, con);
                // The shared row holds the last name as DbPisConverter.toUtf8 converts it.
                cmd.Parameters.AddWithValue("@l", DbPisConverter.toUtf8(lastName));
                cmd.ExecuteNonQuery();
                // The META row marks the database as used by another program.
                new FbCommand("insert into META (ENTITY, VAL) values ('USED_BY', 'BIA')", con).ExecuteNonQuery();
            }
            // The program finds the shared database through this value; callers delete it in their
            // finally blocks.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Normefen\").SetValue("AllClientsDatabasePath", file);
            return file;
        }

        /// <summary>
        /// Searches every nested control and takes the first match; it throws if no control has
        /// that name.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        /// <summary>
        /// Calls the protected OnClick so the Click handlers run even on a form that was never
        /// shown, where PerformClick would do nothing.
        /// </summary>
        private static void Click(Button button) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });

        private static DataTable Query(string sql, params object[] values)
        {
            // A new manager per query; the SQL refers to the values as @0, @1 and so on in order.
            var db = new DBManager();
            db.fillData(sql, values);
            return db.Data;
        }

        /// <summary>Makes a Firebird database through the server from a schema file.</summary>
        private static void CreateDatabase(string path, string schema)
        {
            // An existing file is removed first, because CREATE DATABASE fails on it.
            if (File.Exists(path)) File.Delete(path);
            string script = path + ".sql";
            // One isql run creates the database through the server and then its schema.
            File.WriteAllText(script, $"CREATE DATABASE '127.0.0.1:{path}' USER 'SYSDBA' PASSWORD 'masterkey' DEFAULT CHARACTER SET UTF8;\n" + File.ReadAllText(schema));
            // -q runs quietly, -b stops at the first error, -i reads the script; stderr is
            // captured for the failure message.
            var isql = Process.Start(new ProcessStartInfo("isql-fb", $"-q -b -i {script}") { UseShellExecute = false, RedirectStandardError = true });
            // Reading stderr to the end before waiting avoids a deadlock on a full pipe.
            string errors = isql.StandardError.ReadToEnd();
            isql.WaitForExit();
            File.Delete(script);
            Assert.True(isql.ExitCode == 0, errors);
        }

        /// <summary>
        /// Runs a user action whose confirmation box is answered with OK (or by answer), as a user
        /// would; the fixture's own closer (which cancels) is held meanwhile.
        /// </summary>
        private void ConfirmedUi(Action action, Action<Form> answer = null)
        {
            // The fixture's closer would cancel the boxes this method must confirm, so it is
            // stopped here.
            var closer = (System.Threading.Timer)typeof(ProgramFixture).GetField("_dialogCloser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_fixture);
            closer.Change(Timeout.Infinite, Timeout.Infinite);
            // A tick of the closer that the busy thread pool still holds runs before the action's boxes open.
            var drained = new ManualResetEventSlim();
            // PreferFairness queues the task behind earlier pool work, so its completion shows
            // that a pending closer tick has run.
            System.Threading.Tasks.Task.Factory.StartNew(drained.Set, System.Threading.Tasks.TaskCreationOptions.PreferFairness);
            drained.Wait();
            // Every 50 ms each open modal form is answered on its own thread. Setting DialogResult
            // closes a form shown with ShowDialog; the list is copied because closing forms
            // changes OpenForms, and a form disposed in between is skipped.
            var answerer = new System.Threading.Timer(_ =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    f.BeginInvoke((Action)(() => { if (!f.IsDisposed) { if (answer != null) answer(f); else f.DialogResult = DialogResult.OK; } }));
            }, null, 50, 50);
            // The finally block restarts the closer with a 100 ms due time and period even when
            // the action throws.
            try { ProgramFixture.Ui(action); }
            finally { answerer.Dispose(); closer.Change(100, 100); }
        }

        /// <summary>
        /// Gender is set by list index; index 0 leaves no gender chosen, which the checks test
        /// relies on.
        /// </summary>
        private static void Fill(Form form, string last, string first, int gender, string height, string weight)
        {
            Find<TextBox>(form, "_textBoxLastName").Text = last;
            Find<TextBox>(form, "_textBoxFirstName").Text = first;
            Find<ComboBox>(form, "_comboBoxGender").SelectedIndex = gender;
            Find<TextBox>(form, "_textBoxHeight").Text = height;
            Find<TextBox>(form, "_textBoxWeight").Text = weight;
        }

        /// <summary>
        /// The dialog is never shown: filling it and clicking Add runs its checks and the insert
        /// directly.
        /// </summary>
        private static void AddClient(string last, string first, int gender, string height, string weight) => ProgramFixture.Ui(() =>
        {
            Program.MainWnd.ClientModule.Show(); // the user adds clients from the client module's window
            var dialog = new NewClient(Program.MainWnd.ClientModule);
            Fill(dialog, last, first, gender, height, weight);
            Click(Find<Button>(dialog, "_buttonAdd"));
        });

        [Fact]
        public void ClientIsCreatedLoggedInFoundChangedAndDeletedWithItsSessionsScriptsAndGames()
        {
            string last = "Lifecycle" + Environment.TickCount;
            AddClient(last, "Anna", 2, "175", "72.5");
            DataTable rows = Query("select * from CLIENTS where LASTNAME=@0", last);
            Assert.Single(rows.Rows);
            int id = (int)rows.Rows[0]["CLIENTID"];
            // Height and weight are stored in tenths: 175 becomes 1750 and 72.5 becomes 725.
            Assert.Equal(1750, rows.Rows[0]["HEIGHT"]);
            Assert.Equal(725, rows.Rows[0]["WEIGHT"]);
            // New clients are logged in: the active client and the window title name them.
            lock (ProgramFixture.Notices) Assert.True(Program.MainWnd.ActiveClient != null, string.Join(" | ", ProgramFixture.Notices));
            Assert.Equal(id, Program.MainWnd.ActiveClient.ID);
            Assert.Contains("Anna " + last, ProgramFixture.Ui(() => Program.MainWnd.Text));

            ClientModule module = Program.MainWnd.ClientModule;
            DataGridView grid = module.dgvProbands;
            // The shown grid keeps the columns as the module arranges them (Mono binds it again when shown).
            Assert.Equal(new[] { "LASTNAME", "FIRSTNAME", "CUSTOMPATIENTID", "BIRTHDAY", "CLIENTID" }, ProgramFixture.Ui(() =>
                grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Select(c => c.Name).ToArray()));
            // The search text is upper case, so a match also shows that the search ignores case;
            // -1 means other than exactly one row was selected.
            int selected = ProgramFixture.Ui(() =>
            {
                Find<TextBox>(module, "_textBoxFind").Text = last.ToUpper();
                Click(Find<Button>(module, "_buttonFind"));
                return grid.SelectedRows.Count == 1 ? (int)grid.SelectedRows[0].Cells["CLIENTID"].Value : -1;
            });
            Assert.Equal(id, selected);

            // Change: the edit window shows the selected client and writes the changed fields.
            ConfirmedUi(() =>
            {
                Click(Find<Button>(module, "_buttonUpdate"));
                // Update opens a ChangedPatient MDI child; Last takes the newest one.
                Form edit = Program.MainWnd.MdiChildren.OfType<ChangedPatient>().Last();
                Assert.Equal(last, Find<TextBox>(edit, "_textBoxLastName").Text);
                Find<TextBox>(edit, "_textBoxFirstName").Text = "Berta";
                Find<TextBox>(edit, "_textBoxWeight").Text = "80";
                Click(Find<Button>(edit, "_buttonAdd"));
            });
            rows = Query("select FIRSTNAME, WEIGHT, HEIGHT from CLIENTS where CLIENTID=@0", id);
            Assert.Equal("Berta", rows.Rows[0]["FIRSTNAME"]);
            // Weight 80 is stored as 800, and the unchanged height stays 1750.
            Assert.Equal(800, rows.Rows[0]["WEIGHT"]);
            Assert.Equal(1750, rows.Rows[0]["HEIGHT"]);

            // A session, a script and a game of the client, then delete it.
            var db = new DBManager();
            // A session, a script and a game of the client are inserted with generator ids plus a
            // constant, in one committed transaction, so the delete has dependent rows to remove.
            using (var tx = db.NewTransaction())
            {
                foreach (string sql in new[] {
                    "insert into BB_READING_SESSION (STARTTIME, CLIENT_ID, SESSION_ID, SESSIONTYPE) values (1, @c, gen_id(GEN_BB_READING_SESSION_ID, 1) + 100000, 0)",
                    "insert into BB_READING_SCRIPT (SCRIPT_ID, CLIENT_ID, NAME, STARTTIME) values (gen_id(GEN_BB_READING_SCRIPT_ID, 1) + 100000, @c, 'test', 1)",
                    "insert into BB_THERAPY_GAME (GAME_ID, CLIENT_ID, TYPE, POINTS, \"TIME\") values (gen_id(GEN_BB_THERAPY_GAME_ID, 1) + 100000, @c, 'test', 1, 1)" })
                {
                    var cmd = new FbCommand(sql, tx.Connection, tx);
                    cmd.Parameters.AddWithValue("@c", id);
                    cmd.ExecuteNonQuery();
                }
                tx.Commit();
            }
            ConfirmedUi(() =>
            {
                // The client is logged out and then selected again for deletion; afterwards no
                // client is active.
                Click(Find<Button>(module, "_buttonLogout"));
                module.selectClient(id);
                Click(Find<Button>(module, "_buttonDelete"));
            });
            Assert.Null(Program.MainWnd.ActiveClient);
            // Each string ends in the id column, so "=@0" completes the where clause; the string
            // also serves as the failure message.
            foreach (string table in new[] { "CLIENTS where CLIENTID", "BB_READING_SESSION where CLIENT_ID", "BB_READING_SCRIPT where CLIENT_ID", "BB_THERAPY_GAME where CLIENT_ID" })
                Assert.True(Query("select * from " + table + "=@0", id).Rows.Count == 0, table);
        }

        [Fact]
        public void UpdateOfARestoredClientChangesThatClientOnly()
        {
            string last = "Restored" + Environment.TickCount;
            AddClient(last, "Ada", 2, "160", "60");
            AddClient(last, "Bea", 2, "170", "70");
            // Ordered by id, so ids[0] is the first client added.
            int[] ids = Query("select CLIENTID from CLIENTS where LASTNAME=@0 order by CLIENTID", last).Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
            ClientModule module = Program.MainWnd.ClientModule;
            ConfirmedUi(() =>
            {
                module.selectClient(ids[0]); // as MainWindow_Load restores the last session's client
                Click(Find<Button>(module, "_buttonUpdate"));
                Form edit = Program.MainWnd.MdiChildren.OfType<ChangedPatient>().Last();
                Find<TextBox>(edit, "_textBoxWeight").Text = "65";
                module.selectClient(ids[1]); // the user picks another client while the edit window is open
                Click(Find<Button>(edit, "_buttonAdd"));
            });
            DataTable rows = Query("select FIRSTNAME, WEIGHT from CLIENTS where LASTNAME=@0 order by CLIENTID", last);
            // Only the client opened for editing changes: the first client's 65 is stored as 650,
            // and the second keeps 700 although it was selected before saving.
            Assert.Equal(new object[] { "Ada", 650, "Bea", 700 }, rows.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            ConfirmedUi(() =>
            {
                Click(Find<Button>(module, "_buttonLogout"));
                // Clean-up: both clients are deleted through the module.
                foreach (int id in ids) { module.selectClient(id); Click(Find<Button>(module, "_buttonDelete")); }
            });
        }

        [Fact]
        public void ClientDeletedFromTheStatisticsModuleLeavesTheClientList()
        {
            string last = "FromStats" + Environment.TickCount;
            AddClient(last, "Cleo", 2, "160", "60");
            AddClient(last, "Dora", 2, "170", "70");
            int[] ids = Query("select CLIENTID from CLIENTS where LASTNAME=@0 order by CLIENTID", last).Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
            ConfirmedUi(() =>
            {
                Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonLogout"));
                StatsModule stats = Program.MainWnd.StatisticsModule;
                // Deletes the first client through the statistics module; the second must remain.
                stats.deleteClientData(stats, ids[0], last, "Cleo");
            });
            // Only the second client may remain under this last name.
            Assert.Equal(new[] { "Dora" }, Query("select FIRSTNAME from CLIENTS where LASTNAME=@0", last).Rows.Cast<DataRow>().Select(r => (string)r[0]));
            ConfirmedUi(() => { Program.MainWnd.ClientModule.selectClient(ids[1]); Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonDelete")); });
        }

        [Fact]
        public void NewClientChecksRefuseAMissingGenderAndNonNumericHeightAndWarnAbove125Kg()
        {
            string last = "Checks" + Environment.TickCount;
            // Cleared so the assertions see only this test's notices.
            lock (ProgramFixture.Notices) ProgramFixture.Notices.Clear();
            // A missing gender and then a non-numeric height are each refused, so neither call
            // stores a row.
            AddClient(last, "Carl", 0, "180", "70");
            AddClient(last, "Carl", 1, "tall", "70");
            Assert.Empty(Query("select * from CLIENTS where LASTNAME=@0", last).Rows);
            // 130 kg only triggers a warning; the client is stored with weight 1300.
            AddClient(last, "Carl", 1, "180", "130");
            DataTable rows = Query("select * from CLIENTS where LASTNAME=@0", last);
            lock (ProgramFixture.Notices)
            {
                Assert.Contains(ProgramFixture.Notices, n => n.Contains(Resource.S_NewPatient_NoGender));
                Assert.Contains(ProgramFixture.Notices, n => n.Contains(Program.Resource.GetString("S_NewPatient_Height_Warning", Program.Culture)));
                Assert.Contains(ProgramFixture.Notices, n => n.Contains(Resource.S_NewPatient_TooLongIntWarning_Weight));
            }
            Assert.Equal(1300, ((DataRow)Assert.Single(rows.Rows))["WEIGHT"]);
            int id = (int)rows.Rows[0]["CLIENTID"];
            ConfirmedUi(() =>
            {
                Program.MainWnd.ClientModule.selectClient(id);
                Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonLogout"));
                Program.MainWnd.ClientModule.selectClient(id);
                Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonDelete"));
            });
        }

        [Fact]
        public void CheckDbLeavesTheShippedSchemaAtTheNewestVersion()
        {
            // a client stored with a negative id is given a free positive one
            string last = "Negative" + Environment.TickCount;
            // Query is used here only to run the insert; the id -3 is negative on purpose.
            Query("insert into CLIENTS (CLIENTID, FIRSTNAME, LASTNAME) values (-3, 'Neg', @0)", last);
            DBManager.checkDB();
            // The program's single META row must hold the newest version.
            DataTable meta = Query("select DB_VERSION from META where PROGRAM_NAME=@0", "EvdeTia Pro");
            Assert.Equal(DBManager.NewestDatabaseVersion, ((DataRow)Assert.Single(meta.Rows))[0]);
            // The same client, still the only one with this last name, must now have a positive
            // id.
            int id = Convert.ToInt32(((DataRow)Assert.Single(Query("select CLIENTID from CLIENTS where LASTNAME=@0", last).Rows))[0]);
            Assert.True(id > 0);
            DBManager.deleteRowFromTable("CLIENTS", "CLIENTID", id);
        }

        [Fact]
        public void CalibrationImportStoresASystemCalibrationAndOnlyANewerOneReplacesIt()
        {
            string file = Path.Combine(Path.GetTempPath(), "normezo-calibration.csv");
            // German headers: three leading columns and then X and Y for points 2 to 6, ten value
            // columns in all.
            string header = "Name;Startzeit;Name;" + string.Join(";", Enumerable.Range(2, 5).SelectMany(i => new[] { $"Schwerpunkt {i} X (mm)", $"Schwerpunkt {i} Y (mm)" }));
            string device = "TEST" + Environment.TickCount;
            // The newest system calibration of a device, an older one of the same device, and a
            // non-calibration row of a second device.
            File.WriteAllLines(file, new[] { header,
                device + ";01.02.2020 10:00:00;Systemkalibrierung;1,5;2;3;4;5;6;7;8;9;10", // German decimal comma
                device + ";01.02.2019 10:00:00;Systemkalibrierung;9;9;9;9;9;9;9;9;9;9",
                device + "X;01.02.2020 10:00:00;Messung;1;2;3;4;5;6;7;8;9;10" });
            try
            {
                // Worked example: columns 2 to 6 hold (1.5, 2), (3, 4), (5, 6), (7, 8), (9, 10),
                // and the result is in the order M, LT, LB, RT, RB. All nines would show that the
                // older row replaced the newer.
                DBManager.ImportCalibrationData(file);
                // Columns 2..6 are MX/MY, LTX/LTY, RBX/RBY, LBX/LBY, RTX/RTY; the older row is left out.
                Assert.Equal(new float[] { 1.5f, 2, 3, 4, 7, 8, 9, 10, 5, 6 }, DBManager.getSystemCalibrationValues(device));
                // The row not marked as a system calibration stores nothing for its device.
                Assert.Empty(Query("select * from SYSTEMCALIBRATION where DEVICEID=@0", device + "X").Rows);
            }
            finally
            {
                // Removed in finally so a failed assertion leaves no calibration row behind.
                DBManager.deleteRowFromTable(DBManager.TableSystemCalibration, "DEVICEID", device);
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportOfASecondDatabaseAddsItsClientWithSessionAndGameAndReportsIt()
        {
            string file = "/tmp/normezo-import-" + Guid.NewGuid().ToString("N") + ".fdb"; // not shared with another run on this machine
            // Built from the program's own schema, so the file is a second database of the same
            // kind.
            CreateDatabase(file, RepoFile("005_NormeZo/database.sql"));
            string last = "Imported" + Environment.TickCount;
            using (var con = new FbConnection($"User=sysdba;Password=masterkey;Database=127.0.0.1:{file};Charset=UNICODE_FSS"))
            {
                con.Open();
                // Client 1 with one session and one game linked to that session.
                foreach (string sql in new[] {
                    "insert into CLIENTS (CLIENTID, FIRSTNAME, LASTNAME, BIRTHDAY, GENDER, HEIGHT, WEIGHT, CUSTOMPATIENTID) values (1, 'Dora', @l, '1970-01-02', 2, 1650, 600, '')",
                    "insert into BB_READING_SESSION (STARTTIME, CLIENT_ID, SESSION_ID, SESSIONTYPE, NOTES) values (5, 1, 1, 0, '')",
                    "insert into BB_THERAPY_GAME (GAME_ID, CLIENT_ID, TYPE, POINTS, \"TIME\", ASSOCIATED_SESSION_ID) values (1, 1, 'test', 3, 5, 1)" })
                {
                    var cmd = new FbCommand(sql, con);
                    cmd.Parameters.AddWithValue("@l", last);
                    cmd.ExecuteNonQuery();
                }
            }

            // The current client module is captured to check that the import replaces it.
            ClientModule replaced = ProgramFixture.Ui(() => Program.MainWnd.ClientModule);
            ProgramFixture.Ui(() =>
            {
                MainWindow.ImportDbList.Add(file);
                Program.MainWnd.DatabaseImportProgress.Show();
                // The button is disabled so its re-enabling marks the end of the import, polled
                // below for up to 60 s.
                Program.MainWnd.DatabaseImportProgress.button1.Enabled = false;
                // Set because BackgroundWorker.ReportProgress throws when progress reporting is
                // off.
                Program.MainWnd.backgroundWorkerImportDB.WorkerReportsProgress = true;
                Program.MainWnd.backgroundWorkerImportDB.RunWorkerAsync();
            });
            var until = DateTime.Now.AddSeconds(60);
            while (!ProgramFixture.Ui(() => Program.MainWnd.DatabaseImportProgress.button1.Enabled) && DateTime.Now < until)
                Thread.Sleep(100);
            // The import report must name the imported client.
            Assert.Contains(last, ProgramFixture.Ui(() => Program.MainWnd.DatabaseImportProgress.richTextBox1.Text));
            ProgramFixture.Ui(() => Program.MainWnd.DatabaseImportProgress.Hide());
            Assert.True(replaced.IsDisposed); // the client module made anew for the imported clients replaces it

            // The client gets a new id here; its height 1650 is kept, and its session and game
            // follow it.
            DataTable rows = Query("select CLIENTID, HEIGHT from CLIENTS where LASTNAME=@0", last);
            Assert.Equal(1650, ((DataRow)Assert.Single(rows.Rows))["HEIGHT"]);
            int id = (int)rows.Rows[0]["CLIENTID"];
            Assert.Single(Query("select * from BB_READING_SESSION where CLIENT_ID=@0", id).Rows);
            Assert.Single(Query("select * from BB_THERAPY_GAME where CLIENT_ID=@0", id).Rows);
            ConfirmedUi(() =>
            {
                Program.MainWnd.ClientModule.selectClient(id);
                Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonDelete"));
            });
            File.Delete(file);
        }

        [Fact]
        public void SharedClientDatabaseExchangesOneClientEachWayButTheUnsubscribedProgramKeepsExportOff()
        {
            // The gate as the program stands here: no service subscription, so no export choice.
            Assert.False(Program.License.IsServiceSubscriptionLicenseValid);
            // The dialog is created but not shown, only to read whether its export box is enabled.
            Assert.False(ProgramFixture.Ui(() => Find<CheckBox>(new NewClient(Program.MainWnd.ClientModule), "_checkBoxExport").Enabled));

            string last = "Shared" + Environment.TickCount;
            // The shared client is stored with weight 900 and height 1900 in tenths.
            string file = SharedDatabaseHolding("insert into CLIENTS (LASTNAME, FIRSTNAME, BIRTHDAY, GENDER, WEIGHT, HEIGHT, ZIPCODE) values (@l, 'Emil', '1980-03-04', 1, 900, 1900, 0)", last + "In");
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Normefen\");
            // A separate ClientsDb, closed in finally, not the program's own.
            var clientsDb = new ClientsDb();
            try
            {
                clientsDb.connectToDatabase();
                Assert.True(clientsDb.isDbConnected());
                Assert.True(clientsDb.isExchangePossible());

                // Export: a released local row goes to the shared table as it is stored.
                DataRow row = DBManager.getClients().Data.NewRow();
                // A new row with the local client table's columns, never added to that table.
                row["FIRSTNAME"] = "Emma"; row["LASTNAME"] = last + "Out"; row["BIRTHDAY"] = new DateTime(1990, 5, 6);
                row["GENDER"] = 2; row["HEIGHT"] = 1700; row["WEIGHT"] = 650; row["ZIPCODE"] = 0; row["DBPISVISIBLE"] = true; row["DBPISID"] = -1;
                // Returns the id of the row in the shared table; it must be positive.
                int sharedId = clientsDb.updateDb(row);
                Assert.True(sharedId > 0);
                using (var con = new FbConnection($"User=sysdba;Password=masterkey;Database=127.0.0.1:{file};Charset=UNICODE_FSS"))
                {
                    con.Open();
                    var read = new FbCommand("select WEIGHT, HEIGHT, NB_REFERENCES from CLIENTS where CLIENTID=@0", con);
                    read.Parameters.AddWithValue("@0", sharedId);
                    using (var r = read.ExecuteReader())
                    {
                        Assert.True(r.Read());
                        // Values arrive unchanged, and the row counts one reference.
                        Assert.Equal(650, r.GetInt32(0)); Assert.Equal(1700, r.GetInt32(1)); Assert.Equal(1, r.GetInt32(2));
                    }
                }

                // The exported row is deleted again so only the other program's client is left to
                // import.
                clientsDb.deleteClientFromDb(sharedId);
                Assert.DoesNotContain(clientsDb.getAllClients(), c => c.getDbClientId() == sharedId);
                // Import: the other program's client arrives in the client module in tenths.
                ProgramFixture.Ui(() => clientsDb.importFromAllClientsDatabase(ClientsDb.SynchronizationMode.UseOnlyUsableClients));
                // The imported client keeps 1900 and 900 unchanged.
                DataTable imported = Query("select CLIENTID, HEIGHT, WEIGHT, DBPISID from CLIENTS where LASTNAME=@0", last + "In");
                Assert.Equal(1900, ((DataRow)Assert.Single(imported.Rows))["HEIGHT"]);
                Assert.Equal(900, imported.Rows[0]["WEIGHT"]);
                // It stays linked to its shared row.
                Assert.Equal(clientsDb.getAllClients().Single(c => c.getLastName() == last + "In").getDbClientId(), Convert.ToInt32(imported.Rows[0]["DBPISID"]));

                int id = (int)imported.Rows[0]["CLIENTID"];
                ConfirmedUi(() =>
                {
                    Program.MainWnd.ClientModule.selectClient(id);
                    Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonDelete"));
                });
            }
            finally
            {
                // Clean-up runs even after a failure: the connection, the registry value and the
                // file.
                clientsDb.close();
                key.DeleteValue("AllClientsDatabasePath");
                File.Delete(file);
            }
        }

        [Fact]
        public void FirstContactWithTheSharedClientDatabaseImportsItsClientsWhenImportIsTicked()
        {
            string last = "FirstContact" + Environment.TickCount;
            // The shared client carries a modification date and program.
            string file = SharedDatabaseHolding("insert into CLIENTS (LASTNAME, FIRSTNAME, BIRTHDAY, GENDER, WEIGHT, HEIGHT, ZIPCODE, MODIFY_DATE, MODIFY_PROG) values (@l, 'Frida', '1975-06-07', 2, 600, 1600, 0, '2020-01-01', 'BIA')", last);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Normefen\");
            var settings = Properties.Settings.Default;
            // Saved so finally can restore the user's settings.
            bool import = settings.ClientsDb_AutomaticImport, contact = settings.ClientsDb_ShouldContact;
            try
            {
                // A start as the main window makes it; the user ticks the export of existing clients and the import.
                Program.clientsDb_Initialize();
                // Set so first contact asks the user.
                settings.ClientsDb_ShouldContact = true;
                // Each modal box seen gets both boxes ticked and OK clicked.
                ConfirmedUi(() => { Program.clientsDb_FirstContact(); Program.clientsDb_Synchronize(true); }, f =>
                {
                    Find<CheckBox>(f, "_checkBoxExportOld").Checked = Find<CheckBox>(f, "_checkBoxImport").Checked = true;
                    Click(Find<Button>(f, "_buttonOK"));
                });
                // Exactly one local client with this last name shows that the import ran.
                int id = (int)((DataRow)Assert.Single(Query("select CLIENTID from CLIENTS where LASTNAME=@0", last).Rows))["CLIENTID"];
                ConfirmedUi(() =>
                {
                    Program.MainWnd.ClientModule.selectClient(id);
                    Click(Find<Button>(Program.MainWnd.ClientModule, "_buttonDelete"));
                });
            }
            finally
            {
                ((ClientsDb)typeof(Program).GetField("_clientsDb", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).close();
                key.DeleteValue("AllClientsDatabasePath");
                Program.clientsDb_Initialize(); // not connected, as the fixture started
                // Save persists the restored settings.
                settings.ClientsDb_AutomaticImport = import; settings.ClientsDb_ShouldContact = contact; settings.Save();
                File.Delete(file);
            }
        }
    }
}
