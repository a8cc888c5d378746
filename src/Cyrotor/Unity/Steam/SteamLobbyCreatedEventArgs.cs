/*
 * Wraps a LobbyCreated message in EventArgs, set by the constructor and exposed read-only.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyCreatedEventArgs : System.EventArgs
	{
		public SteamLobbyCreatedEventArgs(LobbyCreated message)
		{
			this.Message = message;
		}

		public LobbyCreated Message { get; private set; }
	}
}
