/*
 * Forwards interaction state changes to the modifiers of an element's direct children. In play
 * mode it walks AgeTransform.GetChildren and their AgeModifiers lists; in edit mode it walks the
 * Unity Transform children instead. Deeper levels are reached only when a child has its own
 * propagator among its modifiers.
 */
using UnityEngine;

/// <summary>
/// This modifier propagates a call to OnUpdateInteraction from the AgeControl attached to the object it's applied to, to all
/// its child objects Modifiers, recursively.
/// </summary>
[RequireComponent(typeof(AgeTransform))]
[ExecuteInEditMode]
public class AgeModifierInteractionPropagator : AgeModifier
{
	public override void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
	{
		if (Application.isPlaying)
		{
			var children = AgeTransform.GetChildren();
			for (int pos = 0; pos < children.Count; pos++)
			{
				// Children without a modifier list are skipped.
				if (children[pos].AgeModifiers != null)
				{
					for (int modifierCount = 0; modifierCount < children[pos].AgeModifiers.Length; modifierCount++)
					{
						children[pos].AgeModifiers[modifierCount].OnUpdateInteraction(state);
					}
				}
			}
		}
		else
		{
			// For inspector/AgeSetup
			foreach (Transform child in transform)
			{
				var ageTransform = child.GetComponent<AgeTransform>();
				if (ageTransform.AgeModifiers != null)
				{
					for (int modifierCount = 0; modifierCount < ageTransform.AgeModifiers.Length; modifierCount++)
					{
						ageTransform.AgeModifiers[modifierCount].OnUpdateInteraction(state);
					}
				}
			}
		}
	}
}
