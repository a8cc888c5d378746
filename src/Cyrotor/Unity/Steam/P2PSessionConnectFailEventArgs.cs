/*
 * Wraps a P2PSessionConnectFail message in EventArgs so standard .NET event handlers can receive
 * it.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class P2PSessionConnectFailEventArgs : EventArgs
	{
		public P2PSessionConnectFailEventArgs(P2PSessionConnectFail message)
		{
			this.Message = message;
		}

		public P2PSessionConnectFail Message { get; private set; }
	}
}
