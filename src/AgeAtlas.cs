/*
 * Collects UI textures and font glyph textures, then packs them into one square texture that
 * becomes the main texture of a shared material. Awake must run first to create the collections.
 * After that, Init clears them and loads any textures under ForceAtlasedPath, AddTexture and
 * AddFont register more, and Build packs everything, records each texture's UV rectangle and lets
 * the fonts finalize. Textures are also found by uppercased name through TextureLookup, which
 * DeleteTexture and ResetFonts rely on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AgeAtlas : MonoBehaviour
{
	public Texture2D MegaTexture;
	public int Size = 1024;
	public int Spacing = 1;
	public Material AtlasMaterial;
	public string ForceAtlasedPath;
	/// <summary>
	/// Filled only by Build; maps each packed texture to its rectangle in the normalized 0 to 1 UV
	/// space of MegaTexture.
	/// </summary>
	public Dictionary<Texture2D, Rect> TextureMap;
	public Dictionary<Texture2D, string> TextureOwner;
	public Dictionary<string, Texture2D> TextureLookup;

	private List<Texture2D> textureList;

	private List<AgeFont> fontList;

	public void AddTexture(Texture2D texture, string owner)
	{
		// A texture with mipmaps is only logged; it is still added.
		if (texture.mipmapCount > 1)
		{
			Cyrotor.Diagnostics.LogError("Error while adding texture du AGE atlas: {0} texture has {1} mipmaps!", texture.name, texture.mipmapCount);
		}
		if (!this.textureList.Contains(texture))
		{
			this.textureList.Add(texture);
			// On a name clash the texture still joins the list and the owner map, but name lookups
			// keep returning the first texture.
			if (!this.TextureLookup.ContainsKey(texture.name.ToUpper()))
			{
				this.CheckReadWriteFlag(texture, owner);
				this.TextureLookup.Add(texture.name.ToUpper(), texture);
			}
			else
			{
				Cyrotor.Diagnostics.LogWarning("Warning : Control " + owner + " uses texture " + texture.name + " which already exists in the lookup");
			}
			this.TextureOwner.Add(texture, owner);
		}
	}

	public void AddFont(AgeFont font, AgeTransform reference)
	{
		if (font != null && font.IncorporateToAtlas && !this.fontList.Contains(font))
		{
			this.fontList.Add(font);
			font.BreakdownToAtlas(this);
		}
	}

	public void Awake()
	{
		this.textureList = new List<Texture2D>();
		this.TextureMap = new Dictionary<Texture2D, Rect>();
		this.TextureLookup = new Dictionary<string, Texture2D>();
		this.TextureOwner = new Dictionary<Texture2D, string>();
		this.fontList = new List<AgeFont>();
	}

	public void Build()
	{
		Cyrotor.Diagnostics.Log("Rebuilding the texture atlas...");
		if (this.MegaTexture != null)
		{
			// Releases the previous atlas before a new one is created.
			UnityEngine.Object.DestroyImmediate(this.MegaTexture, true);
			this.MegaTexture = null;
		}
		this.MegaTexture = new Texture2D(this.Size, this.Size, TextureFormat.ARGB32, false);
		this.MegaTexture.filterMode = FilterMode.Bilinear;
		this.MegaTexture.wrapMode = TextureWrapMode.Clamp;
		Texture2D[] array = this.textureList.ToArray();
		// PackTextures returns rectangles in the same order as the input array, which is why index
		// i pairs each texture with its rectangle; padding is one pixel and the atlas may not
		// exceed Size.
		Rect[] array2 = this.MegaTexture.PackTextures(array, 1, this.Size, false);
		this.TextureMap = new Dictionary<Texture2D, Rect>();
		for (int i = 0; i < array.Length; i++)
		{
			this.TextureMap[array[i]] = array2[i];
		}
		this.AtlasMaterial.mainTexture = this.MegaTexture;
		// Runs after TextureMap and the material are set, so fonts see the new atlas.
		for (int j = 0; j < this.fontList.Count; j++)
		{
			this.fontList[j].FinalizeForAtlas(this);
		}
	}

	public void DeleteTexture(string textureName)
	{
		// The name must already be uppercased to match the lookup key; TextureMap keeps its entry
		// until the next Build replaces the map.
		if (this.TextureLookup.ContainsKey(textureName))
		{
			Texture2D texture2D = this.TextureLookup[textureName];
			this.TextureOwner.Remove(texture2D);
			this.textureList.Remove(texture2D);
			this.TextureLookup.Remove(textureName);
			UnityEngine.Object.Destroy(texture2D);
		}
	}

	public void Init()
	{
		this.textureList.Clear();
		this.TextureMap.Clear();
		this.TextureOwner.Clear();
		this.TextureLookup.Clear();
		this.fontList.Clear();
		if (!string.IsNullOrEmpty(this.ForceAtlasedPath))
		{
			object[] array = Resources.LoadAll(this.ForceAtlasedPath, typeof(Texture2D));
			for (int i = 0; i < array.Length; i++)
			{
				this.AddTexture((Texture2D)array[i], "Dynamic");
			}
		}
	}

	public void ResetFonts()
	{
		for (int i = 0; i < this.fontList.Count; i++)
		{
			AgeFont ageFont = this.fontList[i];
			for (int j = 0; j < ageFont.Characters.Length; j++)
			{
				this.DeleteTexture((ageFont.name + ageFont.Characters[j].Charcode).ToUpper());
			}
		}
		this.fontList.Clear();
	}

	private void CheckReadWriteFlag(Texture2D texture, string owner)
	{
	}
}
