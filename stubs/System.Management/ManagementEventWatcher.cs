// Stand-in for WMI (System.Management) on Linux: device-change events by polling /sys.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName;
        }

        public string QueryString { get; private set; }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs()
        {
        }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Watches "SELECT * FROM Win32_DeviceChangeEvent [WHERE EventType = 2|3]": polls the devices
    /// once a second and raises EventArrived on a pool thread when one arrived (2), left (3), or
    /// either (no condition).
    /// </summary>
    public class ManagementEventWatcher
    {
        private const int PollMilliseconds = 1000;

        private readonly int _eventType;
        private Timer _timer;
        private HashSet<string> _devices;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            Match m = Regex.Match(query.QueryString, @"^\s*SELECT\s+\*\s+FROM\s+Win32_DeviceChangeEvent(\s+WHERE\s+EventType\s*=\s*(\d+))?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new NotSupportedException("WMI stand-in: event query not supported: " + query.QueryString);
            _eventType = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
        }

        public void Start()
        {
            lock (this)
            {
                if (_timer != null)
                    return;
                _devices = SysDevices.Present();
                _timer = new Timer(poll, null, PollMilliseconds, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                if (_timer == null)
                    return;
                _timer.Dispose();
                _timer = null;
            }
        }

        private void poll(object state)
        {
            HashSet<string> now = SysDevices.Present();
            bool arrived = !now.IsSubsetOf(_devices);
            bool removed = !_devices.IsSubsetOf(now);
            _devices = now;

            if ((arrived && (_eventType == 0 || _eventType == 2)) || (removed && (_eventType == 0 || _eventType == 3)))
                EventArrived?.Invoke(this, new EventArrivedEventArgs());

            lock (this)
            {
                if (_timer != null)
                    _timer.Change(PollMilliseconds, Timeout.Infinite);
            }
        }
    }
}
