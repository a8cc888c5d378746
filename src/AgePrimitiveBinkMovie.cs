/*
 * Shows a Bink movie as an image primitive by adding a BinkMovie component to the same game object
 * and using its CPU texture as Image. LoadMovie replaces any existing component, configures it
 * from the arguments and the stored volume, and reports the texture change to the image base.
 * PlayMovie reloads from the serialized settings, StopMovie destroys the component, and Start
 * begins playback when playOnStart is set and a name is stored.
 */
using Cyrotor.Interop.Bink;
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveBinkMovie : AgePrimitiveImage
{
	[SerializeField]
	private bool alpha;

	[SerializeField]
	private string movieName = string.Empty;

	[SerializeField]
	private bool looping = true;

	[SerializeField]
	private float volume = 1f;

	[SerializeField]
	private bool playOnStart = true;

	public bool Alpha
	{
		get
		{
			return this.alpha;
		}
		set
		{
			this.alpha = value;
		}
	}

	public BinkMovie BinkMovie { get; private set; }

	public bool BinkMoviePlaybackComplete { get; set; }

	public bool Looping
	{
		get
		{
			return this.looping;
		}
		set
		{
			this.looping = value;
		}
	}

	public bool PlayOnStart
	{
		get
		{
			return this.playOnStart;
		}
		set
		{
			this.playOnStart = value;
		}
	}

	public override Texture2D Image
	{
		get
		{
			// Returns null while no movie is loaded; assignment is rejected because the texture
			// always comes from the movie.
			if (this.BinkMovie != null)
			{
				return this.BinkMovie.CPUTexture;
			}
			return null;
		}
		set
		{
			throw new InvalidOperationException();
		}
	}

	public string MovieName
	{
		get
		{
			return this.movieName;
		}
		set
		{
			if (this.movieName != value)
			{
				this.movieName = value;
				// Setting an empty name only stores it; a movie already loaded keeps playing.
				if (!string.IsNullOrEmpty(this.movieName))
				{
					this.LoadMovie(this.movieName, this.alpha, this.looping);
				}
			}
		}
	}

	public float Volume
	{
		get
		{
			return this.volume;
		}
		set
		{
			// Stored only; the player picks it up on the next LoadMovie.
			this.volume = value;
		}
	}

	public bool LoadMovie(string movieName, bool alpha = false, bool looping = true)
	{
		// Read before unloading, because Image returns null once the component is gone.
		Texture2D previousImage = this.Image;
		this.UnloadMovie();
		if (!string.IsNullOrEmpty(movieName))
		{
			this.BinkMovie = base.gameObject.AddComponent<BinkMovie>();
			this.BinkMovie.MovieName = movieName;
			this.BinkMovie.MovieType = BinkMovieType.CPUTexture;
			this.BinkMovie.Alpha = alpha;
			this.BinkMovie.Loop = looping;
			this.BinkMovie.Volume = this.volume;
			base.FlipVertical = true;
			base.CheckImageChange(previousImage, this.BinkMovie.CPUTexture);
			if (base.AgeMesh != null)
			{
				base.AgeMesh.MarkDirtyUv();
			}
			return true;
		}
		return false;
	}

	public void PlayMovie()
	{
		this.LoadMovie(this.movieName, this.alpha, this.looping);
	}

	public void StopMovie()
	{
		this.UnloadMovie();
	}

	public void UnloadMovie()
	{
		if (this.BinkMovie != null)
		{
			// DestroyImmediate removes the old component at once, before LoadMovie adds a new one
			// to the same game object.
			UnityEngine.Object.DestroyImmediate(this.BinkMovie);
			this.BinkMovie = null;
		}
		// Cleared on every unload, so the flag only describes the movie loaded since.
		this.BinkMoviePlaybackComplete = false;
	}

	protected virtual void OnBinkMoviePlaybackComplete()
	{
		this.BinkMoviePlaybackComplete = true;
	}

	protected virtual void Start()
	{
		if (this.playOnStart && !string.IsNullOrEmpty(this.movieName))
		{
			this.PlayMovie();
		}
	}
}
