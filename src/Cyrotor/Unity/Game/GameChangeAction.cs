/*
 * Lists three game changes: created, releasing and released.
 */
namespace Cyrotor.Unity.Game
{
	public enum GameChangeAction
	{
		Created,
		Releasing,
		Released,
	}
}
