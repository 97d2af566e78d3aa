using System;

namespace NormeZo
{
    /// <summary>
    /// One raw board sample as the board delivers it: both axes unsigned 16-bit, 0 marks a faulty frame.
    /// </summary>
    public class DataRecievedEventArgs : EventArgs
    {
        public UInt16 X { get; private set; }

        public UInt16 Y { get; private set; }

        public DataRecievedEventArgs(UInt16 x, UInt16 y)
        {
            X = x;
            Y = y;
        }
    }
}
