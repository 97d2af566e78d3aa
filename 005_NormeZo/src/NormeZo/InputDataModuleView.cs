/*
 * Hosts the window that sets up the device input connections and plots their samples live, as
 * stacked line graphs in one chart and as large numeric readouts in a second chart. Three
 * connection views each supply a manager. A recording runs prepareRecording, startRecording and
 * stopRecording in that order. Samples arrive through manager events into per-channel queues, and
 * a 50 ms timer drains these queues onto the charts. After a recording, or when a stored session
 * is opened, the locked InputDataStorage is replayed through the same path to redraw everything,
 * while the layout lives in a ViewProperties object that collectProperties reads from the
 * controls, distributeProperties writes back, and user settings and named presets persist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using NormeZo.DeviceInput;
using NormeZo.DeviceInput.WELDEZO_DeviceInput;
using Helper;
using NormeZo.HEG;
using NormeZo.MbpInput;
using NormeZo.Properties;

namespace NormeZo
{
    /// <summary>
    /// The form is hidden rather than destroyed when the user closes it. Its visibility also
    /// decides whether it takes part in a measurement: while hidden, every recording call returns
    /// at once.
    /// </summary>
    public class InputDataModuleView : Form
    {
        #region Constants
        /// <summary>
        /// Vertical offset given to each numeric readout's title annotation, both when it is
        /// created and again on every layout pass; at 0 the title sits exactly on its anchor point.
        /// </summary>
        private const float NumericalTitleAnchorOffsetY = 0.0f;
        /// <summary>
        /// Vertical offset for each numeric readout's value annotation, applied at creation and on
        /// every layout pass like the title offset.
        /// </summary>
        private const float NumericalValueAnchorOffsetY = 0.0f;
        #endregion
        /// <summary>
        /// Raised only with ReadyForMeasurement, when a connection view reports readiness or that
        /// it was switched into use.
        /// </summary>
        public event InputDataModuleViewEventHandler InputDataModuleViewEvent;

        /// <summary>
        /// Maps each channel's unique id to the series and annotation that show it, plus its sample
        /// queue. It is emptied and refilled on every chart rebuild, so samples still queued at
        /// that moment are dropped.
        /// </summary>
        private GraphicChannelInfoList _graphicConnector;
        private List<InputDataConnectionView> _inputDataConnectionList = new List<InputDataConnectionView>();
        /// <summary>
        /// True only while distributeProperties pushes stored properties into the connection views.
        /// The change handler then neither renames the layout to "Default" nor replays samples for
        /// each intermediate change.
        /// </summary>
        private bool _isDistributing;
        /// <summary>
        /// Set while code selects an item in the preset combo box, so the selection handler does
        /// not load that preset a second time.
        /// </summary>
        private bool _isInternalChange02;
        /// <summary>
        /// Set while the connection views are initialised from their managers;
        /// connectionChangedHandling ignores every change event raised meanwhile.
        /// </summary>
        private bool _isInternalChange01;
        /// <summary>
        /// Set once a stored session is opened. It gives the charts an off-white background, pins
        /// the splitter near the right edge and stops FormClosing from writing the layout to user
        /// settings.
        /// </summary>
        private bool _isOnlyViewer;
        /// <summary>
        /// Counter appended to line-graph annotation names so each name stays unique in the chart;
        /// reset to 0 on every rebuild.
        /// </summary>
        private int _ixAnnotation;
        /// <summary>
        /// Replaced by a new timer for each recording and set to null again when the recording
        /// ends.
        /// </summary>
        private Timer _drawChartsTimer = new Timer();
        /// <summary>
        /// When true, both charts keep their layout suspended during a recording and are repainted
        /// only by the draw timer.
        /// </summary>
        private bool _doUseLayoutDrawing = true;
        /// <summary>
        /// Line-graph areas in top-to-bottom order, used for stacking and for copying zoom from one
        /// area to the others.
        /// </summary>
        private List<ChartArea> _lineChartAreaList = new List<ChartArea>();
        /// <summary>
        /// Numeric readout areas; setRecordingDurationInSeconds skips them so their fixed 0 to 2 X
        /// range stays.
        /// </summary>
        private List<ChartArea> _numericalChartAreaList = new List<ChartArea>();
        private MainWindow _mainWindow;
        private ToolTip _tooltip = new ToolTip();
        /// <summary>
        /// Last mouse position over the main chart, so the tooltip is not hidden and shown again
        /// while the pointer rests.
        /// </summary>
        private Point? prevPosition;
        /// <summary>
        /// Named layouts from the database and preset files, kept sorted by name. It is passed by
        /// reference to the presets dialog, which may change it, and is written back to the
        /// database on close.
        /// </summary>
        private List<ViewProperties> PropertiesPresetList = new List<ViewProperties>();
        /// <summary>
        /// Window bounds captured at the start of each user resize; the second maximise request
        /// restores them.
        /// </summary>
        private Rectangle _savedBoundsRectangle;
        /// <summary>
        /// Flips on each maximise request, so maximising alternates between filling the parent and
        /// restoring the saved bounds.
        /// </summary>
        private bool _windowMaximized;
        /// <summary>
        /// Controls that would change the layout mid-recording. prepareRecording disables them and
        /// stopRecording enables them again.
        /// </summary>
        private List<Control> _controlsDisabledDuringRecording = new List<Control>();
        /// <summary>
        /// True between startRecording and stopRecording. stopRecording uses it to tell an aborted
        /// preparation apart from a running recording.
        /// </summary>
        private bool _isRecordingRunning;

        private System.ComponentModel.IContainer components = null;
        private SplitContainer _splitContainerControlsDivision;
        private CheckBox _chkFreeWindow;
        private TabControl _tabControl1;
        private Chart _mainChart;
        private ComboBox _cmbChoosePreset;
        private SplitContainer _splitContainerChartDivision;
        private Chart _chartNumerical;
        private Button _btnPresets;
        private Button _btnGraphicReset;

        /// <summary>
        /// The order of steps matters. Presets load before the saved layout, so the fallback can
        /// use the first preset. The three connections exist before channels and charts are built,
        /// and properties are distributed only after the chart areas exist.
        /// </summary>
        public InputDataModuleView(MainWindow mainWindow)
        {
            Auxiliary.logprint(11, "InputDataModule.InputDataModule 000");

            InitializeComponent();
            _mainWindow = mainWindow;
            // Starts as an MDI child of the main window; the free-window checkbox restored below
            // can detach it again.
            MdiParent = mainWindow;

            _graphicConnector = new GraphicChannelInfoList();

            _mainChart.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            // Resizing either chart runs its layout again, because areas are placed in percent and
            // the readout font sizes come from pixel sizes.
            _mainChart.Resize += new EventHandler(resizeMainChart);
            // Zooming or scrolling one line-graph area is copied to all the others.
            _mainChart.AxisViewChanged += new EventHandler<System.Windows.Forms.DataVisualization.Charting.ViewEventArgs>(axisViewChanged);
            // Drives the cursor line and the data-point tooltips.
            _mainChart.MouseMove += new MouseEventHandler(mouseMove);

            _chartNumerical.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            _chartNumerical.Resize += new EventHandler(resizeNumericalChart);

            Text = Resource.S_InputDataModS_InputDataModul;
            _chkFreeWindow.Text = Resource.S_InputDataModS_FreeWindow;
            _btnPresets.Text = Resource.S_InputDataModS_Presets;
            _btnGraphicReset.Text = Resource.S_InputDataModS_GraphicReset;

            _controlsDisabledDuringRecording.Add(_btnPresets);
            _controlsDisabledDuringRecording.Add(_btnGraphicReset);
            _controlsDisabledDuringRecording.Add(_cmbChoosePreset);


            // Restores window geometry from user settings. Setting the checkbox fires its
            // CheckedChanged handler, which may take the form out of the MDI parent at once.
            Bounds = Settings.Default.IDMV_Bounds;
            StartPosition = Settings.Default.IDMV_StartPosition;
            Location = Settings.Default.IDMV_Location;
            _chkFreeWindow.Checked = Settings.Default.IDMV_IsFreeWindow;

            Auxiliary.logprint(11, "InputDataModule.InputDataModule 050 : fill preset list");
            // Must run before the saved layout is read, since the fallback below takes the first
            // preset.
            fillPresetList();

            Auxiliary.logprint(11, "InputDataModule.InputDataModule 060 : read view settings");
            // The saved layout is a Base64 string of a BinaryFormatter stream. Any failure to
            // decode or deserialize it falls back to the first preset with default splitter
            // positions.
            try
            {
                using (Stream memoryStream = new MemoryStream(Convert.FromBase64String(Settings.Default.InputDataModuleSettings)))
                {
                    IFormatter formatter = new BinaryFormatter();
                    ViewProperties props = (ViewProperties)formatter.Deserialize(memoryStream);
                    Properties = props;
                }
            }
            catch (Exception)
            {
                // With no presets at all, the ViewProperties created by the property initializer
                // is kept.
                if (PropertiesPresetList.Count > 0)
                {
                    Properties = PropertiesPresetList[0].Clone();
                }
                Auxiliary.logprint(11, "InputDataModule.InputDataModule 090 : Properties.VerticalSplitterDistanceInPercent = ( 100 * ( _splitContainerControlsDivision.Width - 350 ) ) / _splitContainerControlsDivision.Width;");
                // Places the vertical splitter so about 350 px stay for the control panel. For a
                // width of 1069 px, integer arithmetic gives (100 * 719) / 1069 = 67 percent.
                Properties.VerticalSplitterDistanceInPercent = (100 * (_splitContainerControlsDivision.Width - 350)) / _splitContainerControlsDivision.Width;
                Properties.HorizontalSplitterDistanceInPercent = 80;
            }

            _savedBoundsRectangle = Settings.Default.IDMV_Bounds;
            _windowMaximized = false;

            Auxiliary.logprint(11, "InputDataModule.InputDataModule 010 : Connection MBP");
            // Each connection gets its own tab, and its change events are routed to
            // connectionChangedHandling; the order of these calls sets the tab order.
            incorporateDeviceConnection(new MbpInputConnectionView());

            Auxiliary.logprint(11, "InputDataModule.InputDataModule 010 : Connection WELDEZO");
            incorporateDeviceConnection(new WeldezoConnectionView());

            Auxiliary.logprint(11, "InputDataModule.InputDataModule 010 : Connection HEG");
            incorporateDeviceConnection(new HegConnectionView());

            // An empty storage whose channels come from what the managers report; prepareRecording
            // replaces it.
            InputDataStorage = new InputDataStorage();
            createUsedChannelsFromManager();
            initializeGuiControlsFromManager();

            createChartAreasAndSeries();
            distributeProperties();
            updateComboboxPropertiesPreset();

            Auxiliary.logprint(11, "InputDataModule.InputDataModule 999");
        }

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected void OnInputDataModuleViewEvent(InputDataModuleViewEventType type)
        {
            if (InputDataModuleViewEvent != null)
            {
                Auxiliary.WriteLine(11, "InputDataModuleView.OnInputDataModuleViewEvent 000");
                InputDataModuleViewEvent(this, new InputDataModuleViewEventArgs(type));
            }
        }

        /// <summary>
        /// Collects layout presets from the database first, then from every .dat file in the
        /// working directory's data\presets folder. A file whose preset name is already listed is
        /// skipped, so database entries win over files and the first file wins among files. The
        /// list is sorted again after each addition. Any exception, including a missing folder or
        /// an unreadable file, silently ends the file scan but keeps what was already added.
        /// </summary>
        private void fillPresetList()
        {
            Auxiliary.logprint(11, "InputDataModule.fillPresetList 000 : get presets from DB");
            PropertiesPresetList = DBManager.getInputDataViewPropertiesPresets();
            PropertiesPresetList.Sort((a, b) => string.Compare(a.Name, b.Name));

            Auxiliary.logprint(11, "InputDataModule.fillPresetList 100 : get presets from data/presets");
            try
            {
                string[] files = Directory.GetFiles(Program.MainWnd.WorkingDir + @"\data\presets\", "*.dat");
                foreach (string fileName in files)
                {
                    using (Stream memoryStream = new MemoryStream(File.ReadAllBytes(fileName)))
                    {
                        // The dialog's SerializationBinder decides which type each serialized type
                        // name resolves to while the preset is read.
                        IFormatter formatter = new BinaryFormatter { Binder = new DialogViewPropertyPresets.PresetSerializationBinder() };
                        ViewProperties newProps = (ViewProperties)formatter.Deserialize(memoryStream);
                        if (PropertiesPresetList.FindIndex(p => p.Name == newProps.Name) == -1)
                        {
                            PropertiesPresetList.Add(newProps);
                            PropertiesPresetList.Sort((a, b) => string.Compare(a.Name, b.Name));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Storage for the current or last recording. prepareRecording sets it to null and then
        /// replaces it when preparation succeeds. After stopping it is locked and serves as the
        /// source for every redraw.
        /// </summary>
        public InputDataStorage InputDataStorage { get; set; }

        /// <summary>
        /// Visibility is the only usage flag; a hidden view is left out of recording and readiness
        /// checks.
        /// </summary>
        public bool IsUsed { get { return Visible; } }

        /// <summary>
        /// The live layout. getCurrentViewProperties returns this very instance, not a copy.
        /// </summary>
        public ViewProperties Properties { get; set; } = new ViewProperties();


        /// <summary>
        /// A hidden view reports ready so it never blocks a measurement; otherwise the first
        /// manager that is not ready makes the result false.
        /// </summary>
        public bool isReadyForMeasurement()
        {
            if (!IsUsed)
            {
                return true;
            }
            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                if (!idc.Manager.isReadyForMeasurement())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Closes every device connection. The form itself is closed only when it has no MDI
        /// parent, that is, in free-window mode.
        /// </summary>
        public void closedFromOutside()
        {
            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                idc.closeConnection();
            }
            if (MdiParent == null) { Close(); }
        }

        /// <summary>
        /// Returns null for a hidden view. Otherwise it refreshes Properties from the controls and
        /// returns that same object, so a caller that changes it changes the live layout.
        /// </summary>
        public ViewProperties getCurrentViewProperties()
        {
            if (!IsUsed)
            {
                return null;
            }
            collectProperties();
            return Properties;
        }

        /// <summary>
        /// Sets the X range of every line-graph area to the recording length. A value of 0 means no
        /// known length: X limits go back to automatic and series whose name contains "lx000xl" are
        /// emptied. Any other value fixes the X maximum and gives those series the points (0, 0)
        /// and (totalSeconds, 0); 30 s yields points at 0 and 30.
        /// </summary>
        public void setRecordingDurationInSeconds(double totalSeconds)
        {
            Auxiliary.WriteLine(11, "InputDataModuleView.setRecordingDurationInSeconds 000");
            if (!IsUsed)
            {
                Auxiliary.WriteLine(11, "InputDataModuleView.setRecordingDurationInSeconds 999 1  : not used");
                return;
            }

            // Stored even when 0, so later rebuilds in waitForLastSamplesAndThenStopRecording and
            // connectionChangedHandlingI reuse it.
            Properties.MaximumSeconds = totalSeconds;

            if (totalSeconds == 0)
            {
                foreach (ChartArea ca in _mainChart.ChartAreas)
                {
                    if (!(_numericalChartAreaList.Contains(ca)))
                    {
                        // NaN is the chart library's value for automatic axis limits; the rescale
                        // below applies it at once.
                        ca.AxisX.Maximum = Double.NaN;
                        ca.AxisX.Minimum = Double.NaN;
                        ca.RecalculateAxesScale();
                        Auxiliary.WriteLine(11, "InputDataModuleView.setRecordingDurationInSeconds 050 : area " + ca.Name + " : RecalculateAxesScale");
                    }
                }
                foreach (Series series in _mainChart.Series)
                {
                    if (series.Name.Contains("lx000xl")) { series.Points.Clear(); }
                }
                Auxiliary.WriteLine(11, "InputDataModuleView.setRecordingDurationInSeconds 999 9a");
                return;
            }

            foreach (ChartArea ca in _mainChart.ChartAreas)
            {
                if (!(_numericalChartAreaList.Contains(ca)))
                {
                    ca.AxisX.Maximum = totalSeconds;
                    Auxiliary.WriteLine(11, String.Format("InputDataModuleView.setRecordingDurationInSeconds 100 : area {0} = {1}", ca.Name, ca.AxisX.Maximum));
                }
            }

            foreach (Series series in _mainChart.Series)
            {
                if (series.Name.Contains("lx000xl"))
                {
                    series.Points.Clear();
                    series.Points.AddXY(0, 0);
                    series.Points.AddXY(totalSeconds, 0);
                    Auxiliary.WriteLine(11, String.Format("InputDataModuleView.setRecordingDurationInSeconds 200 : serie  {0} = {1}", series.Name, totalSeconds));
                }
            }
            Auxiliary.WriteLine(11, "InputDataModuleView.setRecordingDurationInSeconds 999 9b");
        }

        /// <summary>
        /// Prepares every connection for a recording and returns a fresh storage, or null for a
        /// hidden view. Managers are prepared in list order. If one throws, a matching exception
        /// message shows a localised notice, and some cases call killWELDEZO on that manager.
        /// stopRecording then re-enables the controls and stops each view, and the exception is
        /// passed on to the caller.
        /// </summary>
        public InputDataStorage prepareRecording(double recordDurationInSeconds = 0)
        {
            Auxiliary.WriteLine(1, "InputDataModule.prepareRecording 000");

            // Cleared first, so a failed or skipped preparation leaves no storage from an earlier
            // run.
            InputDataStorage = null;
            _isRecordingRunning = false;

            if (!IsUsed)
            {
                Auxiliary.WriteLine(1, "InputDataModule.prepareRecording 999 1 : not used");
                return null;
            }

            foreach (Control c in _controlsDisabledDuringRecording)
            {
                c.Enabled = false;
            }

            // Holds the prefix of the manager being prepared, so the generic catch branch knows
            // which one threw. It is reset to null once all managers are ready, so later failures
            // are not blamed on the last one.
            string failingPrefix = null;
            try
            {
                foreach (InputDataConnectionView idc in _inputDataConnectionList)
                {
                    Auxiliary.WriteLine(11, "InputDataModule.prepareRecording 100 : " + idc.Manager.Prefix + " ----------------");
                    failingPrefix = idc.Manager.Prefix;
                    idc.Manager.prepareRecording();
                }
                failingPrefix = null;

                // The storage is created only after all managers are prepared, and it is filled
                // with the channels selected in the views' controls.
                InputDataStorage = new InputDataStorage();
                addUsedChannelsToInputDataStorage();

                // Copies frequency, unit and display name from each manager's channel into its
                // drawing entry. The tooltip text and the averaging window in addSamplesToGraphicI
                // depend on these values.
                foreach (InputDataConnectionView idc in _inputDataConnectionList)
                {
                    foreach (GraphicChannelInfo gci in _graphicConnector.Values)
                    {
                        if (idc.Manager.getChannelByUniqueID(gci.ChannelId) != null)
                        {
                            InputDataStorageChannel idsc = idc.Manager.getChannelByUniqueID(gci.ChannelId);
                            gci.SampleFrequency = idsc.Frequency;
                            gci.Unit = idsc.Unit;
                            gci.UserFriendlyName = idsc.UserfriendlyName;
                        }
                    }
                }

                // Empties every series and queue so the recording starts on blank charts.
                foreach (Series s in _mainChart.Series) { s.Points.Clear(); }
                foreach (Series s in _chartNumerical.Series) { s.Points.Clear(); }

                // clear graphicbuffer
                foreach (GraphicChannelInfo gci in _graphicConnector.Values)
                {
                    gci.SampleBuffer.Clear();
                }

                // The default of 0 resets the X axes to automatic scaling; a negative value leaves
                // them as they are.
                if (recordDurationInSeconds >= 0) { setRecordingDurationInSeconds(recordDurationInSeconds); }

                Auxiliary.WriteLine(1, "InputDataModule.prepareRecording 999");
                return InputDataStorage;
            }
            catch (Exception e)
            {
                // Each branch matches an exact exception message and shows its own localised
                // notice text.
                if (e.Message == "WELDEZO_AutoStartNoSensorError")
                {
                    NotifyForm.Show(Resource.S_InputDataModuleView1 + "\r\n" +
                                      Resource.S_InputDataModuleView2 + "\r\n" +
                                      Resource.S_InputDataModuleView3 + "\r\n" +
                                                      Resource.S_InputDataModuleView4,
                                  Resource.S_InputDataModuleView5, false);
                }
                else if (e.Message == "WELDEZO_AutoStartWrongSensors")
                {
                    NotifyForm.Show(Resource.S_InputDataModuleView6 + "\r\n" +
                                      Resource.S_InputDataModuleView7 + "\r\n" +
                                      Resource.S_InputDataModuleView8 + "\r\n" +
                                                 Resource.S_InputDataModuleView4,
                                  Resource.S_InputDataModuleView5, false);
                    ((WeldezoConnectionManager)(_inputDataConnectionList.Find(idc => idc.Manager.Prefix == "WELDEZO").Manager)).killWELDEZO();
                }
                else if (e.Message == "WELDEZO_AutoStartNoEncoderSerial")
                {
                    NotifyForm.Show(Resource.S_InputDataModuleView9 + "\r\n" +
                                    Resource.S_InputDataModuleView10 + "\r\n" +
                                    Resource.S_InputDataModuleView11 + "\r\n" +
                                              Resource.S_InputDataModuleView4,
                                  Resource.S_InputDataModuleView5, false);
                    ((WeldezoConnectionManager)(_inputDataConnectionList.Find(idc => idc.Manager.Prefix == "WELDEZO").Manager)).killWELDEZO();
                }
                else if (e.Message == "WELDEZO_RuntimeError")
                {
                    NotifyForm.Show(Resource.S_InputDataModuleView12 + "\r\n" +
                                    Resource.S_InputDataModuleView13,
                                  Resource.S_InputDataModuleView5, false);
                    ((WeldezoConnectionManager)(_inputDataConnectionList.Find(idc => idc.Manager.Prefix == "WELDEZO").Manager)).killWELDEZO();
                }
                else
                {
                    Auxiliary.WriteLine(1, "InputDataModuleView.prepareRecording EXCEPTION CAUGHT: ");
                    Auxiliary.WriteLine(1, e.Message);
                    Auxiliary.WriteLine(1, e.StackTrace);
                    NotifyForm.Show(Resource.S_InputDataModuleView14 + " " + e.Message);
                    // For any other message, killWELDEZO is called only if that connection was the
                    // one being prepared.
                    if (failingPrefix == "WELDEZO") ((WeldezoConnectionManager)(_inputDataConnectionList.Find(idc => idc.Manager.Prefix == "WELDEZO").Manager)).killWELDEZO();
                }
                // With _isRecordingRunning still false, stopRecording re-enables the controls and
                // calls stopRecording on each view, not on the managers.
                stopRecording();
                throw e;
            }
        }

        /// <summary>
        /// Starts a prepared recording. It first hooks addSampleToGraphic into every manager's
        /// sample event, so samples raised as soon as a manager starts are already queued. Then it
        /// suspends layout on both charts and starts the 50 ms draw timer, and only after that does
        /// it start the managers.
        /// </summary>
        public void startRecording()
        {
            Auxiliary.WriteLine(1, "InputDataModuleView.startRecording 000");

            if (!IsUsed)
            {
                Auxiliary.WriteLine(1, "InputDataModule.startRecording 999 1 : not used");
                return;
            }

            _isRecordingRunning = true;

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                Auxiliary.WriteLine(11, "InputDataModuleView.startRecording 010 : AddNewSampleEvent " + idc.Manager.Prefix);
                idc.Manager.AddNewSampleEvent(addSampleToGraphic);
            }

            if (_doUseLayoutDrawing)
            {
                _mainChart.SuspendLayout();
                _chartNumerical.SuspendLayout();
                // A new timer for each recording; the previous one was stopped and had its handler
                // detached in waitForLastSamplesAndThenStopRecording.
                _drawChartsTimer = new Timer();
                _drawChartsTimer.Interval = 50;  // 50 ms = 0:0.05 s  -> 20 Hz
                _drawChartsTimer.Tick += new EventHandler(drawAllChartsEvent);
                _drawChartsTimer.Enabled = true;
                _drawChartsTimer.Start();
            }

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                idc.Manager.startRecording();
            }
            Auxiliary.WriteLine(1, "InputDataModule.startRecording 999");
        }

        /// <summary>
        /// Ends a recording or undoes a failed preparation, and re-enables the controls in both
        /// cases. If no recording is running, only each view's stopRecording is called. Otherwise
        /// each manager is stopped and, when a storage exists, the charts are finalised from it.
        /// </summary>
        public void stopRecording()
        {
            Auxiliary.logprint(1, "InputDataModule.stopRecording 000");

            if (!IsUsed)
            {
                Auxiliary.WriteLine(1, "InputDataModule.stopRecording 999 1 : not used");
                return;
            }

            foreach (Control c in _controlsDisabledDuringRecording)
            {
                c.Enabled = true;
            }

            if (!_isRecordingRunning)
            {
                foreach (InputDataConnectionView idc in _inputDataConnectionList)
                {
                    idc.stopRecording();
                }
                Auxiliary.logprint(1, "InputDataModule.stopRecording 999 2 : no recording running");
                return;
            }

            foreach (InputDataConnectionView cv in _inputDataConnectionList)
            {
                cv.Manager.stopRecording();
            }
            if (InputDataStorage != null)
            {
                InputDataStorage.WaitThread = null;
                waitForLastSamplesAndThenStopRecording();
            }
            Auxiliary.logprint(1, "InputDataModule.stopRecording 999");
        }

        /// <summary>
        /// Finishes a recording. It detaches the sample handler, resumes and repaints both charts
        /// (through Invoke when called off the UI thread), stops the timer, locks the storage and
        /// rebuilds all chart areas. The rebuild clears the drawing entries and their queues, so
        /// the final picture comes from replaying the whole locked storage up to MaximumSeconds,
        /// not from the live queues.
        /// </summary>
        private void waitForLastSamplesAndThenStopRecording()
        {
            Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 000");

            Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 010");
            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                Auxiliary.WriteLine(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 015 : RemoveNewSampleEvent " + idc.Manager.Prefix);
                idc.Manager.RemoveNewSampleEvent(addSampleToGraphic);
            }

            Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 020");
            if (_doUseLayoutDrawing)
            {
                Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 030");
                if (_mainChart.InvokeRequired)
                {
                    Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 040");
                    _mainChart.Invoke(new MethodInvoker(() =>
                    {
                        Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 100");
                        // Resuming here matches the SuspendLayout calls made in startRecording.
                        _mainChart.ResumeLayout();
                        Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 101");
                        _mainChart.Invalidate();
                        Auxiliary.logprint(1, "InputDataModule.waitForLastSamplesAndThenStopRecording 102");
                        _mainChart.Update();
                        Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 103");
                        _chartNumerical.ResumeLayout();
                        Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 104");
                        _chartNumerical.Invalidate();
                        Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 105");
                        _chartNumerical.Update();
                        Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 199");
                    }));
                }
                else
                {
                    _mainChart.ResumeLayout();
                    _mainChart.Invalidate();
                    _mainChart.Update();
                    _chartNumerical.ResumeLayout();
                    _chartNumerical.Invalidate();
                    _chartNumerical.Update();
                }
                Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 200");
                // The field is set to null after the first stop, so a repeated stop skips this
                // block.
                if (_drawChartsTimer != null)
                {
                    _drawChartsTimer.Stop();
                    _drawChartsTimer.Tick -= drawAllChartsEvent;
                    _drawChartsTimer = null;
                }
            }

            // Locking marks the storage as finished. Other methods test IsLocked to decide whether
            // to replay this storage or start a new one.
            InputDataStorage.IsLocked = true;

            createChartAreasAndSeries();

            if ((InputDataStorage != null) && (InputDataStorage.IsLocked))
            {
                setRecordingDurationInSeconds(Properties.MaximumSeconds);
                if (!_isDistributing)
                {
                    addSamplesFromInputDataStorage(InputDataStorage, (float)Properties.MaximumSeconds);
                }
            }
            Auxiliary.logprint(11, "InputDataModule.waitForLastSamplesAndThenStopRecording 999");
        }

        /// <summary>
        /// Shows a stored session in viewer mode. It restores the window if minimised, takes over
        /// the session's storage and layout, and builds the channel list from the storage instead
        /// of the managers. It then sets the X range and replays all samples up to the session
        /// length; a 12.5 s session gives axes ending at 12.5 and a replay up to 12.5f.
        /// </summary>
        internal void fillAndOpenWith(ReadingSession session)
        {
            Auxiliary.logprint(1, String.Format("InputDataModule.fillAndOpenWith 000 : session start:{0} client:{1}", session.StartTime, session.ClientName));

            _isOnlyViewer = true;

            if (WindowState == FormWindowState.Minimized) { WindowState = FormWindowState.Normal; }

            Show();
            BringToFront();

            // Caption order is client name, session type, start time.
            Text = String.Format("{2} - {0} - {1}", session.Type, session.StartTime.ToString(), session.ClientName);
            if (session.Type.Contains(Resource.S_TypeModifier_Game))
            {
                Text = String.Format("{2} - {0} - {1}", session.Type, session.StartTime.ToString(), session.ClientName);
            }
            InputDataStorage = null;
            InputDataStorage = session.InputDataStorage;
            Properties = session.InputDataViewProperties;
            createUsedChannelsFromInputDataStorage();
            initializeGuiControlsFromManager();
            distributeProperties();
            updateComboboxPropertiesPreset();
            setRecordingDurationInSeconds(session.Duration.TotalSeconds);
            addSamplesFromInputDataStorage(session.InputDataStorage, (float)session.Duration.TotalSeconds);
            Auxiliary.logprint(1, "InputDataModule.fillAndOpenWith 999");
        }

        /// <summary>
        /// Opens the presets dialog on the current layout, passing the list by reference so the
        /// dialog can add or remove presets. A new preset name then becomes the current layout's
        /// name and is added to the combo box. Removed presets leave the combo box, and if one was
        /// current the name falls back to "Default". Selecting the final name fires the selection
        /// handler, which reloads that layout if the list holds it.
        /// </summary>
        private void _btnPresets_Click(object sender, EventArgs e)
        {
            collectProperties();
            DialogViewPropertyPresets dvpp = new DialogViewPropertyPresets(ref PropertiesPresetList, Properties);
            dvpp.ShowDialog();

            // Clearing the selection raises the selection handler with a null item, which it
            // ignores.
            _cmbChoosePreset.SelectedIndex = -1;
            if (dvpp.PresetName != null)
            {
                Properties.Name = dvpp.PresetName;
                if (!_cmbChoosePreset.Items.Contains(Properties.Name)) _cmbChoosePreset.Items.Add(Properties.Name);

                _isInternalChange02 = true;
                _isInternalChange02 = false;
            }

            foreach (string presetName in dvpp.RemovablePresets)
            {
                _cmbChoosePreset.Items.Remove(presetName);
                if (Properties.Name == presetName)
                {
                    Properties.Name = "Default";
                }
            }

            _cmbChoosePreset.SelectedItem = Properties.Name;
            dvpp.Dispose();
        }
        /// <summary>
        /// Applies the preset picked in the combo box, ignoring selections made by code under
        /// _isInternalChange02. The current MaximumSeconds is kept aside because the preset carries
        /// its own value. With a locked storage, channels are rebuilt from that storage and its
        /// samples replayed over the kept duration. Otherwise a fresh empty storage is built from
        /// the managers and the charts are rebuilt.
        /// </summary>
        private void _cmbChoosePreset_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isInternalChange02) { return; }

            Auxiliary.logprint(1, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 000");
            string presetName = (string)_cmbChoosePreset.SelectedItem;
            Auxiliary.logprint(1, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 050 : presetName: " + presetName);
            if (PropertiesPresetList.Exists(p => p.Name == presetName) && (presetName != null))
            {
                Auxiliary.logprint(1, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 060 : presetName exists in list");
                double recordDuration = Properties.MaximumSeconds;
                Auxiliary.logprint(1, String.Format("InputDataModule._cmbChoosePreset_SelectedIndexChanged 061 a : PropertiesPresetList!=null -> {0}", PropertiesPresetList != null));
                Auxiliary.logprint(1, String.Format("InputDataModule._cmbChoosePreset_SelectedIndexChanged 061 b : PropertiesPresetList.Find( p => p.Name == presetName )!=null -> {0}", PropertiesPresetList.Find(p => p.Name == presetName) != null));
                ViewProperties newProps = PropertiesPresetList.Find(p => p.Name == presetName);
                if (newProps != null)
                {
                    Auxiliary.logprint(11, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 062");
                    Properties = newProps.Clone();
                    Auxiliary.logprint(1, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 070 : Properties.Name:" + this.Properties.Name);
                }
                // A locked storage means a finished recording or an opened session is on screen,
                // so it is redrawn instead of discarded.
                if ((InputDataStorage != null) && (InputDataStorage.IsLocked))
                {
                    Auxiliary.logprint(11, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 200 : InputDataStorage is locked");
                    createUsedChannelsFromInputDataStorage();
                    initializeGuiControlsFromManager();
                    distributeProperties();
                    setRecordingDurationInSeconds(recordDuration);
                    addSamplesFromInputDataStorage(InputDataStorage, (float)recordDuration);
                }
                else
                {
                    Auxiliary.logprint(11, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 250 : New InputDataStorage");
                    InputDataStorage = new InputDataStorage();
                    createUsedChannelsFromManager();
                    initializeGuiControlsFromManager();
                    createChartAreasAndSeries();
                    distributeProperties();
                }
            }
            Auxiliary.logprint(1, "InputDataModule._cmbChoosePreset_SelectedIndexChanged 999");
        }

        /// <summary>
        /// Redraws a stored recording through the live path. The sample handler is attached only
        /// during the replay, each manager pushes the storage's samples up to finalTimeStamp as
        /// sample events, and one direct call to drawAllChartsEvent drains the queues. Series whose
        /// names contain "x000x" keep their points; the readout anchor series ending in "nx000xn"
        /// and the "lx000xl" series both contain it.
        /// </summary>
        private void addSamplesFromInputDataStorage(InputDataStorage newInputDataStorage, float finalTimeStamp)
        {
            Auxiliary.logprint(11, "InputDataModule.sendAllSamplesFromInputDataStorage 000");
            foreach (Series s in _mainChart.Series) { if (!s.Name.Contains("x000x")) { s.Points.Clear(); } }
            foreach (Series s in _chartNumerical.Series) { if (!s.Name.Contains("x000x")) { s.Points.Clear(); } }
            foreach (GraphicChannelInfo gci in _graphicConnector.Values)
            {
                gci.SampleBuffer.Clear();
            }
            foreach (InputDataConnectionView idc in _inputDataConnectionList) { idc.Manager.AddNewSampleEvent(addSampleToGraphic); }
            Auxiliary.logprint(11, "InputDataModule.sendAllSamplesFromInputDataStorage 010");
            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                idc.Manager.addSamplesFromInputDataStorage(newInputDataStorage, finalTimeStamp);
            }
            Auxiliary.logprint(11, "InputDataModule.sendAllSamplesFromInputDataStorage 020");
            // Detached right after the replay, so manager events outside a recording are no longer
            // queued.
            foreach (InputDataConnectionView idc in _inputDataConnectionList) { idc.Manager.RemoveNewSampleEvent(addSampleToGraphic); }

            drawAllChartsEvent(null, null);
            Auxiliary.logprint(11, "InputDataModule.sendAllSamplesFromInputDataStorage 999");
        }

        /// <summary>
        /// Draws one dequeued sample. A value annotation gets the value with two decimals, and a
        /// series gets the point plus a tooltip such as "Force: 12.35N (3.20s)". If the series
        /// holds its value annotation in Tag, the annotation follows the line end, and any failure
        /// while placing it falls back to the raw point position and is only logged.
        /// </summary>
        private void addSamplesToGraphicI(InputDataStorageChannelSample sample, string channelID)
        {
            if (!(_graphicConnector.ContainsKey(channelID))) { return; }
            try
            {
                GraphicChannelInfo gci = _graphicConnector[channelID];

                if (gci.Annotation != null)
                {
                    gci.Annotation.Text = sample.Value.ToString("0.00");
                }

                if (gci.Series != null)
                {
                    Series s = gci.Series;
                    s.Points.AddXY(sample.TimeStamp, sample.Value);
                    s.Points[s.Points.Count - 1].ToolTip = String.Format("{2}: {1:F2}{3} ({0:F2}s)", sample.TimeStamp, sample.Value, gci.UserFriendlyName, gci.Unit);
                    if (s.Tag != null)
                    {
                        try
                        {
                            // chartWidth is the X axis maximum in seconds, not a pixel width.
                            double chartWidth = _mainChart.ChartAreas[s.ChartArea].AxisX.Maximum;
                            RectangleF axRect = InnerPlotPositionClientRectangleInPixel(_mainChart, _mainChart.ChartAreas[s.ChartArea]);
                            // Turns 30 px into axis units: an axis maximum of 60 s over a 600 px
                            // plot gives 60 * 30 / 600 = 3 s to the right of the last point.
                            double intervalBetweenPoints = chartWidth * 30 / axRect.Width;
                            double xPos = s.Points[s.Points.Count - 1].XValue + intervalBetweenPoints;
                            // Near the right edge the label is pulled back to 95 percent of the
                            // range, for example 57 s of 60 s.
                            if (xPos > chartWidth) { xPos = chartWidth - (chartWidth * 0.05); }
                            ((TextAnnotation)s.Tag).AnchorX = xPos;
                        }
                        catch (Exception e)
                        {
                            Auxiliary.WriteLine("InputDataModule.addSamplesToGraphicI 100 : " + e.Message);
                            try { ((TextAnnotation)s.Tag).AnchorX = s.Points[s.Points.Count - 1].XValue; }
                            catch (Exception ex) { Auxiliary.WriteLine("InputDataModule.addSamplesToGraphicI 101 : " + ex.Message); }
                        }
                        // The average spans as many trailing points as the sample frequency, one
                        // second of data, or all points if there are fewer; at 100 Hz with 40
                        // points it averages all 40.
                        int sizeOfMovingWindow = Math.Min((int)gci.SampleFrequency, s.Points.Count);
                        int ix1 = s.Points.Count;
                        int ix0 = Math.Max(0, s.Points.Count - sizeOfMovingWindow);
                        double value = 0;
                        for (int i = ix0; i < ix1; i++) { value += s.Points[i].YValues[0]; }
                        value /= ix1 - ix0;
                        try
                        {
                            // Series on the secondary axis are recognised by their "_2nd" legend
                            // and measured against AxisY2.
                            double axisMax = s.Legend.Contains("_2nd") ? _mainChart.ChartAreas[s.ChartArea].AxisY2.Maximum : _mainChart.ChartAreas[s.ChartArea].AxisY.Maximum;
                            // Lifts the label 2.5 percent of the axis maximum above the average:
                            // maximum 100 and average 50 give 52.5, and the result is capped at
                            // 100.
                            double yPos = value + (axisMax * 0.025);
                            if (yPos > axisMax) { yPos = axisMax; }
                            ((TextAnnotation)s.Tag).AnchorY = yPos;
                        }
                        catch (Exception e)
                        {
                            Auxiliary.WriteLine("InputDataModule.addSamplesToGraphicI 200 : " + e.Message);
                            try { ((TextAnnotation)s.Tag).AnchorY = value; }
                            catch (Exception ex) { Auxiliary.WriteLine("InputDataModule.addSamplesToGraphicI 201 : " + ex.Message); }
                        }
                    }
                }
            }
            catch (Exception e) { Auxiliary.WriteLine(1, String.Format("DRAW EXEPTION : {0}", e)); }
        }

        /// <summary>
        /// Handler for manager sample events. It only queues the sample under the channel's lock
        /// and leaves all chart work to drawAllChartsEvent; samples for channels without a drawing
        /// entry are dropped.
        /// </summary>
        private void addSampleToGraphic(object sender, InputDataNewSampleEventArgs args)
        {
            InputDataStorageChannelSample sample = args.Sample;
            string channelID = args.ChannelID;
            if (_graphicConnector.ContainsKey(channelID))
            {
                lock (_graphicConnector[channelID].SampleLock)
                {
                    _graphicConnector[channelID].SampleBuffer.Enqueue(sample);
                }
            }
        }

        /// <summary>
        /// Copies the zoom size and position of the changed axis onto the X and secondary X axes of
        /// every other line-graph area, so all stacked graphs show the same time window.
        /// </summary>
        private void axisViewChanged(object sender, System.Windows.Forms.DataVisualization.Charting.ViewEventArgs e)
        {
            List<Axis> axes = new List<Axis>();
            foreach (ChartArea a in _lineChartAreaList) { axes.Add(a.AxisX); }
            foreach (ChartArea a in _lineChartAreaList) { axes.Add(a.AxisX2); }
            foreach (Axis a in axes)
            {
                if (a != e.Axis)
                {
                    a.ScaleView.Size = e.Axis.ScaleView.Size;
                    a.ScaleView.Position = e.Axis.ScaleView.Position;
                }
            }
        }

        /// <summary>
        /// Converts the area's percent position into client pixels. An 800x400 chart with an area
        /// at X 0, Y 25, width 100, height 25 percent gives (0, 100, 800, 100).
        /// </summary>
        private RectangleF ChartAreaClientRectangleInPixel(Chart chart, ChartArea chartArea)
        {
            // source http://stackoverflow.com/questions/2049048/how-do-i-get-axis-coordinates-in-pixels-from-a-chart-in-net
            RectangleF chartAreaRectangleInPercent = chartArea.Position.ToRectangleF();
            float chartW = chart.ClientSize.Width / 100f;
            float chartH = chart.ClientSize.Height / 100f;
            return new RectangleF(chartW * chartAreaRectangleInPercent.X, chartH * chartAreaRectangleInPercent.Y, chartW * chartAreaRectangleInPercent.Width, chartH * chartAreaRectangleInPercent.Height);
        }

        /// <summary>
        /// Reads the layout from the controls into Properties: the free-window flag, both splitter
        /// positions as integer percentages, and a fresh property set from each connection view in
        /// place of the old list. A splitter at 741 of 1069 px gives 74100 / 1069 = 69 percent.
        /// </summary>
        private void collectProperties()
        {
            Auxiliary.logprint(11, "InputDataModuleView.collectProperties 000");
            Properties.InputDataPropertyList.Clear();
            Properties.IsFreeWindow = _chkFreeWindow.Checked;
            Properties.VerticalSplitterDistanceInPercent = 100 * _splitContainerControlsDivision.SplitterDistance / _splitContainerControlsDivision.Width;
            Properties.HorizontalSplitterDistanceInPercent = 100 * _splitContainerChartDivision.SplitterDistance / _splitContainerControlsDivision.Height;
            Auxiliary.logprint(11, String.Format("InputDataModuleView.collectProperties 031 : window width       : {0}", _splitContainerControlsDivision.Width));
            Auxiliary.logprint(11, String.Format("InputDataModuleView.collectProperties 032 : vert split dist    : {0}", _splitContainerControlsDivision.SplitterDistance));
            Auxiliary.logprint(11, String.Format("InputDataModuleView.collectProperties 030 : vert split percent : {0}", Properties.VerticalSplitterDistanceInPercent));

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                idc.collectProperties();
                Properties.InputDataPropertyList.Add(idc.Properties);
            }
            Auxiliary.logprint(11, "InputDataModuleView.collectProperties 999");
        }

        /// <summary>
        /// Rebuilds every chart area, series and annotation, and if a finished recording is loaded,
        /// restores the X range and replays it unless properties are being distributed. Outside
        /// distribution the preset selection is cleared and the combo box refilled. The tab strip
        /// is repainted because tab colours show each connection's state.
        /// </summary>
        private void connectionChangedHandlingI()
        {
            createChartAreasAndSeries();

            if ((InputDataStorage != null) && (InputDataStorage.IsLocked))
            {
                setRecordingDurationInSeconds(Properties.MaximumSeconds);
                if (!_isDistributing)
                {
                    addSamplesFromInputDataStorage(InputDataStorage, (float)Properties.MaximumSeconds);
                }
            }

            if (!_isDistributing)
            {
                Auxiliary.WriteLine(11, "InputDataModuleView.connectionChangedHandlingI 100 : _cmbChoosePreset.SelectedIndex = -1");
                _cmbChoosePreset.SelectedIndex = -1;
                updateComboboxPropertiesPreset();
            }

            _tabControl1.Invalidate();
            _tabControl1.Update();
        }

        /// <summary>
        /// Central handler for change events from the connection views. Changes to what is
        /// displayed rename the layout to "Default", so it no longer passes for a preset. A channel
        /// reset starts a new empty storage, and readiness or use changes raise
        /// ReadyForMeasurement. A pure visibility change only refreshes the preset list; every
        /// other change rebuilds the charts on the UI thread.
        /// </summary>
        private void connectionChangedHandling(object sender, ChangedConnectionEventArgs e)
        {
            Auxiliary.WriteLine(11, "InputDataModuleView.connectionChangedHandling 000");
            if (_isInternalChange01)
            {
                Auxiliary.WriteLine(11, "InputDataModuleView.connectionChangedHandling 999 1 : internal change");
                return;
            }

            if (!(_isDistributing))
            {
                if ((e.ChangeMode == InputDataConnectionView.ChangeMode.ChangeLineGraph) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.ConnectionUsed) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.DontShow) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.NewBargraph) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.NewColor) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.NewLinegraph) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.NewNumerical) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.SecondaryAxis) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.CategoryVisibilityChanged) ||
                   (e.ChangeMode == InputDataConnectionView.ChangeMode.ShowValue)
                   )
                {
                    Properties.Name = "Default";
                }
            }

            if (e.ChangeMode == InputDataConnectionView.ChangeMode.ResetChannels)
            {
                InputDataStorage = new InputDataStorage();
                createUsedChannelsFromManager();
            }

            if ((e.ChangeMode == InputDataConnectionView.ChangeMode.ReadyForMeasurement) || (e.ChangeMode == InputDataConnectionView.ChangeMode.ConnectionUsed) )
            {
                OnInputDataModuleViewEvent(InputDataModuleViewEventType.ReadyForMeasurement);
            }

            if (e.ChangeMode == InputDataConnectionView.ChangeMode.CategoryVisibilityChanged) // only visibility change
            {
                _cmbChoosePreset.SelectedIndex = -1;
                updateComboboxPropertiesPreset();
            }
            else
            {
                if (_mainChart.InvokeRequired)
                {
                    _mainChart.Invoke(new MethodInvoker(() =>
                    {
                        connectionChangedHandlingI();
                    }));
                }
                else
                {
                    connectionChangedHandlingI();
                }
            }
            Auxiliary.WriteLine(11, "InputDataModuleView.connectionChangedHandling 999 9");
        }

        /// <summary>
        /// Creates one stacked line-graph area with a zoomable, cursor-enabled X axis starting at
        /// 0. Two legends are docked inside it: the area name on the left for primary-axis series
        /// and the name plus "_2nd" on the right for secondary-axis series. The area is recorded as
        /// unused until createAndAddLineGraphSeries places a series in it.
        /// </summary>
        private void createAndAddLineGraphChartArea(string areaTag, ref Dictionary<string, bool> lineChartAreaUsageList)
        {
            ChartArea ca = new ChartArea(areaTag);

            int axisLabelFontSize = 7;
            ca.AxisX.LabelAutoFitMaxFontSize = axisLabelFontSize;
            ca.AxisY.LabelAutoFitMaxFontSize = axisLabelFontSize;

            ca.AxisX.IsStartedFromZero = true;
            ca.AxisX.Minimum = 0;
            ca.AxisX.MajorGrid.LineColor = Color.LightGray;
            ca.AxisX.MajorGrid.Enabled = true;
            ca.AxisX.LabelStyle.Format = "#.#";

            ca.AxisX.ScaleView.Zoomable = true;
            ca.CursorX.AutoScroll = true;
            ca.CursorX.IsUserSelectionEnabled = true;
            ca.CursorX.IsUserEnabled = true;

            // Alpha 0 makes the area background transparent, so the chart's own background shows
            // through.
            ca.BackColor = Color.FromArgb(0, Color.White);
            ca.CursorX.LineColor = Color.Black;
            ca.CursorX.LineWidth = 1;
            ca.CursorX.LineDashStyle = ChartDashStyle.Dot;
            ca.CursorX.Interval = 0;
            ca.CursorY.IsUserSelectionEnabled = false;
            ca.CursorY.IsUserEnabled = false;


            ca.AxisY.MajorGrid.LineColor = Color.LightGray;
            ca.AxisY.IsStartedFromZero = false;
            ca.AxisY.MajorGrid.Enabled = true;

            ca.AxisY2.MajorGrid.LineColor = Color.LightGray;
            ca.AxisY2.IsStartedFromZero = false;
            ca.AxisY2.MajorGrid.Enabled = false;

            ca.BorderColor = Color.Black;
            ca.BorderWidth = 1;
            ca.BorderDashStyle = ChartDashStyle.Solid;

            ca.Name = areaTag;


            Legend legend = new Legend(areaTag);
            legend.Font = new Font("Segoe UI", axisLabelFontSize, legend.Font.Style);
            legend.DockedToChartArea = ca.Name;
            legend.Docking = Docking.Left;
            legend.Alignment = StringAlignment.Near;
            // The legend keeps its area in Tag.
            legend.Tag = ca; // describes legend position
            legend.BackColor = Color.FromArgb(180, _mainChart.BackColor);
            Legend legend2 = new Legend(areaTag + "_2nd");
            legend2.TitleFont = new Font("Segoe UI", axisLabelFontSize, legend.TitleFont.Style); ;
            legend2.Font = new Font("Segoe UI", axisLabelFontSize, legend.Font.Style);
            legend2.DockedToChartArea = ca.Name;
            legend2.Docking = Docking.Right;
            legend2.Alignment = StringAlignment.Near;
            legend2.Tag = ca; // describes legend position
            legend2.BackColor = Color.FromArgb(180, _mainChart.BackColor);

            _mainChart.Legends.Add(legend);
            _mainChart.Legends.Add(legend2);
            _mainChart.ChartAreas.Add(ca);
            // Dictionary.Add throws if two areas share the same tag.
            lineChartAreaUsageList.Add(areaTag, false);
        }

        /// <summary>
        /// Adds the series for one line-graph channel, registers it for its channel id and marks
        /// its area used. When the channel shows its value, a rectangle annotation bound to the
        /// area's X axis and the matching Y axis is stored in series.Tag, where
        /// addSamplesToGraphicI moves it, and in the drawing entry, where its text is updated.
        /// </summary>
        private void createAndAddLineGraphSeries(string areaTag, ChannelInputViewController.ViewProperties prop, ref Dictionary<string, bool> lineChartAreaUsageList)
        {
            string lineGraphName = prop.UserfriendlyName;
            int lineGraphNameIndex = 1;
            bool doubleNameChecker = true;
            // Chart series names must be unique, so a number is appended and raised until the name
            // is free: with "Force" and "Force 1" taken, the new series becomes "Force 2".
            do
            {
                doubleNameChecker = true;
                foreach (Series s4 in _mainChart.Series)
                {
                    if (s4.Name == lineGraphName)
                    {
                        doubleNameChecker = false;
                        lineGraphName = string.Format("{0} {1}", prop.UserfriendlyName, lineGraphNameIndex++);
                    }
                }
            } while (!doubleNameChecker);

            Series series = new Series(lineGraphName);
            series.ChartType = SeriesChartType.FastLine;
            series.Color = prop.LineColor;
            series.IsVisibleInLegend = true;
            series.ChartArea = areaTag;
            if (prop.DoUseSecondaryYAxis)
            {
                series.YAxisType = AxisType.Secondary;
                series.Legend = areaTag + "_2nd";
            }
            else
            {
                series.YAxisType = AxisType.Primary;
                series.Legend = areaTag;
            }
            lineChartAreaUsageList[series.ChartArea] = true;
            _mainChart.Series.Add(series);
            _graphicConnector.Add(prop.UniqueChannelId, series);

            if (prop.DoShowValue)
            {
                RectangleAnnotation anno = new RectangleAnnotation();
                anno.Name = string.Format("{0} {1}", areaTag, _ixAnnotation++);
                anno.Text = String.Format("{0}", series.Name.Length);
                anno.LineColor = Color.LightGray;
                anno.Font = new Font("Segoe UI", 8, System.Drawing.FontStyle.Bold);
                anno.ForeColor = prop.LineColor;
                // The annotation keeps its area in Tag;
                // setPositionAndAlignmentOfLinegraphAnnotations selects annotations by it.
                anno.Tag = _mainChart.ChartAreas[areaTag];
                anno.IsSizeAlwaysRelative = false;
                anno.AxisX = _mainChart.ChartAreas[areaTag].AxisX;
                anno.AxisY = prop.DoUseSecondaryYAxis ? _mainChart.ChartAreas[areaTag].AxisY2 : _mainChart.ChartAreas[areaTag].AxisY;
                _mainChart.Annotations.Add(anno);
                series.Tag = anno;
                Auxiliary.logprint(11, String.Format("InputDataModule.createStorageAndChannelsAndCharts 700 : Add to _channelAnnotationConnector : channel:{0} anno:{1}", prop.UniqueChannelId, anno));
                _graphicConnector.Add(prop.UniqueChannelId, anno);
            }
        }

        /// <summary>
        /// Builds one numeric readout: an area with fixed, hidden axes (X 0 to 2, Y -1.5 to 1.5),
        /// an invisible point series that only supplies anchor points, a legend titled with the
        /// channel name, and two text annotations. The title is anchored at point (1, 1) and the
        /// value at point (1, 0). Only the value annotation is registered for the channel, so
        /// incoming samples update it.
        /// </summary>
        private void createAndAddNumericalChartArea(string areaTag, ChannelInputViewController.ViewProperties prop)
        {
            int axisLabelFontSize = 7;
            ChartArea ca = new ChartArea(areaTag);
            ca.BackColor = Color.FromArgb(0, Color.White);
            ca.BorderColor = Color.Black;
            ca.BorderWidth = 1;
            ca.BorderDashStyle = ChartDashStyle.Solid;
            ca.AxisX.LabelAutoFitMaxFontSize = axisLabelFontSize;
            ca.AxisX.IsStartedFromZero = true;
            ca.AxisX.Minimum = 0;
            ca.AxisX.Maximum = 2;
            ca.AxisX.MajorGrid.LineColor = Color.LightGray;
            ca.AxisX.LabelStyle.Format = "#.#";
            ca.AxisX.ScaleView.Zoomable = false;
            ca.CursorX.AutoScroll = false;
            ca.CursorX.IsUserSelectionEnabled = false;
            ca.AxisY.LabelAutoFitMaxFontSize = axisLabelFontSize;
            ca.AxisY.IsStartedFromZero = false;

            ca.AxisX.Enabled = AxisEnabled.False;
            ca.AxisY.MajorGrid.LineColor = Color.LightGray;
            ca.AxisX.MajorGrid.Enabled = false;
            ca.AxisX.MinorGrid.Enabled = false;
            ca.AxisY.Enabled = AxisEnabled.False;
            ca.AxisY.Minimum = -1.5;
            ca.AxisY.Maximum = 1.5;

            // The name contains "x000x", so addSamplesFromInputDataStorage keeps these anchor
            // points when it clears series.
            Series seriesRahmen = new Series(areaTag + "nx000xn");
            seriesRahmen.ChartType = SeriesChartType.Point;
            seriesRahmen.Color = Color.FromArgb(0, Color.White);
            seriesRahmen.BorderWidth = 0;
            seriesRahmen.ChartArea = areaTag;
            seriesRahmen.Legend = areaTag;
            seriesRahmen.IsVisibleInLegend = false;
            seriesRahmen.Points.AddXY(0, 0);
            seriesRahmen.Points.AddXY(1, 0);
            seriesRahmen.Points.AddXY(1, 1);
            seriesRahmen.Points.AddXY(1, -1);
            _chartNumerical.Series.Add(seriesRahmen);

            Legend legend = new Legend(areaTag);
            legend.Title = prop.UserfriendlyName;
            legend.TitleFont = new Font("Segoe UI", axisLabelFontSize, legend.TitleFont.Style);
            legend.Font = new Font(legend.Font.FontFamily, axisLabelFontSize, legend.Font.Style);
            legend.Docking = Docking.Left;
            legend.DockedToChartArea = ca.Name;

            string aTag = areaTag;
            TextAnnotation channelName = new TextAnnotation();
            channelName.LineColor = Color.LightGray;
            // The "NUM_Title" and "NUM_Value" name prefixes, together with the area in Tag, are
            // how the numeric layout finds these annotations.
            channelName.Name = "NUM_Title " + areaTag + " ";
            channelName.ClipToChartArea = aTag;
            channelName.Font = new Font("Segoe UI", 8, System.Drawing.FontStyle.Bold);
            channelName.Text = prop.UserfriendlyName;
            channelName.AnchorDataPoint = seriesRahmen.Points[2];
            channelName.AnchorOffsetY = NumericalTitleAnchorOffsetY;
            channelName.Tag = ca; // describes legend position
            _chartNumerical.Annotations.Add(channelName);

            TextAnnotation channelValue = new TextAnnotation();
            channelValue.LineColor = Color.LightGray;
            channelValue.Name = "NUM_Value " + areaTag + " ";
            channelValue.ClipToChartArea = aTag;
            // Placeholder text until the first sample is drawn.
            channelValue.Text = "0,00";
            channelValue.Font = new Font("Segoe UI", 10, System.Drawing.FontStyle.Bold);
            channelValue.ForeColor = prop.LineColor;
            channelValue.AnchorDataPoint = seriesRahmen.Points[1];
            channelValue.AnchorOffsetY = NumericalValueAnchorOffsetY;
            channelValue.Tag = ca; // describes legend position

            _chartNumerical.Annotations.Add(channelValue);
            Auxiliary.logprint(11, String.Format("InputDataModule.createAndAddNumericalChartArea 200    : Add to _channelAnnotationConnector : channel:{0} anno:{1}", prop.UniqueChannelId, channelValue));
            _graphicConnector.Add(prop.UniqueChannelId, channelValue);

            _chartNumerical.Legends.Add(legend);
            _chartNumerical.ChartAreas.Add(ca);
            _numericalChartAreaList.Add(ca);
        }

        /// <summary>
        /// Tears down and rebuilds both charts from the connection views, clearing everything
        /// first, including the designer's placeholder area and series, the drawing entries and
        /// both area lists. For each used connection all its line-graph areas are created, line
        /// channels add series, and areas left empty are removed again. Titles follow for the
        /// remaining areas, then the numeric readouts and the layout of both charts; the rest only
        /// logs the result.
        /// </summary>
        private void createChartAreasAndSeries()
        {
            // Returns when either chart has not been created yet.
            if ((_mainChart == null) || (_chartNumerical == null))
            { return; }

            // Viewer mode marks the charts with an off-white background.
            if (_isOnlyViewer)
            {
                _mainChart.BackColor = Color.FromArgb(255, 250, 250, 250);
                _chartNumerical.BackColor = Color.FromArgb(255, 250, 250, 250);
            }
            else
            {
                _mainChart.BackColor = Color.White;
                _chartNumerical.BackColor = Color.White;
            }

            _mainChart.ChartAreas.Clear();
            _mainChart.Series.Clear();
            _mainChart.Legends.Clear();
            _mainChart.Titles.Clear();
            _mainChart.Annotations.Clear();

            _chartNumerical.ChartAreas.Clear();
            _chartNumerical.Series.Clear();
            _chartNumerical.Legends.Clear();
            _chartNumerical.Titles.Clear();
            _chartNumerical.Annotations.Clear();

            // Keyed by area tag; the value tells whether any series uses that area.
            Dictionary<string, bool> lineChartAreaUsageList = new Dictionary<string, bool>(); // <areaTag, used?>
            lineChartAreaUsageList.Clear();
            _lineChartAreaList.Clear();
            _numericalChartAreaList.Clear();
            _graphicConnector.Clear();

            _ixAnnotation = 0;

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                if (idc.Manager.IsUsed)
                {
                    for (int i = 0; i < idc.NbLineGraphs; i++)
                    {
                        string areaTag = idc.getLineGraphAreaTag(i);
                        Auxiliary.logprint(11, "InputDataModule.createStorageAndChannelsAndCharts 100 : Add area " + areaTag);
                        createAndAddLineGraphChartArea(areaTag, ref lineChartAreaUsageList);
                    }
                    foreach (ChannelInputViewController.ViewProperties prop in idc.Properties.ChannelPropertyList)
                    {
                        if (prop.IsLinegraph)
                        {
                            createAndAddLineGraphSeries(idc.getLineGraphAreaTagByChannelId(prop.UniqueChannelId), prop, ref lineChartAreaUsageList);
                        }
                    }
                    // The dictionary covers all connections, but areas of earlier connections are
                    // already used or removed, so only this connection's empty areas go.
                    removeUnusedLineGraphChartAreas(idc, ref lineChartAreaUsageList);
                    _lineChartAreaList.Clear();
                    // Refilled from every remaining key after each connection, so after the loop
                    // it lists the line areas of all used connections.
                    foreach (String s in lineChartAreaUsageList.Keys) { _lineChartAreaList.Add(_mainChart.ChartAreas[s]); }
                }
            }

            foreach (ChartArea area in _lineChartAreaList)
            {
                string name = area.Name;
                Title title = new Title(name);
                title.Font = new Font("Segoe UI", 8, System.Drawing.FontStyle.Bold);
                title.DockedToChartArea = name;
                _mainChart.Titles.Add(title);
            }

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                if (idc.Manager.IsUsed)
                {
                    foreach (ChannelInputViewController.ViewProperties prop in idc.Properties.ChannelPropertyList)
                    {
                        Auxiliary.logprint(11, String.Format("InputDataModule.createStorageAndChannelsAndCharts 200 : Check prop for numerical {0} / {1} is numerical={2}", prop.UniqueChannelId, prop.UserfriendlyName, prop.IsNumerical));
                        if (prop.IsNumerical)
                        {
                            createAndAddNumericalChartArea(idc.getNumericalAreaTagByChannelId(prop.UniqueChannelId), prop);
                        }
                    }
                }
            }

            // Runs only after both area lists are final, because it sizes areas by their count.
            setPositionsAndAlignment();

            int b = 11;

            Auxiliary.logprint(b, "InputDataModule.createStorageAndChannelsAndCharts 500 :   C H E C K   * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * * ");

            Auxiliary.logprint(b, "InputDataModule.createStorageAndChannelsAndCharts 501 : Annotations");
            int i0 = 0;
            foreach (Annotation anno in _mainChart.Annotations)
            {
                Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 502 a : Annotation [{0}]:\"{1}\" anchor:{2}/{3}", i0, anno.Name, anno.AnchorX, anno.AnchorY));
                i0++;
            }
            foreach (Annotation anno in _chartNumerical.Annotations)
            {
                Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 502 b : Annotation [{0}]:\"{1}\" anchor:{2}/{3}", i0, anno.Name, anno.AnchorX, anno.AnchorY));
                i0++;
            }

            foreach (ChartArea area in _numericalChartAreaList)
            {
                Auxiliary.logprint(b, "InputDataModule.createStorageAndChannelsAndCharts 503 : Numerical chart area : \"" + area.Name + "\"");
            }
            foreach (KeyValuePair<string, GraphicChannelInfo> kP in _graphicConnector)
            {
                if (kP.Value.Annotation != null)
                {
                    Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 504 : connector key:{0} value:\"{1}\" pos: {2}/{3}", kP.Key, kP.Value.Annotation.Name, kP.Value.Annotation.AnchorX, kP.Value.Annotation.AnchorY));
                    Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 504 : connector key:{0} value:{1}", kP.Key, kP.Value.Annotation.AnchorX));
                }
            }

            Auxiliary.logprint(b, "InputDataModule.createStorageAndChannelsAndCharts 551 : Legends");
            int i1 = 0;
            foreach (Legend legend in _mainChart.Legends)
            {
                if (legend.DockedToChartArea != "NotSet")
                {
                    Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 552 a: Legend [{0}]    \"{1}\"  area:\"{2}\" x:{3} y:{4} w:{5} h:{6}", i1, legend.Name, legend.DockedToChartArea, legend.Position.X, legend.Position.Y, legend.Position.Width, legend.Position.Height));
                }
                i1++;
            }
            foreach (Legend legend in _chartNumerical.Legends)
            {
                if (legend.DockedToChartArea != "NotSet")
                {
                    Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 552 b: Legend [{0}]    \"{1}\"  area:\"{2}\" x:{3} y:{4} w:{5} h:{6}", i1, legend.Name, legend.DockedToChartArea, legend.Position.X, legend.Position.Y, legend.Position.Width, legend.Position.Height));
                }
                i1++;
            }
            int i2 = 0;
            foreach (Series series in _mainChart.Series)
            {
                if (series.ChartArea != "")
                {
                    Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 553 a: Series [{0}]    \"{1}\" -> legend:\"{2}\" area:\"{3}\"", i2, series.Name, series.Legend, series.ChartArea));
                }
                i2++;
            }
            foreach (Series series in _chartNumerical.Series)
            {
                if (series.ChartArea != "")
                {
                    Auxiliary.logprint(b, String.Format("InputDataModule.createStorageAndChannelsAndCharts 553 b: Series [{0}]    \"{1}\" -> legend:\"{2}\" area:\"{3}\"", i2, series.Name, series.Legend, series.ChartArea));
                }
                i2++;
            }
        }

        /// <summary>
        /// Adds to the current storage the channels each view builds from its controls;
        /// prepareRecording uses this.
        /// </summary>
        private void addUsedChannelsToInputDataStorage()
        {
            foreach (InputDataConnectionView cv in _inputDataConnectionList)
            {
                foreach (InputDataStorageChannel mbsc in cv.createUsedChannelListFromGUI())
                {
                    Auxiliary.logprint(11, "InputDataModule.addUsedChannelsFromGUI 100 : Add channel " + mbsc.UniqueID + " : \"" + mbsc.UserfriendlyName + "\"");
                    InputDataStorage.addChannel(mbsc);
                }
            }
        }

        /// <summary>
        /// Lets each view rebuild its channel list from a stored recording rather than from its
        /// device.
        /// </summary>
        private void createUsedChannelsFromInputDataStorage()
        {
            Auxiliary.logprint(11, "InputDataModule.createUsedChannelsFromInputDataStorage 000");
            foreach (InputDataConnectionView cv in _inputDataConnectionList)
            {
                cv.createChannelListFromStorage(InputDataStorage);
            }
            Auxiliary.logprint(11, "InputDataModule.createUsedChannelsFromInputDataStorage 999");
        }

        /// <summary>
        /// Adds to the current storage every channel the managers report as used.
        /// </summary>
        private void createUsedChannelsFromManager()
        {
            foreach (InputDataConnectionView cv in _inputDataConnectionList)
            {
                foreach (InputDataStorageChannel idsc in cv.Manager.createUsedChannelList())
                {
                    Auxiliary.logprint(11, "InputDataModule.addUsedChannelsFromManagerToInputDataStorage 100 : Add channel " + idsc.UniqueID + " : \"" + idsc.UserfriendlyName + "\"");
                    InputDataStorage.addChannel(idsc);
                }
            }
        }

        /// <summary>
        /// Unless in viewer mode, it saves the window bounds, the free flag and the serialized
        /// layout to user settings; RestoreBounds is used when the window is not in normal state.
        /// The preset list is saved to the database in every case. A user close is cancelled and
        /// the form hidden, so the same instance and its connections can be shown again; other
        /// close reasons let it close.
        /// </summary>
        private void DeviceChannelsModule_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_isOnlyViewer)
            {
                Settings.Default.IDMV_Bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
                Settings.Default.IDMV_StartPosition = StartPosition;
                Settings.Default.IDMV_Location = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
                Settings.Default.IDMV_IsFreeWindow = _chkFreeWindow.Checked;

                Auxiliary.WriteLine(11, "InputDataModuleView.DeviceChannelsModule_FormClosing 100 : save view settings");
                byte[] data;
                ViewProperties props = getCurrentViewProperties() ?? Properties; // hidden: the last properties
                IFormatter formatter = new BinaryFormatter();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    formatter.Serialize(memoryStream, props);
                    data = memoryStream.ToArray();
                }
                Settings.Default.InputDataModuleSettings = Convert.ToBase64String(data);
                Settings.Default.Save();
            }

            DBManager.setInputDataViewPropertiesPresets(PropertiesPresetList);

            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Replaces maximising with a switch between two normal-state sizes. The first request
        /// sizes the window from its maximised client size, 42 px shorter, at (0, 0), and the next
        /// one restores the bounds saved at the last resize start. Setting WindowState back to
        /// Normal raises Resize again, which this check then ignores.
        /// </summary>
        private void DeviceChannelsModule_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                if (!_windowMaximized)
                {
                    Bounds = new Rectangle(0, 0, ClientRectangle.Size.Width, ClientRectangle.Size.Height - 42);
                    _windowMaximized = !_windowMaximized;
                    WindowState = FormWindowState.Normal;
                }
                else
                {
                    Bounds = _savedBoundsRectangle;
                    _windowMaximized = !_windowMaximized;
                    WindowState = FormWindowState.Normal;
                }
            }
        }

        private void DeviceChannelsModule_ResizeBegin(object sender, EventArgs e)
        {
            _savedBoundsRectangle = Bounds;
        }

        /// <summary>
        /// Pushes Properties into the controls: the splitters and, for each connection view, the
        /// property set whose Name equals its manager prefix. Views without a match keep their
        /// state. For example, 69 percent of a 1069 px width gives 737 px, and a stored percentage
        /// above 100 is replaced by 80.
        /// </summary>
        private void distributeProperties()
        {
            Auxiliary.logprint(11, "InputDataModuleView.distributeProperties 000");
            _isDistributing = true;
            _chkFreeWindow.Checked = Properties.IsFreeWindow;
            if (_isOnlyViewer)
            {
                Auxiliary.logprint(11, "InputDataModuleView.distributeProperties 010 : only viewer");
                // In viewer mode the control panel shrinks to 100 px, whatever the stored layout
                // says.
                _splitContainerControlsDivision.SplitterDistance = _splitContainerControlsDivision.Width - 100;
                Auxiliary.logprint(11, String.Format("InputDataModuleView.distributeProperties 011 : vert split dist    : {0}", _splitContainerControlsDivision.SplitterDistance));
            }
            else
            {
                if (Properties.VerticalSplitterDistanceInPercent > 100)
                {
                    Auxiliary.logprint(11, "InputDataModuleView.distributeProperties 020 : percent > 100 => use 80%");
                    Properties.VerticalSplitterDistanceInPercent = 80;
                }
                _splitContainerControlsDivision.SplitterDistance = (_splitContainerControlsDivision.Width * Properties.VerticalSplitterDistanceInPercent) / 100;
                Auxiliary.logprint(11, String.Format("InputDataModuleView.distributeProperties 030 : vert split percent : {0}", Properties.VerticalSplitterDistanceInPercent));
                Auxiliary.logprint(11, String.Format("InputDataModuleView.distributeProperties 031 : window width       : {0}", _splitContainerControlsDivision.Width));
                Auxiliary.logprint(11, String.Format("InputDataModuleView.distributeProperties 032 : vert split dist    : {0}", _splitContainerControlsDivision.SplitterDistance));

                if (Properties.VerticalSplitterDistanceInPercent <= 100)
                {
                    // The horizontal split is taken from the outer container's height: 80 percent
                    // of 717 px gives 573.
                    _splitContainerChartDivision.SplitterDistance = (_splitContainerControlsDivision.Height * Properties.HorizontalSplitterDistanceInPercent) / 100;
                }
                else
                {
                    _splitContainerChartDivision.SplitterDistance = (_splitContainerControlsDivision.Height * 80) / 100;
                }
            }

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                foreach (InputDataConnectionView.ViewProperties props in Properties.InputDataPropertyList)
                {
                    if (props.Name == idc.Manager.Prefix)
                    {
                        idc.distributeProperties(props);
                        break;
                    }
                }
            }
            _isDistributing = false;
            Auxiliary.logprint(11, "InputDataModuleView.distributeProperties 999");
        }

        /// <summary>
        /// Timer tick that drains the queued samples onto the charts. The main chart is repainted
        /// before the drain, so new line points appear on the next tick. The numeric chart is
        /// repainted after the drain, so it shows the newest values at once. Each chart's layout is
        /// suspended again afterwards, the state startRecording set up, and each queue is drained
        /// under its own lock.
        /// </summary>
        private void drawAllChartsEvent(object sender, EventArgs e)
        {
            _mainChart.ResumeLayout();
            _mainChart.Invalidate();
            _mainChart.Update();
            _mainChart.SuspendLayout();
            foreach (GraphicChannelInfo gci in _graphicConnector.Values)
            {
                lock (gci.SampleLock)
                {
                    while (gci.SampleBuffer.Count > 0)
                    {
                        addSamplesToGraphicI(gci.SampleBuffer.Dequeue(), gci.ChannelId);
                    }
                }
            }
            _chartNumerical.ResumeLayout();
            _chartNumerical.Invalidate();
            _chartNumerical.Update();
            _chartNumerical.SuspendLayout();
        }

        /// <summary>
        /// Adds a connection view to the list, subscribes to its change events and docks it,
        /// scrollable, into a new tab named by the view.
        /// </summary>
        private void incorporateDeviceConnection(InputDataConnectionView deviceConnection)
        {
            _inputDataConnectionList.Add(deviceConnection);
            deviceConnection.ChangedConnection += new InputDataConnectionView.ChangedConnectionEventHandler(connectionChangedHandling);
            TabPage tp = new TabPage();
            tp.Text = deviceConnection.getTabName();
            tp.Controls.Add(deviceConnection);
            deviceConnection.Dock = DockStyle.Fill;
            deviceConnection.AutoScroll = true;
            _tabControl1.Controls.Add(tp);
        }

        /// <summary>
        /// Resets the shared initial colour index so line colours are handed out from the start
        /// again. The internal-change flag makes the change events raised by the views'
        /// initialisation be ignored.
        /// </summary>
        private void initializeGuiControlsFromManager()
        {
            Auxiliary.logprint(11, "InputDataModuleView.initializeGuiControlsFromManager 000");
            ChannelInputViewController._ixInitialColor = 0;
            _isInternalChange01 = true;
            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                idc.initializeGuiControlsFromManager();
            }
            _isInternalChange01 = false;
            Auxiliary.logprint(11, "InputDataModuleView.initializeGuiControlsFromManager 999");
        }

        /// <summary>
        /// The inner plot position is in percent of the chart area, so the two conversions combine:
        /// an area of 800x100 px at Y 100 with an inner plot of (10, 10, 80, 80) gives (80, 110,
        /// 640, 80).
        /// </summary>
        private RectangleF InnerPlotPositionClientRectangleInPixel(Chart chart, ChartArea chartArea)
        {
            // source http://stackoverflow.com/questions/2049048/how-do-i-get-axis-coordinates-in-pixels-from-a-chart-in-net
            RectangleF innerPlotRectangleInPercent = chartArea.InnerPlotPosition.ToRectangleF();
            RectangleF chartAreaRectangle = ChartAreaClientRectangleInPixel(chart, chartArea);
            float chartW = chartAreaRectangle.Width / 100f;
            float chartH = chartAreaRectangle.Height / 100f;
            return new RectangleF(chartAreaRectangle.X  + chartW * innerPlotRectangleInPercent.X, chartAreaRectangle.Y + chartH * innerPlotRectangleInPercent.Y, chartW * innerPlotRectangleInPercent.Width, chartH * innerPlotRectangleInPercent.Height);
        }

        /// <summary>
        /// A preset is usable unless a connection view with the same prefix rejects its property
        /// set. Sets with no matching view are ignored, so a preset with an empty list is always
        /// usable.
        /// </summary>
        private bool isPropertiesPresetUsable(ViewProperties propertiesPreset)
        {
            Auxiliary.logprint(11, "InputDataModuleView.isPropertiesPresetUsable 000");
            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                foreach (InputDataConnectionView.ViewProperties props in propertiesPreset.InputDataPropertyList)
                {
                    if (props.Name == idc.Manager.Prefix)
                    {
                        Auxiliary.logprint(11, "InputDataModuleView.isPropertiesPresetUsable 100 : check " + props.Name);
                        if (!(idc.isPropertiesPresetUsable(props)))
                        {
                            Auxiliary.logprint(11, "InputDataModuleView.isPropertiesPresetUsable 999 1 : not usable");
                            return false;
                        }
                    }
                }
            }
            Auxiliary.logprint(11, "InputDataModuleView.isPropertiesPresetUsable 999 9 : usable");
            return true;
        }

        /// <summary>
        /// Moves the cursor line of every area to the mouse X. If the mouse really moved, it hides
        /// the tooltip and hit-tests the main chart. A data point within 5 px of the pointer in
        /// both directions, measured on either the primary or the secondary Y axis, shows its
        /// tooltip 15 px above the pointer.
        /// </summary>
        private void mouseMove(object sender, MouseEventArgs e)
        {
            // source http://stackoverflow.com/questions/23799433/chart-line-control

            Point mousePoint = new Point(e.X, e.Y);
            var mousePoint2 = e.Location; // mouse position
            foreach (var chartArea in _mainChart.ChartAreas)
            {
                // sets custom cursor position in the chart

                chartArea.CursorX.SetCursorPixelPosition(mousePoint, true);
            }

            if (prevPosition.HasValue && mousePoint == prevPosition.Value) // prevents repeating tooltip's show and hide
                return; // if mouse hasn't moved, exiting

            _tooltip.RemoveAll(); // hiding tooltip
            prevPosition = mousePoint;

            // checks the chart elements under the mouse
            foreach (var result in _mainChart.HitTest(mousePoint2.X, mousePoint2.Y, false, ChartElementType.DataPoint))
            {
                if (result.ChartElementType == ChartElementType.DataPoint)
                {
                    var prop = result.Object as DataPoint;
                    if (prop != null)
                        if ((Math.Abs(mousePoint2.X - result.ChartArea.AxisX.ValueToPixelPosition(prop.XValue)) < 5 &&
                             Math.Abs(mousePoint2.Y - result.ChartArea.AxisY.ValueToPixelPosition(prop.YValues[0])) < 5
                             )
                            || (Math.Abs(mousePoint2.X - result.ChartArea.AxisX.ValueToPixelPosition(prop.XValue)) < 5 &&
                                Math.Abs(mousePoint2.Y - result.ChartArea.AxisY2.ValueToPixelPosition(prop.YValues[0])) < 5
                                )
                            )
                        {
                            // setting tooltip
                            _tooltip.Show(prop.ToolTip, _mainChart, mousePoint2.X, mousePoint2.Y - 15);
                        }
                }
            }
        }

        /// <summary>
        /// Converts a pixel size into percent of a rectangle: 30 px of a 600 px width gives 5.
        /// </summary>
        private SizeF Pixels2Percent(RectangleF IPPR, int wPixel, int hPixel)
        {
            // source http://stackoverflow.com/questions/2049048/how-do-i-get-axis-coordinates-in-pixels-from-a-chart-in-net
            float perx = 100f * wPixel / IPPR.Width;
            float pery = 100f * hPixel / IPPR.Height;

            return new SizeF(perx, pery);
        }

        /// <summary>
        /// Removes areas marked unused from the chart and from the connection view. Keys are
        /// collected first and removed afterwards because a dictionary cannot change while it is
        /// being enumerated.
        /// </summary>
        private void removeUnusedLineGraphChartAreas(InputDataConnectionView idc, ref Dictionary<string, bool> lineChartAreaUsageList)
        {
            List<string> rLA = new List<string>(); // removableLineChartAreaList
            foreach (KeyValuePair<string, bool> kVP in lineChartAreaUsageList)
            {
                // linegraphUsageList
                if (kVP.Value == false)
                {
                    for (int i = 0; i < _mainChart.ChartAreas.Count; i++)
                    {
                        if (_mainChart.ChartAreas[i].Name == kVP.Key)
                        {
                            _mainChart.ChartAreas.RemoveAt(i);
                            idc.removeLinegraph(kVP.Key);
                            rLA.Add(kVP.Key);
                            break;
                        }
                    }
                }
            }

            foreach (string s in rLA)
            {
                lineChartAreaUsageList.Remove(s);
            }
        }

        private void resizeMainChart(object sender, EventArgs e)
        {
            setPositionsAndAlignmentForLinegraphs();
        }

        private void resizeNumericalChart(object sender, EventArgs e)
        {
            setPositionsAndAlignmentForNumericalCharts();
        }

        private void setPositionsAndAlignment()
        {
            setPositionsAndAlignmentForLinegraphs();
            setPositionsAndAlignmentForNumericalCharts();
        }

        /// <summary>
        /// Stacks the line areas at full width with equal integer heights, each aligned with the
        /// one above so their plot regions line up; three areas get 33 percent each at Y 0, 33 and
        /// 66.
        /// </summary>
        private void setPositionsAndAlignmentForLinegraphs()
        {
            string previousAreaName = null;
            int prevAreaY = 0;
            if (_lineChartAreaList.Count == 0) { return; }
            int areaH = 100 / _lineChartAreaList.Count;

            foreach (ChartArea area in _lineChartAreaList)
            {
                area.AlignmentStyle = AreaAlignmentStyles.All;
                if (previousAreaName != null)
                {
                    area.AlignWithChartArea = previousAreaName;
                }
                area.Position.X = 0;
                area.Position.Width = 100;
                area.Position.Y = prevAreaY;
                area.Position.Height = areaH;
                prevAreaY += areaH;
                previousAreaName = area.Name;
            }
        }

        /// <summary>
        /// Places each value annotation of an area below that side's legend lines. It counts the
        /// series per side, skipping names with "x000x"; a name of 30 or more characters counts
        /// twice, and each side is capped at 6. AnchorY is the area top, plus 3 percent of its
        /// height, plus 14 px per line and 23 px as percent of the chart height. Two left lines
        /// give 51 px, which is 12.75 percent of 400 px, so an area at Y 0 with height 50 gives
        /// 14.25.
        /// </summary>
        private void setPositionAndAlignmentOfLinegraphAnnotations(ChartArea area)
        {
            int loggerValNum = 11;

            int numLeft = 0, numOnLeft = 0;
            int numRight = 0, numOnRight = 0;

            foreach (Series series in _mainChart.Series)
            {
                if (series.ChartArea == area.Name)
                {
                    if (!series.Name.Contains("x000x"))
                    {
                        if (series.Legend.Contains("_2nd")) { numRight++; if (series.Name.Length >= 30) { numRight++; } }
                        else { numLeft++; if (series.Name.Length >= 30) { numLeft++; } }
                    }
                }
            }

            int sizeOfNumLeft = 6;
            if (numLeft > sizeOfNumLeft) { numLeft = sizeOfNumLeft; }
            int sizeOfNumRight = 6;
            if (numRight > sizeOfNumRight) { numRight = sizeOfNumRight; }

            foreach (Annotation anno in _mainChart.Annotations)
            {
                if (anno.Tag == area)
                {
                    Auxiliary.logprint(loggerValNum, "InputDataModule.setLineChartPositionAndAlignment 610 : Annotation:\"" + anno.Name + "\" area:" + area.Name + "   * * *");
                    foreach (Series series in _mainChart.Series)
                    {
                        if (series.Tag == anno)
                        {
                            if (!series.Name.Contains("x000x"))
                            {
                                Auxiliary.logprint(loggerValNum, "InputDataModule.setLineChartPositionAndAlignment 611 : series.legend:\"" + series.Legend + "\"");
                                Auxiliary.logprint(loggerValNum, String.Format("InputDataModule.setLineChartPositionAndAlignment 612 : nbL={0} ixL={1} | nbR={2} ixR={3}", numLeft, numOnLeft, numRight, numOnRight));

                                if (series.Legend.Contains("_2nd"))
                                {
                                    int bottomLinesHeightInPx = 14 * numRight + 23;
                                    RectangleF cr = ChartAreaClientRectangleInPixel(_mainChart, area);
                                    float bottomLinesHeightInPercent = (100f * bottomLinesHeightInPx) / (float)_mainChart.ClientSize.Height;
                                    anno.AnchorY = area.Position.Y + (area.Position.Height * 0.03f) + bottomLinesHeightInPercent;
                                    anno.AnchorX = 93;
                                    anno.ResizeToContent();
                                    numOnRight++;
                                }
                                else
                                {
                                    int bottomLinesHeightInPx = 14 * numLeft + 23;
                                    RectangleF cr = ChartAreaClientRectangleInPixel(_mainChart, area);
                                    float bottomLinesHeightInPercent = (100f * bottomLinesHeightInPx) / (float)_mainChart.ClientSize.Height;
                                    anno.AnchorY = area.Position.Y + (area.Position.Height * 0.03f) + bottomLinesHeightInPercent;
                                    // Left annotations sit at X 3, or at X 6 once three or more
                                    // lines are counted; right ones sit at 93.
                                    anno.AnchorX = (numLeft < 3 ? 3 : 6);
                                    anno.ResizeToContent();
                                    numOnLeft++;
                                }
                                Auxiliary.logprint(loggerValNum, String.Format("InputDataModule.setLineChartPositionAndAlignment 620 : AnchorY={0}", anno.AnchorY));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arranges the numeric readouts in the grid whose cells come closest to being 2.2 times as
        /// wide as they are tall, then sizes each value font from its cell's pixels. A single
        /// readout skips the search and fills the whole chart as one cell.
        /// </summary>
        private void setPositionsAndAlignmentForNumericalCharts()
        {
            if (_numericalChartAreaList.Count == 0) { return; }

            int b = 11;
            Auxiliary.WriteLine(b, "InputDataModule.setNumericalPositionAndAlignment 000");

            float yPos = 100f;
            int yHeight = 0;
            int chartWidth = _chartNumerical.ClientSize.Width;
            int chartHeight = _chartNumerical.ClientSize.Height;
            int availableW = chartWidth;
            int availableH = (int)((chartHeight / 100f) * yPos);
            int nbNumericals = _numericalChartAreaList.Count;
            Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 010: chart size: {0}/{1} px", chartWidth, chartHeight));
            Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 011: area size: {0}/{1} px", availableW, availableH));
            Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 012: nb numericals: {0}", nbNumericals));

            double minDivergence = double.MaxValue;
            int optNumCols = 1;
            int optNumRows = 1;

            // For each row count nC from 1 to n-1, the column count nR is n divided by nC, rounded
            // up. The score is the relative difference between cell width and 2.2 times cell
            // height, and the lowest score wins. With 4 readouts on 742x351 px: 1 row scores 0.61,
            // 2 rows by 2 columns (371 vs 385) score 0.019, and 3 rows score 0.18, so a 2x2 grid
            // of 50 percent cells wins.
            for (int nC = 1; nC < nbNumericals; nC++)
            {
                int xRes = ((nbNumericals % nC) == 0) ? 0 : 1;
                int nR = (nbNumericals / nC) + xRes;

                int divX = availableW / nR;
                int divY = availableH / nC;

                double x = divX;
                double y = divY;
                double divergence = Math.Abs((x - y) / (x + y));
                double divergence2 = Math.Abs((x - (y * 2.2f)) / (x + (y * 2.2f)));

                Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 700 : rows={5,2} col{6,2} x={0,2} y={1,2}   | {2,6:N2} | {3,6:N2} | >{4,6:N2}< | | >>{5,6:N2}<< | ", x, y, x * y, x / y, divergence, divergence2, nC, nR));

                if (divergence2 < minDivergence)
                {
                    minDivergence = divergence2;
                    optNumRows = nC;
                    optNumCols = nR;
                }
            }
            Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 710 : optRows ={0} optCol={1} ", optNumRows, optNumCols));
            int xPos = 0;
            // Integer percent, so three columns get 33 each and leave 1 percent free.
            int width = (int)(100 / optNumCols);
            int height = (int)(yPos / optNumRows);
            Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 712 : yPos={0}% --> height all rows={1}", yHeight, yPos));
            Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 711 : width={0}% height={1}% ", width, height));

            int colCount = 0;
            foreach (ChartArea a in _numericalChartAreaList)
            {
                a.Position.X = xPos;
                a.Position.Width = width;
                a.Position.Y = yHeight;
                a.Position.Height = height;
                Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 720 : area={0}% pos={1} ", a.Name, a.Position));

                RectangleF r = ChartAreaClientRectangleInPixel(_chartNumerical, a);
                Auxiliary.WriteLine(b, String.Format("InputDataModule.setNumericalPositionAndAlignment 721 : pxRectArea={0}", r));
                foreach (Annotation t in _chartNumerical.Annotations)
                {
                    if ((t.Tag == a) && (t.Name.StartsWith("NUM_Title")))
                    {
                        t.AnchorOffsetY = NumericalTitleAnchorOffsetY;
                    }
                    if ((t.Tag == a) && (t.Name.StartsWith("NUM_Value")))
                    {
                        // The value font size is the smaller of 20 percent of the cell height and
                        // 17 percent of its width in pixels, passed in the Font constructor's
                        // default unit. A 371x175 px cell gives min(35, 63.07) = 35.
                        float emSizeH = r.Height * 0.2f;
                        float emSizeW = r.Width * 0.17f;
                        Auxiliary.WriteLine(11, string.Format("InputDataModule.setNumericalPositionAndAlignment 730 : emSizeH={0}", emSizeH));
                        Auxiliary.WriteLine(11, string.Format("InputDataModule.setNumericalPositionAndAlignment 731 : emSizeW={0}", emSizeW));
                        float emSize = Math.Min(emSizeH, emSizeW);
                        Auxiliary.WriteLine(11, string.Format("InputDataModule.setNumericalPositionAndAlignment 732 : emSize={0}", emSize));
                        t.AnchorOffsetY = NumericalValueAnchorOffsetY;
                        t.Font = new Font("Segoe UI", emSize, System.Drawing.FontStyle.Bold);
                    }
                }
                xPos += width;
                colCount++;
                // After the last column of a row, placement wraps to the start of the next row.
                if (colCount == optNumCols)
                {
                    xPos = 0;
                    yHeight += height;
                    colCount = 0;
                }
            }
        }

        /// <summary>
        /// Refills the combo box with the usable presets and selects the one named like the current
        /// layout under the guard flag; if no usable preset has that name, nothing is selected.
        /// </summary>
        private void updateComboboxPropertiesPreset()
        {
            Auxiliary.logprint(11, "InputDataModule.updateComboboxPropertiesPreset 000");
            _cmbChoosePreset.Items.Clear();
            foreach (ViewProperties propertiesPreset in PropertiesPresetList)
            {
                Auxiliary.logprint(11, "InputDataModule.updateComboboxPropertiesPreset 010 : preset:" + propertiesPreset.Name);
                if (isPropertiesPresetUsable(propertiesPreset))
                {
                    Auxiliary.logprint(11, "InputDataModule.updateComboboxPropertiesPreset 020 : " + propertiesPreset.Name + " is usable");
                    _cmbChoosePreset.Items.Add(propertiesPreset.Name);
                    if (propertiesPreset.Name == Properties.Name)
                    {
                        _isInternalChange02 = true;
                        Auxiliary.logprint(11, "InputDataModule.updateComboboxPropertiesPreset 030 : _cmbChoosePreset.SelectedItem = " + propertiesPreset.Name);
                        _cmbChoosePreset.SelectedItem = propertiesPreset.Name;
                        _isInternalChange02 = false;
                    }
                }
                else
                {
                    Auxiliary.logprint(11, "InputDataModule.updateComboboxPropertiesPreset 050 : " + propertiesPreset.Name + " is not usable");
                }
            }
            Auxiliary.logprint(11, "InputDataModule.updateComboboxPropertiesPreset 999");
        }

        /// <summary>
        /// Checking detaches the form from the MDI parent into a free window; unchecking makes it
        /// an MDI child of the main window again.
        /// </summary>
        private void WindowFreeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_chkFreeWindow.Checked)
            {
                // Mono's MDI window manager (none on Windows) leaves its handlers on a form taken out of MDI, where they throw
                object manager = typeof(Form).GetField("window_manager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(this);
                // The four handlers are removed only when that field exists; their names are built
                // as "Form" plus the property plus "ChangedHandler".
                if (manager != null)
                    foreach (string name in new[] { "Location", "Size", "Visible", "Text" })
                        GetType().GetEvent(name + "Changed").RemoveEventHandler(this, Delegate.CreateDelegate(typeof(EventHandler), manager, "Form" + name + "ChangedHandler"));
                MdiParent = null;
            }
            else
            {
                MdiParent = _mainWindow;
            }
        }

        /// <summary>
        /// Same rebuild sequence as the constructor: new storage, channels from the managers,
        /// controls, charts, layout and preset list.
        /// </summary>
        private void _resetMeasurement_Click(object sender, EventArgs e)
        {
            InputDataStorage = new InputDataStorage();
            createUsedChannelsFromManager();
            initializeGuiControlsFromManager();
            createChartAreasAndSeries();
            distributeProperties();
            updateComboboxPropertiesPreset();
        }

        // https://msdn.microsoft.com/en-us/library/6xe5hazb(v=vs.110).aspx
        private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Owner-draws the tab captions. Each tab is matched to its view by caption: grey when
            // not used, red when used but not ready, the normal colour otherwise. The selected tab
            // gets a white background and a caption 2 px higher; the others are shifted 1 px down.
            Auxiliary.logprint(11, "InputDataModule.tabControl1_DrawItem 000 : ----------------------------------");

            //Get the item from the collection.
            TabPage _tabPage = _tabControl1.TabPages[e.Index];

            Color col = _tabPage.ForeColor;

            foreach (InputDataConnectionView idc in _inputDataConnectionList)
            {
                if (_tabPage.Text == idc.getTabName())
                {
                    Auxiliary.logprint(11, "InputDataModule.tabControl1_DrawItem 010 : " + _tabPage.Text);
                    if (idc.Manager.IsUsed)
                    {
                        Auxiliary.logprint(11, "InputDataModule.tabControl1_DrawItem 020 : is used");
                        if (idc.Manager.isReadyForMeasurement())
                        {
                            Auxiliary.logprint(11, "InputDataModule.tabControl1_DrawItem 030 : ready");
                            col = _tabPage.ForeColor;
                            break;
                        }
                        else
                        {
                            Auxiliary.logprint(11, "InputDataModule.tabControl1_DrawItem 040 : not ready");
                            col = Color.Red;
                            break;
                        }
                    }
                    else
                    {
                        Auxiliary.logprint(11, "InputDataModule.tabControl1_DrawItem 100 : isn't used");
                        col = Color.DimGray;
                        break;
                    }
                }
            }


            if (_tabPage == _tabControl1.SelectedTab)
            {
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
            }

            _tabPage.BorderStyle = BorderStyle.FixedSingle;

            Rectangle _tabBounds = e.Bounds;

            //Set up our mode so we can modify the rectangle properties.
            int _tabFontMode = e.State == DrawItemState.Selected ? -2 : 1;
            _tabBounds.Offset(1, _tabFontMode);

            //Draw the tabpage captions.

            TextRenderer.DrawText(e.Graphics, _tabPage.Text, this.Font, _tabBounds, col);
        }

        /// <summary>
        /// Rebuilds the charts and replays a finished recording, the same as after a connection
        /// change.
        /// </summary>
        private void _btnGraphicReset_Click(object sender, EventArgs e)
        {
            connectionChangedHandlingI();
        }

        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The control panel on the right is the fixed panel, so window resizing
        /// changes only the chart side. The placeholder area and series of both charts are cleared
        /// by createChartAreasAndSeries.
        /// </summary>
        private void InitializeComponent()
        {
            ChartArea chartArea1 = new ChartArea();
            Legend legend1 = new Legend();
            Series series1 = new Series();
            ChartArea chartArea2 = new ChartArea();
            Legend legend2 = new Legend();
            Series series2 = new Series();
            this._splitContainerControlsDivision = new SplitContainer();
            this._splitContainerChartDivision = new SplitContainer();
            this._mainChart = new Chart();
            this._chartNumerical = new Chart();
            this._btnGraphicReset = new Button();
            this._btnPresets = new Button();
            this._cmbChoosePreset = new ComboBox();
            this._tabControl1 = new TabControl();
            this._chkFreeWindow = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerControlsDivision)).BeginInit();
            this._splitContainerControlsDivision.Panel1.SuspendLayout();
            this._splitContainerControlsDivision.Panel2.SuspendLayout();
            this._splitContainerControlsDivision.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerChartDivision)).BeginInit();
            this._splitContainerChartDivision.Panel1.SuspendLayout();
            this._splitContainerChartDivision.Panel2.SuspendLayout();
            this._splitContainerChartDivision.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._mainChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._chartNumerical)).BeginInit();
            this.SuspendLayout();
            // 
            // _splitContainerControlsDivision
            // 
            this._splitContainerControlsDivision.Dock = DockStyle.Fill;
            this._splitContainerControlsDivision.FixedPanel = FixedPanel.Panel2;
            this._splitContainerControlsDivision.Location = new Point(0, 0);
            this._splitContainerControlsDivision.Name = "_splitContainerControlsDivision";
            this._splitContainerControlsDivision.Panel1.AutoScroll = true;
            this._splitContainerControlsDivision.Panel1.BackColor = SystemColors.Control;
            this._splitContainerControlsDivision.Panel1.Controls.Add(this._splitContainerChartDivision);
            this._splitContainerControlsDivision.Panel2.Controls.Add(this._btnGraphicReset);
            this._splitContainerControlsDivision.Panel2.Controls.Add(this._btnPresets);
            this._splitContainerControlsDivision.Panel2.Controls.Add(this._cmbChoosePreset);
            this._splitContainerControlsDivision.Panel2.Controls.Add(this._tabControl1);
            this._splitContainerControlsDivision.Panel2.Controls.Add(this._chkFreeWindow);
            this._splitContainerControlsDivision.Size = new Size(1069, 717);
            this._splitContainerControlsDivision.SplitterDistance = 741;
            this._splitContainerControlsDivision.SplitterWidth = 5;
            this._splitContainerControlsDivision.TabIndex = 0;
            // 
            // _splitContainerChartDivision
            // 
            this._splitContainerChartDivision.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this._splitContainerChartDivision.BackColor = SystemColors.Control;
            this._splitContainerChartDivision.Location = new Point(0, 0);
            this._splitContainerChartDivision.Name = "_splitContainerChartDivision";
            this._splitContainerChartDivision.Orientation = Orientation.Horizontal;
            this._splitContainerChartDivision.Panel1.Controls.Add(this._mainChart);
            this._splitContainerChartDivision.Panel2.Controls.Add(this._chartNumerical);
            this._splitContainerChartDivision.Size = new Size(738, 717);
            this._splitContainerChartDivision.SplitterDistance = 357;
            this._splitContainerChartDivision.SplitterWidth = 5;
            this._splitContainerChartDivision.TabIndex = 1;
            // 
            // _mainChart
            // 
            this._mainChart.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            chartArea1.Name = "ChartArea1";
            this._mainChart.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            this._mainChart.Legends.Add(legend1);
            this._mainChart.Location = new Point(0, 0);
            this._mainChart.Name = "_mainChart";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this._mainChart.Series.Add(series1);
            this._mainChart.Size = new Size(738, 354);
            this._mainChart.TabIndex = 0;
            this._mainChart.Text = "main chart";
            // 
            // _chartNumerical
            // 
            this._chartNumerical.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            chartArea2.Name = "ChartArea1";
            this._chartNumerical.ChartAreas.Add(chartArea2);
            legend2.Name = "Legend1";
            this._chartNumerical.Legends.Add(legend2);
            this._chartNumerical.Location = new Point(0, 0);
            this._chartNumerical.Name = "_chartNumerical";
            series2.ChartArea = "ChartArea1";
            series2.Legend = "Legend1";
            series2.Name = "Series1";
            this._chartNumerical.Series.Add(series2);
            this._chartNumerical.Size = new Size(742, 351);
            this._chartNumerical.TabIndex = 0;
            this._chartNumerical.Text = "numerical chart";
            // 
            // _btnGraphicReset
            // 
            this._btnGraphicReset.Location = new Point(148, 38);
            this._btnGraphicReset.Name = "_btnGraphicReset";
            this._btnGraphicReset.Size = new Size(120, 23);
            this._btnGraphicReset.TabIndex = 13;
            this._btnGraphicReset.Text = "_Graphic reset_";
            this._btnGraphicReset.UseVisualStyleBackColor = true;
            this._btnGraphicReset.Click += new EventHandler(this._btnGraphicReset_Click);
            // 
            // _btnPresets
            // 
            this._btnPresets.Location = new Point(175, 6);
            this._btnPresets.Name = "_btnPresets";
            this._btnPresets.Size = new Size(93, 23);
            this._btnPresets.TabIndex = 12;
            this._btnPresets.Text = "Presets";
            this._btnPresets.UseVisualStyleBackColor = true;
            this._btnPresets.Click += new EventHandler(this._btnPresets_Click);
            // 
            // _cmbChoosePreset
            // 
            this._cmbChoosePreset.FormattingEnabled = true;
            this._cmbChoosePreset.Location = new Point(6, 8);
            this._cmbChoosePreset.Name = "_cmbChoosePreset";
            this._cmbChoosePreset.Size = new Size(152, 21);
            this._cmbChoosePreset.TabIndex = 10;
            this._cmbChoosePreset.SelectedIndexChanged += new EventHandler(this._cmbChoosePreset_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            this._tabControl1.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this._tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
            this._tabControl1.Location = new Point(6, 73);
            this._tabControl1.Name = "tabControl1";
            this._tabControl1.SelectedIndex = 0;
            this._tabControl1.Size = new Size(314, 644);
            this._tabControl1.TabIndex = 8;
            this._tabControl1.DrawItem += new DrawItemEventHandler(this.tabControl1_DrawItem);
            // 
            // _chkFreeWindow
            // 
            this._chkFreeWindow.AutoSize = true;
            this._chkFreeWindow.Location = new Point(16, 41);
            this._chkFreeWindow.Name = "_chkFreeWindow";
            this._chkFreeWindow.Size = new Size(86, 17);
            this._chkFreeWindow.TabIndex = 3;
            this._chkFreeWindow.Text = "FreeWindow";
            this._chkFreeWindow.UseVisualStyleBackColor = true;
            this._chkFreeWindow.CheckedChanged += new EventHandler(this.WindowFreeCheckBox_CheckedChanged);
            // 
            // InputDataModuleView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1069, 717);
            this.Controls.Add(this._splitContainerControlsDivision);
            this.Name = "InputDataModuleView";
            this.ShowIcon = false;
            this.Text = "TestFormA";
            this.FormClosing += new FormClosingEventHandler(this.DeviceChannelsModule_FormClosing);
            this.ResizeBegin += new EventHandler(this.DeviceChannelsModule_ResizeBegin);
            this.Resize += new EventHandler(this.DeviceChannelsModule_Resize);
            this._splitContainerControlsDivision.Panel1.ResumeLayout(false);
            this._splitContainerControlsDivision.Panel2.ResumeLayout(false);
            this._splitContainerControlsDivision.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerControlsDivision)).EndInit();
            this._splitContainerControlsDivision.ResumeLayout(false);
            this._splitContainerChartDivision.Panel1.ResumeLayout(false);
            this._splitContainerChartDivision.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainerChartDivision)).EndInit();
            this._splitContainerChartDivision.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._mainChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._chartNumerical)).EndInit();
            this.ResumeLayout(false);
        }

        #region child classes

        /// <summary>
        /// Serializable layout stored with BinaryFormatter, as Base64 in user settings and in
        /// preset files; renaming or retyping its members can stop existing data from being read.
        /// </summary>
        [Serializable]
        public class ViewProperties
        {
            public ViewProperties()
            {
            }
            public int HorizontalSplitterDistanceInPercent { get; set; }
            /// <summary>
            /// Only code in this assembly can replace the list; Clone does so for the copy.
            /// </summary>
            public List<InputDataConnectionView.ViewProperties> InputDataPropertyList { get; internal set; } = new List<InputDataConnectionView.ViewProperties>();
            public bool IsFreeWindow { get; set; }
            public double MaximumSeconds { get; set; }
            /// <summary>
            /// "Default" marks a layout that no longer matches a named preset.
            /// </summary>
            public string Name { get; set; } = "Default";
            public int VerticalSplitterDistanceInPercent { get; set; }

            /// <summary>
            /// Deep copy: scalars are copied, each per-connection set is cloned and null entries
            /// are dropped. Edits to a live layout taken from a preset therefore leave the preset
            /// list unchanged.
            /// </summary>
            internal virtual ViewProperties Clone()
            {
                Auxiliary.logprint(1, "InputDataModule.ViewProperties.Clone 000");
                ViewProperties newProps = new ViewProperties();
                newProps.IsFreeWindow = IsFreeWindow;
                newProps.MaximumSeconds = MaximumSeconds; 
                newProps.Name = Name;
                newProps.HorizontalSplitterDistanceInPercent = HorizontalSplitterDistanceInPercent;
                newProps.VerticalSplitterDistanceInPercent = VerticalSplitterDistanceInPercent;
                newProps.InputDataPropertyList = new List<InputDataConnectionView.ViewProperties>();
                foreach (InputDataConnectionView.ViewProperties idcp in InputDataPropertyList)
                {
                    if (idcp != null)
                    {
                        newProps.InputDataPropertyList.Add(idcp.Clone());
                    }
                }
                Auxiliary.logprint(1, "InputDataModule.ViewProperties.Clone 999");
                return newProps;
            }
        }

        /// <summary>
        /// Signature for InputDataModuleViewEvent subscribers.
        /// </summary>
        public delegate void InputDataModuleViewEventHandler(object sender, InputDataModuleViewEventArgs args);

        /// <summary>
        /// Kinds of notification the view raises; only ReadyForMeasurement is raised.
        /// </summary>
        public enum InputDataModuleViewEventType
        {
            None,
            ReadyForMeasurement,
        }

        /// <summary>
        /// Carries the notification kind to subscribers.
        /// </summary>
        public class InputDataModuleViewEventArgs : EventArgs
        {
            public InputDataModuleViewEventType EventType { get; private set; }
            public InputDataModuleViewEventArgs(InputDataModuleViewEventType type)
            {
                EventType = type;
            }
        }

        /// <summary>
        /// Drawing entry for one channel: the line series and/or value annotation that show it, a
        /// queue of samples not yet drawn, and channel details used for tooltips and averaging.
        /// </summary>
        private class GraphicChannelInfo
        {
            #region Constructors
            public GraphicChannelInfo(string uniqueChannelId, Series series)
            {
                ChannelId = uniqueChannelId;
                Series = series;
            }
            public GraphicChannelInfo(string uniqueChannelId, TextAnnotation annotation)
            {
                ChannelId = uniqueChannelId;
                Annotation = annotation;
            }
            #endregion Constructors

            #region P R O P E R T I E S

            public TextAnnotation Annotation { get; set; }
            public string ChannelId { get; private set; }
            public Series Series { get; set; }
            /// <summary>
            /// Guards SampleBuffer, which the manager sample event fills and the draw timer
            /// empties.
            /// </summary>
            public object SampleLock = new object();
            public Queue<InputDataStorageChannelSample> SampleBuffer { get; set; } = new Queue<InputDataStorageChannelSample>();
            /// <summary>
            /// Filled in prepareRecording; it sets how many points the value label's moving average
            /// spans.
            /// </summary>
            public double SampleFrequency { get; internal set; }
            public string Unit { get; internal set; }
            public string UserFriendlyName { get; internal set; }
            #endregion
        }

        /// <summary>
        /// Dictionary whose Add overloads merge instead of throwing, so one channel can hold both a
        /// series and an annotation.
        /// </summary>
        private class GraphicChannelInfoList : Dictionary<string, GraphicChannelInfo>
        {
            /// <summary>
            /// A second annotation Add for the same id replaces the annotation and keeps the
            /// series. In createChartAreasAndSeries a numeric value annotation is added after the
            /// line-graph one, so it replaces it for that channel.
            /// </summary>
            public void Add(string channelId, TextAnnotation annotation)
            {
                if (ContainsKey(channelId))
                {
                    this[channelId].Annotation = annotation;
                }
                else
                {
                    // Resolves to the base Dictionary.Add, since neither overload here takes a
                    // GraphicChannelInfo.
                    Add(channelId, new GraphicChannelInfo(channelId, annotation));
                }
            }
            /// <summary>
            /// A second series Add for the same id replaces the series and keeps the annotation.
            /// </summary>
            public void Add(string channelId, Series series)
            {
                if (ContainsKey(channelId))
                {
                    this[channelId].Series = series;
                }
                else
                {
                    Add(channelId, new GraphicChannelInfo(channelId, series));
                }
            }
        }
        #endregion
    }
}
