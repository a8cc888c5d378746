/*
 * Records a whole decision run for inspection: timing, a title and turn for display, the
 * registered outputs with their normalization ranges, and one DecisionMakerElementEvaluationData
 * for each element. DecisionMaker calls BeginEvaluation, then for each element
 * BeginElementEvaluation followed by the prerequisite, parameter and score calls, and finally
 * EndEvaluation. EndEvaluation stamps the end time and sorts everything by score, highest first.
 * Each per-element call looks at the most recently begun element first and falls back to a search
 * by Equals, so it must come after that element's BeginElementEvaluation.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Cyrotor.Unity.AI.Decision.Diagnostics
{
	public class DecisionMakerEvaluationData<TElement, TContext> 
		where TContext : IDecisionMakerContext
	{
		#region Nested Members

		/// <summary>
		/// A registered output name with the range reported by the normalization delegate, or NaN
		/// for both bounds when no delegate is set.
		/// </summary>
		public struct OutputInformations
		{
			#region Public Variables

			public StaticString AIParameterName;
			public float MinimumValue;
			public float MaximumValue;

			#endregion

			#region Constructors and Finalizer

			public OutputInformations(StaticString aiParameterName)
			{
				this.AIParameterName = aiParameterName;
				this.MinimumValue = float.NaN;
				this.MaximumValue = float.NaN;
			}

			public OutputInformations(StaticString aiParameterName, float minimumValue, float maximumValue)
			{
				this.AIParameterName = aiParameterName;
				this.MinimumValue = minimumValue;
				this.MaximumValue = maximumValue;
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// Null until a BeginEvaluation overload runs; the other methods index it directly.
		/// </summary>
		public List<DecisionMakerElementEvaluationData<TElement, TContext>> ElementEvaluationData;

		public DateTime EndTime;
		/// <summary>
		/// Title and Turn feed only ToString; a Turn of -1 means no turn is shown.
		/// </summary>
		public string Title = string.Empty;
		public int Turn = -1;
		public DateTime StartTime;

		/// <summary>
		/// Starts empty and is appended to by the BeginEvaluation overloads.
		/// </summary>
		public List<OutputInformations> OutputAIParameters = new List<OutputInformations>();

		#region Public Properties

		/// <summary>
		/// Meaningful only after EndEvaluation; between BeginEvaluation and EndEvaluation, EndTime
		/// is the default DateTime and the result is negative.
		/// </summary>
		public TimeSpan EvaluationDuration
		{
			get { return this.EndTime - this.StartTime; }
		}

		#endregion

		public void AddPrerequisiteEvaluation(TElement element, IAIPrerequisite<TContext> aiPrerequisite, bool checkResult)
		{
			// Requires BeginElementEvaluation for some element first, since an empty list makes
			// the index -1. If the last entry is another element, Find returns the first entry
			// equal to this one.
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.AddPrerequisiteEvaluation(aiPrerequisite, checkResult);
		}

		public void BeginAIParameterEvaluation(TElement element, IAIParameter<TContext> aiParameter, float rawValue)
		{
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.BeginAIParameterEvaluation(aiParameter, rawValue);
		}

		/// <summary>
		/// Appends without checking for duplicates; an element evaluated twice gets two entries,
		/// and the fallback search finds the earlier one.
		/// </summary>
		public void BeginElementEvaluation(TElement element)
		{
			Cyrotor.Diagnostics.Assert(this.ElementEvaluationData != null);
			this.ElementEvaluationData.Add(
				 new DecisionMakerElementEvaluationData<TElement, TContext>(element));
		}

		/// <summary>
		/// Replaces the element list with one sized to the element count and appends one
		/// OutputInformations for each registered output. OutputAIParameters is not cleared, so
		/// calling this twice on one instance lists each output twice.
		/// </summary>
		public void BeginEvaluation(IEnumerable<TElement> elements, DecisionMaker<TElement, TContext> decisionMaker)
		{
			if (elements == null)
			{
				throw new ArgumentNullException("elements");
			}

			if (decisionMaker == null)
			{
				throw new ArgumentNullException("decisionMaker");
			}

			// Count() enumerates the sequence, and DecisionMaker enumerates it again for scoring.
			int count = elements.Count();
			this.ElementEvaluationData = new List<DecisionMakerElementEvaluationData<TElement, TContext>>(count);

			Cyrotor.Diagnostics.Assert(this.OutputAIParameters != null);
			Cyrotor.Diagnostics.Assert(decisionMaker.OutputAIParameters != null);

			foreach (StaticString outputAIParameterName in decisionMaker.OutputAIParameters)
			{
				// Ranges are recorded whenever the range delegate exists, even when
				// DecisionMaker.NormalizeValue uses ParameterUtilityConverterDelegate instead.
				if (decisionMaker.ParameterContextNormalizationDelegate == null)
				{
					this.OutputAIParameters.Add(new OutputInformations(outputAIParameterName));
				}
				else
				{
					float minimumValue, maximumValue;
					decisionMaker.ParameterContextNormalizationDelegate(outputAIParameterName, out minimumValue, out maximumValue);
					this.OutputAIParameters.Add(new OutputInformations(outputAIParameterName, minimumValue, maximumValue));
				}
			}

			this.StartTime = DateTime.Now;
		}

		/// <summary>
		/// Initializes only while no element list exists, so repeated single-element evaluations on
		/// one instance share the list, the recorded outputs and the first start time.
		/// </summary>
		public void BeginEvaluation(TElement elements, DecisionMaker<TElement, TContext> decisionMaker)
		{
			if (this.ElementEvaluationData == null)
			{
				this.ElementEvaluationData =
					 new List<DecisionMakerElementEvaluationData<TElement, TContext>>(1);

				Cyrotor.Diagnostics.Assert(this.OutputAIParameters != null);
				Cyrotor.Diagnostics.Assert(decisionMaker.OutputAIParameters != null);

				foreach (StaticString outputAIParameterName in decisionMaker.OutputAIParameters)
				{
					if (decisionMaker.ParameterContextNormalizationDelegate == null)
					{
						this.OutputAIParameters.Add(new OutputInformations(outputAIParameterName));
					}
					else
					{
						float minimumValue, maximumValue;
						decisionMaker.ParameterContextNormalizationDelegate(outputAIParameterName, out minimumValue, out maximumValue);
						this.OutputAIParameters.Add(new OutputInformations(outputAIParameterName, minimumValue, maximumValue));
					}
				}

				this.StartTime = DateTime.Now;
			}
		}

		public void EndAIParameterEvaluation(TElement element, IAIParameter<TContext> aiParameter, float parameterFinalScore)
		{
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.EndAIParameterEvaluation(aiParameter, parameterFinalScore);
		}

		/// <summary>
		/// Receives float.MinValue for elements that failed a prerequisite, which the final sort
		/// places last.
		/// </summary>
		public void EndElementEvaluation(TElement element, float finalScore)
		{
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.FinalScore = finalScore;
		}

		/// <summary>
		/// Sorting happens in each EndEvaluation, so the stored order follows score rather than
		/// evaluation order: elements scored 0.4, float.MinValue and 1.2 end up as 1.2, 0.4,
		/// float.MinValue.
		/// </summary>
		public void EndEvaluation()
		{
			this.EndTime = DateTime.Now;

			Cyrotor.Diagnostics.Assert(this.ElementEvaluationData != null);
			for (int i = 0; i < this.ElementEvaluationData.Count; i++)
			{
				// Within each element, parameters are ordered by the score they contributed, and
				// each parameter's outputs and conversions by final value, all descending.
				this.ElementEvaluationData[i].AIParameterResults.Sort(delegate(AIParameterResult<TContext> left, AIParameterResult<TContext> right)
					{
						return -1 * left.FinalScore.CompareTo(right.FinalScore);
					});
				for (int j = 0; j < this.ElementEvaluationData[i].AIParameterResults.Count; j++)
				{
					this.ElementEvaluationData[i].AIParameterResults[j].OutputResults.Sort(delegate(AIParameterResult<TContext>.OutputResult left, AIParameterResult<TContext>.OutputResult right)
					{
						return -1 * left.FinalValue.CompareTo(right.FinalValue);
					});
					this.ElementEvaluationData[i].AIParameterResults[j].ConversionResults.Sort(delegate(AIParameterResult<TContext>.ConversionResult<TContext> left, AIParameterResult<TContext>.ConversionResult<TContext> right)
					{
						return -1 * left.FinalConvertedValue.CompareTo(right.FinalConvertedValue);
					});
				}
			}

			Cyrotor.Diagnostics.Assert(this.ElementEvaluationData != null);
			this.ElementEvaluationData.Sort(delegate(DecisionMakerElementEvaluationData<TElement, TContext> left, DecisionMakerElementEvaluationData<TElement, TContext> right)
				{
					return -1 * left.FinalScore.CompareTo(right.FinalScore);
				});
		}

		/// <summary>
		/// DecisionMaker calls this for elements that passed their prerequisites, just before the
		/// transfer function is applied.
		/// </summary>
		public void RegisterElementScoreBeforeTransfer(TElement element, float scoreBeforeTransfer)
		{
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.ScoreBeforeTransfer = scoreBeforeTransfer;
		}

		public void RegisterOutputScore(TElement element, IAIParameter<TContext> aiParameter, float rawValue, float modifierValue, float normalizedValue, float finalValue)
		{
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.RegisterOutputScore(aiParameter, rawValue, modifierValue, normalizedValue, finalValue);
		}

		public void RegisterAIParameterConvertion(TElement element, IAIParameter<TContext> aiParameter, float aiParameterRawValue, IAIParameterConverter<TContext> aiParameterConverter, float modifierValue, float rawConvertedValue, float normalizedConvertedValue, float finalConvertedValue)
		{
			DecisionMakerElementEvaluationData<TElement, TContext> elementEvaluationData = this.ElementEvaluationData[this.ElementEvaluationData.Count - 1];
			if (elementEvaluationData == null || !elementEvaluationData.Element.Equals(element))
			{
				elementEvaluationData = this.ElementEvaluationData.Find(match => match.Element.Equals(element));
			}

			Cyrotor.Diagnostics.Assert(elementEvaluationData != null);
			elementEvaluationData.RegisterConvertion(aiParameter, aiParameterRawValue, aiParameterConverter, modifierValue, rawConvertedValue, normalizedConvertedValue, finalConvertedValue);
		}

		/// <summary>
		/// Turn is shown one-based: Turn 0 with the title "Goals" gives "Goals - Turn 1 - "
		/// followed by the short start time, and without a title a negative Turn shows only the
		/// start time.
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(this.Title))
			{
				return this.Turn >= 0 ? string.Format("{0} - Turn {1} - {2}", this.Title, this.Turn + 1, this.StartTime.ToShortTimeString()) : string.Format("{0} - {1}", this.Title, this.StartTime.ToShortDateString());
			}

			return this.Turn >= 0 ? string.Format("Turn {0} - {1}", this.Turn + 1, this.StartTime.ToShortTimeString()) : this.StartTime.ToShortTimeString();
		}
	}
}
