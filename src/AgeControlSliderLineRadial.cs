/*
 * Hit-tests a ring sector of an elliptical control. On a left click inside the ring, it stores the
 * clicked radius and calls a named method on a target object. Radii are fractions of the
 * half-width and half-height, and angles are in degrees.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlSliderLineRadial : AgeControl
{
	public GameObject OnLineClickObject;

	public object OnLineClickDataObject;

	public float ClickedRadius;

	[SerializeField] private float privateMinAngle = 45f;

	[SerializeField] private float privateMaxAngle = 55f;

	[SerializeField] private float privateMaxRadius = 1f;

	[SerializeField] private float privateMinRadius;

	public string OnLineClickMethod = string.Empty;

	public string OnLineClickData = string.Empty;

	public bool Hovered { get; private set; }

	public float MinAngle
	{
		get
		{
			return privateMinAngle;
		}
		set
		{
			if (privateMinAngle != value)
			{
				privateMinAngle = value;
			}
		}
	}

	public float MaxAngle
	{
		get
		{
			return privateMaxAngle;
		}
		set
		{
			if (privateMaxAngle != value)
			{
				privateMaxAngle = value;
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
	/// Normalizes the cursor so the control's edge is at radius 1, then measures the angle from the
	/// -Y axis, positive toward +X. A point at x=r, y=0 gives 90, and one at x=-r gives -90.
	/// Negative angles are retried plus 360, so -90 also matches a sector of 260..280. 57.29578
	/// converts radians to degrees.
	/// </summary>
	public override bool Contains(Vector2 localCursorPos)
	{
		if (base.Contains(localCursorPos))
		{
			localCursorPos.x -= base.AgeTransform.X + 0.5f * base.AgeTransform.Width;
			localCursorPos.y -= base.AgeTransform.Y + 0.5f * base.AgeTransform.Height;
			localCursorPos.x /= base.AgeTransform.Width * 0.5f;
			localCursorPos.y /= base.AgeTransform.Height * 0.5f;
			float radius = Mathf.Sqrt(localCursorPos.x * localCursorPos.x + localCursorPos.y * localCursorPos.y);
			// The radius is also capped at 1, so the rectangle's corners outside the ellipse never
			// count as hits.
			if (radius >= MinRadius && radius <= MaxRadius && radius <= 1f)
			{
				float angle = Mathf.Acos(-localCursorPos.y / radius);
				if (localCursorPos.x < 0f)
				{
					angle = -angle;
				}
				angle *= 57.29578f;
				if (angle >= MinAngle && angle <= MaxAngle)
				{
					return true;
				}
				if (angle < 0f)
				{
					angle += 360f;
					if (angle >= MinAngle && angle <= MaxAngle)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		return false;
	}

	public override void MouseEnter(Vector2 cursor)
	{
		if (!Hovered)
		{
			Hovered = true;
		}
		base.MouseEnter(cursor);
	}

	public override void MouseLeave(Vector2 cursor)
	{
		if (Hovered)
		{
			Hovered = false;
		}
		base.MouseLeave(cursor);
	}

	/// <summary>
	/// Uses the global rectangle because the cursor position is global. Only the radius band is
	/// checked, not the angle. ClickedRadius is set before the message, so the receiver, which is
	/// given this GameObject, can read it.
	/// </summary>
	public override void MouseDown(AgeMouseEventData mouseEventData)
	{
		if (mouseEventData.MouseButtonIndex == 0 && Hovered)
		{
			Vector2 cursor = mouseEventData.Cursor;
			Rect rect = default(Rect);
			base.AgeTransform.ComputeGlobalPosition(out rect);
			cursor.x -= rect.x + 0.5f * base.AgeTransform.Width;
			cursor.y -= rect.y + 0.5f * base.AgeTransform.Height;
			cursor.x /= base.AgeTransform.Width * 0.5f;
			cursor.y /= base.AgeTransform.Height * 0.5f;
			float radius = Mathf.Sqrt(cursor.x * cursor.x + cursor.y * cursor.y);
			if (radius >= MinRadius && radius <= MaxRadius && radius <= 1f)
			{
				ClickedRadius = radius;
				if ((bool)OnLineClickObject && !string.IsNullOrEmpty(OnLineClickMethod))
				{
					OnLineClickObject.SendMessage(OnLineClickMethod, base.gameObject, SendMessageOptions.RequireReceiver);
				}
			}
		}
	}
}
