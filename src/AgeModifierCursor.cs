/*
 * Shows or hides an element used as a mouse cursor and moves it to a given position.
 */
using UnityEngine;

/// <summary>
/// Modifier to control a mouse cursor visibility, alpha and color, as well as its position.
/// </summary>
[ExecuteInEditMode]
public class AgeModifierCursor : AgeModifier
{
	private Color invisible = new Color(0f, 0f, 0f, 0f);

	private void OnShowCursor(bool state)
	{
		// Showing sets a white tint and starts every modifier on the AgeTransform; hiding sets a
		// fully transparent tint and resets them.
		SendMessage("OnApplyColor", state ? Color.white : invisible, SendMessageOptions.DontRequireReceiver);

		if (state)
		{
			AgeTransform.StartAllModifiers(true);
		}
		else
		{
			AgeTransform.ResetAllModifiers(true);
		}
	}

	private void OnCursorPosition(Vector2 position)
	{
		AgeTransform.X = position.x;
		AgeTransform.Y = position.y;
	}
}
