/*
 * Checks that destroying the boot scene's root raises SteamShutdown and that registry values set
 * before come back after TestEngine.Reset and a fresh boot. Registry.xml in the persistent data
 * path is deleted before and after, so neither an earlier run nor this one leaves values behind.
 */
using System.IO;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Steam;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class RegistryTests
	{
		[Fact]
		public void TheEndReleasesTheManagersAndSavesTheValuesForTheNextStart()
		{
			string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Registry.xml");
			File.Delete(path);
			TestEngine.Reset();
			SteamAPI.SteamRunning = true;
			GameObject root = Host.BootScene.Build();
			EngineLoop.Run(2);
			bool steamShutdown = false;
			Services.GetService<ISteamService>().SteamShutdown += (sender, e) => steamShutdown = true;
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Settings/Video/Fullscreen", true);
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Settings/Video/QualityLevel", 3);
			Object.DestroyImmediate(root);
			Assert.True(steamShutdown);

			TestEngine.Reset();
			Host.BootScene.Build();
			EngineLoop.Run(1);
			File.Delete(path);

			Registry registry = Cyrotor.Unity.Framework.Application.Registry;
			Assert.True(registry.GetValue("Settings/Video/Fullscreen", false));
			Assert.Equal(3, registry.GetValue("Settings/Video/QualityLevel", 0));
			Assert.Equal(7, registry.GetValue("Settings/Video/Missing", 7));
			// A stored value that cannot be read as the requested type falls back to the default:
			// Fullscreen holds true, so asking for an int gives 5.
			Assert.Equal(5, registry.GetValue("Settings/Video/Fullscreen", 5));
		}
	}
}
