/*
 * Tests for the AgeGui controls, such as buttons, toggles, radial controls, drag, hover, capture
 * and zoom areas, event propagation and sound cues. xUnit builds a new instance for each test, so
 * the field initializers give every test a fresh scene and an empty Receiver. Each test sets a
 * control's callback object to the Receiver and its method names to the Receiver's handlers. It
 * then plays input through AgeGuiScene and checks the recorded calls and arguments or the
 * control's own state.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AgeGui
{
	public class ControlTests
	{
		/// <summary>
		/// Built in the field initializer, the scene is ready before any test body runs.
		/// </summary>
		private readonly AgeTransform root = AgeGuiScene.Build();
		private readonly Receiver receiver = AgeGuiScene.Receiver();

		[Fact]
		public void AButtonSendsItsClicks()
		{
			AgeControlButton button = AgeGuiScene.Add<AgeControlButton>(root, 100f, 100f, 80f, 30f);
			// A chained assignment points all four click callbacks at the receiver's game object.
			button.OnActivateObject = button.OnDoubleClickObject = button.OnRightClickObject = button.OnMiddleClickObject = receiver.gameObject;
			button.OnActivateMethod = "OnActivate";
			button.OnDoubleClickMethod = "OnDoubleClick";
			button.OnRightClickMethod = "OnRightClick";
			button.OnMiddleClickMethod = "OnMiddleClick";

			AgeGuiScene.Click(120f, 110f);
			Assert.Equal(new[] { "OnActivate" }, receiver.Calls);
			// The argument sent with OnActivate is the button's own game object.
			Assert.Same(button.gameObject, receiver.Arguments[0]);

			AgeGuiScene.Click(120f, 110f);
			AgeGuiScene.Click(120f, 110f, 1);
			AgeGuiScene.Click(120f, 110f, 2);
			// The list is cumulative from the first click. The later left click at the same spot
			// is expected to add OnDoubleClick, and the right and middle clicks complete the five
			// calls in this order.
			Assert.Equal(new[] { "OnActivate", "OnDoubleClick", "OnActivate", "OnRightClick", "OnMiddleClick" }, receiver.Calls);

			receiver.Calls.Clear();
			// Pressing on the button, moving off it and releasing there must send nothing. So must
			// clicking after the button is disabled.
			AgeGuiScene.MoveTo(120f, 110f);
			AgeGuiScene.Press(0);
			AgeGuiScene.MoveTo(300f, 300f);
			AgeGuiScene.Release(0);
			button.AgeTransform.Enable = false;
			AgeGuiScene.Click(120f, 110f);
			Assert.Empty(receiver.Calls);
		}

		[Fact]
		public void ARepeatingButtonActivatesWhileHeld()
		{
			AgeControlButton button = AgeGuiScene.Add<AgeControlButton>(root, 100f, 100f, 80f, 30f);
			button.OnActivateObject = receiver.gameObject;
			button.OnActivateMethod = "OnActivate";
			button.RepeatingButton = true;
			// At 0.1 s per frame, 9 frames give 0.9 s with no activation yet. Ten more frames,
			// reaching 1.9 s, must yield 4 to 6 activations; the range allows for where frame
			// boundaries fall.
			Time.deltaTime = 0.1f;

			AgeGuiScene.MoveTo(120f, 110f);
			AgeGuiScene.Press(0);
			EngineLoop.Run(9);
			Assert.Empty(receiver.Calls);
			EngineLoop.Run(10);
			Assert.InRange(receiver.Calls.Count, 4, 6);
		}

		[Fact]
		public void TogglesFlipTheirStateAndRadialControlsReactOnlyInsideTheirSector()
		{
			AgeControlToggle toggle = AgeGuiScene.Add<AgeControlToggle>(root, 0f, 0f, 50f, 50f);
			AgeControlToggleOnMouseUp onMouseUp = AgeGuiScene.Add<AgeControlToggleOnMouseUp>(root, 0f, 400f, 50f, 50f);
			toggle.OnSwitchObject = onMouseUp.OnSwitchObject = receiver.gameObject;
			toggle.OnSwitchMethod = onMouseUp.OnSwitchMethod = "OnSwitch";

			// The plain toggle flips on the click. The mouse-up variant keeps its state while
			// pressed and flips only on release, as the next assertions check.
			AgeGuiScene.Click(10f, 10f);
			Assert.True(toggle.State);
			AgeGuiScene.MoveTo(10f, 410f);
			AgeGuiScene.Press(0);
			Assert.False(onMouseUp.State);
			AgeGuiScene.Release(0);
			Assert.True(onMouseUp.State);
			Assert.Equal(new[] { "OnSwitch", "OnSwitch" }, receiver.Calls);

			AgeControlToggleRadial radial = AgeGuiScene.Add<AgeControlToggleRadial>(root, 100f, 100f, 200f, 200f);
			radial.ReferenceSector = AgeGuiScene.Add<AgePrimitiveSector>(radial.AgeTransform, 0f, 0f, 200f, 200f);
			radial.ReferenceSector.MinRadius = 0.5f;
			radial.ReferenceSector.MaxRadius = 1f;
			radial.ReferenceSector.MinAngle = 0f;
			radial.ReferenceSector.MaxAngle = 90f;
			// The radial toggle spans (100,100) to (300,300), so its center is (200,200). A click
			// there has radius 0, below MinRadius 0.5, and must not flip the toggle. The click at
			// (150,250), down-left of the center, lies outside the 0 to 90 sector.
			AgeGuiScene.Click(200f, 200f);
			AgeGuiScene.Click(150f, 250f);
			Assert.False(radial.State);
			// (250,150) is up-right of the center, about 70.7 px out of a 100 px half-size, which
			// gives radius 0.71, between 0.5 and 1. The assertion expects this point inside the 0
			// to 90 sector.
			AgeGuiScene.Click(250f, 150f);
			Assert.True(radial.State);

			AgeControlButtonRadial button = AgeGuiScene.Add<AgeControlButtonRadial>(root, 400f, 100f, 200f, 200f);
			button.ReferenceSector = AgeGuiScene.Add<AgePrimitiveSector>(button.AgeTransform, 0f, 0f, 200f, 200f);
			button.ReferenceSector.MinRadius = 0.5f;
			button.ReferenceSector.MaxRadius = 1f;
			button.ReferenceSector.MinAngle = 180f;
			button.ReferenceSector.MaxAngle = 270f;
			button.OnActivateObject = receiver.gameObject;
			button.OnActivateMethod = "OnActivate";
			// The center here is (500,200). The up-right click at (550,150) falls outside the 180
			// to 270 sector and sends nothing; the down-left click at (450,250) inside it sends
			// the single OnActivate.
			AgeGuiScene.Click(550f, 150f);
			AgeGuiScene.Click(450f, 250f);
			Assert.Equal(new[] { "OnSwitch", "OnSwitch", "OnActivate" }, receiver.Calls);
		}

		[Fact]
		public void DragHoverAndCaptureAreasSendTheirMessagesWithTheOffsets()
		{
			AgeControlDragArea drag = AgeGuiScene.Add<AgeControlDragArea>(root, 0f, 0f, 100f, 100f);
			drag.OnDragStartedObject = drag.OnDragMovedObject = drag.OnDragCompletedObject = receiver.gameObject;
			drag.OnDragStartedMethod = "OnDragStarted";
			drag.OnDragMovedMethod = "OnDragMoved";
			drag.OnDragCompletedMethod = "OnDragCompleted";
			AgeGuiScene.MoveTo(50f, 50f);
			AgeGuiScene.Press(0);
			AgeGuiScene.Drag(60f, 55f);
			AgeGuiScene.Release(0);
			// Pressing at (50,50) and dragging to (60,55) is a move of (10,5). That offset is the
			// OnDragMoved argument, and the drag area's own position shifts by the same amount.
			Assert.Equal(new[] { "OnDragStarted", "OnDragMoved", "OnDragCompleted" }, receiver.Calls);
			Assert.Equal(new Vector2(10f, 5f), receiver.Arguments[1]);
			Assert.Equal(new Rect(10f, 5f, 100f, 100f), drag.AgeTransform.Position);

			receiver.Calls.Clear();
			receiver.Arguments.Clear();
			AgeControlHoverArea hover = AgeGuiScene.Add<AgeControlHoverArea>(root, 200f, 0f, 100f, 100f);
			hover.OnMouseEnterObject = hover.OnMouseLeaveObject = receiver.gameObject;
			hover.OnMouseEnterMethod = "OnEnter";
			hover.OnMouseLeaveMethod = "OnLeave";
			AgeControlMouseCaptureArea capture = AgeGuiScene.Add<AgeControlMouseCaptureArea>(root, 400f, 0f, 100f, 100f);
			capture.OnMouseDownObject = capture.OnDragMovedObject = capture.OnMouseUpObject = receiver.gameObject;
			capture.OnMouseDownMethod = "OnDown";
			capture.OnDragMovedMethod = "OnDragMoved";
			capture.OnMouseUpMethod = "OnUp";
			// Moving from the hover area into the capture area sends OnEnter and then OnLeave.
			AgeGuiScene.MoveTo(250f, 50f);
			AgeGuiScene.MoveTo(450f, 50f);
			AgeGuiScene.Press(0);
			AgeGuiScene.Drag(445f, 40f);
			AgeGuiScene.Drag(700f, 40f);
			AgeGuiScene.Release(0);
			Assert.Equal(new[] { "OnEnter", "OnLeave", "OnDown", "OnDragMoved", "OnDragMoved", "OnUp" }, receiver.Calls);
			// The first move is measured from the press: (450,50) to (445,40) gives (-5,-10).
			Assert.Equal(new Vector2(-5f, -10f), receiver.Arguments[3]);
			// The second move is measured from the previous position, (445,40) to (700,40), giving
			// (255,0). The capture area keeps reporting although 700 is outside its rectangle.
			Assert.Equal(new Vector2(255f, 0f), receiver.Arguments[4]);
		}

		[Fact]
		public void TheWheelZoomsInAndOutPastItsTrigger()
		{
			AgeControlZoomArea zoom = AgeGuiScene.Add<AgeControlZoomArea>(root, 0f, 0f, 100f, 100f);
			zoom.OnZoomInObject = zoom.OnZoomOutObject = receiver.gameObject;
			zoom.OnZoomInMethod = "OnZoomIn";
			zoom.OnZoomOutMethod = "OnZoomOut";
			AgeGuiScene.MoveTo(50f, 50f);
			AgeGuiScene.Wheel(1f);
			AgeGuiScene.Wheel(0.5f);
			AgeGuiScene.Wheel(-2f);
			// The wheel steps of 1 and -2 are expected to zoom in and out; the 0.5 step is
			// expected to send nothing.
			Assert.Equal(new[] { "OnZoomIn", "OnZoomOut" }, receiver.Calls);
		}

		[Fact]
		public void AnEventAControlDoesNotTakeGoesToItsParentControlUnlessPropagationIsOff()
		{
			AgeControlButton button = AgeGuiScene.Add<AgeControlButton>(root, 100f, 100f, 200f, 100f);
			button.OnActivateObject = receiver.gameObject;
			button.OnActivateMethod = "OnActivate";
			AgeTransform between = AgeGuiScene.Add<AgeTransform>(button.AgeTransform, 10f, 10f, 100f, 50f);
			AgeControl inner = AgeGuiScene.Add<AgeControl>(between, 0f, 0f, 50f, 50f);

			// The click lands on the inner control, which has no callback, passes through a plain
			// transform and reaches the button. The inner control is still the one reported under
			// the mouse.
			AgeGuiScene.Click(120f, 120f);
			Assert.Equal(new[] { "OnActivate" }, receiver.Calls);
			Assert.Same(inner.AgeTransform, AgeManager.Instance.OverrolledTransform);

			// With propagation off, the inner control keeps the event, so the receiver still holds
			// only the first OnActivate.
			inner.PropagateInteraction = false;
			AgeGuiScene.MoveTo(250f, 180f);
			AgeGuiScene.Click(120f, 120f);
			Assert.Single(receiver.Calls);

			// A bare primitive with no control still covers the mouse, yet no transform is
			// reported under it. Moving to an empty spot clears the covered flag.
			AgeGuiScene.Add<AgePrimitive>(root, 500f, 0f, 100f, 100f);
			AgeGuiScene.MoveTo(550f, 50f);
			Assert.True(AgeManager.IsMouseCovered);
			Assert.Null(AgeManager.Instance.OverrolledTransform);
			AgeGuiScene.MoveTo(700f, 50f);
			Assert.False(AgeManager.Instance.MouseCovered);
		}
	
		[Fact]
		public void AControlsSoundCuesPlayOnEnterDownUpLeaveAndHiding()
		{
			AgeControlButton button = AgeGuiScene.Add<AgeControlButton>(root, 0f, 0f, 100f, 100f);
			AgeAudio audio = button.gameObject.AddComponent<AgeAudio>();
			audio.MouseEnterTag = "Enter";
			audio.MouseDownTag = "Down";
			audio.MouseUpTag = "Up";
			audio.MouseLeaveTag = "Leave";
			audio.OnInvisibleTag = "Hidden";
			Sounds sounds = new Sounds();
			// AgeAudioInterface is static and shared by every test, so the finally block puts it
			// back to null.
			AgeAudio.AgeAudioInterface = sounds;
			try
			{
				AgeGuiScene.Click(50f, 50f, 1);
				AgeGuiScene.Click(50f, 50f);
				AgeGuiScene.MoveTo(300f, 300f);
				button.AgeTransform.Visible = false;
				// Every cue tag is checked once, in order, ending with the Hidden cue triggered by
				// hiding the button.
				Assert.Equal(new[] { "Enter", "Down", "Up", "Leave", "Hidden" }, sounds.Played);
			}
			finally
			{
				AgeAudio.AgeAudioInterface = null;
			}
		}

		/// <summary>
		/// Audio stub that records each played event name and ignores the stop and music calls.
		/// </summary>
		private class Sounds : AgeAudioInterface
		{
			public readonly List<string> Played = new List<string>();

			public override FMOD.Event PlaySound(StaticString eventName)
			{
				Played.Add(eventName);
				// No real sound event exists, so PlaySound returns null.
				return null;
			}

			public override void StopSound(FMOD.Event fmodEvent, bool immediate)
			{
			}

			public override void PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
			{
			}

			public override void StopLayeredMusic(StaticString musicName)
			{
			}
		}
	}
}
