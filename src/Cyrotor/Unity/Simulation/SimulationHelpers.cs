/*
 * Turns a modifier's text value into either a number or a property path. Also builds the runtime
 * property object that matches a property descriptor's concrete type.
 */
using System.Globalization;

namespace Cyrotor.Unity.Simulation
{
	public class SimulationHelpers
	{
		public static object Evaluate(string binding)
		{
			float result = 0f;
			if (string.IsNullOrEmpty(binding) == false)
			{
				binding = binding.Trim();
				// The path is the text between the two-character prefix and the first closing
				// parenthesis, so "$(Owner.Gold)" yields the StaticString "Owner.Gold".
				if (binding.StartsWith("$"))
				{
					int startOfTargetExpression = binding.Length < 2 ? binding.Length : 2;
					int indexOfTargetExpression = binding.IndexOf(")", startOfTargetExpression);
					if (indexOfTargetExpression == -1)
					{
						indexOfTargetExpression = binding.Length;
					}

					// Now extract the path between the ()
					binding = binding.Substring(startOfTargetExpression, indexOfTargetExpression - startOfTargetExpression);
					return new StaticString(binding);
				}
				// The invariant culture makes "0.5" mean one half on any machine. The float comes
				// back boxed.
				if (float.TryParse(binding, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
			}

			// Empty or unparsable text ends up here and is returned as a StaticString, not as 0.
			Diagnostics.LogWarning("Cannot convert the modifier value to float. Value = '{0}'. Try to use the notation $({0}) instead.", binding);
			return new StaticString(binding);
		}

		internal static SimulationProperty CreateSimulationProperty(SimulationPropertyDescriptor propertyDescriptor, SimulationObject context)
		{
			// Only the proportional descriptor receives the context; any other descriptor gets a
			// default property built without it.
			if (propertyDescriptor is SimulationPropertyDescriptor_Proportional)
			{
				return new SimulationProperty_Proportional((propertyDescriptor as SimulationPropertyDescriptor_Proportional), context);
			}

			return new SimulationProperty_DefaultProperty(propertyDescriptor);
		}
	}
}
