/*
 * Reports whether the Steam client API started, gives its apps and user interfaces, and raises an
 * event when Steam shuts down.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Interop.Steamworks;
    using Cyrotor.Unity.Framework;

    public interface ISteamService : IService
    {
        event EventHandler<SteamShutdownEventArgs> SteamShutdown;

        bool IsSteamRunning { get; }

        SteamApps SteamApps { get; }

        SteamUser SteamUser { get; }
    }
}
