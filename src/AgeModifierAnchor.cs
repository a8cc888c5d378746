/*
 * Animates an element's placement inside its parent: percent anchors on each side, plus pixel
 * margins and pixel offsets, each channel only when its Animate flag is set. On every update each
 * enabled channel is interpolated from the same clock. In high-definition mode Awake scales the
 * pixel endpoints once, and the percent anchors keep their values.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the margins and offsets the AgeTransform of the object it's attached to between two values, by
/// anchoring the object at some point in its parent. You can animate as many points as you want.
/// </summary>
public class AgeModifierAnchor : AgeModifier
{
	/// <summary>
	/// Whether to animate a left-side anchoring of this AgeTransform
	/// </summary>
	public bool AnimateLeft;

	/// <summary>
	/// Start value of that left-side anchoring
	/// </summary>
	public float StartLeft;

	/// <summary>
	/// End value of that left-side anchoring
	/// </summary>
	public float EndLeft;

	/// <summary>
	/// Whether to animate a right-side anchoring of this AgeTransform
	/// </summary>
	public bool AnimateRight;

	/// <summary>
	/// Start value of that right-side anchoring
	/// </summary>
	public float StartRight;

	/// <summary>
	/// End value of that right-side anchoring
	/// </summary>
	public float EndRight;

	/// <summary>
	/// Whether to animate a top-side anchoring of this AgeTransform
	/// </summary>
	public bool AnimateTop;

	/// <summary>
	/// Start value of that top-side anchoring
	/// </summary>
	public float StartTop;

	/// <summary>
	/// End value of that top-side anchoring
	/// </summary>
	public float EndTop;

	/// <summary>
	/// Whether to animate a bottom-side anchoring of this AgeTransform
	/// </summary>
	public bool AnimateBottom;

	/// <summary>
	/// Start value of that bottom-side anchoring
	/// </summary>
	public float StartBottom;

	/// <summary>
	/// End value of that bottom-side anchoring
	/// </summary>
	public float EndBottom;

	/// <summary>
	/// Whether to animate a left-side margin of this AgeTransform
	/// </summary>
	public bool AnimateLeftMargin;

	/// <summary>
	/// Start value of that left-side margin
	/// </summary>
	public float StartLeftMargin;

	/// <summary>
	/// End value of that left-side margin
	/// </summary>
	public float EndLeftMargin;

	/// <summary>
	/// Whether to animate a right-side margin of this AgeTransform
	/// </summary>
	public bool AnimateRightMargin;

	/// <summary>
	/// Start value of that right-side margin
	/// </summary>
	public float StartRightMargin;

	/// <summary>
	/// End value of that right-side margin
	/// </summary>
	public float EndRightMargin;

	/// <summary>
	///  Whether to animate a top-side margin of this AgeTransform
	/// </summary>
	public bool AnimateTopMargin;

	/// <summary>
	/// Start value of that top-side margin
	/// </summary>
	public float StartTopMargin;

	/// <summary>
	/// End value of that top-side margin
	/// </summary>
	public float EndTopMargin;

	/// <summary>
	/// Whether to animate a bottom-side margin of this AgeTransform
	/// </summary>
	public bool AnimateBottomMargin;

	/// <summary>
	/// Start value of that bottom-side margin
	/// </summary>
	public float StartBottomMargin;

	/// <summary>
	/// End value of that bottom-side margin
	/// </summary>
	public float EndBottomMargin;

	/// <summary>
	/// Whether to animate a left-side offset of this AgeTransform
	/// </summary>
	public bool AnimateLeftOffset;

	/// <summary>
	/// Start value of that left-side offset
	/// </summary>
	public float StartLeftOffset;

	/// <summary>
	/// End value of that left-side offset
	/// </summary>
	public float EndLeftOffset;

	/// <summary>
	/// Whether to animate a right-side offset of this AgeTransform
	/// </summary>
	public bool AnimateRightOffset;

	/// <summary>
	/// Start value of that right-side offset
	/// </summary>
	public float StartRightOffset;

	/// <summary>
	/// End value of that right-side offset
	/// </summary>
	public float EndRightOffset;

	/// <summary>
	/// Whether to animate a top-side offset of this AgeTransform
	/// </summary>
	public bool AnimateTopOffset;

	/// <summary>
	/// Start value of that top-side offset
	/// </summary>
	public float StartTopOffset;

	/// <summary>
	/// End value of that top-side offset
	/// </summary>
	public float EndTopOffset;

	/// <summary>
	/// Whether to animate a bottom-side offset of this AgeTransform
	/// </summary>
	public bool AnimateBottomOffset;

	/// <summary>
	/// Start value of that bottom-side offset
	/// </summary>
	public float StartBottomOffset;

	/// <summary>
	/// End value of that bottom-side offset
	/// </summary>
	public float EndBottomOffset;

	protected override void Awake()
	{
		// base.Awake must run first because OnApplyHighDefinition reads AgeTransform, which in
		// play mode is the reference that base.Awake caches.
		base.Awake();

		// Awake runs once per component instance, so the stored endpoints are scaled exactly once.
		if (AgeUtils.HighDefinition)
		{
			OnApplyHighDefinition(AgeUtils.HighDefinitionFactor);
		}
	}

	/// <summary>
	/// Channels are independent: any combination can be on, and a disabled channel keeps whatever
	/// value the AgeTransform already holds.
	/// </summary>
	protected override void SpecificUpdate()
	{
		if (AgeTransform != null)
		{
			if (AnimateLeft)
			{
				// Percent anchors take the interpolated float as it is.
				AgeTransform.PercentLeft = EvaluateValue(StartLeft, EndLeft);
			}

			if (AnimateRight)
			{
				AgeTransform.PercentRight = EvaluateValue(StartRight, EndRight);
			}

			if (AnimateTop)
			{
				AgeTransform.PercentTop = EvaluateValue(StartTop, EndTop);
			}

			if (AnimateBottom)
			{
				AgeTransform.PercentBottom = EvaluateValue(StartBottom, EndBottom);
			}

			if (AnimateLeftMargin)
			{
				// Pixel channels are cast to int, which truncates toward zero: 12.7 becomes 12 and
				// -3.7 becomes -3.
				AgeTransform.PixelMarginLeft = (int)EvaluateValue(StartLeftMargin, EndLeftMargin);
			}

			if (AnimateRightMargin)
			{
				AgeTransform.PixelMarginRight = (int)EvaluateValue(StartRightMargin, EndRightMargin);
			}

			if (AnimateTopMargin)
			{
				AgeTransform.PixelMarginTop = (int)EvaluateValue(StartTopMargin, EndTopMargin);
			}

			if (AnimateBottomMargin)
			{
				AgeTransform.PixelMarginBottom = (int)EvaluateValue(StartBottomMargin, EndBottomMargin);
			}

			if (AnimateLeftOffset)
			{
				// Offsets are handled like margins: interpolated, then truncated to whole pixels.
				AgeTransform.PixelOffsetLeft = (int)EvaluateValue(StartLeftOffset, EndLeftOffset);
			}

			if (AnimateRightOffset)
			{
				AgeTransform.PixelOffsetRight = (int)EvaluateValue(StartRightOffset, EndRightOffset);
			}

			if (AnimateTopOffset)
			{
				AgeTransform.PixelOffsetTop = (int)EvaluateValue(StartTopOffset, EndTopOffset);
			}

			if (AnimateBottomOffset)
			{
				AgeTransform.PixelOffsetBottom = (int)EvaluateValue(StartBottomOffset, EndBottomOffset);
			}
		}
	}

	/// <summary>
	/// Only pixel endpoints are scaled here; percent anchors are ratios of the parent and stay as
	/// they are.
	/// </summary>
	private void OnApplyHighDefinition(float scale)
	{
		// FixedSize elements keep their pixel values; for other elements both endpoints of every
		// margin and offset are multiplied and rounded. Example: a factor of 1.5 turns a margin of
		// 9 into 13.5, stored as 14.
		if (!AgeTransform.FixedSize)
		{
			StartLeftMargin = Mathf.Round(scale * StartLeftMargin);
			EndLeftMargin = Mathf.Round(scale * EndLeftMargin);

			StartRightMargin = Mathf.Round(scale * StartRightMargin);
			EndRightMargin = Mathf.Round(scale * EndRightMargin);

			StartTopMargin = Mathf.Round(scale * StartTopMargin);
			EndTopMargin = Mathf.Round(scale * EndTopMargin);

			StartBottomMargin = Mathf.Round(scale * StartBottomMargin);
			EndBottomMargin = Mathf.Round(scale * EndBottomMargin);

			StartLeftOffset = Mathf.Round(scale * StartLeftOffset);
			EndLeftOffset = Mathf.Round(scale * EndLeftOffset);

			StartRightOffset = Mathf.Round(scale * StartRightOffset);
			EndRightOffset = Mathf.Round(scale * EndRightOffset);

			StartTopOffset = Mathf.Round(scale * StartTopOffset);
			EndTopOffset = Mathf.Round(scale * EndTopOffset);

			StartBottomOffset = Mathf.Round(scale * StartBottomOffset);
			EndBottomOffset = Mathf.Round(scale * EndBottomOffset);
		}
	}
}
