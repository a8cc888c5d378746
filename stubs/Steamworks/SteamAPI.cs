// Stand-in for the Steam client: its entry point. One local user on this machine, whose
// interfaces exist only while Steam runs; whether it runs is a setting. Callbacks are posted in
// this process and delivered to the registered delegates by RunCallbacks.
namespace Cyrotor.Interop.Steamworks
{
    using System;
    using System.Collections.Generic;

    public static class SteamAPI
    {
        // Setting: whether the Steam client runs on this machine (environment STEAM_RUNNING=0 says it does not).
        public static bool SteamRunning = Environment.GetEnvironmentVariable("STEAM_RUNNING") != "0";

        // Setting: the local user's account.
        public static SteamID LocalUserSteamID = new SteamID(76561197960265729UL);

        private static readonly List<Callback> callbacks = new List<Callback>();

        private static readonly Queue<object> pendingMessages = new Queue<object>();

        public static SteamApps SteamApps { get; private set; }

        // No game server runs on this machine: nothing in the project starts one.
        public static SteamGameServer SteamGameServer { get; private set; }

        public static SteamNetworking SteamGameServerNetworking { get; private set; }

        public static SteamMatchMaking SteamMatchMaking { get; private set; }

        public static SteamNetworking SteamNetworking { get; private set; }

        public static SteamUser SteamUser { get; private set; }

        public static SteamUserStats SteamUserStats { get; private set; }

        public static bool Init()
        {
            Shutdown();
            if (SteamRunning)
            {
                SteamApps = new SteamApps();
                SteamMatchMaking = new SteamMatchMaking();
                SteamNetworking = new SteamNetworking(LocalUserSteamID);
                SteamUser = new SteamUser(LocalUserSteamID);
                SteamUserStats = new SteamUserStats();
            }

            return SteamRunning;
        }

        public static void Shutdown()
        {
            SteamApps = null;
            SteamMatchMaking = null;
            SteamNetworking = null;
            SteamUser = null;
            SteamUserStats = null;
            callbacks.Clear();
            pendingMessages.Clear();
        }

        public static Callback RegisterP2PSessionRequestDelegate(P2PSessionRequestCallback callback, bool gameServer)
        {
            return Register(typeof(P2PSessionRequest), callback, gameServer);
        }

        public static Callback RegisterUserStatsReceivedDelegate(UserStatsReceivedCallback callback, bool gameServer)
        {
            return Register(typeof(UserStatsReceived), callback, gameServer);
        }

        public static void RunCallbacks()
        {
            while (pendingMessages.Count > 0)
            {
                object message = pendingMessages.Dequeue();
                foreach (Callback callback in callbacks.ToArray())
                {
                    // Every message comes from the client: no game server runs here.
                    if (!callback.GameServer && callback.MessageType == message.GetType())
                    {
                        callback.Handler.DynamicInvoke(message);
                    }
                }
            }
        }

        internal static void Post(object message)
        {
            if (SteamRunning)
            {
                pendingMessages.Enqueue(message);
            }
        }

        internal static void Unregister(Callback callback)
        {
            callbacks.Remove(callback);
        }

        private static Callback Register(Type messageType, Delegate handler, bool gameServer)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            Callback callback = new Callback { MessageType = messageType, Handler = handler, GameServer = gameServer };
            callbacks.Add(callback);
            return callback;
        }
    }
}
