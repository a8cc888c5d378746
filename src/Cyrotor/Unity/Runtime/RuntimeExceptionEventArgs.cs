/*
 * Event data wrapping an exception; unlike RuntimeChangeEventArgs, its property has a public
 * setter.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
	public class RuntimeExceptionEventArgs : EventArgs
	{
		public RuntimeExceptionEventArgs(System.Exception exception)
		{
			this.Exception = exception;
		}

		public System.Exception Exception { get; set; }
	}
}
