/*
 * Declares a service that loads engine objects by path, optionally of a given type.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Resources
{
	public interface IResourceManagementService : IService
	{
		UnityEngine.Object Load(string path);

		UnityEngine.Object Load(string path, System.Type type);
	}
}
