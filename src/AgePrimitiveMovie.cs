/*
 * Plays a movie from the streaming assets folder as the primitive's texture, with its soundtrack
 * on an AudioSource on the same object. The LoadMovie coroutine runs when MovieName is set to a
 * non-empty value, when PlayMovie is called, or from Start when playOnStart is set. It first
 * unloads any current movie, then waits frame by frame for the download and for readiness before
 * playing. Texture exposes the loaded MovieTexture to the inherited rendering and cannot be
 * assigned. UnloadMovie releases the texture from the nearest ancestor AgeRenderer's mesh builder
 * and destroys it, and Update reports the end of playback once through SendMessage.
 */
using System;
using System.Collections;
using System.IO;
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Application = UnityEngine.Application;
using Path = System.IO.Path;

[ExecuteInEditMode]
public class AgePrimitiveMovie : AgePrimitiveTexture
{
    [SerializeField]
    private bool alpha;

    [SerializeField]
    private bool looping = true;

    [SerializeField]
    protected string movieName = string.Empty;

    private MovieTexture movieTexture;

    private bool moviePlaybackStarted;

    [SerializeField]
    protected bool playOnStart = true;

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
                if (!string.IsNullOrEmpty(this.movieName))
                {
                    IEnumerator enumerator = this.LoadMovie(this.movieName, this.alpha, this.looping);
                    base.StartCoroutine(enumerator);
                }
            }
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

    /// <summary>
    /// The texture comes only from LoadMovie, so assigning it throws InvalidOperationException; it
    /// is null until a movie is loaded.
    /// </summary>
    public override Texture Texture
    {
        get
        {
            return this.movieTexture;
        }
        set
        {
            throw new InvalidOperationException();
        }
    }

    public virtual IEnumerator LoadMovie(string movieName, bool alpha = false, bool looping = true)
    {
        // Unloading first means an empty or failed name still leaves no movie loaded.
        this.UnloadMovie();
        if (!string.IsNullOrEmpty(movieName))
        {
            // Only subclasses force the .ogv extension, so "intro.mp4" becomes "intro.ogv";
            // AgePrimitiveMovie itself uses the name as given.
            if (base.GetType() != typeof(AgePrimitiveMovie))
            {
                movieName = Path.ChangeExtension(movieName, ".ogv");
            }
            string moviePath = Path.Combine(Application.streamingAssetsPath, movieName);
            string url = "file:///" + moviePath;
            WWW www = new WWW(url);
            // Yields one frame at a time until the request finishes.
            while (!www.isDone)
            {
                yield return null;
            }
            // On a request error, the error is logged and no texture is assigned.
            if (!string.IsNullOrEmpty(www.error))
            {
                Diagnostics.LogError("WWW has raised an error: " + www.error);
            }
            else if ((www != null) || (www.movie != null))
            {
                this.movieTexture = www.movie;
                while (!this.movieTexture.isReadyToPlay)
                {
                    yield return null;
                }
                this.movieTexture.loop = looping;
                this.movieTexture.Play();
                // Marks playback as started so Update can detect when the texture stops playing.
                this.moviePlaybackStarted = true;
                // An AudioListener and an AudioSource are added to this object when missing, so
                // the soundtrack has a source to play from.
                AudioListener audioListener = base.GetComponent<AudioListener>();
                if (audioListener == null)
                {
                    audioListener = base.gameObject.AddComponent<AudioListener>();
                }
                AudioSource audioSource = base.GetComponent<AudioSource>();
                if (audioSource == null)
                {
                    audioSource = base.gameObject.AddComponent<AudioSource>();
                }
                if (audioSource != null)
                {
                    audioSource.clip = this.movieTexture.audioClip;
                    // With an audio service present, the clip plays at the master volume unless
                    // master mute is on; when muted, the clip is assigned but not started. Without
                    // the service, the clip plays at the source's current volume.
                    IAudioService service = Services.GetService<IAudioService>();
                    if (service != null)
                    {
                        if (!service.MasterMute)
                        {
                            audioSource.volume = service.MasterVolume;
                            audioSource.Play();
                        }
                    }
                    else
                    {
                        audioSource.Play();
                    }
                }
            }
        }
    }

    public virtual void PlayMovie()
    {
        IEnumerator enumerator = this.LoadMovie(this.movieName, this.alpha, this.looping);
        base.StartCoroutine(enumerator);
    }

    public virtual void StopMovie()
    {
        this.UnloadMovie();
    }

    /// <summary>
    /// Does nothing when no movie is loaded. Otherwise it walks up the parents to the first one
    /// with an AgeRenderer and releases the texture from its mesh builder, then stops and destroys
    /// the texture. With no such ancestor, the texture is still stopped and destroyed.
    /// </summary>
    public virtual void UnloadMovie()
    {
        if (this.movieTexture != null)
        {
            Transform parent = base.gameObject.transform.parent;
            while ((parent != null) && (parent.GetComponent<AgeRenderer>() == null))
            {
                parent = parent.parent;
            }
            if ((parent != null) && (parent.GetComponent<AgeRenderer>() != null))
            {
                parent.GetComponent<AgeRenderer>().MeshBuilder.ReleaseDynamicTexture(this.movieTexture);
            }
            this.movieTexture.Stop();
            UnityEngine.Object.Destroy(this.movieTexture);
            this.movieTexture = null;
            this.moviePlaybackStarted = false;
        }
    }

    protected virtual void Start()
    {
        if (this.playOnStart && !string.IsNullOrEmpty(this.movieName))
        {
            this.PlayMovie();
        }
    }

    /// <summary>
    /// Sends OnMoviePlaybackComplete, with this component as the argument, once per playback;
    /// clearing the flag first prevents repeats on later frames.
    /// </summary>
    protected virtual void Update()
    {
        if ((this.movieTexture != null) && this.moviePlaybackStarted && !this.movieTexture.isPlaying)
        {
            this.moviePlaybackStarted = false;
            base.gameObject.SendMessage("OnMoviePlaybackComplete", this);
        }
    }
}
