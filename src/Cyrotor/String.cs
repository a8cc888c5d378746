/*
 * Static text helpers. SplitAndKeep lazily splits a string and yields each separator as a piece of
 * its own. Replace swaps whole tokens, split on ExtendedSeparators, for dictionary values.
 * WildcardCompare matches a string against a pattern in which '*' matches any run of characters
 * and '?' matches exactly one. The only state the methods share is the two separator arrays, which
 * are public and writable, so changing them changes every caller.
 */
using System;
using System.Collections.Generic;

namespace Cyrotor
{
	public static class String
	{
		public static char[] Separators = new char[] { ';', ',' };
		/// <summary>
		/// Token delimiters for Replace. A token never contains one of these characters, so a
		/// dictionary key that holds one can never match.
		/// </summary>
		public static char[] ExtendedSeparators = new char[] { ';', ',', '/', '\\', ' ', '\t'};

		/// <summary>
		/// Splits the text using the separators, but will not remove the separators from the results
		/// </summary>
		/// <returns>The pieces of text and the separators between them.</returns>
		/// <param name="text">Text.</param>
		/// <param name="separators">Separators.</param>
		public static IEnumerable<string> SplitAndKeep(string text, char[] separators)
		{
			// start is the index just past the last separator. index holds the separator just
			// found, and after the swap it holds the old start of the piece.
			int start = 0, index = 0;

			while ((index = text.IndexOfAny(separators, start)) != -1)
			{
				index++;
				// The exchange works as a swap: start takes the new piece start and index takes
				// the old one. Example: "a,b" finds ',' at 1, index becomes 2, then start becomes
				// 2 and index 0, yielding "a" and then ",".
				index = System.Threading.Interlocked.Exchange(ref start, index);
				// Adjacent separators yield an empty piece between them, so "a,,b" gives "a", ",",
				// "", ",", "b". A leading separator yields an empty first piece.
				yield return text.Substring(index, start - index - 1);
				yield return text.Substring(start - 1, 1);
			}

			// Nothing is yielded after a trailing separator. Because this is an iterator, a null
			// text fails only when enumeration begins.
			if (start < text.Length)
			{
				yield return text.Substring(start);
			}
		}

		/// <summary>
		/// Apply a set of replacement to a text
		/// </summary>
		/// <returns><c>true</c>, if text was replaced, <c>false</c> otherwise.</returns>
		/// <param name="text">Text.</param>
		/// <param name="values">Values.</param>
		/// <param name="updatedText">Updated text.</param>
		public static bool Replace(string text, System.Collections.Generic.Dictionary<string,string> values, out string updatedText)
		{
			// Null or empty text gives an empty result and false, and values is never read in that
			// case.
			if (string.IsNullOrEmpty(text))
			{
				updatedText = string.Empty;
				return false;
			}

			updatedText = text;
			bool result = false;
			IEnumerable<string> tokens = text.Split(ExtendedSeparators);
			foreach (var token in tokens)
			{
				string value;
				if (values.TryGetValue(token, out value))
				{
					// This is a plain substring replace on the text built so far, so it also hits
					// the key inside longer words. Example: {"HP":"10"} applied to "HP;MaxHP"
					// gives "10;Max10".
					updatedText = updatedText.Replace(token, value);
					// Returns true once any token was found as a key, even when the value equals
					// the token.
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the string against a given pattern.
		/// </summary>
		/// <param name="expression">The string expression to be tested</param>
		/// <param name="wildcard">The wildcard pattern (For example "A*B")</param>
		/// <param name="ignoreCase">Ignore string case.</param>
		/// <remarks>
		/// For more information about this function,
		/// read http://www.codeproject.com/KB/string/wildcmp.aspx
		/// </remarks>
		/// <returns><c>True</c> if the express match the wildcard, <c>False</c> otherwise.</returns>
		public static bool WildcardCompare(string expression, string wildcard, bool ignoreCase)
		{
			// Ignore case if asked
			if (ignoreCase)
			{
				// ToUpper uses the current culture, so case folding follows the culture of the
				// running thread.
				wildcard = wildcard.ToUpper();
				expression = expression.ToUpper();
			}

			int wildcardPosition = 0;
			// The reset positions record where to resume after a mismatch: in the pattern just
			// after the last '*', and in the expression one character further than the last
			// attempt.
			int wildcardResetPosition = wildcard.Length;
			int expressionResetPosition = expression.Length;

			int expressionPosition = 0;

			// Check wildcard position
			while ((expressionPosition < expression.Length) && ((wildcardPosition >= wildcard.Length) || (wildcard[wildcardPosition] != '*')))
			{
				// Before the first '*', each character must match directly or through '?'. Running
				// out of pattern before the expression ends is a mismatch.
				if ((wildcardPosition >= wildcard.Length) ||
					((wildcard[wildcardPosition] != expression[expressionPosition]) && (wildcard[wildcardPosition] != '?')))
				{
					return false;
				}

				wildcardPosition++;
				expressionPosition++;
			}

			// Backtracking phase. Each '*' sets a restart point, and every mismatch retries the
			// pattern after it one expression character later.
			while (expressionPosition < expression.Length)
			{
				// Check wildcard position
				if (wildcardPosition < wildcard.Length)
				{
					if (wildcard[wildcardPosition] == '*')
					{
						wildcardPosition++;

						// A * at the end of a string is an automatic match
						if (wildcardPosition == wildcard.Length)
						{
							return true;
						}

						wildcardResetPosition = wildcardPosition;
						// The '*' first matches nothing, and each later failure lets it swallow
						// one more character.
						expressionResetPosition = expressionPosition + 1;
						continue;
					}
					else if ((wildcard[wildcardPosition] == expression[expressionPosition]) || (wildcard[wildcardPosition] == '?'))
					{
						wildcardPosition++;
						expressionPosition++;
						continue;
					}
				}

				// Example: "A*B" against "AXB". 'B' fails on 'X', so 'B' is retried at expression
				// index 2 and matches, and the result is true.
				wildcardPosition = wildcardResetPosition;
				expressionPosition = expressionResetPosition++;
			}

			// Any leftover pattern may only be '*' characters. So "AB*" matches "AB", but "AB?"
			// does not.
			while (wildcardPosition < wildcard.Length)
			{
				// The rest wildcard should be filled with *
				if (wildcard[wildcardPosition] == '*')
				{
					wildcardPosition++;
				}
				else
				{
					break;
				}
			}

			if (wildcardPosition < wildcard.Length)
			{
				return false;
			}

			// It is a match!
			return true;
		}
	}
}
