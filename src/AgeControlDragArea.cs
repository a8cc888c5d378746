/*
 * Moves its own transform by the mouse drag offsets once a left press over it has armed it, and
 * reports the drag through SendMessage callbacks for the start, each move and the completion. The
 * Dragging setter owns the start and completion messages and sends them only on a real change and
 * only while armed. Mouse down, up and drag are handled here without calling the base, so they do
 * not bubble to parent controls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlDragArea : AgeControl
{
	public GameObject OnDragStartedObject;
	public string OnDragStartedMethod = string.Empty;
	public string OnDragStartedData = string.Empty;
	public object OnDragStartedDataObject;
	public GameObject OnDragMovedObject;
	public string OnDragMovedMethod = string.Empty;
	public string OnDragMovedData = string.Empty;
	public object OnDragMovedDataObject;
	public GameObject OnDragCompletedObject;

	public string OnDragCompletedMethod = string.Empty;
	public string OnDragCompletedData = string.Empty;
	public object OnDragCompletedDataObject;
	private AgeControlInteractionState interactionState;
	private bool dragging;
	private Rect oldPosition;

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

	public bool Dragging
	{
		get { return dragging; }
		private set
		{
			if (dragging != value)
			{
				dragging = value;
				if (dragging)
				{
					if (Armed)
					{
						if (OnDragStartedObject && !string.IsNullOrEmpty(OnDragStartedMethod))
						{
							OnDragStartedObject.SendMessage(OnDragStartedMethod, gameObject, SendMessageOptions.RequireReceiver);
						}
					}
				}
				else
				{
					if (Armed)
					{
						if (OnDragCompletedObject && !string.IsNullOrEmpty(OnDragCompletedMethod))
						{
							OnDragCompletedObject.SendMessage(OnDragCompletedMethod, gameObject, SendMessageOptions.RequireReceiver);
						}
					}
				}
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
		base.MouseLeave(cursor);
	}

	public override void MouseDown(AgeMouseEventData mouseEventData)
	{
		if (mouseEventData.MouseButtonIndex == 0 && Hovered)
		{
			Armed = true;
			NotifyChange(interactionState);
		}
	}

	public override void MouseUp(AgeMouseEventData mouseEventData)
	{
		if (mouseEventData.MouseButtonIndex == 0)
		{
			if (Armed && Dragging)
			{
				// Dragging is cleared before Armed so that the completion message, which requires
				// Armed, is still sent.
				Dragging = false;
			}
			Armed = false;
			NotifyChange(interactionState);
		}
	}

	public override void MouseDrag(Vector2 offset)
	{
		if (Armed && !Dragging)
		{
			Dragging = true;
		}
		if (Dragging)
		{
			// An anchored area moves along one axis only: if it is attached left or right, an
			// offset of (5, 3) becomes (0, 3).
			if (AgeTransform.Anchored)
			{
				if (AgeTransform.AttachLeft || AgeTransform.AttachRight)
				{
					offset.x = 0.0f;
				}
				else if (AgeTransform.AttachTop || AgeTransform.AttachBottom)
				{
					offset.y = 0.0f;
				}
			}
			AgeTransform.X += offset.x;
			AgeTransform.Y += offset.y;
			if (OnDragMovedObject && !string.IsNullOrEmpty(OnDragMovedMethod))
			{
				// Unlike the other callbacks, this one receives the adjusted offset rather than
				// the GameObject.
				OnDragMovedObject.SendMessage(OnDragMovedMethod, offset, SendMessageOptions.RequireReceiver);
			}
		}
	}

	public override void OnPositionRecomputed()
	{
		base.OnPositionRecomputed();
		// The parent is told only when the position has actually changed since the last recompute,
		// and only in play mode; the stored rectangle is refreshed either way.
		if (oldPosition != AgeTransform.Position)
		{
			if (Application.isPlaying)
			{
				AgeTransform.GetParent().SendMessage("OnRaisePositionRecomputed", SendMessageOptions.DontRequireReceiver);
			}
			oldPosition = AgeTransform.Position;
		}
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

	private void OnResetInteraction()
	{
		Hovered = false;
		// Armed is cleared before Dragging, so a reset in the middle of a drag ends it without
		// sending the completion message.
		Armed = false;
		Dragging = false;
		NotifyChange(interactionState);
	}
}
