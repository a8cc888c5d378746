/*
 * Declares a service that takes notifications through Notify and exposes an EventRaise event.
 */
using System;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Event
{
	public interface IEventService : IService
	{
		event EventHandler<EventRaiseEventArgs> EventRaise;

		void Notify(Cyrotor.Unity.Event.Event notification);
	}
}
