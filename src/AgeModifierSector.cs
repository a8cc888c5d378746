/*
 * Animates a sector shape's angles and radii by sending each enabled value as its own message to
 * any component on the object that handles it. Angles are rounded to whole numbers, and radii are
 * sent as interpolated.
 */
using UnityEngine;

/// <summary>
/// This modifiers works specifically with the AgePrimitiveSector primitive, modifying the angle and the radius of the
/// sector between two points.
/// </summary>
public class AgeModifierSector : AgeModifier
{
	/// <summary>
	/// Whether to animate the sector's minimum angle
	/// </summary>
	public bool AnimateMinAngle;

	/// <summary>
	/// The animation's initial value for the sector minimum angle
	/// </summary>
	public float StartMinAngle;

	/// <summary>
	/// The animation's end value for the sector minimum angle
	/// </summary>
	public float EndMinAngle;

	/// <summary>
	/// Whether to animate the sector's maximum angle
	/// </summary>
	public bool AnimateMaxAngle;

	/// <summary>
	/// The animation's initial value for the sector maximum angle
	/// </summary>
	public float StartMaxAngle;

	/// <summary>
	/// The animation's end value for the sector maximum angle
	/// </summary>
	public float EndMaxAngle;

	/// <summary>
	/// Whether to animate the sector's minimum radius
	/// </summary>
	public bool AnimateMinRadius;

	/// <summary>
	/// The animation's initial value for the sector minimum radius
	/// </summary>
	public float StartMinRadius;

	/// <summary>
	/// The animation's end value for the sector minimum radius
	/// </summary>
	public float EndMinRadius;

	/// <summary>
	/// Whether to animate the sector's maximum radius
	/// </summary>
	public bool AnimateMaxRadius;

	/// <summary>
	/// The animation's initial value for the sector maximum radius
	/// </summary>
	public float StartMaxRadius;

	/// <summary>
	/// The animation's end value for the sector maximum radius
	/// </summary>
	public float EndMaxRadius;

	protected override void SpecificUpdate()
	{
		// The four channels are independent, and a disabled channel sends nothing.
		if (AnimateMinAngle)
		{
			// Angles are rounded to the nearest whole number before sending. Example: 44.6 is sent
			// as 45.
			SendMessage("OnApplyMinAngle", (float)Mathf.Round(EvaluateValue(StartMinAngle, EndMinAngle)), SendMessageOptions.DontRequireReceiver);
		}

		if (AnimateMaxAngle)
		{
			SendMessage("OnApplyMaxAngle", (float)Mathf.Round(EvaluateValue(StartMaxAngle, EndMaxAngle)), SendMessageOptions.DontRequireReceiver);
		}

		if (AnimateMinRadius)
		{
			// Radii are not rounded, so they change smoothly.
			SendMessage("OnApplyMinRadius", EvaluateValue(StartMinRadius, EndMinRadius), SendMessageOptions.DontRequireReceiver);
		}

		if (AnimateMaxRadius)
		{
			SendMessage("OnApplyMaxRadius", EvaluateValue(StartMaxRadius, EndMaxRadius), SendMessageOptions.DontRequireReceiver);
		}
	}
}
