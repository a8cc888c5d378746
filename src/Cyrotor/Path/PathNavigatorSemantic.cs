/*
 * Names the three purposes a path navigation can be run for.
 */
namespace Cyrotor.Path
{
	public enum PathNavigatorSemantic
	{
		CheckValidity,
		WriteModifier,
		ReadValue
	}

}
