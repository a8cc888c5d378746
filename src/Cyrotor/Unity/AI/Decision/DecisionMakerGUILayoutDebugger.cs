/*
 * Draws an IMGUI debugging view of a decision maker's evaluation data. OnGUI takes either one
 * evaluation directly, or a list from which the user picks one in a combo box; the chosen one is
 * then drawn without repeating the title. For an evaluation it first draws the toggles and legend.
 * It then walks the elements twice: once to find the lowest and highest valid final scores, and
 * once to draw each element as a tinted foldout. An open foldout goes through Flo_DisplayElement,
 * which lists failed prerequisites via DisplayPrerequisites and each parameter's outputs and
 * conversions via Flo_DisplayAIParameter.
 */
namespace Cyrotor.Unity.AI.Decision
{
	using System;
	using System.Collections.Generic;

	using Cyrotor;
	using Cyrotor.Unity.AI.Decision.Diagnostics;
	using Cyrotor.Unity.Simulation.Advanced;
	using UnityEngine;

	/// <summary>
	/// Holds only UI state; the evaluation data is passed in on every OnGUI call and is never
	/// stored, while toggles, foldouts and combo-box state live in fields so they persist across
	/// the repeated IMGUI frames.
	/// </summary>
	public class DecisionMakerGUILayoutDebugger<TElement, TContext> where TContext : IDecisionMakerContext
	{
		/// <summary>
		/// Optional; when null the title falls back to a plain label, made bold with rich text in
		/// fancy mode.
		/// </summary>
		public GUIStyle TitleStyle;

		/// <summary>
		/// One open or closed flag per element index. It is reallocated, with every foldout closed,
		/// only when the current evaluation has more elements than it holds, so a shorter list
		/// reuses the first entries.
		/// </summary>
		private bool[] foldoutStates;

		//
		// Fields
		//

		private bool advancedMode = false;

		/// <summary>
		/// When false, parameter, output and conversion rows whose value lies within float.Epsilon
		/// of zero are hidden.
		/// </summary>
		private bool displayNulElements = false;

		/// <summary>
		/// Combo-box expansion state, passed by ref so the combo box can keep it between frames.
		/// </summary>
		private bool isExpanded = false;

		private bool isLegendActivated = false;

		/// <summary>
		/// Set once at construction; it controls title bolding, the extra legend lines and the flag
		/// passed on every FormatLabelContent call.
		/// </summary>
		private bool isFancyLayoutMode = false;

		/// <summary>
		/// -1 means nothing has been chosen yet; the list overload of OnGUI draws nothing further
		/// until a valid index is picked.
		/// </summary>
		private int selectedDataIndex = -1;

		private Vector2 comboBoxScrollPosition = Vector2.zero;

		/// <summary>
		/// Tint for failed prerequisites; validated ones keep the current GUI colour.
		/// </summary>
		private Color prerequisiteFailedColor = new Color(1.0f, 0.4f, 0.4f);

		/// <summary>
		/// Green channel of every element header; the red and blue channels run from 0 for the best
		/// score up to this value for the worst.
		/// </summary>
		private const float ElementMaximumGreenIntensity = 0.9f;

		/// <summary>
		/// One indentation level, prefixed to nested rows and repeated as {0} in the legend.
		/// </summary>
		private const string Tabulation = "        ";

		//
		// Constructors
		//

		public DecisionMakerGUILayoutDebugger(string name, bool fancyLayout)
		{
			this.Name = name;
			this.isFancyLayoutMode = fancyLayout;
		}

		//
		// Properties
		//

		public string Name { get; private set; }

		//
		// Methods
		//

