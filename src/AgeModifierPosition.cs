/*
 * Animates an element's rectangle in its AgeTransform: X, Y, width and height, each only when its
 * Animate flag is set. On each update it reads the current rectangle, overwrites the enabled
 * fields with interpolated whole-pixel values and writes the rectangle back. In high-definition
 * mode Awake scales the endpoints once.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the position of the AgeTransform of the object it's attached to between two values. You
/// can animate as many axis as you want.
/// </summary>
public class AgeModifierPosition : AgeModifier
{
	/// <summary>
	/// Whether to animate the X value of the AgeTransform position
	/// </summary>
	public bool AnimateX;

	/// <summary>
	/// Start value of the animation of the AgeTransform position's X
	/// </summary>
	public float StartX;

	/// <summary>
	/// End value of the animation of the AgeTransform position's X
	/// </summary>
	public float EndX;

	/// <summary>
	/// Whether to animate the Y value of the AgeTransform position
	/// </summary>
	public bool AnimateY;

	/// <summary>
	/// Start value of the animation of the AgeTransform position's Y
	/// </summary>
	public float StartY;

	/// <summary>
	/// End value of the animation of the AgeTransform position's Y
	/// </summary>
	public float EndY;

	/// <summary>
	/// Whether to animate the Width value of the AgeTransform position
	/// </summary>
	public bool AnimateWidth;

	/// <summary>
	/// Start value of the animation of the AgeTransform position's Width
	/// </summary>
	public float StartWidth;

	/// <summary>
	/// End value of the animation of the AgeTransform position's Width
	/// </summary>
	public float EndWidth;

	/// <summary>
	/// Whether to animate the Height value of the AgeTransform position
	/// </summary>
	public bool AnimateHeight;

	/// <summary>
	/// Start value of the animation of the AgeTransform position's Height
	/// </summary>
	public float StartHeight;

	/// <summary>
	/// End value of the animation of the AgeTransform position's Height
	/// </summary>
	public float EndHeight;

	protected override void Awake()
	{
		// base.Awake runs first so that the high-definition step can read the cached AgeTransform.
		base.Awake();

		if (AgeUtils.HighDefinition)
		{
			OnApplyHighDefinition(AgeUtils.HighDefinitionFactor);
		}
	}

	protected override void SpecificUpdate()
	{
		if (AgeTransform != null)
		{
			// Starting from the current Position keeps the disabled fields at their present
			// values.
			Rect charRect = AgeTransform.Position;

			if (AnimateX)
			{
				// Values are truncated toward zero: 99.9 becomes 99.
				charRect.x = (int)EvaluateValue(StartX, EndX);
			}

			if (AnimateY)
			{
				charRect.y = (int)EvaluateValue(StartY, EndY);
			}

			if (AnimateWidth)
			{
				charRect.width = (int)EvaluateValue(StartWidth, EndWidth);
			}

			if (AnimateHeight)
			{
				charRect.height = (int)EvaluateValue(StartHeight, EndHeight);
			}

			// The whole rectangle is assigned back because Rect is a struct, and the edited copy
			// has no effect until then.
			AgeTransform.Position = charRect;
		}
	}

	private void OnApplyHighDefinition(float scale)
	{
		// Skipped for FixedSize elements. Example: a factor of 2 turns StartX 15 into 30 and
		// EndWidth 7.5 into 15.
		if (!AgeTransform.FixedSize)
		{
			StartX = Mathf.Round(scale * StartX);
			EndX = Mathf.Round(scale * EndX);

			StartY = Mathf.Round(scale * StartY);
			EndY = Mathf.Round(scale * EndY);

			StartWidth = Mathf.Round(scale * StartWidth);
			EndWidth = Mathf.Round(scale * EndWidth);

			StartHeight = Mathf.Round(scale * StartHeight);
			EndHeight = Mathf.Round(scale * EndHeight);
		}
	}
}
