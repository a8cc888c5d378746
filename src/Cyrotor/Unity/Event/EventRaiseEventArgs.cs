/*
 * Event arguments carrying the Event that EventManager.Notify hands to each EventRaise handler.
 */
using System;

namespace Cyrotor.Unity.Event
{
	public class EventRaiseEventArgs : EventArgs
	{
		public EventRaiseEventArgs(Cyrotor.Unity.Event.Event notification)
		{
			this.RaisedEvent = notification;
		}

		public Cyrotor.Unity.Event.Event RaisedEvent { get; private set; }
	}
}
