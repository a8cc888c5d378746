/*
 * XML-mapped Amas definition that adds an iteration count, which Amas raises to at least 1.
 */
using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
	[XmlRoot("Amas")]
	[XmlType("Amas")]
	public class AmasDefinition : AgentGroupDefinition
	{
		public AmasDefinition()
		{
		}

		[XmlAttribute]
		public int IterationCount { get; set; }
	}
}