		public void OnGUI(DecisionMakerEvaluationData<TElement, TContext> decisionMakerEvaluationData, bool displayTitle = true)
		{
			// Label name with a title style if available
			if (displayTitle)
			{
				if (TitleStyle != null)
				{
					GUILayout.Label(Name, TitleStyle);
				}
				else
				{
					GUILayout.Label(this.isFancyLayoutMode ? string.Format("<b>{0}</b>", Name) : Name);
				}
			}

			// Each toggle's result is written back to its field every frame, so a change takes
			// effect at once and persists.
			GUILayout.BeginHorizontal();
			this.displayNulElements = GUILayout.Toggle(this.displayNulElements, "Display nul elements");
			this.advancedMode = GUILayout.Toggle(this.advancedMode, "Advanced mode");
			this.isLegendActivated = GUILayout.Toggle(this.isLegendActivated, "Legend");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			if (this.isLegendActivated)
			{
				GUILayout.Label(this.FormatLabelContent("<b>Legend</b>", Tabulation));

				if (this.isFancyLayoutMode)
				{
					GUILayout.Label(this.FormatLabelContent("{0}<color=orange>AI Parameter Name</color>\n" +
														"{0}<color=lightblue>AI Prerequisite Tag</color>", Tabulation));
				}

				GUILayout.Label(this.FormatLabelContent("{0}Element: <b>Score</b>\n" +
														"{0}{0}<b>+Score</b> from <color=orange>AIParameter</color>\n" +
														"{0}{0}{0}+<size=11><color=silver>Modifier</color></size> * AIParameterNormalizedScore",
					Tabulation));
			}

			// The toggles and legend are still drawn when there is no data, so the panel stays
			// usable.
			if (decisionMakerEvaluationData == null)
			{
				return;
			}

			if (this.advancedMode)
			{
				GUILayout.Label(this.FormatLabelContent("Evaluation duration: {0}ms", decisionMakerEvaluationData.EvaluationDuration.TotalMilliseconds));
			}

			if (this.advancedMode)
			{
				Cyrotor.Diagnostics.Assert(decisionMakerEvaluationData.OutputAIParameters != null);
				if (decisionMakerEvaluationData.OutputAIParameters.Count > 0)
				{
					string outputHeader = string.Empty;
					for (int i = 0; i < decisionMakerEvaluationData.OutputAIParameters.Count; i++)
					{
						var outputAIParameterInformations = decisionMakerEvaluationData.OutputAIParameters[i];
						if (i > 0)
						{
							outputHeader += ", ";
						}

						// A NaN bound on either side means no range is shown, only the parameter
						// name.
						if (float.IsNaN(outputAIParameterInformations.MinimumValue) || float.IsNaN(outputAIParameterInformations.MaximumValue))
						{
							outputHeader += string.Format("<color=orange>{0}</color>", outputAIParameterInformations.AIParameterName);
						}
						else
						{
							outputHeader += string.Format("<color=orange>{0}</color> [{1},{2}]", outputAIParameterInformations.AIParameterName, outputAIParameterInformations.MinimumValue, outputAIParameterInformations.MaximumValue);
						}
					}
					GUILayout.Label(this.FormatLabelContent("Outputs: {0}.", outputHeader));
				}
				else
				{
					// GUI.color is global IMGUI state, so it is restored right after this label to
					// keep only this line red.
					Color color = GUI.color;
					GUI.color = Color.red;
					GUILayout.Label("No outputs registered.");
					GUI.color = color;
				}
			}

			Cyrotor.Diagnostics.Assert(decisionMakerEvaluationData.ElementEvaluationData != null);

			if (foldoutStates == null || foldoutStates.Length < decisionMakerEvaluationData.ElementEvaluationData.Count)
			{
				foldoutStates = new bool[decisionMakerEvaluationData.ElementEvaluationData.Count];
			}

			// Start from the opposite extremes; IsInvalidScore rejects these very values, so they
			// are never taken for real scores.
			float maximumScore = float.MinValue;
			float minimumScore = float.MaxValue;

			for (int i = 0; i < decisionMakerEvaluationData.ElementEvaluationData.Count; i++)
			{
				var elementEvaluationData = decisionMakerEvaluationData.ElementEvaluationData[i];
				Cyrotor.Diagnostics.Assert(elementEvaluationData != null);

				// Infinite, NaN or extreme scores are left out of the range, so one such score
				// cannot flatten every other element's colour.
				if (IsInvalidScore(elementEvaluationData.FinalScore))
				{
					continue;
				}

				maximumScore = Mathf.Max(maximumScore, elementEvaluationData.FinalScore);
				minimumScore = Mathf.Min(minimumScore, elementEvaluationData.FinalScore);
			}

			// Zero when fewer than two distinct valid scores exist, including when none is valid.
			float cyrotor = maximumScore > minimumScore ? (maximumScore - minimumScore) : 0;

			for (int i = 0; i < decisionMakerEvaluationData.ElementEvaluationData.Count; i++)
			{
				var elementEvaluationData = decisionMakerEvaluationData.ElementEvaluationData[i];
				string header = this.FormatLabelContent("{0}: <b>{1}</b>", elementEvaluationData.Element.ToString(), elementEvaluationData.FinalScore);

				if (this.advancedMode)
				{
					header += this.FormatLabelContent("  (Raw Score: {0})", elementEvaluationData.ScoreBeforeTransfer);
				}

				// A ratio of 1, meaning full green, is kept when all valid scores are equal;
				// invalid scores get 0, the same as the lowest score.
				float ratio = 1.0f;

				if (IsInvalidScore(elementEvaluationData.FinalScore))
				{
					ratio = 0.0f;
				}
				else if (cyrotor > float.Epsilon)
				{
					ratio = (elementEvaluationData.FinalScore - minimumScore) / cyrotor;
				}

				// Example: scores 2, 5 and 10 give an cyrotor of 8. For 5 the ratio is 0.375, t
				// = 0.625 * 0.9 = 0.5625, and the colour is (0.5625, 0.9, 0.5625); 10 gives green
				// (0, 0.9, 0) and 2 gives grey (0.9, 0.9, 0.9).
				float t = ((1.0f - ratio) * ElementMaximumGreenIntensity);

				Color preferedColor = new Color(t, ElementMaximumGreenIntensity, t);
				Color previousColor = GUI.color;
				GUI.color = preferedColor;

				// The header is itself the toggle, so clicking it opens or closes the details for
				// this index.
				foldoutStates[i] = GUILayout.Toggle(foldoutStates[i], header);

				// Restored before the details are drawn, so nested rows are not tinted.
				GUI.color = previousColor;

				if (foldoutStates[i])
				{
					Flo_DisplayElement(Tabulation, elementEvaluationData);
				}
			}
		}

