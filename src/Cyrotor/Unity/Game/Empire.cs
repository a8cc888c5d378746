namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// A player's side in the game, named by the events it raises.
	/// </summary>
	public class Empire
	{
	}
}
