/*
 * Moves the toggle's action from press to release: presses are ignored and releases run the
 * toggle's press handling.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlToggleOnMouseUp : AgeControlToggle
{
    public override void MouseDown(AgeMouseEventData mouseEventData)
    {
    }

    public override void MouseUp(AgeMouseEventData mouseEventData)
    {
        base.MouseDown(mouseEventData);
    }
}
