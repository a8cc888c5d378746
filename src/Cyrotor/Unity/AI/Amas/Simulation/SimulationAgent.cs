using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	public abstract class SimulationAgent : Agent
	{
		protected SimulationObject contextSimulationObject;

		private SimulationAgentDefinition simulationAgentDefinition;

		#region Constructor

		protected SimulationAgent()
		{
		}

		#endregion

		#region Methods

		public override void Initialize(AgentDefinition agentDefinition, AgentGroup parentGroup)
		{
			base.Initialize(agentDefinition, parentGroup);

			// Retrieve the SimulationAgentDefinition if exist (can be a AgendDefinition if no prerequisite)
			simulationAgentDefinition = agentDefinition as SimulationAgentDefinition;
			if (simulationAgentDefinition == null)
			{
				Diagnostics.LogError("The agent definition is not a simulation agent definition.");
				return;
			}

			// Control if the context of the Agent is not null
			if (ContextObject == null && !simulationAgentDefinition.IsSimulationObjectNotRequired)
			{
				Diagnostics.LogError("The agent context is null.");
				return;
			}

			// Control if the context is a valid SimulationObjectWrapper
			SimulationObjectWrapper contextSimulationObjectWrapper = ContextObject as SimulationObjectWrapper;
			if (contextSimulationObjectWrapper == null && !simulationAgentDefinition.IsSimulationObjectNotRequired)
			{
				Diagnostics.LogError("The agent context object is not a simulation object wrapper ({0}) for agent {1}.", ContextObject.GetType(), this.AgentDefinition.Name);
				return;
			}

			contextSimulationObject = contextSimulationObjectWrapper != null ? contextSimulationObjectWrapper.SimulationObject : null;
		}

		/// <summary>
		/// Launch the evaluation of the prerequisites of this agent on the context
		/// </summary>
		/// <returns>true if all prerequisites are checked</returns>
		public bool TryCheckPrerequisit(Prerequisite[] prerequisiteList)
		{
			for (int index = 0; index < prerequisiteList.Length; ++index)
			{
				Prerequisite prerequisite = prerequisiteList[index];
				Diagnostics.Assert(prerequisite != null);
				if (prerequisite.Check(contextSimulationObject) == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Check all prerequisites on the context object, manage simulation range and reset criticity.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			Diagnostics.Assert(simulationAgentDefinition != null);
			if (contextSimulationObject == null && !simulationAgentDefinition.IsSimulationObjectNotRequired)
			{
				// Do not compute this agent
				Enable = false;
				Diagnostics.LogError("The agent interpreter context is null.");
				return;
			}

			// Check all prerequisite
			if (simulationAgentDefinition.Prerequisites != null && contextSimulationObject != null)
			{
				if (TryCheckPrerequisit(simulationAgentDefinition.Prerequisites) == false)
				{
					Enable = false;
				}
			}
		}

		/// <summary>
		/// Releases this instance.
		/// </summary>
		public override void Release()
		{
			// Release Context
			contextSimulationObject = null;

			// Release Definition
			simulationAgentDefinition = null;

			// Release Base
			base.Release();
		}


		#endregion

	}
}
