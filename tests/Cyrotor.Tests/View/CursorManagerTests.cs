/*
 * Tests the cursor manager. Each mouse move or press is followed by one engine frame. A
 * CursorTarget under the cursor gets enter, down, up, click, drag and exit events, with highlight
 * and selection changes. Nothing reaches the target while a GUI panel covers the point or the
 * application has no focus, and the cursor stack restores backed up cursors. Boot resets the
 * engine, waits for an Age manager and sets a plain Cursor. Target logs every event name into the
 * events list, in the order they arrive.
 */
using System.Collections.Generic;

using Cyrotor.Unity.View;

using UnityEngine;

using Xunit;

using Cursor = Cyrotor.Unity.View.Cursor;

namespace Cyrotor.Tests.View
{
	public class CursorManagerTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test starts with an empty log.
		/// </summary>
		private readonly List<string> events = new List<string>();

		[Fact]
		public void TheCursorSendsTheMouseToTheTargetUnderIt()
		{
			CursorManager cursorManager = this.Boot();
			CursorTarget target = this.Target();

			// The point (512, 384) hits the target; (0, 0) misses it.
			Move(512f, 384f);
			Press(true);
			Press(false);
			Move(0f, 0f);

			// After Up come the Click and SelectionChanged; moving off the target gives
			// HighlightChanged, then Exit.
			Assert.Equal(new[] { "HighlightChanged", "Enter", "Down", "Up", "Click", "SelectionChanged", "HighlightChanged", "Exit" }, this.events);
			Assert.Same(target, Assert.Single(cursorManager.SelectedCursorTargets));
			Assert.Empty(cursorManager.HoveredCursorTargets);

			this.events.Clear();
			cursorManager.CursorTargetHighlightChanged += (sender, e) => this.events.Add("Highlighted");
			cursorManager.CursorTargetSelectionChanged += (sender, e) => this.events.Add("Selected");
			// Each call raises the target's event first, then the manager's. Select(null)
			// deselects the target.
			cursorManager.Select(null);
			cursorManager.Highlight(target);
			cursorManager.Select(target);
			Assert.Equal(new[] { "SelectionChanged", "Selected", "HighlightChanged", "Highlighted", "SelectionChanged", "Selected" }, this.events);
		}

		[Fact]
		public void AMovePastThirtyPixelsWhileHeldIsADragAndNoClick()
		{
			CursorManager cursorManager = this.Boot();
			this.Target();
			Move(512f, 384f);
			Press(true);

			// Twenty pixels is within the threshold; the move to 552, 40 pixels from the press,
			// starts a drag.
			Move(532f, 384f);
			Assert.DoesNotContain("Drag", this.events);
			Move(552f, 384f);
			Move(552f, 384f);
			Press(false);

			Assert.Equal(new[] { "HighlightChanged", "Enter", "Down", "Drag", "Up" }, this.events);
			// A drag ends with Up but no Click, so nothing is selected.
			Assert.Empty(cursorManager.SelectedCursorTargets);
		}

		[Fact]
		public void NothingReachesTheTargetsUnderTheGuiOrWithoutFocus()
		{
			this.Boot();
			this.Target();
			GameObject gui = new GameObject("Gui");
			gui.AddComponent<AgeManager>();
			// The hover-area panel covers the whole 1024 x 768 screen, so it sits over the target.
			AgeTransform panel = gui.AddComponent<AgeTransform>();
			gui.AddComponent<AgeControlHoverArea>();
			panel.Position = new Rect(0f, 0f, 1024f, 768f);

			Move(1f, 1f);
			Move(512f, 384f);
			Move(512f, 384f);
			Assert.Empty(this.events);

			// The panel is shrunk off the target, but the application loses focus instead.
			panel.Position = new Rect(0f, 0f, 10f, 10f);
			EngineLoop.SetFocus(false);
			Move(512f, 384f);
			Move(512f, 384f);
			Assert.Empty(this.events);

			EngineLoop.SetFocus(true);
			Move(512f, 384f);
			// With focus back, a single move highlights and enters.
			Assert.Equal(new[] { "HighlightChanged", "Enter" }, this.events);
		}

