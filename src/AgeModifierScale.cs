/*
 * Scales an element uniformly from StartScale to EndScale; with the default values it grows from 0
 * to full size.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the uniform scale of the AgeTransform of the object it's attached to between two values.
/// </summary>
public class AgeModifierScale : AgeModifier
{
	/// <summary>
	/// Start value of the scale animation of the AgeTransform
	/// </summary>
	public float StartScale;

	/// <summary>
	/// End value of the scale animation of the AgeTransform
	/// </summary>
	public float EndScale = 1f;

	protected override void SpecificUpdate()
	{
		if (AgeTransform != null)
		{
			AgeTransform.UniformScale = EvaluateValue(StartScale, EndScale);
		}
	}
}
