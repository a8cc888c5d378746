/*
 * Scores candidate elements for an AI decision and ranks them. Each element first has its
 * prerequisites checked against the shared Context. An element that fails gets failure flags and a
 * score of float.MinValue. Otherwise its parameters are summed before an optional transfer
 * function, and only parameters and converters whose names are registered outputs contribute, each
 * normalized and scaled by a modifier. Parameters come from a per-element override when one is
 * registered, else from the evaluation helper. When a DecisionMakerEvaluationData is supplied,
 * each step is mirrored into it, so its Begin and End calls must stay in the same order as the
 * scoring steps.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Cyrotor.Extensions;
using Cyrotor.Unity.AI.Decision.Diagnostics;
using UnityEngine;

#endregion

namespace Cyrotor.Unity.AI.Decision
{
	public class DecisionMaker<TElement, TContext> 
		where TContext : IDecisionMakerContext
	{
		#region Delegates

		/// <summary>
		/// Reports the minimum and maximum of a parameter's range for its name; NormalizeValue maps
		/// the raw value linearly into [0, 1] over that range.
		/// </summary>
		public delegate void GetNormalizationRangeDelegate(StaticString aiParameterName, out float minimumValue, out float maximumValue);

		#endregion

		private readonly IAIEvaluationHelper<TElement, TContext> aiEvaluationHelper;

		/// <summary>
		/// Returns the weight applied to an output's normalized value for an element; when unset,
		/// every weight is 1. A weight whose absolute value is at most float.Epsilon skips that
		/// output entirely.
		/// </summary>
		public Func<TElement, StaticString, float> ParameterContextModifierDelegate { get; set; }

		/// <summary>
		/// This delegate provides a simple way to normalize the content of an AI parameter that "contains" a value. A typical implementation
		/// will verify the name of the AI parameter context, and depending on it, will return the minimum and maximum values of its range.
		/// </summary>
		public GetNormalizationRangeDelegate ParameterContextNormalizationDelegate { get; set; }

		/// <summary>
		/// This delegate provides a simple way to convert the content of an AI parameter context from an unbounded value
		/// with unknown ranges to a bounded value between [0.0, 1.0]. Additionally to the value, 
		/// an <code>TContext</code> is passed to allow computations based on the decision-making context 
		/// and a <code>StaticString</code> corresponding to the name of the parameter's context to help identifying 
		/// the use of this conversion method.
		/// </summary>
		public Func<TContext, StaticString, float, float> ParameterUtilityConverterDelegate;

		/// <summary>
		/// Applied once to the summed score of an element that passed its prerequisites, after the
		/// pre-transfer score is recorded; failed elements keep float.MinValue untouched.
		/// </summary>
		public Func<TElement, float, float> ScoreTransferFunctionDelegate { get; set; }

		/// <summary>
		/// This method provides a simple way to monitor the start of the evaluation 
		/// of a specific element.
		/// </summary>
		public Action<TElement, TContext> BeginElementEvaluationDelegate { get; set; }

		/// <summary>
		/// Created lazily on the first registration; an entry replaces the helper's parameters for
		/// that element.
		/// </summary>
		private Dictionary<TElement, IAIParameter<TContext>[]> aiParametersOverrides;

		/// <summary>
		/// Names of parameters and converter outputs that contribute to scores; a value whose name
		/// is not listed here adds nothing.
		/// </summary>
		private readonly List<StaticString> outputAIParameters;

		public DecisionMaker(IAIEvaluationHelper<TElement, TContext> aiEvaluationHelper, TContext context)
		{
			this.aiEvaluationHelper = aiEvaluationHelper;
			this.Context = context;
			this.outputAIParameters = new List<StaticString>();
		}

		public TContext Context { get; set; }

		public IEnumerable<StaticString> OutputAIParameters
		{
			get { return this.outputAIParameters; }
		}

		public void ClearAIParametersOverrides()
		{
			if (this.aiParametersOverrides != null)
			{
				this.aiParametersOverrides.Clear();
			}
		}

		public DecisionResult EvaluateDecision(TElement element)
		{
			return this.InternalEvaluateDecision(element);
		}

		/// <summary>
		/// A null evaluationData is replaced by a new instance, which reaches the caller through
		/// the ref; passing the same instance again keeps adding elements to it.
		/// </summary>
		public DecisionResult EvaluateDecision(TElement element, ref DecisionMakerEvaluationData<TElement, TContext> evaluationData)
		{
			if (evaluationData == null)
			{
				evaluationData = new DecisionMakerEvaluationData<TElement, TContext>();
			}

			return this.InternalEvaluateDecision(element, evaluationData);
		}

		public void EvaluateDecisions(IEnumerable<TElement> elements, ref List<DecisionResult> result)
		{
			this.InternalEvaluateDecisions(elements, ref result);
		}

		/// <summary>
		/// Always starts a fresh diagnostics object, so data from earlier runs is not mixed in.
		/// </summary>
		public void EvaluateDecisions(IEnumerable<TElement> elements, ref List<DecisionResult> result, out DecisionMakerEvaluationData<TElement, TContext> evaluationData)
		{
			evaluationData = new DecisionMakerEvaluationData<TElement, TContext>();
			this.InternalEvaluateDecisions(elements, ref result, evaluationData);
		}

		/// <summary>
		/// Replaces any earlier override for the element. A null array is stored but skipped by
		/// GetAIParameters, which then falls back to the helper.
		/// </summary>
		public void RegisterAIParametersOverride(TElement element, IAIParameter<TContext>[] aiParameters)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (this.aiParametersOverrides == null)
			{
				this.aiParametersOverrides = new Dictionary<TElement, IAIParameter<TContext>[]>();
			}

			if (this.aiParametersOverrides.ContainsKey(element))
			{
				this.aiParametersOverrides[element] = aiParameters;
			}
			else
			{
				this.aiParametersOverrides.Add(element, aiParameters);
			}
		}

		/// <summary>
		/// Duplicate names are ignored, so each name is listed at most once.
		/// </summary>
		public void RegisterOutput(StaticString aiParameterOutputName)
		{
			if (StaticString.IsNullOrEmpty(aiParameterOutputName))
			{
				throw new ArgumentNullException("aiParameterOutputName");
			}

			Cyrotor.Diagnostics.Assert(this.outputAIParameters != null);
			if (this.outputAIParameters.Contains(aiParameterOutputName))
			{
				return;
			}

			this.outputAIParameters.Add(aiParameterOutputName);
		}

		public void UnregisterOutput(StaticString aiParameterOutputName)
		{
			if (StaticString.IsNullOrEmpty(aiParameterOutputName))
			{
				throw new ArgumentNullException("aiParameterOutputName");
			}

			Cyrotor.Diagnostics.Assert(this.outputAIParameters != null);
			this.outputAIParameters.Remove(aiParameterOutputName);
		}

		public void UnregisterAllOutput()
		{
			Cyrotor.Diagnostics.Assert(this.outputAIParameters != null);
			this.outputAIParameters.Clear();
		}

		/// <summary>
		/// Returns null when the helper gives no prerequisites or all of them pass, otherwise the
		/// union of the failed prerequisites' flags. Every prerequisite is checked even after a
		/// failure, so each result is recorded. Example: failures flagged {A, B} and {B}, plus one
		/// with null Flags, give {A, B, Default}.
		/// </summary>
		private StaticString[] CheckAIElementPrerequisites(TElement element, DecisionMakerEvaluationData<TElement, TContext> evaluationData = null)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			Cyrotor.Diagnostics.Assert(this.aiEvaluationHelper != null);
			IEnumerable<IAIPrerequisite<TContext>> aiPrerequisites = this.aiEvaluationHelper.GetAIPrerequisites(element);

			if (aiPrerequisites == null)
			{
				return null;
			}

			List<StaticString> failures = null;
			foreach (IAIPrerequisite<TContext> aiPrerequisite in aiPrerequisites)
			{
				Cyrotor.Diagnostics.Assert(aiPrerequisite != null);
				bool checkResults = aiPrerequisite.Check(this.Context);

				if (evaluationData != null)
				{
					evaluationData.AddPrerequisiteEvaluation(element, aiPrerequisite, checkResults);
				}

				if (!checkResults)
				{
					if (failures == null)
					{
						failures = new List<StaticString>();
					}

					if (aiPrerequisite.Flags != null)
					{
						for (int i = 0; i < aiPrerequisite.Flags.Length; i++)
						{
							failures.AddOnce(aiPrerequisite.Flags[i]);
						}
					}
					else
					{
						failures.AddOnce((StaticString)"Default");
					}
				}
			}

			return failures != null && failures.Count > 0 ? failures.ToArray() : null;
		}

		/// <summary>
		/// Adds up, for each parameter, its own output contribution and those of its converters,
		/// then applies the transfer function. Example: raw 30, range [10, 50] and modifier 2 give
		/// normalized 0.5 and a contribution of 1.0; a converter output normalized to 0.25 with
		/// modifier 1 adds 0.25, so the parameter scores 1.25.
		/// </summary>
		private float ComputeAIElementScore(TElement element, DecisionMakerEvaluationData<TElement, TContext> evaluationData = null)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			float score = 0.0f;
			foreach (IAIParameter<TContext> aiParameter in this.GetAIParameters(element))
			{
				// A null parameter is logged and contributes nothing, and the element's other
				// parameters are still scored.
				if (aiParameter == null)
				{
					Cyrotor.Diagnostics.LogError(string.Format("AIParameter of element {0} is null", element.ToString()));
					continue;
				}
				float aiParameterScore = 0.0f;

				Cyrotor.Diagnostics.Assert(this.Context != null);
				float rawValue = aiParameter.GetValue(this.Context);
				// Registered before the converters below run, since they are evaluated against
				// this same context.
				this.Context.Register("Input", rawValue);

				if (evaluationData != null)
				{
					evaluationData.BeginAIParameterEvaluation(element, aiParameter, rawValue);
				}

				Cyrotor.Diagnostics.Assert(this.outputAIParameters != null);
				// The parameter's own value counts only when its name is a registered output.
				if (this.outputAIParameters.Contains(aiParameter.Name))
				{
					float modifierValue = this.ParameterContextModifierDelegate != null ? this.ParameterContextModifierDelegate(element, aiParameter.Name) : 1.0f;
					// A near-zero modifier skips normalization; diagnostics still record the
					// output, with NaN as the normalized value and 0 as the final value.
					if (System.Math.Abs(modifierValue) > float.Epsilon)
					{
						float normalizedValue = this.NormalizeValue(aiParameter.Name, rawValue);
						float finalValue = normalizedValue * modifierValue;

						aiParameterScore += finalValue;
						if (evaluationData != null)
						{
							evaluationData.RegisterOutputScore(element, aiParameter, rawValue, modifierValue, normalizedValue, finalValue);
						}
					}
					else if (evaluationData != null)
					{
						evaluationData.RegisterOutputScore(element, aiParameter, rawValue, modifierValue, float.NaN, 0.0f);
					}
				}

				// Converters are looked up by parameter name; a null result is treated as no
				// converters.
				IEnumerable<IAIParameterConverter<TContext>> aiParameterConverters = this.aiEvaluationHelper.GetAIParameterConverters(aiParameter.Name);
				if (aiParameterConverters == null)
				{
					aiParameterConverters = new IAIParameterConverter<TContext>[0];
				}

				foreach (IAIParameterConverter<TContext> aiParameterConverter in aiParameterConverters)
				{
					Cyrotor.Diagnostics.Assert(aiParameterConverter != null);
					Cyrotor.Diagnostics.Assert(this.outputAIParameters != null);
					// Converters are filtered by their output name, whether or not the source
					// parameter is itself an output.
					if (!this.outputAIParameters.Contains(aiParameterConverter.OutputAIParameterName))
					{
						continue;
					}

					float modifierValue = this.ParameterContextModifierDelegate != null ? this.ParameterContextModifierDelegate(element, aiParameterConverter.OutputAIParameterName) : 1.0f;
					if (System.Math.Abs(modifierValue) > float.Epsilon)
					{
						float rawConvertedValue = aiParameterConverter.GetValue(this.Context);
						float normalizedConvertedValue = this.NormalizeValue(aiParameterConverter.OutputAIParameterName, rawConvertedValue);
						float finalConvertedValue = normalizedConvertedValue * modifierValue;

						aiParameterScore += finalConvertedValue;
						if (evaluationData != null)
						{
							evaluationData.RegisterAIParameterConvertion(element, aiParameter, rawValue, aiParameterConverter, modifierValue, rawConvertedValue, normalizedConvertedValue, finalConvertedValue);
						}
					}
					else if (evaluationData != null)
					{
						evaluationData.RegisterAIParameterConvertion(element, aiParameter, rawValue, aiParameterConverter, modifierValue, float.NaN, float.NaN, 0.0f);
					}
				}

				if (evaluationData != null)
				{
					evaluationData.EndAIParameterEvaluation(element, aiParameter, aiParameterScore);
				}

				score += aiParameterScore;
			}

			if (evaluationData != null)
			{
				evaluationData.RegisterElementScoreBeforeTransfer(element, score);
			}

			if (this.ScoreTransferFunctionDelegate != null)
			{
				score = this.ScoreTransferFunctionDelegate(element, score);
			}

			return score;
		}

		/// <summary>
		/// The override array is used when it is registered and non-null, and the helper is then
		/// not consulted; the override lookup uses the dictionary's equality for TElement.
		/// </summary>
		private IEnumerable<IAIParameter<TContext>> GetAIParameters(TElement element)
		{
			if (this.aiParametersOverrides != null && this.aiParametersOverrides.ContainsKey(element) && this.aiParametersOverrides[element] != null)
			{
				for (int i = 0; i < this.aiParametersOverrides[element].Length; i++)
				{
					yield return this.aiParametersOverrides[element][i];
				}

				yield break;
			}

			foreach (IAIParameter<TContext> aiParameter in this.aiEvaluationHelper.GetAIParameters(element))
			{
				yield return aiParameter;
			}
		}

		/// <summary>
		/// Runs the same steps as one iteration of InternalEvaluateDecisions, wrapped in its own
		/// BeginEvaluation and EndEvaluation on the diagnostics.
		/// </summary>
		private DecisionResult InternalEvaluateDecision(TElement element, DecisionMakerEvaluationData<TElement, TContext> evaluationData = null)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (evaluationData != null)
			{
				// This overload initializes the data only when it has no element list yet, so a
				// reused object keeps its first start time.
				evaluationData.BeginEvaluation(element, this);
			}

			if (evaluationData != null)
			{
				evaluationData.BeginElementEvaluation(element);
			}

			// Invoked before prerequisites, so it also runs for elements that will fail.
			if (this.BeginElementEvaluationDelegate != null)
			{
				this.BeginElementEvaluationDelegate(element, this.Context);
			}

			StaticString[] failures = this.CheckAIElementPrerequisites(element, evaluationData);
			// float.MinValue marks a failed element, which places it after every scored element
			// once results are sorted.
			float score = float.MinValue;
			if (failures == null)
			{
				score = this.ComputeAIElementScore(element, evaluationData);
			}

			if (evaluationData != null)
			{
				evaluationData.EndElementEvaluation(element, score);
			}

			if (evaluationData != null)
			{
				evaluationData.EndEvaluation();
			}

			return new DecisionResult(element, failures, score);
		}

		/// <summary>
		/// Results are appended to the caller's list, which is not cleared, and the whole list,
		/// including earlier entries, is then sorted.
		/// </summary>
		private void InternalEvaluateDecisions(IEnumerable<TElement> elements, ref List<DecisionResult> result, DecisionMakerEvaluationData<TElement, TContext> evaluationData = null)
		{
			if (elements == null)
			{
				throw new ArgumentNullException("elements");
			}

			if (result == null)
			{
				Cyrotor.Diagnostics.LogWarning("Not result list passed in parameter, a new one will be instantiated.");
				result = new List<DecisionResult>();
			}

			if (evaluationData != null)
			{
				// This overload counts the sequence, which enumerates it an extra time before the
				// loop below unless it is a collection.
				evaluationData.BeginEvaluation(elements, this);
			}

			foreach (TElement element in elements)
			{
				if (evaluationData != null)
				{
					evaluationData.BeginElementEvaluation(element);
				}

				if (this.BeginElementEvaluationDelegate != null)
				{
					this.BeginElementEvaluationDelegate(element, this.Context);
				}

				StaticString[] failures = this.CheckAIElementPrerequisites(element, evaluationData);
				float score = float.MinValue;
				if (failures == null)
				{
					score = this.ComputeAIElementScore(element, evaluationData);
				}

				if (evaluationData != null)
				{
					evaluationData.EndElementEvaluation(element, score);
				}

				result.Add(new DecisionResult(element, failures, score));
			}

			// Sorts by descending score: scores 0.2, 0.9 and a failed element become 0.9, 0.2,
			// float.MinValue.
			result.Sort(delegate(DecisionResult left, DecisionResult right) { return -1 * left.Score.CompareTo(right.Score); });
			if (evaluationData != null)
			{
				evaluationData.EndEvaluation();
			}
		}

		/// <summary>
		/// ParameterUtilityConverterDelegate takes precedence over the range delegate; with neither
		/// set, the raw value passes through unchanged.
		/// </summary>
		private float NormalizeValue(StaticString aiParameterName, float unnormalizedValue)
		{
			if (this.ParameterUtilityConverterDelegate != null)
			{
				return this.ParameterUtilityConverterDelegate(this.Context, aiParameterName, unnormalizedValue);
			}
			else if (this.ParameterContextNormalizationDelegate != null)
			{
				float minimumValue, maximumValue;
				this.ParameterContextNormalizationDelegate(aiParameterName, out minimumValue, out maximumValue);
				float range = maximumValue - minimumValue;
				// Also catches a maximum below the minimum; the value then contributes 0.
				if (range <= float.Epsilon)
				{
					Cyrotor.Diagnostics.LogError("The normalization range must be greater than 0.");
					return 0;
				}

				// Example: the range [10, 50] maps 30 to 0.5, and maps 70 to 1.5, which is clamped
				// to 1.
				return Mathf.Clamp01((unnormalizedValue - minimumValue) / range);
			}
			else
			{
				return unnormalizedValue;
			}
		}
	}
}
