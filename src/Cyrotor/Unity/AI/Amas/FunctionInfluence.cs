#region Using
using System;
#endregion

namespace Cyrotor.Unity.AI.Amas
{
	/// <summary>
	/// Linked to FunctionInfluenceDefinition
	/// </summary>
	public class FunctionInfluence : Influence
	{
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FunctionInfluence()
		{
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// Initialize the FuntionInfluence
		/// </summary>
		public override bool Initialize(Agent agentOrigin, Agent agentDestination, InfluenceDefinition influenceDescription)
		{
			// Initialize Influence base class
			if (base.Initialize(agentOrigin, agentDestination, influenceDescription))
			{
				FunctionInfluenceDefinition functionInfluenceDefinition = influenceDescription as FunctionInfluenceDefinition;

				// No function influence definitions equal to 0
				if (System.Math.Abs(functionInfluenceDefinition.Value) < float.Epsilon)
				{
					Diagnostics.LogError("Influence with value == 0 not created.");
					return false;
				}

				// Define influence
				Definition = functionInfluenceDefinition;

				// Define value
				base.SetValueInit(functionInfluenceDefinition.Value);

				return true;
			}

			return false;
		}

		#endregion Methods
	}
}
