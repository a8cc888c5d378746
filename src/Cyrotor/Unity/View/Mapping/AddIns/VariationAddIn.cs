/*
 * Picks one entry of a Variation node by weighted random choice and registers it in the
 * traversal's interpreter context under VariationName, or "Variation" when that is empty.
 */
using System;
using System.Xml.Serialization;
using Cyrotor.Unity.View.Mapping.Xml;
using Cyrotor.Unity.View.Mapping.Xml.Advanced;
using UnityEngine;

namespace Cyrotor.Unity.View.Mapping.AddIns
{
	public class VariationAddIn : SimulationObjectTraversal.AddIn
	{
		[XmlAttribute]
		public string VariationName { get; set; }

		/// <summary>
		/// Spells an index as letters: 0 is "A", 25 is "Z", 26 gives "B" before "A", so "BA", and
		/// 27 gives "BB".
		/// </summary>
		public static string ToVariation(int value)
		{
			string variation = string.Empty + (char)(value % 26 + 65);
			if (value >= 26)
			{
				variation = variation.Insert(0, VariationAddIn.ToVariation(value / 26));
			}
			return variation;
		}

		public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
		{
			if (node is XmlVariationNode)
			{
				XmlVariationNode xmlVariationNode = node as XmlVariationNode;
				if (xmlVariationNode.Weights == null)
				{
					return;
				}

				if (xmlVariationNode.Weights.Length > 0)
				{
					// pick lies in [0, Weight), and the loop subtracts weights until pick falls
					// under one: with Weights {3,1}, pick 3 skips index 0 and lands on index 1.
					// The value comes from Values, else from ToVariation.
					int pick = UnityEngine.Random.Range(0, xmlVariationNode.Weight);
					for (int i = 0; i < xmlVariationNode.Weights.Length; i++)
					{
						if (pick < xmlVariationNode.Weights[i])
						{
							string variation = null;
							if (xmlVariationNode.Values != null && i < xmlVariationNode.Values.Length)
							{
								variation = xmlVariationNode.Values[i];
							}
							if (variation == null)
							{
								variation = VariationAddIn.ToVariation(i);
							}
							if (string.IsNullOrEmpty(VariationName))
							{
								traversal.InterpreterContext.Register("Variation", variation);
							}
							else
							{
								traversal.InterpreterContext.Register(VariationName, variation);
							}
							return;
						}
						pick -= xmlVariationNode.Weights[i];
					}
				}

				// Reached when no index is chosen, such as when all weights are zero.
				if (string.IsNullOrEmpty(VariationName))
				{
					traversal.InterpreterContext.Register("Variation", string.Empty);
				}
				else
				{
					traversal.InterpreterContext.Register(VariationName, string.Empty);
				}
			}
		}
	}
}
