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
		public string Path { get; set; }

		[XmlAttribute("Shader")]
		public string ShaderName { get; set; }

		[XmlAttribute("Prefix")]
		public string Prefix { get; set; }

		[XmlAttribute("Suffix")]
		public string Suffix { get; set; }
	}
}
