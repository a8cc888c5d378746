/*
 * Lists runtime changes; RuntimeManager raises Reloading once the runtime has loaded.
 */
namespace Cyrotor.Unity.Runtime
{
	public enum RuntimeChangeAction
	{
		Reloading,
	}
}
