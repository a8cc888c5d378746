// Stand-in for the Steam client: callback registrations and the callback messages the project
// names. Only P2PSessionRequest and UserStatsReceived are ever posted by this stand-in.
namespace Cyrotor.Interop.Steamworks
{
    using System;
    using System.Collections.Generic;

    public delegate void P2PSessionRequestCallback(ref P2PSessionRequest message);

    public delegate void UserStatsReceivedCallback(ref UserStatsReceived message);

    public enum LobbyChatUpdateStateChange
    {
    }

    public struct P2PSessionRequest
    {
        public SteamID m_steamIDRemote;
    }

    public struct UserStatsReceived
    {
    }

    public struct GameLobbyJoinRequested
    {
    }

    public struct GameOverlayActivated
    {
    }

    public struct GameRichPresenceJoinRequested
    {
    }

    public struct LobbyChatMsg
    {
    }

    public struct LobbyChatUpdate
    {
    }

    public struct LobbyCreated
    {
    }

    public struct LobbyDataUpdate
    {
    }

    public struct LobbyEnter
    {
    }

    public struct LobbyGameCreated
    {
    }

    public struct LobbyInvite
    {
    }

    public struct LobbyKicked
    {
    }

    public struct P2PSessionConnectFail
    {
    }

    public struct PersonaStateChange
    {
    }

    public struct RequestLobbyList
    {
    }

    public struct SteamServerConnectFailure
    {
    }

    public struct SteamServersConnected
    {
    }

    public struct SteamServersDisconnected
    {
    }

    public struct SteamShutdown
    {
    }

    public struct ValidateAuthTicketResponse
    {
    }

    // One delegate registered for one kind of callback message.
    public class Callback
    {
        internal Type MessageType;

        internal Delegate Handler;

        internal bool GameServer;
    }

    // The registrations one owner keeps, to unregister them together.
    public class Callbacks
    {
        private readonly List<Callback> callbacks = new List<Callback>();

        public void Bind(Callback callback)
        {
            this.callbacks.Add(callback);
        }

        public void UnbindAll()
        {
            foreach (Callback callback in this.callbacks)
            {
                SteamAPI.Unregister(callback);
            }

            this.callbacks.Clear();
        }
    }
}
