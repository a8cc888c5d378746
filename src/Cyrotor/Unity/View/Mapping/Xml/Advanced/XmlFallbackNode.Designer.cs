using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
	[XmlRoot("Fallback"), XmlType("Fallback")]
	public class XmlFallbackNode : XmlNode
	{
		public XmlFallbackNode()
		{
			this.Type = "Fallback";
		}
	}
}
