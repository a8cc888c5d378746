using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
	[XmlRoot("GameObject"), XmlType("GameObject")]
	public class XmlGameObjectNode : XmlNode
	{
		public XmlGameObjectNode()
		{
			this.Type = "GameObject";
			this.Prefab = null;
		}

		[XmlAttribute("Prefab")]
		public string Prefab { get; set; }
	}
}
