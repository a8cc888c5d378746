/*
 * Chooses whether modifiers pass to the parent, the children, or both.
 */
namespace Cyrotor.Path
{
	public enum ModifierForwardType
	{
		Both,
		ParentOnly,
		ChildrenOnly
	}
}
