/*
 * Carries one MainWindow.UpdateState value to event handlers; the value is fixed at construction.
 */
using System;

namespace FDSetup
{
    public class UpdateStateEventArgs : EventArgs
    {
        public UpdateStateEventArgs(MainWindow.UpdateState state)
        {
            State = state;
        }

        public MainWindow.UpdateState State { get; private set; }
    }
}
