/*
 * Turns a text string into a multi-line label mesh. Setting Text or ForceCaps, or a change of
 * transform size, runs ComputeText, which localizes ids, can truncate, splits on line breaks and
 * word-wraps to the transform width, filling textLines. In play mode Render asks the mesh builder
 * for a mesh with the font material, and RenderText appends one quad per glyph only when that mesh
 * has dirty flags. RenderText also applies inline color codes, escaped characters, alignment and a
 * per-character reveal fade. In the editor the same lines are drawn through an immediate GL call
 * instead.
 */
using System.Collections.Generic;
using System.Text;
using System;
using Cyrotor;
using UnityEngine;
using String = System.String;

[ExecuteInEditMode]
public class AgePrimitiveLabel : AgePrimitive
{
	#region Public fields
	/// <summary>
	/// Font in use; Awake and OnApplyHighDefinition may replace it with its high-definition
	/// alternate, keeping the prefab value in originalFont.
	/// </summary>
	public AgeFont Font; // HACK We use public fields to handle prefab overrides when loading the mod : basic APIs for this are somewhat lacking
	public bool WordWrap; // HACK cf. above
	public AgeTextAnchor Alignement = AgeTextAnchor.MiddleCenter;
	public bool AdjustHeightToContent; // HACK cf. above
	public bool DontFormatSymbols; // HACK cf. above
	public bool AutoTruncate; // HACK cf. above
	/// <summary>
	/// Static scratch buffer shared by every label: ComputeText, RaiseCaps and RenderText each
	/// clear or refill it, so its content only holds until the next of these calls.
	/// </summary>
	public static StringBuilder CleanLine = new StringBuilder(512);
	#endregion

	#region Private fields
	private string		translatedText = null;
	/// <summary>
	/// Number of glyph quads reserved in the mesh. It only grows, from the cleaned length of the
	/// whole text, and RenderText pads with invisible quads up to it so the quad count stays put
	/// between text changes.
	/// </summary>
	private int			capacity;
	private List<string>	textLines = new List<string>();
	private String			subString;
	private String			remainingString;
	private int				currentLine = -1;
	private AgeFont		originalFont;
	/// <summary>
	/// Holds the eight-character format code being decoded in RenderText.
	/// </summary>
	private static StringBuilder colorFormat = new StringBuilder(8);
	/// <summary>
	/// Last transform rect, compared in OnPositionRecomputed so that a resize rewraps the text.
	/// </summary>
	private Rect		oldDimensions = Rect.MinMaxRect(0, 0, 0, 0);
	#endregion

	[SerializeField]
	private string		text = string.Empty;
	
	[SerializeField, HideInInspector]
	private bool		forceCaps;

	public string Text
	{
		get { return this.text; }

		set
		{
			// An equal value skips the recompute; null is stored as an empty string.
			if (this.text != value)
			{
				if (value != null)
				{
					this.text = value;
				}
				else
				{
					this.text = string.Empty;
				}

				this.ComputeText();
			}
		}
	}

	public bool ForceCaps
	{
		set
		{
			if (this.forceCaps != value)
			{
				this.forceCaps = value;
				this.ComputeText();
			}
		}

		get { return this.forceCaps; }
	}

	/// <summary>
	/// Number of char displayed on current line (0 for no displayed chars, -1 for all chars)
	/// </summary>
	public int CurrentCharInLine { get; set; }
	/// <summary>
	/// How many characters just before CurrentCharInLine fade in; see the alpha ramp in RenderText.
	/// </summary>
	public int NumFadedChars { get; set; }

	/// <summary>
	/// Line currently printed (-1 for all lines)
	/// </summary>
	public int			CurrentLine { get { return currentLine; } set { this.currentLine = value; } }
	/// <summary>
	/// Lines produced by ComputeText after splitting and wrapping; the setter discards its value.
	/// </summary>
	public List<string> TextLines
	{
		get { return this.textLines; }
		private set {}
	}

