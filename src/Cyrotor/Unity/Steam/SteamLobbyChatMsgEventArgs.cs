/*
 * Wraps a LobbyChatMsg message in EventArgs, assigned once by the constructor, read-only outside.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamLobbyChatMsgEventArgs : System.EventArgs
	{
		public SteamLobbyChatMsgEventArgs(LobbyChatMsg message)
		{
			this.Message = message;
		}

		public LobbyChatMsg Message { get; private set; }
	}
}
