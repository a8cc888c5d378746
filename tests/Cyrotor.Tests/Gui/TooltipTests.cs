/*
 * Checks where and when the tooltip panel appears: after a hover delay, on demand through the
 * tooltip service, at positions set by each anchor mode, and clamped to the screen. The
 * constructor boots the GUI, waits until the "Simple" tooltip panel is loaded, and makes a "Hover"
 * AgeTransform under the AgeRenderer at (300, 200) sized 100 by 40 as the anchor. Placement tests
 * call PlacePanel directly with a mouse point of (320, 210), the same point the hover test uses.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class TooltipTests
	{
		private GuiTooltipManager tooltipManager;

		private GuiTooltipPanel panel;

		private AgeTransform anchor;

		public TooltipTests()
		{
			this.tooltipManager = GuiBoot.Boot().transform.parent.GetComponentInChildren<GuiTooltipManager>();
			GuiBoot.Assert(() => this.tooltipManager.TryGetGuiTooltipByClass("Simple", out this.panel) && this.panel.IsLoaded);
			GameObject element = new GameObject("Hover");
			element.transform.parent = Object.FindObjectOfType<AgeRenderer>().transform;
			this.anchor = element.AddComponent<AgeTransform>();
			this.anchor.Position = new Rect(300f, 200f, 100f, 40f);
		}

		[Fact]
		public void HoveringATransformWithATooltipShowsItsPanelAfterTheDelay()
		{
			AgeTooltip tooltip = this.anchor.gameObject.AddComponent<AgeTooltip>();
			tooltip.Content = "%Quit";
			// Input.mousePosition counts y from the bottom, so Screen.height - 210 is GUI y 210,
			// inside the anchor's span of 300-400 by 200-240.
			Input.mousePosition = new Vector3(320f, Screen.height - 210f, 0f);

			// After 10 frames the hover is registered but the delay has not passed, so the panel
			// is shown only within the next 30 frames.
			EngineLoop.Run(10);
			Assert.Same(this.anchor, AgeManager.Instance.OverrolledTransform);
			Assert.False(this.panel.IsVisible);
			GuiBoot.Assert(() => this.panel.IsVisible && !this.panel.IsShowing, 30);
			Assert.Equal("0Tooltip_Simple", this.panel.name);
			// The panel sits 10 right of and 10 below the mouse point (320, 210).
			Assert.Equal(new Vector2(330f, 220f), new Vector2(this.panel.AgeTransform.X, this.panel.AgeTransform.Y));
			Assert.Equal(180f, this.panel.AgeTransform.Width);
			Assert.True(this.panel.GetComponentInChildren<GuiPanelFeature>().IsVisible);

			Input.mousePosition = new Vector3(700f, 100f, 0f);
			// Moving the mouse off the anchor hides the panel again.
			GuiBoot.Assert(() => !this.panel.IsVisible && !this.panel.IsHiding);
		}

		[Fact]
		public void ShowTooltipAndHideTooltipOfTheService()
		{
			IGuiTooltipService service = Services.GetService<IGuiTooltipService>();

			service.ShowTooltip(null, "%Quit", null, this.anchor, AgeTooltipAnchorMode.BOTTOM_LEFT, 0f, true);
			GuiBoot.Assert(() => this.panel.IsVisible && !this.panel.IsShowing, 5);
			// With BOTTOM_LEFT the panel sits 4 right of the anchor's left edge 300 and 6 below
			// its bottom edge 240; a zero delay lets it show within 5 frames.
			Assert.Equal(new Vector2(304f, 246f), new Vector2(this.panel.AgeTransform.X, this.panel.AgeTransform.Y));

			service.HideTooltip();
			GuiBoot.Assert(() => !this.panel.IsVisible && !this.panel.IsHiding);
		}

		[Theory]
		[InlineData(AgeTooltipAnchorMode.FREE, 330f, 220f)]
		[InlineData(AgeTooltipAnchorMode.TOP_FREE, 220f, 144f)]
		[InlineData(AgeTooltipAnchorMode.TOP_LEFT, 304f, 144f)]
		[InlineData(AgeTooltipAnchorMode.TOP_CENTER, 248f, 144f)]
		[InlineData(AgeTooltipAnchorMode.TOP_RIGHT, 200f, 144f)]
		[InlineData(AgeTooltipAnchorMode.BOTTOM_FREE, 220f, 246f)]
		[InlineData(AgeTooltipAnchorMode.BOTTOM_LEFT, 304f, 246f)]
		[InlineData(AgeTooltipAnchorMode.BOTTOM_CENTER, 248f, 246f)]
		[InlineData(AgeTooltipAnchorMode.BOTTOM_RIGHT, 200f, 246f)]
		[InlineData(AgeTooltipAnchorMode.LEFT_FREE, 96f, 185f)]
		[InlineData(AgeTooltipAnchorMode.LEFT_TOP, 96f, 206f)]
		[InlineData(AgeTooltipAnchorMode.LEFT_CENTER, 96f, 195f)]
		[InlineData(AgeTooltipAnchorMode.LEFT_BOTTOM, 96f, 184f)]
		[InlineData(AgeTooltipAnchorMode.RIGHT_FREE, 404f, 185f)]
		[InlineData(AgeTooltipAnchorMode.RIGHT_TOP, 404f, 206f)]
		[InlineData(AgeTooltipAnchorMode.RIGHT_CENTER, 404f, 195f)]
		[InlineData(AgeTooltipAnchorMode.RIGHT_BOTTOM, 404f, 184f)]
		public void ThePanelIsPlacedByTheAnchorMode(AgeTooltipAnchorMode mode, float x, float y)
		{
			// Each row gives the top-left expected for one mode; for example all RIGHT modes put x
			// at 404, 4 past the anchor's right edge at 400.
			this.panel.PlacePanel(new Vector2(320f, 210f), this.anchor, mode);

			Assert.Equal(new Vector2(x, y), new Vector2(this.panel.AgeTransform.X, this.panel.AgeTransform.Y));
		}

		[Fact]
		public void ThePanelIsKeptOnScreen()
		{
			this.panel.PlacePanel(new Vector2(790f, 590f), null, AgeTooltipAnchorMode.TOP_LEFT);
			// A point near the bottom-right corner with no anchor gives a panel pulled back to
			// (600, 550).
			Assert.Equal(new Vector2(600f, 550f), new Vector2(this.panel.AgeTransform.X, this.panel.AgeTransform.Y));

			this.anchor.Position = new Rect(50f, 20f, 100f, 40f);
			this.panel.PlacePanel(new Vector2(60f, 30f), this.anchor, AgeTooltipAnchorMode.LEFT_FREE);
			// LEFT_FREE would put the panel left of an anchor starting at x 50, so it is clamped
			// to x 0.
			Assert.Equal(new Vector2(0f, 5f), new Vector2(this.panel.AgeTransform.X, this.panel.AgeTransform.Y));
			this.panel.PlacePanel(new Vector2(60f, 30f), this.anchor, AgeTooltipAnchorMode.TOP_LEFT);
			// TOP_LEFT would put the panel above an anchor whose top is 20, so y is clamped to 0.
			Assert.Equal(0f, this.panel.AgeTransform.Y);
		}
	}
}
