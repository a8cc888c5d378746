/*
 * Holds the diagnostics for one AI parameter within one element's evaluation: its raw value, the
 * score it contributed, and one record for each output or converter contribution. Entries are
 * appended as DecisionMaker scores the parameter, and the lists are sorted by final value, highest
 * first, when the evaluation ends.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Cyrotor.Unity.AI.Decision.Diagnostics
{
	public class AIParameterResult<TContext>
	{
		#region Nested Members

		/// <summary>
		/// One converter's contribution; RawValue repeats the source parameter's raw value. NaN in
		/// the converted and normalized values means the modifier was near zero and the converter
		/// was not evaluated.
		/// </summary>
		public struct ConversionResult<T>
		{
			public IAIParameterConverter<T> AIParameterConverter;
			public float FinalConvertedValue;
			public float ModifierValue;
			public float NormalizedConvertedValue;
			public float RawConvertedValue;
			public float RawValue;

			#region Constructors and Finalizer

			public ConversionResult(float rawValue, IAIParameterConverter<T> aiParameterConverter, float modifierValue, float rawConvertedValue, float normalizedConvertedValue, float finalConvertedValue)
			{
				this.RawValue = rawValue;
				this.AIParameterConverter = aiParameterConverter;
				this.ModifierValue = modifierValue;
				this.RawConvertedValue = rawConvertedValue;
				this.NormalizedConvertedValue = normalizedConvertedValue;
				this.FinalConvertedValue = finalConvertedValue;
			}

			#endregion
		}

		/// <summary>
		/// The parameter's own contribution as an output; a NaN NormalizedValue with a FinalValue
		/// of 0 means a near-zero modifier skipped it.
		/// </summary>
		public struct OutputResult
		{
			public float FinalValue;
			public float ModifierValue;
			public float NormalizedValue;
			public float RawValue;

			#region Constructors and Finalizer

			public OutputResult(float rawValue, float modifierValue, float normalizedValue, float finalValue)
			{
				this.RawValue = rawValue;
				this.ModifierValue = modifierValue;
				this.NormalizedValue = normalizedValue;
				this.FinalValue = finalValue;
			}

			#endregion
		}

		#endregion

		public IAIParameter<TContext> AIParameter;

		public List<ConversionResult<TContext>> ConversionResults;
		/// <summary>
		/// Sum of every FinalValue and FinalConvertedValue recorded for this parameter, set when
		/// its evaluation ends.
		/// </summary>
		public float FinalScore;
		public List<OutputResult> OutputResults;

		public float RawValue;

		#region Constructors and Finalizer

		public AIParameterResult(IAIParameter<TContext> aiParameter)
		{
			this.AIParameter = aiParameter;
			this.OutputResults = new List<OutputResult>();
			this.ConversionResults = new List<ConversionResult<TContext>>();
		}

		#endregion

		public void RegisterOutputScore(float rawValue, float modifierValue, float normalizedValue, float finalValue)
		{
			Cyrotor.Diagnostics.Assert(this.OutputResults != null);
			this.OutputResults.Add(new OutputResult(rawValue, modifierValue, normalizedValue, finalValue));
		}

		public void RegisterConvertion(float rawValue, IAIParameterConverter<TContext> aiParameterConverter,
			float modifierValue, float rawConvertedValue, float normalizedConvertedValue, float finalConvertedValue)
		{
			Cyrotor.Diagnostics.Assert(this.ConversionResults != null);
			this.ConversionResults.Add(new ConversionResult<TContext>(rawValue, aiParameterConverter, modifierValue, rawConvertedValue, normalizedConvertedValue, finalConvertedValue));
		}
	}
}
