/*
 * Drives the drop list, scroll view, slider and radial slider controls by setting their properties
 * and moving and clicking the simulated mouse. It then reads back positions, values and receiver
 * calls. The DropList helper builds the layout that the first two tests fill with text or colour
 * items.
 */
using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AgeGui
{
	public class WidgetTests
	{
		private readonly AgeTransform root = AgeGuiScene.Build();
		private readonly Receiver receiver = AgeGuiScene.Receiver();

		/// <summary>A drop list at (100, 100) showing its selection in a label, with a popup of toggles 20 pixels high.</summary>
		private AgeControlDropList DropList(out AgePrimitiveLabel selection, out AgeControlPopup popup)
		{
			AgeControlDropList dropList = AgeGuiScene.Add<AgeControlDropList>(root, 100f, 100f, 120f, 20f);
			dropList.OnSelectionObject = receiver.gameObject;
			dropList.OnSelectionMethod = "OnSelection";
			selection = AgeGuiScene.Label(dropList.AgeTransform, 120f);
			popup = AgeGuiScene.Add<AgeControlPopup>(dropList.AgeTransform, 0f, 20f, 120f, 0f);
			popup.AgeTransform.Enable = false;
			popup.AgeTransform.TableArrangement = true;
			popup.AgeTransform.ChildWidth = 120f;
			popup.AgeTransform.ChildHeight = 20f;
			// One toggle is set up here; setting ItemTable or ColorTable later fills the popup
			// with one row per entry, each switching through the drop list's OnItemClick.
			AgeControlToggle item = AgeGuiScene.Add<AgeControlToggle>(popup.AgeTransform, 0f, 0f, 120f, 20f);
			item.OnSwitchObject = dropList.gameObject;
			item.OnSwitchMethod = "OnItemClick";
			AgeGuiScene.Label(item.AgeTransform, 120f);
			EngineLoop.Frame();
			return dropList;
		}

		[Fact]
		public void ADropListOpensItsPopupWithTheItemsAndAClickSelectsOne()
		{
			AgePrimitiveLabel selection;
			AgeControlPopup popup;
			AgeControlDropList dropList = DropList(out selection, out popup);

			// Three items at the child height of 20 make the popup 60 high, and the first item is
			// shown as the selection.
			dropList.ItemTable = new[] { "Red", "Green", "Blue" };
			Assert.Equal(60f, popup.AgeTransform.Height);
			Assert.Equal(new[] { "Red", "Green", "Blue" }, popup.AgeTransform.GetChildren().ConvertAll(child => child.GetComponentInChildren<AgePrimitiveLabel>().Text));
			Assert.Equal("Red", selection.Text);

			AgeGuiScene.Click(110f, 110f);
			Assert.True(dropList.MenuActive);
			Assert.True(popup.AgeTransform.Enable);

			// The popup starts 20 below the list's top, at y 120, so y 150 is 30 into it, in the
			// second 20-pixel row: index 1, Green.
			AgeGuiScene.Click(110f, 150f);
			Assert.Equal(1, dropList.SelectedItem);
			Assert.Equal("Green", selection.Text);
			Assert.Equal(new[] { "OnSelection" }, receiver.Calls);
			Assert.False(dropList.MenuActive);
			Assert.False(popup.AgeTransform.Enable);
			Assert.True(popup.AgeTransform.GetChildren()[1].GetComponent<AgeControlToggle>().State);
			Assert.False(popup.AgeTransform.GetChildren()[0].GetComponent<AgeControlToggle>().State);
		}

		[Fact]
		public void AColourDropListSelectsTheColourClicked()
		{
			AgePrimitiveLabel selection;
			AgeControlPopup popup;
			AgeControlDropList dropList = DropList(out selection, out popup);
			dropList.ColorTable = new[] { Color.red, Color.blue };
			// Each colour item's toggle carries its colour as a hex string between # signs, here
			// blue as the second entry.
			Assert.Equal("#0000FF#", popup.AgeTransform.GetChildren()[1].GetComponent<AgeControlToggle>().OnSwitchData);

			AgeGuiScene.Click(110f, 110f);
			AgeGuiScene.Click(110f, 150f);
			Assert.Equal(1, dropList.SelectedItem);
			Assert.Equal(new[] { "OnSelection" }, receiver.Calls);
		}

		[Fact]
		public void TheWheelScrollsAScrollViewWithinItsContentAndTheBarsShowAsConfigured()
		{
			AgeControlScrollView scrollView = AgeGuiScene.Add<AgeControlScrollView>(root, 0f, 0f, 200f, 100f);
			scrollView.Viewport = AgeGuiScene.Add<AgeTransform>(scrollView.AgeTransform, 0f, 0f, 200f, 100f);
			scrollView.Viewport.Anchored = true;
			scrollView.Viewport.AttachLeft = scrollView.Viewport.AttachRight = scrollView.Viewport.AttachTop = scrollView.Viewport.AttachBottom = true;
			scrollView.VirtualArea = AgeGuiScene.Add<AgeTransform>(scrollView.Viewport, 0f, 0f, 180f, 1000f);
			scrollView.VerticalScrollBar = AgeGuiScene.Add<AgeControlScrollBar>(scrollView.AgeTransform, 180f, 0f, 20f, 100f);
			scrollView.VerticalScrollBar.Thumb = AgeGuiScene.Add<AgeTransform>(scrollView.VerticalScrollBar.AgeTransform, 0f, 0f, 20f, 20f);

			// A 100-high viewport over 1000-high content gives a thumb 100 × 100 / 1000 = 10 high,
			// and the bar's 20 pixels come off the viewport's width: 200 - 20 = 180.
			AgeGuiScene.MoveTo(50f, 50f);
			Assert.Equal(180f, scrollView.Viewport.Width);
			Assert.Equal(10f, scrollView.VerticalScrollBar.Thumb.Height);
			// One wheel notch scrolls the content up by 300, and the thumb follows to 30 on the
			// 100-pixel bar.
			AgeGuiScene.Wheel(-1f);
			Assert.Equal(-300f, scrollView.VirtualArea.Y);
			Assert.Equal(30f, scrollView.VerticalScrollBar.Thumb.Y);
			// Five more notches would reach -1800, but scrolling stops at -900, where the
			// content's bottom meets the viewport's (1000 - 100). Ten notches back stop at 0
			// likewise.
			AgeGuiScene.Wheel(-5f);
			Assert.Equal(-900f, scrollView.VirtualArea.Y);
			AgeGuiScene.Wheel(10f);
			Assert.Equal(0f, scrollView.VirtualArea.Y);

			Assert.Equal(1f, scrollView.VerticalScrollBar.AgeTransform.Alpha);
			// Content 50 high is shorter than the 100-high viewport. ALWAYS keeps the bar shown,
			// while AS_NEEDED hides it and gives its width back to the viewport.
			scrollView.VirtualArea.Height = 50f;
			scrollView.DisplayVertical = AgeScrollbarDisplay.ALWAYS;
			Assert.Equal(1f, scrollView.VerticalScrollBar.AgeTransform.Alpha);
			scrollView.DisplayVertical = AgeScrollbarDisplay.AS_NEEDED;
			Assert.Equal(0f, scrollView.VerticalScrollBar.AgeTransform.Alpha);
			Assert.Equal(200f, scrollView.Viewport.Width);
		}

		[Fact]
		public void DraggingASliderSetsItsValueSnappedAndClamped()
		{
			// The track is 200 wide and the thumb 20. At value 0 the thumb is centred on the
			// track's left end, hence X = -10.
			AgeTransform track = AgeGuiScene.Add<AgeTransform>(root, 100f, 100f, 200f, 20f);
			AgeControlSlider slider = AgeGuiScene.Add<AgeControlSlider>(track, 0f, 0f, 20f, 20f);
			slider.MaxValue = 100f;
			slider.Increment = 10f;
			EngineLoop.Frame();
			Assert.Equal(-10f, slider.AgeTransform.X);

			// A 57-pixel drag along the 200-pixel track gives 57 / 200 × 100 = 28.5. Release snaps
			// that to the nearest step of 10, which is 30, and puts the thumb at 30 / 100 × 200 -
			// 10 = 50.
			AgeGuiScene.MoveTo(105f, 110f);
			AgeGuiScene.Press(0);
			AgeGuiScene.Drag(162f, 110f);
			Assert.Equal(28.5f, slider.CurrentValue);
			AgeGuiScene.Release(0);
			Assert.Equal(30f, slider.CurrentValue);
			Assert.Equal(50f, slider.AgeTransform.X, 3);

			AgeGuiScene.MoveTo(160f, 110f);
			AgeGuiScene.Press(0);
			// Dragging far past the end clamps the value at MaxValue and the thumb at 200 - 10 =
			// 190.
			AgeGuiScene.Drag(600f, 110f);
			AgeGuiScene.Release(0);
			Assert.Equal(100f, slider.CurrentValue);
			Assert.Equal(190f, slider.AgeTransform.X, 3);
		}

		[Fact]
		public void RadialSlidersFollowTheDragAlongTheirRayAndReportAClickOnTheirLine()
		{
			AgeTransform ring = AgeGuiScene.Add<AgeTransform>(root, 100f, 100f, 200f, 200f);
			AgeControlSliderRadial radial = AgeGuiScene.Add<AgeControlSliderRadial>(ring, 0f, 0f, 20f, 20f);
			radial.MaxValue = 100f;
			radial.Angle = 90f;
			radial.MinRadius = 0.5f;
			radial.MaxRadius = 1f;
			radial.Increment = 30f;
			EngineLoop.Frame();
			// Value 0 sits at MinRadius, half the ring's 100-pixel radius: the thumb's centre is
			// at (150, 100) in the ring, 50 to the right of its centre (100, 100).
			Assert.Equal(new Rect(140f, 90f, 20f, 20f), radial.AgeTransform.Position);

			// The press at (250, 200) lands on the thumb. Dragging 25 pixels outward covers half
			// the 50 pixels between the two radii, giving 50, and release snaps it to the nearest
			// multiple of 30, which is 60.
			AgeGuiScene.MoveTo(250f, 200f);
			AgeGuiScene.Press(0);
			AgeGuiScene.Drag(275f, 200f);
			Assert.Equal(50f, radial.CurrentValue, 3);
			AgeGuiScene.Release(0);
			Assert.Equal(60f, radial.CurrentValue, 3);

			AgeControlSliderLineRadial line = AgeGuiScene.Add<AgeControlSliderLineRadial>(root, 400f, 100f, 200f, 200f);
			line.MinAngle = 0f;
			line.MaxAngle = 90f;
			line.OnLineClickObject = receiver.gameObject;
			line.OnLineClickMethod = "OnLineClick";
			// The line control's centre is (500, 200). A click 50 pixels left of it sends nothing,
			// while one 60 pixels right sends the call and reports 60 / 100 = 0.6.
			AgeGuiScene.Click(450f, 200f);
			Assert.Empty(receiver.Calls);
			AgeGuiScene.Click(560f, 200f);
			Assert.Equal(new[] { "OnLineClick" }, receiver.Calls);
			Assert.Equal(0.6f, line.ClickedRadius, 3);
		}
	}
}
