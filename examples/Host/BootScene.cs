using Cyrotor.Unity.Achievement;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Debug;
using Cyrotor.Unity.Event;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.Networking;
using Cyrotor.Unity.Resources;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Serialization;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.Video;
using Cyrotor.Unity.View;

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
			BootScene.Add<VideoManager>(root);
			BootScene.Add<DebugManager>(root);

			// The camera, with the audio listener; the camera manager's default camera is set before it wakes.
			GameObject camera = new GameObject("Camera");
			camera.transform.parent = root.transform;
			camera.AddComponent<AudioReceiver>().CategoryNames = new string[0];
			GameObject cameraManager = new GameObject(typeof(CameraManager).Name);
			cameraManager.SetActive(false);
			cameraManager.transform.parent = root.transform;
			cameraManager.AddComponent<CameraManager>().DefaultCamera = camera.AddComponent<Camera>();
			cameraManager.SetActive(true);
			BootScene.Add<CursorManager>(root);
			BootScene.Add<ViewManager>(root).Transitions = new ViewTransition[0];

			BootScene.Add<AudioManager>(root);

			// The GUI: the engine builds its scene when the GUI manager loads it.
			EngineLoop.RegisterScene(GuiScene.Name, GuiScene.Build);
			BootScene.Add<LocalizationManager>(root);
			BootScene.Add<GuiManager>(root).GuiScene = GuiScene.Name;
			BootScene.Add<GuiTooltipManager>(root).GuiTooltipPanelPrefab = GuiScene.TooltipPanelPrefab();
			BootScene.Add<GuiNotificationManager>(root);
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
