/*
 * What AgeManager hands to a control's MouseDown and MouseUp: the button (0 left, 1 right,
 * 2 middle) and the cursor in screen coordinates, y down.
 */
using UnityEngine;

public class AgeMouseEventData
{
	public int MouseButtonIndex;
	public Vector2 Cursor;
}
