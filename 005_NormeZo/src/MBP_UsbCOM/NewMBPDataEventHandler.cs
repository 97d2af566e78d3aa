/*
 * Declares the signature for handlers that receive new MBP data arguments.
 */
namespace MBP_UsbCOM
{
    internal delegate void NewMBPDataEventHandler(object sender, NewMBPDataEventArgs args);
}