		[Fact]
		public void TheCursorStackGoesBackAndAStaticCursorIsPoppedBackTo()
		{
			CursorManager cursorManager = this.Boot();
			List<Cursor> changes = new List<Cursor>();
			cursorManager.CursorChanged += (sender, e) => changes.Add(e.LastCursor);
			cursorManager.ChangeCursor(typeof(StaticCursor));
			Cursor staticCursor = cursorManager.CurrentCursor;

			cursorManager.Backup();
			// A cursor can also be named by its assembly-qualified type name. The backup makes
			// ChangeCursorBack return true.
			cursorManager.ChangeCursor((StaticString)typeof(BuildCursor).AssemblyQualifiedName);
			Assert.True(cursorManager.ChangeCursorBack());
			Assert.Same(staticCursor, cursorManager.CurrentCursor);
			Assert.IsType<BuildCursor>(changes[changes.Count - 1]);
			// The cursor left behind is the one reported as LastCursor, and it is no longer
			// active.
			Assert.False(changes[changes.Count - 1].IsActive);

			// Below two backed up cursors, the static one is popped back to, and the stack with it.
			cursorManager.Backup();
			cursorManager.ChangeCursor(typeof(BuildCursor));
			cursorManager.Backup();
			cursorManager.ChangeCursor(typeof(Cursor));
			cursorManager.ChangeCursor(typeof(StaticCursor));
			Assert.Same(staticCursor, cursorManager.CurrentCursor);
			Assert.False(cursorManager.ChangeCursorBack());

			// An unknown name leaves the current cursor in place.
			cursorManager.ChangeCursor("NoSuchCursor");
			Assert.Same(staticCursor, cursorManager.CurrentCursor);
		}

		private static void Move(float x, float y)
		{
			// The position is set before the frame, so the manager reads it during that frame.
			Input.mousePosition = new Vector3(x, y, 0f);
			EngineLoop.Frame();
		}

		private static void Press(bool down)
		{
			Input.SetMouseButton(0, down);
			EngineLoop.Frame();
		}

		private CursorManager Boot()
		{
			TestEngine.Reset();
			CursorManager cursorManager = Host.BootScene.Build().GetComponentInChildren<CursorManager>();
			EngineLoop.Run(3);

			// The GUI scene is loaded first (its GUI manager initialises its Age manager itself), so that an Age
			// manager added by a test stays the one in charge and initialises itself.
			for (int frame = 0; frame < 100 && AgeManager.Instance == null; frame++)
			{
				EngineLoop.Frame();
			}

			AgeManager.AutoInit = true;
			// A plain cursor is set as the starting point for each test.
			cursorManager.ChangeCursor(typeof(Cursor));
			return cursorManager;
		}

		/// <summary>A 4 x 4 target ten units in front of the camera, on the default layer.</summary>
		private CursorTarget Target()
		{
			GameObject gameObject = new GameObject("Target");
			gameObject.transform.position = new Vector3(0f, 0f, 10f);
			// The target is a 4 x 4 box collider, one unit deep, placed at z 10.
			gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
			CursorTarget target = gameObject.AddComponent<CursorTarget>();
			target.Enter += (sender, e) => this.events.Add("Enter");
			target.Exit += (sender, e) => this.events.Add("Exit");
			target.Down += (sender, e) => this.events.Add("Down");
			target.Up += (sender, e) => this.events.Add("Up");
			target.Click += (sender, e) => this.events.Add("Click");
			target.Drag += (sender, e) => this.events.Add("Drag");
			target.HighlightChanged += (sender, e) => this.events.Add("HighlightChanged");
			target.SelectionChanged += (sender, e) => this.events.Add("SelectionChanged");
			return target;
		}
	}

	public class StaticCursor : Cursor
	{
		public StaticCursor()
		{
			// The static flag is set at construction, so the manager treats every StaticCursor as
			// static.
			this.IsStatic = true;
		}
	}

	public class BuildCursor : Cursor
	{
	}
}
