/*
 * When AgeControlScrollView shows a scroll bar: always, or only when the content is larger than
 * the view.
 */
public enum AgeScrollbarDisplay
{
	ALWAYS,
	AS_NEEDED,
}
