/*
 * Turns a left press and release into an activate message, two left presses close together into a
 * double-click message, and right or middle presses into their own messages. Each is sent by Unity
 * SendMessage to a configured object, with this button's GameObject as the argument. The hover and
 * arm flags live in one interaction state that is pushed to child modifiers after every change. A
 * left release activates only if a left press armed the button and the cursor is still over it.
 * While armed, a repeating button fires activate again from UpdateFocused after a start delay.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlButton : AgeControl
{
	public GameObject OnActivateObject;
	public string OnActivateMethod = string.Empty;
	public string OnActivateData = string.Empty;
	public object OnActivateDataObject;
	public GameObject OnDoubleClickObject;
	public string OnDoubleClickMethod = string.Empty;
	public string OnDoubleClickData = string.Empty;
	public object OnDoubleClickDataObject;
	public float RepeatingStartDelay = 1f;
	public float RepeatingPeriod = 0.1f;
	public float DoubleClickDelay = 0.3f;
	public bool RepeatingButton = false;

	public GameObject OnRightClickObject;
	public string OnRightClickMethod = string.Empty;
	public string OnRightClickData = string.Empty;

	public GameObject OnMiddleClickObject;
	public string OnMiddleClickMethod = string.Empty;
	public string OnMiddleClickData = string.Empty;

	private AgeControlInteractionState interactionState;
	private float repeatingStartCounter;
	private float repeatingPeriodCounter;
	/// <summary>
	/// Holds the time of the last counted left press, not an elapsed span; MinValue means no first
	/// click is pending.
	/// </summary>
	private DateTime timeSinceLastClick = DateTime.MinValue;

	public bool Hovered
	{
		get { return interactionState.Hover; }
		private set
		{
			if (interactionState.Hover != value)
			{
				interactionState.Hover = value;
			}
		}
	}

	public bool Armed
	{
		get { return interactionState.On; }
		private set
		{
			if (interactionState.On != value)
			{
				interactionState.On = value;
			}
		}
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
		if (RepeatingButton)
		{
			repeatingStartCounter = 0f;
			repeatingPeriodCounter = 0f;
		}
		base.MouseLeave(cursor);
	}

	public override void MouseDown(AgeMouseEventData mouseEventData)
	{
		switch (mouseEventData.MouseButtonIndex)
		{
			case 0:
				if (Hovered)
				{
					DateTime now = DateTime.Now;
					TimeSpan timeElapsed = now - timeSinceLastClick;
					float s = (float)timeElapsed.TotalSeconds;
					// With the default 0.3 s delay, presses at 0.0 s and 0.2 s send the
					// double-click. The stamp is then reset, so a third press at 0.4 s starts a
					// new pair instead of chaining. The press still arms the button, so its
					// release also activates.
					if (OnDoubleClickObject && !string.IsNullOrEmpty(OnDoubleClickMethod) && s < DoubleClickDelay)
					{
						OnDoubleClickObject.SendMessage(OnDoubleClickMethod, gameObject, SendMessageOptions.RequireReceiver);
						timeSinceLastClick = DateTime.MinValue;
					}
					else
					{
						timeSinceLastClick = now;
					}
					Armed = true;
					NotifyChange(interactionState);
					if (RepeatingButton)
					{
						repeatingStartCounter = 0f;
						repeatingPeriodCounter = 0f;
					}
				}
				break;

			case 1:
				// Right and middle presses send their message on the press and check neither hover
				// nor arming.
				if (OnRightClickObject && !string.IsNullOrEmpty(OnRightClickMethod))
				{
					OnRightClickObject.SendMessage(OnRightClickMethod, gameObject, SendMessageOptions.RequireReceiver);
				}
				break;

			case 2:
				if (OnMiddleClickObject && !string.IsNullOrEmpty(OnMiddleClickMethod))
				{
					OnMiddleClickObject.SendMessage(OnMiddleClickMethod, gameObject, SendMessageOptions.RequireReceiver);
				}
				break;
		}
		base.MouseDown(mouseEventData);
	}

	public override void MouseUp(AgeMouseEventData mouseEventData)
	{
		if (mouseEventData.MouseButtonIndex == 0 && Hovered && Armed)
		{
			if (RepeatingButton)
			{
				repeatingStartCounter = 0f;
				repeatingPeriodCounter = 0f;
			}
			if (OnActivateObject && !string.IsNullOrEmpty(OnActivateMethod))
			{
				OnActivateObject.SendMessage(OnActivateMethod, gameObject, SendMessageOptions.RequireReceiver);
			}
		}
		// A release of any button disarms, so a left press released off the button is cancelled.
		Armed = false;
		NotifyChange(interactionState);
		base.MouseUp(mouseEventData);
	}

	#region EditorMode

	public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		if (!Application.isPlaying)
		{
			NotifyChange(interactionState);
		}
	}

	#endregion

	public override void UpdateFocused()
	{
		base.UpdateFocused();
		if (Armed && RepeatingButton)
		{
			// The counters grow by frame time while the button is armed. With the defaults, the
			// first repeat comes about 1 s after the press and then every 0.1 s, with the period
			// counted from zero after each firing.
			if (repeatingStartCounter < RepeatingStartDelay)
			{
				repeatingStartCounter += Time.deltaTime;
			}
			else
			{
				if (repeatingPeriodCounter < RepeatingPeriod)
				{
					repeatingPeriodCounter += Time.deltaTime;
				}
				else
				{
					if (OnActivateObject && !string.IsNullOrEmpty(OnActivateMethod))
					{
						OnActivateObject.SendMessage(OnActivateMethod, gameObject, SendMessageOptions.RequireReceiver);
					}
					repeatingPeriodCounter = 0f;
				}
			}
		}
	}

	private void OnApplyActivateData(string callbackData)
	{
		OnActivateData = callbackData;
	}

	private void OnResetInteraction()
	{
		Hovered = false;
		Armed = false;
		timeSinceLastClick = DateTime.MinValue;
		NotifyChange(interactionState);
	}
}
