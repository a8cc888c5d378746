/*
 * Reveals an AgePrimitiveLabel's text character by character. StartAnimation records the text
 * length and resets both its own counters and the label's line and character markers. Each update
 * turns the clock into a count of revealed characters, moves to the next line once the current one
 * is passed, and marks the mesh colours dirty so the label redraws. When the animation finishes,
 * the label markers are set to -1.
 */
using System;
using UnityEngine;

/// <summary>
/// This modifier works specifically with the AgePrimitiveLabel, by animating a character by character presentation of the
/// label, giving a typewriter-like feel. You can specify up to five previous characters fading out in alpha, that you can
/// choose to render in a different color.
/// </summary>
public class AgeModifierTypewriter : AgeModifier
{
	private int totalChars;
	private int currentGlobalChar;
	private int currentCharInLine;
	private int currentLine;
	private AgePrimitiveLabel controlLabel;

	/// <summary>
	/// Given to the label on each start as its count of trailing faded characters.
	/// </summary>
	private const int NumFadedChars = 5;

	public override void StartAnimation()
	{
		if (!initialized)
		{
			Init();
		}

		// Runs before base.StartAnimation, and because repeats call StartAnimation, it also runs
		// on every repeat.
		if (controlLabel != null)
		{
			totalChars = controlLabel.Text.Length;
			currentGlobalChar = 0;
			currentCharInLine = 0;
			currentLine = 0;

			controlLabel.CurrentCharInLine = 0;
			controlLabel.CurrentLine = 0;
			controlLabel.NumFadedChars = NumFadedChars;
		}

		base.StartAnimation();
	}

	protected override void SpecificUpdate()
	{
		if (started && !completed)
		{
			if (controlLabel != null)
			{
				if (controlLabel.TextLines.Count > 0 && currentLine < controlLabel.TextLines.Count)
				{
					// charsToAdd is the target count minus what is already shown. Example: 40
					// characters at progress 0.25 give a target of 10; with 6 shown, 4 are added.
					var charsToAdd = Mathf.RoundToInt(EvaluateValue(0, 1) * totalChars) - currentGlobalChar;
					var oldLine = currentLine;
					var oldChar = currentCharInLine;

					currentGlobalChar += charsToAdd;
					currentCharInLine += charsToAdd;

					var numCharsInLine = controlLabel.TextLines[currentLine].Length;

					// When the count passes the line length, the next line starts at character 0
					// and the excess is not carried over; only one line is advanced per update.
					if (currentLine < controlLabel.TextLines.Count && currentCharInLine > numCharsInLine)
					{
						currentLine += 1;
						currentCharInLine = 0;
					}

					controlLabel.CurrentLine = currentLine;
					controlLabel.CurrentCharInLine = currentCharInLine;

					// Colours are marked dirty only when the position changed, so frames where no
					// new character appears need no colour rebuild.
					if (oldLine != currentLine || oldChar != currentCharInLine)
					{
						if (AgePrimitive != null)
						{
							if (AgePrimitive.AgeMesh != null)
							{
								AgePrimitive.AgeMesh.MarkDirtyColor();
							}
						}
					}
				}
				else
				{
					controlLabel.CurrentLine = -1;
					controlLabel.CurrentCharInLine = -1;
				}
			}
		}

		// Runs on the update where the clock completes, since UpdateModifier stops calling
		// SpecificUpdate after that.
		if (started && completed)
		{
			if (controlLabel != null)
			{
				controlLabel.CurrentLine = -1;
				controlLabel.CurrentCharInLine = -1;

				if (AgePrimitive != null)
				{
					if (AgePrimitive.AgeMesh != null)
					{
						AgePrimitive.AgeMesh.MarkDirtyColor();
					}
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		controlLabel = GetComponent<AgePrimitiveLabel>();
	}
}
