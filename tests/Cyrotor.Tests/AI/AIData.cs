using System.Collections;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AI
{
	/// <summary>
	/// The shipped AI definitions, loaded by the host's start.
	/// </summary>
	internal static class AIData
	{
		/// <summary>Starts the host and runs frames until its runtime is loaded.</summary>
		public static void Boot()
		{
			TestEngine.Reset();
			bool loaded = false;
			Host.BootScene.Build().GetComponentInChildren<RuntimeManager>().RuntimeChange += (sender, e) => loaded = true;
			for (int frame = 0; frame < 100 && !loaded; frame++)
			{
				EngineLoop.Frame();
			}

			Assert.True(loaded);
		}

		public static T Definition<T>(string name)
		{
			T definition;
			Assert.True(Databases.GetDatabase<T>().TryGetValue(name, out definition));
			return definition;
		}

		public static void Run(IEnumerator enumerator)
		{
			new Coroutine(enumerator, null).RunUntilIsFinished();
		}
	}
}
