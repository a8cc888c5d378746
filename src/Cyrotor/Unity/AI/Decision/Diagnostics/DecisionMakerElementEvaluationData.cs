/*
 * Collects the diagnostics of one element: each prerequisite check, one AIParameterResult for each
 * scored parameter, the score before the transfer function and the final score. Parameter records
 * are opened by BeginAIParameterEvaluation and then updated by the Register and End calls. Those
 * calls look first at the most recent record and fall back to a search by parameter reference, so
 * updates land correctly when they follow the begin call in order.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Cyrotor.Unity.AI.Decision.Diagnostics
{
	public class DecisionMakerElementEvaluationData<TElement, TContext>
	{
		public List<AIParameterResult<TContext>> AIParameterResults;

		public float FinalScore;
		public TElement Element;
		public List<AIPrerequisiteResult<TContext>> PrerequisiteResults;

		/// <summary>
		/// Set only when prerequisites passed; a failed element keeps 0 here while FinalScore holds
		/// float.MinValue.
		/// </summary>
		public float ScoreBeforeTransfer;

		#region Constructors and Finalizer

		public DecisionMakerElementEvaluationData(TElement element)
		{
			Cyrotor.Diagnostics.Assert(element != null);
			this.Element = element;
			this.AIParameterResults = new List<AIParameterResult<TContext>>();
			this.PrerequisiteResults = new List<AIPrerequisiteResult<TContext>>();
		}

		#endregion

		public void AddPrerequisiteEvaluation(IAIPrerequisite<TContext> aiPrerequisite, bool checkResult)
		{
			Cyrotor.Diagnostics.Assert(this.PrerequisiteResults != null);
			this.PrerequisiteResults.Add(new AIPrerequisiteResult<TContext>(aiPrerequisite, checkResult));
		}

		public void AddPrerequisiteEvaluation(IAIParameter<TContext> aiParameter)
		{
			Cyrotor.Diagnostics.Assert(this.AIParameterResults != null);
			this.AIParameterResults.Add(new AIParameterResult<TContext>(aiParameter));
		}

		/// <summary>
		/// Appends a new record; a parameter evaluated twice gets two records, and the fallback
		/// search below then finds the first of them.
		/// </summary>
		public void BeginAIParameterEvaluation(IAIParameter<TContext> aiParameter, float rawValue)
		{
			var aiParameterResult = new AIParameterResult<TContext>(aiParameter) { RawValue = rawValue };
			this.AIParameterResults.Add(aiParameterResult);
		}

		public void EndAIParameterEvaluation(IAIParameter<TContext> aiParameter, float parameterFinalScore)
		{
			// Requires a prior BeginAIParameterEvaluation, since an empty list makes the index -1
			// and throws. Parameters are compared by reference, because == on an interface type is
			// reference equality.
			AIParameterResult<TContext> aiParameterResult = this.AIParameterResults[this.AIParameterResults.Count - 1];
			if (aiParameterResult == null || aiParameterResult.AIParameter != aiParameter)
			{
				aiParameterResult = this.AIParameterResults.Find(match => match.AIParameter == aiParameter);
			}

			Cyrotor.Diagnostics.Assert(aiParameterResult != null);
			aiParameterResult.FinalScore = parameterFinalScore;
		}

		public void RegisterOutputScore(IAIParameter<TContext> aiParameter, float rawValue, float modifierValue, float normalizedValue, float finalValue)
		{
			AIParameterResult<TContext> aiParameterResult = this.AIParameterResults[this.AIParameterResults.Count - 1];
			if (aiParameterResult == null || aiParameterResult.AIParameter != aiParameter)
			{
				aiParameterResult = this.AIParameterResults.Find(match => match.AIParameter == aiParameter);
			}

			Cyrotor.Diagnostics.Assert(aiParameterResult != null);
			aiParameterResult.RegisterOutputScore(rawValue, modifierValue, normalizedValue, finalValue);
		}

		public void RegisterConvertion(IAIParameter<TContext> aiParameter, float aiParameterRawValue, IAIParameterConverter<TContext> aiParameterConverter,
									   float modifierValue, float rawConvertedValue, float normalizedConvertedValue, float finalConvertedValue)
		{
			AIParameterResult<TContext> aiParameterResult = this.AIParameterResults[this.AIParameterResults.Count - 1];
			if (aiParameterResult == null || aiParameterResult.AIParameter != aiParameter)
			{
				aiParameterResult = this.AIParameterResults.Find(match => match.AIParameter == aiParameter);
			}

			Cyrotor.Diagnostics.Assert(aiParameterResult != null);
			aiParameterResult.RegisterConvertion(aiParameterRawValue, aiParameterConverter, modifierValue, rawConvertedValue, normalizedConvertedValue, finalConvertedValue);
		}
	}
}
