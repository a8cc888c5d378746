/*
 * Converts a session mode into the Steamworks matchmaking lobby type, pairing private with
 * private, protected with friends-only and public with public.
 */
namespace Cyrotor.Unity.Session
{
    #region Namespaces
    using System;
    using Cyrotor.Interop.Steamworks;
    #endregion

    [Diagnostics.Tag("Session")]
    public static class SessionModeExtension
    {
        public static SteamMatchMaking.ELobbyType ToSteamMatchMakingLobbyType(this SessionMode sessionMode)
        {
            switch (sessionMode)
            {
                case SessionMode.Private:
                    return SteamMatchMaking.ELobbyType.k_ELobbyTypePrivate;

                case SessionMode.Protected:
                    return SteamMatchMaking.ELobbyType.k_ELobbyTypeFriendsOnly;

                case SessionMode.Public:
                    return SteamMatchMaking.ELobbyType.k_ELobbyTypePublic;

                // Any other value, such as an undefined integer cast to the enum, throws an
                // ArgumentException naming the parameter rather than falling back to a default
                // lobby type.
                default:
                    throw new ArgumentException(string.Format("There is no lobby type match for session mode '{0}'.", sessionMode.ToString()), "sessionMode");
            }
        }
    }
}
