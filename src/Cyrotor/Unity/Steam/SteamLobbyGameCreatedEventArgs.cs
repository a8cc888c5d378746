/*
 * Packages a LobbyGameCreated message as EventArgs; only the constructor assigns it, so handlers
 * read it.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyGameCreatedEventArgs : EventArgs
	{
		public SteamLobbyGameCreatedEventArgs(LobbyGameCreated message)
		{
			this.Message = message;
		}

		public LobbyGameCreated Message { get; private set; }
	}
}
