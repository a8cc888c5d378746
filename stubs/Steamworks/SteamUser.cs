// Stand-in for the Steam client: the local user, the running application, and the game server
// type (no game server runs in this stand-in).
namespace Cyrotor.Interop.Steamworks
{
    public class SteamUser
    {
        internal SteamUser(SteamID steamID)
        {
            this.SteamID = steamID;
        }

        public SteamID SteamID { get; private set; }
    }

    public class SteamApps
    {
        // Setting: the language the user chose for the game in the Steam client.
        public static string CurrentGameLanguage = "english";

        public string GetCurrentGameLanguage()
        {
            return CurrentGameLanguage;
        }
    }

    public class SteamGameServer
    {
    }
}
