/*
 * XML-mapped pairing of an Amas path with an interpreter expression and a simulation path, each
 * turned from text into its working form as it is deserialized.
 */
#region Using
using System.Xml.Serialization;

using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;
#endregion
namespace Cyrotor.Unity.AI.Amas.Simulation
{
	/// <summary>
	/// Doubleton representing the variable in a given expression
	/// </summary>
	public class SimulationInterpreterValueDefinition
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SimulationInterpreterValueDefinition()
		{
		}

		#endregion Constructor

		#region Properties

		#region XmlIgnore

		[XmlElement("AmasPath")]
		public AgentGroupPathDefinition AgentGroupPathDefinition { get; set; }

		[XmlIgnore]
		public object[] InterpreterTokensValue { get; private set; }

		/// <summary>
		/// Gets the simulation path.
		/// </summary>
		[XmlIgnore]
		public SimulationPath SimulationPath { get; private set; }

		#endregion

		#region XML Serialization Helpers

		/// <summary>
		/// Starts empty, so the getter returns empty text rather than null before deserialization
		/// sets it.
		/// </summary>
		private string initialValue = string.Empty;

		[XmlElement("InterpreterValue")]
		public string SerializableInterpreterValue
		{
			get { return this.initialValue; }
			set
			{
				this.initialValue = value;
				// Null or empty text leaves the tokens null; other text becomes a token array
				// through Interpreter.InfixTransform.
				this.InterpreterTokensValue = string.IsNullOrEmpty(value) ? null : Interpreter.InfixTransform(value);
			}
		}

		private string initialSimulationPath;

		[XmlElement("SimulationPath")]
		public string SerializableSimulationPath
		{
			get { return this.initialSimulationPath; }
			set
			{
				this.initialSimulationPath = value;
				// Null or empty text leaves SimulationPath null instead of holding an empty path,
				// unlike AgentGroupPathDefinition.
				this.SimulationPath = string.IsNullOrEmpty(value) ? null : new SimulationPath(value);
			}
		}
		#endregion

		#endregion Properties
	}
}
