/*
 * XML-serialized definition of SimulationNormalizedComputedAgent. It adds the expression for the
 * agent's raw value to the inherited range and init expressions.
 */
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Xml;
using Path = Cyrotor.Path;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	[XmlRoot("SimulationNormalizedComputedAgent"), XmlType("SimulationNormalizedComputedAgent")]
	public class SimulationNormalizedComputedAgentDefinition : SimulationNormalizedAgentDefinition
	{
		public SimulationNormalizedComputedAgentDefinition()
		{
			this.AssemblyQualifiedName = typeof(SimulationNormalizedComputedAgent).AssemblyQualifiedName;
		}
		
		/// <summary>
		/// Re-evaluated on every ComputeValue and normalized against the inherited minimum and
		/// maximum.
		/// </summary>
		[XmlElement("Value")]
		public SimulationInterpreterValueDefinition Value
		{
			get;
			set;
		}
	}
}