		public void OnGUI(IList<DecisionMakerEvaluationData<TElement, TContext>> decisionMakerEvaluationData, bool displayTitle = true)
		{
			// Label name with a title style if available
			if (displayTitle)
			{
				if (TitleStyle != null)
				{
					GUILayout.Label(Name, TitleStyle);
				}
				else
				{
					GUILayout.Label(this.isFancyLayoutMode ? string.Format("<b>{0}</b>", Name) : Name);
				}
			}

			if (decisionMakerEvaluationData == null)
			{
				return;
			}

			// The combo box returns the new selection, and its expansion and scroll state persist
			// through the ref fields.
			this.selectedDataIndex = Cyrotor.Unity.UI.GUILayout.ComboBox(this.selectedDataIndex, "Choice an evaluation data:", decisionMakerEvaluationData, ref this.isExpanded, ref this.comboBoxScrollPosition, 100, GUILayout.Width(400));

			// Guards both the unselected -1 and an index left over from a longer list.
			if (this.selectedDataIndex < 0 || this.selectedDataIndex >= decisionMakerEvaluationData.Count)
			{
				return;
			}

			// The title is suppressed because it was already drawn above.
			this.OnGUI(decisionMakerEvaluationData[this.selectedDataIndex], false);
		}

		/// <summary>
		/// Walks the same data as Flo_DisplayElement, but in advanced mode appends each parameter's
		/// raw value, and it hands the nested rows to DiplayAIParameterResult.
		/// </summary>
		private void DiplayElementEvaluationData(string prefix, DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData)
		{
			Cyrotor.Diagnostics.Assert(elementEvaluationData != null && elementEvaluationData.Element != null);

			// Display prerequisites
			DisplayPrerequisites(prefix, elementEvaluationData);

			for (int i = 0; i < elementEvaluationData.AIParameterResults.Count; i++)
			{
				var aiParameterResult = elementEvaluationData.AIParameterResults[i];
				if (!this.displayNulElements && Mathf.Abs(aiParameterResult.FinalScore) <= float.Epsilon)
				{
					continue;
				}

				// Only non-negative values get an explicit plus sign, since negatives already
				// carry their minus.
				string modifierFormat = aiParameterResult.FinalScore >= 0.0f ? "+" : string.Empty;
				string header = this.FormatLabelContent("{0}<b>{1}{2}</b> <size=11>from</size> <color=orange>{3}</color>", prefix, modifierFormat, aiParameterResult.FinalScore, aiParameterResult.AIParameter.Name);
				if (this.advancedMode)
				{
					header += this.FormatLabelContent("  | Raw Score: {0} <size=11>computed from AI Parameter {1}</size>", aiParameterResult.RawValue, aiParameterResult.AIParameter.ToString());
				}

				GUILayout.Label(header);
				this.DiplayAIParameterResult(prefix + Tabulation, aiParameterResult);
			}
		}

