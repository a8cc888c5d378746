/*
 * Checks the GUI manager's loading of its GUI scene. After GuiBoot the scene goes Loading then
 * Loaded, sits under the manager, installs the Age singletons and proxies, and holds four panels,
 * all hidden. With an empty or unknown GuiScene the manager ends in a severity error with a reason
 * and finds no panels.
 */
using System.Collections.Generic;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class GuiSceneTests
	{
		[Fact]
		public void TheRuntimeReloadLoadsTheGuiSceneAndInitialisesItsPanels()
		{
			List<GuiSceneStateChangedEventArgs.GuiSceneState> states = new List<GuiSceneStateChangedEventArgs.GuiSceneState>();
			// The handler is attached in Boot's callback, after the service exists but before the
			// scene has loaded, so both states are caught.
			GuiManager guiManager = GuiBoot.Boot(service => service.GuiSceneStateChange += (sender, e) => states.Add(e.NewState));

			Assert.Equal(new[] { GuiSceneStateChangedEventArgs.GuiSceneState.Loading, GuiSceneStateChangedEventArgs.GuiSceneState.Loaded }, states.ToArray());
			GameObject scene = GameObject.Find(Host.GuiScene.Name + "(scene: additive, async)");
			Assert.Same(guiManager.transform, scene.transform.parent);
			Assert.Same(scene.GetComponent<AgeManager>(), AgeManager.Instance);
			Assert.IsType<Cyrotor.Unity.Gui.Proxies.GuiLocalizationProxy>(AgeLocalizer.Instance);
			Assert.IsType<Cyrotor.Unity.Gui.Proxies.GuiAudioProxy>(AgeAudio.AgeAudioInterface);
			scene.GetComponentInChildren<AgeTransform>().ApplyHighDefinitionHierarchical(1f);
			Assert.NotNull(scene.GetComponentInChildren<AgePrimitiveLabel>().Font.GetRenderMaterial());

			GuiPanel[] panels;
			Assert.True(guiManager.TryGetGuiPanelByType(typeof(GuiPanel), out panels));
			// Lists the panels' names in the order TryGetGuiPanelByType returns them.
			Assert.Equal(new[] { "MainMenuScreen", "OptionsScreen", "ConfirmationModal", "MessageModal" }, System.Array.ConvertAll(panels, panel => panel.Name));
			Assert.All(panels, panel => Assert.False(panel.IsVisible));
			Assert.All(panels, panel => Assert.False(panel.AgeTransform.Visible));
		}

		[Theory]
		[InlineData("", "The gui scene is null or empty.")]
		[InlineData("Unknown", "The gui scene cannot be loaded.")]
		public void WithoutAGuiSceneToLoadNothingIsLoadedAndTheManagerSaysWhy(string guiScene, string message)
		{
			TestEngine.Reset();
			GameObject root = Host.BootScene.Build();
			GuiManager guiManager = root.GetComponentInChildren<GuiManager>();
			// GuiScene is replaced right after building, before any frame runs, so the manager
			// tries to load the replaced value.
			guiManager.GuiScene = guiScene;
			GuiBoot.Assert(() => guiManager.LastError == Error.SeverityError);

			Assert.Equal(message, guiManager.LastMessage);
			GuiPanel panel;
			Assert.False(guiManager.TryGetGuiPanelByName("MainMenuScreen", out panel));
		}
	}
}
