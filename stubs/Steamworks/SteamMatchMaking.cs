// Stand-in for the Steam client: lobbies kept in memory. The local user owns the lobbies it
// creates; joining adds it to a lobby's members.
namespace Cyrotor.Interop.Steamworks
{
    using System.Collections.Generic;

    public class SteamMatchMaking
    {
        private const ulong LobbyAccountType = 0x0186000000000000UL;

        private readonly Dictionary<SteamID, List<SteamID>> membersByLobby = new Dictionary<SteamID, List<SteamID>>();

        public enum ELobbyType
        {
            k_ELobbyTypePrivate = 0,
            k_ELobbyTypeFriendsOnly = 1,
            k_ELobbyTypePublic = 2,
        }

        /// <summary>
        /// lobbyType is ignored, and the lobby exists on return with no LobbyCreated posted; Steam
        /// creates lobbies asynchronously and reports them through that callback.
        /// </summary>
        public SteamID CreateLobby(ELobbyType lobbyType)
        {
            SteamID steamIDLobby = new SteamID(LobbyAccountType + (ulong)this.membersByLobby.Count + 1UL);
            this.membersByLobby.Add(steamIDLobby, new List<SteamID> { SteamAPI.LocalUserSteamID });
            return steamIDLobby;
        }

        public SteamID GetLobbyOwner(SteamID steamIDLobby)
        {
            List<SteamID> members;
            return this.membersByLobby.TryGetValue(steamIDLobby, out members) ? members[0] : SteamID.Zero;
        }

        public bool JoinLobby(SteamID steamIDLobby)
        {
            List<SteamID> members;
            if (!this.membersByLobby.TryGetValue(steamIDLobby, out members))
            {
                return false;
            }

            if (!members.Contains(SteamAPI.LocalUserSteamID))
            {
                members.Add(SteamAPI.LocalUserSteamID);
            }

            return true;
        }
    }
}
