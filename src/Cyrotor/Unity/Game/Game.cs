namespace Cyrotor.Unity.Game
{
	using Cyrotor.Unity.Framework;

	/// <summary>
	/// The game behaviour that the game prefab holds; the game manager ignites it once instantiated and releases it.
	/// </summary>
	public class Game : Ancillary, IGame
	{
	}
}
