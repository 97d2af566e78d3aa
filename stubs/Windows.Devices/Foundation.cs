// Stand-in for the WinRT type Windows.Foundation.TypedEventHandler (the HEG tab's device
// watcher and characteristic events are of this type).
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
