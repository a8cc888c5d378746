/*
 * Event data for a lobby-list request: carries the received RequestLobbyList message and a flag
 * that is true when the request failed at the input/output level instead of returning data.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Cyrotor.Interop.Steamworks;

    public class SteamMatchMakingRequestLobbyListEventArgs : EventArgs
    {
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "io stands for InputOutput")]
        public SteamMatchMakingRequestLobbyListEventArgs(RequestLobbyList message, bool ioFailure)
        {
            this.Message = message;
            this.IoFailure = ioFailure;
        }

        public bool IoFailure { get; private set; }

        public RequestLobbyList Message { get; private set; }
    }
}
