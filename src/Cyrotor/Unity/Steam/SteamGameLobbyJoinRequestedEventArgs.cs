/*
 * Packages a GameLobbyJoinRequested message as EventArgs; only the constructor assigns it, so
 * handlers see it read-only.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamGameLobbyJoinRequestedEventArgs : EventArgs
	{
		public SteamGameLobbyJoinRequestedEventArgs(GameLobbyJoinRequested message)
		{
			this.Message = message;
		}

		public GameLobbyJoinRequested Message { get; private set; }
	}
}
