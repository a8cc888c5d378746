/*
 * Event data wrapping the SteamServerConnectFailure message for a failed connection to Steam
 * servers.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Interop.Steamworks;

    public class SteamServerConnectFailureEventArgs : EventArgs
    {
        public SteamServerConnectFailureEventArgs(SteamServerConnectFailure message)
        {
            this.Message = message;
        }

        public SteamServerConnectFailure Message { get; private set; }
    }
}
