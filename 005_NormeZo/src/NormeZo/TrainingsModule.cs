/*
 * Hosts the window where a balance-board training game is chosen, started, drawn and stopped, and
 * where the recorded positions are stored as a session for the active client. A System.Timers
 * timer ticks on a pool thread and hands each tick to the UI thread, which invalidates the draw
 * panel. The Paint handler then advances the current game by the time since the last frame and
 * draws it. When no game is shown in the panel, it draws a target instead, with a red circle that
 * follows the board. Board samples arrive through BalanceBoard_NewData, which moves that circle
 * and appends points to _data while a game runs. _buttonStart_Click and stopGame switch the shared
 * flags _isGameRunning, _doShowGameInDrawPanel and _isStopping, resize the window and drive the
 * input-data recording, while stopGame or gameEnded pass the data to saveGame.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using NormeZo.Games;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace NormeZo
{
    /// <summary>
    /// Form for the training games; a user close only hides it, so the instance, its game list and
    /// its timer live on between showings.
    /// </summary>
    public class TrainingsModule : Form
    {
        #region definition of the properties

        #region properties for the viewing of a ball board game

        /// <summary>
        /// the time, with which the redrawing occur
        /// </summary>
        public static int UpdateIntervall = 50;

        /// <summary>
        /// Property <code>totolRunningTime</code> is necessary for checking the demo time.
        /// </summary>
        private TimeSpan _totalRunningTime;

        /// <summary>
        /// List of all by the TrainingsModule managable BBGames
        /// </summary>
        private List<BBGame> _games;

        /// <summary>
        /// actual choosen game
        /// </summary>
        private BBGame _currentGame;

        /// <summary>
        /// is a game currently running
        /// </summary>
        private bool _isGameRunning;

        /// <summary>
        /// Do we need to show the running game in the draw panel
        /// </summary>
        private bool _doShowGameInDrawPanel;

        /// <summary>
        /// local timestep counter for state updates
        /// </summary>
        private int timeStep;

        /// <summary>
        /// This will contain the recorded positions of the running game.
        /// </summary>
        private List<PointF> _data;

        /// <summary>
        /// indicate if window is maximized
        /// </summary>
        private bool _windowMaximized;

        /// <summary>
        /// save bounds
        /// </summary>
        private Rectangle _savedBoundsRectangle;

        /// <summary>
        /// _timeToUpdate measures the gap between timer ticks and _timeToDraw the gap between
        /// paints. Each is read and then reset and restarted, so its Elapsed is always the time
        /// since the previous tick or frame.
        /// </summary>
        private Stopwatch _timeToUpdate;
        private Stopwatch _timeToDraw;

        /// <summary>
        /// Runs only between a successful start and the end of a game. saveGame reads its
        /// milliseconds for the played time, so callers reset it only after saving.
        /// </summary>
        private Stopwatch _gameRunningTime;
        
        /// <summary>
        /// Speichert die Boundary vor dem maximieren.
        /// </summary>
        private Rectangle _oldBounds;

        /// <summary>
        /// Width of the main window's quick-button group box before a game start shrinks it to its
        /// minimum; stopGame puts this width back.
        /// </summary>
        private int _oldQuickButtonGroupBoxSize;

        /// <summary>
        /// Speichert die Boundary des HW-Calibrationskreises
        /// </summary>
        private RectangleF _calibCircleBounds;
        #endregion

        /// <summary>
        /// timer for the redrawing
        /// </summary>
        private System.Timers.Timer _timerUpdate;


        /// <summary>
        /// the cal parameters
        /// </summary>
        public Dictionary<string, float> ComparisonParameters;


        /// <summary>
        /// is a frame currently being drawn
        /// </summary>
        private bool _currentlyDrawing = false;
        /// <summary>
        /// Volatile because stopGame checks InvokeRequired and can be entered off the UI thread.
        /// While set, any further stopGame call returns at once. It is cleared at the end of
        /// stopGame and at each start.
        /// </summary>
        private volatile bool _isStopping = false;

        /// <summary>
        /// default demo time
        /// </summary>
        private TimeSpan DemoTime = TimeSpan.FromSeconds(20);
        
        #endregion


        #region properties of the form

        /// <summary>
        /// Designer container, disposed in Dispose together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Panel1 holds the draw panel. Panel2 is the fixed panel and holds the start/stop group
        /// and the tab control, whose second page shows the current game's advanced options
        /// control.
        /// </summary>
        private SplitContainer splitContainer1;
        private Panel _panelDraw;
        private TabControl TrainingsModuleTabControl;
        private TabPage BasicTab;
        private GroupBox _groupBoxOptions;
        private TextBox _textBoxDescription;
        private ComboBox _comboBoxGame;
        private TabPage AdvancedTab;
        private GroupBox _groupBoxStartStop;
        private Label label1;
        private Button _buttonStop;
        private Button _buttonStart;



        #endregion

        #region Standard-Konstruktor/Destruktor

        /// <summary>
        /// Konstruktor der Klasse TrainingsModule
        /// </summary>
        public TrainingsModule()
        {
            // create timer for update events
            TrainingsModule.UpdateIntervall = 1000 / Properties.Settings.Default.TM_UpdateRate_FPS;

            // Creates every control used below, so it must run before the buttons, tabs and panel
            // are touched.
            InitializeComponent();

            // No game runs yet, so only Start is usable; ConnectWithOtherModules and the combo
            // handler later refine Start's state.
            _buttonStart.Enabled = true;
            _buttonStop.Enabled = false;

            // The timer starts at once, so the panel is repainted on every tick even when no game
            // runs. The interval is 1000 divided by the configured frame rate, for example 50 ms
            // at 20 fps.
            _timerUpdate = new System.Timers.Timer();
            _timerUpdate.Interval = UpdateIntervall;
            _timerUpdate.Elapsed += _timerUpdate_Tick;
            _timerUpdate.Start();

            // set text
            BasicTab.Text = Program.Resource.GetString("S_TrainingsModule_BasicTab_Text", Program.Culture);
            // Captions come from the program's resource set for the current culture, overriding
            // the designer texts.
            _groupBoxOptions.Text = Program.Resource.GetString("S_TrainingsModule_groupBoxOptions_Text", Program.Culture);
            _buttonStop.Text = Program.Resource.GetString("S_TrainingsModule_buttonStop_Text", Program.Culture);
            _buttonStart.Text = Program.Resource.GetString("S_TrainingsModule_buttonStart_Text", Program.Culture);
            AdvancedTab.Text = Program.Resource.GetString("S_TrainingsModule_AdvancedTab_Text", Program.Culture);
            Text = Program.Resource.GetString("S_TrainingsModule_Text", Program.Culture);

            // adjust the bounds
            Bounds = Properties.Settings.Default.TMBounds;
            // A manual start position makes the form use the saved location instead of one chosen
            // by Windows.
            StartPosition = FormStartPosition.Manual;
            Location = Properties.Settings.Default.TMLocation;


            // remember the actual bounds for saving at begin.
            _savedBoundsRectangle = Properties.Settings.Default.TMBounds;


            // reduce flickering
            typeof(Panel).GetProperty("DoubleBuffered",
                BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_panelDraw, true, null);
            // DoubleBuffered and ResizeRedraw are protected on Panel, so both are set through
            // reflection. Double buffering avoids flicker from the repaint on each tick, and
            // ResizeRedraw repaints the whole panel when it is resized.
            typeof(Panel).GetProperty("ResizeRedraw",
                BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_panelDraw, true, null);

            // Both stopwatches start here, so the first tick and the first paint measure their
            // time frame from construction.
            _timeToUpdate = new Stopwatch();
            _timeToUpdate.Start();
            _timeToDraw = new Stopwatch();
            _timeToDraw.Start();

            // Not started here; it runs only once a game has actually been started.
            _gameRunningTime = new Stopwatch();

            // Keeps the red circle tiny until the first board sample sets its real bounds.
            _calibCircleBounds = new RectangleF(1, 1, 1, 1);

            _totalRunningTime = new TimeSpan();

            // use StandardFont for all controls
            Font = Program.StandardFont;
            // Only direct children get the font here; nested controls take it over through the
            // WinForms ambient Font unless they set their own.
            foreach (var control in Controls)
            {
                ((Control)control).Font = Program.StandardFont;
            }


            // fill the parameters in the list ComparisonParameters
            try
            {
                // The resource text holds one key=value pair per line, with the value parsed as an
                // invariant-culture float; for example, a line "key=1.5" gives
                // ComparisonParameters["key"] = 1.5f.
                string[] parameterList = Properties.Resources.ComparisonParameterList.Split(new[] {Environment.NewLine}, StringSplitOptions.None);
                ComparisonParameters = new Dictionary<string, float>();
                foreach (var p in parameterList)
                {
                    var parameter = p.Split('=');
                    // Lines that do not split into exactly two parts are skipped, such as blank
                    // lines or lines with a second '='.
                    if (parameter.Length != 2) continue;

                    try
                    {
                        // A value that fails to parse, or a key that repeats (Dictionary.Add
                        // throws), drops only that line; the pairs already added stay.
                        float res = Single.Parse(parameter[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        ComparisonParameters.Add(parameter[0], res);
                    }
                    catch
                    {
                        
                    }
                }
            }
            catch
            {
                // If reading or splitting the resource throws, the dictionary is replaced by an
                // empty one, so ComparisonParameters is never null after construction.
                ComparisonParameters = new Dictionary<string, float>();
            }
        }

        #endregion


        /// <summary>
        /// Saves every game's options, ends a running game and stores the window layout. A close by
        /// the user is turned into a hide, so the form and its timer stay alive for the next Show.
        /// </summary>
        private void TrainingsModule_FormClosing(object sender, FormClosingEventArgs e)
        {
            Trace.WriteLine($@"{DateTime.Now}: TrainingsModule.TrainingsModule_FormClosing 000");
            
            // stop timer
            if (_timerUpdate != null)
            {
                // The timer is stopped and unhooked, and then the UI thread waits two intervals,
                // for example 100 ms at a 50 ms interval, before going on.
                _timerUpdate.Stop();
                _timerUpdate.Elapsed -= _timerUpdate_Tick;
                Thread.Sleep((int)(_timerUpdate.Interval * 2));
            }
            
            // save all game options
            foreach (BBGame game in _games ?? new List<BBGame>())
            {
                // Each game's options control is placed on the Advanced tab in turn and its
                // options are serialised under the game's ShortName. Afterwards the tab holds the
                // last game's control, until OnVisibleChanged puts the current one back.
                TrainingsModuleTabControl.TabPages[1].Controls.Clear();
                TrainingsModuleTabControl.TabPages[1].Controls.Add(game.AdvancedOptions);
                TrainingsModuleTabControl.TabPages[1].AutoScrollMinSize = game.AdvancedOptions.Size;
                XElement option = ((GameMetaAdvancedOptions)game.AdvancedOptions).saveOptions(game.ShortName);
            
                // Without an active client the serialised options are not kept anywhere.
                if (Program.MainWnd.ActiveClient != null)
                {
                    Program.MainWnd.ActiveClient.saveGameOptions(option);
                }
            }
            
            // For a user close the closing is cancelled and the form hidden, and the timer
            // detached above is hooked up and started again. For other close reasons, such as
            // application exit, the form closes with the timer stopped.
            if (e.CloseReason == CloseReason.UserClosing )
            {
                Hide();
                e.Cancel = true;
                // Only hidden: the update timer runs on for the next showing.
                if (_timerUpdate != null)
                {
                    _timerUpdate.Elapsed += _timerUpdate_Tick;
                    _timerUpdate.Start();
                }
            }
            
            // stopGame returns at once when no game is running or nothing is selected, so this
            // call only ends and saves a game that is actually running.
            stopGame(this, new EventArgs());

            // Wenn Tcp/IP Device schliße Verbindung zum Server
            if (_currentGame is TcpIpGame)
            {
                ((TcpIpGame) _currentGame).finalize();
            }
            
            // While maximized or minimized, RestoreBounds is stored, so the saved layout is the
            // normal-state size and position.
            Properties.Settings.Default.TMBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Properties.Settings.Default.TMStartPosition = StartPosition;
            Properties.Settings.Default.TMLocation = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
            Properties.Settings.Default.TMSplitterDistance = splitContainer1.SplitterDistance;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Aktualisiert die Kalibrierungs-Kreis Position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void updateCalibCirclePosition(object sender, MbpDevice.NewDataEventArgs args)
        {
            if (Program.MainWnd.BalanceBoard == null) return;

            // normalizePoint maps the filtered sample using the current sensitivity and the
            // board's bounds and calibration. The code below multiplies the result by the side of
            // the centred square, so it treats X and Y as fractions of that side.
            PointF position = Program.MainWnd.BalanceBoard.normalizePoint(
                args.FilteredData,
                getSensitivity(),
                Program.MainWnd.BalanceBoard.HardwareBounds,
                Program.MainWnd.BalanceBoard.SysCal);

            int swid;
            // The circle is placed inside the largest centred square of the panel, the same square
            // Paint uses for the target. On an 800x600 panel that square is 600 px, shifted
            // (800-600)/2 = 100 px in X. The diameter is a fixed fraction of the side, and tall
            // panels use a different fraction.
            if (_panelDraw.Width >= _panelDraw.Height)
            {
                swid = (int)(0.0807899461400359 * _panelDraw.Height);
                // The top-left corner is the mapped point minus half the diameter, so the circle
                // is centred on the point; the integer casts snap it to whole pixels.
                _calibCircleBounds =
                    new RectangleF(
                        (int)(position.X * _panelDraw.Height + (_panelDraw.Width - _panelDraw.Height) / 2 - swid / 2),
                        (int)(position.Y * _panelDraw.Height - swid / 2),
                        swid, swid);
            }
            else
            {
                swid = (int)(0.06401137980085349 * _panelDraw.Width);
                _calibCircleBounds = 
                    new RectangleF(
                        (int)(position.X * _panelDraw.Width - swid / 2),
                        (int)(position.Y * _panelDraw.Width + (_panelDraw.Height - _panelDraw.Width) / 2 - swid / 2),
                        swid, swid);
            }
        }

        /// <summary>
        /// do the draw actions of panel draw
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _drawPanel_Paint(object sender, PaintEventArgs e)
        {
            // While set, the timer tick skips its Invalidate, so no new repaint is requested
            // during this one.
            _currentlyDrawing = true;

            // Time since the previous frame, passed to the game so that movement follows real
            // time; it grows when painting falls behind the tick.
            TimeSpan timeFrame = _timeToDraw.Elapsed;
            _timeToDraw.Reset();
            _timeToDraw.Start();

            e.Graphics.Clear(_panelDraw.BackColor);
            
            // update positions of actors and state
            if (_isGameRunning && _currentGame != null)
            {
                // The game advances whenever it runs, including games that are not drawn in this
                // panel.
                _currentGame.update(_panelDraw.DisplayRectangle.Size, timeFrame);
            }

            // The flag is false for SaveTheSweets, fullscreen ZukorInteractive and TCP/IP games,
            // and while no game runs; in those cases the calibration target is drawn instead of
            // the game.
            if (_doShowGameInDrawPanel)
            {
                // draw the game
                _currentGame.draw(e.Graphics, _panelDraw.DisplayRectangle.Size, timeFrame);
            }
            else
            {
                // outerRect is the largest centred square; on 800x600 it is (100, 0, 600, 600),
                // and on 600x800 it is (0, 100, 600, 600).
                Rectangle outerRect;
                // Darstellung des Zentrums
                if (_panelDraw.DisplayRectangle.Width > _panelDraw.DisplayRectangle.Height)
                {
                    outerRect = new Rectangle((int) ((_panelDraw.Width - _panelDraw.Height)/2.0),
                        0,
                        _panelDraw.DisplayRectangle.Height,
                        _panelDraw.DisplayRectangle.Height);
                }
                else
                {
                    outerRect = new Rectangle(0,
                        (int) ((_panelDraw.Height - _panelDraw.Width)/2.0),
                        _panelDraw.DisplayRectangle.Width,
                        _panelDraw.DisplayRectangle.Width);
                }
                Pen drawPen = Pens.Black;
                // Vertical and horizontal lines through the square's centre form the crosshair.
                e.Graphics.DrawLine(drawPen, 
                    outerRect.Left + outerRect.Width/2.0f, outerRect.Top,
                    outerRect.Left + outerRect.Width/2.0f, outerRect.Bottom);
                e.Graphics.DrawLine(drawPen, 
                    outerRect.Left, outerRect.Top + outerRect.Height/2.0f,
                    outerRect.Right, outerRect.Top + outerRect.Height/2.0f);

                int width = outerRect.Width;
                int height = outerRect.Height;
                // The outer ring lies 10 px inside the square, and each further ring moves in by a
                // sixth of the side on every edge. With a 600 px square the three diameters are
                // 580, 380 and 180.
                outerRect.Inflate(-10, -10);
                e.Graphics.DrawEllipse(drawPen, outerRect);

                outerRect.Inflate(-width/6, -height/6);
                e.Graphics.DrawEllipse(drawPen, outerRect);

                outerRect.Inflate(-width/6, -height/6);
                e.Graphics.DrawEllipse(drawPen, outerRect );

                // Darstellung des Kalibrierungskreises
                e.Graphics.FillEllipse(Brushes.Red, _calibCircleBounds);
                // The outline is a tenth of the circle's diameter wide, so it scales with the
                // circle.
                e.Graphics.DrawEllipse(new Pen(Brushes.Black, _calibCircleBounds.Width/10.0f), _calibCircleBounds);
                // Darstellung des Rest
                string infoStr = Program.Resource.GetString("S_TrainingsModule_GamePanelInfo1", Program.Culture);
                infoStr +=   Environment.NewLine;
                infoStr   += Program.Resource.GetString("S_TrainingsModule_GamePanelInfo2", Program.Culture);

                // The text height is 1/35 of the panel width in pixels, using integer division, so
                // 700 px gives 20. Panels narrower than 35 px would give 0, so the size is raised
                // to 1, because a Font of size 0 throws.
                float size = _panelDraw.DisplayRectangle.Size.Width / 35;
                if (size <= 0) size = 1;
                using (Font f = new Font("Tahoma", size, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    e.Graphics.DrawString(infoStr, f, Brushes.Blue, Point.Empty);
                }
                using (Font f = new Font("Tahoma", size, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    // With GraphicsUnit.Pixel, f.Size is in pixels, so this line starts two text
                    // heights above the bottom of the clip area.
                    e.Graphics.DrawString(Program.Resource.GetString("S_TrainingsModule_GamePanelInfo3", Program.Culture),
                        f, Brushes.Blue, new Point(0, (int) (e.Graphics.ClipBounds.Bottom - f.Size*2)));
                }
            }
            _currentlyDrawing = false;
        }

        /// <summary>
        /// handling the other modules and register events
        /// </summary>
        internal void ConnectWithOtherModules()
        {
            // Start is enabled only when the input data module reports it is ready; later changes
            // arrive through the event registered below.
            _buttonStart.Enabled = Program.MainWnd.InputDataModule.isReadyForMeasurement();

            // register event to inputDataModuleView
            Program.MainWnd.InputDataModule.InputDataModuleViewEvent += handleInputDataModuleViewEvent;
        }

        /// <summary>
        /// May be raised off the UI thread, so the button is updated through Invoke when needed.
        /// Only ReadyForMeasurement is handled; other event types are ignored.
        /// </summary>
        private void handleInputDataModuleViewEvent(object sender, InputDataModuleView.InputDataModuleViewEventArgs args)
        {
            InputDataModuleView.InputDataModuleViewEventType type = args.EventType;

            switch (type)
            {
                case InputDataModuleView.InputDataModuleViewEventType.ReadyForMeasurement:
                    if (_buttonStart.InvokeRequired)
                    {
                        _buttonStart.Invoke((MethodInvoker)delegate { _buttonStart.Enabled = Program.MainWnd.InputDataModule.isReadyForMeasurement(); });
                        return;
                    }
                    _buttonStart.Enabled = Program.MainWnd.InputDataModule.isReadyForMeasurement();
                    break;
            }
        }

        /// <summary>
        /// Restores the splitter, hooks the board, client and sensitivity events, fills the game
        /// combo and selects the first game.
        /// </summary>
        private void TrainingsModule_Load(object sender, EventArgs e)
        {
            Trace.WriteLine($"{DateTime.Now}: BEGIN TrainingsModule.TrainingsModule_Load()");

            // A stored distance of 0 means none was saved, and the right panel then gets 400 px;
            // for example, a 1200 px container gives 800. The result is clamped at 0 for narrower
            // containers.
            splitContainer1.SplitterDistance = (Properties.Settings.Default.TMSplitterDistance != 0) ? Properties.Settings.Default.TMSplitterDistance : Math.Max(0, splitContainer1.Width - 400);
            // The tab control follows the right panel's new size, as in TrainingsModule_Resize.
            TrainingsModuleTabControl.Height = splitContainer1.Panel2.Height - TrainingsModuleTabControl.Location.Y - 16;
            // The tab control keeps a 16 px margin to the right and bottom of Panel2.
            TrainingsModuleTabControl.Width = splitContainer1.Panel2.Width - TrainingsModuleTabControl.Location.X - 16;

            // register events 
            Program.MainWnd.BalanceBoard.NewData += BalanceBoard_NewData;
            Program.MainWnd.ActiveClientChanged += ActiveClientChangedAction;
            Program.MainWnd.ReadModule.ChangedSensitivity += ReadModuleChangedSensitivityAction;

            // update game list
            createAndGetGameList();

            // The items are the game objects themselves, so SelectedItem can be cast straight back
            // to BBGame.
            _comboBoxGame.Items.AddRange(_games.ToArray());

            // set selected item to the first listed
            for (int i = (_games.Count - 1); i >= 0; i--)
            {
                // The loop runs from the last index to the first, so it ends with index 0, the
                // first listed game, selected. Each assignment also passes through the selection
                // handler, which loads that game.
                _comboBoxGame.SelectedIndex = i;
            }


            calcTextBoxFontSize();
            Trace.WriteLine($"{DateTime.Now}: END TrainingsModule.TrainingsModule_Load()");
        }

        /// <summary>
        /// Builds the list only on the first call; later calls return the same instances, so games
        /// and their option controls persist for the form's lifetime.
        /// </summary>
        public List<BBGame> createAndGetGameList()
        {
            if (_games == null)
            {
                _games = new List<BBGame>();

                // create all games
                _games.Add(new SectorsGame());
                // The order of these calls is the order shown in the combo box.
                _games.Add(new GoToGame());
                _games.Add(new CatchPositionsGame());
                _games.Add(new RaindropsGame());
                _games.Add(new PongGame());
                _games.Add(new EnemyBoxingGame());
                _games.Add(new CarRacingGame());
                _games.Add(new SkiGame());
                _games.Add(new PipeCleanerGame());
                _games.Add(new PipeCleanerXGame());
                _games.Add(new StreetPolicePlusGame());
                _games.Add(new StreetPoliceGame());
                // SaveTheSweets is listed twice, once with true and once with false.
                // _buttonStart_Click tells the two apart by their ShortName values "StS_Run" and
                // "StS_Puzzle".
                _games.Add(new SaveTheSweets(true));
                _games.Add(new SaveTheSweets(false));

                #region TCP/IP Test
                // An optional TCP/IP test game is read from data\tcpip\test.txt under the working
                // directory. If the file is missing or anything below throws, that game is left
                // out and the list goes on.
                try
                {
                  string[] game_configs = 
                      File.ReadAllLines(Program.MainWnd.WorkingDir + @"\data\tcpip\test.txt");

                    string Name = "";
                    string Description = "";
                    string ShortID = "";
                    string Path = "";

                    // Each line starting with a key keeps the text after the key and one separator
                    // character, so "Name=Demo" gives "Demo". A later line with the same key
                    // overwrites the earlier one. A bare key with nothing after it makes Substring
                    // throw, which drops the game.
                    foreach ( string line in game_configs)
                    {
                        string s = "Name";
                        if ( line.StartsWith(s))
                        {
                            Name = line.Substring(s.Length + 1);
                        }

                        s = "Description";
                        if (line.StartsWith(s))
                        {
                            Description = line.Substring(s.Length + 1);
                        }

                        s = "ShortID";
                        if (line.StartsWith(s))
                        {
                            ShortID = line.Substring(s.Length + 1);
                        }

                        s = "Path";
                        if (line.StartsWith(s))
                        {
                            Path = line.Substring(s.Length + 1);
                        }
                    }
                    
                    
                    // Keys that never appear leave their variable as initialised above.
                    _games.Add(new TcpIpGameTest(
                            Name, Description, ShortID, Path, typeof(TcpIpGameAdvancedOptions)));
                }
                catch (Exception e)
                {
                   // Füge das existierenden Spiel nicht hinzu
                }
                #endregion
                // Always add the interactive game module
                _games.Add(new ZukorInteractive(_panelDraw));
            }

            return _games;
        }

        /// <summary>
        /// Runs the font fitting on the UI thread, using Invoke when called from another thread.
        /// </summary>
        private void calcTextBoxFontSize()
        {
            if (_textBoxDescription.InvokeRequired)
            {
                _textBoxDescription.Invoke((MethodInvoker)delegate { calcTextBoxFontSizeI(); });
                return;
            }
            calcTextBoxFontSizeI();
        }

        /// <summary>
        /// The start font is 1/20 of the text box's shorter side, for example 10 for a 400x200 box.
        /// It is set only while the form's own Size is positive in both directions.
        /// </summary>
        private void calcTextBoxFontSizeI()
        {
            // ensure font has a reasonable size
            if (Size.Width/20.0f > 0)
            {
                if (Size.Height/20.0f > 0)
                {
                    _textBoxDescription.Font = new Font("Tahoma",
                        Math.Max(1,
                            _textBoxDescription.Width <= _textBoxDescription.Height
                                ? _textBoxDescription.Width/20.0f
                                : _textBoxDescription.Height/20.0f));
                }
            }
            // An empty description keeps the start size and skips the fitting loop.
            if (_textBoxDescription.Text.Length == 0) return;
            bool fine = false;
            // The font starts at 1/20 of the text box's shorter side and shrinks by 10% until the
            // whole text fits in 80% of the box. The final pass shrinks it once more, so the text
            // fits with one step of margin, and the size never drops below 1; at 1 it stops.
            while (!fine && _textBoxDescription.Font.Size > 1f)
            {
                // MeasureString reports in charFit how many characters fit into the 80 percent
                // layout box. A new Graphics and a new StringFormat are created on each pass.
                Graphics gfx = _textBoxDescription.CreateGraphics();
                int charFit;
                int lengthFit;
                StringFormat strfmt = new StringFormat();
                SizeF layoutsize= new SizeF(_textBoxDescription.Width * 0.8f, _textBoxDescription.Height * 0.8f);
                gfx.MeasureString(
                    _textBoxDescription.Text,
                    _textBoxDescription.Font,
                    layoutsize,
                    strfmt,
                    out charFit,
                    out lengthFit);
                // Starting from 10, a text that does not fit tries 9, then 8.1, and so on; once it
                // fits, the font shrinks one more step to 0.9 of the fitting size.
                if (_textBoxDescription.Text.Length > charFit)
                {
                    _textBoxDescription.Font = new Font("Tahoma",
                        Math.Max(1f, _textBoxDescription.Font.Size * 0.9f));
                }
                else
                {
                    _textBoxDescription.Font = new Font("Tahoma",
                        Math.Max(1f, _textBoxDescription.Font.Size * 0.9f));
                    fine = true;
                }
            }
        }

        #region Custom Event Handler Process ==========================================
        /// <summary>
        /// Moves the current game's options from the old client to the new one, so each client
        /// keeps its own settings for the selected game. The options of the other games are not
        /// touched here.
        /// </summary>
        private void ActiveClientChangedAction(object sender, ActiveClientChangedEventArgs e)
        {
            // _currentGame is set by the first combo selection during Load, and its options
            // control must be a GameMetaAdvancedOptions for the cast.
            BBGame basis_game = _currentGame;
            // save old client settings
            XElement data = ((GameMetaAdvancedOptions) basis_game.AdvancedOptions).saveOptions(basis_game.ShortName);
            if (e.OldProband != null) e.OldProband.saveGameOptions(data);

            // load last old data, and change sensitivity
            if (e.NewProband != null)
            {
                XElement temp = e.NewProband.getGameOptions(basis_game.ShortName);
                Trace.WriteLine(string.Format("{0}: Mark 1001 before load", DateTime.Now));
                // Loads with false as the second argument, as the selection handler does; a game
                // start passes true.
                basis_game.load(temp, false);
                // Games with individual sensitivity keep their own value; all others take the new
                // client's value.
                if (!basis_game.UseIndividualSensitivity)
                {
                    basis_game.Sensitivity = e.NewProband.Sensitivity;
                }
            }
        }

        /// <summary>
        /// Passes the new global sensitivity to every game that does not use its own.
        /// </summary>
        private void ReadModuleChangedSensitivityAction(object sender, ReadModule.ChangedSensitivityEventArgs e)
        {
            for (int i = 0; i < _games.Count; i++)
            {
                if (!_games[i].UseIndividualSensitivity)
                {
                    _games[i].Sensitivity = e.Sensitivity;
                }
            }
        }
        #endregion

        /// <summary>
        /// Perform little logic to determine the actual sensitivity
        /// 1st => if game has positive individual sensitivity, then use this one
        /// 2nd => if there is an active client use this one
        /// 3rd => use default
        /// </summary>
        /// <returns></returns>
        public float getSensitivity()
        {
            // The order decides the result: a game's own sensitivity wins even over an active
            // client. With no game selected and no client, the read module's value is returned.
            if (_currentGame != null && _currentGame.UseIndividualSensitivity)
                return _currentGame.Sensitivity;

            if (Program.MainWnd.ActiveClient != null)
                return Program.MainWnd.ActiveClient.Sensitivity;

            return Program.MainWnd.ReadModule.getSensitivity();
        }

        /// <summary>
        /// Checks the preconditions, locks the UI, maximizes the window, saves and reloads the
        /// game's options, prepares and starts the recording, and then starts the game and its
        /// timing. The early checks return before anything changes.
        /// </summary>
        private void _buttonStart_Click(object sender, EventArgs e)
        {
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStart_Click 000");
            // A game cannot start while the read module is recording.
            if (Program.MainWnd.ReadModule.isRunningReading)
            {
                NotifyForm.Show(Resource.S_TrainingsModule_ErrorCurrentlyRunningReading);
                return;
            }

            // The no-client warning can be switched off in the settings; Cancel aborts the start.
            if (Properties.Settings.Default.ShowNoClientWarning && Program.MainWnd.ActiveClient == null)
            {
                if (NotifyForm.showOKCancel(Resource.S_ReadModule_NoClientWarning,
                        Resource.S_NotifyForm_ButtonOK_Text,
                        Resource.S_NotifyForm_ButtonCancel_Text) ==
                    DialogResult.Cancel)
                    return; // User has pressed cancel
            }

            if (!Program.MainWnd.BalanceBoard.IsDevicePresent)
            {
                NotifyForm.Show(Program.Resource.GetString("S_TrainingsModule_NoDeviceNoGame", Program.Culture));
                return;
            }

            bool doReturn = false;
            // Off the UI thread, the result of the running and selection check comes back in
            // doReturn. On the UI thread, the method returns directly.
            if (_comboBoxGame.InvokeRequired)
            {
                _comboBoxGame.Invoke((MethodInvoker)delegate
                {
                    if (_isGameRunning || _comboBoxGame.SelectedIndex < 0)
                    {
                        doReturn = true;
                    }
                });
            }
            else
            {
                if (_isGameRunning || _comboBoxGame.SelectedIndex < 0)
                {
                    Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStart_Click 999 2");
                    return;
                }
            }
            if(doReturn)
            {
                Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStart_Click 999 3");
                return;
            }


            // A client weighing exactly 125 still passes; only more is rejected.
            if (Program.MainWnd.ActiveClient != null)
            {
                // weight up to 125 kg is valid
                if (Program.MainWnd.ActiveClient.Weight > 125)
                {
                    NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Weight);
                    return;
                }
            }

            // Both SaveTheSweets variants are matched by ShortName and launched before their
            // options are saved. For TCP/IP games, the OnStartNewGame handler is removed before it
            // is added, so repeated starts keep exactly one subscription.
            if (_currentGame.ShortName == "StS_Run" || _currentGame.ShortName == "StS_Puzzle")
                ((SaveTheSweets)_currentGame).launchGame();

            // register event for TCP/IP
            if (_currentGame is TcpIpGame)
            {
                ((TcpIpGame) _currentGame).OnStartNewGame -= startNewTcpIpGame;
                ((TcpIpGame) _currentGame).OnStartNewGame += startNewTcpIpGame;
            }


            // The options currently set on the Advanced tab are stored for the client before the
            // game loads them again below.
            XElement options = ((GameMetaAdvancedOptions)_currentGame.AdvancedOptions).saveOptions(_currentGame.ShortName);
            if (Program.MainWnd.ActiveClient != null)
            {
                Program.MainWnd.ActiveClient.saveGameOptions(options);
            }

            // The options control stays disabled while the game runs; stopGame and gameEnded
            // enable it again.
            if (_currentGame.AdvancedOptions.InvokeRequired)
            {
                _currentGame.AdvancedOptions.Invoke((MethodInvoker)delegate { _currentGame.AdvancedOptions.Enabled = false; });
            }
            else
            {
                _currentGame.AdvancedOptions.Enabled = false;
            }


            // stopGame restores these bounds and the quick-button width when the game ends.
            _oldBounds = Bounds;
            _oldQuickButtonGroupBoxSize = Program.MainWnd._groupBoxQuickButtons.Width;
            Program.MainWnd._groupBoxQuickButtons.Width = Program.MainWnd._groupBoxQuickButtons.MinimumSize.Width;
            // Clearing this makes the Resize handler, which the maximize below triggers, take its
            // first branch and turn the maximize into a normal window at (0,0).
            _windowMaximized = false;

            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate { WindowState = FormWindowState.Maximized; });
            }
            else
            {
                WindowState = FormWindowState.Maximized;
            }

            if (_buttonStart.InvokeRequired)
            {
                _buttonStart.Invoke((MethodInvoker)delegate { _buttonStart.Enabled = false; });
            }
            else
            {
                _buttonStart.Enabled = false;
            }
            if (_buttonStop.InvokeRequired)
            {
                _buttonStop.Invoke((MethodInvoker)delegate { _buttonStop.Enabled = true; });
            }
            else
            {
                _buttonStop.Enabled = true;
            }


            // OnStartMeasurement fires only while _isGameRunning is false, so it has to be called
            // before the flag is set on the next line.
            OnStartMeasurement(new EventArgs());
            _isGameRunning = true;
            // The game is drawn in the panel by default, except for SaveTheSweets, fullscreen
            // ZukorInteractive and TCP/IP games, which the checks below switch off.
            _doShowGameInDrawPanel = true;
            if (_currentGame is SaveTheSweets)
            {
                _doShowGameInDrawPanel = false;
            }

            if (_currentGame is ZukorInteractive)
            {
                if (((ZukorAdvancedOptions)_currentGame.AdvancedOptions).Fullscreen)
                {
                    _doShowGameInDrawPanel = false;
                }
            }

            if (_currentGame is TcpIpGame)
            {
                _doShowGameInDrawPanel = false;
            }

            if (_comboBoxGame.InvokeRequired)
            {
                _comboBoxGame.Invoke((MethodInvoker)delegate { _comboBoxGame.Enabled = false; });
            }
            else
            {
                _comboBoxGame.Enabled = false;
            }
            // With a client, the options are read back from the client's store, which was just
            // written above; without one, the options captured above are used directly.
            if (Program.MainWnd.ActiveClient != null)
            {
                Trace.WriteLine(string.Format("{0}: Mark 1002 before load", DateTime.Now));
                _currentGame.load(getCurrentSavedOptions(), true);
            }
            else
            {
                Trace.WriteLine(string.Format("{0}: Mark 1003 before load", DateTime.Now));
                _currentGame.load(options, true);
            }


            // set default demo time
            DemoTime = TimeSpan.FromSeconds(20);

            // prepare everything to start measurement
            try
            {
                // The returned storage is assigned back to the module, and saveGame later attaches
                // it to the session when the module is in use.
                Program.MainWnd.InputDataModule.InputDataStorage = Program.MainWnd.InputDataModule.prepareRecording(0);
                Thread.Sleep(250);// give device time to calibrate itself
                Program.MainWnd.InputDataModule.startRecording();
            }
            catch
            {
                // If preparing or starting the recording throws, the game is not started and the
                // stopwatch stays off; the flags and controls set above stay as they are.
                return; // that's no good
            }

            // start game
            _currentGame.start();

            // create space for the data
            _data = new List<PointF>();
            // Room for 15000 points is reserved up front, and BalanceBoard_NewData adds 10000 more
            // whenever fewer than 10 free slots remain.
            _data.Capacity += 15000;

            // timeStep counts the accepted samples from this start for updateAllTargets.
            timeStep = 0;

            // only if game is started start stopwatch
            _gameRunningTime.Start();

            // The demo limit counts from this start, and clearing _isStopping lets stopGame run.
            _totalRunningTime = new TimeSpan();
            _isStopping = false;
        }

        /// <summary>
        /// Raised by a TCP/IP game that asks for a new round; it goes through the full start path,
        /// including all checks.
        /// </summary>
        private void startNewTcpIpGame(object sender, EventArgs args)
        {
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule.startNewTcpIpGame 000");
            _buttonStart_Click(sender, args);
        }

        /// <summary>
        /// Ends a TCP/IP game through the normal stopGame path, with the same guards.
        /// </summary>
        private void stopTcpIpGame(object sender, EventArgs args)
        {
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule.stopNewTcpIpGame 000");
            stopGame(sender, args);
        }

        /// <summary>
        /// Returns the active client's stored options for the current game, or null when no client
        /// is active; load receives that null as it is.
        /// </summary>
        private XElement getCurrentSavedOptions()
        {
            if (Program.MainWnd.ActiveClient != null)
                return Program.MainWnd.ActiveClient.getGameOptions(_currentGame.ShortName);

            return null;
        }


        /// <summary>
        /// positions of all targets will be recalculated if new data is arrived,
        /// with the refresh rate of the balance board, since normalizePoint will be
        /// also recalculated.
        /// </summary>
        private void BalanceBoard_NewData(object sender, MbpDevice.NewDataEventArgs args)
        {
            // While the game is not drawn in the panel, each sample moves the calibration circle,
            // and this also happens when no game runs.
            if (!_doShowGameInDrawPanel)
                updateCalibCirclePosition(sender, args);

            if (_isGameRunning && _currentGame != null)
            {
                if (_data == null)
                    _data = new List<PointF>();
                // When fewer than 10 free slots remain, capacity grows by 10000; for example, at
                // Count 14995 of 15000 it becomes 25000.
                if (_data.Capacity < (_data.Count + 10))
                    _data.Capacity += 10000;

                // wenn hardware nicht die genaue position liefern soll manchmal 0 eingefügt werden
                if (args.Data.X == 0.0f || args.Data.Y == 0.0f)
                {
                    // A sample with either coordinate exactly 0 is treated as a device error. It
                    // is logged with the current point count and dropped, and the target update
                    // below is skipped for it.
                    Trace.WriteLine(string.Format("{0}: RECEIVED Error-Data TrainingsModule, Position: {1}",DateTime.Now,_data.Count));
                    return;
                }
                _data.Add(new PointF(args.Data.X, args.Data.Y));

                // Targets step once per accepted sample, and only when both program flags are set.
                if (Program.DoCalcGamePositions && Program.UseStableSampleRate)
                {
                    _currentGame.updateAllTargets(timeStep);
                    timeStep += 1;
                }
            }
        }

        /// <summary>
        /// Ends the running game: it restores controls and window layout, stops the game, the
        /// stopwatch and the recording, saves the session unless it is an unlicensed add-on
        /// session, and reselects the game so its options load again.
        /// </summary>
        public void stopGame(object sender, EventArgs e)
        {
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStop_Click 000");
            if (_isStopping)
            {
                Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStop_Click 999 4");
                return;
            }
            bool doReturn = false;
            // Off the UI thread, the check's result comes back through doReturn. On the UI thread,
            // the method returns directly.
            if (_comboBoxGame.InvokeRequired)
            {
                _comboBoxGame.Invoke((MethodInvoker)delegate
                {
                    if (!_isGameRunning || _comboBoxGame.SelectedIndex < 0)
                    {
                        doReturn = true;
                    }
                });
            }
            else
            {
                if (!_isGameRunning || _comboBoxGame.SelectedIndex < 0)
                {
                    doReturn = true;
                    Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStop_Click 999 2");
                    return;
                }
            }
            if (doReturn)
            {
                Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStop_Click 999 3");
                return;
            }

            // Set before anything else changes and cleared only at the very end, so a second call
            // in between returns at the top.
            _isStopping = true;
            // _isGameRunning must be false before OnStopMeasurement, which does nothing while it
            // is true; clearing it also stops Paint from advancing the game.
            _isGameRunning = false;

            OnStopMeasurement(new EventArgs());

            _doShowGameInDrawPanel = false;

            if (_comboBoxGame.InvokeRequired)
            {
                _comboBoxGame.Invoke((MethodInvoker)delegate { _comboBoxGame.Enabled = true; });
            }
            else
            {
                _comboBoxGame.Enabled = true;
            }
            if (_currentGame.AdvancedOptions.InvokeRequired)
            {
                _currentGame.AdvancedOptions.Invoke((MethodInvoker)delegate { _currentGame.AdvancedOptions.Enabled = true; });
            }
            else
            {
                _currentGame.AdvancedOptions.Enabled = true;
            }

            Program.MainWnd._groupBoxQuickButtons.Width = _oldQuickButtonGroupBoxSize;

            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate
                {
                    Bounds = _oldBounds;
                    WindowState = FormWindowState.Normal;
                });
            }
            else
            {
                Bounds = _oldBounds;
                WindowState = FormWindowState.Normal;
            }

            _currentGame.stop();
            // The elapsed time is read before the stopwatch stops. The stopwatch is reset only
            // after saveGame, which reads its milliseconds again.
            TimeSpan gameRunnuingTime = _gameRunningTime.Elapsed;
            _gameRunningTime.Stop();//Diese Zeit time Überschreitet das Spielende hinaus, da der Aufruf des Timer etwas verzögert ist ( Lag )
            Program.MainWnd.InputDataModule.stopRecording();

            // OpenForms[0] is the application's first opened form; it is brought to the front
            // before and after the optional demo notice.
            if (Application.OpenForms[0].InvokeRequired)
            {
                Application.OpenForms[0].Invoke((MethodInvoker)delegate { Application.OpenForms[0].BringToFront(); });
            }
            else
            {
                Application.OpenForms[0].BringToFront();
            }


            // The timer's demo check passes the string "Demo!" as sender, and only then is the
            // unlicensed notice shown.
            if ( (sender is string) && ((string)sender == "Demo!"))
            {
                NotifyForm.Show(Resource.S_MainWindow_ErrorUnlicensed);
            }
            if (Application.OpenForms[0].InvokeRequired)
            {
                Application.OpenForms[0].Invoke((MethodInvoker)delegate { Application.OpenForms[0].BringToFront(); });
            }
            else
            {
                Application.OpenForms[0].BringToFront();
            }

            // A session counts as an unlicensed add-on session only for an MBP_Addon1Game whose
            // licence is missing. SaveTheSweets needs the second add-on licence and every other
            // add-on game the first. So SaveTheSweets with only the first licence is not saved.
            bool IsAddon1_Session = false;
            if (_currentGame is MBP_Addon1Game)
            {
                IsAddon1_Session = true;
                if (!(_currentGame is SaveTheSweets) && Program.License.IsGameAddon1LicenseValid)
                    IsAddon1_Session = false;
                if (_currentGame is SaveTheSweets && Program.License.IsGameAddon2LicenseValid)
                    IsAddon1_Session = false;
            }

            // TCP/IP games are always saved, whatever the licence result.
            if (_currentGame is TcpIpGame || !IsAddon1_Session)
                saveGame(_currentGame, gameRunnuingTime);

            if (_buttonStart.InvokeRequired)
            {
                _buttonStart.Invoke((MethodInvoker)delegate { _buttonStart.Enabled = true; });
            }
            else
            {
                _buttonStart.Enabled = true;
            }

            if (_buttonStop.InvokeRequired)
            {
                _buttonStop.Invoke((MethodInvoker)delegate { _buttonStop.Enabled = false; });
            }
            else
            {
                _buttonStop.Enabled = false;
            }

            // Reselecting saves this game's options, unloads the game and loads it again, which
            // also puts its options control and description back.
            _comboBoxGame_SelectedIndexChanged(sender, e);

            _gameRunningTime.Reset();
            _isStopping = false;
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule._buttonStop_Click 999 9");
        }

        /// <summary>
        /// Builds a ReadingSession from the recorded points and a GameSession from the game's
        /// results, stores both through DBManager and exports them when configured. Without an
        /// active client nothing is saved.
        /// </summary>
        private void saveGame(BBGame savedGame, TimeSpan runningTime)
        {
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule.saveGame 000");
            if (Program.MainWnd.ActiveClient == null) return;

            // create writing session with basic parameters
            ReadingSession x = new ReadingSession();
            // The start time is rebuilt as now minus the run time, so 90 s of play gives a start
            // 90 s before the save.
            x.StartTime = DateTime.Now - runningTime;
            x.Duration = runningTime;
            x.Type = Program.Resource.GetString("S_TypeModifier_Game", Program.Culture);

            // add new values from actual session
            GameSession gameSession;

            // Remove empty nullpoints from the set of data
            for (int i = 0; i < _data.Count; i++)
            {
                // A point with X equal to 0, or with Y equal to 0 after the first index, is
                // replaced by the point before it. Because the loop runs forward, a run of zeros
                // is filled with the last good point; at index 0, a zero Y is kept.
                if (_data[i].X != 0 && (_data[i].Y != 0 || i <= 0)) continue;

                Trace.WriteLine($"{DateTime.Now}: Nullpoint in writingSession in TrainingsModule found");
                _data[i] = _data[i - 1];
            }

            // get inputData from storage in InputDataModule (only if inputData module is used)
            if (Program.MainWnd.InputDataModule.IsUsed)
            {
                // Correct recording duration
                Program.MainWnd.InputDataModule.setRecordingDurationInSeconds(x.Duration.TotalSeconds);
                // The module's storage is attached only when the input data module is in use,
                // after its duration has been set to the measured run time.
                x.InputDataStorage = Program.MainWnd.InputDataModule.InputDataStorage;

                // add current input data properties view
                x.InputDataViewProperties = Program.MainWnd.InputDataModule.getCurrentViewProperties();
            }

            // save done data
            x.RealValues = _data;
            // Sensitivity is looked up at save time in the same order as everywhere else: the
            // game's own value, then the client's, then the read module's.
            x.fillWithExternalValues();
            x.Sensitivity = getSensitivity();

            // SaveTheSweets is tested first, so it stores its level and score data instead of the
            // on-field and off-field times stored for other add-on games.
            if (savedGame is SaveTheSweets)
            {
                
                gameSession = new GameSession_Addon1();
                (gameSession as GameSession_Addon1).GameSpecificData = new XElement(savedGame.ShortName,
                    new XElement("Completedlevel", Candyland.SharedData.getcompletedLevelsString()),
                    new XElement("PlayedLevel", Candyland.SharedData.getplayedlevelsXML()),
                    new XElement("TotalScore",Candyland.SharedData.totalScore.ToString())).ToString();
            }
            else
            {
                if (savedGame is MBP_Addon1Game)
                {
                    gameSession = new GameSession_Addon1();
                    (gameSession as GameSession_Addon1).GameSpecificData = new XElement(savedGame.ShortName,
                        new XElement("OnFieldTime", (savedGame as MBP_Addon1Game).TimeOnField.MilliSeconds),
                        new XElement("OffFieldTime", (savedGame as MBP_Addon1Game).TimeOffField.MilliSeconds),
                        new XElement("TotalTime", (savedGame as MBP_Addon1Game).TotalTime.MilliSeconds)
                        ).ToString();
                }
                else
                {
                    gameSession = new GameSession();
                }
            }
            // game link
            gameSession.AssociatedSessionID = x.ID;

            // containing playedtime
            gameSession.PlayedTime = new GameTime(0, 0, 0);
            // Both PlayedTime and PlayedMilliseconds come from _gameRunningTime, which callers
            // reset only after this method returns.
            gameSession.PlayedTime.changeTime(_gameRunningTime.ElapsedMilliseconds);

            // moduleType
            gameSession.Type = string.Format("{0}{1}", "", _currentGame.Name);

            // gamePoints
            gameSession.Points = _currentGame.EndingScore;

            // client
            gameSession.ClientID = Program.MainWnd.ActiveClient.ID;

            // game options
            gameSession.Options = ((GameMetaAdvancedOptions) _currentGame.AdvancedOptions).saveOptions(_currentGame.ShortName).ToString();

            gameSession.AllActors = savedGame._allActors;
            // save played time in milliseconds
            gameSession.PlayedMilliseconds = _gameRunningTime.ElapsedMilliseconds;

            // save data; a session that could not be saved is reported, as in the reading module
            try
            {
                // saveGameSession takes the reading session by ref. An ArgumentException is shown
                // as a save error and skips the export; other exceptions are not caught here.
                DBManager.saveGameSession( ref x, gameSession);
            }
            catch (ArgumentException)
            {
                NotifyForm.Show(Resource.S_ReadModule_SaveSessionError);
                return;
            }

            // && binds tighter than ||, so the export runs when both program flags are set, or
            // when the export setting is on.
            if (Program.DoCalcGamePositions && Program.UseStableSampleRate ||
                Properties.Settings.Default.DoExportNewData)
            {
                MelvariaConnector.Exporter.exportGame(x, gameSession, true, false);
            }
        }

        /// <summary>
        /// Switches the current game. It saves the old game's options and unloads it, then loads
        /// the newly selected game with its stored options and shows its options control and
        /// description. stopGame, gameEnded and OnVisibleChanged also call it to reload the same
        /// game.
        /// </summary>
        private void _comboBoxGame_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool doReturn = false;
            object selectedItem = null;
            if (_comboBoxGame.InvokeRequired)
            {
                _comboBoxGame.Invoke((MethodInvoker)delegate
                {
                    // Both values are read in a single Invoke so they come from the same selection
                    // state.
                    doReturn = _comboBoxGame.SelectedIndex < 0;
                    selectedItem = _comboBoxGame.SelectedItem;
                });
            }
            else
            {
                doReturn = _comboBoxGame.SelectedIndex < 0;
                selectedItem = _comboBoxGame.SelectedItem;
            }
            if (doReturn) return;

            XElement options = null;
            // On the first selection there is no previous game, so nothing is finalized, saved or
            // unloaded.
            if (_currentGame != null)
            {
                if (_currentGame is TcpIpGame)
                {
                    if (selectedItem != null)
                    {
                        // A TCP/IP game is finalized when a non-TCP/IP game is picked, or a TCP/IP
                        // game with a different ShortName; reselecting the same game keeps it.
                        if (!(selectedItem is TcpIpGame) ||
                            ( selectedItem is TcpIpGame &&
                                    ((TcpIpGame) _currentGame).ShortName != ((TcpIpGame)selectedItem).ShortName))
                        {
                            ((TcpIpGame) _currentGame).finalize();
                        }
                    }
                }
                if (_currentGame.AdvancedOptions != null)
                {
                    options = ((GameMetaAdvancedOptions)_currentGame.AdvancedOptions).saveOptions(_currentGame.ShortName);
                    if (Program.MainWnd.ActiveClient != null)
                    {
                        Program.MainWnd.ActiveClient.saveGameOptions(options);
                    }
                }
                _currentGame.unload();
            }

            if (_comboBoxGame.InvokeRequired)
            {
                _comboBoxGame.Invoke((MethodInvoker)delegate { _currentGame = (BBGame)_comboBoxGame.SelectedItem; });
            }
            else
            {
                _currentGame = (BBGame) _comboBoxGame.SelectedItem;
            }
            
            if (Program.MainWnd.ActiveClient != null)
            {
                _currentGame.load(getCurrentSavedOptions(), false);
            }
            else
            {
                // Without a client, options carry over only when the XML element name equals the
                // new game's ShortName, that is, when the same game is reselected; otherwise load
                // gets null.
                _currentGame.load(options != null && options.Name == _currentGame.ShortName ? options : null, false);
            }

            if (_buttonStart.InvokeRequired)
            {
                _buttonStart.Invoke((MethodInvoker)delegate
                {
                    // A ZukorInteractive game can start only when it holds at least one game, and
                    // any other game enables Start. This replaces the readiness value set by
                    // ConnectWithOtherModules.
                    _buttonStart.Enabled = !(_currentGame is ZukorInteractive) || ((ZukorInteractive)_currentGame).ZukorGamesCount > 0;
                });
            }
            else
            {
                _buttonStart.Enabled = !(_currentGame is ZukorInteractive) || ((ZukorInteractive)_currentGame).ZukorGamesCount > 0;
            }

            if (!_currentGame.UseIndividualSensitivity)
            {
                if (Program.MainWnd.ActiveClient != null)
                {
                    _currentGame.Sensitivity = Program.MainWnd.ActiveClient.Sensitivity;
                }
                else
                {
                    // Without a client, a game that shares sensitivity is set to 24 here.
                    _currentGame.Sensitivity = 24;
                }
            }

            // The Advanced tab, at page index 1, holds only the current game's options control,
            // sized to its content.
            TrainingsModuleTabControl.TabPages[1].Controls.Clear();
            _currentGame.AdvancedOptions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _currentGame.AdvancedOptions.AutoSize = true;
            TrainingsModuleTabControl.TabPages[1].Controls.Add(_currentGame.AdvancedOptions);
            _textBoxDescription.Text = _currentGame.Description;
            calcTextBoxFontSize();
        }

        private void _buttonStop_Click(object sender, EventArgs e)
        {
            stopGame(sender, e);
        }

        /// <summary>
        /// I need the callback twice, because the ticks are called in a thread
        /// not in main thread, so the invoker must handle thread changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            // System.Timers raises the event on a pool thread, so the handler re-enters itself
            // through Invoke. If Invoke throws, for example once the form is disposed, the timer
            // is stopped, unhooked and dropped, so later ticks do nothing.
            if (InvokeRequired == true)
            {
                try
                {
                    Invoke(new System.Timers.ElapsedEventHandler(_timerUpdate_Tick), new object[] { sender, e });
                }
                catch
                {
                    if (_timerUpdate != null)
                    {
                        _timerUpdate.Stop();
                        _timerUpdate.Elapsed -= _timerUpdate_Tick;
                        _timerUpdate = null;
                    }
                }
            }
            else
                _timerUpdate_Tick();
        }

        /// <summary>
        /// Runs on the UI thread on every tick: it adds up the elapsed time, enforces the demo
        /// limit for unlicensed add-on games, and then repaints the panel.
        /// </summary>
        private void _timerUpdate_Tick()
        {
            TimeSpan timeFrame = _timeToUpdate.Elapsed;
            _timeToUpdate.Reset();
            _timeToUpdate.Start();

            _totalRunningTime += timeFrame;

            // Uses the same licence rule as stopGame. Once the total passes DemoTime, 20 s, the
            // game is stopped with the sender "Demo!". The total also grows while no game runs,
            // but each start resets it.
            if (_currentGame is MBP_Addon1Game && !(_currentGame is SaveTheSweets) && !Program.License.IsGameAddon1LicenseValid ||
                _currentGame is SaveTheSweets && !Program.License.IsGameAddon2LicenseValid)
            {
                // check demo time
                if (_totalRunningTime > DemoTime)
                {
                    _buttonStop_Click("Demo!", new EventArgs());
                }
            } // if game addons not active

            // no panel update while drawing new frame
            if (_currentlyDrawing) return;

            // Invalidate followed by Update paints at once within this tick, and _currentlyDrawing
            // is set during that paint.
            _panelDraw.Invalidate();
            _panelDraw.Update();
        }

        /// <summary>
        /// Receives key events passed in from outside; Escape stops the game, and every other key
        /// is ignored.
        /// </summary>
        public void keyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                _buttonStop_Click(this, e);
            }
        }

        /// <summary>
        /// Intercepts maximizing. The first maximize becomes a normal window at (0,0) with the
        /// client width and 42 px less than the client height. The next one restores the bounds
        /// saved earlier. Both set WindowState back to Normal, and _windowMaximized flips each
        /// time.
        /// </summary>
        private void TrainingsModule_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                //if resize to maximum window size is requested, resize only to
                //working area of desktop
                if (_windowMaximized == false)
                {
                    Bounds = new Rectangle(0,
                                                0,
                                                (int)(ClientRectangle.Size.Width * 1.0f),
                                                ClientRectangle.Size.Height-42);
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

            // Bounds are remembered only outside the maximized state, so the restore returns to
            // the last normal size.
            if (!_windowMaximized) _savedBoundsRectangle = Bounds;

            // Keeps the tab control inside Panel2 with a 16 px margin, as in Load.
            TrainingsModuleTabControl.Height = splitContainer1.Panel2.Height - TrainingsModuleTabControl.Location.Y - 16;
            TrainingsModuleTabControl.Width = splitContainer1.Panel2.Width - TrainingsModuleTabControl.Location.X - 16;
            calcTextBoxFontSize();

        }

        private void TrainingsModule_ResizeBegin(object sender, EventArgs e)
        {
        }

        private void TrainingsModule_Deactivate(object sender, EventArgs e)
        {
        }

 
        private void TrainingsModule_ResizeEnd(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each time the form is shown or hidden, the current game is reselected. This saves and
        /// reloads its options and puts its options control back on the Advanced tab after
        /// FormClosing left another one there.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            _comboBoxGame_SelectedIndexChanged(this, e);
        }

        public event EventHandler StartMeasurement;

        /// <summary>
        /// Raised only while _isGameRunning is false. The start path calls it before setting the
        /// flag, and the stop paths call it after clearing the flag.
        /// </summary>
        protected virtual void OnStartMeasurement(EventArgs e)
        {
            if (_isGameRunning)
                return;

            if (StartMeasurement != null)
                StartMeasurement(this, e);
        }

        public delegate void ScaleFaktorUpdate();
        public event ScaleFaktorUpdate scaleFaktorUpdate;


        /// <summary>
        /// Event data for a client switch; the constructor takes the old client first and the new
        /// one second.
        /// </summary>
        public class ActiveClientChangedEventArgs : EventArgs
        {
            public Client NewProband { get; private set; }
            public Client OldProband { get; private set; }

            public ActiveClientChangedEventArgs(Client oldProband, Client newProband)
            {
                NewProband = newProband;
                OldProband = oldProband;
            }
        }

        private void TrainingsModuleTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The delegate is invoked directly, so a subscriber must be attached before the tab
            // selection changes, or the call throws.
            scaleFaktorUpdate();
        }

        #region IF To other modules

        /// <summary>
        /// current state of game
        /// </summary>
        public bool isGameRunning
        {
            get { return _isGameRunning; }
        }
        
        public event EventHandler StopMeasurement;

        protected virtual void OnStopMeasurement(EventArgs e)
        {
            if (_isGameRunning)
                return;

            if (StopMeasurement != null)
                StopMeasurement(this, e);
        }

        /// <summary>
        /// Ends the game outside the Stop path. It clears the running state, reloads the game and
        /// saves the session with the stopwatch's current elapsed time. Unlike stopGame it does not
        /// restore the window bounds, stop the recording, check licences or change the Start and
        /// Stop buttons. It touches controls without Invoke, so it must run on the UI thread.
        /// </summary>
        public void gameEnded(object sender, EventArgs e)
        {
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule.gameEnded 000");
            if (!_isGameRunning || _comboBoxGame.SelectedIndex < 0) return;

            // Repaints the form at once, before the running state changes.
            Invalidate();
            Update();

            _isGameRunning = false;
            OnStopMeasurement(new EventArgs());
            _doShowGameInDrawPanel = false;
            _comboBoxGame.Enabled = true;
            _currentGame.AdvancedOptions.Enabled = true;
            _comboBoxGame_SelectedIndexChanged(sender, e);
            Trace.WriteLine($"{DateTime.Now}: TrainingsModule.gameEnded 100");

            saveGame(_currentGame, _gameRunningTime.Elapsed);

            _gameRunningTime.Reset();
        }
        #endregion

        /// <summary>
        /// Stretches the description box to the tab with a 16 px margin on the right and bottom,
        /// and then refits its font.
        /// </summary>
        private void BasicTab_Resize(object sender, EventArgs e)
        {
            _textBoxDescription.Height = BasicTab.Height - _textBoxDescription.Location.Y - 16;
            _textBoxDescription.Width = BasicTab.Width - _textBoxDescription.Location.X - 16;
            calcTextBoxFontSize();
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            calcTextBoxFontSize();
        }

        private void _textBoxDescription_Resize(object sender, EventArgs e)
        {
            calcTextBoxFontSize();
        }

        /// <summary>
        /// Disposes the designer container before the base form.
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
        /// Designer layout: creates the controls, applies their sizes and texts from the form's
        /// resources, and wires the handlers above. The combo box is hooked through
        /// SelectedValueChanged, and the draw panel through Paint.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrainingsModule));
            splitContainer1 = new SplitContainer();
            _panelDraw = new Panel();
            _groupBoxStartStop = new GroupBox();
            label1 = new Label();
            _buttonStop = new Button();
            _buttonStart = new Button();
            TrainingsModuleTabControl = new TabControl();
            BasicTab = new TabPage();
            _groupBoxOptions = new GroupBox();
            _textBoxDescription = new TextBox();
            _comboBoxGame = new ComboBox();
            AdvancedTab = new TabPage();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            _groupBoxStartStop.SuspendLayout();
            TrainingsModuleTabControl.SuspendLayout();
            BasicTab.SuspendLayout();
            _groupBoxOptions.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.BackColor = SystemColors.Control;
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.FixedPanel = FixedPanel.Panel2;
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(_panelDraw);
            splitContainer1.Panel2.BackColor = SystemColors.Control;
            splitContainer1.Panel2.Controls.Add(_groupBoxStartStop);
            splitContainer1.Panel2.Controls.Add(TrainingsModuleTabControl);
            splitContainer1.TabStop = false;
            splitContainer1.SplitterMoved += splitContainer1_SplitterMoved;
            // 
            // _panelDraw
            // 
            _panelDraw.BackColor = Color.White;
            _panelDraw.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(_panelDraw, "_panelDraw");
            _panelDraw.Name = "_panelDraw";
            _panelDraw.Paint += _drawPanel_Paint;
            // 
            // _groupBoxStartStop
            // 
            resources.ApplyResources(_groupBoxStartStop, "_groupBoxStartStop");
            _groupBoxStartStop.Controls.Add(label1);
            _groupBoxStartStop.Controls.Add(_buttonStop);
            _groupBoxStartStop.Controls.Add(_buttonStart);
            _groupBoxStartStop.Name = "_groupBoxStartStop";
            _groupBoxStartStop.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _buttonStop
            // 
            resources.ApplyResources(_buttonStop, "_buttonStop");
            _buttonStop.Name = "_buttonStop";
            _buttonStop.UseVisualStyleBackColor = true;
            _buttonStop.Click += _buttonStop_Click;
            // 
            // _buttonStart
            // 
            resources.ApplyResources(_buttonStart, "_buttonStart");
            _buttonStart.Name = "_buttonStart";
            _buttonStart.UseVisualStyleBackColor = true;
            _buttonStart.Click += _buttonStart_Click;
            // 
            // TrainingsModuleTabControl
            // 
            resources.ApplyResources(TrainingsModuleTabControl, "TrainingsModuleTabControl");
            TrainingsModuleTabControl.Controls.Add(BasicTab);
            TrainingsModuleTabControl.Controls.Add(AdvancedTab);
            TrainingsModuleTabControl.Name = "TrainingsModuleTabControl";
            TrainingsModuleTabControl.SelectedIndex = 0;
            TrainingsModuleTabControl.SizeMode = TabSizeMode.FillToRight;
            TrainingsModuleTabControl.SelectedIndexChanged += TrainingsModuleTabControl_SelectedIndexChanged;
            // 
            // BasicTab
            // 
            BasicTab.Controls.Add(_groupBoxOptions);
            resources.ApplyResources(BasicTab, "BasicTab");
            BasicTab.Name = "BasicTab";
            BasicTab.UseVisualStyleBackColor = true;
            BasicTab.Resize += BasicTab_Resize;
            // 
            // _groupBoxOptions
            // 
            _groupBoxOptions.Controls.Add(_textBoxDescription);
            _groupBoxOptions.Controls.Add(_comboBoxGame);
            resources.ApplyResources(_groupBoxOptions, "_groupBoxOptions");
            _groupBoxOptions.Name = "_groupBoxOptions";
            _groupBoxOptions.TabStop = false;
            // 
            // _textBoxDescription
            // 
            resources.ApplyResources(_textBoxDescription, "_textBoxDescription");
            _textBoxDescription.Name = "_textBoxDescription";
            _textBoxDescription.ReadOnly = true;
            _textBoxDescription.Resize += _textBoxDescription_Resize;
            // 
            // _comboBoxGame
            // 
            resources.ApplyResources(_comboBoxGame, "_comboBoxGame");
            _comboBoxGame.DropDownStyle = ComboBoxStyle.DropDownList;
            _comboBoxGame.FormattingEnabled = true;
            _comboBoxGame.Name = "_comboBoxGame";
            _comboBoxGame.SelectedValueChanged += _comboBoxGame_SelectedIndexChanged;
            // 
            // AdvancedTab
            // 
            resources.ApplyResources(AdvancedTab, "AdvancedTab");
            AdvancedTab.BackColor = SystemColors.Control;
            AdvancedTab.Name = "AdvancedTab";
            // 
            // TrainingsModule
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer1);
            Name = "TrainingsModule";
            ShowIcon = false;
            Deactivate += TrainingsModule_Deactivate;
            FormClosing += TrainingsModule_FormClosing;
            Load += TrainingsModule_Load;
            ResizeBegin += TrainingsModule_ResizeBegin;
            ResizeEnd += TrainingsModule_ResizeEnd;
            Resize += TrainingsModule_Resize;
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            _groupBoxStartStop.ResumeLayout(false);
            _groupBoxStartStop.PerformLayout();
            TrainingsModuleTabControl.ResumeLayout(false);
            BasicTab.ResumeLayout(false);
            _groupBoxOptions.ResumeLayout(false);
            _groupBoxOptions.PerformLayout();
            ResumeLayout(false);
        }
    }
}
