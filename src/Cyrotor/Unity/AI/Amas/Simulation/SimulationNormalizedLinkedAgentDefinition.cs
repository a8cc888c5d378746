/*
 * XML-serialized definition of SimulationNormalizedLinkedAgent. It lists the sibling agents by
 * name and gives the total expression from which their share is subtracted.
 */
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Xml;
using Path = Cyrotor.Path;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	[XmlRoot("SimulationNormalizedLinkedAgent"), XmlType("SimulationNormalizedLinkedAgent")]
	public class SimulationNormalizedLinkedAgentDefinition : SimulationNormalizedAgentDefinition
	{
		public SimulationNormalizedLinkedAgentDefinition()
		{
			this.AssemblyQualifiedName = typeof(SimulationNormalizedLinkedAgent).AssemblyQualifiedName;
		}
		
		/// <summary>
		/// Each repeated LinkedAgentReference element becomes one array entry. Its Name is looked
		/// up in the parent group during Reset.
		/// </summary>
		[XmlElement("LinkedAgentReference")]
		public XmlNamedReference[] LinkedAgentReferences
		{
			get;
			set;
		}
		
		/// <summary>
		/// Evaluated against the agent's own context object on every ComputeValue and divided by
		/// the raw range.
		/// </summary>
		[XmlElement("LinkedAgentValueSum")]
		public SimulationInterpreterValueDefinition LinkedAgentValueSum
		{
			get;
			set;
		}
	}
}
