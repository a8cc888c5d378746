/*
 * Fades an element's AgeTransform.Alpha between StartAlpha and EndAlpha on the shared modifier
 * clock; AnimateToAlpha starts a fade from whatever alpha the element has now.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the alpha of the AgeTransform of the object it's attached to between two values.
/// </summary>
public class AgeModifierAlpha : AgeModifier
{
	/// <summary>
	/// The start alpha for the animation
	/// </summary>
	public float StartAlpha;
	/// <summary>
	/// The end alpha for the animation
	/// </summary>
	public float EndAlpha = 1.0f;

	/// <summary>
	/// Animates the alpha of AgeTransform to the specified destination.
	/// </summary>
	/// <param name="destination">Destination.</param>
	public void AnimateToAlpha(float destination)
	{
		// Without an AgeTransform no endpoint changes and no animation starts.
		if (AgeTransform != null)
		{
			StartAlpha = AgeTransform.Alpha;
			EndAlpha = destination;
			StartAnimation();
		}
	}

	protected override void SpecificUpdate()
	{
		if (AgeTransform != null)
		{
			AgeTransform.Alpha = EvaluateValue(StartAlpha, EndAlpha);
		}
	}
}
