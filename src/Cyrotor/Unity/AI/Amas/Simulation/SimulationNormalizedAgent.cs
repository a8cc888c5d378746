/*
 * An agent whose Value lives in the normalized range [ValueMin, ValueMax], while its definition
 * gives the raw minimum, maximum and initial value as interpreter expressions. Initialize binds
 * interpreterContext to the agent's context object. ComputeInitValue evaluates the three
 * expressions, stores the raw bounds and maps the initial value into the normalized range with a
 * clamp. Reset disables the agent when the raw range is empty. An expression is evaluated once, or
 * summed over the simulation objects on a path, or summed over enabled agents with each agent's
 * raw value registered as "Input". UnnormalizedValue maps Value back to raw units.
 */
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
		/// <summary>
		/// Bound to this agent's own context object and used for its top-level expressions.
		/// </summary>
		protected InterpreterContext interpreterContext = new InterpreterContext(null);
		/// <summary>
		/// A separate context is retargeted at each path result, so iterating never changes the
		/// object bound in interpreterContext.
		/// </summary>
		private InterpreterContext workingContext = new InterpreterContext(null);

		public SimulationNormalizedAgent()
		{
		}

		/// <summary>
		/// Value converted back to raw units. Other normalized agents read this as their "Input".
		/// </summary>
		public float UnnormalizedValue
		{
			get
			{
				return this.ComputeUnnormalizedValue(this.Value);
			}
		}

		/// <summary>
		/// Raw upper bound from the last ComputeInitValue. It stays 0 until that method has run.
		/// </summary>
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
			// A definition of another type leaves this null, and the method returns before binding
			// the interpreter context.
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
			// Raw bounds that are equal within float.Epsilon make normalization divide by zero, so
			// the agent is disabled instead.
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
			// An agent whose definition marks the simulation object as not required may evaluate
			// with a null context object.
			if (this.contextSimulationObject == null && !this.definition.IsSimulationObjectNotRequired)
			{
				Diagnostics.LogError("The agent interpreter context is null.");
				return;
			}
			Diagnostics.Assert(this.interpreterContext != null);
			this.interpreterContext.SimulationObject = this.contextSimulationObject;
			Diagnostics.Assert(this.definition != null);
			// All three expressions are evaluated against the same context. A missing expression
			// gives 0.
			float initValue = this.ComputeValue(this.interpreterContext, this.definition.ValueInit);
			float maximumValue = this.ComputeValue(this.interpreterContext, this.definition.MaximumValue);
			float minimumValue = this.ComputeValue(this.interpreterContext, this.definition.MinimumValue);
			float range = maximumValue - minimumValue;
			this.MinimumValue = minimumValue;
			this.MaximumValue = maximumValue;
			// With an empty raw range, ValueInit receives the raw minimum rather than a normalized
			// value.
			if (System.Math.Abs(range) <= float.Epsilon)
			{
				this.ValueInit = this.MinimumValue;
				return;
			}
			// For example, minimum 10, maximum 30 and init 15 give (15 - 10) / 20 = 0.25.
			float normalizedInitValue = (initValue - minimumValue) / range;
			if (normalizedInitValue < this.ValueMin || normalizedInitValue > this.ValueMax)
			{
				Diagnostics.LogWarning("The agent {3} init value is out of agent range {0} not in [{1},{2}]. it will be clamped.", new object[]
				{
					normalizedInitValue,
					this.ValueMin,
					this.ValueMax,
					this.definition.Name
				});
			}
			// An out-of-range init is both logged and clamped, so ValueInit always ends up within
			// [ValueMin, ValueMax].
			this.ValueInit = UnityEngine.Mathf.Clamp(normalizedInitValue, this.ValueMin, this.ValueMax);
		}
		
		/// <summary>
		/// Returns 0 when there is no expression. When a path is given, the result is a sum, and an
		/// empty or null result set also gives 0.
		/// </summary>
		protected float ComputeValue(InterpreterContext context, SimulationInterpreterValueDefinition simulationInterpreterValueDefinition)
		{
			Diagnostics.Assert(context != null);
			if (simulationInterpreterValueDefinition == null || simulationInterpreterValueDefinition.InterpreterTokensValue == null)
			{
				return 0f;
			}
			float value = 0f;
			if (simulationInterpreterValueDefinition.SimulationPath != null)
			{
				// The expression is evaluated once per validated object, with workingContext
				// pointed at that object, and the results are added together.
				SimulationObject[] validatedObjects = simulationInterpreterValueDefinition.SimulationPath.GetValidatedObjects(context.SimulationObject, Cyrotor.Path.PathNavigatorSemantic.WriteModifier);
				if (validatedObjects != null)
				{
					for (int i = 0; i < validatedObjects.Length; i++)
					{
						Diagnostics.Assert(this.workingContext != null);
						this.workingContext.SimulationObject = validatedObjects[i];
						value += this.ComputeSimulationValue(this.workingContext, simulationInterpreterValueDefinition);
					}
				}
			}
			else if (simulationInterpreterValueDefinition.AgentGroupPathDefinition != null)
			{
				Diagnostics.Assert(simulationInterpreterValueDefinition.AgentGroupPathDefinition.Path != null);
				// Agents are resolved relative to this agent's parent group.
				Agent[] validatedAgents = simulationInterpreterValueDefinition.AgentGroupPathDefinition.Path.GetValidatedAgents(this.ParentGroup, simulationInterpreterValueDefinition.AgentGroupPathDefinition.AgentReference);
				if (validatedAgents != null)
				{
					for (int j = 0; j < validatedAgents.Length; j++)
					{
						Agent agent = validatedAgents[j];
						Diagnostics.Assert(agent != null);
						// Disabled agents add nothing to the sum.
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
							// Normalized agents expose their raw value as "Input", so expressions
							// always see raw units. For example, a normalized 0.25 on range 10..30
							// registers 15.
							this.workingContext.Register("Input", (agent as SimulationNormalizedAgent).UnnormalizedValue);
						}
						else
						{
							this.workingContext.Register("Input", agent.Value);
						}
						value += this.ComputeSimulationValue(this.workingContext, simulationInterpreterValueDefinition);
					}
				}
			}
			else
			{
				// With no path at all, the expression is evaluated once in the caller's context.
				value = this.ComputeSimulationValue(context, simulationInterpreterValueDefinition);
			}
			return value;
		}
		
		protected float ComputeSimulationValue(InterpreterContext context, SimulationInterpreterValueDefinition simulationInterpreterValueDefinition)
		{
			Diagnostics.Assert(context != null);
			Diagnostics.Assert(simulationInterpreterValueDefinition != null);
			if (simulationInterpreterValueDefinition.InterpreterTokensValue == null)
			{
				return 0f;
			}
			object result = Cyrotor.Unity.Simulation.Advanced.Interpreter.Execute(simulationInterpreterValueDefinition.InterpreterTokensValue, context);
			// Any non-float result is logged and replaced by 0, including a null result or a boxed
			// double or int.
			if (result == null || !(result is float))
			{
				Diagnostics.LogWarning("The interpreter has return an incorrect value. InitialValue={0}.", new object[]
				{
					simulationInterpreterValueDefinition.SerializableInterpreterValue
				});
				return 0f;
			}
			return (float)result;
		}
		
		/// <summary>
		/// Maps a normalized value to raw units as MinimumValue - ValueMin + normalizedValue *
		/// scale. For example, raw range 10..30 with normalized range 0..1 turns 0.25 into 10 +
		/// 0.25 * 20 = 15. A raw or normalized range that is zero or negative gives MinimumValue -
		/// ValueMin, which avoids the division.
		/// </summary>
		protected float ComputeUnnormalizedValue(float normalizedValue)
		{
			float unnormalizedRange = this.MaximumValue - this.MinimumValue;
			if (unnormalizedRange <= 0f)
			{
				return this.MinimumValue - this.ValueMin;
			}
			float normalizedRange = this.ValueMax - this.ValueMin;
			if (normalizedRange <= 0f)
			{
				return this.MinimumValue - this.ValueMin;
			}
			float scale = unnormalizedRange / normalizedRange;
			return this.MinimumValue - this.ValueMin + normalizedValue * scale;
		}
	}
}