	/// <summary>
	/// Rebuilds translatedText and textLines and marks the mesh dirty, so it has to run after any
	/// change of text, font or width before the next render; for empty text textLines ends up
	/// empty.
	/// </summary>
	public void ComputeText()
	{
		if (this.Font == null)
		{
			// Without a font nothing is computed and textLines keeps its previous content.
			Diagnostics.LogWarning("Trying to compute text for AgePrimitiveLabel <{0}> with a null font", this.name);
			return;
		}
		
		// Transforme l'identifiant en un texte correspondant a la langue
		bool localizeString = false;
		// Only ids that begin with '%' go through the localizer, and only when one exists; any
		// other text is shown as is.
		if ((!string.IsNullOrEmpty(this.Text)) && (this.Text[0] == '%') && (AgeLocalizer.Instance != null))
		{
			localizeString = true;
		}
		
		if (localizeString && (AgeLocalizer.Instance != null))
		{
			AgeLocalizer.Instance.LocalizeString(this.Text, out this.translatedText);
		}
		else
		{
			this.translatedText = this.Text;
		}
		
		if (AutoTruncate)
		{
			AgeUtils.TruncateString(translatedText, this, out translatedText);
		}
		
		if (DontFormatSymbols)
		{
			CleanLine.Length = 0;
			CleanLine.Append(translatedText);
		}
		else
		{
			AgeUtils.CleanLine(this.translatedText, ref CleanLine);	
		}
		
		// capacity is read here, before the split below, because RaiseCaps and the wrap pass reuse
		// CleanLine. A longer text needs more quads, so the mesh structure is rebuilt; otherwise
		// only vertex, color and UV data are redrawn.
		if (CleanLine.Length > capacity)
		{
			this.capacity = CleanLine.Length;
			if (this.AgeMesh != null)
			{
				this.AgeMesh.MarkDirtyStructure();
			}
		}
		else
		{
			if (this.AgeMesh != null)
			{
				this.AgeMesh.MarkDirtyVertex();
				this.AgeMesh.MarkDirtyColor();
				this.AgeMesh.MarkDirtyUv();
				this.AgeMesh.MarkDirtyUv2();
			}
		}

		// Reset to -1 so new text is shown in full until a caller sets a reveal position again.
		CurrentLine = -1;
		CurrentCharInLine = -1;

		int lineStart = 0;
		int c = 0;
		// The split treats a break followed by a different break character, as in \r\n, as one
		// break, while a repeat of the same character ends an empty line. For "a\r\nb" the \r
		// closes "a" and the \n only moves lineStart, giving "a", "b"; "a\n\nb" gives "a", "",
		// "b". c always equals i here.
		bool waitingForFirstCharOfNextLine = false;
		this.textLines.Clear();

		if (!string.IsNullOrEmpty(this.translatedText))
		{
			for (int i = 0; i < this.translatedText.Length; i++)
			{
				char currentChar = this.translatedText[i];

				if (!waitingForFirstCharOfNextLine || ((currentChar == '\n' || currentChar == '\r') && currentChar == this.translatedText[i - 1]))
				{
					if (currentChar == '\n' || currentChar == '\r')
					{
						if (!this.ForceCaps)
						{
							this.textLines.Add(this.translatedText.Substring(lineStart, c - lineStart));
						}
						else
						{
							this.textLines.Add(this.RaiseCaps(this.translatedText.Substring(lineStart, c - lineStart)));
						}

						lineStart = c + 1; ;
						waitingForFirstCharOfNextLine = true;
					}
					else
					{
						waitingForFirstCharOfNextLine = false;
					}
				}
				else
				{
					if (currentChar == '\n' || currentChar == '\r')
					{
						++lineStart;
					}

					waitingForFirstCharOfNextLine = false;
				}

				++c;
			}

			// The tail after the last break is always added, so text ending in a break yields a
			// final empty line; for example "a\n" gives "a", "".
			if (!this.ForceCaps)
			{
				this.textLines.Add(this.translatedText.Substring(lineStart, c - lineStart));
			}
			else
			{
				this.textLines.Add(this.RaiseCaps(this.translatedText.Substring(lineStart, c - lineStart)));
			}

			// Lines inserted by a split are visited later in this same loop, so a long remainder
			// is wrapped again. The 1000-line bound stops the loop on text that keeps splitting.
			if (this.WordWrap)
			{
				// Indentation automatique avec WordWrap
				for (int lineIndex = 0; lineIndex < this.textLines.Count && lineIndex < 1000; lineIndex++)
				{
				if (DontFormatSymbols)
				{
					CleanLine.Length = 0;
					CleanLine.Append(this.textLines[lineIndex]);
				}
				else
				{
					AgeUtils.CleanLine(this.textLines[lineIndex], ref CleanLine);
				}
				
					float	primitiveWidth = this.AgeTransform.Width;
					float	textSize = this.Font.ComputeTextWidth(CleanLine.ToString(), false, false);

					// Too wide: grow a prefix one character at a time until its width reaches the
					// transform width, remembering the last space seen as the preferred break.
					if (textSize > primitiveWidth)
					{
						int	charIndex = 0;
						int	breakPoint = -1;

						textSize = 0;
						while ((textSize < primitiveWidth) && (charIndex < this.textLines[lineIndex].Length))
						{
							// An eight-character code starting with '#' is skipped without being
							// measured, so a space inside it is never taken as a break point.
							if (this.textLines[lineIndex][charIndex] == '#')
							{
								charIndex += 8;
							}
							else
							{
								this.subString = this.textLines[lineIndex].Substring(0, charIndex + 1);
		
								if (this.textLines[lineIndex][charIndex] == ' ')
								{
									breakPoint = charIndex;
								}
							if (DontFormatSymbols)
							{
								CleanLine.Length = 0;
								CleanLine.Append(this.subString);
							}
							else
							{
								AgeUtils.CleanLine(this.subString, ref CleanLine);
							}
								textSize = this.Font.ComputeTextWidth(CleanLine.ToString(), false, false);		
												
								charIndex++;
							}
						}

		
						// Break at the space: the space itself is dropped and the rest becomes the
						// next line.
						if (breakPoint != -1)
						{
							this.subString = this.textLines[lineIndex].Substring(0, breakPoint);
							this.remainingString = this.textLines[lineIndex].Substring(breakPoint + 1);

							this.textLines[lineIndex] = this.subString;
			
							if (lineIndex == this.textLines.Count - 1)
							{
								this.textLines.Add(this.remainingString);
							}
							else
							{
								this.textLines.Insert(lineIndex + 1, this.remainingString);
							}
						}
						else if (this.textLines[lineIndex].Length > 0)
						{
							// No usable space, so break inside the word. The prefix grows until it
							// is wide enough or one character short of the end. For a line where
							// three characters fit, "abcdef" stops with charIndex 4 and splits at
							// 3 into "abc" and "def".
							charIndex = 0;
							textSize = 0;
							while ((textSize < primitiveWidth) && (charIndex < this.textLines[lineIndex].Length - 1))
							{
								this.subString = this.textLines[lineIndex].Substring(0, charIndex + 1);
								
								if (DontFormatSymbols)
								{
									CleanLine.Length = 0;
									CleanLine.Append(this.subString);
								}
								else
								{
									AgeUtils.CleanLine(this.subString, ref CleanLine);
								}
									
								textSize = this.Font.ComputeTextWidth(CleanLine.ToString(), false, false);

								charIndex++;
							}

							if (charIndex > 0)
							{
								// Max with 1 keeps at least one character on the line, so each
								// split makes progress even when a single glyph is wider than the
								// label.
								int	breakIndex = Mathf.Max(1, charIndex - 1);

								this.subString = this.textLines[lineIndex].Substring(0, breakIndex);
								this.remainingString = this.textLines[lineIndex].Substring(breakIndex);
								this.textLines[lineIndex] = this.subString;
								if (lineIndex == this.textLines.Count - 1)
								{
									this.textLines.Add(this.remainingString);
								}
								else
								{
									this.textLines.Insert(lineIndex + 1, this.remainingString);
								}
							}
						}
					}
				}
			}

			// Height grows to lines × LineHeight but never shrinks; 4 lines at LineHeight 18 need
			// 72.
			if (this.AdjustHeightToContent)
			{
				float	contentWidth = this.textLines.Count * this.Font.LineHeight;

				if (contentWidth > this.AgeTransform.Height)
				{
					this.AgeTransform.Height = contentWidth;
				}
			}
		}
	}