		/// <summary>
		/// Lists each output as modifier x normalized value and each conversion with its target
		/// parameter, hiding near-zero rows unless displayNulElements is set.
		/// </summary>
		private void DiplayAIParameterResult(string prefix, AIParameterResult<TContext> aiParameterResult)
		{
			Cyrotor.Diagnostics.Assert(aiParameterResult != null);

			Cyrotor.Diagnostics.Assert(aiParameterResult.OutputResults != null);
			for (int i = 0; i < aiParameterResult.OutputResults.Count; i++)
			{
				var outputResult = aiParameterResult.OutputResults[i];
				if (!this.displayNulElements && Mathf.Abs(outputResult.FinalValue) <= float.Epsilon)
				{
					continue;
				}

				string modifierFormat = outputResult.ModifierValue >= 0.0f ? "+" : string.Empty;
				string content = this.FormatLabelContent("{0}{1}<size=11><color=silver>{2}</color></size> x <b>{3}</b>", prefix, modifierFormat, outputResult.ModifierValue, outputResult.NormalizedValue);

				GUILayout.Label(content);
			}

			Cyrotor.Diagnostics.Assert(aiParameterResult.ConversionResults != null);
			for (int i = 0; i < aiParameterResult.ConversionResults.Count; i++)
			{
				var conversionResult = aiParameterResult.ConversionResults[i];
				if (!this.displayNulElements && Mathf.Abs(conversionResult.FinalConvertedValue) <= float.Epsilon)
				{
					continue;
				}

				string modifierFormat = conversionResult.ModifierValue >= 0.0f ? "+" : string.Empty;
				string content = this.FormatLabelContent("{0}{1}<size=11><color=silver>{2}</color></size> x <b>{3}</b> from <color=orange>{4}</color> conversion", prefix, modifierFormat, conversionResult.ModifierValue, conversionResult.NormalizedConvertedValue, conversionResult.AIParameterConverter.OutputAIParameterName);
				if (this.advancedMode)
				{
					content += this.FormatLabelContent("  |  {0} <color=orange>{1}</color> <size=11>converted in</size> {2} <color=orange>{3}</color> <size=11>by converter {4}</size>", conversionResult.RawValue, aiParameterResult.AIParameter.Name, conversionResult.RawConvertedValue, conversionResult.AIParameterConverter.OutputAIParameterName, conversionResult.AIParameterConverter);
				}

				GUILayout.Label(content);
			}
		}

		/// <summary>
		/// Every label passes through here, so fancy-mode handling and float formatting are applied
		/// in one place; the first argument is the inverse of fancy mode.
		/// </summary>
		private string FormatLabelContent(string content, params object[] parameters)
		{
			return Cyrotor.Unity.UI.GUILayout.Format(!this.isFancyLayoutMode, Cyrotor.Unity.UI.GUILayout.FloatFormat.Default, content, parameters);
		}

		/// <summary>
		/// True for infinities, NaN and the float extremes, which are the same values OnGUI uses to
		/// start its min and max.
		/// </summary>
		private bool IsInvalidScore(float score)
		{
			if (float.IsInfinity(score) || float.IsNaN(score) || score >= float.MaxValue || score <= float.MinValue)
			{
				return true;
			}
			return false;
		}

