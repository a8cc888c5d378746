using System.Collections.Generic;

using Cyrotor.Interop.Steamworks;

using UnityEngine;

namespace Cyrotor.Tests.Game
{
	/// <summary>
	/// Boots the host's scene with the Steam client running or not, and runs frames until a condition holds.
	/// </summary>
	public static class SteamBoot
	{
		public static T Boot<T>(bool steamRunning) where T : Component
		{
			TestEngine.Reset();
			SteamAPI.SteamRunning = steamRunning;
			GameObject root = Host.BootScene.Build();
			EngineLoop.Run(20);
			return root.GetComponentInChildren<T>();
		}

		public static bool RunUntil(System.Func<bool> condition, int frames = 100)
		{
			for (int frame = 0; frame < frames && !condition(); frame++)
			{
				EngineLoop.Frame();
			}

			return condition();
		}

		public static List<string> CaptureLog()
		{
			List<string> log = new List<string>();
			Diagnostics.MessageLogged += message => log.Add(message.Message);
			return log;
		}
	}
}
