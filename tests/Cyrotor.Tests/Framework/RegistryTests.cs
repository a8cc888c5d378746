using System.IO;

using Cyrotor.Unity.Framework;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class RegistryTests
	{
		[Fact]
		public void ValuesSetInOneStartAreReadBackInTheNext()
		{
			string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Registry.xml");
			File.Delete(path);
			TestEngine.Reset();
			GameObject root = Host.BootScene.Build();
			EngineLoop.Run(2);
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Settings/Video/Fullscreen", true);
			Cyrotor.Unity.Framework.Application.Registry.SetValue("Settings/Video/QualityLevel", 3);
			Object.DestroyImmediate(root);

			TestEngine.Reset();
			Host.BootScene.Build();
			EngineLoop.Run(1);
			File.Delete(path);

			Registry registry = Cyrotor.Unity.Framework.Application.Registry;
			Assert.True(registry.GetValue("Settings/Video/Fullscreen", false));
			Assert.Equal(3, registry.GetValue("Settings/Video/QualityLevel", 0));
			Assert.Equal(7, registry.GetValue("Settings/Video/Missing", 7));
			Assert.Equal(5, registry.GetValue("Settings/Video/Fullscreen", 5));
		}
	}
}
