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

	public override void MouseDrag(Vector2 offset)
	{
		if (Armed)
		{
			float num = 0.5f * base.AgeTransform.GetParent().Width;
			float num2 = 0.5f * base.AgeTransform.GetParent().Height;
			float num3 = (base.AgeTransform.X - num + 0.5f * base.AgeTransform.Width) / num;
			float num4 = (base.AgeTransform.Y - num2 + 0.5f * base.AgeTransform.Height) / num2;
			float num5 = Mathf.Sqrt(num3 * num3 + num4 * num4);
			offset.x /= num;
			offset.y /= num2;
			float num6 = offset.x * Mathf.Cos((float)Math.PI / 180f * (90f - Angle)) - offset.y * Mathf.Sin((float)Math.PI / 180f * (90f - Angle));
			num5 += num6;
			CurrentValue = MinValue + (num5 - MinRadius) / (MaxRadius - MinRadius) * (MaxValue - MinValue);
			if ((bool)OnDragObject && !string.IsNullOrEmpty(OnDragMethod))
			{
				OnDragObject.SendMessage(OnDragMethod, base.gameObject, SendMessageOptions.RequireReceiver);
			}
		}
	}

	protected override void ApplyValue()
	{
		float num = (CurrentValue - MinValue) / (MaxValue - MinValue) * (MaxRadius - MinRadius) + MinRadius;
		float num2 = 0.5f * base.AgeTransform.GetParent().Width;
		float num3 = 0.5f * base.AgeTransform.GetParent().Height;
		base.AgeTransform.X = num2 + num2 * num * Mathf.Cos((float)Math.PI / 180f * (90f - Angle)) - 0.5f * base.AgeTransform.Width;
		base.AgeTransform.Y = num3 - num3 * num * Mathf.Sin((float)Math.PI / 180f * (90f - Angle)) - 0.5f * base.AgeTransform.Height;
		float num4 = CurrentValue;
		if (Increment > 0f)
		{
			num4 = MinValue + Increment * Mathf.Round((CurrentValue - MinValue) / Increment);
		}
		if (UnityEngine.Application.isPlaying)
		{
			List<AgeTransform> list = base.AgeTransform.GetChildren();
			for (int i = 0; i < list.Count; i++)
			{
				if (string.IsNullOrEmpty(ValueFormat))
				{
					list[i].gameObject.SendMessage("OnApplyText", num4.ToString("######0"), SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					list[i].gameObject.SendMessage("OnApplyText", num4.ToString(ValueFormat), SendMessageOptions.DontRequireReceiver);
				}
			}
			return;
		}
		foreach (Transform item in base.transform)
		{
			if (string.IsNullOrEmpty(ValueFormat))
			{
				item.SendMessage("OnApplyText", num4.ToString("######0"), SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				item.SendMessage("OnApplyText", num4.ToString(ValueFormat), SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
