#region Using
using System;

using Cyrotor.Unity.Simulation.Advanced;
#endregion
namespace Cyrotor.Unity.AI.Amas.Simulation
{
	/// <summary>
	/// Representation of a specific simulation data influencing the amount of another
	/// </summary>
	public class SimulationInfluence : Influence
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SimulationInfluence()
		{
		}

		#endregion Constructor

		#region Constructor & Destructor
		private bool enable;
		#endregion Constructor & Destructor

		#region Methods
		/// <summary>
		/// Resturns if this influence is enable. An influence is enabled only if one of its argument is.
		/// </summary>
		/// <returns>True if the influence is valid</returns>
		public override bool IsEnable()
		{
			return enable;
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public override bool Initialize(Agent agentOrigin, Agent agentDestination, InfluenceDefinition influenceDescription)
		{
			enable = true;
			// Initialize Influence base class
			if (base.Initialize(agentOrigin, agentDestination, influenceDescription))
			{
				SimulationInfluenceDefinition simulationInfluenceDefinition = influenceDescription as SimulationInfluenceDefinition;

				// No simulation influence definitions equal to 0
				if (System.Math.Abs(simulationInfluenceDefinition.Value) < float.Epsilon)
				{
					Diagnostics.LogError("Influence with value == 0  not created.");
					return false;
				}

				// Define influence
				Definition = simulationInfluenceDefinition;

				// Define value
				base.SetValueInit(simulationInfluenceDefinition.Value);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Resets the enable state from the origin and destination prerequisites.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.enable = true;
			Diagnostics.Assert(this.Origin != null);

			// Check origin prerequisites
			SimulationAgent simulationOrigin = this.Origin as SimulationAgent;
			if (simulationOrigin != null)
			{
				SimulationInfluenceDefinition simulationDefinition = this.Definition as SimulationInfluenceDefinition;
				if (simulationDefinition.OriginPrerequisiteList != null && simulationOrigin.TryCheckPrerequisit(simulationDefinition.OriginPrerequisiteList) == false)
				{
					this.enable = false;
					return;
				}
			}

			// Check destination prerequisites
			Diagnostics.Assert(this.Destination != null);
			SimulationAgent simulationDestination = this.Destination as SimulationAgent;
			if (simulationDestination != null)
			{
				SimulationInfluenceDefinition simulationDefinition = this.Definition as SimulationInfluenceDefinition;
				if (simulationDefinition.DesitinationPrerequisiteList != null && simulationDestination.TryCheckPrerequisit(simulationDefinition.DesitinationPrerequisiteList) == false)
				{
					this.enable = false;
					return;
				}
			}
		}

		/// <summary>
		/// Gets the value of this influence.
		/// </summary>
		/// <returns>
		/// The value.
		/// </returns>
		public override float GetValueInit()
		{
			if (this.enable)
			{
				return base.GetValueInit();
			}

			return 0.0f;
		}
		#endregion Methods
	}
}
