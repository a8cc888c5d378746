/*
 * Holds what OpenSession settled for a session: its mode, its Steam lobby ID and whether this side
 * hosts it, all set once in the constructor.
 */
namespace Cyrotor.Unity.Session
{
    using Cyrotor.Interop.Steamworks;

    public class Session
    {
        public Session(SessionMode sessionMode, SteamID steamIDLobby, bool isHosting)
        {
            this.SessionMode = sessionMode;
            this.SteamIDLobby = steamIDLobby;
            this.IsHosting = isHosting;
        }

        public bool IsHosting { get; private set; }

        public SessionMode SessionMode { get; private set; }

        public SteamID SteamIDLobby { get; private set; }
    }
}
