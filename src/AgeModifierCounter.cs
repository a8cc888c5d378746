/*
 * Counts a number shown by an AgePrimitiveLabel from StartValue to EndValue and rewrites the label
 * text on each update.
 */
using UnityEngine;

/// <summary>
/// This modifiers works exclusively with the AgePrimitiveLabel class, by changing its base integer value, printed to screen.
/// </summary>
public class AgeModifierCounter : AgeModifier
{
	private AgePrimitiveLabel controlLabel;

	/// <summary>
	/// The start integer of this progressive counter
	/// </summary>
	public int StartValue = 1;

	/// <summary>
	/// The end integer of this progressive counter
	/// </summary>
	public int EndValue = 10;

	protected override void SpecificUpdate()
	{
		var calculatedText = string.Empty;

		// The interpolated float is rounded to the nearest integer before it becomes text.
		// Example: from 1 to 10, halfway through a LINEAR animation gives 5.5, shown as 6.
		calculatedText += Mathf.RoundToInt(EvaluateValue(StartValue, EndValue));

		// Without an AgePrimitiveLabel on the object the count still runs but nothing is shown.
		if (controlLabel != null)
		{
			controlLabel.Text = calculatedText;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		controlLabel = GetComponent<AgePrimitiveLabel>();
	}
}
