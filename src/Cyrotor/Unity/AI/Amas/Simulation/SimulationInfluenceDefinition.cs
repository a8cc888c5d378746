/*
 * Definition for a SimulationInfluence: a nonzero value plus prerequisite lists checked on the
 * origin and destination agents.
 */
#region Using
using System.Xml.Serialization;

using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;
#endregion
namespace Cyrotor.Unity.AI.Amas.Simulation
{
	/// <summary>
	/// Represents a value and a path toward the variation of a property in a simulation context.
	/// </summary>
	public class SimulationInfluenceDefinition : InfluenceDefinition
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SimulationInfluenceDefinition()
		{
			this.AssemblyQualifiedName = typeof(SimulationInfluence).FullName;
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// A zero value makes SimulationInfluence.Initialize fail, so the influence is not created.
		/// </summary>
		[XmlAttribute]
		public float Value { get; set; }

		/// <summary>
		/// On Reset, a failing origin prerequisite disables the influence, and its initial value
		/// then reads as 0.
		/// </summary>
		[XmlArrayItem(Type = typeof(PathPrerequisite), ElementName = "PathPrerequisite")]
		[XmlArrayItem(Type = typeof(InterpreterPrerequisite), ElementName = "InterpreterPrerequisite")]
		[XmlArray("OriginPrerequisites")]
		public Prerequisite[] OriginPrerequisiteList { get; set; }

		/// <summary>
		/// Checked after the origin list, with the same effect. The XML element name is spelled
		/// DesitinationPrerequisites and must appear exactly that way in data.
		/// </summary>
		[XmlArrayItem(Type = typeof(PathPrerequisite), ElementName = "PathPrerequisite")]
		[XmlArrayItem(Type = typeof(InterpreterPrerequisite), ElementName = "InterpreterPrerequisite")]
		[XmlArray("DesitinationPrerequisites")]
		public Prerequisite[] DesitinationPrerequisiteList { get; set; }

		#endregion Properties
	}
}
