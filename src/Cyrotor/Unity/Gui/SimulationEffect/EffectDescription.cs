/*
 * Turns one game effect into display text, choosing between three renderings in a fixed order: a
 * literal override (plus an optional target), a format template with placeholders, or a sentence
 * assembled from operator, value, symbol and optional qualifier clauses. All instances share one
 * static builder and a small static cache of localized connector words, which are filled lazily
 * from AgeLocalizer the first time each is needed. CanBeOptimizedWith tells a caller when two
 * additive effects describe the same thing and could be shown as one.
 */
namespace Cyrotor.Unity.Gui.SimulationEffect
{
	using System;
	using System.Text;

	public class EffectDescription
	{
		/// <summary>
		/// Shared by every instance: ToString empties it on entry and copies the result out with
		/// ToString before returning, so one call's text is never seen by the next.
		/// </summary>
		private static System.Text.StringBuilder stringBuilder;
		public EffectDescription()
		{
			this.ValueFloat = 0f;
		}

		public EffectDescription(string toStringOverride)
		{
			this.Override = toStringOverride;
		}

		/// <summary>
		/// Cached localized connector words shared by all instances; an empty value means "not yet
		/// fetched", so a lookup that itself returns empty is repeated on every use.
		/// </summary>
		private static string localizedBy = string.Empty;
		private static string localizedFrom = string.Empty;
		private static string localizedOn = string.Empty;
		private static string localizedPer = string.Empty;
		private static string localizedCondition = string.Empty;
		private static string localizedTurnSingle = string.Empty;

		public string Condition { get; set; }

		public string By { get; set; }

		public bool ForceOperation { get; set; }

		public string Format { get; set; }

		public string From { get; set; }

		public string Operator { get; set; }

		public string Override { get; set; }

		public string Per { get; set; }

		public string Symbol { get; set; }

		public string On { get; set; }

		public string TurnDuration { get; set; }

		public string Value { get; set; }
		
		public float ValueFloat { get; set; }

		public string ValueFormat { get; set; }

		/// <summary>
		/// True only for two "+" effects with nonzero ValueFloat, no override and identical symbol,
		/// qualifiers, duration and value format; e.g. "+2 Food" and "+3 Food" on the same target
		/// qualify, while a "-1 Food" or a zero-valued one does not.
		/// </summary>
		public bool CanBeOptimizedWith(EffectDescription other)
		{
			return this.Symbol == other.Symbol && this.ValueFloat != 0f && other.ValueFloat != 0f && this.By == other.By && this.Condition == other.Condition && this.From == other.From && this.Per == other.Per && this.On == other.On && this.TurnDuration == other.TurnDuration && this.ValueFormat == other.ValueFormat && string.IsNullOrEmpty(this.Override) && string.IsNullOrEmpty(other.Override) && this.Operator == "+" && other.Operator == "+";
		}

		/// <summary>
		/// Precedence is Override first, then Format, then the assembled sentence; only the first
		/// non-empty choice is used.
		/// </summary>
		public override string ToString()
		{
			if (stringBuilder == null)
			{
				stringBuilder = new System.Text.StringBuilder();
			}
			stringBuilder.Length = 0;

			if (!string.IsNullOrEmpty(this.Override))
			{
				this.BuildOverride(stringBuilder);
			}
			else if (!string.IsNullOrEmpty(this.Format))
			{
				// Fills the template without the shared builder and returns it directly; a null
				// Value or On makes Replace drop that placeholder entirely.
				string f = this.Format.Replace("$(Input)", this.Value);
				f = f.Replace("$(On)", this.On);

				return f;
			}
			else
			{
				this.BuildToString(stringBuilder);
			}

			return stringBuilder.ToString();
		}

		protected virtual void BuildOverride(StringBuilder stringBuilder)
		{
			stringBuilder.Append(this.Override);
			if (!string.IsNullOrEmpty(this.On))
			{
				stringBuilder.Append(' ');
				if (string.IsNullOrEmpty(localizedOn))
				{
					localizedOn = AgeLocalizer.Instance.LocalizeString("%On");
				}
				stringBuilder.Append(localizedOn);
				stringBuilder.Append(' ');
				stringBuilder.Append(this.On);
			}
		}

		/// <summary>
		/// Clauses always come in the order Per, On, From, By, Condition, duration, each added only
		/// when set; e.g. Operator "+", Value "5", Symbol "Food", On "City", TurnDuration "3" gives
		/// "+5 Food &lt;On&gt; City (3&lt;turn symbol&gt;)".
		/// </summary>
		protected virtual void BuildToString(StringBuilder stringBuilder)
		{
			stringBuilder.Append(this.Operator);
			stringBuilder.Append(this.Value);
			stringBuilder.Append(' ');
			stringBuilder.Append(this.Symbol);
			if (!string.IsNullOrEmpty(this.Per))
			{
				stringBuilder.Append(' ');
				if (string.IsNullOrEmpty(localizedPer))
				{
					localizedPer = AgeLocalizer.Instance.LocalizeString("%Per");
				}
				stringBuilder.Append(localizedPer);
				stringBuilder.Append(' ');
				stringBuilder.Append(this.Per);
			}
			if (!string.IsNullOrEmpty(this.On))
			{
				stringBuilder.Append(' ');
				if (string.IsNullOrEmpty(localizedOn))
				{
					localizedOn = AgeLocalizer.Instance.LocalizeString("%On");
				}
				stringBuilder.Append(localizedOn);
				stringBuilder.Append(' ');
				stringBuilder.Append(this.On);
			}
			if (!string.IsNullOrEmpty(this.From))
			{
				stringBuilder.Append(' ');
				if (string.IsNullOrEmpty(localizedFrom))
				{
					localizedFrom = AgeLocalizer.Instance.LocalizeString("%From");
				}
				stringBuilder.Append(localizedFrom);
				stringBuilder.Append(' ');
				stringBuilder.Append(this.From);
			}
			if (!string.IsNullOrEmpty(this.By))
			{
				stringBuilder.Append(' ');
				if (string.IsNullOrEmpty(localizedBy))
				{
					localizedBy = AgeLocalizer.Instance.LocalizeString("%By");
				}
				stringBuilder.Append(localizedBy);
				stringBuilder.Append(' ');
				stringBuilder.Append(this.By);
			}
			if (!string.IsNullOrEmpty(this.Condition))
			{
				stringBuilder.Append(' ');
				if (string.IsNullOrEmpty(localizedCondition))
				{
					localizedCondition = AgeLocalizer.Instance.LocalizeString("%Condition");
				}
				stringBuilder.Append(localizedCondition);
				stringBuilder.Append(' ');
				stringBuilder.Append(this.Condition);
			}
			if (!string.IsNullOrEmpty(this.TurnDuration))
			{
				stringBuilder.Append(" (");
				stringBuilder.Append(this.TurnDuration);
				// Unlike the other connector words, the turn symbol is looked up again on every
				// call rather than taken from the cache.
				localizedTurnSingle = AgeLocalizer.Instance.LocalizeString("%TurnSymbol");
				stringBuilder.Append(localizedTurnSingle);
				stringBuilder.Append(")");
			}
		}

		
	}
}
