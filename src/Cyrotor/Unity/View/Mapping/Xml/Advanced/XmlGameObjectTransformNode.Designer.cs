using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
	[XmlRoot("Transform"), XmlType("Transform")]
	public class XmlGameObjectTransformNode : XmlNode
	{
		public XmlGameObjectTransformNode()
		{
			this.Type = "Transform";
			this.UniformScale = 1f;
		}

		[XmlAttribute("UniformScale")]
		public float UniformScale { get; set; }
	}
}
