using System.Collections;

using Cyrotor.Unity.Framework;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AI
{
	/// <summary>
	/// The shipped AI definitions, loaded by the host's start.
	/// </summary>
	internal static class AIData
	{
		public static void Boot()
		{
			TestEngine.Reset();
			Host.BootScene.Build();
			EngineLoop.Run(30);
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
