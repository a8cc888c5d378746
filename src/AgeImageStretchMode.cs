/*
 * How an image fills its rectangle.
 */
public enum AgeImageStretchMode
{
	NONE,
	CENTER,
	AUTO,
	PRESERVE_RATIO,
	STRETCH_BORDER,
}
