/*
 * Packages a LobbyChatUpdate message as EventArgs so standard .NET event handlers can receive it.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyChatUpdateEventArgs : System.EventArgs
	{
		public SteamLobbyChatUpdateEventArgs(LobbyChatUpdate message)
		{
			this.Message = message;
		}

		public LobbyChatUpdate Message { get; private set; }
	}
}
