using System;

using Cyrotor;

using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: does the engine's part, and no more. It offers the screen's resolutions, builds the
	/// boot scene, runs the given number of frames (60 by default) and prints the log.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = args.Length > 0 ? int.Parse(args[0]) : 60;
			Diagnostics.MessageLogged += message => Console.WriteLine(message.Message);
			Diagnostics.AssertionFailed += message => Console.WriteLine("Assertion failed: " + message.Message);

			// The resolutions a screen would offer, before the boot scene wakes.
			Screen.resolutions = new[]
			{
				new Resolution { width = 1024, height = 768, refreshRate = 60 },
				new Resolution { width = 1280, height = 720, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 60 },
			};
			GameObject root = BootScene.Build();
			EngineLoop.Run(frames);
			UnityEngine.Object.DestroyImmediate(root);
			Diagnostics.Flush();
			return 0;
		}
	}
}
