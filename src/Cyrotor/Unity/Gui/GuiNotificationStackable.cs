/*
 * A notification that ParseEvent can merge later events into. AddEvent keeps only the first event
 * stored and always returns true.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Framework;

    public class GuiNotificationStackable : GuiNotification
    {
        public virtual bool AddEvent(Event raisedEvent)
        {
            if (this.RaisedEvent == null)
            {
                this.RaisedEvent = raisedEvent;
            }
            return true;
        }
    }
}
