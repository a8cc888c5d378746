using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;
using Cyrotor.Unity.Xml;

namespace Cyrotor.Unity.AI.Amas.Simulation
{
	public class SimulationNormalizedAgent : SimulationAgent
	{
		protected SimulationNormalizedAgentDefinition definition;
		protected InterpreterContext interpreterContext = new InterpreterContext(null);
		private InterpreterContext workingContext = new InterpreterContext(null);

		public SimulationNormalizedAgent()
		{
		}

		public float UnnormalizedValue
		{
			get
			{
				return this.ComputeUnnormalizedValue(this.Value);
			}
		}

		public float MaximumValue
		{
			get;
			protected set;
		}
		
		public float MinimumValue
		{
			get;
			protected set;
		}
		
		public override void Initialize(AgentDefinition agentDefinition, AgentGroup parentGroup)
		{
			base.Initialize(agentDefinition, parentGroup);
			this.definition = (agentDefinition as SimulationNormalizedAgentDefinition);
			if (this.definition == null)
			{
				Diagnostics.LogError("The agent definition {0} is not a SimulationPropertyAgentDefinition.", new object[]
				{
					agentDefinition.Name
				});
				return;
			}
			Diagnostics.Assert(this.interpreterContext != null);
			this.interpreterContext.SimulationObject = this.contextSimulationObject;
		}
		
		public override void Release()
		{
			base.Release();
			if (this.interpreterContext != null)
			{
				this.interpreterContext.SimulationObject = null;
				this.interpreterContext.Clear();
			}
			if (this.workingContext != null)
			{
				this.workingContext.SimulationObject = null;
				this.workingContext.Clear();
			}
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
				Diagnostics.LogWarning("The range value need to be positive for agent {0} (simulation object {1}).", new object[]
				{
					this.definition.Name,
					(this.contextSimulationObject != null) ? this.contextSimulationObject.Name : StaticString.Empty
				});
				return;
			}
			this.Enable = true;
		}
		
		protected override void ComputeInitValue()
		{
			base.ComputeInitValue();
			if (this.contextSimulationObject == null && !this.definition.IsSimulationObjectNotRequired)
			{
				Diagnostics.LogError("The agent interpreter context is null.");
				return;
			}
			Diagnostics.Assert(this.interpreterContext != null);
			this.interpreterContext.SimulationObject = this.contextSimulationObject;
			Diagnostics.Assert(this.definition != null);
			float num = this.ComputeValue(this.interpreterContext, this.definition.ValueInit);
			float num2 = this.ComputeValue(this.interpreterContext, this.definition.MaximumValue);
			float num3 = this.ComputeValue(this.interpreterContext, this.definition.MinimumValue);
			float num4 = num2 - num3;
			this.MinimumValue = num3;
			this.MaximumValue = num2;
			if (System.Math.Abs(num4) <= float.Epsilon)
			{
				this.ValueInit = this.MinimumValue;
				return;
			}
			float num5 = (num - num3) / num4;
			if (num5 < this.ValueMin || num5 > this.ValueMax)
			{
				Diagnostics.LogWarning("The agent {3} init value is out of agent range {0} not in [{1},{2}]. it will be clamped.", new object[]
				{
					num5,
					this.ValueMin,
					this.ValueMax,
					this.definition.Name
				});
			}
			this.ValueInit = UnityEngine.Mathf.Clamp(num5, this.ValueMin, this.ValueMax);
		}
		
		protected float ComputeValue(InterpreterContext context, SimulationInterpreterValueDefinition simulationInterpreterValueDefinition)
		{
			Diagnostics.Assert(context != null);
			if (simulationInterpreterValueDefinition == null || simulationInterpreterValueDefinition.InterpreterTokensValue == null)
			{
				return 0f;
			}
			float num = 0f;
			if (simulationInterpreterValueDefinition.SimulationPath != null)
			{
				SimulationObject[] validatedObjects = simulationInterpreterValueDefinition.SimulationPath.GetValidatedObjects(context.SimulationObject, Cyrotor.Path.PathNavigatorSemantic.WriteModifier);
				if (validatedObjects != null)
				{
					for (int i = 0; i < validatedObjects.Length; i++)
					{
						Diagnostics.Assert(this.workingContext != null);
						this.workingContext.SimulationObject = validatedObjects[i];
						num += this.ComputeSimulationValue(this.workingContext, simulationInterpreterValueDefinition);
					}
				}
			}
			else if (simulationInterpreterValueDefinition.AgentGroupPathDefinition != null)
			{
				Diagnostics.Assert(simulationInterpreterValueDefinition.AgentGroupPathDefinition.Path != null);
				Agent[] validatedAgents = simulationInterpreterValueDefinition.AgentGroupPathDefinition.Path.GetValidatedAgents(this.ParentGroup, simulationInterpreterValueDefinition.AgentGroupPathDefinition.AgentReference);
				if (validatedAgents != null)
				{
					for (int j = 0; j < validatedAgents.Length; j++)
					{
						Agent agent = validatedAgents[j];
						Diagnostics.Assert(agent != null);
						if (!agent.Enable)
						{
							continue;
						}
						SimulationObjectWrapper simulationObjectWrapper = agent.ContextObject as SimulationObjectWrapper;
						Diagnostics.Assert(simulationObjectWrapper != null);
						Diagnostics.Assert(this.workingContext != null);
						this.workingContext.SimulationObject = simulationObjectWrapper.SimulationObject;
						Diagnostics.Assert(this.workingContext.SimulationObject != null);
						if (agent is SimulationNormalizedAgent)
						{
							this.workingContext.Register("Input", (agent as SimulationNormalizedAgent).UnnormalizedValue);
						}
						else
						{
							this.workingContext.Register("Input", agent.Value);
						}
						num += this.ComputeSimulationValue(this.workingContext, simulationInterpreterValueDefinition);
					}
				}
			}
			else
			{
				num = this.ComputeSimulationValue(context, simulationInterpreterValueDefinition);
			}
			return num;
		}
		
		protected float ComputeSimulationValue(InterpreterContext context, SimulationInterpreterValueDefinition simulationInterpreterValueDefinition)
		{
			Diagnostics.Assert(context != null);
			Diagnostics.Assert(simulationInterpreterValueDefinition != null);
			if (simulationInterpreterValueDefinition.InterpreterTokensValue == null)
			{
				return 0f;
			}
			object obj = Cyrotor.Unity.Simulation.Advanced.Interpreter.Execute(simulationInterpreterValueDefinition.InterpreterTokensValue, context);
			if (obj == null || !(obj is float))
			{
				Diagnostics.LogWarning("The interpreter has return an incorrect value. InitialValue={0}.", new object[]
				{
					simulationInterpreterValueDefinition.SerializableInterpreterValue
				});
				return 0f;
			}
			return (float)obj;
		}
		
		protected float ComputeUnnormalizedValue(float normalizedValue)
		{
			float num = this.MaximumValue - this.MinimumValue;
			if (num <= 0f)
			{
				return this.MinimumValue - this.ValueMin;
			}
			float num2 = this.ValueMax - this.ValueMin;
			if (num2 <= 0f)
			{
				return this.MinimumValue - this.ValueMin;
			}
			float num3 = num / num2;
			return this.MinimumValue - this.ValueMin + normalizedValue * num3;
		}
	}
}
