/*
 * Shell finds the main window's items and controls by name and waits on conditions, and the tests
 * use it to press toolbar, menu and quick buttons as a user would. UI steps run through
 * ProgramFixture.Ui on the window's thread. Modal notices are checked by counting the texts the
 * fixture recorded, taken before an action and compared after, because the shared program keeps
 * notices from earlier tests. Tests that change settings, files, clients or connections put them
 * back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NormeZo.ExternConnectors;
using NormeZo.Properties;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>What a user reaches in the main window: its menus, buttons and right-click menu.</summary>
    internal static class Shell
    {
        public static MainWindow Window => Program.MainWnd;

        /// <summary>A toolbar or menu item of the main window, or of its right-click menu.</summary>
        public static ToolStripItem Item(string name)
        {
            // Controls.Find searches all descendants; indexing the empty result throws when no
            // toolbar has that name.
            ToolStrip bar = (ToolStrip)Window.Controls.Find("_toolStripMainMenu", true)[0];
            // Toolbar items come before the right-click menu's, so First returns the toolbar's
            // item when both hold that name. A name found in neither throws
            // InvalidOperationException.
            return items(bar.Items).Concat(items(Window.ContextMenuStrip.Items)).First(i => i.Name == name);
        }

        /// <summary>
        /// Flattens depth-first: each item is followed by all items of its drop-down at any depth,
        /// so submenu entries are found too. Items without a drop-down yield only themselves.
        /// </summary>
        private static IEnumerable<ToolStripItem> items(ToolStripItemCollection collection) =>
            collection.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? items(d.DropDownItems) : new ToolStripItem[0]));

        /// <summary>
        /// The first match among nested controls is cast to T; a control of another type throws
        /// InvalidCastException.
        /// </summary>
        public static T Control<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

        /// <summary>
        /// Every descendant, each followed by its own descendants; the parent itself is not
        /// included.
        /// </summary>
        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// The text must match exactly, case included; this reaches dialog controls by their shown
        /// text rather than their name.
        /// </summary>
        public static T ByText<T>(Control parent, string text) where T : Control => All(parent).OfType<T>().First(c => c.Text == text);

        /// <summary>
        /// Read under the same lock the fixture's timer takes when it adds a notice. A notice
        /// counts when it contains the text, so longer notices still match.
        /// </summary>
        public static int NoticeCount(string text)
        {
            lock (ProgramFixture.Notices) return ProgramFixture.Notices.Count(n => n.Contains(text));
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or the time is up. It then returns one last
        /// evaluation, so a condition that turns true at the deadline still passes.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(50);
            return condition();
        }
    }

    [Collection("Program")]
    public class MainWindowTests
    {
        private static MainWindow W => Shell.Window;

        [Fact]
        public void ModuleButtonsAndQuickButtonsOpenWhatTheyName()
        {
            ProgramFixture.Ui(() =>
            {
                // Each item is pressed right after Close all, so the module found visible can only
                // have been opened by that item.
                var modules = new Dictionary<string, Form> { { "_btnModClient", W.ClientModule }, { "_btnModRead", W.ReadModule },
                    { "_btnModTraining", W.TrainingsModule }, { "_btnModStats", W.StatisticsModule } };
                foreach (var pair in modules)
                {
                    Shell.Item("alleSchließenToolStripMenuItem").PerformClick();
                    Shell.Item(pair.Key).PerformClick();
                    Assert.True(pair.Value.Visible, pair.Key);
                }

                Shell.Item("alleSchließenToolStripMenuItem").PerformClick();
                Shell.Control<Button>(W, "_buttonQuickClient").PerformClick();
                Assert.True(W.ClientModule.Visible);
            });

            // Without a client the reading asks for one (and is not started), the statistics say so
            // (both in the same words).
            Assert.Null(W.ActiveClient);
            // Taken before both quick buttons: the same notice text is expected once from the
            // reading and once from the statistics, hence the +2 below.
            int noClient = Shell.NoticeCount(Resource.S_StatsModule_NoClientWarning);
            ProgramFixture.Ui(() => Shell.Control<Button>(W, "_buttonQuickRead").PerformClick());
            ProgramFixture.Ui(() => Shell.Control<Button>(W, "_buttonQuickStatistics").PerformClick());
            Assert.True(W.ReadModule.Visible);
            // The read module opens, but without a client its reading stays off.
            Assert.False(W.ReadModule.isRunningReading);
            Assert.Equal(noClient + 2, Shell.NoticeCount(Resource.S_StatsModule_NoClientWarning));
        }

        [Fact]
        public void OptionsDialogSavesOnOkOnlyAndSetsTheQuickButtons()
        {
            // The setting at the start, restored and reapplied to the window in finally.
            bool shown = Settings.Default.MW_ShowQuickButtons;
            try
            {
                ProgramFixture.Ui(() =>
                {
                    Control quickButtons = Shell.Control<Control>(W, "_groupBoxQuickButtons");
                    Form dialog = W.OptionsDialog;
                    Shell.Item("_btnOptions").PerformClick();
                    // The options dialog is kept by the window and reused, so the checkbox found
                    // here is the same one on every later opening.
                    CheckBox box = Shell.ByText<CheckBox>(dialog, "Show quick buttons");
                    Assert.True(dialog.Visible);
                    Assert.Equal(shown, box.Checked);

                    box.Checked = !shown;
                    // Cancel must close the dialog without writing the changed box back to the
                    // setting.
                    Shell.ByText<Button>(dialog, "Cancel").PerformClick();
                    Assert.False(dialog.Visible);
                    Assert.Equal(shown, Settings.Default.MW_ShowQuickButtons);

                    // Each pass checks that the box shows the opposite of the value about to be
                    // saved, saves it with OK, and expects both the setting and the quick-button
                    // group to follow.
                    foreach (bool value in new[] { false, true })
                    {
                        Shell.Item("_btnOptions").PerformClick();
                        Assert.Equal(!value, box.Checked);
                        box.Checked = value;
                        Shell.ByText<Button>(dialog, "OK").PerformClick();
                        Assert.Equal(value, Settings.Default.MW_ShowQuickButtons);
                        Assert.Equal(value, quickButtons.Visible);
                    }
                });
            }
            finally
            {
                Settings.Default.MW_ShowQuickButtons = shown;
                // Reapplied on the window's thread so the group's visibility matches the restored
                // setting again.
                ProgramFixture.Ui(() => W.SetQuickButtons());
            }
        }

        [Fact]
        public void InfoWindowShowsVersionAndLicenceState()
        {
            ProgramFixture.Ui(() =>
            {
                Shell.Item("_btnInfo").PerformClick();
                // Single fails unless exactly one info window is open, so it is closed before the
                // assertions.
                InfoWindow info = Application.OpenForms.OfType<InfoWindow>().Single();
                // The texts of all nested controls are joined, so the version and the licence
                // wording are found whatever label holds them.
                string text = string.Join("\n", Shell.All(info).Select(c => c.Text));
                info.Close();
                Assert.Contains(Program.Version, text);
                Assert.Contains("Light version", text);
            });
        }

        [Fact]
        public void ProblemReportCopiesTheTraceLog()
        {
            // A folder unique to this run, so the one report written can be picked with Single.
            string folder = Path.Combine(Path.GetTempPath(), "normezo-report-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string exportFolder = Settings.Default.TraceLogExportDirectory;
            int copied = Shell.NoticeCount(Resource.S_MainWindow_ErrorLogCopy);
            try
            {
                Settings.Default.TraceLogExportDirectory = folder;
                ProgramFixture.Ui(() =>
                {
                    // Accepts the save dialog with the name it proposes, in the folder remembered last.
                    W.BeginInvoke((Action)(() => Application.OpenForms.Cast<Form>().Last(f => f.Modal).AcceptButton.PerformClick()));
                    Shell.Item("fehlerDateiErzeugenToolStripMenuItem").PerformClick();
                });
                string report = Directory.GetFiles(folder).Single();
                string firstLine = read(report).Split('\n')[0];
                Assert.StartsWith("Problembericht - " + Program.AppName + " - ", Path.GetFileName(report));
                // The trace log goes on growing (other programs write it too): its first line is compared.
                Assert.True(firstLine.Length > 0);
                Assert.StartsWith(firstLine, read(Program.CommonAppFolderPath + "tracelog.txt"));
                Assert.Equal(copied + 1, Shell.NoticeCount(Resource.S_MainWindow_ErrorLogCopy));
            }
            finally
            {
                Settings.Default.TraceLogExportDirectory = exportFolder;
                // Saved so that the restored folder, not the temporary one, is what persists.
                Settings.Default.Save();
                Directory.Delete(folder, true);
            }
        }

        private static string read(string file)
        {
            // FileShare.ReadWrite lets the file be read while other writers still hold it open.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void ArrangeCommandsLayTheOpenModulesOut()
        {
            ProgramFixture.Ui(() =>
            {
                Shell.Item("alleSchließenToolStripMenuItem").PerformClick();
                Shell.Item("_btnModRead").PerformClick();
                Shell.Item("_btnModStats").PerformClick();
                Form a = W.ReadModule, b = W.StatisticsModule;

                Shell.Item("nebeneinanderToolStripMenuItem").PerformClick();
                Assert.True(a.Top == b.Top && a.Left != b.Left, "side by side");
                Shell.Item("gestapeltToolStripMenuItem").PerformClick();
                Assert.True(a.Left == b.Left && a.Top != b.Top, "stacked");
                Shell.Item("überlappendToolStripMenuItem").PerformClick();
                // Side by side means the same top and different lefts; stacked means the same left
                // and different tops. Cascaded windows differ in both, and one lies down and right
                // of the other: lefts 0 and 20 with tops 0 and 20 give signs -1 and -1.
                Assert.True(a.Left != b.Left && a.Top != b.Top && Math.Sign(a.Left - b.Left) == Math.Sign(a.Top - b.Top), "cascaded");
            });
        }

        [Fact]
        public void CloseAllHidesTheModulesAndClosesOtherWindows()
        {
            ProgramFixture.Ui(() =>
            {
                // A plain child of the main window, used to tell closed windows from the modules,
                // which are only hidden.
                Form other = new Form { MdiParent = W };
                other.Show();
                Shell.Item("_btnModRead").PerformClick();
                Shell.Item("_btnModTraining").PerformClick();

                Shell.Item("alleSchließenToolStripMenuItem").PerformClick();

                Assert.True(other.IsDisposed);
                foreach (Form module in new Form[] { W.ClientModule, W.ReadModule, W.TrainingsModule, W.StatisticsModule })
                    Assert.True(!module.Visible && !module.IsDisposed, module.Name);
                // The hidden dialogs the main window keeps stay usable.
                Assert.False(W.OptionsDialog.IsDisposed || W.DatabaseImportProgress.IsDisposed);
                // Opening the reading again shows that a hidden module still opens after Close
                // all.
                Shell.Item("_btnModRead").PerformClick();
            });
        }

        [Fact]
        public void SplashShowsTheLicenceLinesAndClosesItself()
        {
            SplashScreen splash = null;
            ProgramFixture.Ui(() =>
            {
                splash = new SplashScreen(100, true, W);
                splash.Show();
            });
            string lines = ProgramFixture.Ui(() => Shell.Control<Label>(splash, "_labelAddons").Text);
            Assert.Contains(Resource.S_SplashScreen_LightVersion, lines);
            // Each add-on line is expected in its unlicensed wording: its second part, a space,
            // then the unlicensed text.
            Assert.Contains(Resource.S_SplashScreen_labelAddon1_Text_Part_2 + " " + Resource.S_SplashScreen_labelAddon1_Unlicensed_Text, lines);
            Assert.Contains(Resource.S_SplashScreen_labelAddon2_Text_Part_2 + " " + Resource.S_SplashScreen_labelAddon2_Unlicensed_Text, lines);
            // IsDisposed is read on the window's thread on each poll, within WaitFor's default ten
            // seconds.
            Assert.True(Shell.WaitFor(() => ProgramFixture.Ui(() => splash.IsDisposed)), "the splash did not close");
        }

        [Fact]
        public void DiagnosticManagerRequestIsTakenAndItsClientCreated()
        {
            ConnectorToDiagnosticManager manager = Program.ConnectorToDiagnosticManager;
            string folder = Path.Combine(Path.GetTempPath(), "normezo-dm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The request as the diagnostic manager (stubs/DiagnosticManagerStandIn) writes it.
            string written = Path.Combine(folder, "standin");
            // The helper program that writes requests runs to completion first. Its file is then
            // copied into the polled folder under new names, so the test controls when each
            // request appears.
            Process.Start(new ProcessStartInfo("mono", $"\"{TcpIpGameTests.standInPath("DiagnosticManagerStandIn")}\" \"{written}\" Dia Handshake 1971-02-03 Female DM-7")
                { UseShellExecute = false, RedirectStandardInput = true }).WaitForExit();
            // Single fails unless exactly one mbp*.xml request was written.
            string request = File.ReadAllText(Directory.GetFiles(written, "mbp*.xml").Single());
            // The window's private handler is bound by reflection, because the test connects the
            // connector itself instead of the window's load doing it.
            var handler = (ConnectorToDiagnosticManager.ChangeClientEventHandler)Delegate.CreateDelegate(typeof(ConnectorToDiagnosticManager.ChangeClientEventHandler),
                W, typeof(MainWindow).GetMethod("changeClientByDiagnosticManager", BindingFlags.Instance | BindingFlags.NonPublic));
            int changed = Shell.NoticeCount(Resource.S_ChangeClient_Success);
            try
            {
                File.WriteAllText(Path.Combine(folder, "mbp20260101120000.xml"), request);
                // As MainWindow_Load does when the diagnostic manager started the program.
                ProgramFixture.Ui(() =>
                {
                    manager.HandshakeDirectory = folder;
                    manager.IsConnected = true;
                    manager.ChangeClientEvent += handler;
                    manager.StartPolling();
                });
                // Checked with no wait: the first request must already be taken and its file
                // removed when StartPolling returns.
                Assert.Empty(Directory.GetFiles(folder, "mbp*.xml"));
                Assert.Equal(changed + 1, Shell.NoticeCount(Resource.S_ChangeClient_Success));
                DBManager clients = new DBManager();
                // The parameters @0 and @1 take the two names in order.
                clients.fillData("SELECT CLIENTID, BIRTHDAY, CUSTOMPATIENTID FROM CLIENTS WHERE FIRSTNAME = @0 AND LASTNAME = @1", "Dia", "Handshake");
                Assert.Equal(new DateTime(1971, 2, 3), (DateTime)clients.Data.Rows.Cast<System.Data.DataRow>().Single()["BIRTHDAY"]);
                Assert.Equal("DM-7", clients.Data.Rows[0]["CUSTOMPATIENTID"]);
                // The requested client is logged in.
                int id = (int)clients.Data.Rows[0]["CLIENTID"];
                Assert.Equal(id, ProgramFixture.Ui(() => W.ActiveClient == null ? -1 : W.ActiveClient.ID));
                Assert.True(manager.IsLogging);
                Assert.Contains(Resource.S_WithDiagnosticManagerConnected, ProgramFixture.Ui(() => W.Text));

                // A request for the client already active is taken without a change.
                File.WriteAllText(Path.Combine(folder, "mbp20260101120100.xml"), request);
                // Later requests are found by the running polling, not by StartPolling, so the
                // test waits for them.
                Assert.True(Shell.WaitFor(() => Directory.GetFiles(folder, "mbp*.xml").Length == 0), "the second request was not taken");
                // The success notice count is unchanged: the client was not changed again.
                Assert.Equal(changed + 1, Shell.NoticeCount(Resource.S_ChangeClient_Success));

                // A request for a client who exists but is not logged in logs that client in again.
                ProgramFixture.Ui(() => { manager.StopLogging(); W.ActiveClient = null; });
                File.WriteAllText(Path.Combine(folder, "mbp20260101120200.xml"), request);
                Assert.True(Shell.WaitFor(() => Shell.NoticeCount(Resource.S_ChangeClient_Success) == changed + 2), "the third request was not taken");
                Assert.Equal(id, ProgramFixture.Ui(() => W.ActiveClient == null ? -1 : W.ActiveClient.ID));
            }
            finally
            {
                ProgramFixture.Ui(() =>
                {
                    manager.ChangeClientEvent -= handler;
                    manager.StopLogging();
                    manager.Disconnect();
                    W.ActiveClient = null; // logged out before the client is deleted
                    DBManager clients = new DBManager();
                    // Every client with the request's first name is deleted, so no row from this
                    // test is left for later runs.
                    clients.fillData("SELECT CLIENTID FROM CLIENTS WHERE FIRSTNAME = @0", "Dia");
                    foreach (System.Data.DataRow row in clients.Data.Rows)
                        DBManager.deleteRowFromTable("CLIENTS", "CLIENTID", row["CLIENTID"]);
                    // The rows were deleted directly in the database, so the window's data is
                    // refreshed afterwards.
                    W.refreshDB(true);
                });
                Directory.Delete(folder, true);
            }
        }
    }
}
