/*
 * Checks that the notification manager turns mapped events into notification objects, that a
 * stackable notification absorbs later events of its kind, and that releasing a game clears them
 * all. xUnit builds a new instance per test, so the constructor boots the GUI each time, maps two
 * event names to the nested notification types and records every collection change in changes.
 * Tests then raise events through the event service and assert on both the notification list and
 * the recorded Add, Refresh or Remove actions.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Cyrotor.Unity.Event;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Gui;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class NotificationTests
	{
		private readonly List<CollectionChangeEventArgs> changes = new List<CollectionChangeEventArgs>();

		private readonly IGuiNotificationService notifications;

		private readonly IEventService events;

		public NotificationTests()
		{
			GuiBoot.Boot();
			this.notifications = Services.GetService<IGuiNotificationService>();
			GuiNotificationManager manager = (GuiNotificationManager)this.notifications;
			// Keys are event names; an event with no entry here, such as "EventUnmapped", creates
			// no notification.
			manager.GuiNotificationByEvent.Add("EventTurnEnded", typeof(TurnEndedNotification));
			manager.GuiNotificationByEvent.Add("EventTrade", typeof(TradeNotification));
			// Subscribed before any event is raised so the first Add is recorded.
			this.notifications.GuiNotificationCollectionChange += (sender, e) => this.changes.Add(e);
			this.events = Services.GetService<IEventService>();
		}

		[Fact]
		public void AMappedEventCreatesItsNotificationAndAClickShowsItsPanel()
		{
			this.events.Notify(new Cyrotor.Unity.Event.Event("EventTurnEnded"));
			this.events.Notify(new Cyrotor.Unity.Event.Event("EventUnmapped"));

			TurnEndedNotification notification = Assert.IsType<TurnEndedNotification>(Assert.Single(this.notifications.GuiNotifications));
			CollectionChangeEventArgs change = Assert.Single(this.changes);
			Assert.Equal(CollectionChangeAction.Add, change.Action);
			Assert.Same(notification, change.Element);
			Assert.Equal("Turn ended", notification.Title);

			// The click opens the panel type set in TurnEndedNotification, which is why the
			// ConfirmationModal becomes visible.
			notification.OnItemClick("details");
			GuiModalPanel panel = GuiBoot.Panel<GuiModalPanel>("ConfirmationModal");
			GuiBoot.Assert(() => panel.IsVisible);
		}

		[Fact]
		public void AStackableNotificationTakesTheNextEventsOfItsKind()
		{
			Cyrotor.Unity.Event.Event first = new Cyrotor.Unity.Event.Event("EventTrade");
			this.events.Notify(first);
			this.events.Notify(new Cyrotor.Unity.Event.Event("EventTrade"));

			TradeNotification notification = Assert.IsType<TradeNotification>(Assert.Single(this.notifications.GuiNotifications));
			Assert.Same(first, notification.RaisedEvent);
			// The second trade event makes no new notification: the first event stays as
			// RaisedEvent and the change is reported as Refresh instead of a second Add.
			Assert.Equal(new[] { CollectionChangeAction.Add, CollectionChangeAction.Refresh }, this.changes.ConvertAll(change => change.Action).ToArray());
		}

		[Fact]
		public void AGameChangeOtherThanCreationClearsTheNotifications()
		{
			GameManager gameManager = Object.FindObjectOfType<GameManager>();
			gameManager.CreateGame();
			GuiBoot.Assert(() => gameManager.Game != null);
			this.events.Notify(new Cyrotor.Unity.Event.Event("EventTurnEnded"));
			GuiNotification notification = Assert.Single(this.notifications.GuiNotifications);
			// Running frames while the game still exists must not drop the notification; only the
			// release below clears it.
			EngineLoop.Run(2);
			Assert.Single(this.notifications.GuiNotifications);

			gameManager.ReleaseGame();

			Assert.Empty(this.notifications.GuiNotifications);
			// The release removes the notification, reports Remove last, drops its event and hides
			// it.
			Assert.Equal(CollectionChangeAction.Remove, this.changes[this.changes.Count - 1].Action);
			Assert.Null(notification.RaisedEvent);
			Assert.False(notification.Visible);
		}

		public class TurnEndedNotification : GuiNotification
		{
			public TurnEndedNotification()
			{
				// The panel type here is what a click on this notification shows.
				this.GuiNotificationPanelType = typeof(GuiModalPanel);
			}
		}

		public class TradeNotification : GuiNotificationStackable
		{
		}
	}
}
