using System;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

using UnityEngine;

namespace Cyrotor.Tests.Gui
{
	/// <summary>
	/// Boots the host's scene on an 800 x 600 screen and runs frames until the GUI manager has loaded the GUI scene.
	/// </summary>
	public static class GuiBoot
	{
		public static GuiManager Boot(Action<IGuiService> bound = null)
		{
			TestEngine.Reset();
			GuiModalPanel.GuiModalManager = null;
			GuiScreen.CurrentScreen = null;
			Screen.width = 800;
			Screen.height = 600;
			GameObject root = Host.BootScene.Build();
			GuiManager guiManager = root.GetComponentInChildren<GuiManager>();
			GuiBoot.Assert(() => Services.GetService<IGuiService>() != null);
			if (bound != null)
			{
				bound(Services.GetService<IGuiService>());
			}

			GuiBoot.Assert(() => GuiModalPanel.GuiModalManager != null && GameObject.Find(Host.GuiScene.Name + "(scene: additive, async)") != null);
			EngineLoop.Run(2);
			return guiManager;
		}

		public static T Panel<T>(string name) where T : GuiPanel
		{
			GuiPanel panel;
			((GuiManager)Services.GetService<IGuiService>()).TryGetGuiPanelByName(name, out panel);
			return (T)panel;
		}

		/// <summary>Runs frames until the condition holds, and fails if it never does.</summary>
		public static void Assert(Func<bool> condition, int frames = 200)
		{
			for (int frame = 0; frame < frames && !condition(); frame++)
			{
				EngineLoop.Frame();
			}

			Xunit.Assert.True(condition());
		}
	}
}
