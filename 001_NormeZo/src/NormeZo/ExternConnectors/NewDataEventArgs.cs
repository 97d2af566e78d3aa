using System;
using System.Linq;
using System.Drawing;

namespace NormeZo.ExternConnectors
{
    /// <summary>
    /// DataEventArgs handles the  MBP livedata system
    /// </summary>
    public class NewDataEventArgs: EventArgs 
	{
        /// <summary>
        /// Data retuning from the MBP "playBalance" mode
        /// </summary>
        public PointF Data { get; private set; }

        public int IxData { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [filtered data present].
        /// </summary>
        /// <value><c>true</c> if [filtered data present]; otherwise, <c>false</c>.</value>
        public bool FilteredDataPresent
        {
            get { return false; }
        }

        /// <summary>
        /// DataEventArgs constructor
        /// </summary>
        /// <param name="data"></param>
        public NewDataEventArgs(PointF data)
		{
            this.Data = data;
		}
        /// <summary>
        /// IxData is a running count of samples, starting at 1 after the first sample received. It
        /// is not reset by Connect.
        /// </summary>
        public NewDataEventArgs(int ixData, PointF data)
        {
            this.IxData = ixData;
            this.Data = data;
        }
	}
}
