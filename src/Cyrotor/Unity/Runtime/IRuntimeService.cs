/*
 * Declares the runtime service, whose only member is the RuntimeChange event.
 */
using System;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Runtime
{
	public interface IRuntimeService : IService
	{
		event EventHandler<RuntimeChangeEventArgs> RuntimeChange;
	}
}
