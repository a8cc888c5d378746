/*
 * Influence with a fixed nonzero value taken from a ConstantInfluenceDefinition.
 */
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
	public class ConstantInfluence : Influence
	{
		public ConstantInfluence()
		{
		}

		// Methods

		public override bool Initialize(Agent agentOrigin, Agent agentDestination, InfluenceDefinition influenceDescription)
		{
			if (base.Initialize(agentOrigin, agentDestination, influenceDescription))
			{
				// Initialization fails when the base fails or when the value is below
				// float.Epsilon in magnitude. Otherwise the definition is stored and its value
				// becomes the initial value.
				ConstantInfluenceDefinition constantInfluenceDefinition = influenceDescription as ConstantInfluenceDefinition;

				// No constant influence definitions equal to 0
				if (System.Math.Abs(constantInfluenceDefinition.Value) < float.Epsilon)
				{
					Diagnostics.LogError("Influence with value == 0  not created.");
					return false;
				}

				// Define influence
				Definition = constantInfluenceDefinition;

				// Define value
				base.SetValueInit(constantInfluenceDefinition.Value);

				return true;
			}

			return false;
		}
	}
}
