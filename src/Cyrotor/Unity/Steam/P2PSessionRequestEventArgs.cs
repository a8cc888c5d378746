/*
 * Carries a P2PSessionRequest message as EventArgs, set once by the constructor and read-only
 * afterwards.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class P2PSessionRequestEventArgs : EventArgs
	{
		public P2PSessionRequestEventArgs(P2PSessionRequest message)
		{
			this.Message = message;
		}

		public P2PSessionRequest Message { get; private set; }
	}
}
