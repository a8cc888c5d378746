/*
 * Shared settings and text helpers of the Age GUI. Texts may hold colour codes of eight
 * characters, "#rrggbb#" to start a colour and "#REVERT#" to end it, and character codes written
 * as a decimal number between backslashes ("\65\" is 'A'). CleanLine gives the characters that
 * are drawn, which is what the widths are measured on.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

public static class AgeUtils
{
	public const string ColorFormatRevert = "#REVERT#";

	/// <summary>
	/// Set when the GUI is scaled up by HighDefinitionFactor: AgeTransform and the modifiers scale
	/// their pixel values in Awake.
	/// </summary>
	public static bool HighDefinition;
	public static float HighDefinitionFactor = 1.5f;
	public static float ColorSwitchStandardDuration = AgeModifierColorSwitch.SwitchDuration;

	public static void CleanLine(string line, ref StringBuilder cleanLine)
	{
		cleanLine.Length = 0;
		if (line == null)
		{
			return;
		}
		for (int i = 0; i < line.Length; i++)
		{
			if (line[i] == '#' && i + 7 < line.Length && line[i + 7] == '#')
			{
				i += 7;
				continue;
			}
			if (line[i] == '\\')
			{
				int closing = line.IndexOf('\\', i + 1);
				if (closing > i + 1)
				{
					char code = ParseCharCode(line, i, closing);
					if (code > 0)
					{
						cleanLine.Append(code);
						i = closing;
						continue;
					}
				}
			}
			cleanLine.Append(line[i]);
		}
	}

	public static void ColorToHexaKey(Color color, out string key)
	{
		StringBuilder builder = new StringBuilder(8);
		ColorToHexaKey(color, ref builder, true);
		key = builder.ToString();
	}

	public static void ColorToHexaKey(Color color, ref StringBuilder key, bool append)
	{
		if (!append)
		{
			key.Length = 0;
		}
		Color32 color32 = color;
		key.AppendFormat("#{0:X2}{1:X2}{2:X2}#", color32.r, color32.g, color32.b);
	}

	public static bool HexaKeyToColor(StringBuilder key, out Color color)
	{
		color = Color.white;
		int rgb;
		if (key.Length != 8 || key[0] != '#' || key[7] != '#' || !int.TryParse(key.ToString(1, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
		{
			return false;
		}
		color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
		return true;
	}

	public static bool IsColorFormatRevert(StringBuilder key)
	{
		return key.ToString() == ColorFormatRevert;
	}

	/// <summary>
	/// Reads the decimal code between the backslashes at start and end; 0 when it is no number.
	/// </summary>
	public static char ParseCharCode(string line, int start, int end)
	{
		int code;
		if (int.TryParse(line.Substring(start + 1, end - start - 1), NumberStyles.None, CultureInfo.InvariantCulture, out code) && code < char.MaxValue)
		{
			return (char)code;
		}
		return '\0';
	}

	/// <summary>
	/// Cuts the text until it fits the label's width with three truncateChar after it.
	/// </summary>
	public static void TruncateString(string text, AgePrimitiveLabel label, out string truncated, char truncateChar = '.')
	{
		truncated = text ?? string.Empty;
		StringBuilder cleanLine = new StringBuilder();
		CleanLine(truncated, ref cleanLine);
		if (label.Font == null || label.Font.ComputeTextWidth(cleanLine.ToString(), label.ForceCaps, false) <= label.AgeTransform.Width)
		{
			return;
		}
		string suffix = new string(truncateChar, 3);
		do
		{
			truncated = truncated.Substring(0, truncated.Length - 1);
			CleanLine(truncated + suffix, ref cleanLine);
		}
		while (truncated.Length > 0 && label.Font.ComputeTextWidth(cleanLine.ToString(), label.ForceCaps, false) > label.AgeTransform.Width);
		truncated += suffix;
	}

	/// <summary>
	/// Half a texel of a texture this wide, in UV units.
	/// </summary>
	public static float ComputeTexelOffset(int textureWidth)
	{
		return 0.5f / textureWidth;
	}
}
