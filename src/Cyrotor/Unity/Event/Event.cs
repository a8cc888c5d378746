/*
 * Notification carrying a name and an argument array, both fixed after construction. If an array
 * is passed directly, that same array is stored.
 */
namespace Cyrotor.Unity.Event
{
	public class Event
	{
		public Event(StaticString eventName, params object[] parameters)
		{
			this.EventName = eventName;
			this.Parameters = parameters;
		}

		~Event()
		{
		}

		public StaticString EventName { get; private set; }

		public object[] Parameters { get; private set; }
	}
}
