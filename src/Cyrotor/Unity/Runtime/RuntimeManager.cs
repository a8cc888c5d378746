/*
 * Loads the module descriptions and then the runtime, as the manager behind the runtime service.
 * BindServices registers the service at once, loads every Module.xml into the RuntimeModule
 * database and commits it, then starts the runtime load as a coroutine and steps it once a frame
 * until it ends. The RuntimeChange event fires only if the runtime reports that it has loaded.
 */
using System;
using System.Collections;
using System.IO;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Runtime
{
	/// <summary>
	/// Owns the runtime: loads the module descriptions found in the modules folder (one folder a
	/// module, each with its Module.xml), loads the configured modules and raises RuntimeChange
	/// (Reloading) once they are in.
	/// </summary>
	[Diagnostics.Tag("Runtime")]
	public class RuntimeManager : Manager, IRuntimeService
	{
		public string ModulesFolder = "Public/Modules";

		public string[] Modules = new string[] { "Core" };

		public event EventHandler<RuntimeChangeEventArgs> RuntimeChange;

		public Runtime Runtime { get; private set; }

		public override IEnumerator BindServices()
		{
			yield return base.BindServices();

			Services.AddService<IRuntimeService>(this);

			this.LoadModuleDatabase();
			this.Runtime = new Runtime();
			// Exceptions from the load go to Runtime_LoadException, which records them as the last
			// error.
			Coroutine coroutine = Coroutine.StartCoroutine(this.Runtime.Load(Array.ConvertAll(this.Modules, module => (RuntimeModuleConfiguration)module)), this.Runtime_LoadException);
			while (!coroutine.IsFinished)
			{
				yield return null;
				coroutine.Run();
			}

			if (this.Runtime.HasBeenLoaded)
			{
				this.SetLastError(Error.None, "The runtime has been loaded.");
				if (this.RuntimeChange != null)
				{
					this.RuntimeChange(this, new RuntimeChangeEventArgs(RuntimeChangeAction.Reloading, this.Runtime));
				}
			}
		}

		private void LoadModuleDatabase()
		{
			string folder = Framework.Path.GetFullPath(this.ModulesFolder);
			if (!Directory.Exists(folder))
			{
				this.SetLastError(Error.SeverityError, "The modules folder '{0}' does not exist.", folder);
				return;
			}

			foreach (string directory in Directory.GetDirectories(folder))
			{
				string file = System.IO.Path.Combine(directory, "Module.xml");
				// A module file that fails to load is logged by Databases and skipped.
				if (File.Exists(file) && Databases.LoadDatabase<RuntimeModule>(file, null, null))
				{
					foreach (RuntimeModule module in Databases.GetDatabase<RuntimeModule>())
					{
						// Enumerates the modules of every folder loaded so far, so only modules
						// still without a directory, the ones just read unless their file set it,
						// take this folder.
						module.DirectoryName = module.DirectoryName ?? directory;
					}
				}
			}

			Databases.Commit();
		}

		private void Runtime_LoadException(object sender, CoroutineExceptionEventArgs e)
		{
			this.SetLastError(Error.SeverityError, "The runtime failed to load: {0}", e.Exception.Message);
		}
	}
}
