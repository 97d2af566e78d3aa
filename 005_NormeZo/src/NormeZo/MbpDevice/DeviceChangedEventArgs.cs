/*
 * Holds a window message identifier and its two parameters; the constructor takes them in the
 * order message, WParam, LParam.
 */
using System;

namespace NormeZo.MbpDevice
{
  public class DeviceChangedEventArgs : EventArgs
  {
    public IntPtr WParam { get; private set; }

    public IntPtr LParam { get; private set; }

    public int Msg { get; private set; }

    public DeviceChangedEventArgs(int m, IntPtr w, IntPtr l)
    {
      Msg = m;
      LParam = l;
      WParam = w;
    }
  }
}
