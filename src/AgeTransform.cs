/*
 * The rectangle tree of the Age GUI. Each element keeps its Position relative to the top-left
 * corner of its parent element, y down, and finds its parent and children through the engine's
 * transforms. An Anchored element takes its attached edges from its parent's size: the left edge
 * lies at PixelMarginLeft + (parent width - PixelMarginLeft) * PercentLeft / 100 + PixelOffsetLeft
 * and the right edge at (parent width - PixelMarginRight) * PercentRight / 100 - PixelOffsetRight;
 * top and bottom follow the same rules, and an element attached on both sides is stretched
 * between them. A TableArrangement element lays its visible children out in rows of cells of
 * ChildWidth by ChildHeight, with the spacings between them. A change marks the element dirty,
 * and its subtree with it unless PropagateDirty is off; its layout is resolved when its position
 * is read or when AgeManager walks the tree each frame, and then its control and primitives get
 * OnPositionRecomputed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public partial class AgeTransform : MonoBehaviour
{
	[SerializeField] private Rect position;
	[SerializeField] private bool visible = true;
	[SerializeField] private bool anchored;
	[SerializeField] private bool attachLeft;
	[SerializeField] private bool attachRight;
	[SerializeField] private bool attachTop;
	[SerializeField] private bool attachBottom;
	[SerializeField] private float percentLeft;
	[SerializeField] private float percentRight = 100f;
	[SerializeField] private float percentTop;
	[SerializeField] private float percentBottom = 100f;
	[SerializeField] private float pixelMarginLeft;
	[SerializeField] private float pixelMarginRight;
	[SerializeField] private float pixelMarginTop;
	[SerializeField] private float pixelMarginBottom;
	[SerializeField] private float pixelOffsetLeft;
	[SerializeField] private float pixelOffsetRight;
	[SerializeField] private float pixelOffsetTop;
	[SerializeField] private float pixelOffsetBottom;
	[SerializeField] private bool tableArrangement;
	[SerializeField] private float childWidth;
	[SerializeField] private float childHeight;
	[SerializeField] private float horizontalSpacing;
	[SerializeField] private float verticalSpacing;
	private bool dirtyPosition = true;

	[field: SerializeField] public float Z { get; set; }
	[field: SerializeField] public float Alpha { get; set; } = 1f;
	[field: SerializeField] public bool Enable { get; set; } = true;
	[field: SerializeField] public bool PropagateDirty { get; set; } = true;
	[field: SerializeField] public bool FixedSize { get; set; }
	[field: SerializeField] public bool LocalMatrix { get; set; }
	[field: SerializeField] public float TiltAngle { get; set; }
	[field: SerializeField] public float UniformScale { get; set; } = 1f;
	[field: SerializeField] public bool OverrideClip { get; set; }
	[field: SerializeField] public bool StartNewMesh { get; set; }

	/// <summary>
	/// Marking an element dirty marks its subtree too, unless PropagateDirty is off.
	/// </summary>
	public bool DirtyPosition
	{
		get { return dirtyPosition; }
		set
		{
			dirtyPosition = value;
			if (value && PropagateDirty)
			{
				GetChildren().ForEach(child => child.DirtyPosition = true);
			}
		}
	}

	public Rect Position
	{
		get
		{
			if (DirtyPosition)
			{
				UpdatePosition();
			}
			return position;
		}
		set { if (position != value) { position = value; DirtyPosition = true; } }
	}

	public float X { get { return Position.x; } set { Rect rect = Position; rect.x = value; Position = rect; } }
	public float Y { get { return Position.y; } set { Rect rect = Position; rect.y = value; Position = rect; } }
	public float Width { get { return Position.width; } set { Rect rect = Position; rect.width = value; Position = rect; } }
	public float Height { get { return Position.height; } set { Rect rect = Position; rect.height = value; Position = rect; } }

	public bool Anchored { get { return anchored; } set { Set(ref anchored, value); } }
	public bool AttachLeft { get { return attachLeft; } set { Set(ref attachLeft, value); } }
	public bool AttachRight { get { return attachRight; } set { Set(ref attachRight, value); } }
	public bool AttachTop { get { return attachTop; } set { Set(ref attachTop, value); } }
	public bool AttachBottom { get { return attachBottom; } set { Set(ref attachBottom, value); } }
	public float PercentLeft { get { return percentLeft; } set { Set(ref percentLeft, value); } }
	public float PercentRight { get { return percentRight; } set { Set(ref percentRight, value); } }
	public float PercentTop { get { return percentTop; } set { Set(ref percentTop, value); } }
	public float PercentBottom { get { return percentBottom; } set { Set(ref percentBottom, value); } }
	public float PixelMarginLeft { get { return pixelMarginLeft; } set { Set(ref pixelMarginLeft, value); } }
	public float PixelMarginRight { get { return pixelMarginRight; } set { Set(ref pixelMarginRight, value); } }
	public float PixelMarginTop { get { return pixelMarginTop; } set { Set(ref pixelMarginTop, value); } }
	public float PixelMarginBottom { get { return pixelMarginBottom; } set { Set(ref pixelMarginBottom, value); } }
	public float PixelOffsetLeft { get { return pixelOffsetLeft; } set { Set(ref pixelOffsetLeft, value); } }
	public float PixelOffsetRight { get { return pixelOffsetRight; } set { Set(ref pixelOffsetRight, value); } }
	public float PixelOffsetTop { get { return pixelOffsetTop; } set { Set(ref pixelOffsetTop, value); } }
	public float PixelOffsetBottom { get { return pixelOffsetBottom; } set { Set(ref pixelOffsetBottom, value); } }
	public bool TableArrangement { get { return tableArrangement; } set { Set(ref tableArrangement, value); } }
	public float ChildWidth { get { return childWidth; } set { Set(ref childWidth, value); } }
	public float ChildHeight { get { return childHeight; } set { Set(ref childHeight, value); } }
	public float HorizontalSpacing { get { return horizontalSpacing; } set { Set(ref horizontalSpacing, value); } }
	public float VerticalSpacing { get { return verticalSpacing; } set { Set(ref verticalSpacing, value); } }

	/// <summary>
	/// OnVisible goes to the control, the primitives, the modifiers and the sound cues of the
	/// element on each change, and to the primitives of the subtree shown or hidden with it.
	/// </summary>
	public bool Visible
	{
		get { return visible; }
		set
		{
			if (visible != value)
			{
				visible = value;
				AgeControl control = AgeControl;
				if (control != null)
				{
					control.OnVisible(visible);
				}
				ShowPrimitives(visible);
				foreach (AgeModifier modifier in AgeModifiers)
				{
					modifier.OnVisible(visible);
				}
				GetComponent<AgeAudio>()?.OnVisible(visible);
			}
		}
	}

	private void ShowPrimitives(bool shown)
	{
		foreach (AgePrimitive primitive in GetComponents<AgePrimitive>())
		{
			primitive.OnVisible(shown);
		}
		GetChildren().FindAll(child => child.Visible).ForEach(child => child.ShowPrimitives(shown));
	}

	public AgeAtlas AgeAtlas { get { return AgeManager.Instance != null ? AgeManager.Instance.RenderInfo.Atlas : null; } }
	public AgeControl AgeControl { get { return GetComponent<AgeControl>(); } }
	public AgeTooltip AgeTooltip { get { return GetComponent<AgeTooltip>(); } }
	public AgeModifier[] AgeModifiers { get { return GetComponents<AgeModifier>(); } }
	public bool HasModifiers { get { return AgeModifiers.Length > 0; } }
	public bool ModifiersRunning { get { return HaveModifiersRunning(); } }

	public bool HaveModifiersRunning()
	{
		return Array.Exists(AgeModifiers, modifier => modifier.IsStarted() && !modifier.IsComplete());
	}

	public void StartAllModifiers(bool forward, bool hierarchical = false)
	{
		foreach (AgeModifier modifier in AgeModifiers)
		{
			if (forward)
			{
				modifier.StartAnimation();
			}
			else
			{
				modifier.StartAnimationReverse();
			}
		}
		if (hierarchical)
		{
			GetChildren().ForEach(child => child.StartAllModifiers(forward, true));
		}
	}

	/// <summary>
	/// Rewinds the modifiers to their start, or to their end when toStart is false.
	/// </summary>
	public void ResetAllModifiers(bool toStart, bool hierarchical = false)
	{
		foreach (AgeModifier modifier in AgeModifiers)
		{
			if (toStart)
			{
				modifier.Reset();
			}
			else
			{
				modifier.ResetToEnd();
			}
		}
		if (hierarchical)
		{
			GetChildren().ForEach(child => child.ResetAllModifiers(toStart, true));
		}
	}

	public AgeTransform GetParent()
	{
		return transform.parent != null ? transform.parent.GetComponent<AgeTransform>() : null;
	}

	public List<AgeTransform> GetChildren()
	{
		List<AgeTransform> children = new List<AgeTransform>();
		foreach (Transform child in transform)
		{
			AgeTransform childTransform = child.GetComponent<AgeTransform>();
			if (childTransform != null)
			{
				children.Add(childTransform);
			}
		}
		return children;
	}

	public AgeTransform InstanciateChild(Transform prefab, string name)
	{
		GameObject child = (GameObject)Instantiate(prefab.gameObject);
		child.name = name;
		child.transform.parent = transform;
		DirtyPosition = true;
		return child.GetComponent<AgeTransform>();
	}

	/// <summary>
	/// Adds copies of the prefab, named baseName and their index, until there are count children.
	/// </summary>
	public void ReserveChildren(int count, Transform prefab, string baseName)
	{
		for (int index = GetChildren().Count; index < count; index++)
		{
			InstanciateChild(prefab, baseName + index);
		}
	}

	/// <summary>
	/// Shows one child for each item and hands both to the callback; with reserve, children are
	/// first added as copies of the first one, and with hideUnused the children left over are
	/// hidden.
	/// </summary>
	public void RefreshChildrenArray<T>(T[] items, Action<AgeTransform, T, int> refresh, bool hideUnused, bool reserve)
	{
		List<AgeTransform> children = GetChildren();
		if (reserve && children.Count > 0)
		{
			ReserveChildren(items.Length, children[0].transform, children[0].name);
			children = GetChildren();
		}
		for (int index = 0; index < children.Count; index++)
		{
			if (index < items.Length)
			{
				children[index].Visible = true;
				refresh(children[index], items[index], index);
			}
			else if (hideUnused)
			{
				children[index].Visible = false;
			}
		}
		ApplyDirtyStructure();
	}

	/// <summary>
	/// Lays the element and its children out again at once, after children were added or shown.
	/// </summary>
	public void ApplyDirtyStructure()
	{
		DirtyPosition = true;
		UpdateHierarchy();
	}

	public void ComputeGlobalPosition(out Rect globalPosition)
	{
		globalPosition = Position;
		for (AgeTransform parent = GetParent(); parent != null; parent = parent.GetParent())
		{
			globalPosition.x += parent.X;
			globalPosition.y += parent.Y;
		}
	}

	public void ApplyHighDefinitionHierarchical(float scale)
	{
		BroadcastMessage("OnApplyHighDefinition", scale, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Lays the whole subtree out again, and has its primitives recompute themselves.
	/// </summary>
	public void Init()
	{
		DirtyPosition = true;
		GetChildren().ForEach(child => child.Init());
		UpdateHierarchy();
		foreach (AgePrimitive primitive in GetComponents<AgePrimitive>())
		{
			primitive.OnPositionRecomputed(true);
		}
	}

	/// <summary>
	/// Resolves the dirty elements of the subtree, parents first.
	/// </summary>
	internal void UpdateHierarchy()
	{
		if (DirtyPosition)
		{
			UpdatePosition();
		}
		GetChildren().ForEach(child => child.UpdateHierarchy());
	}

	/// <summary>
	/// Finds the deepest visible and enabled element under the cursor, given in the parent's
	/// coordinates, that holds a control or a tooltip. The children are searched last first, and
	/// only inside this element's rectangle unless they override the clip. An element that draws
	/// (has a primitive) under the cursor covers it.
	/// </summary>
	internal AgeTransform Pick(Vector2 cursor, ref bool covered)
	{
		if (!Visible || !Enable || !gameObject.activeInHierarchy)
		{
			return null;
		}
		Rect rect = Position;
		bool inside = rect.Contains(cursor);
		covered |= inside && GetComponent<AgePrimitive>() != null;
		List<AgeTransform> children = GetChildren();
		for (int index = children.Count - 1; index >= 0; index--)
		{
			AgeTransform picked = (inside || children[index].OverrideClip) ? children[index].Pick(new Vector2(cursor.x - rect.x, cursor.y - rect.y), ref covered) : null;
			if (picked != null)
			{
				return picked;
			}
		}
		AgeControl control = AgeControl;
		return (control != null ? control.Contains(cursor) : inside && AgeTooltip != null) ? this : null;
	}

	protected virtual void Awake()
	{
		if (AgeUtils.HighDefinition)
		{
			OnApplyHighDefinition(AgeUtils.HighDefinitionFactor);
		}
	}

	private void UpdatePosition()
	{
		dirtyPosition = false;
		AgeTransform parent = GetParent();
		if (Anchored && parent != null)
		{
			Rect area = parent.Position;
			float x = position.x, width = position.width, y = position.y, height = position.height;
			Anchor(ref x, ref width, area.width, AttachLeft, AttachRight, PercentLeft, PercentRight, PixelMarginLeft, PixelMarginRight, PixelOffsetLeft, PixelOffsetRight);
			Anchor(ref y, ref height, area.height, AttachTop, AttachBottom, PercentTop, PercentBottom, PixelMarginTop, PixelMarginBottom, PixelOffsetTop, PixelOffsetBottom);
			position = new Rect(x, y, width, height);
		}
		if (TableArrangement)
		{
			ArrangeTable(GetChildren().FindAll(child => child.Visible));
		}
		AgeControl control = AgeControl;
		if (control != null)
		{
			control.OnPositionRecomputed();
		}
		foreach (AgePrimitive primitive in GetComponents<AgePrimitive>())
		{
			primitive.OnPositionRecomputed();
		}
	}

	private static void Anchor(ref float start, ref float size, float parentSize, bool attachStart, bool attachEnd, float percentStart, float percentEnd, float marginStart, float marginEnd, float offsetStart, float offsetEnd)
	{
		float low = marginStart + (parentSize - marginStart) * percentStart / 100f + offsetStart;
		float high = (parentSize - marginEnd) * percentEnd / 100f - offsetEnd;
		if (attachStart && attachEnd)
		{
			start = low;
			size = high - low;
		}
		else if (attachStart)
		{
			start = low;
		}
		else if (attachEnd)
		{
			start = high - size;
		}
	}

	/// <summary>
	/// Fills rows from left to right with as many cells as the width holds, at least one.
	/// </summary>
	private void ArrangeTable(List<AgeTransform> children)
	{
		float cellWidth = ChildWidth + HorizontalSpacing;
		int columns = Mathf.Max(1, cellWidth > 0f ? (int)((position.width + HorizontalSpacing) / cellWidth) : 1);
		for (int index = 0; index < children.Count; index++)
		{
			children[index].Position = new Rect((index % columns) * cellWidth, (index / columns) * (ChildHeight + VerticalSpacing), ChildWidth, ChildHeight);
		}
	}

	/// <summary>
	/// The drop list's popup sends these three to each item; they pass the value to the whole
	/// subtree of the item.
	/// </summary>
	private void OnApplyTextHierarchical(string text)
	{
		BroadcastMessage("OnApplyText", text, SendMessageOptions.DontRequireReceiver);
	}

	private void OnApplyColorSpecialHierarchical(Color color)
	{
		BroadcastMessage("OnApplyColorSpecial", color, SendMessageOptions.DontRequireReceiver);
	}

	private void OnApplyImageSpecialHierarchical(Texture2D image)
	{
		BroadcastMessage("OnApplyImageSpecial", image, SendMessageOptions.DontRequireReceiver);
	}

	private void Set<T>(ref T field, T value)
	{
		if (!EqualityComparer<T>.Default.Equals(field, value))
		{
			field = value;
			DirtyPosition = true;
		}
	}

	/// <summary>
	/// Scales the pixel sizes, unless FixedSize; ApplyHighDefinitionHierarchical sends it.
	/// </summary>
	private void OnApplyHighDefinition(float scale)
	{
		if (!FixedSize)
		{
			position = new Rect(Mathf.Round(scale * position.x), Mathf.Round(scale * position.y), Mathf.Round(scale * position.width), Mathf.Round(scale * position.height));
			pixelMarginLeft = Mathf.Round(scale * pixelMarginLeft);
			pixelMarginRight = Mathf.Round(scale * pixelMarginRight);
			pixelMarginTop = Mathf.Round(scale * pixelMarginTop);
			pixelMarginBottom = Mathf.Round(scale * pixelMarginBottom);
			pixelOffsetLeft = Mathf.Round(scale * pixelOffsetLeft);
			pixelOffsetRight = Mathf.Round(scale * pixelOffsetRight);
			pixelOffsetTop = Mathf.Round(scale * pixelOffsetTop);
			pixelOffsetBottom = Mathf.Round(scale * pixelOffsetBottom);
			childWidth = Mathf.Round(scale * childWidth);
			childHeight = Mathf.Round(scale * childHeight);
			horizontalSpacing = Mathf.Round(scale * horizontalSpacing);
			verticalSpacing = Mathf.Round(scale * verticalSpacing);
			DirtyPosition = true;
		}
	}
}
