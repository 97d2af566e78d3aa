/*
 * Runs external Zukor game executables as a BBGame and feeds them balance data through a
 * ZukorFeedbackSystem. load creates that system once, registers score and time RPCs, and scans a
 * launcher folder under common application data for *.path files to learn which games are
 * installed. start either launches the launcher or runs the selected game inside _drawPanel; in
 * that second case it takes the panel's first child window and keeps it sized to the panel. While
 * running, filtered x and y samples are sent both centred and folded, and RPC calls from the game
 * end the session when a score or time limit is reached. OnStopped sends REMOTEOVER and EXIT and
 * clears the embedded window handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;

using ZukorFeedback;

using NormeZo.MbpDevice;

namespace NormeZo.Games {
    class ZukorInteractive : BBGame {
        /// <summary>
        /// These are the Win32 activation message and its "active" wParam, sent to the embedded
        /// window after it is found and on every resize.
        /// </summary>
        const int WM_ACTIVATE = 0x0006;
        const int WA_ACTIVE = 1;

        /// <summary>
        /// Stays null until load runs with loadComplete set; every forwarding method checks it.
        /// </summary>
        ZukorFeedbackSystem _zfs;
        RPC _scoreRPC;
        RPC _timeRPC;

        /// <summary>
        /// Set by WindowEnum and reset in OnStopped. Zero means no embedded window, which makes
        /// resize and focus handling do nothing.
        /// </summary>
        IntPtr _unityHWND = IntPtr.Zero;
        Panel _drawPanel;

        /// <summary>
        /// In the normal case the value is set from Difficulty in start; at difficulty 3 it is
        /// reread from the options on every sample.
        /// </summary>
        float _threshold = 1.0f;
        bool _threshIsFixed;

        /// <summary>
        /// Every 500 ms this timer checks whether the options ask for keyboard focus on the
        /// embedded window.
        /// </summary>
        Timer _inputFocusTimer;

        /// <summary>
        /// Filled in load from the second line of each .path file. Its count decides the
        /// description text and ZukorGamesCount.
        /// </summary>
        Dictionary<ZukorAdvancedOptions.ZukorID, string> _installPaths =
            new Dictionary<ZukorAdvancedOptions.ZukorID, string>();
        /// <summary>
        /// Each executable file name is joined with the matching install path in start.
        /// </summary>
        Dictionary<ZukorAdvancedOptions.ZukorID, string> _exeNames =
            new Dictionary<ZukorAdvancedOptions.ZukorID, string>() {
                { ZukorAdvancedOptions.ZukorID.APITester, "APITester.exe" },
                { ZukorAdvancedOptions.ZukorID.Air, "air.exe" },
                { ZukorAdvancedOptions.ZukorID.Carnival, "ZukorCarnival.exe" },
                { ZukorAdvancedOptions.ZukorID.MediaPlayer, "ZukorPlayer.exe" },
                { ZukorAdvancedOptions.ZukorID.Grind, "grind.exe" },
                { ZukorAdvancedOptions.ZukorID.SportsOne, "ZukorSports1.exe" },
                { ZukorAdvancedOptions.ZukorID.Drive, "ZukorDrive.exe" }
            };

        int _stopTimeSeconds; // seconds before game stops
        int _currentTimeSeconds;

        /// <summary>
        /// The RPCs are created here but only registered with the feedback system in load. The log
        /// handler is attached to a static event.
        /// </summary>
        public ZukorInteractive(Panel drawPanel)
        {
            Name = Resource.S_Zukor_BbName;
            _drawPanel = drawPanel;
            _drawPanel.Resize += new EventHandler(drawPanel_Resize);
            _scoreRPC = new RPC("SetScore", RPC_SetScore);
            _timeRPC = new RPC("SetTime", RPC_SetTime);
            _inputFocusTimer = new Timer();
            _inputFocusTimer.Interval = 500;
            _inputFocusTimer.Tick += _inputFocusTimer_Tick;
            ZukorFeedbackSystem.OnLogEntry += new ZukorGlobals.Event_String(HandleZukorLogEntry);
        }
        /// <summary>
        /// React to logged events by Zukor
        /// </summary>
        void HandleZukorLogEntry(string entry)
        {
            // Any log entry containing this exact text stops the game.
            if (entry.Contains("Connetion Status Disconnected"))
            {
                this.stop();
            }
        }

        /// <summary>
        /// The feedback system and advanced options are created only on the first suitable call.
        /// The passed options are applied on every call.
        /// </summary>
        public override void load(XElement options, bool loadComplete)
        {
            IsCompletelyLoaded = false;
            try {
                if (_zfs == null & loadComplete)
                {
                    ZukorFeedbackSystem.Create(ZukorFeedback.ZukorGlobals.SystemID.NORMEZO, "EvdeTia Pro", 4, true);
                    _zfs = ZukorFeedbackSystem.Instance;
                    _zfs.SetSourceName(ZukorFeedback.ZukorGlobals.SourceID.BALANCE_X, "X");
                    _zfs.SetSourceName(ZukorFeedback.ZukorGlobals.SourceID.BALANCE_Y, "Y");
                    _zfs.SetSourceName(ZukorFeedback.ZukorGlobals.SourceID.BALANCE_X_C, "Xc");
                    _zfs.SetSourceName(ZukorFeedback.ZukorGlobals.SourceID.BALANCE_Y_C, "Yc");
                    _zfs.AddRPC(this._scoreRPC);
                    _zfs.AddRPC(this._timeRPC);
                    _zfs.Start();
                }

                // advanced options
                if (AdvancedOptions == null)
                {
                    AdvancedOptions = new ZukorAdvancedOptions();

                    (AdvancedOptions as ZukorAdvancedOptions).optionsReferDatabaseInformation();

                    ZukorAdvancedOptions adOp = AdvancedOptions as ZukorAdvancedOptions;

                    try // see what Zukor games are installed on the machine
                    {
                        String zukorDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zukor");
                        string zukorDataFolderLauncherPath = Path.Combine(zukorDataFolderPath, "launcher");

                        if (Directory.Exists(zukorDataFolderLauncherPath))
                        {
                            // Each file is classified by a case-sensitive substring of its full
                            // path, and the first match in the order below wins. A file with fewer
                            // than two lines throws, and the catch below ends the whole scan.
                            string[] files = Directory.GetFiles(zukorDataFolderLauncherPath, "*.path");

                            foreach (string path in files)
                            {
                                string[] info = File.ReadAllLines(path);

                                if (path.Contains("air"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.Air] = info[1];
                                    adOp.AddGameToList("Zukor's Air", ZukorAdvancedOptions.ZukorID.Air);
                                }
                                else if (path.Contains("carnival"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.Carnival] = info[1];
                                    adOp.AddGameToList("Zukor's Carnival", ZukorAdvancedOptions.ZukorID.Carnival);
                                }
                                else if (path.Contains("media"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.MediaPlayer] = info[1];
                                    adOp.AddGameToList("Zukor Media Player", ZukorAdvancedOptions.ZukorID.MediaPlayer);
                                }
                                else if (path.Contains("grind"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.Grind] = info[1];
                                    adOp.AddGameToList("Zukor's Grind", ZukorAdvancedOptions.ZukorID.Grind);
                                }
                                else if (path.Contains("sportsone"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.SportsOne] = info[1];
                                    adOp.AddGameToList("Zukor's Sports 1", ZukorAdvancedOptions.ZukorID.SportsOne);
                                }
                                else if (path.Contains("drive"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.Drive] = info[1];
                                    adOp.AddGameToList("Zukor's Drive", ZukorAdvancedOptions.ZukorID.Drive);
                                }
                                else if (path.Contains("apitester"))
                                {
                                    _installPaths[ZukorAdvancedOptions.ZukorID.APITester] = info[1];
                                    adOp.AddGameToList("API Tester", ZukorAdvancedOptions.ZukorID.APITester);
                                }
                            }

                            // always activate '.SelectedIndex' at last step for some events to properly update lists
                            (AdvancedOptions as ZukorAdvancedOptions).zukorGamesList.SelectedIndex = 0;
                        }
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine("ZukorInteractive->load() - " + e);
                    }
                }
                (AdvancedOptions as ZukorAdvancedOptions).fillOptions(AdvancedOptions as ZukorAdvancedOptions, options);
                (AdvancedOptions as ZukorAdvancedOptions).optionsReferDatabaseInformation();
                // Without a full license, individual sensitivity is forced off and its controls
                // are disabled before the values below are read.
                if (!Program.License.IsFullLicense)
                {
                    UseIndividualSensitivity = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                    (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
                }

                // Sensitivity
                (AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged +=
                    new EventHandler(SensitivityChanged);
                (AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged +=
                    new EventHandler(UseIndividualSensitivityChanged);
                UseIndividualSensitivity = (AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
                Sensitivity = (AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();

                // The description is picked by whether the scan found any installed game.
                if (_installPaths.Count > 0)
                {
                    Description = Resource.S_Zukor_BbDescription01;
                }
                else
                {
                    Description = Resource.S_Zukor_BbDescription02;
                }
            }
            catch
            {
                IsCompletelyLoaded = false;
            }
            IsCompletelyLoaded = true;
        }

        /// <summary>
        /// Removes the RPCs and destroys the singleton, so a later load with loadComplete builds a
        /// fresh one.
        /// </summary>
        public override void unload()
        {
            if (_zfs != null)
            {
                _zfs.RemoveRPC(_timeRPC);
                _zfs.RemoveRPC(_scoreRPC);
                ZukorFeedbackSystem.Destroy();
                _zfs = null;
            }
            IsCompletelyLoaded = false;
        }

        public override void start()
        {
            base.start();

            Process p = null;

            // In fullscreen mode only the launcher is started; nothing is embedded, and a missing
            // launcher file starts nothing.
            if ((AdvancedOptions as ZukorAdvancedOptions).Fullscreen)
            {
                // launch launcher exe 
                try
                {
                    // build path to launcher exe
                    String zukorDataFolderLauncherPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zukor");
                    zukorDataFolderLauncherPath = Path.Combine(zukorDataFolderLauncherPath, "launcher");
                    zukorDataFolderLauncherPath = Path.Combine(zukorDataFolderLauncherPath, "Zukor Launcher.exe");

                    if (File.Exists(zukorDataFolderLauncherPath))
                    {
                        p = Process.Start(zukorDataFolderLauncherPath);
                    }
                }
                catch (Exception e)
                {
                    if (p != null)
                        p.Kill();
                    stop();
                    Trace.WriteLine("ZukorInteractive->start() - " + e);
                }
            }
            else
            {
                // launch individual game exe
                try
                {
                    // build path to game exe
                    string installDir = _installPaths[(AdvancedOptions as ZukorAdvancedOptions).SelectedGame];
                    string exeName = _exeNames[(AdvancedOptions as ZukorAdvancedOptions).SelectedGame];
                    if (File.Exists(Path.Combine(installDir, exeName)))
                    {
                        // kill feedback servers
                        try
                        {
                            // Running ZukorFeedbackServer processes are killed before the game
                            // executable is launched.
                            Process[] processes = Process.GetProcessesByName("ZukorFeedbackServer");
                            foreach (Process process in processes)
                            {
                                process.Kill();
                            }
                        }
                        catch (Exception)
                        {
                            if (p != null)
                                p.Kill();
                            stop();
                        }

                        ProcessStartInfo si = new ProcessStartInfo(Path.Combine(installDir, exeName));
                        // The panel's window handle is passed as a number so that the game opens
                        // its window inside the panel.
                        si.Arguments = "-popupwindow -parentHWND " + this._drawPanel.Handle.ToInt32();
                        if ((AdvancedOptions as ZukorAdvancedOptions).ForceDX9)
                            si.Arguments += " -force-d3d9";
                        si.UseShellExecute = true;
                        si.CreateNoWindow = true;
                        si.WorkingDirectory = installDir;
                        // Waiting for input idle lets the game create its window before the
                        // panel's children are enumerated.
                        Process.Start(si).WaitForInputIdle();

                        // WindowEnum takes the first child window; the resize call then stretches
                        // it to fill the panel.
                        EnumChildWindows(this._drawPanel.Handle, this.WindowEnum, IntPtr.Zero);
                        drawPanel_Resize(null, null);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ZukorInteractive->start() - " + e);
                    if (p != null)
                        p.Kill();
                    stop();
                    return;
                }
            }

            (AdvancedOptions as ZukorAdvancedOptions).ShowGameControls();

            // End Condition (time)
            _stopTimeSeconds = (AdvancedOptions as ZukorAdvancedOptions).EndSeconds;
            _currentTimeSeconds = 0;

            // Calibration and Threshold

            _threshIsFixed = true;
            // A higher difficulty gives a lower threshold: 0 gives 0.95, 1 gives 0.75 and 2 gives
            // 0.55. Difficulty 3 reads the options value on every sample, and any other value
            // falls back to 0.75.
            switch (Difficulty)
            {
                case 0:
                    _threshold = 0.95f;
                    break;
                case 1:
                    _threshold = 0.75f;
                    break;
                case 2:
                    _threshold = 0.55f;
                    break;
                case 3:
                    _threshIsFixed = false; // threshold in Zukor Config
                    break;
                default:
                    _threshold = 0.75f;
                    break;
            }
            _inputFocusTimer.Start();
        }

        public override void pause()
        {
            if (_zfs != null)
            {
                _zfs.SendStatus(ZukorGlobals.Status.PAUSE);
            }
        }

        /// <summary>
        /// For x = 0.2 the centred value is (0.2 - 0.5) * 2 = -0.6, and the folded value is 1 - 0.2
        /// = 0.8. So input from 0 to 1 is sent centred as -1 to 1 and folded as 0.5 to 1 with the
        /// threshold. Send errors are ignored.
        /// </summary>
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            if (_zfs != null)
            {
                // ==> Update Threshold
                if (_threshIsFixed == false)
                {
                    _threshold = (AdvancedOptions as ZukorAdvancedOptions).Threshold;
                }

                float x = args.FilteredData.X;
                float y = args.FilteredData.Y;
                // Balance X-/Y-Axis
                try
                {
                    _zfs.SendData(ZukorGlobals.SourceID.BALANCE_X_C, 0, (x - 0.5f) * 2);
                    _zfs.SendData(ZukorGlobals.SourceID.BALANCE_Y_C, 0, (y - 0.5f) * 2);
                }
                catch { }
                if (x < 0.5)
                    x = 1 - x;
                if (y < 0.5)
                    y = 1 - y;
                try
                {
                    _zfs.SendData(ZukorGlobals.SourceID.BALANCE_X, _threshold, x);
                    _zfs.SendData(ZukorGlobals.SourceID.BALANCE_Y, _threshold, y);
                }
                catch { }
            }
        }

        public override void update(Size size, TimeSpan timeSinceLastCall)
        {
        }

        public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
        {
        }

        /// <summary>
        /// Focus is given once per request: the InputFocus option is reset after SetFocus.
        /// </summary>
        void _inputFocusTimer_Tick(object sender, EventArgs e)
        {
            if (this._unityHWND != IntPtr.Zero && (AdvancedOptions as ZukorAdvancedOptions).InputFocus)
            {
                SetFocus(this._unityHWND);
                (AdvancedOptions as ZukorAdvancedOptions).InputFocus = false;
            }
        }

        /// <summary>
        /// The first RPC argument is unboxed as an int. When points are enabled and the score
        /// reaches FinalScore, the game is told it is over.
        /// </summary>
        private void RPC_SetScore(RPC rpc)
        {
            EndingScore = (int)((object[])rpc.Args)[0];
            if (PointsActivated && EndingScore >= FinalScore)
            {
                _zfs.SendStatus(ZukorGlobals.Status.REMOTEOVER);
            }
        }

        /// <summary>
        /// For EndSeconds 120, a reported time of 120 or more ends the game when the time limit is
        /// enabled.
        /// </summary>
        private void RPC_SetTime(RPC rpc)
        {
            _currentTimeSeconds = (int)((object[])rpc.Args)[0];
            if (TimeActivated && _currentTimeSeconds >= _stopTimeSeconds )
            {
                _zfs.SendStatus(ZukorGlobals.Status.REMOTEOVER);
            }
        }

        /// <summary>
        /// Matches the EnumChildWindows callback; returning 0 ends the enumeration.
        /// </summary>
        internal delegate int WindowEnumProc(IntPtr hwnd, IntPtr lparam);

        [DllImport("user32.dll")]
        internal static extern bool EnumChildWindows(IntPtr hwnd, WindowEnumProc func, IntPtr lParam);

        [DllImport("User32.dll")]
        private static extern bool MoveWindow(IntPtr handle, int x, int y, int width, int height, bool redraw);

        private int WindowEnum(IntPtr hwnd, IntPtr lparam)
        {
            // Only the first child window is kept, because the method returns 0 right after
            // storing it.
            _unityHWND = hwnd;
            SendMessage(this._unityHWND, WM_ACTIVATE, WA_ACTIVE, 0);
            return 0; // Stop search after first found
        }

        /// <summary>
        /// Also called from start with null arguments. The window is placed at the panel origin at
        /// full panel size, then activated again.
        /// </summary>
        private void drawPanel_Resize(object sender, EventArgs e)
        {
            if (_unityHWND != IntPtr.Zero)
            {
                MoveWindow(_unityHWND, 0, 0, _drawPanel.Width, _drawPanel.Height, true);
                SendMessage(this._unityHWND, WM_ACTIVATE, WA_ACTIVE, 0);
            }
        }

        [DllImport("user32.dll")]
        static extern int SendMessage(IntPtr hWnd, int msg, int wParam, uint lParam);

        [DllImport("user32.dll")]
        static extern int SetFocus(IntPtr hWnd);

        /// <summary>
        /// The focus timer is stopped first so it cannot focus a window that is closing. REMOTEOVER
        /// is then sent before EXIT.
        /// </summary>
        protected override void OnStopped(EventArgs e)
        {
            _inputFocusTimer.Stop();

            base.OnStopped(e);

            if (_zfs != null)
            {
                _zfs.SendStatus(ZukorGlobals.Status.REMOTEOVER);
                _zfs.SendStatus(ZukorGlobals.Status.EXIT);
            }
            (AdvancedOptions as ZukorAdvancedOptions).HideGameControls();
            // Clearing the handle keeps later resizes and timer ticks from touching the old
            // window.
            _unityHWND = IntPtr.Zero;
        }

        public override string ShortName
        {
            get { return "Zukor"; }
        }

        /// <summary>
        /// Reports how many installed games load found; it is zero before the first scan.
        /// </summary>
        public int ZukorGamesCount
        {
            get 
            {
                if (_installPaths == null)
                    return 0;
                return _installPaths.Count;
            }
        }
    }
}
