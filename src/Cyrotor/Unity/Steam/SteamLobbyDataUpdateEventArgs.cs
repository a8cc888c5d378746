/*
 * Carries a LobbyDataUpdate message as EventArgs; the private setter keeps subscribers from
 * replacing it.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyDataUpdateEventArgs : System.EventArgs
	{
		public SteamLobbyDataUpdateEventArgs(LobbyDataUpdate message)
		{
			this.Message = message;
		}

		public LobbyDataUpdate Message { get; private set; }
	}
}
