/*
 * Slider whose thumb is this control's own transform, positioned inside its parent. CurrentValue
 * is clamped to [MinValue, MaxValue], and ApplyValue turns it into the thumb's X and into a text
 * sent to the children. A left press while hovered arms the slider, a drag moves the thumb and
 * recomputes the value, and a release snaps the value to Increment. Each stage can call a named
 * method on a target object through SendMessage, and hover and arm changes go out through
 * NotifyChange.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlSlider : AgeControl
{
	public GameObject OnArmObject;

	public object OnArmDataObject;

	public GameObject OnReleaseObject;

	public object OnReleaseDataObject;

	public GameObject OnDragObject;

	public object OnDragDataObject;

	[SerializeField] protected float currentValue;

	private AgeControlInteractionState interactionState = default(AgeControlInteractionState);

	[SerializeField] private float minValue;

	[SerializeField] private float maxValue;

	[SerializeField] private float increment;

	[SerializeField] private string valueFormat;

	public string OnArmMethod = string.Empty;

	public string OnArmData = string.Empty;

	public string OnReleaseMethod = string.Empty;

	public string OnReleaseData = string.Empty;

	public string OnDragMethod = string.Empty;

	public string OnDragData = string.Empty;

	public bool Armed
	{
		get
		{
			return interactionState.On;
		}
		private set
		{
			if (interactionState.On != value)
			{
				interactionState.On = value;
			}
		}
	}

	public bool Hovered
	{
		get
		{
			return interactionState.Hover;
		}
		private set
		{
			if (interactionState.Hover != value)
			{
				interactionState.Hover = value;
			}
		}
	}

	public virtual float CurrentValue
	{
		get
		{
			return currentValue;
		}
		// The comparison uses the unclamped input. Setting 150 when the value is already clamped
		// at 100 still reruns ApplyValue.
		set
		{
			if (currentValue != value)
			{
				currentValue = value;
				if (currentValue < MinValue)
				{
					currentValue = MinValue;
				}
				else if (currentValue > MaxValue)
				{
					currentValue = MaxValue;
				}
				ApplyValue();
			}
		}
	}

	public float Increment
	{
		get
		{
			return increment;
		}
		set
		{
			if (increment != value)
			{
				increment = value;
			}
		}
	}

	public float MinValue
	{
		get
		{
			return minValue;
		}
		set
		{
			if (minValue != value)
			{
				minValue = value;
			}
		}
	}

	public float MaxValue
	{
		get
		{
			return maxValue;
		}
		set
		{
			if (maxValue != value)
			{
				maxValue = value;
			}
		}
	}

	public string ValueFormat
	{
		get
		{
			return valueFormat;
		}
		set
		{
			if (valueFormat != value)
			{
				valueFormat = value;
			}
		}
	}

	public override void Init()
	{
		base.Init();
		ApplyValue();
	}

	public override void MouseEnter(Vector2 cursor)
	{
		if (!Hovered)
		{
			Hovered = true;
			NotifyChange(interactionState);
		}
		base.MouseEnter(cursor);
	}

	public override void MouseLeave(Vector2 cursor)
	{
		if (Hovered)
		{
			Hovered = false;
			NotifyChange(interactionState);
		}
		base.MouseLeave(cursor);
	}

	/// <summary>
	/// Only the left button while hovered arms the slider. With RequireReceiver, Unity logs an
	/// error if the target has no method of that name.
	/// </summary>
	public override void MouseDown(AgeMouseEventData mouseEventData)
	{
		if (mouseEventData.MouseButtonIndex == 0 && Hovered)
		{
			if ((bool)OnArmObject && !string.IsNullOrEmpty(OnArmMethod))
			{
				OnArmObject.SendMessage(OnArmMethod, base.gameObject, SendMessageOptions.RequireReceiver);
			}
			Armed = true;
			NotifyChange(interactionState);
		}
	}

	public override void MouseUp(AgeMouseEventData mouseEventData)
	{
		if (mouseEventData.MouseButtonIndex == 0)
		{
			// Snaps to the nearest step counted from MinValue. With min 0, increment 5 and value
			// 13, round(2.6) = 3, giving 15.
			if (increment > 0f)
			{
				CurrentValue = MinValue + Increment * Mathf.Round((CurrentValue - MinValue) / Increment);
			}
			if ((bool)OnReleaseObject && !string.IsNullOrEmpty(OnReleaseMethod))
			{
				OnReleaseObject.SendMessage(OnReleaseMethod, base.gameObject, SendMessageOptions.RequireReceiver);
			}
			Armed = false;
			NotifyChange(interactionState);
		}
	}

	/// <summary>
	/// Moves the thumb by the horizontal offset only, then reads the value from the thumb centre's
	/// fraction of the parent width. With a parent of 200 and a thumb of 20 at X 90, the centre is
	/// at 100, so a range of 0..100 gives 50. The setter's ApplyValue then puts X where the clamped
	/// value says, so the thumb cannot leave the track. The drag callback receives the offset.
	/// </summary>
	public override void MouseDrag(Vector2 offset)
	{
		if (Armed)
		{
			base.AgeTransform.X += offset.x;
			CurrentValue = MinValue + (base.AgeTransform.X + 0.5f * base.AgeTransform.Width) / base.AgeTransform.GetParent().Width * (MaxValue - MinValue);
			if ((bool)OnDragObject && !string.IsNullOrEmpty(OnDragMethod))
			{
				OnDragObject.SendMessage(OnDragMethod, offset, SendMessageOptions.RequireReceiver);
			}
		}
	}

	public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		// Outside play mode, the interaction state is republished on each editor render so
		// previews reflect it.
		if (!Application.isPlaying)
		{
			NotifyChange(interactionState);
		}
	}

	/// <summary>
	/// Inverse of the drag mapping: it centres the thumb at the value's fraction of the parent
	/// width. The displayed text is snapped to Increment even when the value is not. "######0"
	/// prints it rounded to an integer.
	/// </summary>
	protected virtual void ApplyValue()
	{
		base.AgeTransform.X = (currentValue - MinValue) / (MaxValue - MinValue) * base.AgeTransform.GetParent().Width - 0.5f * base.AgeTransform.Width;
		float displayedValue = currentValue;
		if (Increment > 0f)
		{
			displayedValue = MinValue + Increment * Mathf.Round((currentValue - MinValue) / Increment);
		}
		// In play mode the text goes to the AgeTransform children; in the editor it goes to every
		// child Transform.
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

	private void OnApplyActivateData(string callbackData)
	{
		OnArmData = callbackData;
	}

	private void OnApplyDragData(string dragData)
	{
		OnDragData = dragData;
	}

	/// <summary>
	/// Clears hover and arm together and publishes the state once.
	/// </summary>
	private void OnResetInteraction()
	{
		Hovered = false;
		Armed = false;
		NotifyChange(interactionState);
	}
}
