/*
 * Narrows the button's hit test to the ring sector described by ReferenceSector.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlButtonRadial : AgeControlButton
{
	public AgePrimitiveSector ReferenceSector;

	public override bool Contains(Vector2 localCursorPos)
	{
		if (base.Contains(localCursorPos))
		{
			if (ReferenceSector != null)
			{
				localCursorPos.x -= AgeTransform.X + ReferenceSector.AgeTransform.X + 0.5f * ReferenceSector.AgeTransform.Width;
				localCursorPos.y -= AgeTransform.Y + ReferenceSector.AgeTransform.Y + 0.5f * ReferenceSector.AgeTransform.Height;
				// Dividing by the half extents maps the sector's bounding ellipse onto a unit
				// circle, so radius 1 is its edge and MinRadius and MaxRadius are fractions of it.
				localCursorPos.x /= ReferenceSector.AgeTransform.Width * 0.5f;
				localCursorPos.y /= ReferenceSector.AgeTransform.Height * 0.5f;
				float radius = Mathf.Sqrt(localCursorPos.x * localCursorPos.x + localCursorPos.y * localCursorPos.y);
				if ((radius < ReferenceSector.MinRadius) || (radius > ReferenceSector.MaxRadius) || (radius > 1.0f))
				{
					return false;
				}
				// The angle is 0 toward negative y and is signed by x, giving -180 to 180 degrees.
				// A point at x = -1, y = 0 gives -90, which the second test also tries as 270, so
				// sectors given in the 0 to 360 range still match.
				float angle = Mathf.Acos(-localCursorPos.y / radius);
				if (localCursorPos.x < 0.0f)
				{
					angle = -angle;
				}
				angle *= Mathf.Rad2Deg;
				if ((angle >= ReferenceSector.MinAngle) && (angle <= ReferenceSector.MaxAngle))
				{
					return true;
				}
				if (angle < 0.0f)
				{
					angle += 360.0f;
					if ((angle >= ReferenceSector.MinAngle) && (angle <= ReferenceSector.MaxAngle))
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				return AgeTransform.Position.Contains(localCursorPos);
			}
		}
		return false;
	}
}
