/*
 * Carries the Steam ID of the lobby that was entered, fixed at construction.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyEnterEventArgs : EventArgs
    {
        public LobbyEnterEventArgs(SteamID steamIDLobby)
        {
            this.SteamIDLobby = steamIDLobby;
        }

        public SteamID SteamIDLobby { get; private set; }
    }
}
