/*
 * Declares the signature for handlers that are raised with received data arguments.
 */
namespace NormeZo
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);
}
