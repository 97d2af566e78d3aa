/*
 * Tests for the input-data module and its MBP and HEG connections. Most run their steps on the UI
 * thread through ProgramFixture.Ui and reach private fields, methods and handlers by reflection.
 * All tests share the one module held by the main window, its connections and the balance board.
 * Each test therefore restores what it changes in a finally block: board origin and mirror flags,
 * preset files, database presets and channel display styles. The Program collection keeps these
 * tests from running at the same time as the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using NormeZo.DeviceInput;
using NormeZo.HEG;
using NormeZo.MbpDevice;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The program's input-data module (built at load, its window hidden: the Input data button
    /// needs a service subscription, which this program never has) and the connections it holds.
    /// Tests that need its window open it as the button's handler does, behind that gate.
    /// </summary>
    [Collection("Program")]
    public class InputDataModuleTests
    {
        /// <summary>
        /// Read again from the main window on each access, so every helper works on the same module
        /// instance.
        /// </summary>
        private static InputDataModuleView Module => Program.MainWnd.InputDataModule;

        /// <summary>
        /// Reads the module's private connection list; Single throws unless exactly one connection
        /// has this prefix. Other test classes use it too.
        /// </summary>
        internal static InputDataConnectionView connection(string prefix) =>
            ((List<InputDataConnectionView>)typeof(InputDataModuleView)
                .GetField("_inputDataConnectionList", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Module)).Single(c => c.Manager.Prefix == prefix);

        /// <summary>
        /// Builds an array of NbSamples values, looking the channel up again for each index; a
        /// channel with no samples gives an empty array.
        /// </summary>
        private static float[] values(InputDataConnectionManager manager, string id) =>
            Enumerable.Range(0, manager.getChannelByUniqueID(id).NbSamples).Select(i => manager.getChannelByUniqueID(id).getSampleValue(i)).ToArray();

        /// <summary>
        /// The combo box in the channel's row; tests pick a channel's display by setting its
        /// SelectedItem, as a user would.
        /// </summary>
        internal static System.Windows.Forms.ComboBox graphicStyle(InputDataConnectionManager manager, string id) =>
            connection(manager.Prefix).getVisualPropertiesOfChannel(id)._cmbGraphicStyle;

        /// <summary>The module's preset list, filled again as at its start: the database's presets, then data\presets.</summary>
        private static List<InputDataModuleView.ViewProperties> refillPresetList() => ProgramFixture.Ui(() =>
        {
            // Runs the module's private refill, which rebuilds its list from the database presets
            // and the files in data\presets.
            typeof(InputDataModuleView).GetMethod("fillPresetList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Module, null);
            // Read after the refill, so callers see the rebuilt list.
            return (List<InputDataModuleView.ViewProperties>)typeof(InputDataModuleView).GetField("PropertiesPresetList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Module);
        });

        /// <summary>
        /// Polls the condition every 50 ms until it holds or the time runs out; with 20 seconds
        /// that is about 400 polls at most. It never fails by itself, so callers assert after it.
        /// </summary>
        internal static void waitFor(Func<bool> condition, int seconds)
        {
            // The condition is checked at least once, even with zero seconds.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds) Thread.Sleep(50);
        }

        [Fact]
        public void WithoutSubscriptionTheHiddenModuleNeitherRecordsNorHoldsUpReadings()
        {
            // Every call runs on the UI thread, where the module's controls live.
            ProgramFixture.Ui(() =>
            {
                // The module's window was never opened in this test, so the module reports itself
                // as unused.
                Assert.False(Module.IsUsed);
                Assert.True(Module.isReadyForMeasurement());
                // With the module unused, no storage is prepared and null comes back.
                Assert.Null(Module.prepareRecording(10));
                Assert.Null(Module.getCurrentViewProperties());
                // Start and stop follow a null prepare; the test only requires that neither
                // throws.
                Module.startRecording();
                Module.stopRecording();
            });
        }

        [Fact]
        public void MbpChannelsFollowTheBoardSamplesAt125Hz()
        {
            // The board is shared with other tests, so its origin and mirror flags are saved here
            // and put back in finally.
            MbpDeviceManager board = Program.MainWnd.BalanceBoard;
            PointF origin = board.Origin;
            bool mirrorX = board._mirrorX, mirrorY = board._mirrorY;
            InputDataConnectionManager mbp = connection("MBP").Manager;
            try
            {
                // With the origin at the middle value, the raw reading 32767 maps to 0 mm.
                board.Origin = new PointF(MbpDeviceManager.MbpDeviceMiddleValue, MbpDeviceManager.MbpDeviceMiddleValue);
                // No mirroring, so the sign of each value follows the raw offset directly.
                board._mirrorX = board._mirrorY = false;
                ProgramFixture.Ui(() =>
                {
                    // Prepare comes before start so the channels are ready to take samples.
                    mbp.prepareRecording();
                    mbp.startRecording();
                    // board centre, 10 mm to one side, then 10 mm forward as well
                    foreach (var (x, y) in new[] { (32767, 32767), (32867, 32767), (32867, 32667) })
                        board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs((ushort)x, (ushort)y));
                    mbp.stopRecording();
                });

                Assert.Equal(125.0, mbp.getChannelByUniqueID("MBP001").Frequency);
                // Traced: raw X 32867 is 100 units above centre and gives -10, while raw Y 32667
                // is 100 below and gives +10 in MBP002. So 100 raw units make 10 mm, with the sign
                // opposite to the raw change.
                Assert.Equal(new[] { 0f, -10f, -10f }, values(mbp, "MBP001"));
                Assert.Equal(new[] { 0f, 0f, 10f }, values(mbp, "MBP002"));
                // The first sample has no predecessor and gives 0. Then X moves 10 mm, and after
                // that Y moves 10 mm; each step of 10 mm times 125 Hz gives 1250.
                Assert.Equal(new[] { 0f, 1250f, 1250f }, values(mbp, "MBP003")); // 10 mm in one sample at 125 Hz
                // Distance from the origin: 0, then 10, then sqrt(10² + 10²) = sqrt(200), about
                // 14.14.
                Assert.Equal(new[] { 0f, 10f, (float)Math.Sqrt(200) }, values(mbp, "MBP004"));
            }
            finally
            {
                // Restored even when an assertion above fails, so later tests see the board as it
                // was.
                board.Origin = origin;
                board._mirrorX = mirrorX;
                board._mirrorY = mirrorY;
            }
        }

        [Fact]
        public void HegTabConnectsToTheSensorAndRecordsRatioValues()
        {
            InputDataConnectionManager heg = connection("HEG").Manager;
            // The HEG connection's manager must be an HegConnectionManager, or this cast throws.
            HegConnectionManager manager = (HegConnectionManager)heg;
            // the module's HEG tab searched at start and connected to the sensor with the most battery
            waitFor(() => heg.isReadyForMeasurement(), 20);
            // Asserted separately because waitFor gives up silently after 20 seconds.
            Assert.True(manager.IsSensorConnected);
            Assert.StartsWith("HEG", manager.ActiveSensor.SensorName);

            // Prepare and start run in one UI call, in that order.
            ProgramFixture.Ui(() => { heg.prepareRecording(); heg.startRecording(); });
            // 64 samples make one second at the 64 Hz asserted below; up to 5 s is allowed.
            waitFor(() => heg.getChannelByUniqueID("HEG002").NbSamples >= 64, 5);
            ProgramFixture.Ui(() => heg.stopRecording());

            Assert.Equal(64.0, heg.getChannelByUniqueID("HEG002").Frequency);
            // The channels are read after stop. The loop below indexes red and ir by ratio's
            // length, so it needs them to hold at least as many samples.
            float[] red = values(heg, "HEG003"), ir = values(heg, "HEG004"), ratio = values(heg, "HEG002"), damped = values(heg, "HEG001");
            Assert.True(ratio.Length >= 64);
            for (int i = 0; i < ratio.Length; i++)
                Assert.Equal(red[i] / ir[i] * 200.0f, ratio[i], 3);
            // the damper averages the ratios of the last 4 s: the first equals the first ratio
            Assert.Equal(ratio[0], damped[0], 3);
            // Ten samples at 64 Hz lie well inside 4 s, so the damped value at index 9 is the
            // plain mean of the first ten ratios.
            Assert.Equal(ratio.Take(10).Average(), damped[9], 2);
        }
        [Fact]
        public void HegTabDisconnectsSearchesConnectsToTheChosenSensorAndLightsItsLedAsSet()
        {
            InputDataConnectionView view = connection("HEG");
            var manager = (HegConnectionManager)view.Manager;
            // Reads the HEG view's private fields by name.
            T control<T>(string name) => (T)typeof(HegConnectionView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            var led = control<System.Windows.Forms.TrackBar>("_ledValueTrackBar");
            // Waits for the connection made at start, so the disconnect below has something to
            // end.
            waitFor(() => manager.isReadyForMeasurement(), 20);
            withOpenedModule(() =>
            {
                // Clicked through OnClick, like the other buttons here.
                ProgramFixture.Ui(() => click(control<System.Windows.Forms.Button>("_disconnectButton")));
                Assert.False(manager.IsSensorConnected);
                // a new search lists the sensor again with its battery, and connects to none by itself
                var list = control<System.Windows.Forms.ListView>("_sensorsListView");
                ProgramFixture.Ui(() => click(control<System.Windows.Forms.Button>("_scanButton")));
                // Waits up to 10 s for the scan to list exactly one sensor; the assert on the next
                // line fails if it never did.
                waitFor(() => ProgramFixture.Ui(() => list.Items.Count == 1), 10);
                Assert.Equal(1, ProgramFixture.Ui(() => list.Items.Count));
                // The second column shows the sensor's battery, ending with a percent sign.
                Assert.EndsWith("%", ProgramFixture.Ui(() => list.Items[0].SubItems[1].Text));
                Assert.False(manager.IsSensorConnected);
                ProgramFixture.Ui(() =>
                {
                    // the user shows the HEG tab and chooses the sensor in its list
                    var tabs = field<System.Windows.Forms.TabControl>("_tabControl1");
                    // Single throws unless exactly one tab holds the HEG view.
                    tabs.SelectedTab = tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Single(t => t.Contains(view));
                    // The row must be selected before Connect so the chosen sensor is used.
                    list.Items[0].Selected = true;
                    click(control<System.Windows.Forms.Button>("_connectButton"));
                });
                // Connecting is asynchronous, so the test waits for readiness before checking the
                // link.
                waitFor(() => manager.isReadyForMeasurement(), 20);
                Assert.True(manager.IsSensorConnected);

                // the stand-in sensor's infrared level follows its LED brightness (20000 a step)
                ProgramFixture.Ui(() => { led.Value = 7; manager.prepareRecording(); manager.startRecording(); });
                // Ten infrared samples are awaited before stopping.
                waitFor(() => manager.getChannelByUniqueID("HEG004").NbSamples >= 10, 5);
                ProgramFixture.Ui(() => manager.stopRecording());
                // Only the last sample is checked, since earlier ones may come from before the LED
                // change. 7 × 20000 = 140000, accepted from 126000 to 154000.
                Assert.InRange(values(manager, "HEG004").Last(), 7 * 20000 * 0.9, 7 * 20000 * 1.1);
                // Sets the LED back to 4 after the check.
                ProgramFixture.Ui(() => led.Value = 4);
            });
        }

        [Fact]
        public void PresetExportedToDatComesBackThroughImportPresetFolderAndDatabase()
        {
            InputDataModuleView.ViewProperties preset = ProgramFixture.Ui(() =>
            {
                // The private collect step first gathers the current display into
                // Module.Properties.
                typeof(InputDataModuleView).GetMethod("collectProperties", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Module, null);
                // Cloned so that renaming the preset leaves the module's own properties untouched.
                InputDataModuleView.ViewProperties p = Module.Properties.Clone();
                // A new GUID makes the name unique, so it cannot match an existing preset and can
                // be found and deleted by name.
                p.Name = "Test preset " + Guid.NewGuid();
                return p;
            });
            // the export writes the preset as DialogViewPropertyPresets._btnExport_Click does
            string dir = Path.Combine(Program.MainWnd.WorkingDir, "data", "presets");
            string file = Path.Combine(dir, preset.Name + ".dat");
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(dir);
            using (var stream = File.Create(file)) new BinaryFormatter().Serialize(stream, preset);
            // The database list is kept so finally can write it back unchanged.
            List<InputDataModuleView.ViewProperties> dbPresets = DBManager.getInputDataViewPropertiesPresets();
            try
            {
                // import with the dialog's binder, which only lets the preset's own types through
                var binder = (SerializationBinder)Activator.CreateInstance(typeof(DialogViewPropertyPresets).GetNestedType("PresetSerializationBinder", BindingFlags.NonPublic));
                InputDataModuleView.ViewProperties imported;
                // Reading through the binder must rebuild the preset without an exception.
                using (var stream = File.OpenRead(file)) imported = (InputDataModuleView.ViewProperties)new BinaryFormatter { Binder = binder }.Deserialize(stream);
                Assert.Equal(preset.Name, imported.Name);
                // Compares channel ids together with line colours, in order, so a lost or
                // reordered channel fails the test.
                Assert.Equal(preset.InputDataPropertyList.SelectMany(c => c.ChannelPropertyList).Select(c => c.UniqueChannelId + c.LineColor),
                             imported.InputDataPropertyList.SelectMany(c => c.ChannelPropertyList).Select(c => c.UniqueChannelId + c.LineColor));
                Assert.Contains("MBP001", imported.InputDataPropertyList.SelectMany(c => c.ChannelPropertyList).Select(c => c.UniqueChannelId));

                // presets in data\presets are offered beside those of the database
                List<InputDataModuleView.ViewProperties> list = refillPresetList();
                // The refill must pick up the file written above.
                Assert.Contains(list, p => p.Name == preset.Name);

                // the module keeps its list in the database
                DBManager.setInputDataViewPropertiesPresets(list);
                // Writing the list and reading it back shows the file's preset survives a round
                // trip through the database.
                Assert.Contains(DBManager.getInputDataViewPropertiesPresets(), p => p.Name == preset.Name);
            }
            finally
            {
                // Deletes the file, restores the database list, then refills so the module no
                // longer offers the test preset.
                File.Delete(file);
                DBManager.setInputDataViewPropertiesPresets(dbPresets);
                refillPresetList();
            }
        }

        /// <summary>A channel entry of a type that no preset holds; it counts how often a file made one.</summary>
        [Serializable]
        public class ForeignChannelEntry : InputDataConnectionView.ViewProperties
        {
            /// <summary>
            /// A static count that lives across tests; the assertion below needs it to be zero.
            /// </summary>
            public static int Made;
            /// <summary>
            /// Runs only after BinaryFormatter has fully rebuilt an instance, so it stays uncounted
            /// when the binder refuses the type.
            /// </summary>
            [OnDeserialized] private void made(StreamingContext context) => Made++;
        }

        [Fact]
        public void PresetFilesHoldingOtherTypesAreNeitherImportedNorOffered()
        {
            // a file to import that holds a type of the runtime instead of a preset
            var binder = (SerializationBinder)Activator.CreateInstance(typeof(DialogViewPropertyPresets).GetNestedType("PresetSerializationBinder", BindingFlags.NonPublic));
            // Serialized without a binder, so the stream holds a System.Version and no preset.
            var other = new MemoryStream();
            new BinaryFormatter().Serialize(other, new Version(1, 2));
            // Rewound so Deserialize reads from the start of the stream.
            other.Position = 0;
            // The binder must refuse the type, which surfaces as SerializationException.
            Assert.Throws<SerializationException>(() => new BinaryFormatter { Binder = binder }.Deserialize(other));

            // a preset in data\presets whose channel list holds an entry of another type
            var preset = new InputDataModuleView.ViewProperties { Name = "Foreign preset " + Guid.NewGuid() };
            // Nested inside an otherwise valid preset, so only the binder's type check can reject
            // it.
            preset.InputDataPropertyList.Add(new ForeignChannelEntry());
            string dir = Path.Combine(Program.MainWnd.WorkingDir, "data", "presets");
            string file = Path.Combine(dir, preset.Name + ".dat");
            Directory.CreateDirectory(dir);
            // Written without a binder, so the file really holds the foreign type.
            using (var stream = File.Create(file)) new BinaryFormatter().Serialize(stream, preset);
            try
            {
                List<InputDataModuleView.ViewProperties> list = refillPresetList();
                // The refill must skip this file instead of offering it.
                Assert.DoesNotContain(list, p => p.Name == preset.Name);
                // Zero shows no ForeignChannelEntry was ever rebuilt from the file.
                Assert.Equal(0, ForeignChannelEntry.Made);
            }
            finally
            {
                // The file is removed and the list rebuilt, so no later refill meets it.
                File.Delete(file);
                refillPresetList();
            }
        }

        /// <summary>
        /// Opens the module as the Input data button does (its handler, behind the subscription gate), lets
        /// <paramref name="use"/> work it, then shows every channel as None again and closes it as the user does.
        /// </summary>
        internal static void withOpenedModule(Action use)
        {
            // Calls the main window's private click handler directly, with a null sender.
            ProgramFixture.Ui(() => typeof(MainWindow).GetMethod("_btnModDeviceInput_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Program.MainWnd, new object[] { null, EventArgs.Empty }));
            try
            {
                // Opening the window marks the module as used, which the unused-module test
                // requires to be false otherwise.
                Assert.True(Module.IsUsed);
                use();
            }
            finally
            {
                // The reset runs even when use() fails, so later tests find MBP001, MBP002 and
                // MBP004 shown as None, with no second axis, no value label and no free window.
                ProgramFixture.Ui(() =>
                {
                    connection("MBP").getVisualPropertiesOfChannel("MBP001")._chkSecondaryYAxis.Checked = false;
                    connection("MBP").getVisualPropertiesOfChannel("MBP001")._chkShowValue.Checked = false;
                    foreach (string id in new[] { "MBP001", "MBP002", "MBP004" }) graphicStyle(connection("MBP").Manager, id).SelectedItem = Resource.S_GraphicStyleNone;
                    field<System.Windows.Forms.CheckBox>("_chkFreeWindow").Checked = false;
                    // Close only hides the module, as the test below asserts, so it stays
                    // available to later tests.
                    Module.Close();
                });
            }
        }

        [Fact]
        public void TheOpenedModuleDrawsEachChannelAsItsRowSaysAndResetsAndFreesItsGraphic()
        {
            InputDataConnectionManager mbp = connection("MBP").Manager;
            // Both charts are read once up front; the asserts check their state after each step.
            var main = field<System.Windows.Forms.DataVisualization.Charting.Chart>("_mainChart");
            var numerical = field<System.Windows.Forms.DataVisualization.Charting.Chart>("_chartNumerical");
            withOpenedModule(() => ProgramFixture.Ui(() =>
            {
                graphicStyle(mbp, "MBP001").SelectedItem = Resource.S_GraphicStyleNewLineGraph;
                graphicStyle(mbp, "MBP002").SelectedItem = Resource.S_GraphicStyleNumerical;
                connection("MBP").getVisualPropertiesOfChannel("MBP001")._chkSecondaryYAxis.Checked = true;
                connection("MBP").getVisualPropertiesOfChannel("MBP001")._chkShowValue.Checked = true;
                // channel X a line on the second axis with its value beside it, channel Y a number of its own
                var line = main.Series.Single();
                // Single also proves that only MBP001 draws into the main chart.
                Assert.Equal(System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary, line.YAxisType);
                // Ticking Show value adds exactly one rectangle annotation for the value.
                Assert.Single(main.Annotations.OfType<System.Windows.Forms.DataVisualization.Charting.RectangleAnnotation>());
                Assert.Single(numerical.ChartAreas);
                // Changing the display keeps the preset name Default.
                Assert.Equal("Default", Module.Properties.Name);

                // The reset builds new series, hence NotSame, yet keeps MBP001 on the secondary
                // axis and the numerical area in place.
                click(field<System.Windows.Forms.Button>("_btnGraphicReset"));
                Assert.NotSame(line, main.Series.Single());
                Assert.Equal(System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary, main.Series.Single().YAxisType);
                Assert.Single(numerical.ChartAreas);

                // A free window leaves the MDI parent and must stay visible after being moved.
                field<System.Windows.Forms.CheckBox>("_chkFreeWindow").Checked = true;
                Assert.Null(Module.MdiParent);
                Module.Location = new Point(10, 10);
                Assert.True(Module.Visible);
                field<System.Windows.Forms.CheckBox>("_chkFreeWindow").Checked = false;
                // Unticking puts the module back under the main window.
                Assert.Same(Program.MainWnd, Module.MdiParent);
            }));
            // closing only hides the module, which the main window keeps
            Assert.False(Module.Visible);
            // Still not disposed, so the main window can show it again.
            Assert.False(Module.IsDisposed);
        }

        [Fact]
        public void ChannelsMovedToNewLineGraphsAreStillRecorded()
        {
            InputDataConnectionManager mbp = connection("MBP").Manager;
            InputDataStorage storage = null;
            withOpenedModule(() => ProgramFixture.Ui(() =>
            {
                // MBP 1 shows X and Y, MBP 2 the sway; then X and the sway each get a new line graph (MBP 2 goes)
                graphicStyle(mbp, "MBP001").SelectedItem = Resource.S_GraphicStyleNewLineGraph;
                // MBP 1 is the line graph MBP001 just created; MBP002 joins it.
                graphicStyle(mbp, "MBP002").SelectedItem = "MBP 1";
                graphicStyle(mbp, "MBP004").SelectedItem = Resource.S_GraphicStyleNewLineGraph;
                graphicStyle(mbp, "MBP001").SelectedItem = Resource.S_GraphicStyleNewLineGraph;
                graphicStyle(mbp, "MBP004").SelectedItem = Resource.S_GraphicStyleNewLineGraph;
                // The storage is prepared after the layout changes, so it reflects the final
                // graphs.
                storage = Module.prepareRecording(10);
                Module.startRecording();
                // One raw sample is fed straight into the board's data handler.
                Program.MainWnd.BalanceBoard._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs(32867, 32767));
                Module.stopRecording();
            }));
            // Sorted before comparing, so the order of the storage's channels does not matter.
            Assert.Equal(new[] { "MBP001", "MBP002", "MBP004" }, storage.getChannelList().Select(c => c.UniqueID).OrderBy(id => id));
            // The sway channel moved to its own graph still received samples.
            Assert.NotEqual(0, storage.getChannelList().Single(c => c.UniqueID == "MBP004").NbSamples);
        }

        /// <summary>
        /// Reads a private field of the module by name; an unknown name makes GetField return null,
        /// and the call then throws.
        /// </summary>
        private static T field<T>(string name) =>
            (T)typeof(InputDataModuleView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Module);

        /// <summary>
        /// Raises Click through the protected OnClick, bypassing the checks PerformClick makes on
        /// the button.
        /// </summary>
        private static void click(System.Windows.Forms.Control button) =>
            typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });

        /// <summary>Opens the presets dialog from the module and lets <paramref name="use"/> work it, as a user would.</summary>
        private static void presetsDialog(Action<System.Windows.Forms.Form> use) => ProgramFixture.Ui(() =>
        {
            // The action is queued before the click, so it runs when the UI thread next handles
            // messages. By then the click has opened the dialog, which Single finds.
            Module.BeginInvoke((Action)(() => use(System.Windows.Forms.Application.OpenForms.OfType<DialogViewPropertyPresets>().Single())));
            click(field<System.Windows.Forms.Button>("_btnPresets"));
        });

        /// <summary>
        /// The cast through object lets T be any type; Find searches nested controls, and [0]
        /// throws if none matches.
        /// </summary>
        private static T inDialog<T>(System.Windows.Forms.Form dialog, string name) => (T)(object)dialog.Controls.Find(name, true)[0];

        [Fact]
        public void PresetsAddedInTheDialogAreChosenFromTheListAndDeletedAgain()
        {
            InputDataConnectionManager mbp = connection("MBP").Manager;
            // Unique names keep the two presets apart from any existing ones.
            string numeric = "Numeric " + Guid.NewGuid(), none = "None " + Guid.NewGuid();
            System.Windows.Forms.ComboBox choose = field<System.Windows.Forms.ComboBox>("_cmbChoosePreset");
            // a reading ran while the module was hidden: it holds no storage
            ProgramFixture.Ui(() => Module.prepareRecording(10));
            // None is added first, then Numeric; after each add the module takes that preset's
            // name.
            foreach (var (name, style) in new[] { (none, Resource.S_GraphicStyleNone), (numeric, Resource.S_GraphicStyleNumerical) })
            {
                // The channel's style is set before each add, so each preset saves a different
                // display.
                ProgramFixture.Ui(() => graphicStyle(mbp, "MBP001").SelectedItem = style);
                presetsDialog(dialog =>
                {
                    inDialog<System.Windows.Forms.TextBox>(dialog, "_txtPresetName").Text = name;
                    inDialog<System.Windows.Forms.Button>(dialog, "_btnAdd").PerformClick();
                    inDialog<System.Windows.Forms.Button>(dialog, "_btnClose").PerformClick();
                });
                // The module now carries the new preset's name.
                Assert.Equal(name, Module.Properties.Name);
                // The chooser shows it as the selected item.
                Assert.Equal(name, ProgramFixture.Ui(() => choose.SelectedItem));
            }
            try
            {
                // choosing the first preset brings its display of channel X back
                ProgramFixture.Ui(() => choose.SelectedItem = none);
                // The saved style is applied back to the channel's row.
                Assert.Equal(Resource.S_GraphicStyleNone, ProgramFixture.Ui(() => graphicStyle(mbp, "MBP001").SelectedItem));
                Assert.Equal(none, Module.Properties.Name);
            }
            finally
            {
                // Both test presets are deleted even when an assertion above fails.
                presetsDialog(dialog =>
                {
                    var list = inDialog<System.Windows.Forms.ListBox>(dialog, "_listBoxPresets");
                    list.SelectedItems.Add(none);
                    list.SelectedItems.Add(numeric);
                    // the confirmation is answered Yes
                    dialog.BeginInvoke((Action)(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Last().DialogResult = System.Windows.Forms.DialogResult.Yes));
                    // Deletes both selected presets once the confirmation is answered.
                    inDialog<System.Windows.Forms.Button>(dialog, "_btnDelete").PerformClick();
                    inDialog<System.Windows.Forms.Button>(dialog, "_btnClose").PerformClick();
                });
                // Puts channel X back to None for later tests.
                ProgramFixture.Ui(() => graphicStyle(mbp, "MBP001").SelectedItem = Resource.S_GraphicStyleNone);
            }
            // With its current preset deleted, the module falls back to the name Default.
            Assert.Equal("Default", Module.Properties.Name);
            // The chooser's items are preset names, so they are compared as strings.
            Assert.DoesNotContain(none, ProgramFixture.Ui(() => choose.Items.Cast<string>().ToList()));
            // The module's own preset list no longer holds Numeric either.
            Assert.DoesNotContain(field<List<InputDataModuleView.ViewProperties>>("PropertiesPresetList"), p => p.Name == numeric);
        }
    }
}
