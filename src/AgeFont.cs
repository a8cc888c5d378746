/*
 * A bitmap font of the Age GUI: one glyph for each character code, with its size, its offset from
 * the pen, its advance and its rectangle in the font's texture (in UV space), and the line
 * metrics. A text's width is the sum of the advances of its characters; characters the font lacks
 * take no room. A font that IncorporateToAtlas gives the atlas one texture for each glyph, named
 * after the font and the character code; once the atlas is built, the glyphs take their
 * rectangles in it and the font draws with the atlas material.
 */
using System;
using System.Text;
using UnityEngine;

public class AgeFont : ScriptableObject
{
	public float LineHeight;
	public float Ascender;
	public float Descender;
	public Texture2D Texture;
	public Material Material;
	public AgeFont HighdefAlternate;
	public bool IncorporateToAtlas;
	public Character[] Characters = new Character[0];

	private Material atlasMaterial;

	public static char RaiseChar(char character)
	{
		return char.ToUpperInvariant(character);
	}

	/// <summary>
	/// With formatSymbols, the colour and character codes are read first (see AgeUtils).
	/// </summary>
	public float ComputeTextWidth(string text, bool forceCaps, bool formatSymbols)
	{
		StringBuilder line = new StringBuilder(text);
		if (formatSymbols)
		{
			AgeUtils.CleanLine(text, ref line);
		}
		return ComputeTextWidth(line, forceCaps);
	}

	public float ComputeTextWidth(StringBuilder text, bool forceCaps)
	{
		float width = 0f;
		for (int index = 0; index < text.Length; index++)
		{
			Character glyph = Find(forceCaps ? RaiseChar(text[index]) : text[index]);
			width += glyph != null ? glyph.Advance : 0f;
		}
		return width;
	}

	public bool GetCharInfo(char character, char lookahead, out Vector2 size, out Vector2 offset, out Rect uv, out float advance)
	{
		Character glyph = Find(character);
		size = glyph != null ? glyph.Size : Vector2.zero;
		offset = glyph != null ? glyph.Offset : Vector2.zero;
		uv = glyph != null ? glyph.Uv : new Rect(0f, 0f, 0f, 0f);
		advance = glyph != null ? glyph.Advance : 0f;
		return glyph != null;
	}

	public Material GetRenderMaterial()
	{
		return atlasMaterial ?? Material;
	}

	public void BreakdownToAtlas(AgeAtlas atlas)
	{
		foreach (Character glyph in Characters)
		{
			int x = (int)(glyph.Uv.x * Texture.width), y = (int)(glyph.Uv.y * Texture.height);
			int width = Mathf.Max(1, (int)(glyph.Uv.width * Texture.width)), height = Mathf.Max(1, (int)(glyph.Uv.height * Texture.height));
			glyph.Texture = new Texture2D(width, height);
			glyph.Texture.name = name + glyph.Charcode;
			glyph.Texture.SetPixels(Texture.GetPixels(x, y, width, height));
			glyph.Texture.Apply();
			atlas.AddTexture(glyph.Texture, name);
		}
	}

	public void FinalizeForAtlas(AgeAtlas atlas)
	{
		foreach (Character glyph in Characters)
		{
			Rect rect;
			if (glyph.Texture != null && atlas.TextureMap.TryGetValue(glyph.Texture, out rect))
			{
				glyph.Uv = rect;
			}
		}
		atlasMaterial = atlas.AtlasMaterial;
	}

	private Character Find(char character)
	{
		return Array.Find(Characters, glyph => glyph.Charcode == character);
	}

	[Serializable]
	public class Character
	{
		public int Charcode;
		public Vector2 Size;
		public Vector2 Offset;
		public Rect Uv;
		public float Advance;

		[NonSerialized]
		public Texture2D Texture;
	}
}
