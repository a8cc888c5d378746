/*
 * Plays a movie file from the streaming assets folder through an AVPro Windows Media player and
 * exposes the player's output texture as this primitive's texture. LoadMovie is a coroutine that
 * disposes any previous player, finds or creates the shared manager, waits for a newly created one
 * to initialize, then starts playback and copies the master volume from the audio service. Update
 * must run every frame to advance the player, and it sends OnMoviePlaybackComplete to the game
 * object once per successful start.
 */
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using System;
using System.Collections;
using UnityEngine;
using Application = UnityEngine.Application;

[ExecuteInEditMode]
public class AgePrimitiveAVProWindowsMediaMovie : AgePrimitiveMovie
{
	/// <summary>
	/// Passed to StartVideo on every load; changing it affects only the next LoadMovie.
	/// </summary>
	public bool AVProAllowNativeFormat;

	public bool AVProUseBT709;

	private AVProWindowsMedia moviePlayer;

	private AVProWindowsMediaManager movieManager;

	/// <summary>
	/// Keeps Update from sending the completion message more than once; it is cleared only when
	/// StartVideo succeeds.
	/// </summary>
	private bool playbackCompleteSent;

	public override Texture Texture
	{
		get
		{
			if (this.moviePlayer != null)
			{
				return this.moviePlayer.OutputTexture;
			}
			return null;
		}
		set
		{
			// The texture always comes from the player, so assigning one is rejected.
			throw new InvalidOperationException();
		}
	}

	public override IEnumerator LoadMovie(string movieName, bool alpha = false, bool looping = true)
	{
		// Runs even for an empty name, so passing an empty name just stops and disposes the
		// current movie.
		this.UnloadMovie();
		if (!string.IsNullOrEmpty(movieName))
		{
			if (this.movieManager == null)
			{
				// Reuses a manager already in the scene; only a manager created here is waited on
				// below.
				this.movieManager = (AVProWindowsMediaManager)UnityEngine.Object.FindObjectOfType(typeof(AVProWindowsMediaManager));
				if (this.movieManager == null)
				{
					GameObject gameObject = new GameObject("[AVProWindowsMedia]");
					this.movieManager = gameObject.AddComponent<AVProWindowsMediaManager>();
					this.movieManager._shaderBGRA32 = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_RAW_BGRA2RGBA", typeof(Shader)) as Shader);
					this.movieManager._shaderHDYC = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_YUV_HDYC2RGBA", typeof(Shader)) as Shader);
					this.movieManager._shaderNV12 = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_YUV_NV12_709", typeof(Shader)) as Shader);
					this.movieManager._shaderUYVY = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_YUV_UYVY2RGBA", typeof(Shader)) as Shader);
					this.movieManager._shaderYUY2 = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_YUV_YUY22RGBA", typeof(Shader)) as Shader);
					this.movieManager._shaderYUY2_709 = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_YUV_YUY27092RGBA", typeof(Shader)) as Shader);
					this.movieManager._shaderYVYU = (Resources.Load("Shaders/AVProWindowsMedia/AVProWindowsMedia_YUV_YVYU2RGBA", typeof(Shader)) as Shader);
					// Yields one frame at a time, so the wait only happens when this runs as a
					// coroutine.
					while (!this.movieManager.IsInitialized)
					{
						yield return null;
					}
				}
			}
			// UnloadMovie nulls the player, so each load gets a fresh instance.
			if (this.moviePlayer == null)
			{
				this.moviePlayer = new AVProWindowsMedia();
			}
			string moviePath = System.IO.Path.Combine(Application.streamingAssetsPath, movieName);
			if (this.moviePlayer.StartVideo(moviePath, this.Looping, this.AVProAllowNativeFormat, this.AVProUseBT709))
			{
				this.playbackCompleteSent = false;
				this.moviePlayer.Play();
				IAudioService service = Services.GetService<IAudioService>();
				if (service != null)
				{
					// Mute wins over volume; otherwise the master volume is clamped, so 1.5 plays
					// at 1 and -0.2 at 0. Without an audio service the player keeps its own
					// volume.
					if (service.MasterMute)
					{
						this.moviePlayer.Volume = 0f;
					}
					else
					{
						this.moviePlayer.Volume = Mathf.Clamp01(service.MasterVolume);
					}
				}
				if (base.AgeMesh != null)
				{
					// The new output texture may need different UVs, so they are rebuilt on the
					// next render.
					base.AgeMesh.MarkDirtyUv();
				}
			}
		}
		yield break;
	}

	public override void UnloadMovie()
	{
		if (this.moviePlayer != null)
		{
			this.moviePlayer.Dispose();
			this.moviePlayer = null;
		}
	}

	protected override void Update()
	{
		if (this.moviePlayer != null)
		{
			this.moviePlayer.Update(false);
			// The flag stops a movie that stays finished from re-sending the message every frame.
			if (this.moviePlayer.IsFinishedPlaying && !this.playbackCompleteSent)
			{
				this.playbackCompleteSent = true;
				// SendMessage reaches each component on this game object that defines
				// OnMoviePlaybackComplete, passing this primitive.
				base.gameObject.SendMessage("OnMoviePlaybackComplete", this);
			}
		}
	}
}
