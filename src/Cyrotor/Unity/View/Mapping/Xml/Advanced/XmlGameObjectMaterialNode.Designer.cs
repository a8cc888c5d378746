using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
	[XmlRoot("Material"), XmlType("Material")]
	public class XmlGameObjectMaterialNode : XmlNode
	{
		public XmlGameObjectMaterialNode()
		{
			this.Type = "Material";
			this.Prefix = string.Empty;
			this.Suffix = string.Empty;
		}

		[XmlElement(Type = typeof(XmlNode), ElementName = "Node")]
		public XmlNode[] Nodes { get; set; }

		[XmlAttribute("Path")]
		public string Path { get; private set; }

		[XmlAttribute("Shader")]
		public string ShaderName { get; private set; }

		[XmlAttribute("Prefix")]
		public string Prefix { get; private set; }

		[XmlAttribute("Suffix")]
		public string Suffix { get; internal set; }
	}
}
