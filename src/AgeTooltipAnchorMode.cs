/*
 * Where a tooltip is placed: free at the cursor, or against a side of its anchor transform.
 */
public enum AgeTooltipAnchorMode
{
	FREE,
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT,
	TOP_FREE,
	BOTTOM_LEFT,
	BOTTOM_CENTER,
	BOTTOM_RIGHT,
	BOTTOM_FREE,
	LEFT_TOP,
	LEFT_CENTER,
	LEFT_BOTTOM,
	LEFT_FREE,
	RIGHT_TOP,
	RIGHT_CENTER,
	RIGHT_BOTTOM,
	RIGHT_FREE,
}
