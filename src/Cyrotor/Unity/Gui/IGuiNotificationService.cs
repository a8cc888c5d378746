/*
 * Declares a service holding a list of GUI notifications and raising a collection-change event for
 * it.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
	public interface IGuiNotificationService : IService
	{
		event CollectionChangeEventHandler GuiNotificationCollectionChange;

		List<GuiNotification> GuiNotifications { get; }
	}
}
