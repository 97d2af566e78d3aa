// Stand-in for WMI (System.Management) on Linux: answers "SELECT * FROM Win32_SerialPort" from /sys.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _queryString;

        public ManagementObjectSearcher(string queryString)
        {
            _queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(_queryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (m.Success && string.Equals(m.Groups[1].Value, "Win32_SerialPort", StringComparison.OrdinalIgnoreCase))
                return new ManagementObjectCollection(SysDevices.SerialPorts());
            throw new NotSupportedException("WMI stand-in: query not supported: " + _queryString);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }
}
