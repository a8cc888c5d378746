/*
 * A service that raises an event for each Steam networking message received, with a separate event
 * for game-server messages, and registers the Message classes it handles.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Messaging;

    public interface ISteamNetworkingService : IService
    {
        event EventHandler<SteamNetworkingMessageReceivedEventArgs> MessageReceived;

        event EventHandler<SteamNetworkingMessageReceivedEventArgs> GameServerMessageReceived;

        void RegisterMessageClass<T>() where T : Message, new();
    }
}
