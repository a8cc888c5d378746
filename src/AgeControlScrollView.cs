/*
 * Scrolls a content area (VirtualArea) inside a clipping viewport, with optional horizontal and
 * vertical scroll bars. Configure decides which bars show, shrinks the viewport by their size and
 * sizes their thumbs, then calls ConstraintAndPlace. ConstraintAndPlace clamps the content offset
 * and moves the thumbs. Wheel input, drag offsets, resets and layout recomputation all change
 * VirtualArea.X or Y and end in one of these two methods, so the clamp and the thumb positions
 * follow every change.
 */
using Cyrotor;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlScrollView : AgeControl
{
	/// <summary>
	/// Pixel step per wheel unit for content without table arrangement. MouseWheel multiplies it by
	/// 30 vertically and by 5 horizontally.
	/// </summary>
	public const float ScrollWheelIncrement = 10f;

	[SerializeField] private bool bottomToTop;

	[SerializeField] private AgeTransform viewport;

	[SerializeField] private AgeTransform virtualArea;

	[SerializeField] private AgeControlScrollBar verticalScrollBar;

	[SerializeField] private AgeControlScrollBar horizontalScrollBar;

	/// <summary>
	/// When true, Configure sets the viewport's bottom and right pixel margins to the sizes of the
	/// visible bars, so content is not drawn under them.
	/// </summary>
	[SerializeField] private bool adjustViewport = true;

	[SerializeField] private AgeScrollbarDisplay displayHorizontal = AgeScrollbarDisplay.AS_NEEDED;

	[SerializeField] private AgeScrollbarDisplay displayVertical = AgeScrollbarDisplay.AS_NEEDED;

	public bool AdjustViewport
	{
		get
		{
			return adjustViewport;
		}
		set
		{
			if (adjustViewport != value)
			{
				adjustViewport = value;
				Configure();
			}
		}
	}

	public bool BottomToTop
	{
		get
		{
			return bottomToTop;
		}
		set
		{
			if (bottomToTop != value)
			{
				bottomToTop = value;
				Configure();
			}
		}
	}

	public AgeScrollbarDisplay DisplayHorizontal
	{
		get
		{
			return displayHorizontal;
		}
		set
		{
			if (displayHorizontal != value)
			{
				displayHorizontal = value;
				Configure();
			}
		}
	}

	public AgeScrollbarDisplay DisplayVertical
	{
		get
		{
			return displayVertical;
		}
		set
		{
			if (displayVertical != value)
			{
				displayVertical = value;
				Configure();
			}
		}
	}

	public AgeTransform Viewport
	{
		get
		{
			return viewport;
		}
		set
		{
			viewport = value;
		}
	}

	public AgeTransform VirtualArea
	{
		get
		{
			return virtualArea;
		}
		set
		{
			virtualArea = value;
		}
	}

	public AgeControlScrollBar VerticalScrollBar
	{
		get
		{
			return verticalScrollBar;
		}
		set
		{
			verticalScrollBar = value;
		}
	}

	public AgeControlScrollBar HorizontalScrollBar
	{
		get
		{
			return horizontalScrollBar;
		}
		set
		{
			horizontalScrollBar = value;
		}
	}

	/// <summary>
	/// Scrolls by the least amount that brings child into view, treating child.Y as a position
	/// inside VirtualArea. Example: a 200-high viewport, a child at Y 350 of height 50 and
	/// VirtualArea.Y 0 give a child bottom of 400, which overflows, so VirtualArea.Y becomes 200 -
	/// 350 - 50 = -200 and the child's bottom meets the viewport's bottom.
	/// </summary>
	public void EnsureChildIsVerticallyVisible(AgeTransform child)
	{
		if (Viewport != null && VirtualArea != null)
		{
			if (child.Y + child.Height + VirtualArea.Y > Viewport.Height)
			{
				VirtualArea.Y = Viewport.Height - child.Y - child.Height;
				Configure();
			}
			else if (child.Y + VirtualArea.Y < 0f)
			{
				VirtualArea.Y = 0f - child.Y;
				Configure();
			}
		}
	}

	/// <summary>
	/// Configure runs first so sizes and margins are current. Short content under BottomToTop is
	/// bottom-aligned; anything else goes to offset 0.
	/// </summary>
	public void ResetUp()
	{
		if (VirtualArea != null)
		{
			Configure();
			if (BottomToTop && VirtualArea.Height < Viewport.Height)
			{
				VirtualArea.Y = Viewport.Height - VirtualArea.Height;
			}
			else
			{
				VirtualArea.Y = 0f;
			}
			ConstraintAndPlace();
		}
	}

	public void ResetLeft()
	{
		if (VirtualArea != null)
		{
			VirtualArea.X = 0f;
			Configure();
		}
	}

	/// <summary>
	/// Aligns the content's bottom with the viewport's bottom when the content is taller or
	/// BottomToTop is set. Content of 900 in a 300 viewport gives Y -600.
	/// </summary>
	public void ResetDown()
	{
		if (VirtualArea != null)
		{
			Configure();
			if (VirtualArea.Height > Viewport.Height || BottomToTop)
			{
				VirtualArea.Y = Viewport.Height - VirtualArea.Height;
			}
			else
			{
				VirtualArea.Y = 0f;
			}
			ConstraintAndPlace();
		}
	}

	/// <summary>
	/// Only one axis scrolls: the vertical bar wins if both exist, and with neither bar nothing
	/// moves. Table layouts move by whole cells, eight rows or five columns per wheel unit. Other
	/// content moves 300 pixels vertically or 50 horizontally per unit. ConstraintAndPlace then
	/// clamps the offset and moves the thumb.
	/// </summary>
	public override void MouseWheel(float increment)
	{
		if (VerticalScrollBar != null)
		{
			if (VirtualArea != null && VirtualArea.TableArrangement)
			{
				VirtualArea.Y += 8f * increment * (VirtualArea.ChildHeight + VirtualArea.VerticalSpacing);
			}
			else if (VirtualArea != null)
			{
				VirtualArea.Y += 30f * increment * ScrollWheelIncrement;
			}
			ConstraintAndPlace();
		}
		else if (HorizontalScrollBar != null)
		{
			if (VirtualArea != null && VirtualArea.TableArrangement)
			{
				VirtualArea.X += 5f * increment * (VirtualArea.ChildWidth + VirtualArea.HorizontalSpacing);
			}
			else if (VirtualArea != null)
			{
				VirtualArea.X += 5f * increment * ScrollWheelIncrement;
			}
			ConstraintAndPlace();
		}
	}

	/// <summary>
	/// Marks the viewport and the bars dirty so they lay out again against the new position before
	/// Configure resizes them.
	/// </summary>
	public override void OnPositionRecomputed()
	{
		base.OnPositionRecomputed();
		if (Viewport != null)
		{
			Viewport.DirtyPosition = true;
		}
		if (VerticalScrollBar != null)
		{
			VerticalScrollBar.AgeTransform.DirtyPosition = true;
		}
		if (HorizontalScrollBar != null)
		{
			HorizontalScrollBar.AgeTransform.DirtyPosition = true;
		}
		Configure();
	}

	protected override void Awake()
	{
		base.Awake();
		if (Viewport == null)
		{
			Diagnostics.LogWarning("Undefined viewport in scrollview " + base.name);
		}
		else if ((UnityEngine.Object)Viewport.transform.parent != (UnityEngine.Object)base.transform)
		{
			Diagnostics.LogWarning("The viewport <" + Viewport.name + "> assigned to scrollview " + base.name + " is not its child");
		}
		if (VirtualArea == null)
		{
			Diagnostics.LogWarning("Undefined virtualArea in scrollview " + base.name);
		}
		else if (viewport != null && (UnityEngine.Object)VirtualArea.transform.parent != (UnityEngine.Object)Viewport.transform)
		{
			Diagnostics.LogWarning("The virtualArea <" + VirtualArea.name + "> assigned to scrollview " + base.name + " is not the child of its viewport " + Viewport.name);
		}
		if (HorizontalScrollBar != null && (UnityEngine.Object)HorizontalScrollBar.transform.parent != (UnityEngine.Object)base.transform)
		{
			Diagnostics.LogWarning("The HorizontalScrollBar <" + HorizontalScrollBar.name + "> assigned to scrollview " + base.name + " is not its child");
		}
		if (VerticalScrollBar != null && (UnityEngine.Object)VerticalScrollBar.transform.parent != (UnityEngine.Object)base.transform)
		{
			Diagnostics.LogWarning("The VerticalScrollBar <" + VerticalScrollBar.name + "> assigned to scrollview " + base.name + " is not its child");
		}
		// This transform does not propagate dirtiness; OnPositionRecomputed marks the viewport and
		// the bars dirty itself.
		base.AgeTransform.PropagateDirty = false;
	}

	/// <summary>
	/// Horizontal visibility is decided first and reduces the height left for the vertical bar;
	/// vertical visibility reduces the width left for the horizontal bar. AS_NEEDED compares the
	/// content size with this control's own size. Bars are hidden by setting alpha to 0, not by
	/// deactivating them.
	/// </summary>
	private void Configure()
	{
		bool flag = false;
		if (HorizontalScrollBar != null)
		{
			if (displayHorizontal == AgeScrollbarDisplay.ALWAYS)
			{
				flag = true;
			}
			else if (displayHorizontal == AgeScrollbarDisplay.AS_NEEDED && VirtualArea != null && Viewport != null && VirtualArea.Width > base.AgeTransform.Width)
			{
				flag = true;
			}
			HorizontalScrollBar.AgeTransform.Alpha = ((!flag) ? 0f : 1f);
		}
		float num = base.AgeTransform.Height;
		if (flag && HorizontalScrollBar != null)
		{
			num -= HorizontalScrollBar.AgeTransform.Height;
		}
		bool flag2 = false;
		if (VerticalScrollBar != null)
		{
			if (displayVertical == AgeScrollbarDisplay.ALWAYS)
			{
				flag2 = true;
			}
			else if (displayVertical == AgeScrollbarDisplay.AS_NEEDED && VirtualArea != null && Viewport != null && VirtualArea.Height > base.AgeTransform.Height)
			{
				flag2 = true;
			}
			VerticalScrollBar.AgeTransform.Alpha = ((!flag2) ? 0f : 1f);
		}
		float num2 = base.AgeTransform.Width;
		if (flag2 && VerticalScrollBar != null)
		{
			num2 -= VerticalScrollBar.AgeTransform.Width;
		}
		if (Viewport != null && AdjustViewport)
		{
			if (flag && HorizontalScrollBar != null)
			{
				Viewport.PixelMarginBottom = HorizontalScrollBar.AgeTransform.Height;
			}
			else
			{
				Viewport.PixelMarginBottom = 0f;
			}
			if (flag2 && VerticalScrollBar != null)
			{
				Viewport.PixelMarginRight = VerticalScrollBar.AgeTransform.Width;
			}
			else
			{
				Viewport.PixelMarginRight = 0f;
			}
		}
		// Thumb length is the track length times the visible fraction, rounded. A 300 track with a
		// 300 viewport and 900 of content gives a thumb of 100; otherwise the thumb fills the
		// track.
		float gv = num2;
		if (flag && HorizontalScrollBar != null && VirtualArea.Width > Viewport.Width)
		{
			gv = Mathf.Round(gv * (Viewport.Width / VirtualArea.Width));
		}
		float hv = num;
		if (flag2 && VerticalScrollBar != null && VirtualArea.Height > Viewport.Height)
		{
			hv = Mathf.Round(hv * (Viewport.Height / VirtualArea.Height));
		}
		if (HorizontalScrollBar != null)
		{
			HorizontalScrollBar.ConfigureWidth(num2, gv);
		}
		if (VerticalScrollBar != null)
		{
			VerticalScrollBar.ConfigureHeight(num, hv);
		}
		ConstraintAndPlace();
	}

	/// <summary>
	/// When the content is larger, clamps the offset into [viewport size - content size, 0];
	/// otherwise pins it to 0, or bottom-aligns it vertically under BottomToTop. It then places
	/// each thumb from the scrolled distance -X or -Y. X is rounded, Y is not.
	/// </summary>
	private void ConstraintAndPlace()
	{
		if (VirtualArea != null && Viewport != null)
		{
			if (VirtualArea.Width > Viewport.Width)
			{
				VirtualArea.X = Mathf.Round(Mathf.Clamp(VirtualArea.X, Viewport.Width - VirtualArea.Width, 0f));
			}
			else
			{
				VirtualArea.X = 0f;
			}
			if (HorizontalScrollBar != null)
			{
				HorizontalScrollBar.SetXPosition(Mathf.Max(0f - VirtualArea.X, 0f), VirtualArea.Width);
			}
			if (VirtualArea.Height > Viewport.Height)
			{
				VirtualArea.Y = Mathf.Clamp(VirtualArea.Y, Viewport.Height - VirtualArea.Height, 0f);
			}
			else if (BottomToTop)
			{
				VirtualArea.Y = Viewport.Height - VirtualArea.Height;
			}
			else
			{
				VirtualArea.Y = 0f;
			}
			if (VerticalScrollBar != null)
			{
				VerticalScrollBar.SetYPosition(Mathf.Max(0f - VirtualArea.Y, 0f), VirtualArea.Height);
			}
		}
	}

	private void OnRaisePositionRecomputed()
	{
		Configure();
	}

	/// <summary>
	/// Returns the content to its start position, bottom-aligned under BottomToTop, then Configure
	/// clamps it.
	/// </summary>
	private void OnResetInteraction()
	{
		if (VirtualArea != null)
		{
			VirtualArea.X = 0f;
			if (!BottomToTop)
			{
				VirtualArea.Y = 0f;
			}
			else
			{
				VirtualArea.Y = Viewport.Height - VirtualArea.Height;
			}
		}
		Configure();
	}

	/// <summary>
	/// The offset arrives in viewport units and is scaled by content size over viewport size, so
	/// dragging a thumb moves the content proportionally. With a 300 viewport and 900 of content,
	/// an offset of 10 becomes 30 and X drops by 30. Clamping runs only when something moved.
	/// </summary>
	private void OnScrollOffset(Vector2 offset)
	{
		if (virtualArea != null && viewport != null)
		{
			if (VirtualArea != null && Viewport != null)
			{
				if (offset.x != 0f && VirtualArea.Width > Viewport.Width)
				{
					offset.x *= VirtualArea.Width / Viewport.Width;
				}
				if (offset.y != 0f && VirtualArea.Height > Viewport.Height)
				{
					offset.y *= VirtualArea.Height / Viewport.Height;
				}
			}
			virtualArea.X -= Mathf.Round(offset.x);
			virtualArea.Y -= Mathf.Round(offset.y);
			if (offset.x != 0f || offset.y != 0f)
			{
				ConstraintAndPlace();
			}
		}
	}
}
