/*
 * Checks how GuiManager shows, hides and finds panels in the booted GUI, how screens replace one
 * another, how modals stack and switch the blur effect, and where navigation requests go. Show and
 * hide are animated through the panel's alpha modifier, so conditions that depend on them are
 * handed to GuiBoot.Assert as lambdas rather than checked at once. Request routing is tested with
 * RecordingScreen, which logs every request that reaches the current screen.
 */
using System.Collections.Generic;

using Cyrotor.Unity.Gui;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class PanelTests
	{
		[Fact]
		public void ShowAndHideByNameAndByTypeRunTheModifiersOfThePanel()
		{
			GuiManager guiManager = GuiBoot.Boot();
			GuiScreen mainMenu = GuiBoot.Panel<GuiScreen>("MainMenuScreen");
			AgeModifierAlpha fade = mainMenu.GetComponent<AgeModifierAlpha>();

			guiManager.Show("MainMenuScreen");
			GuiBoot.Assert(() => mainMenu.IsVisible);
			// Just after becoming visible the panel is still showing and the fade runs forward;
			// once IsShowing clears, the fade is complete and the AgeTransform is visible.
			Assert.True(mainMenu.IsShowing);
			Assert.True(fade.IsStarted() && !fade.IsReverse());
			GuiBoot.Assert(() => !mainMenu.IsShowing);
			Assert.True(mainMenu.AgeTransform.Visible);
			Assert.True(fade.IsComplete());

			// Hiding by type hides every GuiScreen, here the main menu, and plays the same fade in
			// reverse.
			guiManager.Hide(typeof(GuiScreen));
			GuiBoot.Assert(() => mainMenu.IsHiding);
			Assert.True(fade.IsReverse());
			GuiBoot.Assert(() => !mainMenu.IsHiding);
			Assert.False(mainMenu.IsVisible);
			Assert.False(mainMenu.AgeTransform.Visible);

			guiManager.Show(typeof(GuiScreen));
			GuiBoot.Assert(() => mainMenu.IsVisible && !mainMenu.IsShowing);
			guiManager.Hide("MainMenuScreen");
			GuiBoot.Assert(() => !mainMenu.IsVisible && !mainMenu.IsHiding);

			// A panel unloaded while it is hiding can be hidden again.
			guiManager.Show("MainMenuScreen");
			GuiBoot.Assert(() => mainMenu.IsVisible && !mainMenu.IsShowing);
			guiManager.Hide("MainMenuScreen");
			mainMenu.Unload();
			guiManager.Hide("MainMenuScreen");
			GuiBoot.Assert(() => !mainMenu.IsVisible && !mainMenu.IsHiding);
		}

		[Fact]
		public void PanelsAreFoundByNameAndByType()
		{
			GuiManager guiManager = GuiBoot.Boot();

			GuiPanel panel;
			Assert.True(guiManager.TryGetGuiPanelByName("ConfirmationModal", out panel));
			Assert.IsType<GuiModalPanel>(panel);
			Assert.False(guiManager.TryGetGuiPanelByName("Missing", out panel));
			// A failed name lookup sets the out panel to null.
			Assert.Same(panel, null);

			GuiPanel[] screens;
			Assert.True(guiManager.TryGetGuiPanelByType(typeof(GuiScreen), out screens));
			// Lookup by type gives both screens in the order MainMenuScreen then OptionsScreen,
			// and GetGuiPanel returns the first of them.
			Assert.Equal(new[] { "MainMenuScreen", "OptionsScreen" }, System.Array.ConvertAll(screens, screen => screen.Name));
			// The boot scene searched by this manager holds no tooltip panel, so the type lookup
			// fails.
			Assert.False(guiManager.TryGetGuiPanelByType(typeof(GuiTooltipPanel), out screens));
			Assert.Same(GuiBoot.Panel<GuiScreen>("MainMenuScreen"), guiManager.GetGuiPanel<GuiScreen>());
			Assert.Null(guiManager.GetGuiPanel<GuiPanelFeature>());
		}

		[Fact]
		public void ShowingASecondScreenHidesTheFirst()
		{
			GuiManager guiManager = GuiBoot.Boot();
			GuiScreen mainMenu = GuiBoot.Panel<GuiScreen>("MainMenuScreen");
			GuiScreen options = GuiBoot.Panel<GuiScreen>("OptionsScreen");

			guiManager.Show("MainMenuScreen");
			GuiBoot.Assert(() => mainMenu.IsVisible && !mainMenu.IsShowing);
			guiManager.Show("OptionsScreen");
			// Showing the options screen hides the main menu fully and makes options the current
			// screen.
			GuiBoot.Assert(() => options.IsVisible && !mainMenu.IsVisible && !mainMenu.IsHiding);

			Assert.Same(options, GuiScreen.CurrentScreen);
		}

		[Fact]
		public void ModalsStackAndBlurTheSceneWhileOneIsOpen()
		{
			GuiManager guiManager = GuiBoot.Boot();
			GuiModalPanel confirmation = GuiBoot.Panel<GuiModalPanel>("ConfirmationModal");
			GuiModalPanel message = GuiBoot.Panel<GuiModalPanel>("MessageModal");
			BlurEffect blur = Object.FindObjectOfType<BlurEffect>();
			// Blur stays off while no modal is open.
			Assert.False(blur.enabled);

			guiManager.Show("ConfirmationModal");
			guiManager.Show("MessageModal");
			GuiBoot.Assert(() => confirmation.IsVisible && message.IsVisible);
			// The modal shown last is on top and is the current one.
			Assert.Same(message, GuiModalPanel.GuiModalManager.CurrentModalPanel);
			Assert.True(blur.enabled);

			// Each cancel closes only the top modal and returns true; blur stays on until the last
			// modal closes.
			Assert.True(guiManager.HandleCancelRequest());
			GuiBoot.Assert(() => !message.IsVisible);
			Assert.Same(confirmation, GuiModalPanel.GuiModalManager.CurrentModalPanel);
			Assert.True(blur.enabled);

			Assert.True(guiManager.HandleCancelRequest());
			GuiBoot.Assert(() => !confirmation.IsVisible);
			Assert.Null(GuiModalPanel.GuiModalManager.CurrentModalPanel);
			Assert.False(blur.enabled);
		}

		[Fact]
		public void RequestsGoToTheFocusedControlThenTheTopModalThenTheCurrentScreen()
		{
			GuiManager guiManager = GuiBoot.Boot();
			// With a RecordingScreen as current screen and no modal or focused control, every
			// request reaches the screen.
			RecordingScreen screen = new GameObject("RecordingScreen").AddComponent<RecordingScreen>();
			GuiScreen.CurrentScreen = screen;

			Assert.True(guiManager.HandleNextRequest());
			Assert.True(guiManager.HandlePreviousRequest());
			Assert.True(guiManager.HandleUpRequest());
			Assert.True(guiManager.HandleDownRequest());
			Assert.True(guiManager.HandleCancelRequest());
			Assert.Equal(new[] { "Next", "Previous", "Up", "Down", "Cancel" }, screen.Requests.ToArray());

			// A control that keeps the keys takes them all; cancel also takes its focus away.
			AgeManager.Instance.FocusedControl = new GameObject("TextArea").AddComponent<AgeControlTextArea>();
			// A focused text area takes all four requests, so they return true but the screen's
			// count stays at 5.
			Assert.True(guiManager.HandleNextRequest() && guiManager.HandlePreviousRequest() && guiManager.HandleUpRequest() && guiManager.HandleDownRequest());
			Assert.True(guiManager.HandleCancelRequest());
			Assert.Null(AgeManager.Instance.FocusedControl);
			Assert.Equal(5, screen.Requests.Count);

			// The top modal takes cancel; what it leaves goes on to the screen.
			GuiModalPanel message = GuiBoot.Panel<GuiModalPanel>("MessageModal");
			guiManager.Show("MessageModal");
			GuiBoot.Assert(() => message.IsVisible);
			// The open modal takes the cancel and closes, while Next still goes on to the screen.
			Assert.True(guiManager.HandleCancelRequest());
			Assert.True(guiManager.HandleNextRequest());
			Assert.Equal(new[] { "Next", "Previous", "Up", "Down", "Cancel", "Next" }, screen.Requests.ToArray());
			GuiBoot.Assert(() => !message.IsVisible);
		}

		/// <summary>
		/// Logs each request name and returns true so the manager treats the request as handled.
		/// </summary>
		private class RecordingScreen : GuiScreen
		{
			public readonly List<string> Requests = new List<string>();

			public override bool HandleCancelRequest() { return this.Record("Cancel"); }
			public override bool HandleNextRequest() { return this.Record("Next"); }
			public override bool HandlePreviousRequest() { return this.Record("Previous"); }
			public override bool HandleUpRequest() { return this.Record("Up"); }
			public override bool HandleDownRequest() { return this.Record("Down"); }

			private bool Record(string request)
			{
				this.Requests.Add(request);
				return true;
			}
		}
	}
}
