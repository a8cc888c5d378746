/*
 * Carries the Steam ID of the lobby member whose data changed; the lobby itself is not included.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyMemberDataChangeEventArgs : EventArgs
    {
        public LobbyMemberDataChangeEventArgs(SteamID steamIDMember)
        {
            this.SteamIDMember = steamIDMember;
        }

        public SteamID SteamIDMember { get; private set; }
    }
}
