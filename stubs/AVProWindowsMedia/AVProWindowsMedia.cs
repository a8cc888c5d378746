// Stand-in for the AVPro Windows Media movie plug-in (a native Windows library and its Unity scripts). No codec
// is here: a movie file is the stand-in's own plain format, three little-endian int32 (width, height, frame
// count) followed by each frame's pixels, 4 bytes (RGBA) a pixel, rows from the bottom. Each Update of a playing
// movie copies its next frame into OutputTexture; after the last frame the movie has finished, or starts again
// where it loops. No sound is made: the volume is kept.
using System;
using System.IO;
using UnityEngine;

public class AVProWindowsMedia : IDisposable
{
	private byte[] data;
	private int frameCount;
	private int frame = -1;
	private bool loop;
	private bool playing;

	public Texture2D OutputTexture { get; private set; }

	public float Volume { get; set; }

	public bool IsFinishedPlaying { get; private set; }

	/// <summary>Opens the movie file; false where it is missing or holds no movie.</summary>
	public bool StartVideo(string filename, bool loop, bool allowNativeFormat, bool useBT709)
	{
		this.Dispose();
		byte[] bytes = File.Exists(filename) ? File.ReadAllBytes(filename) : null;
		if (bytes == null || bytes.Length < 12)
		{
			return false;
		}

		int width = BitConverter.ToInt32(bytes, 0), height = BitConverter.ToInt32(bytes, 4), frames = BitConverter.ToInt32(bytes, 8);
		if (width <= 0 || height <= 0 || frames <= 0 || bytes.Length < 12 + ((long)width * height * 4 * frames))
		{
			return false;
		}

		this.data = bytes;
		this.frameCount = frames;
		this.loop = loop;
		this.OutputTexture = new Texture2D(width, height);
		return true;
	}

	public void Play()
	{
		this.playing = this.data != null;
	}

	/// <summary>Moves a playing movie to its next frame.</summary>
	public void Update(bool force)
	{
		if (!this.playing || this.IsFinishedPlaying)
		{
			return;
		}

		if (this.frame + 1 < this.frameCount || this.loop)
		{
			this.frame = (this.frame + 1) % this.frameCount;
			int size = this.OutputTexture.width * this.OutputTexture.height;
			Color32[] pixels = new Color32[size];
			for (int index = 0, offset = 12 + (this.frame * size * 4); index < size; index++, offset += 4)
			{
				pixels[index] = new Color32(this.data[offset], this.data[offset + 1], this.data[offset + 2], this.data[offset + 3]);
			}

			this.OutputTexture.SetPixels32(pixels);
			this.OutputTexture.Apply();
		}
		else
		{
			this.IsFinishedPlaying = true;
		}
	}

	public void Dispose()
	{
		this.data = null;
		this.playing = false;
		this.IsFinishedPlaying = false;
		this.frame = -1;
		this.OutputTexture = null;
	}
}

/// <summary>The plug-in's manager: it holds the conversion shaders and is initialized once it has started.</summary>
public class AVProWindowsMediaManager : MonoBehaviour
{
	public Shader _shaderBGRA32;
	public Shader _shaderHDYC;
	public Shader _shaderNV12;
	public Shader _shaderUYVY;
	public Shader _shaderYUY2;
	public Shader _shaderYUY2_709;
	public Shader _shaderYVYU;

	public bool IsInitialized { get; private set; }

	private void Start()
	{
		this.IsInitialized = true;
	}
}