	/// <summary>
	/// Unlike the Text setter, this assigns without the equality and null checks and always
	/// recomputes.
	/// </summary>
	public void ForceText(string content)
	{
		this.text = content;
		this.ComputeText();
	}

	/// <summary>
	/// The base call always gets false. Wrapping depends on width, so text is recomputed only when
	/// the transform size changed since the last call or when forced.
	/// </summary>
	public override void OnPositionRecomputed(bool forceUpdate = false)
	{
		base.OnPositionRecomputed(false);
		
		Rect	transformPosition = this.AgeTransform.Position;
		if (forceUpdate || (transformPosition.width != oldDimensions.width) || (transformPosition.height != oldDimensions.height))
		{
			ComputeText();
		}
		
		oldDimensions = transformPosition;
	}

	/// <summary>
	/// Maps each character through AgeFont.RaiseChar inside the shared CleanLine buffer and returns
	/// a new string; whatever CleanLine held before is lost.
	/// </summary>
	public string RaiseCaps(string line)
	{
		CleanLine.Length = 0;
		CleanLine.Append(line);
		
		int	i = 0;
		
		int length = CleanLine.Length;
		for (;i< length; ++i)
		{
			CleanLine[i] = AgeFont.RaiseChar(CleanLine[i]);
		}
		
		return CleanLine.ToString();
	}

