/*
 * Sizes a scroll bar and its thumb, and places the thumb along the bar in proportion to a scroll
 * offset. A scroll view drives it through the configure and set-position calls.
 */
using Cyrotor;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlScrollBar : AgeControl
{
	[SerializeField] private AgeTransform thumb;

	public AgeTransform Thumb
	{
		get
		{
			return thumb;
		}
		set
		{
			thumb = value;
		}
	}

	public void ConfigureWidth(float width, float thumbWidth)
	{
		AgeTransform.Width = width;
		if (Thumb != null)
		{
			thumb.Width = thumbWidth;
		}
	}

	public void ConfigureHeight(float height, float thumbHeight)
	{
		AgeTransform.Height = height;
		if (Thumb != null)
		{
			thumb.Height = thumbHeight;
		}
	}

	/// <summary>
	/// Maps an offset within a content size onto the bar. An offset of 300 in content of 900 on a
	/// 300-wide bar puts the thumb at X 100.
	/// </summary>
	public void SetXPosition(float globalX, float globalDimension)
	{
		if (Thumb != null)
		{
			thumb.X = Mathf.Round(AgeTransform.Width * (globalX / globalDimension));
		}
	}

	public void SetYPosition(float globalY, float globalDimension)
	{
		if (Thumb != null)
		{
			thumb.Y = Mathf.Round(AgeTransform.Height * (globalY / globalDimension));
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (thumb == null)
		{
			Diagnostics.LogWarning("Undefined thumb in scrollbar " + base.name + " of " + transform.parent.name);
		}
		else if ((UnityEngine.Object)thumb.transform.parent != (UnityEngine.Object)base.transform)
		{
			Diagnostics.LogWarning("The thumb <" + thumb.name + "> assigned to scrollbar " + base.name + " of " + transform.parent.name + " is not its child");
		}
	}
}
