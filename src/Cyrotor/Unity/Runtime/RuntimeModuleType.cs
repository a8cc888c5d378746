/*
 * Lists module types: standalone or extension.
 */
namespace Cyrotor.Unity.Runtime
{
	public enum RuntimeModuleType
	{
		Standalone,
		Extension,
	}
}
