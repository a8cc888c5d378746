/*
 * An XML-mapped description of a data type, with a name and extra types. XmlSerializer fills Name,
 * ExtraTypes and the DataType attribute string, and the setter of XmlSerializableDataType resolves
 * that string to the Type kept in DataType. When resolution fails, DataType stays null, and any
 * loaded assembly holding a type of that name is reported.
 */
using System;
using System.Xml.Serialization;

namespace Cyrotor.Xml.Serialization
{
    /// <summary>
	/// Xml attribute override intepriter.
	/// </summary>
    public class XmlAttributeOverride
    {
		/// <summary>
		/// Data type.
		/// </summary>
		[XmlIgnore]
        public Type DataType { get; private set; }

		/// <summary>
		/// All extra types.
		/// </summary>
		[XmlElement("ExtraType")]
        public XmlExtraType[] ExtraTypes { get; set; }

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
					// An unresolved type is written back as an empty string.
					return string.Empty;
				}
				else
				{
					return this.DataType.AssemblyQualifiedName;
				}
			}
			set
			{
				// If GetType throws, e.g. for a null value, the error is logged and
				// DataType is cleared.
				try
				{
					// Without an assembly-qualified name, Type.GetType searches only the calling
					// assembly and mscorlib.
					this.DataType = Type.GetType(value);
					if (this.DataType == null)
					{
						Diagnostics.LogError("Data type '{0}' could not be resolved.", value);

						// Try to log a list of matching Type within application domain if any
						foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							// Every loaded assembly is checked for the name, and each match is
							// logged with its assembly-qualified name.
							Type matchingType = null;
							try
							{
								matchingType = assembly.GetType(value);
							}
							catch (Exception e)
							{
								Diagnostics.LogError("Data type '{0}' lookup failed in assembly {1}: {2}", value, assembly.FullName, e.Message);
							}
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
