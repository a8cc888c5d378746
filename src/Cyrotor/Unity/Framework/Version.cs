namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// A module's version element; nothing reads its parts yet.
	/// </summary>
	public class Version
	{
	}
}
