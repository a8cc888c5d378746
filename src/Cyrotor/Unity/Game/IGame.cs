/*
 * Declares an empty interface that the game behaviour implements.
 */
namespace Cyrotor.Unity.Game
{
	public interface IGame
	{
	}
}
