/*
 * Event data wrapping the SteamShutdown message for a shutdown request from Steam.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Interop.Steamworks;

    public class SteamShutdownRequestedEventArgs : EventArgs
    {
        public SteamShutdownRequestedEventArgs(SteamShutdown message)
        {
            this.Message = message;
        }

        public SteamShutdown Message { get; private set; }
    }
}
