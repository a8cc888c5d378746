using System;

using Cyrotor;

using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: does the engine's part, and no more. It builds the boot scene, runs the given
	/// number of frames (60 by default) and prints the log.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = args.Length > 0 ? int.Parse(args[0]) : 60;
			Diagnostics.MessageLogged += message => Console.WriteLine(message.Message);
			Diagnostics.AssertionFailed += message => Console.WriteLine("Assertion failed: " + message.Message);

			GameObject root = BootScene.Build();
			EngineLoop.Run(frames);
			UnityEngine.Object.DestroyImmediate(root);
			Diagnostics.Flush();
			return 0;
		}
	}
}
