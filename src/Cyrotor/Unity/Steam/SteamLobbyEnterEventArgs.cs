/*
 * Wraps a LobbyEnter message in EventArgs for delivery through standard .NET event handlers.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyEnterEventArgs : System.EventArgs
	{
		public SteamLobbyEnterEventArgs(LobbyEnter message)
		{
			this.Message = message;
		}

		public LobbyEnter Message { get; private set; }
	}
}
