/*
 * Event data wrapping the SteamServersConnected message for an established connection to Steam
 * servers.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Interop.Steamworks;

    public class SteamServersConnectedEventArgs : EventArgs
    {
        public SteamServersConnectedEventArgs(SteamServersConnected message)
        {
            this.Message = message;
        }

        public SteamServersConnected Message { get; private set; }
    }
}
