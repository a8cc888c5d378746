/*
 * Tints an element by interpolating red, green, blue and alpha between StartColor and EndColor on
 * the shared clock. The result goes out as an OnApplyColor message, which AgePrimitive turns into
 * its TintColor.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the white-based tint of the AgePrimitive of the object it's attached to between two values.
/// </summary>
public class AgeModifierColor : AgeModifier
{
	/// <summary>
	/// The start color for the animation
	/// </summary>
	public Color StartColor = Color.black;
	/// <summary>
	/// The end color for the animation
	/// </summary>
	public Color EndColor = Color.white;

	/// <summary>
	/// Animates the tint color of AgePrimitive to the specified destination.
	/// </summary>
	/// <param name="destination">Destination.</param>
	public void AnimateToColor(Color destination)
	{
		// The new animation starts from the primitive's current tint, so an interrupted transition
		// goes on from where it stands instead of jumping.
		if (AgePrimitive != null)
		{
			StartColor = AgePrimitive.TintColor;
			EndColor = destination;
			StartAnimation();
		}
	}

	protected override void SpecificUpdate()
	{
		// All four channels use the same fraction, so they arrive together. Example: halfway
		// through a LINEAR animation from black to white gives grey 0.5 with alpha 1.
		var calculatedColor = new Color();

		calculatedColor.r = EvaluateValue(StartColor.r, EndColor.r);
		calculatedColor.g = EvaluateValue(StartColor.g, EndColor.g);
		calculatedColor.b = EvaluateValue(StartColor.b, EndColor.b);
		calculatedColor.a = EvaluateValue(StartColor.a, EndColor.a);

		// DontRequireReceiver lets this run without an error on objects that have no OnApplyColor
		// handler.
		SendMessage("OnApplyColor", calculatedColor, SendMessageOptions.DontRequireReceiver);
	}
}
