/*
 * Wraps a PersonaStateChange message in EventArgs for raising through standard .NET event handler
 * delegates.
 */
using Cyrotor.Interop.Steamworks;
using System;

namespace Cyrotor.Unity.Steam
{
	public class PersonaStateChangedEventArgs : System.EventArgs
	{
		public PersonaStateChangedEventArgs(PersonaStateChange message)
		{
			this.Message = message;
		}

		public PersonaStateChange Message { get; private set; }
	}
}
