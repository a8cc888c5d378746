/*
 * Changes an AgePrimitiveLabel's text by interaction state: OnText when the control is on,
 * NormalText otherwise. The hover state is ignored.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the text of the AgePrimitiveLabel of the object it's attached to between various states.
/// </summary>
[ExecuteInEditMode]
public class AgeModifierLabelSwitch : AgeModifierColor
{
	/// <summary>
	/// The object's text in normal state for its attached AgeControl
	/// </summary>
	public string NormalText = string.Empty;

	/// <summary>
	/// The object's text in on state for its attached AgeControl
	/// </summary>
	public string OnText = string.Empty;

	public override void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
	{
		base.OnUpdateInteraction(state);

		string newText;
		if (state.On)
		{
			newText = OnText;
		}
		else
		{
			newText = NormalText;
		}

		// The text goes out as an OnApplyText message, so nothing happens if no component on the
		// object handles it.
		SendMessage("OnApplyText", newText, SendMessageOptions.DontRequireReceiver);
	}
}
