/*
 * Restricts a toggle's hit area to an annular sector described by ReferenceSector, and falls back
 * to the transform rectangle when no sector is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlToggleRadial : AgeControlToggle
{
    public AgePrimitiveSector ReferenceSector;

    public override bool Contains(Vector2 localCursorPos)
    {
        if (base.Contains(localCursorPos))
        {
            if (this.ReferenceSector != null)
            {
                // Moves the cursor to the sector's centre and scales it so the sector's half width
                // and half height become 1; MinRadius and MaxRadius are compared in these units.
                localCursorPos.x -= (this.AgeTransform.X + this.ReferenceSector.AgeTransform.X + 0.5f * this.ReferenceSector.AgeTransform.Width);
                localCursorPos.y -= (this.AgeTransform.Y + this.ReferenceSector.AgeTransform.Y + 0.5f * this.ReferenceSector.AgeTransform.Height);
                localCursorPos.x /= this.ReferenceSector.AgeTransform.Width * 0.5f;
                localCursorPos.y /= this.ReferenceSector.AgeTransform.Height * 0.5f;
                float radius = Mathf.Sqrt(localCursorPos.x * localCursorPos.x + localCursorPos.y * localCursorPos.y);
                if (radius >= this.ReferenceSector.MinRadius && radius <= this.ReferenceSector.MaxRadius)
                {
                    // Angle from the negative y axis, made negative when x is negative, giving
                    // -180 to 180 degrees after the 57.29578 radians-to-degrees factor.
                    float angle = Mathf.Acos(-localCursorPos.y / radius);
                    if (localCursorPos.x < 0f)
                    {
                        angle = -angle;
                    }
                    angle *= 57.29578f;
                    if (angle >= this.ReferenceSector.MinAngle && angle <= this.ReferenceSector.MaxAngle)
                    {
                        return true;
                    }
                    // A negative angle is retried plus 360 so sectors given between 0 and 360
                    // match: a point at normalised (-1, 0) gives -90, which fails a 180 to 360
                    // sector but passes as 270.
                    if (angle < 0f)
                    {
                        angle += 360f;
                        if (angle >= this.ReferenceSector.MinAngle && angle <= this.ReferenceSector.MaxAngle)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return this.AgeTransform.Position.Contains(localCursorPos);
            }
        }
        return false;
    }
}
