/*
 * Where AgePrimitiveLabel places its lines in its rectangle; the AscendMiddle rows centre the
 * ascender of the first line instead of the whole line height.
 */
public enum AgeTextAnchor
{
	UpperLeft,
	UpperCenter,
	UpperRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	LowerLeft,
	LowerCenter,
	LowerRight,
	AscendMiddleLeft,
	AscendMiddleCenter,
	AscendMiddleRight,
}
