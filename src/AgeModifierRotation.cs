/*
 * Turns an element's AgeTransform.TiltAngle from StartTiltAngle to EndTiltAngle over the
 * animation.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the trigonometric rotation of the AgeTransform of the object it's attached to between two values.
/// </summary>
public class AgeModifierRotation : AgeModifier
{
	/// <summary>
	/// Start value of the rotation animation of the AgeTransform
	/// </summary>
	public float StartTiltAngle;

	/// <summary>
	/// End value of the rotation animation of the AgeTransform
	/// </summary>
	public float EndTiltAngle;

	protected override void SpecificUpdate()
	{
		// The angle is written only when the AgeTransform uses a local matrix; otherwise the
		// update changes nothing.
		if (AgeTransform != null && AgeTransform.LocalMatrix)
		{
			AgeTransform.TiltAngle = EvaluateValue(StartTiltAngle, EndTiltAngle);
		}
	}
}
