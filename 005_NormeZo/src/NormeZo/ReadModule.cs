using NormeZo.MbpDevice;
using NormeZo.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace NormeZo
{
    public partial class ReadModule : Form
    {
        #region Fields

        /// <summary>
        /// Scalingfaktor for the time progressbar.
        /// </summary>
        private const int cBarScale = 100;

        /// <summary>
        /// Datasource for this graph.
        /// </summary>
        private MbpDeviceManager _dataSource;

        /// <summary>
        /// True, if a session is running.
        /// </summary>
        private bool _isRunningSession;

        /// <summary>
        /// True, if a script is running.
        /// </summary>
        private bool _isRunningScript;

        /// <summary>
        /// The index of the current session in the the currently running Script.
        /// </summary>
        private int _ixSessionInScript;

        /// <summary>
        /// The session for continuuns recording.
        /// </summary>
        private ReadingSession _currentSession;

        /// <summary>
        /// The currently running script.
        /// </summary>
        private ReadingScript _currentScript;

        /// <summary>
        /// The image that is used to draw the background.
        /// </summary>
        private Bitmap _bgImage;

        /// <summary>
        /// The image that is used to draw the density graph.
        /// </summary>
        private Bitmap _fgImage;

        /// <summary>
        /// The bounding box of the red circle that is used for calibration.
        /// </summary>
        private Rectangle _theRedCircleDUNDUNDUNDUN;

        /// <summary>
        /// Stores the number that is shown while counting down.
        /// </summary>
        private int _cdValue;

        /// <summary>
        /// Stores the time that is left in the current session.
        /// </summary>
        private int _timeLeftValue;

        /// <summary>
        /// Selection of measurement types. 0 = default types.
        /// </summary>
        private int _typeMask;

        /// <summary>
        /// Windowstate in the last update.
        /// </summary>
        private FormWindowState _lastWindowState;

        /// <summary>
        /// Saves the windows bounds rectangle before maximization of chart.
        /// </summary>
        private Rectangle _savedBoundsRectangle;

        /// <summary>
        /// True, if the window is maximized.
        /// </summary>
        private bool _windowMaximized;

        /// <summary>
        /// Which bar (line, density, time) is shown to the user.
        /// </summary>
        private GraphDisplayMode _displayMode;

        /// <summary>
        /// Which background (none, cross, crosshairs) is shown to the user.
        /// </summary>
        private BGMode _bgMode;

        /// <summary>
        /// The colors for the density graph.
        /// </summary>
        private Color[] _colorGradient;

        /// <summary>
        /// The theoretical gradientindex of each pixel.
        /// </summary>
        private float[][] _colorIndexMap;

        /// <summary>
        /// The bounds where the circles are drawn when density graph is turned on.
        /// </summary>
        private Point[] _circleBounds;

        /// <summary>
        /// Distance in indexes of the gradient between two measurementpoints.
        /// </summary>
        private float _stepSaver;

        /// <summary>
        /// True to stop the currently running script.
        /// </summary>
        private bool _stopScriptCommand;

        /// <summary>
        /// Intensity with which the board is moved.
        /// </summary>
        private float _sensitivity;

        /// <summary>
        /// List of sensitivity zoom factors relative to normal sensitivity 1.0f.
        /// </summary>
        public static readonly float[] ZoomFactors = { 1f, 2f, 4f, 8f, 10f, 16f, 20f, 24f, 28f, 30f, 32f, 36f, 40f, 45f, 50f, 55f, 60f, 70f, 80f, 90f, 100f, 110f, 120f, 130f, 140f, 150f, 160f, 170f, 180f, 190f, 200f, 220f, 240f, 260f, 280f, 300f, 330f, 360f, 390f, 430f, 470f, 500f, 550f, 600f, 650f, 700f, 800f, 900, 1000f };

        /// <summary>
        /// Used to set if the sensitivity is responsive. Needs value >= 1.
        /// </summary>
        private float _colorStepFactor = 5;

        private System.Timers.Timer _drawingTimer;

        private Series _seriesX = new Series(Resource.S_TimeChart_X_Legend);
        private Series _seriesY = new Series(Resource.S_TimeChart_Y_Legend);
        private Series _seriesZERO = new Series();

        /// <summary>
        /// SessionType currently selected in the View
        /// </summary>
        private SessionType _sessionType;

        private bool _changingClient;

        private volatile bool _currentlyDrawing;

        /// <summary>
        /// Each recorded sample advances the time chart by this many seconds, which assumes 125
        /// samples per second. For example, a 30 s session fills the X axis to 30 after 3750
        /// samples.
        /// </summary>
        private const double TimeStep = 0.008;

        private double _timeStep = TimeStep;
        private double _timeStepMaxValue;
        private double _timeStepMaxYAxis;

        private bool _redoSession;

        private int gi2;
        private int gi;

        /// <summary>
        /// Helper lock.
        /// </summary>
        private object stopSessionLocker = new object();

        public event ChangedSensitivityEventHandler ChangedSensitivity;

        public class ChangedSensitivityEventArgs : EventArgs
        {
            public Single Sensitivity { get; private set; }

            public ChangedSensitivityEventArgs(Single sensitivity)
            {
                Sensitivity = sensitivity;
            }
        }

        public delegate void ChangedSensitivityEventHandler(object sender, ChangedSensitivityEventArgs e);

        protected virtual void OnSensitivityChanged(Single sensitivity)
        {
            if (ChangedSensitivity != null)
                ChangedSensitivity(this, new ChangedSensitivityEventArgs(sensitivity));
        }
        #endregion

        #region boolglobals

        public Boolean isRunningReading
        {
            get { return _isRunningScript || _isRunningSession; }
        }

        #endregion

        /// <summary>
        /// Returns the currently used sensitivity.
        /// </summary>
        public float getSensitivity()
        {
            return _sensitivity;
        }

        #region Init

        /// <summary>
        /// Sets the datasource and executes the StatScreen.
        /// </summary>
        public ReadModule()
        {
            Trace.WriteLine(string.Format("{0}: ReadModule 000", DateTime.Now));

            _sessionType = SessionType.None;

            InitializeComponent();

            _numericUpDownDuration.Value = Settings.Default.ReadModuleSingleMeasurementDuration;
            _numericUpDownCountDown.Value = Settings.Default.ReadModuleSingleMeasurementCountdown;
            Trace.WriteLine(string.Format("{0}: ReadModule 010", DateTime.Now));

            //Set Title(s) - A little bit hacky, but working
            _tpScript.Text = Program.Resource.GetString("S_ReadModule_tpEasy_Text", Program.Culture);
            _btnStart.Text = Program.Resource.GetString("S_ReadModule_btnStartEasy_Text", Program.Culture);
            _tpSingle.Text = Program.Resource.GetString("S_ReadModule_tpAdvanced_Text", Program.Culture);
            _tpViewOptions.Text = Program.Resource.GetString("S_ReadModule_tpMisc_Text", Program.Culture);
            _gbOptionsBackGround.Text = Program.Resource.GetString("S_ReadModule_gbOptionsBackGround_Text", Program.Culture);
            _rbOptBGCrossHair.Text = Program.Resource.GetString("S_ReadModule_rbOptBGCrossHair_Text", Program.Culture);
            _rbOptBGCross.Text = Program.Resource.GetString("S_ReadModule_rbOptBGCross_Text", Program.Culture);
            _rbOptBGNone.Text = Program.Resource.GetString("S_ReadModule_rbOptBGNone_Text", Program.Culture);
            Text = Program.Resource.GetString("S_ReadModule_Text", Program.Culture);
            _labelClient.Text = Resource.S_ReadModule_labelClient;

            _panelDraw.Dock = DockStyle.Fill;
            _timeChart.Dock = DockStyle.Fill;

            Trace.WriteLine(string.Format("{0}: ReadModule 020", DateTime.Now));
            initTimeGraph();

            Trace.WriteLine(string.Format("{0}: ReadModule 021 : Height = {1}", DateTime.Now, Settings.Default.RMBounds.Height));
            Rectangle tempRect = Settings.Default.RMBounds;
            // Saved bounds smaller than 100 px high count as unset and are replaced by 900x600.
            if (tempRect.Height < 100)
            {
                tempRect = Settings.Default.RMBounds;
                tempRect.Height = 600;
                tempRect.Width = 900;
                Settings.Default.RMBounds = tempRect;
            }

            _savedBoundsRectangle = tempRect = Settings.Default.RMBounds;
            Bounds = tempRect;
            StartPosition = FormStartPosition.Manual;
            Location = Settings.Default.RMLocation;

            DoubleBuffered = true;
            ResizeRedraw = true;

            _lastWindowState = WindowState;

            _isRunningSession = false;
            _currentSession = null;

            //Set doubleBuffered
            typeof(Panel).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(_panelDraw, true, null);
            typeof(Panel).GetProperty("ResizeRedraw", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(_panelDraw, true, null);

            _bgImage = new Bitmap(800, 800);
            _fgImage = new Bitmap(800, 800);

            _theRedCircleDUNDUNDUNDUN = new Rectangle();

            _colorGradient = StatScreen_DensityGraph.createColorGradient(StatScreen_DensityGraph.StartColor, StatScreen_DensityGraph.EndColor);
            _colorIndexMap = StatScreen_DensityGraph.createEmptyColorIndexMap(_fgImage.Size);
            _circleBounds = StatScreen_DensityGraph.createCircleBounds(20);

            _tbSensitivity.Minimum = 0;
            _tbSensitivity.Maximum = ZoomFactors.Length - 1;
            _tbSensitivity.ValueChanged += changeSensitivity;
            // 24 is the normal sensitivity and is also used when no client is selected.
            setSensitivityIndex(24.0f);
            Trace.WriteLine(string.Format("{0}: ReadModule 050", DateTime.Now));

            _comboBoxGraphMode.DrawMode = DrawMode.OwnerDrawFixed;

            _comboBoxGraphMode.Items.Clear();
            foreach (GraphDisplayMode elem in Enum.GetValues(typeof(GraphDisplayMode)))
                _comboBoxGraphMode.Items.Add(elem);
            _comboBoxGraphMode.SelectedItem = (GraphDisplayMode)Settings.Default.RMDisplay;
            _comboBoxGraphMode.Format += _comboBoxGraphMode_Format;
            _comboBoxGraphMode.DrawItem += _comboBoxGraphMode_DrawItem;

            _rbOptBGCrossHair.Checked = true;

            _drawingTimer = new System.Timers.Timer(40);
            _drawingTimer.Elapsed += _drawingTimer_Elapsed;

            _tabControlBasic.SelectedTab = _tpScript;

            Font = Program.StandardFont;

            foreach (Control c in Controls)
                c.Font = Program.StandardFont;

            Trace.WriteLine(string.Format("{0}: ReadModule 999", DateTime.Now));
        }

        private void _comboBoxGraphMode_Format(object sender, ListControlConvertEventArgs e)
        {
            GraphDisplayMode disMode = (GraphDisplayMode)e.ListItem;
            e.Value = Program.Resource.GetString($"S_ReadModule_DisplayMode_{disMode.ToString()}", Program.Culture) ?? disMode.ToString();
        }

        /// <summary>
        /// Sets all to begin for the user:
        /// the datasource is registered,
        /// a list of clients is opened,
        /// the readingscripts are read,
        /// the first drawing is created and
        /// a timer to update the presentation is started.
        /// </summary>
        private void ReadModule_Load(object sender, EventArgs e)
        {
            Helper.Auxiliary.WriteLine(1, string.Format("ReadModule.ReadModule_Load 000"));
            (_tpSingle.Controls.Find("_labelCountDown", true)[0] as Label).Text = Program.Resource.GetString("S_ReadModule_labelCountDown_Text", Program.Culture);
            (_tpSingle.Controls.Find("_labelDuration", true)[0] as Label).Text = Program.Resource.GetString("S_ReadModule_labelDuration_Text", Program.Culture);
            (_tpSingle.Controls.Find("_labelReadingType", true)[0] as Label).Text = Program.Resource.GetString("S_ReadModule_labelReadingType_Text", Program.Culture);
            (_tpSingle.Controls.Find("_labelTimeBeforeStartUnit", true)[0] as Label).Text = Program.Resource.GetString("S_ReadModule_labelTimeBeforeStartUnit_Text", Program.Culture);
            (_tpSingle.Controls.Find("_labelReadingDurationUnit", true)[0] as Label).Text = Program.Resource.GetString("S_ReadModule_labelReadingDurationUnit_Text", Program.Culture);

            (_tpViewOptions.Controls.Find("_labelGraphMode", true)[0] as Label).Text = Program.Resource.GetString("S_ReadModule_labelGraphMode_Text", Program.Culture);

            _gbSensitivity.Text = Resource.S_ReadModule_Sensitivity;

            _dataSource = Program.MainWnd.BalanceBoard;
            _dataSource.NewData += drawCalibCircle;

            _timeChart.Visible = false;
            _panelDraw.Visible = true;

            _cbClients.Format += FormatClientNames;
            _cbClients.SelectionChangeCommitted += setActiveClient;
            _cbClients.AutoCompleteSource = AutoCompleteSource.ListItems;
            _cbClients.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            getClients();

            _cbScripts.SelectedIndexChanged += changeScript;
            _cbScripts.Format += _cbScripts_Format;
            Helper.Auxiliary.WriteLine(11, "Before readScriptFiles");
            readScriptFiles();

            // Init
            foreach (TypeModifier item in Enum.GetValues(typeof(TypeModifier)))
                if (item != TypeModifier.Game)
                    _clbType.Items.Add(item, false); // No checked items.

            // If the default script is found it is selected; otherwise the first script read stays
            // selected.
            int ind = _cbScripts.FindString("Standardmessung");
            if (ind >= 0)
                _cbScripts.SelectedIndex = ind;

            this._sessionType = SessionType.Script;
            this._tabControlBasic.SelectedTab = _tpScript;

            _drawingTimer.Start();

            Trace.WriteLine(string.Format("{0}: END ReadModule.ReadModule_Load()", DateTime.Now));
        }

        /// <summary>
        /// The Clients View will connect with this View as soon as the init has been completed by the main window.
        /// We will then know if all modules are ready for init.
        /// This should be called after the constructor of the other modules is completed only
        /// if they also use the InputdataModuleView.
        /// This is now called from MainWindow.
        /// </summary>
        internal void ConnectWithOtherModules()
        {
            _btnStart.Enabled = Program.MainWnd.InputDataModule.isReadyForMeasurement();
            Program.MainWnd.InputDataModule.InputDataModuleViewEvent += handleInputDataModuleViewEvent;
        }

        /// <summary>
        /// Called, when other screens requests need for Init from us.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void handleInputDataModuleViewEvent(object sender, InputDataModuleView.InputDataModuleViewEventArgs args)
        {
            switch (args.EventType)
            {
                case InputDataModuleView.InputDataModuleViewEventType.ReadyForMeasurement:
                    if (_btnStart.InvokeRequired)
                    {
                        _btnStart.Invoke((MethodInvoker)(() =>
                        {
                            _btnStart.Enabled = Program.MainWnd.InputDataModule.isReadyForMeasurement();
                        }));
                    }
                    else
                    {
                        _btnStart.Enabled = Program.MainWnd.InputDataModule.isReadyForMeasurement();
                    }
                    break;
            }
        }

        #endregion Init

        #region Events

        /// <summary>
        /// Fallback if no choice can be taken to choose the right option.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _cbScripts_Format(object sender, ListControlConvertEventArgs e)
        {
            var realName = (e.ListItem as ReadingScript).Name;
            e.Value = realName;

            if (realName.StartsWith("#MTS#"))
            {
                // The text after the last '#' picks the translated display name.
                e.Value = Program.Resource.GetString("S_ScriptName_" + realName.Substring(realName.LastIndexOf('#') + 1));
            }
        }

        private void changeScript(object sender, EventArgs e)
        {
            ReadingScript curScript = (ReadingScript)_cbScripts.SelectedItem;

            _rtbScript.Text = "\n";

            int n = 0;
            foreach (ReadingSession curSession in curScript.Sessions)
            {
                _rtbScript.Text += "\n" + (++n).ToString() + "." + Program.Resource.GetString("S_ReadModule_ScriptReading", Program.Culture) + "\n";

                int typeIdx = _rtbScript.Text.Length - 1;
                int typeIdxEnd = _rtbScript.Text.Length - 1;

                _rtbScript.SelectionFont = new Font(_rtbScript.SelectionFont, FontStyle.Bold);
                _rtbScript.SelectionColor = Color.Red;

                _rtbScript.Text += curSession.Type + "\n";

                _rtbScript.Text += "\n\n";
                _rtbScript.SelectionStart = typeIdx;
                _rtbScript.SelectionLength = typeIdxEnd - typeIdx;
            }
        }

        /// <summary>
        /// Formats names of clients with last name first.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormatClientNames(object sender, ListControlConvertEventArgs e)
        {
            var row = (DataRowView)e.ListItem;
            var name = row["LASTNAME"].ToString() + ", " + row["FIRSTNAME"].ToString();
            e.Value = name;
        }

        /// <summary>
        /// Sets the currently selected client and refreshes the graphic.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setActiveClient(object sender, EventArgs e)
        {
            _changingClient = true;

            var clientData = ((ComboBox)sender).SelectedItem as DataRowView;
            if (clientData == null)
            {
                Program.MainWnd.ActiveClient = null;
                _changingClient = false;
                return;
            }

            var curClient = new Client(clientData);

            if (Program.ConnectorToDiagnosticManager.IsLogging && !Program.ConnectorToDiagnosticManager.IsActiveOrRequestedClient(curClient))
            {
                var confirmation = NotifyForm.showOKCancel(Resource.S_ReallyNewClient_DiagnosticManager, Resource.S_Yes, Resource.S_No);
                if (confirmation != DialogResult.OK)
                {
                    setClient(Program.MainWnd.ActiveClient);
                    _changingClient = false;
                    return;
                }
                else
                {
                    Program.ConnectorToDiagnosticManager.StopLogging();
                }
            }

            Program.MainWnd.ClientModule.selectClient(curClient.ID);
            if (Program.MainWnd.ActiveClient == null || Program.MainWnd.ActiveClient != curClient)
            {
                Program.MainWnd.ActiveClient = curClient;
            }

            setSensitivityIndex(curClient.Sensitivity);

            _currentScript = null;
            _currentSession = null;

            Trace.WriteLine(string.Format("{0}: ReadModule.setActiveClient : {1}", DateTime.Now, curClient.ToString()));
            _changingClient = false;
        }

        /// <summary>
        /// Sets the index of the sensitivity from a given value.
        /// If no match can be found, it sets the index to zero due to the
        /// invariant that the list is ordered.
        /// </summary>
        /// <param name="sensitivityValue"></param>
        public void setSensitivityIndex(Single sensitivityValue)
        {
            int nx = 0;
            for (int n = 0; n < ZoomFactors.Length; n++)
            {
                if (ZoomFactors[n] >= sensitivityValue)
                {
                    nx = n;
                    break;
                }
            }
            _tbSensitivity.Value = nx;
        }

        /// <summary>
        /// Sets the index of the sensitivity directly.
        /// </summary>
        /// <param name="sensitivityIndex"></param>
        public void setSensitivityIndex(int sensitivityIndex)
        {
            _tbSensitivity.Value = sensitivityIndex;
        }

        /// <summary>
        /// Will tell the _panelDraw to redraw the graph. Time graph doesn't need this because it won't redraw show often.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _drawingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            //We don't need to update the graph if we aren't drawing to it - it will just be flushed if there is a redraw, and we aren't drawing any other times.
            if (Visible == false)
                return;

            if (_currentlyDrawing) //If it's still drawing, we shouldn't start again
                return;

            if (InvokeRequired)
            {
                try
                {
                    Invoke(new System.Timers.ElapsedEventHandler(_drawingTimer_Elapsed), new object[] { sender, e });
                }
                catch
                {
                    //ignore
                }
                return;
            }
            if (_panelDraw.Visible)
            {
                _panelDraw.Invalidate();
                _panelDraw.Update();
            }
        }

        /// <summary>
        /// Paintevent if _panelDraw is drawn.
        /// All images are stored in conventional bitmaps and will only be drawn
        /// on a bitmap called layerForeground.
        /// If a countdown is running, "0" will be shown until the next number is shown over the "0" etc.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _panelDraw_Paint(object sender, PaintEventArgs e)
        {
            _currentlyDrawing = true;

            Pen pen = Pens.Black;
            Pen penCross = Pens.Red;

            e.Graphics.SmoothingMode = SmoothingMode.Default;
            e.Graphics.InterpolationMode = InterpolationMode.Default;

            Rectangle targetArea;
            // Draws into the largest square centred in the panel. For example, an 800x600 panel
            // gives a 600x600 square at X = 100.
            if (_panelDraw.DisplayRectangle.Width > _panelDraw.DisplayRectangle.Height)
                targetArea = new Rectangle((int)((_panelDraw.Width - _panelDraw.Height) / 2.0d), 0, _panelDraw.DisplayRectangle.Height, _panelDraw.DisplayRectangle.Height);
            else
                targetArea = new Rectangle(0, (int)((_panelDraw.Height - _panelDraw.Width) / 2.0d), _panelDraw.DisplayRectangle.Width, _panelDraw.DisplayRectangle.Width);

            drawBackground(e.Graphics, targetArea);

            e.Graphics.DrawImage(_fgImage, targetArea);

            if (_timerCountDown.Enabled && _isRunningSession)
            {
                Rectangle bounds = new Rectangle(targetArea.Left + targetArea.Width / 4, targetArea.Top + targetArea.Height / 4, targetArea.Width / 2, targetArea.Height / 2);
                drawNumberOverlay(e.Graphics, _cdValue, bounds);
            }

            if (!_isRunningSession)
            {
                Color color = (_dataSource.IsOriginCalibrated == false && Settings.Default.MW_DoAutomaticCalibration == false) ? Color.Yellow : Color.Red;
                e.Graphics.FillEllipse(new SolidBrush(color), _theRedCircleDUNDUNDUNDUN);
                if (_dataSource.IsOriginCalibrated == false && Settings.Default.MW_DoAutomaticCalibration == false)
                {
                    Color crossColor = Color.Red;
                    int off = (int)(_theRedCircleDUNDUNDUNDUN.Width / 5.0f) - 1;
                    e.Graphics.DrawLine(new Pen(crossColor, (float)(_theRedCircleDUNDUNDUNDUN.Width / 5)), _theRedCircleDUNDUNDUNDUN.Left + off, _theRedCircleDUNDUNDUNDUN.Top + off, _theRedCircleDUNDUNDUNDUN.Right - off, _theRedCircleDUNDUNDUNDUN.Bottom - off);
                    e.Graphics.DrawLine(new Pen(crossColor, (float)(_theRedCircleDUNDUNDUNDUN.Width / 5)), _theRedCircleDUNDUNDUNDUN.Right - off, _theRedCircleDUNDUNDUNDUN.Top + off, _theRedCircleDUNDUNDUNDUN.Left + off, _theRedCircleDUNDUNDUNDUN.Bottom - off);
                }
                e.Graphics.DrawEllipse(new Pen(Color.Black, _theRedCircleDUNDUNDUNDUN.Width / 10), _theRedCircleDUNDUNDUNDUN);
            }

            _currentlyDrawing = false;
        }

        /// <summary>
        /// Draws the (usually) white background and grid depending on the currently
        /// selected BGMode.
        /// </summary>
        /// <param name="gr">Destination Graphics to draw to.</param>
        /// <param name="targetArea">The size and position of the square we are drawing to.</param>
        private void drawBackground(Graphics gr, Rectangle targetArea)
        {
            Pen pen = Pens.Black;
            gr.Clear(_panelDraw.BackColor);
            // Relies on the enum order None < Cross < CrossHair, so crosshair mode also draws the
            // cross.
            if (_bgMode >= BGMode.Cross)
            {
                gr.DrawLine(pen, targetArea.Left + (targetArea.Width / 2.0f), targetArea.Top, targetArea.Left + (targetArea.Width / 2.0f), targetArea.Bottom);
                gr.DrawLine(pen, targetArea.Left, targetArea.Top + (targetArea.Height / 2.0f), targetArea.Right, targetArea.Top + (targetArea.Height / 2.0f));
            }
            if (_bgMode >= BGMode.CrossHair)
            {
                int w, h;
                w = targetArea.Width;
                h = targetArea.Height;
                // Three rings: the outer one is 10 px inside the square, and each next ring is a
                // sixth of the size smaller on every side. For a 600 px square the diameters are
                // 580, 380 and 180.
                targetArea.Inflate(-10, -10);
                gr.DrawEllipse(pen, targetArea);
                targetArea.Inflate(-w / 6, -h / 6);
                gr.DrawEllipse(pen, targetArea);
                targetArea.Inflate(-w / 6, -h / 6);
                gr.DrawEllipse(pen, targetArea);
            }
        }

        /// <summary>
        /// Draws a red circle to the point zero.
        /// The circle is drawn in the upper corner to help the client realize that
        /// the board must be centered before the reading starts.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="args">Contains the currently measured data.</param>
        public void drawCalibCircle(object sender, NewDataEventArgs args)
        {
            if (_isRunningSession)
                return;

            PointF pt = _dataSource.normalizePoint(args.FilteredData, _sensitivity, _dataSource.HardwareBounds, _dataSource.SysCal);

            int size;
            // The circle size scales with the shorter panel side, and it is placed inside the same
            // centred square as the graph.
            if (_panelDraw.Width >= _panelDraw.Height)
            {
                size = (int)(0.0807899461400359 * (double)_panelDraw.Height);
                _theRedCircleDUNDUNDUNDUN = new Rectangle((int)(pt.X * _panelDraw.Height + (_panelDraw.Width - _panelDraw.Height) / 2 - size / 2), (int)(pt.Y * _panelDraw.Height - size / 2), size, size);
            }
            else
            {
                size = (int)(0.06401137980085349 * (double)_panelDraw.Width);
                _theRedCircleDUNDUNDUNDUN = new Rectangle((int)(pt.X * _panelDraw.Width - size / 2), (int)(pt.Y * _panelDraw.Width + (_panelDraw.Height - _panelDraw.Width) / 2 - size / 2), size, size);
            }
        }

        /// <summary>
        /// Displays the passed value in the center of the target area as a live countdown.
        /// </summary>
        /// <param name="gr">Destination for output.</param>
        /// <param name="value">Value to display in the center of the target area.</param>
        /// <param name="targetArea">The target region, in which the count down is drawn.</param>
        private void drawNumberOverlay(Graphics gr, int value, Rectangle targetArea)
        {
            Font fnt = new Font("Verdana", 100.0f);
            SizeF sz = gr.MeasureString(value.ToString(), fnt);
            Font newFont = new Font("Verdana", fnt.Size * (targetArea.Height / sz.Height));
            sz = gr.MeasureString(value.ToString(), newFont);
            gr.DrawString(value.ToString(), newFont, Brushes.Gray, targetArea.Left + ((targetArea.Width - sz.Width) / 2.0f), targetArea.Top + ((targetArea.Height - sz.Height) / 2.0f));
        }

        #endregion Drawing

        #region Time Graph

        private void initTimeGraph()
        {
            if (_timeChart.Height < 0)
                _timeChart.Height = 1;

            _timeChart.ChartAreas.Clear();
            _timeChart.Series.Clear();
            ChartArea chartArea = new ChartArea("Default");
            _timeChart.ChartAreas.Add(chartArea);

            //X Axis IN seconds
            _timeChart.ChartAreas[0].AxisX.Minimum = 0;
            _timeChart.ChartAreas[0].AxisX.MajorGrid.LineColor = Color.LightGray;
            _timeChart.ChartAreas[0].AxisX.Title = Resource.S_TimeChart_X_Title;

            _timeChart.ChartAreas[0].AxisY.MajorGrid.LineColor = Color.LightGray;
            _timeChart.ChartAreas[0].AxisY.Title = Resource.S_TimeChart_Y_Title;

            Legend legend = new Legend("Legend");
            _timeChart.Legends.Add(legend);

            //Annotations
            _timeChart.Annotations.Add(new TextAnnotation()
            {
                ForeColor = Color.FromArgb(127, 37, 64, 97),
                Text = Resource.S_TimeChart_Left,
                X = 53,
                Y = 13,
            });
            _timeChart.Annotations.Add(new TextAnnotation()
            {
                ForeColor = Color.FromArgb(127, 79, 98, 40),
                Text = Resource.S_TimeChart_Front,
                X = 57,
                Y = 17,
            });
            _timeChart.Annotations.Add(new TextAnnotation()
            {
                ForeColor = Color.FromArgb(127, 79, 98, 40),
                Text = Resource.S_TimeChart_Right,
                X = 53,
                Y = 73,
            });
            _timeChart.Annotations.Add(new TextAnnotation()
            {
                ForeColor = Color.FromArgb(127, 155, 187, 89),
                Text = Resource.S_TimeChart_Back,
                X = 57,
                Y = 77,
            });

            _timeChart.Legends["Legend"].DockedToChartArea = "Default";

            //Init Series
            _seriesX.ChartType = SeriesChartType.Line;
            _seriesX.Color = Color.FromArgb(79, 129, 189);
            _seriesX.IsVisibleInLegend = true;

            _seriesY.ChartType = SeriesChartType.Line;
            _seriesY.Color = Color.FromArgb(155, 187, 89);
            _seriesY.IsVisibleInLegend = true;

            _seriesZERO.ChartType = SeriesChartType.Line;
            _seriesZERO.Color = Color.LightGray;
            _seriesZERO.BorderWidth = 3;
            _seriesZERO.IsVisibleInLegend = false;

            // ZERO needs to be the first serie!!!
            _timeChart.Series.Add(_seriesZERO);
            _timeChart.Series.Add(_seriesX);
            _timeChart.Series.Add(_seriesY);
        }

        private void resetTimeGraph()
        {
            foreach (var serie in _timeChart.Series)
                serie.Points.Clear();

            _timeStep = TimeStep;
            _timeStepMaxValue = 0;
            _timeStepMaxYAxis = 0;
        }

        private void drawTimeGraph(PointF point)
        {
            PointF realPoint = point;
            // Moves the origin to the middle of the session bounds. Both axes are negated when
            // plotted.
            realPoint.X -= _currentSession.Bounds.Width / 2;
            realPoint.Y -= _currentSession.Bounds.Height / 2;

            _seriesX.Points.AddXY(_timeStep, -realPoint.X);
            _seriesY.Points.AddXY(_timeStep, -realPoint.Y);
            _timeStep += TimeStep;

            if (Math.Abs(realPoint.X) > _timeStepMaxValue)
                _timeStepMaxValue = Math.Abs(realPoint.X);

            if (Math.Abs(realPoint.Y) > _timeStepMaxValue)
                _timeStepMaxValue = Math.Abs(realPoint.Y);

            // The Y axis range only grows during a session, so the trace never jumps back to a
            // tighter scale. resetTimeGraph starts it again from 0.
            var tempMax = Helper.Auxiliary.CalcAxisMax(_timeStepMaxValue);
            if (tempMax > _timeStepMaxYAxis)
            {
                _timeStepMaxYAxis = tempMax;
                _timeChart.ChartAreas[0].AxisY.Minimum = -_timeStepMaxYAxis;
                _timeChart.ChartAreas[0].AxisY.Maximum = _timeStepMaxYAxis;
            }
        }

        #endregion Time Graph

        #region Graphmodi

        /// <summary>
        /// Draws a line.
        /// </summary>
        private void drawGraphLine(PointF[] graphData)
        {
            if (graphData.Length == 0)
                return;

            Graphics gr = Graphics.FromImage(_fgImage);
            gr.SmoothingMode = SmoothingMode.HighSpeed;

            Pen pen;

            pen = Pens.Red;

            // With only one sample, both ends are the same point and a zero-length line is drawn.
            PointF ta = _dataSource.normalizePoint(graphData[Math.Max(0, graphData.Length - 2)], _sensitivity, _dataSource.NiceHardwareBounds, _dataSource.SysCal);
            ta.X *= _fgImage.Width;
            ta.Y *= _fgImage.Height;
            PointF tb = _dataSource.normalizePoint(graphData[graphData.Length - 1], _sensitivity, _dataSource.NiceHardwareBounds, _dataSource.SysCal);
            tb.X *= _fgImage.Width;
            tb.Y *= _fgImage.Height;
            gr.DrawLine(pen, ta, tb);
        }

        /// <summary>
        /// Draws a density graph.
        /// </summary>
        private void drawGraphDensity(PointF[] graphData)
        {
            if (graphData.Length == 0)
                return;

            // Without a session holding values the duration needed for the step is unknown, so
            // nothing is drawn.
            if (_currentSession != null && _currentSession.Values.Count > 0)
            {
                PointF t = _dataSource.normalizePoint(graphData[graphData.Length - 1], _sensitivity, _dataSource.NiceHardwareBounds, _dataSource.SysCal);
                t.X *= _fgImage.Width;
                t.Y *= _fgImage.Height;
                // Gradient steps added per sample, chosen so that one spot reaches the end of the
                // gradient after a full session of samples at 125 per second. For example, with a
                // gradient of 3750 colours, 30 s and DensityColouringSpeed 100, the step is 3750 /
                // (125 * 30 * 1.0) = 1.0. Lower speed settings give larger steps.
                _stepSaver = (float)(_colorGradient.Length / (125 * _currentSession.Duration.TotalSeconds * (Settings.Default.DensityColouringSpeed / 100.0f)));
                StatScreen_DensityGraph.drawSinglePoint(t, _stepSaver, 20, _circleBounds, ref _colorIndexMap, _colorGradient, ref _fgImage);
            }
        }

        #endregion Graphmodi

        #region repetitive Actions

        /// <summary>
        /// Starts measurement in given session type.
        /// If a countdown was set at the selectors, the timer is started to
        /// countdown and after that is elapsed, the measurement starts.
        /// </summary>
        public void startSession(ReadingSession session)
        {
            if (Settings.Default.ShowNoClientWarning && Program.MainWnd.ActiveClient == null && _isRunningScript == false && NotifyForm.showOKCancel(Resource.S_ReadModule_NoClientWarning, Resource.S_NotifyForm_ButtonOK_Text, Resource.S_NotifyForm_ButtonCancel_Text) == DialogResult.Cancel)
                return;

            if (Program.MainWnd.ActiveClient != null && Program.MainWnd.ActiveClient.Weight > 125)
            {
                NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Weight);
                return;
            }

            try
            {
                session.InputDataStorage = Program.MainWnd.InputDataModule.prepareRecording(session.Duration.TotalSeconds);
                session.InputDataViewProperties = Program.MainWnd.InputDataModule.getCurrentViewProperties();
            }
            catch
            {
                //No hardware, whatever, cancel.
                return;
            }

            if (_dataSource.IsDevicePresent == false) //Sanity check
            {
                if (_isRunningScript)
                    stopScript();
                NotifyForm.Show(Program.Resource.GetString("S_ReadModule_NoDeviceNoSession", Program.Culture));
                return;
            }

            if (_colorStepFactor == 0)
                _colorStepFactor = 1;

            resetTimeGraph();
            _timeChart.ChartAreas[0].AxisX.Maximum = session.Duration.TotalSeconds;
            _seriesZERO.Points.AddXY(0, 0);
            _seriesZERO.Points.AddXY(session.Duration.TotalSeconds, 0);

            _numericUpDownCountDown.Enabled = false;
            _numericUpDownDuration.Enabled = false;
            _clbType.Enabled = false;
            _comboBoxGraphMode.Enabled = false;
            _tbSensitivity.Enabled = false;

            // The bar works in hundredths of a second (cBarScale). A 30 s session gives Maximum
            // 30, then 3000, and the bar starts full.
            _timeLeftValue = _pbTimeLeft.Maximum = (int)session.Duration.TotalSeconds;
            _pbTimeLeft.Maximum = _pbTimeLeft.Maximum * cBarScale;
            _pbTimeLeft.Value = _pbTimeLeft.Maximum;
            _labelTimeLeft.Text = _timeLeftValue.ToString() + "s";

            _colorIndexMap = StatScreen_DensityGraph.createEmptyColorIndexMap(_fgImage.Size);

            _currentSession = session;
            // The lock is opened only so the previous values can be freed. It is then locked again
            // so the values recorded now are kept until the session is saved.
            _currentSession.IsFreeingOfValuesLocked = false;
            _currentSession.FreeValues();
            _currentSession.IsFreeingOfValuesLocked = true;
            _currentSession.Sensitivity = _sensitivity;
            _currentSession.fillWithExternalValues();

            _btnStart.Text = Program.Resource.GetString("S_ReadModule_StopReading", Program.Culture);

            //unlock the GUI for changing sensitivity, ...
            if (!_isRunningScript)
            {
                _cbClients.Enabled = true;
                _currentSession.ScriptID = 0;
            }

            //release resources for previous script if there was one
            if (!_isRunningScript && _currentScript != null)
            {
                // Opening the lock lets the previous script's stored values be freed once a single
                // session replaces it.
                _currentScript.IsFreeingOfValuesLocked = false;
                _currentScript = null;
            }

            //determine which session of the script this is and mark it in the textbox
            ReadingScript script = (ReadingScript)_cbScripts.SelectedItem;
            int nInScript = 0;
            if (script != null)
            {
                foreach (ReadingSession s in script.Sessions)
                {
                    ++nInScript;
                    if (_currentSession == s)
                        break;
                }
            }

            //highlighting
            int startInScript = _rtbScript.Text.IndexOf(nInScript.ToString() + "." + Resource.S_ReadModule_ScriptReading);

            int stopInScript = -1;

            if (script != null && nInScript != script.Count)
            {
                stopInScript = _rtbScript.Text.IndexOf((nInScript + 1).ToString() + "." + Program.Resource.GetString("S_ReadModule_ScriptReading", Program.Culture));
            }
            else
            {
                //highlight until end of shown text
                stopInScript = _rtbScript.Text.Length;
            }

            // Without a script there is no reading to highlight.
            if (startInScript >= 0)
            {
                _rtbScript.SelectionStart = startInScript;
                _rtbScript.SelectionLength = stopInScript - startInScript;
                _rtbScript.SelectionFont = new Font(_rtbScript.Font.SystemFontName, _rtbScript.Font.Size, FontStyle.Bold);
            }

            _currentSession.updateStartTime();
            // A new bitmap rather than one cleared through a Graphics: libgdiplus does not show the
            // density graph's SetPixel writes on a bitmap once a Graphics has been made on it.
            _fgImage.Dispose();
            _fgImage = new Bitmap(800, 800);
            _cdValue = (int)_currentSession.CountDown.TotalSeconds;
            _timerCountDown.Start();

            if (_displayMode == GraphDisplayMode.Time01)
            {
                _timeChart.Visible = false;
                _panelDraw.Visible = true;
            }

            // Raised while _isRunningSession is still false, so single sessions announce their
            // countdown. Inside a script _isRunningScript is already true, so only startScript's
            // own call reaches listeners.
            OnStartCountdown(new EventArgs());

            _isRunningSession = true;
            Trace.WriteLine(string.Format("{0}: --> startSession (Countdown): {1} with {2}", DateTime.Now, _currentSession, (Program.MainWnd.ActiveClient == null ? "No active client" : Program.MainWnd.ActiveClient.FirstName + " " + Program.MainWnd.ActiveClient.LastName)));
        }

        /// <summary>
        /// Displays additional instructions for subject in a colored window and waits for the subject to press ok
        /// before his session is continued.
        /// </summary>
        /// <param name="session">The session to be displayed.</param>
        private void displaySessionInstructions(ReadingSession session)
        {
            _redoSession = false;
            // The first session of a script has no earlier session to annotate. Later ones use the
            // same dialog to collect notes for the session just finished, or to repeat it.
            if (_ixSessionInScript - 1 < 0)
                NotifyForm.Show(session.Instruktion + "\r\n\r\n" + Resource.S_SessionInstructions_ClickButtonToStart);
            else
            {
                bool holdsSomething = false;
                var note = NotifyForm.showOKCancelWithNotes(session.Instruktion + "\r\n\r\n" + Resource.S_SessionInstructions_ClickButtonToStart, Resource.S_ReadModule_NoteInformation, ref holdsSomething, Resource.S_NotifyForm_ButtonOK_Text, Resource.S_NotifyForm_ButtonRepeat_Text, null, redoLastSession);
                // On repeat, redoLastSession has already moved the index back, so the notes are
                // not stored and the previous session starts again below.
                if (!_redoSession)
                {
                    _currentScript.Sessions[_ixSessionInScript - 1].Notes = note;
                    _currentScript.Sessions[_ixSessionInScript - 1].ClientHoldingOnToSomething = holdsSomething;
                }
            }

            startSession(_currentScript.Sessions[_ixSessionInScript]);
        }

        public void redoSessionFromOutside(object sender, EventArgs e)
        {
            // Only a script has a last session to redo; a single reading has no script.
            if (_currentScript != null && (_isRunningScript || _isRunningSession))
            {
                redoLastSession(sender, e);
            }
        }

        /// <summary>
        /// Redoes the last session
        /// by resetting the _ixSessionInScript to the previous session.
        /// </summary>
        private void redoLastSession(object sender, EventArgs e)
        {
            Trace.WriteLine(string.Format("{0}: --> redoLastSession 000: {1}", DateTime.Now, _currentSession));
            _redoSession = true;
            // Moves back to the previous session. Clamped at 0 so the first session can be redone
            // without leaving the list.
            _ixSessionInScript--;
            if (_ixSessionInScript < 0)
                _ixSessionInScript = 0;

            _currentScript.Sessions[_ixSessionInScript].reset();
            Trace.WriteLine(string.Format("{0}: --> redoLastSession 999: {1}", DateTime.Now, _currentSession));
        }

        /// <summary>
        /// Ends the reading. If it was a script, the next session is prepared and initialized.
        /// The display is refreshed and the measured data is stored in a new database-entry.
        /// ScriptSessions are also added to the Script (which has to be stored after the last
        /// (aborted or not) ReadingSession
        /// </summary>
        private void stopSession()
        {
            Helper.Auxiliary.WriteLine(string.Format("ReadModule.stopSession 000 : {0}", _currentSession));

            if (!_isRunningSession)
            {
                Helper.Auxiliary.WriteLine(string.Format("ReadModule.stopSession 999 1"));
                return;
            }

            if (_currentSession.PlayBeep)
            {
                Console.Beep(1000, 1000);
            }

            // Cleared before OnStopMeasurement, which returns early while either running flag is
            // set. During a script the event stays suppressed until stopScript clears
            // _isRunningScript and raises it once.
            _isRunningSession = false;
            _dataSource.NewData -= _dataSource_NewData;
            OnStopMeasurement(new EventArgs());

            Program.MainWnd.InputDataModule.stopRecording();

            _timerCountDown.Stop();

            if (_displayMode == GraphDisplayMode.Time01)
            {
                _timeChart.Visible = true;
                _panelDraw.Visible = false;
            }

            _pbTimeLeft.Value = _pbTimeLeft.Minimum;

            _numericUpDownCountDown.Enabled = true;
            _numericUpDownDuration.Enabled = true;
            _clbType.Enabled = true;
            _comboBoxGraphMode.Enabled = true;
            _tbSensitivity.Enabled = true;

            _btnStart.Text = Program.Resource.GetString("S_ReadModule_StartReading", Program.Culture);

            //unlock GUI because Script is stopped
            if (!_isRunningScript)
            {
                _cbClients.Enabled = true;
            }

            //remove highlighting
            _rtbScript.SelectionStart = 0;
            _rtbScript.SelectionLength = _rtbScript.Text.Length;
            _rtbScript.SelectionFont = new Font(_rtbScript.Font.SystemFontName, _rtbScript.Font.Size, FontStyle.Regular);

            //no note taken
            _currentSession.Notes = "";

            //a single reading ended, just save it
            if (!_isRunningScript && _currentSession != null && DateTime.Now - _currentSession.StartTime >= _currentSession.Duration && _currentSession.Values != null && _currentSession.Values.Count > 0)
            {
                bool holdsSomething = false;
                //save notes and save session
                _currentSession.Notes = NotifyForm.ShowWithNotes("", Resource.S_ReadModule_NoteInformation, ref holdsSomething);
                _currentSession.ClientHoldingOnToSomething = holdsSomething;
                Helper.Auxiliary.WriteLine(string.Format("ReadModule.stopSession 100 : save session {0}", _currentSession));
                if (DBManager.saveSession(ref _currentSession, 0) == false)
                {
                    NotifyForm.Show(Resource.S_ReadModule_SaveSessionError);
                }
                else
                {
                    Program.MainWnd.refreshDB();

                    if (Settings.Default.DoExportNewData)
                        MelvariaConnector.Exporter.exportSession(_currentSession, true, false);

                    NotifyForm.Show(Resource.S_ReadModule_SaveSessionSuccessful);
                }
            }

            //if a script is running, display the next ReadingSession of the script
            if (_isRunningScript && _stopScriptCommand == false)
            {
                Helper.Auxiliary.WriteLine(string.Format("ReadModule.stopSession 200"));
                // Advance to the next session. Reaching Count means the script is finished.
                _ixSessionInScript++; //go to next session in the script
                if (_ixSessionInScript < _currentScript.Sessions.Count)
                {
                    displaySessionInstructions(_currentScript.Sessions[_ixSessionInScript]);
                }
                else //last session of the script; show result
                {
                    bool holdsSomething = false;
                    _redoSession = false;
                    // After the last session, the notes dialog can still send the user back to
                    // repeat it. Saving only happens when no repeat was asked for.
                    string note = NotifyForm.showOKCancelWithNotes("", Resource.S_ReadModule_NoteInformation, ref holdsSomething, Resource.S_NotifyForm_ButtonOK_Text, Resource.S_NotifyForm_ButtonRepeat_Text, null, redoLastSession);
                    if (!_redoSession)
                    {
                        _currentScript.Sessions[_currentScript.Sessions.Count - 1].Notes = note;
                        _currentScript.Sessions[_currentScript.Sessions.Count - 1].ClientHoldingOnToSomething = holdsSomething;
                        stopScript();
                        saveScript(ref _currentScript);
                        if (Program.ConnectorToDiagnosticManager.IsLogging)
                            Program.ConnectorToDiagnosticManager.SaveResult(_currentScript);
                    }
                    else
                    {
                        // The index was moved back by redoLastSession, so this repeats the last
                        // session.
                        startSession(_currentScript.Sessions[_ixSessionInScript]);
                    }
                }
            }
            Helper.Auxiliary.WriteLine(string.Format("ReadModule.stopSession 999"));
        }

        /// <summary>
        /// Saves the current script in the database.
        /// The database must have an entry to save the serializd script and a table
        /// to reference the sessions.
        /// </summary>
        private void saveScript(ref ReadingScript script)
        {
            Helper.Auxiliary.WriteLine(string.Format("ReadModule.saveScript 000"));

            //do not store anything if no client selected
            if (Program.MainWnd.ActiveClient == null)
            {
                Helper.Auxiliary.WriteLine(string.Format("ReadModule.saveScript 999 1"));
                return;
            }

            Cursor = Cursors.WaitCursor;
            // Session IDs are stored as one byte blob, 8 bytes per session. For example, 3
            // sessions take 24 bytes, in script order.
            var serializedSessions = new byte[sizeof(Int64) * script.Sessions.Count];
            int ind = 0;

            /* database to save reading-script*/
            //save all sessions to database.
            DBManager manager = DBManager.getScripts();
            DataRow row = manager.Data.NewRow();
            script.ID = manager.getGeneratorValue("GEN_BB_READING_SCRIPT_ID");

            // The retry budget is shared by all sessions of the script. After 5 failed retries in
            // total, saving stops and the script row is not written.
            int tries = 0;
            int maxTries = 5;
            for (int n = 0; n < script.Sessions.Count; n++)
            {
                ReadingSession session = script.Sessions[n];
                Helper.Auxiliary.WriteLine(string.Format("ReadModule.saveScript 100 : save session {0}", session));
                while (DBManager.saveSession(ref session, script.ID) == false)
                {
                    Trace.WriteLine(string.Format("{0}: saveScript save Session {1} try {2}", DateTime.Now, n, tries + 1));
                    if (++tries > maxTries)
                    {
                        Trace.WriteLine(string.Format("{0}: saveScript save Session {1} failed", DateTime.Now, n));
                        NotifyForm.Show(Resource.S_ReadModule_SaveSessionError);
                        // Called with -1 before giving up, after a script ID was already taken
                        // from the generator.
                        manager.getGeneratorValue("GEN_BB_READING_SCRIPT_ID", -1);
                        return;
                    }
                }
                foreach (var b in BitConverter.GetBytes(script.Sessions[n].ID))
                    serializedSessions[ind++] = b;
            }

            row["SCRIPT_ID"] = script.ID;
            row["NBSESSIONS"] = script.Sessions.Count;
            row["NOTES"] = "";
            row["SESSION_IDS"] = serializedSessions;
            row["CLIENT_ID"] = script.ClientID;
            row["NAME"] = script.RealName;
            // ToBinary keeps the DateTime Kind, so the value can be turned back with
            // DateTime.FromBinary.
            row["STARTTIME"] = script.StartTime.ToBinary();

            manager.Data.Rows.Add(row);
            manager.UpdateDB();
            manager.UpdateDB();

            Program.MainWnd.refreshDB();

            if (Settings.Default.DoExportNewData)
                MelvariaConnector.Exporter.exportScript(script, true, false);

            Cursor = Cursors.Default;
            NotifyForm.Show(Resource.S_ReadModule_SaveSuccessful);
            Helper.Auxiliary.WriteLine(string.Format("ReadModule.saveScript 999"));
        }

        /// <summary>
        /// Countdown until measurement starts.
        /// </summary>
        private void _timerCountDown_Tick(object sender, EventArgs e)
        {
            TimeSpan dif = DateTime.Now - _currentSession.StartTime;
            // The +1 makes the overlay show 5..1 instead of 4..0. For example, a 5 s countdown
            // with 0.3 s gone gives (int)4.7 + 1 = 5.
            _cdValue = (int)(_currentSession.CountDown - dif).TotalSeconds + 1;

            if (dif >= _currentSession.CountDown) //Ende vom Countdown
            {
                Trace.WriteLine(string.Format("{0}: ReadModule::_timerCountDown_Tick -> Countdown finished", DateTime.Now));
                Trace.WriteLine(string.Format("{0},{1:000}: ReadModule::_timerCountDown_Tick -> START MEASUREMENT", DateTime.Now, DateTime.Now.Millisecond));
                Helper.Auxiliary.WriteLine("ReadModule::_timerCountDown_Tick -> START MEASUREMENT");
                _timerCountDown.Stop();
                _cdValue = 0;
                _currentSession.updateStartTime();
                _isRunningSession = true;

                gi = gi2 = 0;
                Helper.Auxiliary.WriteLine("ReadModule::_timerCountDown_Tick 100 : _dataSource.NewData +++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                // Samples are only taken after the countdown ends, so countdown movement is never
                // stored. stopSession removes this handler again.
                _dataSource.NewData += _dataSource_NewData;
                Helper.Auxiliary.WriteLine("ReadModule::_timerCountDown_Tick 101 : InputDataModule.startRecording");
                Program.MainWnd.InputDataModule.startRecording();
                Helper.Auxiliary.WriteLine("ReadModule::_timerCountDown_Tick 102 : InputDataModule.OnStartMeasurement");
                OnStartMeasurement(new EventArgs());
                Helper.Auxiliary.WriteLine("ReadModule::_timerCountDown_Tick 103");

                if (_displayMode == GraphDisplayMode.Time01)
                {
                    _timeChart.Visible = true;
                    _panelDraw.Visible = false;
                }
            }
        }

        private void _btnStart_Click(object sender, EventArgs e)
        {
            if (_isRunningScript)
                _btnStartScript_Click(sender, e);
            else if (_isRunningSession)
                _buttonToggleReading_Click(sender, e);
            else
            {
                switch (_sessionType)
                {
                    case SessionType.Script:
                        _btnStartScript_Click(sender, e);
                        break;

                    case SessionType.Single:
                        _buttonToggleReading_Click(sender, e);
                        break;

                    default:
                        Trace.WriteLine(string.Format("{0}: ReadModule._btnStart_Click() - _sessionType is {1}. No action defined.", DateTime.Now, _sessionType));
                        break;
                }
            }
        }

        private void _buttonToggleReading_Click(object sender, EventArgs e)
        {
            _tabControlBasic.SelectedTab = _tpSingle;
            // stopScript also ends a single session, because stopSession runs through it.
            if (_isRunningSession)
            {
                stopScript();
            }
            else
            {
                // A single reading takes its duration, countdown and types from the controls and
                // has no instruction text.
                startSession(new ReadingSession(TimeSpan.FromSeconds((double)_numericUpDownDuration.Value), getTypeString(_typeMask), TimeSpan.FromSeconds((double)_numericUpDownCountDown.Value), ""));
            }
        }

        private void _btnStartScript_Click(object sender, EventArgs e)
        {
            _tabControlBasic.SelectedTab = _tpScript;
            if (Program.MainWnd.TrainingsModule.isGameRunning)
            {
                NotifyForm.Show(Resource.S_ReadModule_ErrorCurrentlyRunningGame);
                return;
            }
            if (_isRunningScript == false && _isRunningSession == false)
            {
                startScript();
            }
            else
            {
                stopScript();
            }
        }

        /// <summary>
        /// Indicates that the countdown has started and the client should be ready.
        /// </summary>
        public event EventHandler StartCountdown;

        /// <summary>
        /// Raise the StartCountdown event.
        /// </summary>
        /// <param name="e">Arguments for the event</param>
        protected virtual void OnStartCountdown(EventArgs e)
        {
            if (_isRunningScript || _isRunningSession)
                return;

            // Copy to a temporary variable to be thread-safe.
            EventHandler startCountdown = StartCountdown;
            if (startCountdown != null)
                startCountdown(this, e);
        }

        /// <summary>
        /// Indicates that measurement has started and the client should move the board around.
        /// </summary>
        public event EventHandler StartMeasurement;

        /// <summary>
        /// Raise the StartMeasurement event.
        /// </summary>
        /// <param name="e">Arguments for the event</param>
        protected virtual void OnStartMeasurement(EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler startMeasurement = StartMeasurement;
            if (startMeasurement != null)
                startMeasurement(this, e);
        }

        /// <summary>
        /// Indicates that measurement has ended and the client should stop moving the board.
        /// </summary>
        public event EventHandler StopMeasurement;

        /// <summary>
        /// Raise the StopMeasurement event.
        /// </summary>
        /// <param name="e">Arguments for the event</param>
        protected virtual void OnStopMeasurement(EventArgs e)
        {
            if (_isRunningScript || _isRunningSession)
                return;

            // Copy to a temporary variable to be thread-safe.
            EventHandler stopMeasurement = StopMeasurement;
            if (stopMeasurement != null)
                stopMeasurement(this, e);
        }

        /// <summary>
        /// Starts the selected Script.
        /// </summary>
        private void startScript()
        {
            if (Program.MainWnd.ActiveClient == null && NotifyForm.showOKCancel(Resource.S_ReadModule_NoClientWarning, Resource.S_NotifyForm_ButtonOK_Text, Resource.S_NotifyForm_ButtonCancel_Text) == DialogResult.Cancel)
                return;

            if (Program.MainWnd.ActiveClient != null && Program.MainWnd.ActiveClient.Weight > 125)
            {
                NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Weight);
                return;
            }

            if ((ReadingScript)_cbScripts.SelectedItem == null)
            {
                NotifyForm.Show(Resource.S_ReadModule_ErrorNoScript);
                return;
            }

            _cbScripts.Enabled = false;
            _cbClients.Enabled = false;

            _currentScript = (ReadingScript)_cbScripts.SelectedItem;

            // Same unlock, reset and relock as for a single session, applied to all sessions of
            // the script for the given client ID (-1 without a client).
            _currentScript.IsFreeingOfValuesLocked = false;
            _currentScript.reset(Program.MainWnd.ActiveClient == null ? -1 : Program.MainWnd.ActiveClient.ID);
            _currentScript.IsFreeingOfValuesLocked = true;
            _currentScript.ClientName = Program.MainWnd.ActiveClient == null ? "" : Program.MainWnd.ActiveClient.FirstName + " " + Program.MainWnd.ActiveClient.LastName;
            // Called before _isRunningScript is set, so listeners hear this once per script and
            // not for each session.
            OnStartCountdown(new EventArgs());
            _isRunningScript = true;
            _ixSessionInScript = 0;
            Trace.WriteLine(string.Format("{0}: --> startScript: {1} with {2}", DateTime.Now, _currentScript, (Program.MainWnd.ActiveClient == null ? "No active client" : Program.MainWnd.ActiveClient.FirstName + " " + Program.MainWnd.ActiveClient.LastName)));

            //show subject instructions
            displaySessionInstructions(_currentScript.Sessions[_ixSessionInScript]);
        }

        /// <summary>
        /// Stops the measurement, releases the script, shows the sessions in the graph again and saves the new
        /// measured data.
        /// </summary>
        private void stopScript()
        {
            _isRunningScript = false;
            _ixSessionInScript = 0;
            stopSession(); //Ends this session, go over to nextSession etc
            OnStopMeasurement(new EventArgs());
            _cbScripts.Enabled = true;
            _cbClients.Enabled = true;
            Trace.WriteLine(string.Format("{0}: --> stopScript: {1}", DateTime.Now, _currentScript));
        }

        /// <summary>
        /// Fills the clientlist with all clients in the database.
        /// If an active client is selected, that client will be selected in the list.
        /// </summary>
        public void getClients()
        {
            int activeClientID = -1;
            string activeClientLName = null;
            string activeClientFName = null;
            if (Program.MainWnd.ActiveClient != null)
            {
                activeClientID = Program.MainWnd.ActiveClient.ID;
                activeClientLName = Program.MainWnd.ActiveClient.LastName;
                activeClientFName = Program.MainWnd.ActiveClient.FirstName;
            }

            DBManager clients = new DBManager();
            clients.fillData("select * from CLIENTS order by LASTNAME");

            //otherwise it will crash
            if (_cbClients.InvokeRequired)
            {
                _cbClients.Invoke((MethodInvoker)(() => { _cbClients.DataSource = clients.Data; }));
            }
            else
            {
                _cbClients.DataSource = clients.Data;
            }

            if (activeClientID >= 0)
            {
                int ixSelected = -1;
                DataRowView item;
                for (var n = 0; n < _cbClients.Items.Count; ++n)
                {
                    item = ((DataRowView)_cbClients.Items[n]);
                    // A first and last name match is taken as a candidate. The loop stops early
                    // only when that candidate also has the active client's ID.
                    if (((string)item["LASTNAME"] == activeClientLName) && ((string)item["FIRSTNAME"] == activeClientFName))
                        ixSelected = n;
                    if (ixSelected >= 0 && ((int)item["CLIENTID"] == activeClientID))
                    {
                        ixSelected = n;
                        break;
                    }
                }

                //otherwise it will crash
                if (_cbClients.InvokeRequired)
                {
                    _cbClients.Invoke((MethodInvoker)(() => { _cbClients.SelectedIndex = ixSelected; }));
                }
                else
                {
                    _cbClients.SelectedIndex = ixSelected;
                }

                try
                {
                    // Set Client Sensitivity to selected Client Sensitivity
                    if (ixSelected >= 0 && ((DataRowView)_cbClients.Items[ixSelected])["SENSITIVITY"] != DBNull.Value)
                    {
                        // A stored sensitivity of DBNull leaves the current value as it is.
                        var mySens = (Single)((DataRowView)_cbClients.Items[ixSelected])["SENSITIVITY"];
                        setSensitivityIndex(mySens);
                    }
                }
                catch (Exception exep1)
                { Trace.Write(string.Format("{0}: Exception caught trying to read clientdata from DB: {1}\n{2}\n", DateTime.Now, exep1.Message, exep1.StackTrace)); }
            }
            else
            {
                //otherwise it will crash
                if (_cbClients.InvokeRequired)
                {
                    _cbClients.Invoke((MethodInvoker)(() => { _cbClients.SelectedIndex = -1; }));
                }
                else
                {
                    _cbClients.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Saves the index of the currently selected client.
        /// This index is consistent to the index in the combobox.
        /// </summary>
        /// <returns>The index of the currently selected client.</returns>
        public int getClientIndex()
        {
            if (_cbClients.InvokeRequired)
            {
                GetClientIndexCallback d = new GetClientIndexCallback(getClientIndex);
                return (int)(this.Invoke(d, null));
            }
            else
            {
                return _cbClients.SelectedIndex;
            }
        }

        private delegate int GetClientIndexCallback();

        /// <summary>
        /// Sets the index in the triva game for emergency reboot and for later computation.
        /// The index is the one from the client selector box and is consistent.
        /// </summary>
        /// <param name="indexValue">The index of the client selector box that is used.</param>
        public void setClientIndex(int indexValue)
        {
            if (_cbClients.InvokeRequired)
            {
                SetClientIndexCallback d = new SetClientIndexCallback(setClientIndex);
                this.Invoke(d, new object[] { indexValue });
            }
            else
            {
                _cbClients.SelectedIndex = indexValue;
                _cbClients.SelectedIndex = indexValue; // Mono: a first -1 moves the box's binding to row 0, which selects that row again; the second stays
            }
        }

        private delegate void SetClientIndexCallback(int indexValue);

        /// <summary>
        /// Returns the currently selected values from the ClientComboBox
        /// </summary>
        /// <returns>The currently selected values from the ClientComboBox</returns>
        public Object getCurrentClientValues()
        {
            return _cbClients.SelectedItem;
        }

        /// <summary>
        /// Set the given client on the SessionScreen
        /// </summary>
        /// <param name="givenProband">The client</param>
        public void setClient(Client givenProband)
        {
            setClient(givenProband, false);
        }

        /// <summary>
        /// Set the given client on the SessionScreen
        /// </summary>
        /// <param name="givenProband">The client</param>
        public void setClient(Client givenProband, bool doCompleteUpdate)
        {
            if (givenProband == null)
            {
                _cbClients.SelectedIndex = -1;
                setSensitivityIndex(24.0f);
                return;
            }

            for (int n = 0; n < _cbClients.Items.Count; n++)
            {
                if ((int)(_cbClients.Items[n] as DataRowView)["CLIENTID"] == givenProband.ID)
                {
                    _cbClients.SelectedIndex = n;
                    setSensitivityIndex(givenProband.Sensitivity);
                    if (doCompleteUpdate)
                        setActiveClient(_cbClients, new EventArgs()); //makes ure ActiveClient is set correctly.
                    return;
                }
            }

            _cbClients.SelectedIndex = -1;
            setSensitivityIndex(24.0f);
        }

        /// <summary>
        /// Reads all Files in the ./data/scripts folder and create ReadingScripts of them
        /// </summary>
        public static List<ReadingScript> readAllScriptFiles(Boolean useOnlyMTS)
        {
            //get filenames of all files in Scripts folder
            string[] filenames = null;
            // German scripts are in the base folder, Chinese ones in "zh.tra", and every other
            // language in a folder named after its two-letter code.
            if (Program.Culture.TwoLetterISOLanguageName == "de")
            {
                filenames = Directory.GetFiles(Program.MainWnd.WorkingDir + "\\data\\scripts\\", "*.txt");
            }
            else if (Program.Culture.TwoLetterISOLanguageName == "zh")
            {
                filenames = Directory.GetFiles(Program.MainWnd.WorkingDir + "\\data\\scripts\\zh.tra", "*.txt");
            }
            else
            {
                filenames = Directory.GetFiles(Program.MainWnd.WorkingDir + "\\data\\scripts\\" + Program.Culture.TwoLetterISOLanguageName + "\\", "*.txt");
            }

            var scripts = new List<ReadingScript>();

            foreach (var filename in filenames)
            {
                var readingScript = new ReadingScript();
                if (readingScript.read(filename))
                {
                    // With useOnlyMTS set, only names containing "#MTS#" pass. "#MTS#005" is also
                    // left out unless the licence allows it.
                    if (useOnlyMTS == false || (useOnlyMTS == true && readingScript.RealName.Contains("#MTS#")))
                    {
                        if (readingScript.RealName.Contains("#MTS#005"))
                        {
                            if (Program.License.IsServiceSubscriptionLicenseValid)
                            {
                                scripts.Add(readingScript);
                            }
                        }
                        else
                        {
                            scripts.Add(readingScript);
                        }
                    }
                }
            }

            scripts.Sort(ReadingScript.CompareScriptsByRealName);
            return scripts;
        }

        /// <summary>
        /// Read all existing scriptfiles in the Subfolder ./data/scripts.
        /// A new scriptfile may be added just be creating another txt-file.
        ///
        /// A scriptfile contains the name of the Script and a list of all sessions in the
        /// order of the occurence in the script. A reading session contains a reading duration time,
        /// a reading type, a pause between the last reading and this reading and an instruction of what
        /// the subject must do during the session (for display).
        /// </summary>
        private void readScriptFiles()
        {
            var scripts = readAllScriptFiles(false);

            _cbScripts.Items.AddRange(scripts.ToArray());
            if (_cbScripts.Items.Count > 0)
                _cbScripts.SelectedIndex = 0;
        }

        public void addData(PointF pt)
        {
            gi2++;
            _currentSession.addValue(pt);

            switch (_displayMode)
            {
                case GraphDisplayMode.Line:
                    drawGraphLine(_currentSession.Values.ToArray());
                    break;

                case GraphDisplayMode.Density:
                    drawGraphDensity(_currentSession.Values.ToArray());
                    break;

                case GraphDisplayMode.Time01:
                    drawTimeGraph(_currentSession.Values[_currentSession.Values.Count - 1]);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A new data packet has arived and can be added to the database and presented to the the user.
        /// This method must be used with multithreading, using Invoke and BeginInvoke.
        /// </summary>
        /// <param name="sender">(Not used).</param>
        /// <param name="args">use args.data - point in a 2D system with which the data can be calibrated.</param>
        private void _dataSource_NewData(object sender, NewDataEventArgs args)
        {
            if (!_isRunningSession)
                return;

            if (InvokeRequired)
            {
                // Device data can arrive on another thread. BeginInvoke queues the call without
                // blocking the device thread, and the running check above runs again on the UI
                // thread, because the session may have ended in the meantime.
                BeginInvoke(new MbpDeviceManager.NewDataEventHandler(_dataSource_NewData), new object[] { sender, args });
                return;
            }
            gi++;
            TimeSpan dif = DateTime.Now - _currentSession.StartTime;
            // The same +1 as the countdown, so the label reads 30 at the start of a 30 s session
            // and 1 in its last second.
            double val = (_currentSession.Duration - dif).TotalSeconds + 1;

            if (_timeLeftValue != val)
            {
                _timeLeftValue = (int)val;
                _labelTimeLeft.Text = _timeLeftValue.ToString() + "s";
                _labelTimeLeft.Update();
            }

            // Clamped to the bar's range because the seconds left can go past either end. For a 30
            // s session the Maximum is 3000, so 12 s left gives Value 1200.
            _pbTimeLeft.Value = _pbTimeLeft.Value = Math.Max(Math.Min(_timeLeftValue * cBarScale, _pbTimeLeft.Maximum), _pbTimeLeft.Minimum);

            _pbTimeLeft.Update();
            addData(args.Data);

            //End of Measurement?
            if (dif >= _currentSession.Duration)
            {
                // Only one stopSession runs at a time, even when several queued samples pass the
                // time limit.
                lock (stopSessionLocker)
                {
                    stopSession();
                }
            }
        }

        /// <summary>
        /// Updates the sensitivity value.
        /// </summary>
        private void changeSensitivity(object sender, EventArgs e)
        {
            if (_tbSensitivity.Value < 0 || _tbSensitivity.Value >= ZoomFactors.Length)
                return;

            _sensitivity = ZoomFactors[_tbSensitivity.Value];
            OnSensitivityChanged(_sensitivity);
            string sensText = "";
            // Labels follow the zoom table: below 10, below 24, exactly 24 (normal), below 120,
            // and all values above that.
            if (_sensitivity < 10.0f)
                sensText = Resource.S_ReadModule_Sensitivity_VeryUnresponsive;
            else if (_sensitivity < 24.0f)
                sensText = Resource.S_ReadModule_Sensitivity_Unresponsive;
            else if (_sensitivity == 24.0f)
                sensText = Resource.S_ReadModule_Sensitivity_Normal;
            else if (_sensitivity < 120.0f)
                sensText = Resource.S_ReadModule_Sensitivity_Responsive;
            else
                sensText = Resource.S_ReadModule_Sensitivity_VeryResponsive;
            sensText += String.Format(" ({0})", _sensitivity);
            _labelSensitivity.Text = sensText;

            // No database write while a client is being switched. Otherwise loading the new
            // client's sensitivity would be saved back straight away.
            if (Program.MainWnd.ActiveClient != null && _cbClients.SelectedItem != null && _changingClient == false) //sets only the InputDataModule
            {
                var clientData = ((DataRowView)_cbClients.SelectedItem);
                clientData["SENSITIVITY"] = _sensitivity;
                var clientManager = DBManager.getClients(new string[] { "CLIENTID", "SENSITIVITY" }, String.Format("CLIENTID='{0}'", Program.MainWnd.ActiveClient.ID));
                if (clientManager.Data.Rows.Count > 0)
                {
                    clientManager.Data.Rows[0]["SENSITIVITY"] = _sensitivity;
                    clientManager.UpdateDB();
                    Program.MainWnd.ActiveClient.Sensitivity = _sensitivity;
                }
            }

            _comboBoxGraphMode_SelectedIndexChanged(this, e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _drawingTimer.Start();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            _drawingTimer.Enabled = Visible;
        }

        private delegate void hideDelegate(Control c);

        private void controlHideFunc(Control c)
        {
            c.Hide();
        }

        private void ReadModule_FormClosing(object sender, FormClosingEventArgs e)
        {
            Trace.WriteLine(string.Format("{0}: ReadModule.ReadModule_FormClosing", DateTime.Now));

            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (_isRunningScript || _isRunningSession)
                {
                    if (MainWindow.ShowCustomDialog(Resource.S_ReadModule_AbortReadingQuestion_1,
                        Resource.S_ReadModule_AbortReadingQuestion_2, 300, new string[] {Resource.S_NotifyForm_ButtonOK_Text,
                        Resource.S_Cancel
                    }) != 1)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            _drawingTimer.Stop();

            // Waits cBarScale ms (100) for a paint that may still be running once the timer stops.
            Thread.Sleep(cBarScale); //Because of Threadsafety in graphics reasons, stop running calculations.
            if (_isRunningScript)
                stopScript();
            else if (_isRunningSession)
                stopSession();

            Settings.Default.ReadModuleSingleMeasurementDuration = _numericUpDownDuration.Value;
            Settings.Default.ReadModuleSingleMeasurementCountdown = _numericUpDownCountDown.Value;
            Settings.Default.RMBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Settings.Default.RMStartPosition = StartPosition;
            Settings.Default.RMLocation = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
            Settings.Default.Save();

            if (e.CloseReason == CloseReason.UserClosing)
            {
                hideDelegate d = new hideDelegate(controlHideFunc);
                this.Invoke(d, new object[] { this });
                Hide();
                // A user close only hides the form, so it can be shown again with its state kept.
                e.Cancel = true;
            }
        }

        private void _comboBoxGraphMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Time01 is not available without a valid service subscription licence, and picking it
            // falls back to None.
            if (IsItemDisabled(_comboBoxGraphMode.SelectedIndex))
                _comboBoxGraphMode.SelectedItem = GraphDisplayMode.None;

            // When nothing is selected, the display mode saved last time is used.
            _displayMode = (GraphDisplayMode)(_comboBoxGraphMode.SelectedItem ?? Settings.Default.RMDisplay);

            Settings.Default.RMDisplay = (int)_displayMode;
            Settings.Default.Save();

            _panelDraw.Visible = true;
            _timeChart.Visible = false;

            // Switching modes rebuilds the image by replaying every stored sample in order. The
            // density map needs this because each spot builds on the earlier ones.
            if (_currentSession != null && _displayMode == GraphDisplayMode.Density)
            {
                Cursor = Cursors.WaitCursor;
                var tempCol = new List<PointF>(_currentSession.Values.Count);
                _fgImage.Dispose();
                _fgImage = new Bitmap(800, 800);
                _colorIndexMap = StatScreen_DensityGraph.createEmptyColorIndexMap(_fgImage.Size);

                foreach (PointF point in _currentSession.Values)
                {
                    tempCol.Add(point);
                    drawGraphDensity(tempCol.ToArray());
                }

                Cursor = Cursors.Default;
            }

            if (_currentSession != null && _displayMode == GraphDisplayMode.Line)
            {
                Cursor = Cursors.WaitCursor;
                var tempCol = new List<PointF>(_currentSession.Values.Count);
                Graphics.FromImage(_fgImage).Clear(Color.Transparent);

                foreach (PointF point in _currentSession.Values)
                {
                    tempCol.Add(point);
                    drawGraphLine(tempCol.ToArray());
                }

                Cursor = Cursors.Default;
            }

            if (_currentSession != null && _displayMode == GraphDisplayMode.Time01)
            {
                Cursor = Cursors.WaitCursor;
                _panelDraw.Visible = false;

                _timeChart.Visible = true;

                if (_currentSession != null)
                {
                    resetTimeGraph();
                    var tempCol = new List<PointF>(_currentSession.Values.Count);
                    foreach (PointF point in _currentSession.Values)
                    {
                        drawTimeGraph(point);
                    }
                }
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Used to NOT DRAW ENTRIES in ComboBox. Without customdrawing, the selected one will not be highlighted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _comboBoxGraphMode_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox senderComboBox = (ComboBox)sender;

            if (e.Index == -1)
                return;

            var value = (GraphDisplayMode)senderComboBox.Items[e.Index];
            var translatedValue = Program.Resource.GetString($"S_ReadModule_DisplayMode_{value.ToString()}", Program.Culture) ?? value.ToString();

            if (IsItemDisabled(e.Index))
            {
                e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                e.Graphics.DrawString(translatedValue, senderComboBox.Font, SystemBrushes.GrayText, e.Bounds);
                return;
            }

            e.DrawBackground();

            var brush = (e.State & DrawItemState.Selected) > 0 ? SystemBrushes.HighlightText : SystemBrushes.ControlText;
            e.Graphics.DrawString(translatedValue, senderComboBox.Font, brush, e.Bounds);
            e.DrawFocusRectangle();
        }

        private bool IsItemDisabled(int index)
        {
            if (index == -1)
                return false;

            return !Program.License.IsServiceSubscriptionLicenseValid && (GraphDisplayMode)_comboBoxGraphMode.Items[index] == GraphDisplayMode.Time01;
        }

        #endregion

        #region GUI actions

        public void keyDown(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Sets the _bgMode to clicked state.
        /// </summary>
        private void _rbOptBG_CheckedChanged(object sender, EventArgs e)
        {
            if (_rbOptBGNone.Checked)
                _bgMode = BGMode.None;
            else if (_rbOptBGCross.Checked)
                _bgMode = BGMode.Cross;
            else if (_rbOptBGCrossHair.Checked)
                _bgMode = BGMode.CrossHair;
            else
                throw new Exception("Kein Hintergrund gewählt!");
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
        }

        private void ReadModule_Resize(object sender, EventArgs e)
        {
            //Needed for maximizing and center window on secondary screen
            if (this.WindowState == FormWindowState.Maximized)
            {
                if (_windowMaximized == false)
                {
                    Bounds = new Rectangle(0, 0, this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height - 42); //-42 Because it's automatically added by full resize();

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

            if (_panelDraw.DisplayRectangle.Width > 0 && _panelDraw.DisplayRectangle.Height > 0)
            {
                if (_panelDraw.DisplayRectangle.Width > _panelDraw.DisplayRectangle.Height)
                    _bgImage = new Bitmap(_panelDraw.DisplayRectangle.Height, _panelDraw.DisplayRectangle.Height);
                else
                    _bgImage = new Bitmap(_panelDraw.DisplayRectangle.Width, _panelDraw.DisplayRectangle.Width);
            }

            if (splitContainer1.Panel2.Width <= 0) return; // Mono lays out the split container's panels after the first Resize: keep the anchored widths
            _tabControlBasic.Height = splitContainer1.Panel2.Height - _tabControlBasic.Location.Y - 16;
            _tabControlBasic.Width = splitContainer1.Panel2.Width - _tabControlBasic.Location.X - 16;
            _pbTimeLeft.Width = splitContainer1.Panel2.Width - _pbTimeLeft.Location.X - 16;
            _btnStart.Width = splitContainer1.Panel2.Width - _btnStart.Location.X - 16;
            _cbClients.Width = splitContainer1.Panel2.Width - _cbClients.Location.X - 16;
        }

        private void ReadModule_ResizeBegin(object sender, EventArgs e)
        {
            _savedBoundsRectangle = Bounds;
        }

        public void QuickButtonPressed()
        {
            if (!this.Visible)
                this.Show();
            this.BringToFront();

            if (_isRunningSession || _isRunningScript)
            {
                NotifyForm.Show(Resource.S_ReadModule_ErrorSessionRunning);
                return;
            }
            _btnStartScript_Click(this, new EventArgs());
        }

        #endregion GUI actions

        #region multichoice-functions

        private void _clbType_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = Program.Resource.GetString("S_TypeModifier_" + ((TypeModifier)e.ListItem).ToString(), Program.Culture);
        }

        private void _clbType_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Each TypeModifier value is used as its own bit in the mask.
            if (e.NewValue == CheckState.Checked) _typeMask |= (int)((TypeModifier)_clbType.Items[e.Index]);
            else _typeMask &= ~(int)((TypeModifier)_clbType.Items[e.Index]);
        }

        public static string getTypeString(int typeMask)
        {
            string typeString = "";
            foreach (TypeModifier curType in Enum.GetValues(typeof(TypeModifier)))
                if ((typeMask & (int)curType) > 0)
                    typeString += Program.Resource.GetString("S_TypeModifier_" + curType.ToString(), Program.Culture) + ", ";

            if (typeString.Length > 0)
                typeString = typeString.Remove(typeString.LastIndexOf(','));
            else
                typeString = Program.Resource.GetString("S_ReadModule_DefaultType", Program.Culture);

            return typeString;
        }

        public static int getTypeMask(string typeString)
        {
            int typeMask = 0;
            // Matching is by case-insensitive substring of the translated names, so it follows the
            // current culture.
            foreach (TypeModifier curType in Enum.GetValues(typeof(TypeModifier)))
                if (typeString.ToLower().Contains(Program.Resource.GetString("S_TypeModifier_" + curType.ToString(), Program.Culture).ToLower()))
                    typeMask |= (int)curType;
            return typeMask;
        }

        #endregion multichoice-functions

        /// <summary>
        /// Returns the current session or null if a session or script is running.
        /// </summary>
        /// <returns></returns>
        public ReadingSession getCurrentSession()
        {
            // While a reading runs, the session is still being changed, so callers get null.
            if (_isRunningScript == false && _isRunningSession == false)
                return _currentSession;
            return null;
        }

        /// <summary>
        /// Returns the current script or null if a session or script is running.
        /// </summary>
        /// <returns></returns>
        public ReadingScript getCurrentScript()
        {
            if (_isRunningScript == false && _isRunningSession == false)
                return _currentScript;
            return null;
        }

        /// <summary>
        /// The method is called whenever a different tab is clicked on the SessionScreen.
        /// It checks which tab was selected and sets the _sessionType flag accordingly.
        /// </summary>
        private void _tabControlBasic_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage == _tpScript)
            {
                _sessionType = SessionType.Script;
                _btnStart.Enabled = true;
            }
            else if (e.TabPage == _tpSingle)
            {
                _sessionType = SessionType.Single;
                _btnStart.Enabled = true;
            }
            else if (e.TabPage == _tpViewOptions)
            {
                _sessionType = SessionType.None;
                _btnStart.Enabled = false;
            }
        }

        private enum BGMode
        {
            None = 0,
            Cross = 1,
            CrossHair = 2,
        }

        public enum GraphDisplayMode
        {
            /// <summary>
            /// None is -1 so it matches no drawing branch in addData.
            /// </summary>
            None = -1,
            Line = 0,
            Density = 1,
            Time01 = 3,
        }
    }
}
