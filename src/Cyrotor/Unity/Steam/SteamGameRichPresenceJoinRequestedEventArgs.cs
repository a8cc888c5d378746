/*
 * Carries a GameRichPresenceJoinRequested message as EventArgs; the constructor sets it and
 * subscribers can only read it.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamGameRichPresenceJoinRequestedEventArgs : System.EventArgs
	{
		public SteamGameRichPresenceJoinRequestedEventArgs(GameRichPresenceJoinRequested message)
		{
			this.Message = message;
		}

		public GameRichPresenceJoinRequested Message { get; private set; }
	}
}
