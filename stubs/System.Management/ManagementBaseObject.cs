// Stand-in for WMI (System.Management) on Linux: one WMI object, its properties by name.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject()
        {
        }

        public object this[string propertyName]
        {
            get { return _properties[propertyName]; }
            internal set { _properties[propertyName] = value; }
        }
    }
}
