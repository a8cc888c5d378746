/*
 * Static helpers that set up a GUI scene in the test engine and drive input through it. Build
 * resets the engine and returns a full-screen root, so it must run before anything is added. Add,
 * Label and Receiver then hang elements and a message recorder on that scene. Each input helper
 * writes mouse, wheel or key state into Input and steps EngineLoop, so controls react before the
 * helper returns.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Cyrotor.Tests.AgeGui
{
	/// <summary>
	/// Builds a GUI in code under an AgeManager on an 800 x 600 screen, and plays the mouse and the keyboard
	/// through the engine loop. Positions are screen pixels, y down.
	/// </summary>
	public static class AgeGuiScene
	{
		public static AgeTransform Build()
		{
			// Resetting the engine clears objects and input left by an earlier test, so every
			// scene starts empty.
			TestEngine.Reset();
			AgeManager.AutoInit = true;
			Screen.width = 800;
			Screen.height = 600;
			GameObject gui = new GameObject("Gui");
			gui.AddComponent<AgeManager>();
			AgeTransform root = gui.AddComponent<AgeTransform>();
			// The root covers the whole 800 x 600 screen, so rectangles given to Add under the
			// root are also screen pixels.
			root.Position = new Rect(0f, 0f, 800f, 600f);
			return root;
		}

		/// <summary>A child element with the rectangle given; its component T, when T is no AgeTransform.</summary>
		public static T Add<T>(AgeTransform parent, float x, float y, float width, float height) where T : Component
		{
			GameObject element = new GameObject(typeof(T).Name);
			// Parenting the Unity transform is what places the element in the parent's
			// AgeTransform hierarchy.
			element.transform.parent = parent.transform;
			AgeTransform transform = element.AddComponent<AgeTransform>();
			transform.Position = new Rect(x, y, width, height);
			// Every element gets exactly one AgeTransform. When T is AgeTransform the cast returns
			// that component; for any other T a second component of type T is added beside it.
			return transform as T ?? element.AddComponent<T>();
		}

		public static Receiver Receiver()
		{
			return new GameObject("Receiver").AddComponent<Receiver>();
		}

		/// <summary>A label with a font whose characters are all 10 pixels wide.</summary>
		public static AgePrimitiveLabel Label(AgeTransform parent, float width)
		{
			AgePrimitiveLabel label = Add<AgePrimitiveLabel>(parent, 0f, 0f, width, 20f);
			// Anchored and attached on the left, the label keeps its left edge at the parent's
			// left edge.
			label.AgeTransform.Anchored = true;
			label.AgeTransform.AttachLeft = true;
			label.Font = Host.GuiScene.Font();
			return label;
		}

		public static void MoveTo(float x, float y)
		{
			// Input.mousePosition counts y up from the bottom, so the y-down test value is
			// flipped. For example, y = 110 becomes 600 - 110 = 490.
			Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
			EngineLoop.Frame();
		}

		public static void Press(int button)
		{
			Input.SetMouseButton(button, true);
			EngineLoop.Frame();
		}

		public static void Release(int button)
		{
			Input.SetMouseButton(button, false);
			EngineLoop.Frame();
		}

		public static void Click(float x, float y, int button = 0)
		{
			MoveTo(x, y);
			Press(button);
			Release(button);
		}

		/// <summary>
		/// Does the same as MoveTo; the separate name makes moves with a button held easy to spot
		/// in tests.
		/// </summary>
		public static void Drag(float x, float y)
		{
			Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
			EngineLoop.Frame();
		}

		public static void Wheel(float increment)
		{
			// The scroll delta lasts one frame and is then cleared, so the next frame sees no
			// wheel motion.
			Input.mouseScrollDelta = new Vector2(0f, increment);
			EngineLoop.Frame();
			Input.mouseScrollDelta = Vector2.zero;
		}

		/// <summary>Presses the keys together for a frame (with the characters they type), then releases them.</summary>
		public static void Key(string typed, params KeyCode[] keys)
		{
			// The typed characters are present only during the frame in which the keys are down.
			Input.inputString = typed;
			foreach (KeyCode key in keys)
			{
				Input.SetKey(key, true);
			}
			EngineLoop.Frame();
			Input.inputString = string.Empty;
			foreach (KeyCode key in keys)
			{
				Input.SetKey(key, false);
			}
			// A second frame runs with the keys up, so controls see the release before the helper
			// returns.
			EngineLoop.Frame();
		}
	}

	/// <summary>
	/// Records the messages that the controls send to their target objects.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Calls and Arguments grow together, so the same index in each describes one message.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public readonly List<object> Arguments = new List<object>();

		private void Record(string call, object argument)
		{
			Calls.Add(call);
			Arguments.Add(argument);
		}

		/// <summary>
		/// Each handler takes the single argument the control sends and records it under its own
		/// name.
		/// </summary>
		private void OnActivate(object argument) { Record("OnActivate", argument); }
		private void OnDoubleClick(object argument) { Record("OnDoubleClick", argument); }
		private void OnRightClick(object argument) { Record("OnRightClick", argument); }
		private void OnMiddleClick(object argument) { Record("OnMiddleClick", argument); }
		private void OnSwitch(object argument) { Record("OnSwitch", argument); }
		private void OnDragStarted(object argument) { Record("OnDragStarted", argument); }
		private void OnDragMoved(object argument) { Record("OnDragMoved", argument); }
		private void OnDragCompleted(object argument) { Record("OnDragCompleted", argument); }
		private void OnEnter(object argument) { Record("OnEnter", argument); }
		private void OnLeave(object argument) { Record("OnLeave", argument); }
		private void OnDown(object argument) { Record("OnDown", argument); }
		private void OnUp(object argument) { Record("OnUp", argument); }
		private void OnSelection(object argument) { Record("OnSelection", argument); }
		private void OnValidate(object argument) { Record("OnValidate", argument); }
		private void OnKeyDown(object argument) { Record("OnKeyDown", argument); }
		private void OnKeyUp(object argument) { Record("OnKeyUp", argument); }
		private void OnZoomIn(object argument) { Record("OnZoomIn", argument); }
		private void OnZoomOut(object argument) { Record("OnZoomOut", argument); }
		private void OnLineClick(object argument) { Record("OnLineClick", argument); }
		private void OnApplyImage(object argument) { Record("OnApplyImage", argument); }
		private void OnApplyMinAngle(object argument) { Record("OnApplyMinAngle", argument); }
	}
}
