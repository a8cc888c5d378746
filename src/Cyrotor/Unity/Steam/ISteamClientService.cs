/*
 * A service whose one event passes on Steam's peer-to-peer session requests.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Unity.Framework;

    public interface ISteamClientService : IService
    {
        event EventHandler<P2PSessionRequestEventArgs> ClientP2PSessionRequest;
    }
}
