using System;
using System.Linq;

namespace NormeZo.ExternConnectors
{
    /// <summary>
    /// DeviceChangedEventArgs handles the arrival/removal of MBP system
    /// </summary>
    public class DeviceChangedEventArgs: EventArgs 
	{
        /// <summary>
        /// WParam from the Windows arrival/removal  Broadcast
        /// </summary>
        public IntPtr WParam { get; private set; }

        /// <summary>
        /// LParam from the Windows arrival/removal  Broadcast
        /// </summary>
        public IntPtr LParam { get; private set; }

        /// <summary>
        /// MSG from the Windows arrival/removal  Broadcast
        /// </summary>
        public int Msg { get; private set; }

        /// <summary>
        /// DeviceChangedEventArgs constructor
        /// </summary>
        /// <param name="m"></param>
        /// <param name="w"></param>
        /// <param name="l"></param>
    public DeviceChangedEventArgs (int m, IntPtr w, IntPtr l) 
		{
            this.Msg = m;
            this.LParam = l;
            this.WParam = w;            
		}
	}
}
