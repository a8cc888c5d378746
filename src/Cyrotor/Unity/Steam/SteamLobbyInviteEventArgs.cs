/*
 * Wraps a LobbyInvite message in EventArgs, assigned once by the constructor, read-only outside.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyInviteEventArgs : System.EventArgs
	{
		public SteamLobbyInviteEventArgs(LobbyInvite message)
		{
			this.Message = message;
		}

		public LobbyInvite Message { get; private set; }
	}
}
