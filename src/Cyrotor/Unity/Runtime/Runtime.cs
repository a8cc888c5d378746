/*
 * Loads the runtime modules named by a configuration, and can undo that load. Load records the
 * current database revision and clears the shared Registry. It then stores the configuration,
 * looks up each module by name in the RuntimeModule database and runs the module's plugins.
 * Finally it commits and, if a hash algorithm is set, computes a hex hash key of the databases.
 * Unload rolls the databases back to the recorded revision and drops the module list, which must
 * happen before the runtime can load again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using Cyrotor.Unity.Framework;

using UnityEngine;
using System.Collections.ObjectModel;

namespace Cyrotor.Unity.Runtime
{
	[Diagnostics.Tag("Runtime")]
	public class Runtime
	{
		private List<RuntimeModule> runtimeModules;

		/// <summary>
		/// Created once in the static constructor and shared by every Runtime instance. Load clears
		/// it, and plugins such as the registry plugin import into it.
		/// </summary>
		public static Registry Registry { get; private set; }

		public Runtime()
		{
			this.Configuration = new RuntimeModuleConfiguration[0];
			this.FiniteStateMachine = new FiniteStateMachine();
			// -1 means no revision is recorded, so Unload has nothing to roll back.
			this.LastRevision = -1;
		}

		static Runtime()
		{
			Runtime.Registry = new Registry();
		}

		~Runtime()
		{
		}

		public RuntimeModuleConfiguration[] Configuration { get; private set; }

		public FiniteStateMachine FiniteStateMachine { get; private set; }
		public bool HasBeenLoaded { get; private set; }

		public byte[] HashBytes { get; private set; }

		public string HashKey { get; private set; }

		public int LastRevision { get; private set; }

		public ReadOnlyCollection<RuntimeModule> RuntimeModules { get { return this.runtimeModules.AsReadOnly(); } }

		internal IEnumerator Load(RuntimeModuleConfiguration[] configuration)
		{
			if (HasBeenLoaded)
			{
				Diagnostics.LogWarning("The runtime has already been loaded, ignoring the new configuration...");
				yield break;
			}

			// Recording the revision before anything loads lets Unload roll back everything this
			// load and its plugins add.
			LastRevision = Databases.CurrentRevision;

			Registry.Clear();

			yield return Coroutine_LoadConfiguration(configuration);
			yield return Coroutine_LoadModules();

			Databases.Commit();

			if (Databases.HashAlgorithm != null)
			{
				HashBytes = Databases.ComputeHash();
				// A null or empty hash logs an error but still sets a fixed non-empty key, so
				// HashKey is always set when a hash algorithm exists.
				if (HashBytes == null)
				{
					Diagnostics.LogError("Invalid runtime hash.");
					HashKey = "1NV4L1DRUNT1M3H4SH";
				}
				else if (HashBytes.Length == 0)
				{
					Diagnostics.LogError("Invalid runtime hash.");
					HashKey = "1NV4L1DRUNT1M3H4SH";
				}
				else
				{
					HashKey = string.Empty;
					for (int i = 0; i < HashBytes.Length; i++)
					{
						// Each byte becomes two uppercase hex digits, so bytes 0x0A, 0xFF give
						// 0AFF and the key is twice as long as the hash.
						HashKey += HashBytes[i].ToString("X2");
					}
					Diagnostics.Log("Runtime hash key = '{0}'.", HashKey);
				}
			}

			HasBeenLoaded = true;
		}

		internal IEnumerator Unload()
		{
			if (this.runtimeModules != null)
			{
				foreach (RuntimeModule runtimeModule in this.runtimeModules)
				{
					yield return Coroutine_UnloadModule(runtimeModule);
				}
				this.runtimeModules = null;
			}

			// After the rollback the revision is reset to -1, so a second Unload does not roll
			// back again.
			if (LastRevision != -1)
			{
				Databases.RollbackTo(LastRevision);
				LastRevision = -1;
			}

			this.HasBeenLoaded = false;
		}

		private IEnumerator Coroutine_LoadConfiguration(RuntimeModuleConfiguration[] configuration)
		{
			if (configuration == null)
			{
				throw new RuntimeException("Runtime configuration is null.");
			}

			if (configuration.Length == 0)
			{
				throw new RuntimeException("Runtime configuration is empty.");
			}

			this.Configuration = configuration;

			yield break;
		}

		private IEnumerator Coroutine_LoadModule(RuntimeModule runtimeModule)
		{
			Diagnostics.Assert(runtimeModule != null);

			Diagnostics.Log("Loading runtime module '{0}'...", runtimeModule.Name);

			yield return this.Coroutine_LoadModulePlugins(runtimeModule);

			runtimeModules.Add(runtimeModule);

			yield break;
		}

		private IEnumerator Coroutine_LoadModuleDependencies(RuntimeModule runtimeModule)
		{
			Diagnostics.Assert(runtimeModule != null);

			yield break;
		}

		/// <summary>
		/// Plugins run in array order, one per frame. The database changes they make are committed
		/// together once every plugin of the module has run.
		/// </summary>
		private IEnumerator Coroutine_LoadModulePlugins(RuntimeModule runtimeModule)
		{
			Diagnostics.Assert(runtimeModule != null);

			if (runtimeModule.Plugins == null)
			{
				yield break;
			}

			DateTime startTime = DateTime.Now;
			for (int i = 0; i < runtimeModule.Plugins.Length; i++)
			{
				RuntimePlugin plugin = runtimeModule.Plugins[i];

				plugin.LoadPlugin(runtimeModule);

				yield return null;
			}
			Databases.Commit();
			TimeSpan elapsedTime = DateTime.Now - startTime;
			Diagnostics.Log("Spent {0} second(s) loading the module plugins.", elapsedTime.TotalSeconds);

			yield break;
		}

		private IEnumerator Coroutine_LoadModules()
		{
			if (this.Configuration == null)
			{
				throw new RuntimeException("Runtime configuration is null.");
			}

			if (this.Configuration.Length == 0)
			{
				throw new RuntimeException("Runtime configuration is empty.");
			}

			// runtimeModules must be null here, which holds on the first load and after Unload.
			// The HasBeenLoaded check in Load blocks a second load before that.
			Diagnostics.Assert(this.runtimeModules == null);

			this.runtimeModules = new List<RuntimeModule>();

			IDatabase<RuntimeModule> runtimeModuleDatabase = Databases.GetDatabase<RuntimeModule>(false);

			for (int i = 0; i < this.Configuration.Length; i++)
			{
				RuntimeModuleConfiguration configuration = this.Configuration[i];

				// Modules load in configuration order. An empty name, or a name missing from the
				// database, throws so the remaining modules are not loaded, and HasBeenLoaded
				// stays false.
				if (configuration.ModuleName == StaticString.Empty)
				{
					throw new RuntimeException("Runtime module name is null or empty.");
				}

				RuntimeModule module = null;
				if (runtimeModuleDatabase.TryGetValue(configuration.ModuleName, out module) == false)
				{
					throw new RuntimeException("Failed to retrieve runtime module '" + configuration.ModuleName + "' from the database.");
				}

				yield return Coroutine_LoadModuleDependencies(module);
				yield return Coroutine_LoadModule(module);
			}

			yield break;
		}

		private IEnumerator Coroutine_UnloadModule(RuntimeModule runtimeModule)
		{
			Diagnostics.Assert(runtimeModule != null);
			yield break;
		}
	}
}
