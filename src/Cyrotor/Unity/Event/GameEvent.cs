/*
 * An Event that also records the Empire it concerns; the name and parameters go to the base
 * constructor.
 */
using Cyrotor.Unity.Game;

namespace Cyrotor.Unity.Event
{
	public class GameEvent : Event
	{
		public GameEvent(Empire empire, StaticString eventName, params object[] parameters) : base(eventName, parameters)
		{
			this.Empire = empire;
		}

		public Empire Empire { get; private set; }
	}
}
