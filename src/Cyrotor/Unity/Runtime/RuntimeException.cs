/*
 * Exception thrown by Runtime when its configuration is null or empty or a module cannot be found,
 * with the three standard constructors.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
	public class RuntimeException : Exception
	{
		public RuntimeException()
			: base()
		{ }

		public RuntimeException(string message)
			: base(message)
		{ }

		public RuntimeException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
