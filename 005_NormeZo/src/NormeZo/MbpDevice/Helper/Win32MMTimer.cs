using System;
using System.Threading;

namespace NormeZo.MbpDevice.Helper
{
    /// <summary>
    /// Periodic timer with the members of a Windows multimedia timer, run on a managed thread-pool
    /// timer so it works without winmm. Tick is raised every Period milliseconds on a pool thread.
    /// </summary>
    public class Win32MMTimer
    {
        public enum TimerMode { Periodic }

        private Timer _timer;

        public int Period { get; set; }

        /// <summary>
        /// Accuracy asked of the multimedia timer in milliseconds (0 = best); the managed timer has
        /// no such setting and keeps it only as a value.
        /// </summary>
        public int Resolution { get; set; }

        public TimerMode Mode { get; set; }

        public bool IsRunning { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            _timer = new Timer(timerCallback, null, Period, Period);
        }

        public void Stop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            _timer.Dispose();
            _timer = null;
        }

        private void timerCallback(object state)
        {
            if (IsRunning)
                Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
