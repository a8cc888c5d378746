/*
 * Radial slider whose thumb moves along a ray from the parent's centre at Angle degrees, where 0
 * points along -Y and 90 along +X. The value maps linearly onto a radius between MinRadius and
 * MaxRadius, both fractions of the parent's half size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlSliderRadial : AgeControlSlider
{
	[SerializeField] private float angle;

	[SerializeField] private float privateMinRadius = 0.7f;

	[SerializeField] private float privateMaxRadius = 0.8f;

	public float Angle
	{
		get
		{
			return angle;
		}
		set
		{
			if (angle != value)
			{
				angle = value;
			}
		}
	}

	public float MaxRadius
	{
		get
		{
			return privateMaxRadius;
		}
		set
		{
			if (privateMaxRadius != value)
			{
				privateMaxRadius = value;
			}
		}
	}

	public float MinRadius
	{
		get
		{
			return privateMinRadius;
		}
		set
		{
			if (privateMinRadius != value)
			{
				privateMinRadius = value;
			}
		}
	}

	/// <summary>
	/// Recovers the thumb's current normalized radius from its centre, adds the drag's component
	/// along the ray, and maps the radius back to a value. A range of 0..100 over radii 0.7..0.8
	/// turns 0.75 into 50. The clamping setter then repositions the thumb through ApplyValue; the
	/// drag callback gets this GameObject.
	/// </summary>
	public override void MouseDrag(Vector2 offset)
	{
		if (Armed)
		{
			float halfWidth = 0.5f * base.AgeTransform.GetParent().Width;
			float halfHeight = 0.5f * base.AgeTransform.GetParent().Height;
			float relativeX = (base.AgeTransform.X - halfWidth + 0.5f * base.AgeTransform.Width) / halfWidth;
			float relativeY = (base.AgeTransform.Y - halfHeight + 0.5f * base.AgeTransform.Height) / halfHeight;
			float radius = Mathf.Sqrt(relativeX * relativeX + relativeY * relativeY);
			offset.x /= halfWidth;
			offset.y /= halfHeight;
			float radialOffset = offset.x * Mathf.Cos(Mathf.Deg2Rad * (90f - Angle)) - offset.y * Mathf.Sin(Mathf.Deg2Rad * (90f - Angle));
			radius += radialOffset;
			CurrentValue = MinValue + (radius - MinRadius) / (MaxRadius - MinRadius) * (MaxValue - MinValue);
			if ((bool)OnDragObject && !string.IsNullOrEmpty(OnDragMethod))
			{
				OnDragObject.SendMessage(OnDragMethod, base.gameObject, SendMessageOptions.RequireReceiver);
			}
		}
	}

	protected override void ApplyValue()
	{
		// Converts the value to a radius, then to a point on the ray, offset by half the thumb
		// size so the thumb is centred. With Angle 90, radius 0.75 and a parent width of 200, the
		// centre lands at X 175.
		float radius = (CurrentValue - MinValue) / (MaxValue - MinValue) * (MaxRadius - MinRadius) + MinRadius;
		float halfWidth = 0.5f * base.AgeTransform.GetParent().Width;
		float halfHeight = 0.5f * base.AgeTransform.GetParent().Height;
		base.AgeTransform.X = halfWidth + halfWidth * radius * Mathf.Cos(Mathf.Deg2Rad * (90f - Angle)) - 0.5f * base.AgeTransform.Width;
		base.AgeTransform.Y = halfHeight - halfHeight * radius * Mathf.Sin(Mathf.Deg2Rad * (90f - Angle)) - 0.5f * base.AgeTransform.Height;
		// The text is produced and sent the same way as in the base slider.
		float displayedValue = CurrentValue;
		if (Increment > 0f)
		{
			displayedValue = MinValue + Increment * Mathf.Round((CurrentValue - MinValue) / Increment);
		}
		if (UnityEngine.Application.isPlaying)
		{
			List<AgeTransform> list = base.AgeTransform.GetChildren();
			for (int i = 0; i < list.Count; i++)
			{
				if (string.IsNullOrEmpty(ValueFormat))
				{
					list[i].gameObject.SendMessage("OnApplyText", displayedValue.ToString("######0"), SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					list[i].gameObject.SendMessage("OnApplyText", displayedValue.ToString(ValueFormat), SendMessageOptions.DontRequireReceiver);
				}
			}
			return;
		}
		foreach (Transform item in base.transform)
		{
			if (string.IsNullOrEmpty(ValueFormat))
			{
				item.SendMessage("OnApplyText", displayedValue.ToString("######0"), SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				item.SendMessage("OnApplyText", displayedValue.ToString(ValueFormat), SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
