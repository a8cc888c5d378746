/*
 * Event data telling whether a cursor was activated (true) or deactivated (false).
 */
#region Using Directives

using System;

#endregion Using Directives

namespace Cyrotor.Unity.View
{
    public class CursorActivateEventArgs : EventArgs
    {
        public CursorActivateEventArgs(bool active)
        {
            Active = active;
        }

        public bool Active { get; private set; }
    }
}
