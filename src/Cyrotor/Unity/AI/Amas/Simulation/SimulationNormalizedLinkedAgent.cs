/*
 * A normalized agent whose Value is what remains of a total after the enabled linked agents take
 * their share. Reset resolves the linked agents by name in the parent group. Each ComputeValue
 * evaluates LinkedAgentValueSum, divides it by the raw range and subtracts the sum of the enabled
 * linked agents' Value. The result is not clamped.
 */
using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation.Advanced;
using Cyrotor.Unity.Xml;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	public class SimulationNormalizedLinkedAgent : SimulationNormalizedAgent
	{
		/// <summary>
		/// Filled by Reset, one entry per reference. An entry whose name is not found stays null
		/// and is skipped later.
		/// </summary>
		private Agent[] linkedAgents;
		private SimulationNormalizedLinkedAgentDefinition linkedAgentDefinition;

		public SimulationNormalizedLinkedAgent()
		{
		}
		
		public override void Release()
		{
			base.Release();
			// Drops the references so that released agents are not held.
			this.linkedAgents = null;
		}
		
		public override void Reset()
		{
			base.Reset();
			if (!this.Enable)
			{
				return;
			}
			if (System.Math.Abs(this.MaximumValue - this.MinimumValue) <= float.Epsilon)
			{
				this.Enable = false;
				return;
			}
			this.linkedAgentDefinition = (this.definition as SimulationNormalizedLinkedAgentDefinition);
			Diagnostics.Assert(this.linkedAgentDefinition != null);
			int linkedAgentCount = (this.linkedAgentDefinition.LinkedAgentReferences != null) ? this.linkedAgentDefinition.LinkedAgentReferences.Length : 0;
			// The array is reused when the reference count is unchanged, and every slot is
			// overwritten below.
			if (this.linkedAgents == null || this.linkedAgents.Length != linkedAgentCount)
			{
				this.linkedAgents = new Agent[linkedAgentCount];
			}
			for (int i = 0; i < linkedAgentCount; i++)
			{
				Diagnostics.Assert(this.linkedAgentDefinition.LinkedAgentReferences != null);
				XmlNamedReference xmlNamedReference = this.linkedAgentDefinition.LinkedAgentReferences[i];
				Diagnostics.Assert(xmlNamedReference != null);
				Diagnostics.Assert(this.ParentGroup != null);
				// Name lookup in the parent group. A missing agent is logged but does not stop the
				// remaining lookups.
				this.linkedAgents[i] = this.ParentGroup.GetAgent(xmlNamedReference.Name);
				if (this.linkedAgents[i] == null)
				{
					Diagnostics.LogError("Can't retrieve the agent {0} in agent group {1}.", new object[]
					{
						xmlNamedReference.Name,
						this.ParentGroup.Name
					});
				}
			}
		}
		
		protected override void ComputeValue()
		{
			base.ComputeValue();
			// Reset leaves the agent disabled when the raw range is empty, so the division below
			// is skipped in that case.
			if (!this.Enable)
			{
				return;
			}
			Diagnostics.Assert(this.linkedAgents != null);
			float agentValueSum = 0f;
			for (int i = 0; i < this.linkedAgents.Length; i++)
			{
				Agent agent = this.linkedAgents[i];
				Diagnostics.Assert(agent != null);
				if (agent == null || !agent.Enable)
				{
					continue;
				}
				// Linked agents contribute their normalized Value, not their raw value.
				agentValueSum += agent.Value;
			}
			Diagnostics.Assert(this.interpreterContext != null && this.interpreterContext.SimulationObject == this.contextSimulationObject);
			// The total is divided by the raw range only, with no MinimumValue offset. For
			// example, a total of 50 on range 10..30 gives 2.5, and linked values 0.5 and 1.0 then
			// leave a Value of 1.0.
			float normalizedValueSum = this.ComputeValue(this.interpreterContext, this.linkedAgentDefinition.LinkedAgentValueSum) / (this.MaximumValue - this.MinimumValue);
			this.Value = normalizedValueSum - agentValueSum;
		}
	}
}
