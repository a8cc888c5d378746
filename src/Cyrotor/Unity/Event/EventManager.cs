/*
 * Registers itself as IEventService when services are bound, and forwards each notified Event to
 * EventRaise subscribers inside an EventRaiseEventArgs.
 */
using System;
using System.Collections;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Event
{
	public class EventManager : Manager, IEventService
	{
		public event EventHandler<EventRaiseEventArgs> EventRaise;

		public EventManager()
		{
		}

		public override IEnumerator BindServices()
		{
			// The base binding is yielded first; only then is this manager added as the service.
			yield return base.BindServices();
			Services.AddService<IEventService>(this);
			yield break;
		}

		public void Notify(Cyrotor.Unity.Event.Event notification)
		{
			// With no subscribers, Notify does nothing and creates no arguments object.
			if (EventRaise != null)
			{
				EventRaise(this, new EventRaiseEventArgs(notification));
			}
		}
	}
}
