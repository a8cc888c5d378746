/*
 * Picks one of four colours from the AgeControl interaction state and moves the tint to it, using
 * AgeModifierColor's interpolation. Init fixes the duration and turns repeating off.
 * OnUpdateInteraction chooses the target colour; in play mode it starts a transition from the
 * current tint, and in edit mode it applies the colour at once.
 */
using UnityEngine;

/// <summary>
/// This modifiers changes the white-based tint of the AgePrimitive of the object it's attached to between various states from its
/// attached AgeControl
/// </summary>
[ExecuteInEditMode]
public class AgeModifierColorSwitch : AgeModifierColor
{
	public const float SwitchDuration = 0.1f;

	/// <summary>
	/// The object's color in normal state for its attached AgeControl
	/// </summary>
	public Color NormalColor = Color.white;

	/// <summary>
	/// The object's color in hover state for its attached AgeControl
	/// </summary>
	public Color HoverColor = Color.white;

	/// <summary>
	/// The object's color in on state for its attached AgeControl
	/// </summary>
	public Color OnColor = Color.white;

	/// <summary>
	/// The object's color in hover & on state for its attached AgeControl
	/// </summary>
	public Color HoverOnColor = Color.white;

	public override void Init()
	{
		// Unlike the base, a second Init does nothing here. The first one resets through base.Init
		// and then overwrites Duration, Repeating and both endpoints, so inspector values for
		// these are replaced.
		if (!initialized)
		{
			base.Init();

			Duration = AgeUtils.ColorSwitchStandardDuration;
			Repeating = false;

			StartColor = NormalColor;
			EndColor = NormalColor;
		}
	}

	public override void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
	{
		base.OnUpdateInteraction(state);

		Color newImage = NormalColor;

		// Priority: hover and on together first, then hover alone, then on alone, else normal.
		if (state.Hover && state.On)
		{
			newImage = HoverOnColor;
		}
		else if (state.Hover)
		{
			newImage = HoverColor;
		}
		else if (state.On)
		{
			newImage = OnColor;
		}

		// Outside play mode UpdateModifier never steps, so the colour is sent directly instead of
		// being animated.
		if (Application.isPlaying)
		{
			AnimateToColor(newImage);
		}
		else
		{
			// Editor mode
			SendMessage("OnApplyColor", newImage, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Overrides the RGB of the all the colors with the specified one, separating them by alpha.
	/// </summary>
	/// <param name="color">Color.</param>
	public void OverrideRGB(Color color)
	{
		// Only RGB is replaced; each state keeps its own alpha. Example: colour (1,0,0) with a
		// HoverColor alpha of 0.5 gives (1,0,0,0.5). A transition already running keeps its old
		// endpoints.
		NormalColor = new Color(color.r, color.g, color.b, NormalColor.a);
		OnColor = new Color(color.r, color.g, color.b, OnColor.a);
		HoverColor = new Color(color.r, color.g, color.b, HoverColor.a);
		HoverOnColor = new Color(color.r, color.g, color.b, HoverOnColor.a);
	}
}
