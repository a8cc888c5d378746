/*
 * An immutable record of one decision outcome: the element, its score and its failure flags.
 * ToString lists the failure flags only when the score is NaN and flags exist; otherwise it
 * reports the numeric score.
 */
namespace Cyrotor.Unity.AI
{
	using UnityEngine;

	public struct DecisionResult
	{
		public readonly object Element;

		public readonly float Score;

		public readonly StaticString[] FailureFlags;

		public DecisionResult(object element, StaticString[] failureFlags, float score)
		{
			Element = element;

			FailureFlags = failureFlags;

			Score = score;
		}

		public override string ToString()
		{
			string resultFormat;

			// Example: a NaN score with flags A and B gives "Failures: A, B", while NaN with null
			// flags gives "Score: NaN".
			if (float.IsNaN(Score) && FailureFlags != null)
			{
				resultFormat = "Failures: ";
				for (int i = 0; i < FailureFlags.Length; i++)
				{
					resultFormat += (string)FailureFlags[i];
					if (i < FailureFlags.Length - 1)
					{
						resultFormat += ", ";
					}
				}
			}
			else
			{
				resultFormat = string.Format("Score: {0}", Score);
			}

			return string.Format("AI.Decision Element: {0} - {1}", Element.ToString(), resultFormat);
		}
	}
}
