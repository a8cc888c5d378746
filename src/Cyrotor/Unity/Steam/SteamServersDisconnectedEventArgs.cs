/*
 * Event data wrapping the SteamServersDisconnected message for a lost connection to Steam servers.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Interop.Steamworks;

    public class SteamServersDisconnectedEventArgs : EventArgs
    {
        public SteamServersDisconnectedEventArgs(SteamServersDisconnected message)
        {
            this.Message = message;
        }

        public SteamServersDisconnected Message { get; private set; }
    }
}
