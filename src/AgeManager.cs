/*
 * Drives the Age GUI each frame: lays out the dirty transforms under it, finds the element under
 * the cursor (the mouse is covered over a control, a tooltip or a drawn element) and hands the
 * mouse, the keyboard and the focus to the controls, then steps the running modifiers. The cursor
 * is in screen coordinates with y down. A press focuses the control under the cursor (or none)
 * and is remembered, so that the release and the drags go to the pressed control even after the
 * cursor left it; the wheel goes to the hovered control, and the control's sound cues (AgeAudio)
 * hear the mouse too. The focused control gets KeyDown when a key or button goes down, KeyInput
 * when characters are typed and UpdateFocused every frame. With AutoInit, Start calls Init; the
 * GUI manager turns it off to call Init itself.
 */
using Cyrotor;
using System.Collections.Generic;
using UnityEngine;

public partial class AgeManager : MonoBehaviour
{
	public static bool AutoInit = true;

	/// <summary>
	/// Time.realtimeSinceStartup at the end of the last frame.
	/// </summary>
	public static float LastRealtimeSinceStartup;

	public bool ShowGui = true;
	public AgeRenderInfo RenderInfo = new AgeRenderInfo();

	private readonly AgeControl[] pressedControls = new AgeControl[3];
	private AgeControl hoveredControl;
	private AgeControl focusedControl;

	public static AgeManager Instance { get; private set; }

	public static bool IsMouseCovered
	{
		get { return Instance != null && Instance.MouseCovered; }
	}

	public AgeControl FocusedControl { get; set; }
	public Vector2 Cursor { get; private set; }
	public AgeTransform OverrolledTransform { get; private set; }
	public bool MouseCovered { get; private set; }

	public void Init()
	{
		LastRealtimeSinceStartup = Time.realtimeSinceStartup;
		GetRoots().ForEach(root => root.Init());
		BuildAtlas();
	}

	/// <summary>
	/// Loads a texture from the resources by name; null, with a warning when asked, if there is
	/// none.
	/// </summary>
	public Texture2D FindDynamicTexture(string textureName, bool warnIfMissing)
	{
		Texture2D texture = Resources.Load(textureName, typeof(Texture2D)) as Texture2D;
		if (texture == null && warnIfMissing)
		{
			Diagnostics.LogWarning("Dynamic texture '{0}' not found", textureName);
		}
		return texture;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		if (AutoInit)
		{
			Init();
		}
	}

	private void Update()
	{
		List<AgeTransform> roots = GetRoots();
		roots.ForEach(root => root.UpdateHierarchy());

		Vector2 cursor = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		Vector2 offset = cursor - Cursor;
		Cursor = cursor;
		OverrolledTransform = null;
		bool covered = false;
		for (int index = roots.Count - 1; index >= 0 && OverrolledTransform == null; index--)
		{
			OverrolledTransform = roots[index].Pick(cursor, ref covered);
		}
		MouseCovered = covered || OverrolledTransform != null;
		AgeControl hovered = null;
		for (AgeTransform element = OverrolledTransform; element != null && hovered == null; element = element.GetParent())
		{
			hovered = element.AgeControl;
		}
		if (hovered != hoveredControl)
		{
			if (hoveredControl != null)
			{
				hoveredControl.MouseLeave(cursor);
				hoveredControl.GetComponent<AgeAudio>()?.MouseLeave(cursor);
			}
			hoveredControl = hovered;
			if (hovered != null)
			{
				hovered.MouseEnter(cursor);
				hovered.GetComponent<AgeAudio>()?.MouseEnter(cursor);
			}
		}

		for (int button = 0; button < pressedControls.Length; button++)
		{
			AgeMouseEventData mouseEventData = new AgeMouseEventData { MouseButtonIndex = button, Cursor = cursor };
			if (Input.GetMouseButtonDown(button))
			{
				FocusedControl = hovered;
				pressedControls[button] = hovered;
				if (hovered != null)
				{
					hovered.MouseDown(mouseEventData);
					hovered.GetComponent<AgeAudio>()?.MouseDown(mouseEventData);
				}
			}
			if (Input.GetMouseButtonUp(button) && pressedControls[button] != null)
			{
				AgeControl pressed = pressedControls[button];
				pressedControls[button] = null;
				pressed.MouseUp(mouseEventData);
				pressed.GetComponent<AgeAudio>()?.MouseUp(mouseEventData);
			}
		}
		if (pressedControls[0] != null && offset != Vector2.zero)
		{
			pressedControls[0].MouseDrag(offset);
		}
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (hovered != null && wheel != 0f)
		{
			hovered.MouseWheel(wheel);
		}

		if (FocusedControl != focusedControl)
		{
			AgeControl lost = focusedControl;
			focusedControl = FocusedControl;
			if (lost != null)
			{
				lost.FocusLoss();
			}
			if (focusedControl != null)
			{
				focusedControl.FocusGain();
			}
		}
		if (focusedControl != null)
		{
			if (Input.anyKeyDown)
			{
				focusedControl.KeyDown();
			}
			if (!string.IsNullOrEmpty(Input.inputString))
			{
				focusedControl.KeyInput();
			}
			focusedControl.UpdateFocused();
		}

		foreach (AgeModifier modifier in GetComponentsInChildren<AgeModifier>())
		{
			modifier.UpdateModifier();
		}
	}

	/// <summary>
	/// After the updates and the coroutines of the frame, so that both measure the real time since the last frame.
	/// </summary>
	private void LateUpdate()
	{
		LastRealtimeSinceStartup = Time.realtimeSinceStartup;
	}

	private List<AgeTransform> GetRoots()
	{
		return new List<AgeTransform>(GetComponentsInChildren<AgeTransform>()).FindAll(element => element.GetParent() == null);
	}
}
