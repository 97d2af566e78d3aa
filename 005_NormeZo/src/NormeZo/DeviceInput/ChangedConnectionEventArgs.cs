/*
 * Carries the InputDataConnectionView.ChangeMode value that goes with a connection-change
 * notification.
 */
using System;

namespace NormeZo.DeviceInput
{
    public class ChangedConnectionEventArgs : System.EventArgs
    {
        public ChangedConnectionEventArgs(InputDataConnectionView.ChangeMode mode)
        {
            ChangeMode = mode;
        }

        public InputDataConnectionView.ChangeMode ChangeMode{get; private set;}
    }
}
