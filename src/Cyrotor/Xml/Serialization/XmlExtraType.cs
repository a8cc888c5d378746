/*
 * Names one extra type for XML data. XmlSerializer fills Name and the DataType attribute, and the
 * attribute setter resolves the string to the Type stored in DataType. Lookup, logging and the
 * null result on failure work as in XmlAttributeOverride.
 */
using System;
using System.Xml.Serialization;

namespace Cyrotor.Xml.Serialization
{
	/// <summary>
	/// Xml extra type.
	/// </summary>
    public class XmlExtraType
    {
		/// <summary>
		/// Data type.
		/// </summary>
		[XmlIgnore]
        public Type DataType { get; private set; }

		/// <summary>
		/// Name.
		/// </summary>
		[XmlAttribute("Name")]
        public string Name { get; set; }

		/// <summary>
		/// Xml serializable data type.
		/// </summary>
		[XmlAttribute("DataType")]
		public string XmlSerializableDataType
		{
			get
			{
				if (this.DataType == null)
				{
					return string.Empty;
				}
				else
				{
					return this.DataType.AssemblyQualifiedName;
				}
			}
			set
			{
				try
				{
					// On failure DataType becomes null, and the getter then writes an empty
					// string.
					this.DataType = Type.GetType(value);
					if (this.DataType == null)
					{
						Diagnostics.LogError("Data type '{0}' could not be resolved.", value);

						// Try to log a list of matching Type within application domain if any
						foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							// GetAssemblies covers only the assemblies already loaded into the
							// current domain.
							Type matchingType = assembly.GetType(value);
							if (matchingType != null)
							{
                                Diagnostics.LogError("Data type '{0}' could not be resolved. However a matching data type was found in another assembly, try using the assembly qualified name: {1}.", value, matchingType.AssemblyQualifiedName);
							}
						}
					}
				}
				catch (Exception e)
				{
					this.DataType = null;
					Diagnostics.LogError("Data type '{0}' could not be resolved: {1}", value, e.Message);
				}
			}
		}

    }
}
