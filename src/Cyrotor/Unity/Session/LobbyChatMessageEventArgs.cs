/*
 * Carries a lobby chat message and its sender's Steam ID; one constructor takes a ready SteamID
 * and the other wraps a raw 64-bit ID.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyChatMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves both Message and the sender unset.
        /// </summary>
        public LobbyChatMessageEventArgs()
        {
        }

        public LobbyChatMessageEventArgs(string message, SteamID steamIDUser)
        {
            this.Message = message;
            this.SteamIDUser = steamIDUser;
        }

        public LobbyChatMessageEventArgs(string message, ulong steamIDUser)
        {
            this.Message = message;
            this.SteamIDUser = new SteamID(steamIDUser);
        }

        public string Message { get; private set; }

        public SteamID SteamIDUser { get; private set; }
    }
}
