/*
 * XML-mapped description of an agent group: its name and named references to agent definitions,
 * which are resolved into AgentDefinition instances when Agents is read.
 */
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Xml;

namespace Cyrotor.Unity.AI.Amas
{
	[XmlRoot("AgentGroup")]
	[XmlType("AgentGroup")]
	public class AgentGroupDefinition : IDatatableElement
	{
		private AgentDefinition[] agentDefinitions;

		public AgentGroupDefinition()
		{
		}

		[XmlIgnore]
		public AgentDefinition[] Agents
		{
			// Passes the cache field by ref so the helper can read and fill it; Release sets it
			// back to null.
			get { return XmlNamedReference.GetInstancesFromXmlReferences(this.AgentReferences, ref this.agentDefinitions); }
		}

		[XmlElement("AgentReference", typeof(XmlNamedReference))]
		public XmlNamedReference[] AgentReferences { get; set; }

		[XmlIgnore]
		public StaticString Name { get; protected set; }

		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get { return this.Name; }
			// Bridges the XML string attribute to the StaticString name used by AgentGroup for
			// tags and lookups.
			set { this.Name = value; }
		}

		public void Release()
		{
			this.agentDefinitions = null;
		}
	}
}
