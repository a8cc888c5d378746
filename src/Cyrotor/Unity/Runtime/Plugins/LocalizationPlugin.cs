/*
 * Loads the current language's XML localization files for a runtime module into the
 * LocalizationDatatableElement database. It does nothing when no directories are configured, no
 * localization service is registered or no language is set. A file that fails to load is logged
 * and skipped instead of stopping the module.
 */
#region Header

using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Localization;
using Cyrotor.Xml.Serialization;

#endregion

namespace Cyrotor.Unity.Runtime.Plugins
{
	public class LocalizationPlugin : RuntimePlugin
	{
		public LocalizationPlugin()
			: base()
		{ }

		[XmlElement("Directory")]
		public string[] Directories { get; set; }

		public override void LoadPlugin(RuntimeModule runtimeModule)
		{
			if (this.Directories == null || this.Directories.Length == 0)
			{
				return;
			}

			ILocalizationService localizationService = Services.GetService<ILocalizationService>();

			if (localizationService == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(localizationService.CurrentLanguage))
			{
				return;
			}

			Diagnostics.Log("Loading localization files for runtime module '{0}'...", runtimeModule.Name);

			foreach (string directory in this.Directories)
			{
				string directoryPath = System.IO.Path.Combine(runtimeModule.DirectoryName, directory);

				if (Directory.Exists(directoryPath) == false)
				{
					continue;
				}

				// For example, module directory Mods/A, entry Localization and language english
				// give Mods/A/Localization/english, whose *.xml files are loaded.
				string languagePath = System.IO.Path.Combine(directoryPath, localizationService.CurrentLanguage);

				if (Directory.Exists(languagePath) == false)
				{
					Diagnostics.LogWarning("Localization files for runtime module '{0}' do not support language '{1}'.", runtimeModule.Name, localizationService.CurrentLanguage);
	
					continue;
				}

				string[] files = Directory.GetFiles(languagePath, "*.xml");

				foreach (string file in files)
				{
					// Databases.HashAlgorithm is cleared for each load and restored afterwards.
					// The restore follows the catch, so it runs whether or not the load throws.
					HashAlgorithm hashAlgorithm = Databases.HashAlgorithm;
					Databases.HashAlgorithm = null;

					try
					{
						Databases.LoadDatabase<LocalizationDatatableElement>(file, null, null);
					}
					catch (System.Exception exception)
					{
						Diagnostics.LogWarning("Failed to load localization file '{0}' for runtime module '{1}': {2}", file, runtimeModule.Name, exception.Message);
					}

					Databases.HashAlgorithm = hashAlgorithm;
				}
			}
		}
	}
}
