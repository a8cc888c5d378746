/*
 * A normalized agent whose Value is recomputed from the definition's Value expression on every
 * ComputeValue. It reuses the raw minimum and maximum fixed by ComputeInitValue, maps the result
 * into [ValueMin, ValueMax] and clamps it.
 */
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
			// The base Initialize stored the definition. A definition of another type leaves this
			// field null, which the assert reports.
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
			float value = this.ComputeValue(this.interpreterContext, this.agentDefinition.Value);
			float range = this.MaximumValue - this.MinimumValue;
			// An empty raw range falls back to ValueInit, which the base set to the raw minimum in
			// that case.
			if (System.Math.Abs(range) <= float.Epsilon)
			{
				this.Value = this.ValueInit;
				return;
			}
			// For example, range 10..30 and a computed 40 give 1.5, which is logged and clamped to
			// ValueMax.
			float normalizedValue = (value - this.MinimumValue) / range;
			if (normalizedValue < this.ValueMin || normalizedValue > this.ValueMax)
			{
				Diagnostics.Log("The agent {3} value is out of agent range {0} not in [{1},{2}]. it will be clamped.", new object[]
				{
					normalizedValue,
					this.ValueMin,
					this.ValueMax,
					this.definition.Name
				});
			}
			this.Value = UnityEngine.Mathf.Clamp(normalizedValue, this.ValueMin, this.ValueMax);
		}
	}
}
