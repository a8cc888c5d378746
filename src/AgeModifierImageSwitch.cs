/*
 * Swaps an element's texture to match the AgeControl interaction state, choosing among four images
 * and sending the choice as an OnApplyImage message. When asked, it also adds every assigned image
 * to an atlas so that all states can be drawn from it.
 */
using Cyrotor;
using UnityEngine;

/// <summary>
/// This modifiers changes the texture of the AgePrimitive of the object it's attached to between various states from its
/// attached AgeControl.
/// </summary>
[ExecuteInEditMode]
public class AgeModifierImageSwitch : AgeModifier
{
	/// <summary>
	/// The object's texture in normal state for its attached AgeControl
	/// </summary>
	public Texture2D NormalImage;

	/// <summary>
	/// The object's texture in hover state for its attached AgeControl
	/// </summary>
	public Texture2D HoverImage;

	/// <summary>
	/// The object's texture in on state for its attached AgeControl
	/// </summary>
	public Texture2D OnImage;

	/// <summary>
	/// The object's texture in hover & on state for its attached AgeControl
	/// </summary>
	public Texture2D HoverOnImage;

	public override void OnUpdateInteraction(AgeControl.AgeControlInteractionState state)
	{
		base.OnUpdateInteraction(state);

		Texture2D newImage = NormalImage;

		// Hover and on together win over hover alone, which wins over on alone; otherwise the
		// normal image is used.
		if (state.Hover && state.On)
		{
			newImage = HoverOnImage;
		}
		else if (state.Hover)
		{
			newImage = HoverImage;
		}
		else if (state.On)
		{
			newImage = OnImage;
		}

		// An unassigned image for the chosen state is not replaced by another one: an error is
		// logged and the current image stays.
		if (newImage != null)
		{
			SendMessage("OnApplyImage", newImage, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Diagnostics.LogError("{0} > AgeModifierImageSwitch.OnUpdateInteraction: newImage is null!", name);
		}
	}

	private void OnBuildAtlasImages(AgeAtlas atlas)
	{
		// Each assigned texture is registered under this object's name; unassigned ones are
		// skipped.
		if (NormalImage != null)
		{
			atlas.AddTexture(NormalImage, name);
		}
		if (HoverImage != null)
		{
			atlas.AddTexture(HoverImage, name);
		}
		if (OnImage != null)
		{
			atlas.AddTexture(OnImage, name);
		}
		if (HoverOnImage != null)
		{
			atlas.AddTexture(HoverOnImage, name);
		}
	}
}
