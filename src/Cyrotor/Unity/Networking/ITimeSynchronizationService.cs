/*
 * Declares a time synchronization service with no members beyond the IService marker.
 */
namespace Cyrotor.Unity.Networking
{
	using Cyrotor.Unity.Framework;

	public interface ITimeSynchronizationService : IService
	{
	}
}
