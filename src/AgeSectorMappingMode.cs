/*
 * How a sector maps its texture: over its bounding rectangle or along the circle.
 */
public enum AgeSectorMappingMode
{
	RECT,
	PER_CIRCLE_SEPARATION,
}
