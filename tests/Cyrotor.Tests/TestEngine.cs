using System.Collections;
using System.Reflection;

using Cyrotor.Unity.Framework;

using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Cyrotor.Tests
{
	/// <summary>
	/// Puts the engine stand-in and the framework's statics back to a fresh start.
	/// </summary>
	public static class TestEngine
	{
		public static void Reset()
		{
			EngineLoop.Reset();
			IDictionary services = (IDictionary)typeof(Services).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			services.Clear();
			Databases.RollbackTo(0);
			Cyrotor.Unity.Framework.Application.Registry.Clear();
			AgeLocalizer.Instance = null;
		}
	}
}
