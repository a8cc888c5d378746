/*
 * XML-serialized definition of SimulationNormalizedAgent. It holds interpreter expressions for the
 * raw minimum, the raw maximum and the initial raw value, and its constructor records the agent
 * type's assembly-qualified name.
 */
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Xml;
using Path = Cyrotor.Path;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	[XmlRoot("SimulationNormalizedAgent"), XmlType("SimulationNormalizedAgent")]
	public class SimulationNormalizedAgentDefinition : SimulationAgentDefinition
	{
		public SimulationNormalizedAgentDefinition()
		{
			this.AssemblyQualifiedName = typeof(SimulationNormalizedAgent).AssemblyQualifiedName;
		}
		
		/// <summary>
		/// Evaluated once in ComputeInitValue to give MaximumValue. Leaving it out evaluates to 0.
		/// </summary>
		[XmlElement("MaximumValue")]
		public SimulationInterpreterValueDefinition MaximumValue
		{
			get;
			set;
		}
		
		[XmlElement("MinimumValue")]
		public SimulationInterpreterValueDefinition MinimumValue
		{
			get;
			set;
		}
		
		/// <summary>
		/// A raw value, normalized against the evaluated minimum and maximum and then clamped to
		/// give ValueInit.
		/// </summary>
		[XmlElement("ValueInit")]
		public SimulationInterpreterValueDefinition ValueInit
		{
			get;
			set;
		}
	}
}
