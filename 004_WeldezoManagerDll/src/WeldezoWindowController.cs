using System;
using System.Diagnostics;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace WeldezoManagerDll
{
    /// <summary>
    /// Watches the WELDEZO host program through its process ("MainApplication") and the title of
    /// its main window, and reports the window state to WeldezoManager. Written from
    /// WeldezoManager's calls. It makes no user32 calls: pressing the host's buttons (start, stop,
    /// pause, freeze, resume) needs Windows UI automation, so those commands only write a trace
    /// line while the host runs. With no host program on the machine the state is
    /// WeldezoIsNotRunning.
    /// </summary>
    internal class WeldezoWindowController : IDisposable
    {
        private const string ProcessName = "MainApplication";

        public enum TWeldezoState { WeldezoIsNotRunning, WeldezoIsRunning, ScreenOpen }

        public enum WeldezoManagerError { None }

        public class WindowStateChangedEventArgs : EventArgs
        {
            public TWeldezoState WeldezoState { get; private set; }

            public WindowStateChangedEventArgs(TWeldezoState weldezoState)
            {
                WeldezoState = weldezoState;
            }
        }

        public event EventHandler<WindowStateChangedEventArgs> WindowStateChanged;

        // The state is polled, since the host's windows send nothing to this program.
        private Timer _stateTimer = new Timer(500);
        private TWeldezoState _lastState;

        public WeldezoWindowController()
        {
            _lastState = WeldezoState;
            _stateTimer.Elapsed += (s, e) =>
            {
                TWeldezoState state = WeldezoState;
                if (state == _lastState)
                    return;
                _lastState = state;
                WindowStateChanged?.Invoke(this, new WindowStateChangedEventArgs(state));
            };
            _stateTimer.Start();
        }

        public void Dispose()
        {
            _stateTimer.Dispose();
        }

        public WeldezoManagerError ErrorCode { get; private set; }

        public TWeldezoState WeldezoState
        {
            get
            {
                if (!isWeldezoRunning())
                    return TWeldezoState.WeldezoIsNotRunning;
                return getScreenWindowTitle() != null ? TWeldezoState.ScreenOpen : TWeldezoState.WeldezoIsRunning;
            }
        }

        public static bool isWeldezoRunning()
        {
            return Process.GetProcessesByName(ProcessName).Length > 0;
        }

        /// <summary>
        /// Title of the host's main window while a screen is open in it, else null.
        /// </summary>
        public string getScreenWindowTitle()
        {
            string title = getMainWindowTitle();
            return title != null && title.Contains(WeldezoManagerRessource.WeldezoWindowController_2) ? title : null;
        }

        private static string getMainWindowTitle()
        {
            foreach (Process p in Process.GetProcessesByName(ProcessName))
                if (!string.IsNullOrEmpty(p.MainWindowTitle))
                    return p.MainWindowTitle;
            return null;
        }

        /// <summary>
        /// Brings this program's own window (the parent handed to prepareWeldezoForRecording) back
        /// to the front.
        /// </summary>
        public void activate(IntPtr windowHandle)
        {
            (Control.FromHandle(windowHandle) as Form)?.Activate();
        }

        public void measurementStart() { pressHostButton(WeldezoManagerRessource.WeldezoWindowController_7); }
        public void measurementStop() { pressHostButton(WeldezoManagerRessource.WeldezoWindowController_8); }
        public void measurementPause() { pressHostButton(WeldezoManagerRessource.WeldezoWindowController_9); }
        public void measurementFreeze() { pressHostButton(WeldezoManagerRessource.WeldezoWindowController_10); }
        public void measurementResume() { pressHostButton(WeldezoManagerRessource.WeldezoWindowController_11); }

        private void pressHostButton(string caption)
        {
            if (isWeldezoRunning())
                Trace.WriteLine($"WeldezoWindowController: button '{caption}' of the host program needs Windows UI automation; not pressed");
        }

        /// <summary>
        /// Asks every host process to close its main window, as its close box would.
        /// </summary>
        public void closeWELDEZO()
        {
            foreach (Process p in Process.GetProcessesByName(ProcessName))
                p.CloseMainWindow();
        }

        public void stopAndCloseWeldezoMeasurement()
        {
            measurementStop();
            closeWELDEZO();
        }

        public void initPrepareWeldezoForRecording()
        {
            ErrorCode = WeldezoManagerError.None;
        }

        /// <summary>
        /// One poll while the host starts with a favorite: true once its screen is open. An error
        /// window of the host throws the message WeldezoManager knows.
        /// </summary>
        public bool timerPrepareWeldezoForRecordingEvent()
        {
            string title = getMainWindowTitle();
            if (title != null)
            {
                if (title.Contains(WeldezoManagerRessource.WeldezoWindowController_3))
                    throw new Exception("WELDEZO_AutoStartNoSensorError");
                if (title.Contains(WeldezoManagerRessource.WeldezoWindowController_4))
                    throw new Exception("WELDEZO_AutoStartWrongSensors");
                if (title.Contains(WeldezoManagerRessource.WeldezoWindowController_5))
                    throw new Exception("WELDEZO_AutoStartNoEncoderSerial");
                if (title.Contains(WeldezoManagerRessource.WeldezoWindowController_6))
                    throw new Exception("WELDEZO_RuntimeError");
            }
            return WeldezoState == TWeldezoState.ScreenOpen;
        }
    }
}
