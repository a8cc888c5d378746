namespace Cyrotor.Unity.Game
{
	public class Empire
	{
	}
}
