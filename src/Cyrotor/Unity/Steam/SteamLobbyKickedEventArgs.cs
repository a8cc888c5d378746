/*
 * Carries a LobbyKicked message as EventArgs so standard .NET event handlers can receive it.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyKickedEventArgs : System.EventArgs
	{
		public SteamLobbyKickedEventArgs(LobbyKicked message)
		{
			this.Message = message;
		}

		public LobbyKicked Message { get; private set; }
	}
}
