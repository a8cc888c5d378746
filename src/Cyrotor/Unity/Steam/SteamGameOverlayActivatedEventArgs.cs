/*
 * Wraps a GameOverlayActivated message in EventArgs so it can travel through standard .NET events.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class SteamGameOverlayActivatedEventArgs : EventArgs
	{
		public SteamGameOverlayActivatedEventArgs(GameOverlayActivated message)
		{
			this.Message = message;
		}

		public GameOverlayActivated Message { get; private set; }
	}
}
