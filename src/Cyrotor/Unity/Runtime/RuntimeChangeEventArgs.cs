/*
 * Event data carrying a RuntimeChangeAction and the Runtime it applies to; both are set only by
 * the constructor.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
	public class RuntimeChangeEventArgs : EventArgs
	{
		public RuntimeChangeEventArgs(RuntimeChangeAction action, Runtime runtime)
		{
			this.Action = action;
			this.Runtime = runtime;
		}

		public RuntimeChangeAction Action { get; private set; }

		public Runtime Runtime { get; private set; }
	}
}
