/*
 * Turns raised events into GUI notification objects and keeps them in a list that listeners follow
 * through GuiNotificationCollectionChange. BindServices creates the lookup table and the list,
 * waits for the event and game services, subscribes to both, and then registers the manager, so
 * nothing else works until binding has finished. When an event whose name is a key in
 * GuiNotificationByEvent is raised, ParseEvent either stacks it onto an existing notification of
 * the mapped type or creates a new instance of that type. Any game change other than creation
 * empties the list, and Releasing clears both collections and unsubscribes.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Game;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class GuiNotificationManager : Cyrotor.Unity.Framework.Manager, Cyrotor.Unity.Gui.IGuiNotificationService, Cyrotor.Unity.Framework.IService
    {
        /// <summary>
        /// Raised with the notification and the action (Add, Remove or Refresh); a whole-list
        /// Refresh passes a null element.
        /// </summary>
        public event CollectionChangeEventHandler GuiNotificationCollectionChange;

        public void Clear()
        {
            // Each notification releases its event and is reported as removed before the list is
            // emptied in one call, so the list still holds every item during the listeners' Remove
            // callbacks.
            int index = 0;
            while (index < this.GuiNotifications.Count)
            {
                this.GuiNotifications[index].ReleaseEvent();
                this.OnGuiNotificationCollectionChange(this.GuiNotifications[index], CollectionChangeAction.Remove);
                index++;
            }
            this.GuiNotifications.Clear();
        }

        public void DestroyNotification(GuiNotification guiNotification)
        {
            // Only a notification that was actually in the list is released and reported; removing
            // an unknown or already removed one does nothing.
            if (this.GuiNotifications.Remove(guiNotification))
            {
                guiNotification.ReleaseEvent();
                this.OnGuiNotificationCollectionChange(guiNotification, CollectionChangeAction.Remove);
            }
        }

        public void DismissAll()
        {
            // Walks backwards because DestroyNotification removes items; walking forwards would
            // skip the element that slides into a freed slot. Only notifications whose CanDismiss
            // returns true are removed.
            for (int i = this.GuiNotifications.Count - 1; i >= 0; i--)
            {
                if (this.GuiNotifications[i].CanDismiss())
                {
                    this.DestroyNotification(this.GuiNotifications[i]);
                }
            }
        }

        protected virtual void GameService_GameChange(object sender, GameChangeEventArgs e)
        {
            // Every action except Created empties the list, including release actions.
            if (e.Action != GameChangeAction.Created)
            {
                this.Clear();
            }
        }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            // The collections exist only from this point on, so Clear, Sort and Releasing depend
            // on binding having got this far.
            this.GuiNotificationByEvent = new Dictionary<StaticString, Type>();
            this.GuiNotifications = new List<GuiNotification>();
            yield return this.BindService<IEventService>(delegate (IEventService service) {
                this.NotificationService = service;
            });
            yield return this.BindService<IGameService>(delegate (IGameService service) {
                this.GameService = service;
            });
            // Subscribes only after both bind callbacks have stored their services; registration
            // comes last, so the service can be looked up only once it is fully wired.
            this.NotificationService.EventRaise += new EventHandler<EventRaiseEventArgs>(this.NotificationService_EventRaise);
            this.GameService.GameChange += new EventHandler<GameChangeEventArgs>(this.GameService_GameChange);
            Services.AddService<IGuiNotificationService>(this);
        }

        protected override void Releasing()
        {
            base.Releasing();
            // Clear runs while the event handlers are still attached, so the removals are still
            // reported; the null checks let release finish even when binding never stored a
            // service.
            this.Clear();
            this.GuiNotificationByEvent.Clear();
            if (this.NotificationService != null)
            {
                this.NotificationService.EventRaise -= new EventHandler<EventRaiseEventArgs>(this.NotificationService_EventRaise);
                this.NotificationService = null;
            }
            if (this.GameService != null)
            {
                this.GameService.GameChange -= new EventHandler<GameChangeEventArgs>(this.GameService_GameChange);
                this.GameService = null;
            }
        }

        protected virtual void ParseEvent(Event raisedEvent)
        {
            // Precondition: the event name must be a key of GuiNotificationByEvent, otherwise the
            // indexer throws; NotificationService_EventRaise checks this before calling.
            Type type = this.GuiNotificationByEvent[raisedEvent.EventName];
            GuiNotification notif = null;
            // IsSubclassOf is false for the type itself, so a mapping to GuiNotificationStackable
            // exactly never stacks; only strict subclasses do.
            if (type.IsSubclassOf(typeof(GuiNotificationStackable)))
            {
                // Matches on the exact runtime type, so a notification of a further derived type
                // is not reused.
                notif = this.GuiNotifications.Find(match => match.GetType() == type);
                if (notif != null)
                {
                    (notif as GuiNotificationStackable).AddEvent(raisedEvent);
                    // Stacking reports Refresh rather than Add; the list and its order stay
                    // unchanged.
                    this.OnGuiNotificationCollectionChange(notif, CollectionChangeAction.Refresh);
                    return;
                }
            }
            // Activator.CreateInstance needs a public parameterless constructor on the mapped
            // type. A notification whose LoadEvent returns false is dropped and never reported.
            notif = Activator.CreateInstance(type) as GuiNotification;
            if (notif.LoadEvent(raisedEvent))
            {
                this.GuiNotifications.Add(notif);
                // Sorting happens before the Add event, so listeners already see the final order.
                if (notif.SortNotifications)
                {
                    this.Sort();
                }
                this.OnGuiNotificationCollectionChange(notif, CollectionChangeAction.Add);
            }
        }

        public void Refresh()
        {
            this.OnGuiNotificationCollectionChange(null, CollectionChangeAction.Refresh);
        }

        private void NotificationService_EventRaise(object sender, EventRaiseEventArgs e)
        {
            if (this.GuiNotificationByEvent.ContainsKey(e.RaisedEvent.EventName))
            {
                this.ParseEvent(e.RaisedEvent);
            }
        }

        private void OnGuiNotificationCollectionChange(GuiNotification guiNotification, CollectionChangeAction action)
        {
            if (this.GuiNotificationCollectionChange != null)
            {
                this.GuiNotificationCollectionChange(this, new CollectionChangeEventArgs(action, guiNotification));
            }
        }

        public void Sort()
        {
            int index = 0;
            // The lambda increments the captured index as ToDictionary walks the list in order,
            // giving positions 0, 1, 2 and so on; a notification present twice would make
            // ToDictionary throw.
            Dictionary<GuiNotification, int> indexedNotifications = this.GuiNotifications.ToDictionary<GuiNotification, GuiNotification, int>(notif => notif, notif => index++);
            // Orders by Open descending, then Priority descending, then original position.
            // List.Sort is not stable, so the captured positions act as the final tie-break: two
            // items with equal Open and Priority at positions 3 and 5 keep 3 before 5.
            this.GuiNotifications.Sort(delegate (GuiNotification a, GuiNotification b) {
                int comparison = b.Open.CompareTo(a.Open);
                if (comparison != 0)
                {
                    return comparison;
                }
                comparison = b.Priority.CompareTo(a.Priority);
                if (comparison != 0)
                {
                    return comparison;
                }
                return indexedNotifications[a].CompareTo(indexedNotifications[b]);
            });
        }

        /// <summary>
        /// Maps an event name to the notification type created for it; raised events whose names
        /// are not keys are ignored.
        /// </summary>
        public Dictionary<StaticString, Type> GuiNotificationByEvent { get; private set; }

        public List<GuiNotification> GuiNotifications { get; private set; }

        public IGameService GameService { get; private set; }

        /// <summary>
        /// The event service whose EventRaise feeds ParseEvent.
        /// </summary>
        public IEventService NotificationService { get; private set; }
    }
}
