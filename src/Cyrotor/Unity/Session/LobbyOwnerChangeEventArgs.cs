/*
 * Pairs a lobby's Steam ID with the owner ID reported for it; both are set once when the event is
 * built.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyOwnerChangeEventArgs : EventArgs
    {
        public LobbyOwnerChangeEventArgs(SteamID steamIDLobby, SteamID steamIDLobbyOwner)
        {
            this.SteamIDLobby = steamIDLobby;
            this.SteamIDLobbyOwner = steamIDLobbyOwner;
        }

        public SteamID SteamIDLobby { get; private set; }

        public SteamID SteamIDLobbyOwner { get; private set; }
    }
}
