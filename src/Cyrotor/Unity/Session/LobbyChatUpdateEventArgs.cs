/*
 * Carries one lobby membership change, set in a single step: the lobby, the member whose state
 * changed, the member who caused it, and what kind of change it was. All values are fixed after
 * construction.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyChatUpdateEventArgs : EventArgs
    {
        public LobbyChatUpdateEventArgs(SteamID steamIDLobby, SteamID steamIDUserChanged, SteamID steamIDMakingChanges, LobbyChatUpdateStateChange chatMemberStateChange)
        {
            this.SteamIDLobby = steamIDLobby;
            this.SteamIDUserChanged = steamIDUserChanged;
            this.SteamIDMakingChanges = steamIDMakingChanges;
            this.ChatMemberStateChange = chatMemberStateChange;
        }

        public LobbyChatUpdateStateChange ChatMemberStateChange { get; private set; }

        public SteamID SteamIDLobby { get; private set; }

        public SteamID SteamIDMakingChanges { get; private set; }

        public SteamID SteamIDUserChanged { get; private set; }
    }
}
