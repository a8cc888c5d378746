using Cyrotor.Unity.Achievement;
using Cyrotor.Unity.Event;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Networking;
using Cyrotor.Unity.Resources;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Serialization;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;

using UnityEngine;

namespace Host
{
	/// <summary>
	/// The boot scene as the engine would load it: the application and, below it, one object a manager.
	/// </summary>
	public static class BootScene
	{
		public static GameObject Build()
		{
			GameObject root = new GameObject("Application");
			root.AddComponent<Cyrotor.Unity.Framework.Application>();
			BootScene.Add<RuntimeManager>(root);
			BootScene.Add<EventManager>(root);
			BootScene.Add<ResourceManager>(root);
			BootScene.Add<SerializationManager>(root);
			BootScene.Add<SteamManager>(root);
			BootScene.Add<SteamNetworkingManager>(root);
			BootScene.Add<SessionManager>(root);
			BootScene.Add<NetworkManager>(root);
			BootScene.Add<GameManager>(root).GamePrefab = new GameObject("Game", typeof(Game));
			BootScene.Add<SteamAchievementManager>(root);
			return root;
		}

		private static T Add<T>(GameObject root) where T : Component
		{
			GameObject child = new GameObject(typeof(T).Name);
			child.transform.parent = root.transform;
			return child.AddComponent<T>();
		}
	}
}
