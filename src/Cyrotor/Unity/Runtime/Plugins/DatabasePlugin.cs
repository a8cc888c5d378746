/*
 * Runtime plugin, configured from XML, that loads data files into the database of one named type.
 * The DataType attribute is resolved to a Type when the XML is deserialized. LoadPlugin then
 * treats each FilePath entry as a single file, a whole directory or a wildcard pattern. It loads
 * the matching files in sorted order through Databases.LoadDatabase with the configured overrides
 * and extra types, and stops with a RuntimePluginLoadException at the first file that fails.
 */
#region Header

using System;
using System.Security.Cryptography;
using System.Xml.Serialization;

using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Xml.Serialization;

#endregion

namespace Cyrotor.Unity.Runtime.Plugins
{
	public class DatabasePlugin : RuntimePlugin
	{
		public DatabasePlugin()
			: base()
		{ }

		[XmlIgnore]
		public Type DataType { get; private set; }

		[XmlArray("ExtraTypes")]
		[XmlArrayItem("ExtraType", Type = typeof(XmlExtraType))]
		public XmlExtraType[] ExtraTypes { get; set; }

		[XmlElement("FilePath")]
		public string[] FilePaths { get; set; }

		[XmlArray("Overrides")]
		[XmlArrayItem("Override", Type = typeof(XmlAttributeOverride))]
		public XmlAttributeOverride[] Overrides { get; set; }

		[XmlAttribute("DataType")]
		public string XmlSerializableDataType
		{
			get { return DataType == null ? string.Empty : DataType.ToString(); }
			// Resolution tries Type.GetType first. If that fails, every loaded assembly is
			// searched only to log the assembly-qualified name of any match as a hint, and
			// DataType stays null. Exceptions raised during resolution are swallowed.
			set
			{
				try
				{
					this.DataType = Type.GetType(value);

					if (this.DataType == null)
					{
						Diagnostics.LogError("Data type '{0}' could not be resolved.", value);

						Type valueType = null;
						foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
						{
							valueType = assembly.GetType(value);
							if (valueType != null)
							{
								Diagnostics.LogError("Data type '{0}' could not be resolved. However a matching data type was found in another assembly, try using the assembly qualified name: {1}.", value, valueType.AssemblyQualifiedName);
							}
						}
					}
				}
				catch
				{
				}
			}
		}

		public override void LoadPlugin(RuntimeModule runtimeModule)
		{
			// An unresolved DataType makes the getter return an empty string, so this check is
			// where a bad type name stops loading.
			if (string.IsNullOrEmpty(XmlSerializableDataType))
			{
				throw new RuntimePluginLoadException("Data type is either null or empty.");
			}

			if (this.DataType == null)
			{
				throw new RuntimePluginLoadException("Type is null for data type '" + this.XmlSerializableDataType + "'.");
			}

			Diagnostics.Log("Loading plugin files for database of type '{0}'...", this.DataType.ToString());

			for (int i = 0; this.FilePaths != null && i < this.FilePaths.Length; i++)
			{
				// A non-empty module directory replaces the full path with one relative to the
				// module. System.IO.Path.Combine returns the entry unchanged if it is already
				// rooted.
				string path = Cyrotor.Unity.Framework.Path.GetFullPath(this.FilePaths[i]);
				if (string.IsNullOrEmpty(runtimeModule.DirectoryName) == false)
				{
					path = System.IO.Path.Combine(runtimeModule.DirectoryName, this.FilePaths[i]);
				}

				if (System.IO.File.Exists(path) == true)
				{
					if (Databases.LoadDatabase(this.DataType, path, this.Overrides, this.ExtraTypes) == false)
					{
						string message = string.Format("The database of type '{0}' has failed to load the file '{1}'.", this.DataType, path);
						throw new RuntimePluginLoadException(message);
					}
				}
				else if (System.IO.Directory.Exists(path))
				{
					string[] files = System.IO.Directory.GetFiles(path);
					// Sorting makes the load order independent of the order in which the file
					// system lists files.
					Array.Sort(files);
					for (int j = 0; j < files.Length; j++)
					{
						if (Databases.LoadDatabase(this.DataType, files[j], this.Overrides, this.ExtraTypes) == false)
						{
							string message = string.Format("The database of type '{0}' has failed to load the file '{1}'.", this.DataType, files[j]);
							throw new RuntimePluginLoadException(message);
						}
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
							if (Databases.LoadDatabase(this.DataType, files[j], this.Overrides, this.ExtraTypes) == false)
							{
								string message = string.Format("The database of type '{0}' has failed to load the file '{1}'.", this.DataType, files[j]);
								throw new RuntimePluginLoadException(message);
							}
						}

					}
				}
			}

			Cyrotor.Unity.Framework.Datatable.XmlSerialization.Clear();
		}
	}
}