	/// <summary>
	/// Truncates with the given character, then assigns through Text, so nothing is recomputed if
	/// the result equals the current text.
	/// </summary>
	public void SetTextTruncated (string text, char truncateChar)
	{
		string truncatedText;
		AgeUtils.TruncateString (text, this, out truncatedText, truncateChar);
		this.Text = truncatedText;
	}

	#region Age logic
	public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		if (this.Font != null)
		{
			base.Render(renderInfo, alpha, z, zBias);
	
			// The mesh returned for the font material is kept in AgeMesh, which is where
			// ComputeText's dirty marks land.
			if (Application.isPlaying)
			{
				this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(this.Font.GetRenderMaterial(), this);
				if (this.AgeMesh.DirtyFlags != 0)
				{
					this.RenderText(renderInfo, alpha, -z);
				}
			}
			else
			{
				renderInfo.MeshBuilder.CheckMaterialSwitch(this.Font.Material, null);
				renderInfo.MeshBuilder.RenderTextGL(this.Font, 
					                           renderInfo, 
            	        						this.TintColor, 
					                           this.Alignement, 
					                           -1, 
					                           this.textLines.Count, 
					                           this.textLines,
					                           ' ',
					                           alpha, 
					                           z, 
					                           this.name);
			}
		}
		else
		{
			Diagnostics.LogWarning("Null font");
		}
	}
	#endregion

	#region Unity event functions
	/// <summary>
	/// The prefab font is saved so OnApplyHighDefinition can switch back. The high-definition
	/// alternate is taken only in play mode and only when the transform is not of fixed size.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// HACK Here we hot-swap font for HD variants assuming naming conventions: not a clean solution. We would need a named font directory, or a rule for variations a la Age repository
		// or something in prefab to indicate in-game font alternatives->that one does not allow for a local switch on/off at current time.
		this.originalFont = this.Font;

		if (this.Font != null)
		{
			if (AgeUtils.HighDefinition && this.Font.HighdefAlternate != null && Application.isPlaying && !this.AgeTransform.FixedSize)
			{
				this.Font = this.Font.HighdefAlternate;
			}
		}
		else
		{
			Diagnostics.LogWarning("The AgePrimitiveLabel {0} has no font", this.name);
		}
	}
	#endregion

	#region Age events
	/// <summary>
	/// Fixed-size transforms keep their font. Others take the alternate while high definition is
	/// on, and otherwise the font saved in Awake.
	/// </summary>
	private void	OnApplyHighDefinition(float scale)
	{
		if (this.Font == null)
		{
			return;
		}
		
		if (!this.AgeTransform.FixedSize)
		{
			if (AgeUtils.HighDefinition && this.Font.HighdefAlternate != null)
			{
				this.Font = this.Font.HighdefAlternate;
			}
			else
			{
				this.Font = this.originalFont;
			}
		}
	}

	private void OnApplyText(string text)
	{
		this.Text = text;
	}

	/// <summary>
	/// Registers the current font, after any high-definition swap, with the atlas being built.
	/// </summary>
	private void OnBuildAtlasFonts(AgeAtlas atlas)
	{
		if (this.Font != null)
		{
			atlas.AddFont(this.Font, this.AgeTransform);
		}
	}
	#endregion

	#region private
	/// <summary>
	/// Appends data only to the channels whose dirty flag is set; the z passed in is already
	/// negated by Render.
	/// </summary>
	private void RenderText(AgeRenderInfo renderInfo, float alpha, float z)
	{
		Color tintColor = this.TintColor;
		
		bool formatTextWait = false;
		Color formatTextColor = this.TintColor;
		
		Vector2 offset = Vector2.zero, size = Vector2.zero;
		Rect texCoords;
		float horizontalAdvance;
		
		// Shortcuts to mesh variables
		List<Vector3>	vertexList = this.AgeMesh.VertexList;
		List<Color>		colorList = this.AgeMesh.ColorList;
		List<Vector2>	uvList = this.AgeMesh.UvList ;
		List<Vector2>	uv2List = this.AgeMesh.Uv2List;
		List<int>		quadList = this.AgeMesh.QuadList; // Watch out, it is ADDED to, no clearing!
		
		int charCount = 0;

		if (!string.IsNullOrEmpty(this.translatedText))
		{
			//-- On dessine -------------------------------------------------------------------------------
			// Initialize Y pos
			float pixelTextCursorY = renderInfo.RenderPosition.y;
			
			// Vertical alignments
			float totalHeightLab = this.textLines.Count;
			
			// Vertical alignment moves the first line's top. Lower anchors put the block's bottom
			// at the rect bottom, middle anchors center lines × LineHeight, and the Ascend
			// variants center using the ascender for the first line. Upper anchors keep the rect
			// top.
			if(this.Alignement == AgeTextAnchor.LowerLeft || this.Alignement == AgeTextAnchor.LowerCenter || this.Alignement == AgeTextAnchor.LowerRight)
			{
				pixelTextCursorY += renderInfo.RenderPosition.height - (totalHeightLab * this.Font.LineHeight);
			}
			else if(this.Alignement == AgeTextAnchor.MiddleLeft || this.Alignement == AgeTextAnchor.MiddleCenter || this.Alignement == AgeTextAnchor.MiddleRight)
			{
				pixelTextCursorY += renderInfo.RenderPosition.height*0.5f - (totalHeightLab * this.Font.LineHeight)*0.5f;
			}
			else if(this.Alignement == AgeTextAnchor.AscendMiddleLeft || this.Alignement == AgeTextAnchor.AscendMiddleCenter || this.Alignement == AgeTextAnchor.AscendMiddleRight)
			{
				pixelTextCursorY += renderInfo.RenderPosition.height*0.5f - this.Font.Ascender*0.5f - (totalHeightLab-1) * this.Font.LineHeight*0.5f;	
			}
			
			pixelTextCursorY += this.Font.LineHeight - this.Font.Descender - 1.0f;
			
			// Snap to whole pixels; in play mode a value that had to be rounded is lowered by one
			// more pixel.
			if (pixelTextCursorY != Mathf.Round(pixelTextCursorY))
			{
				pixelTextCursorY = Mathf.Round(pixelTextCursorY);
				if (Application.isPlaying)
				{
					pixelTextCursorY -= 1;
				}
			}
			
			for (int lineIndex = 0; lineIndex < this.TextLines.Count; lineIndex++)
			{
				// Initialize X pos
				float pixelTextCursorX = renderInfo.RenderPosition.x;
				if (lineIndex > textLines.Count)
				{
					Diagnostics.LogWarning("Invalid line number "+lineIndex);
				}
				
				if (DontFormatSymbols)
				{
					CleanLine.Length = 0;
					CleanLine.Append(this.textLines[lineIndex]);
				}
				else
				{
					AgeUtils.CleanLine(this.textLines[lineIndex], ref CleanLine);
				}
				
				// The cleaned line's width drives horizontal alignment: right anchors end it at
				// the rect's right edge, center anchors split the spare width, and left anchors
				// keep the rect's x.
				float textSize = this.Font.ComputeTextWidth(CleanLine, false);

				// Handle horizontal alignment
				if (this.Alignement == AgeTextAnchor.LowerRight || this.Alignement == AgeTextAnchor.MiddleRight || this.Alignement == AgeTextAnchor.AscendMiddleRight || this.Alignement == AgeTextAnchor.UpperRight)
				{
					pixelTextCursorX += renderInfo.RenderPosition.width - textSize;
				}
				else if (this.Alignement == AgeTextAnchor.LowerCenter || this.Alignement == AgeTextAnchor.MiddleCenter || this.Alignement == AgeTextAnchor.AscendMiddleCenter || this.Alignement == AgeTextAnchor.UpperCenter)
				{
					pixelTextCursorX += (renderInfo.RenderPosition.width - textSize) * 0.5f;
				}
				pixelTextCursorX = Mathf.Round(pixelTextCursorX);

				for (int charIndex = 0; charIndex < this.textLines[lineIndex].Length; charIndex++)
				{
					char nextChar  = this.textLines[lineIndex][charIndex];
					if (!DontFormatSymbols)
					{
						// Each '#' with another '#' seven characters later starts an
						// eight-character code, and consecutive codes are all consumed. A revert
						// code or an unreadable one returns to TintColor, while a valid hex key
						// colors the glyphs that follow.
						while (nextChar == '#' && (charIndex < (this.textLines[lineIndex].Length - 8 + 1) && this.textLines[lineIndex][charIndex+8-1] == '#'))
					{
						colorFormat.Length = 0;
						colorFormat.Append(textLines[lineIndex],charIndex,8);
						charIndex += 8;
						// A code may end the line, in which case the bounds check below emits
						// nothing more.
						if (charIndex < textLines[lineIndex].Length)
						{
							nextChar = textLines[lineIndex][charIndex];
						}

						if (AgeUtils.IsColorFormatRevert(colorFormat))
						{
							formatTextWait = false;
						}
						else if (AgeUtils.HexaKeyToColor(colorFormat, out formatTextColor))
						{
							formatTextWait = true;
						}
						else
						{
							formatTextWait = false;
						}
					}
				} // Hum, we obviously now have more than Colors in these "format chars"...
					
					// A span between two backslashes with at least one character inside is
					// replaced by the character AgeUtils.ParseCharCode returns. charIndex jumps to
					// the closing backslash so the loop increment moves past it. A zero result
					// leaves the backslash to be drawn as is.
					if (!DontFormatSymbols && nextChar == '\\')
					{
						// Read the ascii code description
						int closingBackSlash = textLines[lineIndex].IndexOf ('\\', charIndex + 1);
						if (closingBackSlash != -1 && closingBackSlash > charIndex + 1)
						{
							char asciiChar = AgeUtils.ParseCharCode (textLines[lineIndex], charIndex, closingBackSlash);
							if (asciiChar > 0)
							{
								nextChar = asciiChar;
								charIndex += closingBackSlash - charIndex;
							}
						}
					}
					
					if (charIndex < this.textLines[lineIndex].Length)
					{
						char	lookahead = (charIndex + 1) < this.textLines[lineIndex].Length ? this.textLines[lineIndex][charIndex+1] : '\0';
						// Characters the font has no info for get no quad and no advance, so
						// charCount counts only drawn glyphs.
						if (this.Font.GetCharInfo(nextChar, lookahead, out size, out offset, out texCoords, out horizontalAdvance))
						{
							float   widthLeft = texCoords.xMin;
							float	widthRight = texCoords.xMax;
							float	heightTop = texCoords.yMax;
							float	heightBottom = texCoords.yMin;
							float	left = pixelTextCursorX + offset.x;
							float	right = pixelTextCursorX + offset.x + size.x;
							float	top = pixelTextCursorY + offset.y + size.y;
							float	bottom = pixelTextCursorY + offset.y;
							
							// Converts from the downward text cursor to the flipped Y used by the
							// vertices, measured from RenderArea.height + 1.
							bottom = renderInfo.RenderArea.height + 1 - bottom;
							top = renderInfo.RenderArea.height + 1 - top;
							
							if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
							{
								if (!formatTextWait)
								{
									tintColor = this.TintColor;
								}
								else
								{
									tintColor = formatTextColor;
								}
								
									// Handle the alpha
									if (this.CurrentLine >= 0 && this.CurrentCharInLine >= 0)
									{
										// The reveal is active only when both CurrentLine and
										// CurrentCharInLine are at least 0. Later lines, and
										// characters from CurrentCharInLine on, are transparent,
										// and the NumFadedChars before it ramp up. With
										// CurrentCharInLine 10 and NumFadedChars 4, indices 7, 8
										// and 9 get alpha 0.75, 0.5 and 0.25, while index 6 keeps
										// its alpha. charIndex counts raw characters, format codes
										// included.
										if (lineIndex > CurrentLine)
										{
											tintColor = Color.clear;
										}
										else if (lineIndex == CurrentLine)
										{
											if (charIndex >= CurrentCharInLine)
											{
												tintColor = Color.clear;
											}
											else if (charIndex > CurrentCharInLine - this.NumFadedChars && CurrentCharInLine - this.NumFadedChars >= 0)
											{
												tintColor.a = 1.0f/this.NumFadedChars * (CurrentCharInLine - charIndex);
											}
										}
									}
									// The primitive alpha multiplies whatever alpha the color got
									// above.
									tintColor.a *= alpha;	
																	
								// Colors
								colorList.Add(tintColor);
              					colorList.Add(tintColor);
				                colorList.Add(tintColor);
				                colorList.Add(tintColor);
			                }
					
							// Corners go left-top, left-bottom, right-bottom, right-top, and the
							// UV, UV2 and quad blocks below follow this same order.
							if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
							{
								// Vertices
								this.RenderVertex(renderInfo, vertexList, left, top, z);
			                	this.RenderVertex(renderInfo, vertexList, left, bottom, z);
			                	this.RenderVertex(renderInfo, vertexList, right, bottom, z);
				                this.RenderVertex(renderInfo, vertexList, right, top, z);
				            }

							if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
							{	
								// Uvs
								Vector2	textUv = Vector2.zero;
								textUv.Set(widthLeft, heightBottom);
				                uvList.Add(textUv);
				                textUv.Set(widthLeft, heightTop);
				                uvList.Add(textUv);
				                textUv.Set(widthRight, heightTop);
				                uvList.Add(textUv);
				                textUv.Set(widthRight, heightBottom);
				                uvList.Add(textUv);
							}

							if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
							{
								// Uv2
				                this.RenderUv2(renderInfo, uv2List, left, top);
				                this.RenderUv2(renderInfo, uv2List, left, bottom);
				                this.RenderUv2(renderInfo, uv2List, right, bottom);
				                this.RenderUv2(renderInfo, uv2List, right, top);
							}
							
							// Indexes the four vertices just appended for this glyph.
							if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
							{
                // Quads
				                int	startIndex = vertexList.Count - 4;
                	quadList.Add(startIndex);
                	quadList.Add(startIndex + 1);
                	quadList.Add(startIndex + 2);
                	quadList.Add(startIndex + 3);
							}
			                                                                          
							charCount++;

							pixelTextCursorX += horizontalAdvance;
						}
					}
				}

				// Add line height to pixelTextCursorY for next the line
				pixelTextCursorY += this.Font.LineHeight;
			}
		}
		
		// Pads up to capacity with transparent quads at the origin, so the mesh keeps capacity
		// quads when fewer glyphs are drawn, as after shorter text or skipped codes. With as many
		// glyphs as capacity or more, nothing is added.
		for (int i = charCount; i < this.capacity; i++)
		{
			if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyColor) != 0)
			{
				tintColor.a = 0;
				colorList.Add(tintColor);
			        colorList.Add(tintColor);
			        colorList.Add(tintColor);
			        colorList.Add(tintColor);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyVertex) != 0)
            {
	            // Vertices
	            Vector3	zero3 = Vector3.zero;
				vertexList.Add(zero3);
				vertexList.Add(zero3);
				vertexList.Add(zero3);
				vertexList.Add(zero3);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv) != 0)
            {
            	// Uvs
				Vector2	zero2 = Vector2.zero;
	            uvList.Add(zero2);
	            uvList.Add(zero2);
	            uvList.Add(zero2);
	            uvList.Add(zero2);
            }
            if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyUv2) != 0)
            {
				// Uv2
				Vector2	zero2b = Vector2.zero;
				uv2List.Add(zero2b);
				uv2List.Add(zero2b);
				uv2List.Add(zero2b);
				uv2List.Add(zero2b);
			}
			if ((this.AgeMesh.DirtyFlags & AgeMesh.DirtyStructure) != 0)
			{
	            // Quads
	            int	startIndex = vertexList.Count - 4;
				quadList.Add(startIndex);
				quadList.Add(startIndex + 1);
				quadList.Add(startIndex + 2);
				quadList.Add(startIndex + 3);
            }
		}
	}

	#endregion
}
