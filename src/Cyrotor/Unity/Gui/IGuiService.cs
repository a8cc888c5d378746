/*
 * Declares a GUI service: panels shown by type with parameters, a panel helper, and scene-state
 * change events.
 */
using System;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
	public interface IGuiService : IService
	{
		event EventHandler<GuiSceneStateChangedEventArgs> GuiSceneStateChange;

		IGuiPanelHelper GuiPanelHelper { get; }

		void Show(Type guiPanelType, params object[] parameters);
	}
}
