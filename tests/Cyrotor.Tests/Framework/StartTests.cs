/*
 * Boots the host scene and follows the runtime manager until its runtime has loaded or failed,
 * recording RuntimeChange events and logged messages. A good boot must register the core services,
 * raise one Reloading change for a runtime holding only the Core module, load the Core palette and
 * log each step. An unknown module name or an empty module list must leave the runtime unloaded,
 * with a severity error and the reason in LastMessage.
 */
using System.Collections.Generic;
using System.Linq;

using Cyrotor.Unity.Event;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Resources;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Serialization;
using Cyrotor.Unity.Xml;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class StartTests
	{
		private readonly List<string> log = new List<string>();

		private readonly List<RuntimeChangeEventArgs> changes = new List<RuntimeChangeEventArgs>();

		public StartTests()
		{
			TestEngine.Reset();
			// Attached before booting so messages from the first frames are caught; each test
			// detaches it after Boot, since the event is reached through the type and outlives the
			// instance.
			Diagnostics.MessageLogged += this.Diagnostics_MessageLogged;
		}

		[Fact]
		public void TheHostBootsTheApplicationAndLoadsTheRuntime()
		{
			RuntimeManager runtimeManager = this.Boot();
			Diagnostics.MessageLogged -= this.Diagnostics_MessageLogged;

			Assert.NotNull(Services.GetService<IEventService>());
			Assert.NotNull(Services.GetService<IResourceManagementService>());
			Assert.NotNull(Services.GetService<ISerializationService>());
			Assert.Same(runtimeManager, Services.GetService<IRuntimeService>());

			RuntimeChangeEventArgs change = Assert.Single(this.changes);
			Assert.Equal(RuntimeChangeAction.Reloading, change.Action);
			Assert.True(change.Runtime.HasBeenLoaded);
			RuntimeModule module = Assert.Single(change.Runtime.RuntimeModules);
			Assert.Equal("Core", module.Name.ToString());
			Assert.EndsWith("Core", module.DirectoryName);

			XmlColorPalette palette;
			Assert.True(Databases.GetDatabase<XmlColorPalette>().TryGetValue("Standard", out palette));
			// Colors[1] of the Standard palette must convert to opaque black, 0, 0, 0, 255.
			Assert.Equal(new Color32(0, 0, 0, 255), (Color32)palette.Colors[1].ToColor());
			Assert.Equal("Core", Runtime.Registry.GetValue("Settings/Runtime/Module", string.Empty));
			// The hash key is 40 uppercase hexadecimal characters, the same string the log line
			// below reports.
			Assert.Matches("^[0-9A-F]{40}$", change.Runtime.HashKey);

			Assert.Contains("Loading runtime module 'Core'...", this.log);
			Assert.Contains("Loading plugin files for database of type 'Cyrotor.Unity.Xml.XmlColorPalette'...", this.log);
			Assert.Contains("Runtime hash key = '" + change.Runtime.HashKey + "'.", this.log);
		}

		[Theory]
		[InlineData("Missing", "Failed to retrieve runtime module 'Missing' from the database.")]
		[InlineData(null, "Runtime configuration is empty.")]
		public void AWrongConfigurationEndsInTheRuntimeException(string moduleName, string message)
		{
			// A null moduleName stands for an empty configuration, not for a list holding null.
			RuntimeManager runtimeManager = this.Boot(moduleName == null ? new string[0] : new[] { moduleName });
			Diagnostics.MessageLogged -= this.Diagnostics_MessageLogged;

			Assert.Empty(this.changes);
			Assert.Equal(Error.SeverityError, runtimeManager.LastError);
			Assert.Equal("The runtime failed to load: " + message, runtimeManager.LastMessage);
			Assert.False(runtimeManager.Runtime.HasBeenLoaded);
		}

		private RuntimeManager Boot(string[] modules = null)
		{
			GameObject root = Host.BootScene.Build();
			RuntimeManager runtimeManager = root.GetComponentInChildren<RuntimeManager>();
			// A null modules argument keeps the module list the manager already has from the
			// scene.
			runtimeManager.Modules = modules ?? runtimeManager.Modules;
			runtimeManager.RuntimeChange += (sender, e) => this.changes.Add(e);
			// The runtime loads one module plugin a frame: run until it is loaded or has failed, then
			// one frame more for the log to be flushed.
			for (int frame = 0; frame < 100 && !(runtimeManager.Runtime != null && (runtimeManager.Runtime.HasBeenLoaded || runtimeManager.LastError != Error.None)); frame++)
			{
				EngineLoop.Frame();
			}

			EngineLoop.Frame();
			return runtimeManager;
		}

		private void Diagnostics_MessageLogged(Diagnostics.LogMessage message)
		{
			this.log.Add(message.Message);
		}
	}
}