		private void Flo_DisplayElement(string prefix, DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData)
		{
			Cyrotor.Diagnostics.Assert(elementEvaluationData != null && elementEvaluationData.Element != null);

			// Display prerequisites
			DisplayPrerequisites(prefix, elementEvaluationData);

			for (int i = 0; i < elementEvaluationData.AIParameterResults.Count; i++)
			{
				var aiParameterResult = elementEvaluationData.AIParameterResults[i];
				// A parameter whose total lies within float.Epsilon of zero is skipped, along with
				// its nested rows, unless displayNulElements is set.
				if (!this.displayNulElements && Mathf.Abs(aiParameterResult.FinalScore) <= float.Epsilon)
				{
					continue;
				}

				string modifierFormat = aiParameterResult.FinalScore >= 0.0f ? "+" : string.Empty;
				string header = this.FormatLabelContent("{0}<b>{1}{2}</b> <size=11>from</size> <color=orange>{3}</color>", prefix, modifierFormat, aiParameterResult.FinalScore, aiParameterResult.AIParameter.Name);
				GUILayout.Label(header);
				// The parameter name is passed down so each nested row repeats which parameter it
				// came from.
				this.Flo_DisplayAIParameter(prefix + Tabulation, aiParameterResult.AIParameter.Name, aiParameterResult);
			}
		}

		private void Flo_DisplayAIParameter(string prefix, string parameterName, AIParameterResult<TContext> parammeResult)
		{
			// Output rows and the conversion rows below both honour displayNulElements.
			for (int i = 0; i < parammeResult.OutputResults.Count; i++)
			{
				if (!this.displayNulElements && Mathf.Abs(parammeResult.OutputResults[i].FinalValue) <= float.Epsilon)
				{
					continue;
				}
				string formatedSymbol = parammeResult.OutputResults[i].ModifierValue >= 0.0f ? "+" : string.Empty;
				// Each row reads final = modifier*normalized, with the raw value in parentheses.
				string content = this.FormatLabelContent("{0} {1} :{2}{3} = {4}*{5} (Raw={6})", prefix, parameterName, formatedSymbol, parammeResult.OutputResults[i].FinalValue, parammeResult.OutputResults[i].ModifierValue, parammeResult.OutputResults[i].NormalizedValue, parammeResult.OutputResults[i].RawValue);
				GUILayout.Label(content);
			}

			for (int i = 0; i < parammeResult.ConversionResults.Count; i++)
			{
				if (!this.displayNulElements)
				{
					if (Mathf.Abs(parammeResult.ConversionResults[i].FinalConvertedValue) <= float.Epsilon)
					{
						continue;
					}
				}
				string formatedSymbol = parammeResult.ConversionResults[i].ModifierValue >= 0.0f ? "+" : string.Empty;
				// Each conversion row shows source->target, the final converted value as
				// modifier*normalized, and the raw converted value.
				string content = this.FormatLabelContent("{0} {1}->{2} :{3}{4} = {5}*{6} (Converted={7})", prefix, parameterName, parammeResult.ConversionResults[i].AIParameterConverter.OutputAIParameterName, formatedSymbol, parammeResult.ConversionResults[i].FinalConvertedValue, parammeResult.ConversionResults[i].ModifierValue, parammeResult.ConversionResults[i].NormalizedConvertedValue, parammeResult.ConversionResults[i].RawConvertedValue);
				GUILayout.Label(content);
			}
		}

		private void DisplayPrerequisites(string prefix, DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData)
		{
			for (int i = 0; i < elementEvaluationData.PrerequisiteResults.Count; i++)
			{
				var prerequisiteResult = elementEvaluationData.PrerequisiteResults[i];
				// Outside advanced mode only failed prerequisites are listed.
				if (!this.advancedMode && prerequisiteResult.CheckResult)
				{
					continue;
				}

				// The colour is saved before tinting and restored after the label, so later rows
				// keep their own colour.
				Color previousColor = GUI.color;
				if (!prerequisiteResult.CheckResult)
				{
					GUI.color = prerequisiteFailedColor;
				}

				string content = prefix;
				// The prerequisite's flags are joined with commas for display.
				string prerequisiteFlags = StaticString.Join(",", prerequisiteResult.AIPrerequisite.Flags);
				if (prerequisiteResult.CheckResult)
				{
					content += this.FormatLabelContent("Prerequisite validated: <color=lightblue>{0}</color>", prerequisiteFlags);
				}
				else
				{
					content += this.FormatLabelContent("Prerequisite failed: <color=lightblue>{0}</color>", prerequisiteFlags);
				}

				if (this.advancedMode)
				{
					content += this.FormatLabelContent("  <size=11>({0})</size>", prerequisiteResult.AIPrerequisite.ToString());
				}

				GUILayout.Label(content);
				GUI.color = previousColor;
			}
		}
	}
}
