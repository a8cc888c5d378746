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
                localCursorPos.x -= (this.AgeTransform.X + this.ReferenceSector.AgeTransform.X + 0.5f * this.ReferenceSector.AgeTransform.Width);
                localCursorPos.y -= (this.AgeTransform.Y + this.ReferenceSector.AgeTransform.Y + 0.5f * this.ReferenceSector.AgeTransform.Height);
                localCursorPos.x /= this.ReferenceSector.AgeTransform.Width * 0.5f;
                localCursorPos.y /= this.ReferenceSector.AgeTransform.Height * 0.5f;
                float num = Mathf.Sqrt(localCursorPos.x * localCursorPos.x + localCursorPos.y * localCursorPos.y);
                if (num >= this.ReferenceSector.MinRadius && num <= this.ReferenceSector.MaxRadius)
                {
                    float num2 = Mathf.Acos(-localCursorPos.y / num);
                    if (localCursorPos.x < 0f)
                    {
                        num2 = -num2;
                    }
                    num2 *= 57.29578f;
                    if (num2 >= this.ReferenceSector.MinAngle && num2 <= this.ReferenceSector.MaxAngle)
                    {
                        return true;
                    }
                    if (num2 < 0f)
                    {
                        num2 += 360f;
                        if (num2 >= this.ReferenceSector.MinAngle && num2 <= this.ReferenceSector.MaxAngle)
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
