namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Marks a class that registers itself in Services under one of its interfaces.
	/// </summary>
	public interface IService
	{
	}
}
