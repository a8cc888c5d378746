/*
 * Agent definition for simulation agents that adds prerequisites checked against the context
 * simulation object, plus a flag allowing agents without such an object.
 */
using System.Xml.Serialization;

using Cyrotor.Unity.Simulation.Advanced;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	[XmlType("SimulationAgent")]
	[XmlRoot("SimulationAgent")]
	public class SimulationAgentDefinition : AgentDefinition
	{
		#region Constructor

		public SimulationAgentDefinition()
		{
		}

		#endregion

		#region Properties

		[XmlElement(Type = typeof(PathPrerequisite), ElementName = "PathPrerequisite")]
		[XmlElement(Type = typeof(InterpreterPrerequisite), ElementName = "InterpreterPrerequisite")]
		public Prerequisite[] Prerequisites { get; set; }

		/// <summary>
		/// When set, SimulationAgent accepts a missing or non-wrapper context and skips the
		/// prerequisite checks if no simulation object is found.
		/// </summary>
		[XmlAttribute("IsSimulationObjectNotRequired")]
		public bool IsSimulationObjectNotRequired { get; set; }

		#endregion

	}
}
