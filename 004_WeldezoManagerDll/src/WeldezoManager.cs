/*
 * Puts one manager in front of an external recording application. A connection instrument object
 * supplies channel samples and reports connection, session and stream states. A window controller
 * watches and drives the application's windows, and a DorleRioRealTime object answers queries
 * about clients, screens, scripts and favorites. Events from the instrument and the window
 * controller go to two private handlers, which fold them into one TConnectionState and raise
 * WeldezoStateChanged whenever that value changes. prepareWeldezoForRecording is the main entry:
 * it ends any running instance, selects or creates the active client, launches the executable with
 * a favorite file, and polls until start-up completes and the server connects, or about 10 seconds
 * pass. Errors are stored in the private Error property and are also raised through ErrorOccured.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using WELDEZO;
using DalteTix;
using DorleRio;
using Helper;
using Timer = System.Timers.Timer;

namespace WeldezoManagerDll
{
   

    /// <summary>
    /// WeldezoManager uses the WeldezoConnectionInstrument (Thought Technology DalteTix)
    /// </summary>
    public class WeldezoManager
    {
        /// <summary>
        /// Database object. It is created only when the install registry check in the constructor
        /// succeeds and stays null otherwise, so every database-forwarding member below requires
        /// that check to have passed.
        /// </summary>
        private DorleRio.DorleRioRealTime _database;

        /// <summary>
        /// Raised only from the private ConnectionState setter, and only when the combined state
        /// takes a different value.
        /// </summary>
        public event EventHandler<WeldezoStateChangedEventArgs> WeldezoStateChanged;

        /// <summary>
        /// Result of WeldezoLanguage. Unkown is returned whenever no install path, no language DLL
        /// or no matching string resource is found.
        /// </summary>
        public enum WeldezoLang { Unkown, German, English, French, Polish };

        /// <summary>
        /// Values kept in the private Error property. NoFavoriteFileName is set just before an
        /// exception and raises no event. The values set during the preparation poll are also
        /// raised through ErrorOccured, with the enum name as the text.
        /// </summary>
        public enum WeldezoManagerError
        {
            None,
            AutoStartNoSensorError,
            AutoStartWrongSensors,
            NoFavoriteFileName,
            AutoStartNoEncoderSerial,
            NoConnectionToConnectionInstrumentError,
            AutoStartRuntimeError,
        }

        /// <summary>
        /// Combined state built from the window controller and the connection instrument. The
        /// values with a leading underscore are set when the instrument reports a state that the
        /// handler does not map to a richer value: None, or Connected outside the run and
        /// closed-stream cases.
        /// </summary>
        public enum TConnectionState
        {
            Undefined,
            BiographNotRunning,
            BiographRunningNoScreen,
            ScreenOpen,
            Connected,
            StartedRunning,
            ResumedRunning,
            PausedStopped,
            PausedPaused,
            PausedFrozen,
            _CiNone,
            _CiInit,
            _CiConnected
        }

        /// <summary>
        /// Worked out again on every read from the current screen window title; see SessionType.
        /// </summary>
        public enum TSessionType
        {
            None,
            FreeSession,
            Script
        }

        /// <summary>
        /// Carries the new combined state to WeldezoStateChanged handlers; the value can be set
        /// only through the constructor.
        /// </summary>
        public class WeldezoStateChangedEventArgs
        {
            public TConnectionState ConnectionState { get; private set; }


            public WeldezoStateChangedEventArgs(TConnectionState connectionState)
            {
                ConnectionState = connectionState;
            }
        }

        /// <summary>
        /// Raises the event on the calling thread. Handlers therefore run inside whichever event
        /// handler, or the ConnectionState getter, changed the state.
        /// </summary>
        private void OnStateChanged(WeldezoStateChangedEventArgs e)
        {
            if (WeldezoStateChanged != null)
                WeldezoStateChanged(this, e);
        }

        /// <summary>
        /// Does nothing when no handler is attached. Because it is virtual, a subclass can
        /// intercept every reported error.
        /// </summary>
        protected virtual void OnError(WeldezoManagerErrorEventArgs e)

        {
            if (ErrorOccured != null)
                ErrorOccured(this, e);
        }

        public event EventHandler<WeldezoManagerErrorEventArgs> ErrorOccured;


        /* ============================== API for Windows: ===============================  */

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, // Handle to the window that will receive the message
            int wMsg, // Message to be sent
            IntPtr wParam, // First message parameter
            IntPtr lParam // Second message parameter
        );

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString); //unsigned int

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SETFOCUS = 0x0007;

        /* ============================== API for WeldezoConnectionInstrument: ===============================  */

        private WeldezoConnectionInstrument _connectionInstrument = new WeldezoConnectionInstrument();

        /* ============================== CLASS MEMBERS: ===============================  */

        private WeldezoWindowController _windowController = new WeldezoWindowController();

        /// <summary>
        /// Window brought back to the front after launch and after starting a measurement or
        /// stopping and closing one. Only prepareWeldezoForRecording sets it, so before that call
        /// it holds IntPtr.Zero.
        /// </summary>
        private IntPtr _parentWindowHandle;

        /// <summary>
        /// Mouse position saved in prepareWeldezoForRecording just before launch. It is put back
        /// after the parent window is activated, both in the poll step and in
        /// startWeldezoMeasurement.
        /// </summary>
        private Point _cursorPos;
        /// <summary>
        /// Loop flag for prepareWeldezoForRecording. It is set true before launch and cleared only
        /// by a poll step that has completed start-up and connected to the server.
        /// </summary>
        private bool _waitForPreparingWeldezo;
        /// <summary>
        /// Cached combined state. Undefined means no event has been mapped yet, and it makes the
        /// ConnectionState getter compute the value on demand.
        /// </summary>
        private TConnectionState _connectionState = TConnectionState.Undefined;

        private Process _weldezoProcess;

        /// <summary>
        /// Subscribes to both event sources first, then opens the database only when the install
        /// registry value exists.
        /// </summary>
        public WeldezoManager()
        {
            _connectionInstrument.ConnectionStateChanged += connectionStateChanged;
            _windowController.WindowStateChanged += windowStateChanged;

            if (IsWeldezoInstalled)
            {
                // The folder is the common application data folder plus a fixed subpath, joined
                // with a plain backslash.
                string dbPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Thought Technology\\Infiniti";
                initialize(dbPath);
            }
        }

        /// <summary>
        /// Forwards to Dispose, so the window controller is also released when the object is
        /// collected without an explicit Dispose call.
        /// </summary>
        ~WeldezoManager()
        {
            Dispose();
        }

        /// <summary>
        /// Releases only the window controller; the instrument and the database object are not
        /// touched here.
        /// </summary>
        public void Dispose()
        {
            _windowController.Dispose();
        }


        /// <summary>
        /// Creates the database object for the given folder; it is called only from the
        /// constructor.
        /// </summary>
        private void initialize(string dbPath)
        {
            _database = new DorleRioRealTime(dbPath);
        }

        /* ============================== PUBLIC INTERFACE: Methods and Properties  ===============================  */

        public static bool IsWeldezoInstalled => Auxiliary.IsRegistryValueExisting("SOFTWARE\\Thought Technology\\BioGraph Infiniti", "Version");

        /// <summary>
        /// Each of these static properties reads the registry again on every access. When the
        /// Version value is absent they return null, or -1 for the number.
        /// </summary>
        public static string WeldezoInstallationPath => IsWeldezoInstalled ? Auxiliary.GetRegistryValue("SOFTWARE\\Thought Technology\\BioGraph Infiniti", "InfinitiDir") : null;
        public static string WeldezoVersion => IsWeldezoInstalled ? Auxiliary.GetRegistryValue("SOFTWARE\\Thought Technology\\BioGraph Infiniti", "Version") : null;
        /// <summary>
        /// Int32.Parse throws if the returned VersionNum text is null or not an integer, even when
        /// the Version value exists.
        /// </summary>
        public static Int32 WeldezoVersionNum => IsWeldezoInstalled ? Int32.Parse(Auxiliary.GetRegistryValue("SOFTWARE\\Thought Technology\\BioGraph Infiniti", "VersionNum")) : -1;

        /// <summary>
        /// Finds the UI language from the string-table resources of a language DLL in the install
        /// folder. As a side effect it sets the culture of WeldezoManagerRessource, which
        /// SessionType uses to match window titles. Until this property is read, resource lookups
        /// use a null culture, which ResourceManager treats as the current UI culture.
        /// </summary>
        public static WeldezoLang WeldezoLanguage {
            get
            {
                // Null here covers both a missing install and a missing InfinitiDir value.
                if (WeldezoInstallationPath == null)
                    return WeldezoLang.Unkown;

                string pathOfWeldezoLang = WeldezoInstallationPath + "\\InfinitiLang.dll";
                if (!File.Exists(pathOfWeldezoLang))
                {
                    return WeldezoLang.Unkown;
                }

                // The using block disposes the resource reader on every return path, including the
                // returns inside the loop.
                using (var resourceInfo = new Vestris.ResourceLib.ResourceInfo())
                {
                    resourceInfo.Load(pathOfWeldezoLang);
                    // The first string-table resource whose language ID is in the switch decides
                    // the result, and string resources in other languages are passed over.
                    // Example: if the DLL holds string tables for 0x0409 and then 0x0407, English
                    // is returned and the German table is never reached.
                    foreach (Vestris.ResourceLib.Resource resource in resourceInfo)
                        if (resource.TypeName.Contains("STRING")) // Typ 6
                            switch (resource.Language)
                            {
                                // Each case sets the resource culture before returning, so later
                                // title matching in SessionType uses that language's strings.
                                case 0x0407:
                                    WeldezoManagerRessource.Culture = CultureInfo.GetCultureInfo("de");
                                    Auxiliary.WriteLine(11, "WeldezoLanguage = DE");
                                    return WeldezoLang.German;
                                case 0x0409:
                                    WeldezoManagerRessource.Culture = CultureInfo.GetCultureInfo("en");
                                    Auxiliary.WriteLine(11, "WeldezoLanguage = EN");
                                    return WeldezoLang.English;
                                case 0x040c:
                                    WeldezoManagerRessource.Culture = CultureInfo.GetCultureInfo("fr");
                                    Auxiliary.WriteLine(11, "WeldezoLanguage = FR");
                                    return WeldezoLang.French;
                                case 0x0415:
                                    WeldezoManagerRessource.Culture = CultureInfo.GetCultureInfo("pl");
                                    Auxiliary.WriteLine(11, "WeldezoLanguage = PL");
                                    return WeldezoLang.Polish;
                            }
                    // Reached when no string resource carries one of the four mapped language IDs,
                    // including a DLL with no string resources at all.
                    return WeldezoLang.Unkown;
                }
            }
        }

        /* ======================================= GET BGIQUERYATOR INFO ===============================*/

        public string getPathOfScript(string v)
        {
            // These path lookups forward straight to the database object and need it to have been
            // created by the constructor.
            return _database.getPathOfScript(v);
        }

        public string getPathOfScreen(string v)
        {
            return _database.getPathOfScreen(v);
        }

        public string getPathOfChannelSet(string channelSetFileName)
        {
            return _database.getPathOfChannelSet(channelSetFileName);
        }

        /* ======================================= STATE OF WELDEZO ========================================*/

        private WeldezoManagerError Error { get; set; }

        /// <summary>
        /// Classifies the screen window by searching its title for a localized keyword framed by
        /// dots. For example, a title containing a dot, the WeldezoManager_1 string and another dot
        /// counts as Script. The script test runs first, so a title holding both kinds of keyword
        /// is Script. A null title or no match gives None.
        /// </summary>
        public TSessionType SessionType
        {
            get
            {
                string title = _windowController.getScreenWindowTitle();
                if (title == null)
                    return TSessionType.None;

                if (title.Contains("." + WeldezoManagerRessource.WeldezoManager_1 + "."))
                {
                    return TSessionType.Script;
                }

                if (title.Contains("." + WeldezoManagerRessource.WeldezoManager_2a + ".") || title.Contains("." + WeldezoManagerRessource.WeldezoManager_2b + "."))
                {
                    return TSessionType.FreeSession;
                }

                return TSessionType.None;
            }
        }

        /// <summary>
        /// On a read while the cache is Undefined, the getter builds an event argument from the
        /// instrument's current connection, session and stream states and runs the normal handler.
        /// The value is therefore computed lazily, and the read itself can raise
        /// WeldezoStateChanged. If the mapping leaves the state Undefined, every later read repeats
        /// this computation.
        /// </summary>
        public TConnectionState ConnectionState
        {
            get
            {
                if (_connectionState == TConnectionState.Undefined)
                {
                    WeldezoConnectionInstrument.ConnectionStateChangedEventArgs args =
                        new WeldezoConnectionInstrument.ConnectionStateChangedEventArgs(
                            _connectionInstrument.ConnectionState, _connectionInstrument.SessionState,
                            _connectionInstrument.StreamState);
                    connectionStateChanged(this, args);
                }

                return _connectionState;
            }

            // This setter is the only place WeldezoStateChanged is raised. Because it fires only
            // on a real change, a repeated identical state from either source produces no event.
            private set
            {
                if (_connectionState != value)
                {
                    _connectionState = value;
                    OnStateChanged(new WeldezoStateChangedEventArgs(value));
                }
                _connectionState = value;
            }
        }


        /// <summary>
        /// A window reporting that the application is not running always sets BiographNotRunning.
        /// Otherwise the window state is applied only while the instrument is still initializing.
        /// Once the instrument is connected, its handler alone decides, so a window change cannot
        /// replace StartedRunning or a paused state.
        /// </summary>
        private void windowStateChanged(object sender, WeldezoWindowController.WindowStateChangedEventArgs e)
        {
            if (e.WeldezoState == WeldezoWindowController.TWeldezoState.WeldezoIsNotRunning)
            {
                ConnectionState = TConnectionState.BiographNotRunning;
            }
            else if (_connectionInstrument.ConnectionState == WeldezoConnectionInstrument.TConnectionState.ConnectionStateInitializing)
            {
                // Any running window state other than ScreenOpen counts as running without a
                // screen.
                if (e.WeldezoState == WeldezoWindowController.TWeldezoState.ScreenOpen)
                    ConnectionState = TConnectionState.ScreenOpen;
                else
                {
                    ConnectionState = TConnectionState.BiographRunningNoScreen;
                }
            }
        }


        /// <summary>
        /// Maps the instrument's three states to the combined state. The window controller is
        /// checked first, so a closed application yields BiographNotRunning whatever the instrument
        /// reports.
        /// </summary>
        private void connectionStateChanged(object sender, WeldezoConnectionInstrument.ConnectionStateChangedEventArgs e)
        {
            if (_windowController.WeldezoState == WeldezoWindowController.TWeldezoState.WeldezoIsNotRunning)
            {
                ConnectionState = TConnectionState.BiographNotRunning;
                return;
            }

            switch (e.ConnectionState)
            {
                case WeldezoConnectionInstrument.TConnectionState.ConnectionStateNone:
                    ConnectionState = TConnectionState._CiNone;
                    break;
                case WeldezoConnectionInstrument.TConnectionState.ConnectionStateInitializing:
                    if (_windowController.WeldezoState == WeldezoWindowController.TWeldezoState.ScreenOpen)
                        ConnectionState = TConnectionState.ScreenOpen;
                    else
                        ConnectionState = TConnectionState.BiographRunningNoScreen;
                    break;
                // A running session with an open or opening stream means StartedRunning. A closed
                // stream is read by session state: None gives PausedStopped, Pause gives
                // PausedPaused and Mute gives PausedFrozen. Any other stream state gives
                // _CiConnected. Example: SessionStateRun with StateClosed enters the first branch,
                // matches neither inner test and leaves the state unchanged.
                case WeldezoConnectionInstrument.TConnectionState.Connected:

                    if (e.SessionState == WeldezoConnectionInstrument.TSessionState.SessionStateRun)
                    {
                        if (e.StreamState == WeldezoConnectionInstrument.TStreamState.StateOpen)
                        {
                            ConnectionState = TConnectionState.StartedRunning;
                        }
                        else if (e.StreamState == WeldezoConnectionInstrument.TStreamState.StateOpening)
                        {
                            ConnectionState = TConnectionState.StartedRunning;
                        }
                    }
                    else if (e.StreamState == WeldezoConnectionInstrument.TStreamState.StateClosed)
                    {
                        if (e.SessionState == WeldezoConnectionInstrument.TSessionState.SessionStateNone)
                        {
                            ConnectionState = TConnectionState.PausedStopped;
                        }
                        else if (e.SessionState == WeldezoConnectionInstrument.TSessionState.SessionStatePause)
                        {
                            ConnectionState = TConnectionState.PausedPaused;
                        }
                        else if (e.SessionState == WeldezoConnectionInstrument.TSessionState.SessionStateMute)
                        {
                            ConnectionState = TConnectionState.PausedFrozen;
                        }
                    }

                    else
                    {
                        ConnectionState = TConnectionState._CiConnected;
                    }

                    break;
                // Other instrument connection states leave the combined state as it was.
                default:
                    break;
            }
        }

        /* ========================================= PUBLIC IF: CONNECTION INSTRUMENT =================================*/


        public bool IsConnected => _connectionInstrument.IsConnected;
        /// <summary>
        /// The channel count comes from the instrument on each read. The ixChannel members below
        /// pass the index through without any range check of their own.
        /// </summary>
        public int NbChannels => _connectionInstrument.getNbChannels();

        /// <summary>
        /// Manager errors take precedence over instrument errors, and an empty string means neither
        /// reports one. Error is reset only at the start of prepareWeldezoForRecording, so a past
        /// error stays visible until the next preparation.
        /// </summary>
        public string ErrorStateAsString
        {
            get
            {
                if (Error != WeldezoManagerError.None)
                    return Error.ToString();

                if (_connectionInstrument.Error != WeldezoConnectionInstrument.ConnectionError.ErrorNone)
                    return _connectionInstrument.Error.ToString();
                return "";
            }
        }

        /// <summary>
        /// Message flags are read straight from the instrument; this class keeps no copy of them.
        /// </summary>
        public bool MsgChannelNumberChanged => _connectionInstrument.MsgChannelNumberChanged;

        public bool MsgNewMessages => _connectionInstrument.MsgNewMessages;

        /// <summary>
        /// Calls the window controller's static check on every read, independent of the cached
        /// combined state.
        /// </summary>
        public bool IsWeldezoRunning => WeldezoWindowController.isWeldezoRunning();

        /// <summary>
        /// Returns focus to the parent window after the stop-and-close request. Without an earlier
        /// prepareWeldezoForRecording the handle is IntPtr.Zero.
        /// </summary>
        public void stopAndCloseWeldezoMeasurement()
        {
            _windowController.stopAndCloseWeldezoMeasurement();
            _windowController.activate(_parentWindowHandle);
        }


        /// <summary>
        /// Exposes the raw screen title that SessionType parses.
        /// </summary>
        public string dbgScreenTitleFromWindow => _windowController.getScreenWindowTitle();

        /* ========================================= PUBLIC IF: CHANNELS =================================*/


        public bool MsgChannelFormatChanged(int ixChannel)
        {
            // The per-channel queries delegate to the instrument with the caller's index
            // unchanged.
            return _connectionInstrument.MsgChannelFormatChanged(ixChannel);
        }


        public bool MsgChannelNewSamples(int ixChannel)
        {
            return _connectionInstrument.MsgChannelNewSamples(ixChannel);
        }

        /// <summary>
        /// The message list comes from the instrument as it returns it.
        /// </summary>
        public List<string> getNewMessages()
        {
            return _connectionInstrument.getNewMessages();
        }

        public WeldezoSampleList getReceivedSamples(int ixChannel)
        {
            return _connectionInstrument.getReceivedSamples(ixChannel);
        }


        public double getChannelScaleMin(int ixChannel)
        {
            return _connectionInstrument.getChannelScaleMin(ixChannel);
        }

        public double getChannelScaleMax(int ixChannel)
        {
            return _connectionInstrument.getChannelScaleMax(ixChannel);
        }

        public bool isChannelEnabled(int ixChannel)
        {
            return _connectionInstrument.isChannelEnabled(ixChannel);
        }

        public bool isChannelFormat_Percentage(int ixChannel)
        {
            return _connectionInstrument.isChannelFormat_Percentage(ixChannel);
        }

        public bool isChannelFormat_Full(int ixChannel)
        {
            return _connectionInstrument.isChannelFormat_Full(ixChannel);
        }

        public bool isChannelFormat_Bool(int ixChannel)
        {
            return _connectionInstrument.isChannelFormat_Bool(ixChannel);
        }


        /* ========================================= PUBLIC IF: CONNECT / DISCONNECT TO WELDEZO  =================================*/

        public bool connectServer()
        {
            return _connectionInstrument.connectServer();
        }

        public bool disconnectServer()
        {
            return _connectionInstrument.disconnectServer();
        }

        /// <summary>
        /// Reconnects by disconnecting and then connecting again. Both return values are discarded,
        /// so the outcome has to be read afterwards, for example from IsConnected.
        /// </summary>
        public void resetChannels()
        {
            _connectionInstrument.disconnectServer();
            _connectionInstrument.connectServer();
        }

        /* ========================================= PUBLIC IF: GET DATABASE INFO  =================================*/

        public DorleRio.BgcClient getActiveClient()
        {
            // The active-item queries below forward to the database and reflect its current
            // selection, including the client set during preparation.
            return _database.getActiveClient();
        }

        public string getActiveScreen01FileName()
        {
            return _database.getActiveScreen01FileName();
        }

        public string getActiveChannelsetFilename()
        {
            return _database.getActiveChannelsetFilename();
        }

        public string getActiveScriptFileName()
        {
            return _database.getActiveScriptFileName();
        }

        public List<FavoriteInfo> getFavoriteInfoListForConnectionInstrument(string ciName)
        {
            return _database.getFavoriteInfoListForConnectionInstrument(ciName);
        }

        /// <summary>
        /// Looks up each file name in order and keeps both the order and any duplicates. Whatever
        /// the database returns for a name is added as is, and an empty input gives an empty list.
        /// </summary>
        public List<FavoriteInfo> getFavoriteInfoList(List<string> favoriteFileNameList)
        {
            List<FavoriteInfo> result = new List<FavoriteInfo>();
            foreach (var one in favoriteFileNameList)
            {
                FavoriteInfo info = _database.getFavoriteInfo(one);
                result.Add(info);
            }

            return result;
        }


        /// <summary>
        /// Returns only the connection-instrument channel infos of one screen file.
        /// </summary>
        public List<CiChannelInfo> getChannelInfoListOfScreen(string screenFileName)
        {
            return _database.getOnlyCiChannelInfoSetOfScreenFile(screenFileName);
        }

        /// <summary>
        /// Merges the channel infos of every screen used by the script and keeps the first entry
        /// for each CiChannelIndex. Example: screen A with indices 0 and 1, then screen B with 1
        /// and 2, gives 0 and 1 from A and 2 from B.
        /// </summary>
        public List<CiChannelInfo> getChannelInfoListOfScript(string scriptFileName)
        {
            Trace.WriteLine("getChannelInfoListOfScript 000 ");
            List<string> screenFileNames = _database.getScreenFileNamesOfScriptFile(scriptFileName);
            List<CiChannelInfo> result = new List<CiChannelInfo>();
            foreach (var item in screenFileNames)
            foreach (var cii in _database.getOnlyCiChannelInfoSetOfScreenFile(item))
                if (result.Count == 0 || !result.Exists(ch => ch.CiChannelIndex == cii.CiChannelIndex))
                    // only add new ChannelInfo-s to the list
                    result.Add(cii);

            Trace.WriteLine("getChannelInfoListOfScript 999 ");
            return result;
        }

        /* ========================================= PUBLIC IF: WELDEZO CONTROL  =================================*/

        public void startWeldezoMeasurement()
        {
            Trace.WriteLine("WeldezoManager.startWeldezoMeasurement : 000");
            // Returns silently when the application is not running. Otherwise it starts the
            // measurement, returns focus to the parent window and restores the cursor.
            if (IsWeldezoRunning == false)
                return;
            _windowController.measurementStart();
            Trace.WriteLine("WeldezoManager.startWeldezoMeasurement 010 : Activate parent window");
            _windowController.activate(_parentWindowHandle);
            // _cursorPos is the position saved in prepareWeldezoForRecording; without that call it
            // is the default point (0, 0).
            Cursor.Position = _cursorPos;
        }

        public void stopWeldezoMeasurement()
        {
            Trace.WriteLine("WeldezoManager.stopWeldezoMeasurement : 000");
            // Unlike stopAndCloseWeldezoMeasurement, a plain stop does not activate the parent
            // window.
            if (IsWeldezoRunning) _windowController.measurementStop();
            Trace.WriteLine("WeldezoManager.stopWeldezoMeasurement : 999");
        }

        public void closeWeldezo()
        {
            _windowController.closeWELDEZO();
        }

        /// <summary>
        /// Ends every process with the executable's name, not only the one this manager launched.
        /// It waits for each to exit before releasing its handle, and with no match the loop is
        /// skipped.
        /// </summary>
        public void killWeldezo()
        {
            Trace.WriteLine($"{DateTime.Now}: WeldezoManager.killWeldezo 000");
            const string processName = "MainApplication";
            Process[] pName = Process.GetProcessesByName(processName);
            Trace.WriteLine($"{DateTime.Now}: WeldezoManager.killWeldezo 050 : Search for Biograph Infiniti process :  {pName.Length} process(es) with name {processName} found");
            foreach (Process p in pName)
            {
                Trace.WriteLine($"{DateTime.Now}: WeldezoManager.killWeldezo 060 : KILL PROCESS!");
                p.Kill();
                // Waiting here means the process is gone before prepareWeldezoForRecording
                // launches a new one.
                p.WaitForExit();
                p.Dispose();
            }
            Trace.WriteLine($"{DateTime.Now}: WeldezoManager.killWeldezo 999");
        }

        /// <summary>
        /// Pause, freeze and resume are skipped without notice when the application is not running.
        /// </summary>
        public void pauseWeldezoMeasurement()
        {
            if (IsWeldezoRunning)
                _windowController.measurementPause();
        }

        public void freezeWeldezoMeasurement()
        {
            if (IsWeldezoRunning)
                _windowController.measurementFreeze();
        }

        public void resumeWeldezoMeasurement()
        {
            if (IsWeldezoRunning)
                _windowController.measurementResume();
        }

        /// <summary>
        /// Blocking call that runs on the caller's thread. It resets Error, rejects a null
        /// favorite, gives a running instance up to about 2 seconds to exit, ends what is left,
        /// makes sure the given person is the active client, stores the screen size in the
        /// favorite, launches the executable and polls every 100 ms. After about 10 seconds without
        /// completion it returns with no exception, so success shows only through IsConnected or
        /// ConnectionState afterwards.
        /// </summary>
        public void prepareWeldezoForRecording(string favoriteFileName, string firstName, string lastName,
            DateTime birthday, IntPtr parentWindowHandle, int screenWidth, int screenHeight)
        {
            Trace.WriteLine("WeldezoManager.prepareWeldezoForRecording 000");
            Error = WeldezoManagerError.None;

            // A null name sets Error without raising ErrorOccured and throws before any other
            // state is touched.
            if (favoriteFileName == null)
            {
                Error = WeldezoManagerError.NoFavoriteFileName;
                throw new Exception("NoFavoriteFileName");
            }

            _parentWindowHandle = parentWindowHandle;

            // if WELDEZO is already running then wait for it to shut down before it is killed.
            if (IsWeldezoRunning)
                for (int i = 0, ii = 20; i < ii; i++) // 2 sec timeout
                {
                    // The loop ends early once the application is gone; after 20 sleeps of 100 ms
                    // it gives up waiting.
                    System.Threading.Thread.Sleep(100);
                    if (IsWeldezoRunning == false)
                        break;
                }

            // Runs whether or not the wait succeeded, so no earlier instance stays alive into the
            // new launch.
            killWeldezo();

            /* set active client .... */
            BgcClient active = _database.getActiveClient();
            // The active client changes only if no client is active or any of first name, last
            // name or birthday differ; all three must match exactly.
            if (active == null || active.FirstName != firstName || active.LastName != lastName ||
                active.Birthday != birthday)
            {
                BgcClientList clients = _database.getClients();
                // An existing client with the same three fields is reused, taking the first match.
                // Otherwise a new client with ID 0 is inserted by ref, and the ID read back from
                // it is made active.
                if (clients.Exists(cl => cl.FirstName == firstName && cl.LastName == lastName && cl.Birthday == birthday))
                {
                    BgcClient newClient = clients.Find(cl => cl.FirstName == firstName
                                                             && cl.LastName == lastName &&
                                                             cl.Birthday == birthday);
                    _database.setActiveClient(newClient.ID);
                }
                else
                {
                    BgcClient newClient = new BgcClient(0, firstName, lastName, birthday);
                    _database.insertNewClient(ref newClient);
                    _database.setActiveClient(newClient.ID);
                }
            }

            // Stored before launch, because the same favorite file is then passed to the new
            // process.
            _database.setScreenSizeForScreenInFavorite(favoriteFileName, screenWidth, screenHeight);

            // Saved here and restored once a poll step completes preparation.
            _cursorPos = Cursor.Position;
            // Must be set before the poll loop, which runs only while this flag stays true.
            _waitForPreparingWeldezo = true;
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // The path is fixed here and does not use WeldezoInstallationPath.
            startInfo.FileName = "C:\\Program Files (x86)\\Thought Technology\\Infiniti\\MainApplication.exe";
            startInfo.WorkingDirectory = "C:\\Program Files (x86)\\Thought Technology\\Infiniti";
            // The favorite file name is the only command-line argument.
            startInfo.Arguments = favoriteFileName;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            _weldezoProcess = Process.Start(startInfo);

            // Called after launch and before the first poll step below.
            _windowController.initPrepareWeldezoForRecording();

            Trace.WriteLine("WeldezoManager.prepareWeldezoForRecording 500");
            DateTime t0 = DateTime.Now;
            // The timer handler is called directly on this thread with null arguments every 100
            // ms. It clears the flag on success or throws on known start errors, and the 10-second
            // check is the only other exit. Example: if completion never comes, about 100 steps
            // run before the loop breaks.
            while (_waitForPreparingWeldezo)
            {
                System.Threading.Thread.Sleep(100);
                timerPrepareWeldezoForRecordingEvent(null, null);
                TimeSpan elapsed = DateTime.Now.Subtract(t0);
                if (elapsed.TotalSeconds > 10)
                    break;
            }

            Trace.WriteLine("WeldezoManager.prepareWeldezoForRecording 999");
        }

        /// <summary>
        /// One preparation step. Known error messages from the window controller are mapped to a
        /// WeldezoManagerError, raised through ErrorOccured and thrown again as a new Exception
        /// with the same message, which ends prepareWeldezoForRecording. An exception with any
        /// other message is swallowed, and the step goes on with complete still false.
        /// </summary>
        private void timerPrepareWeldezoForRecordingEvent(object sender, ElapsedEventArgs e)
        {
            bool complete = false;

            try
            {
                complete = _windowController.timerPrepareWeldezoForRecordingEvent();
            }
            catch (Exception ex)
            {
                if (ex.Message == "WELDEZO_AutoStartNoSensorError")
                {
                    Error = WeldezoManagerError.AutoStartNoSensorError;
                    OnError(new WeldezoManagerErrorEventArgs(Error.ToString()));
                    throw new Exception(ex.Message);
                }
                else if (ex.Message == "WELDEZO_AutoStartWrongSensors")
                {
                    Error = WeldezoManagerError.AutoStartWrongSensors;
                    OnError(new WeldezoManagerErrorEventArgs(Error.ToString()));
                    throw new Exception(ex.Message);
                }
                else if (ex.Message == "WELDEZO_AutoStartNoEncoderSerial")
                {
                    Error = WeldezoManagerError.AutoStartNoEncoderSerial;
                    OnError(new WeldezoManagerErrorEventArgs(Error.ToString()));
                    throw new Exception(ex.Message);
                }
                else if (ex.Message == "WELDEZO_RuntimeError")
                {
                    Error = WeldezoManagerError.AutoStartRuntimeError;
                    OnError(new WeldezoManagerErrorEventArgs(Error.ToString()));
                    throw new Exception(ex.Message);
                }
            }


            // Any error code other than None from the window controller is reported as
            // AutoStartWrongSensors, whatever the code is. It is raised again on every step while
            // the code persists, and polling continues.
            if (_windowController.ErrorCode != WeldezoWindowController.WeldezoManagerError.None)
            {
                Error = WeldezoManagerError.AutoStartWrongSensors;
                OnError(new WeldezoManagerErrorEventArgs(Error.ToString()));
            }

            // On completion the server connection is made, and failure is thrown as fatal. Focus,
            // cursor and the loop flag are handled only after a successful connect, so a completed
            // start without a connection never ends the loop normally.
            if (complete)
            {
                if (_connectionInstrument.connectServer() == false)
                {
                    Error = WeldezoManagerError.NoConnectionToConnectionInstrumentError;
                    OnError(new WeldezoManagerErrorEventArgs(Error.ToString()));
                    throw new Exception("WELDEZO_NoConnectionToConnectionInstrumentError");
                }

                _windowController.activate(_parentWindowHandle);

                Cursor.Position = _cursorPos;

                // WELDEZO is prepared properly.
                _waitForPreparingWeldezo = false;
            }
        }

        public bool hasActiveScriptConnectionInstrument(string connectionInstrumentTarget)
        {
            // return true, if at least one CI in active script equals connectionInstrumentTarget.
            string activeScriptFileName = getActiveScriptFileName();
            // Reads the active script name again on each call before asking the database.
            return _database.hasScriptConnectionInstrument(activeScriptFileName, connectionInstrumentTarget);
        }

        public bool hasActiveScreenConnectionInstrument(string connectionInstrumentTarget)
        {
            // return true, if screen has at least one CI equals connectionInstrumentTarget.
            string activeScreen01FileName = getActiveScreen01FileName();
            // Uses the first active screen's file name, read again on each call.
            return _database.hasScreenConnectionInstrument(activeScreen01FileName, connectionInstrumentTarget);
        }
    }

    /* ****************************************************************************************************************
                    Internal Resources
        **************************************************************************************************************** */

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder",
        "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    internal class WeldezoManagerRessource
    {
        /// <summary>
        /// Created on first ResourceManager access and reused after that.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until WeldezoLanguage assigns it. GetString with a null culture falls back to the
        /// current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance",
            "CA1811:AvoidUncalledPrivateCode")]
        internal WeldezoManagerRessource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState
            .Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name is this class's namespace-qualified name, looked up in this
                    // class's own assembly.
                    global::System.Resources.ResourceManager temp =
                        new global::System.Resources.ResourceManager("WeldezoManagerDll.WeldezoManagerRessource",
                            typeof(WeldezoManagerRessource).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState
            .Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Title keywords used by SessionType: _1 marks a script, and _2a or _2b a free session.
        /// </summary>
        internal static string WeldezoManager_1 => ResourceManager.GetString("WeldezoManager_1", resourceCulture);

        internal static string WeldezoManager_2a => ResourceManager.GetString("WeldezoManager_2a", resourceCulture);

        internal static string WeldezoManager_2b => ResourceManager.GetString("WeldezoManager_2b", resourceCulture);

        /// <summary>
        /// The WeldezoWindowController strings use the same culture, so setting it through
        /// WeldezoLanguage affects them too; WeldezoManager reads none of them.
        /// </summary>
        internal static string WeldezoWindowController_1 => ResourceManager.GetString("WeldezoWindowController_1", resourceCulture);

        internal static string WeldezoWindowController_10
        {
            get { return ResourceManager.GetString("WeldezoWindowController_10", resourceCulture); }
        }

        internal static string WeldezoWindowController_11
        {
            get { return ResourceManager.GetString("WeldezoWindowController_11", resourceCulture); }
        }

        internal static string WeldezoWindowController_12
        {
            get { return ResourceManager.GetString("WeldezoWindowController_12", resourceCulture); }
        }

        internal static string WeldezoWindowController_13
        {
            get { return ResourceManager.GetString("WeldezoWindowController_13", resourceCulture); }
        }

        internal static string WeldezoWindowController_14
        {
            get { return ResourceManager.GetString("WeldezoWindowController_14", resourceCulture); }
        }

        internal static string WeldezoWindowController_15
        {
            get { return ResourceManager.GetString("WeldezoWindowController_15", resourceCulture); }
        }

        internal static string WeldezoWindowController_16
        {
            get { return ResourceManager.GetString("WeldezoWindowController_16", resourceCulture); }
        }

        internal static string WeldezoWindowController_17
        {
            get { return ResourceManager.GetString("WeldezoWindowController_17", resourceCulture); }
        }

        internal static string WeldezoWindowController_18
        {
            get { return ResourceManager.GetString("WeldezoWindowController_18", resourceCulture); }
        }

        internal static string WeldezoWindowController_19
        {
            get { return ResourceManager.GetString("WeldezoWindowController_19", resourceCulture); }
        }

        internal static string WeldezoWindowController_2 => ResourceManager.GetString("WeldezoWindowController_2", resourceCulture);

        internal static string WeldezoWindowController_20
        {
            get { return ResourceManager.GetString("WeldezoWindowController_20", resourceCulture); }
        }

        internal static string WeldezoWindowController_21a
        {
            get { return ResourceManager.GetString("WeldezoWindowController_21a", resourceCulture); }
        }

        internal static string WeldezoWindowController_21b
        {
            get { return ResourceManager.GetString("WeldezoWindowController_21b", resourceCulture); }
        }

        internal static string WeldezoWindowController_22
        {
            get { return ResourceManager.GetString("WeldezoWindowController_22", resourceCulture); }
        }

        internal static string WeldezoWindowController_23
        {
            get { return ResourceManager.GetString("WeldezoWindowController_23", resourceCulture); }
        }

        internal static string WeldezoWindowController_24
        {
            get { return ResourceManager.GetString("WeldezoWindowController_24", resourceCulture); }
        }

        internal static string WeldezoWindowController_25
        {
            get { return ResourceManager.GetString("WeldezoWindowController_25", resourceCulture); }
        }

        internal static string WeldezoWindowController_26
        {
            get { return ResourceManager.GetString("WeldezoWindowController_26", resourceCulture); }
        }

        internal static string WeldezoWindowController_27
        {
            get { return ResourceManager.GetString("WeldezoWindowController_27", resourceCulture); }
        }

        internal static string WeldezoWindowController_28
        {
            get { return ResourceManager.GetString("WeldezoWindowController_28", resourceCulture); }
        }

        internal static string WeldezoWindowController_3
        {
            get { return ResourceManager.GetString("WeldezoWindowController_3", resourceCulture); }
        }

        internal static string WeldezoWindowController_4 => ResourceManager.GetString("WeldezoWindowController_4", resourceCulture);

        internal static string WeldezoWindowController_5 => ResourceManager.GetString("WeldezoWindowController_5", resourceCulture);

        internal static string WeldezoWindowController_6 => ResourceManager.GetString("WeldezoWindowController_6", resourceCulture);

        internal static string WeldezoWindowController_7 => ResourceManager.GetString("WeldezoWindowController_7", resourceCulture);

        internal static string WeldezoWindowController_8 => ResourceManager.GetString("WeldezoWindowController_8", resourceCulture);

        /// <summary>
        /// Every string getter calls ResourceManager again; no string is cached in this class.
        /// </summary>
        internal static string WeldezoWindowController_9 => ResourceManager.GetString("WeldezoWindowController_9", resourceCulture);
    }
}
