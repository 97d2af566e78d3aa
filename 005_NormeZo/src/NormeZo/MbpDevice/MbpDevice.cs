/*
 * Declares the calibration steps, ordered from None to Finished, and the handler signature for
 * data-received events.
 */
using AreaByPath.Geometry;
using System.IO.Ports;

namespace NormeZo.MbpDevice
{
    public enum CalibrationState { None, Start, Origin, HumanOrigin, TopLeft, BottomRight, Finished };

    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);
}
