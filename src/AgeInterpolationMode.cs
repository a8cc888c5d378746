/*
 * How AgeModifier.EvaluateValue shapes the fraction of its duration that has passed.
 */
public enum AgeInterpolationMode
{
	LINEAR,
	SQUARE,
	SQUARE_ROOT,
	CURVE,
}
