using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation.Advanced;
using Cyrotor.Unity.Xml;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	public class SimulationNormalizedComputedAgent : SimulationNormalizedAgent
	{
		private SimulationNormalizedComputedAgentDefinition agentDefinition;

		public SimulationNormalizedComputedAgent()
		{
		}

		public override void Initialize(AgentDefinition agentDefinition, AgentGroup parentGroup)
		{
			base.Initialize(agentDefinition, parentGroup);
			this.agentDefinition = (this.definition as SimulationNormalizedComputedAgentDefinition);
			Diagnostics.Assert(this.agentDefinition != null);
		}
		
		protected override void ComputeValue()
		{
			base.ComputeValue();
			if (this.contextSimulationObject == null)
			{
				Diagnostics.LogError("The agent interpreter context is null.");
				return;
			}
			Diagnostics.Assert(this.interpreterContext.SimulationObject == this.contextSimulationObject);
			Diagnostics.Assert(this.agentDefinition != null);
			float num = this.ComputeValue(this.interpreterContext, this.agentDefinition.Value);
			float num2 = this.MaximumValue - this.MinimumValue;
			if (System.Math.Abs(num2) <= float.Epsilon)
			{
				this.Value = this.ValueInit;
				return;
			}
			float num3 = (num - this.MinimumValue) / num2;
			if (num3 < this.ValueMin || num3 > this.ValueMax)
			{
				Diagnostics.Log("The agent {3} value is out of agent range {0} not in [{1},{2}]. it will be clamped.", new object[]
				{
					num3,
					this.ValueMin,
					this.ValueMax,
					this.definition.Name
				});
			}
			this.Value = UnityEngine.Mathf.Clamp(num3, this.ValueMin, this.ValueMax);
		}
	}
}
