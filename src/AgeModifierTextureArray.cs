/*
 * Plays a sequence of textures like a flip-book: the animation clock is mapped to an index into
 * TextureArray, and the chosen texture goes out as an OnApplyImage message.
 */
using UnityEngine;

/// <summary>
/// This modifiers simulates a manual video animation by branching out to an array of textures, one after the other,
/// with the duration as an animation factor.
/// </summary>
public class AgeModifierTextureArray : AgeModifier
{
	/// <summary>
	/// The array containing all the textures used in the animation, these have to be already pre-slices as a grid series
	/// of the same size, i.e. : +-+-+
	///                          |1|2|
	///                          +-+-+
	///                          |3|4|
	///                          +-+-+
	/// </summary>
	public Texture2D[] TextureArray;

	protected override void SpecificUpdate()
	{
		if (started)
		{
			// The index is the truncated interpolation from 0 to Length - 1. Example: 4 textures,
			// Duration 2, LINEAR mode and clock 1 give 1.5, so index 1; index 3 is reached only
			// when the clock hits Duration.
			var newImage = TextureArray[(int)EvaluateValue(0, TextureArray.Length - 1)];

			SendMessage("OnApplyImage", newImage, SendMessageOptions.DontRequireReceiver);
		}
	}
}
