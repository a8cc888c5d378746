/*
 * Imports runtime registry files listed as FilePath entries into the shared Runtime.Registry. Each
 * entry is taken as one file, a whole directory or a wildcard pattern in its last segment, and
 * matching files are imported in sorted order. Entries that match nothing are skipped silently.
 */
#region Header

using System;
using System.IO;
using System.Xml.Serialization;

using Cyrotor;
using Cyrotor.Unity.Runtime;

#endregion

namespace Cyrotor.Unity.Runtime.Plugins
{
	public class RuntimeRegistryPlugin : RuntimePlugin
	{
		public RuntimeRegistryPlugin()
			: base()
		{ }

		[XmlElement("FilePath")]
		public string[] FilePaths { get; set; }

		public override void LoadPlugin(RuntimeModule runtimeModule)
		{
			if (this.FilePaths == null || this.FilePaths.Length == 0)
			{
				return;
			}

			Diagnostics.Log("Loading runtime registry files...");

			for (int i = 0; i < this.FilePaths.Length; i++)
			{
				// Unlike DatabasePlugin, paths here are not made relative to the module's
				// directory.
				string path = Cyrotor.Unity.Framework.Path.GetFullPath(this.FilePaths[i]);

				if (System.IO.File.Exists(path) == true)
				{
					Runtime.Registry.Import(path, false, null);
				}
				else if (System.IO.Directory.Exists(path))
				{
					string[] files = System.IO.Directory.GetFiles(path);
					// Sorting gives a fixed import order regardless of how the file system lists
					// files.
					Array.Sort(files);
					for (int j = 0; j < files.Length; j++)
					{
						Runtime.Registry.Import(files[j], false, null);
					}
				}
				else
				{
					// Check for wildcards
					string directory = System.IO.Path.GetDirectoryName(path);
					string searchFile = System.IO.Path.GetFileName(path);

					if (System.IO.Directory.Exists(directory))
					{
						string[] files = System.IO.Directory.GetFiles(directory, searchFile);
						Array.Sort(files);

						for (int j = 0; j < files.Length; j++)
						{
							Runtime.Registry.Import(files[j], false, null);
						}

					}
				}
			}
		}
	}
}
