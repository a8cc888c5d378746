// Part of the stand-in for the Unity engine: movie textures read from files, and the audio source and listener
// that play their sound. No codec is here: a movie file is the stand-in's own plain format, three little-endian
// int32 (width, height, frame count) followed by each frame's pixels, 4 bytes (RGBA) a pixel, rows from the
// bottom. A playing movie moves to its next frame at each camera pass and, after its last one, stops or, when it
// loops, starts again. No sound is made: an audio source keeps its clip, volume and state.
namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    public partial class WWW
    {
        /// <summary>The movie in the downloaded file; null where the file holds none.</summary>
        public MovieTexture movie
        {
            get { return MovieTexture.Read(this.bytes); }
        }
    }

    public partial class MovieTexture : Texture
    {
        private static readonly List<MovieTexture> Playing = new List<MovieTexture>();

        private MovieTexture(int width, int height, int frameCount)
        {
            this.width = width;
            this.height = height;
            this.frameCount = frameCount;
            this.frame = -1;
        }

        public int frameCount { get; private set; }

        /// <summary>The frame shown; -1 before the first.</summary>
        public int frame { get; private set; }

        public bool isReadyToPlay
        {
            get { return true; }
        }

        public bool isPlaying { get; private set; }

        public bool loop { get; set; }

        /// <summary>The stand-in's movies carry no sound track.</summary>
        public AudioClip audioClip
        {
            get { return null; }
        }

        public void Play()
        {
            this.isPlaying = this.frameCount > 0;
            if (this.isPlaying && !Playing.Contains(this))
            {
                Playing.Add(this);
            }
        }

        public void Stop()
        {
            this.isPlaying = false;
            this.frame = -1;
            Playing.Remove(this);
        }

        internal static MovieTexture Read(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 12)
            {
                return null;
            }

            int width = BitConverter.ToInt32(bytes, 0), height = BitConverter.ToInt32(bytes, 4), frames = BitConverter.ToInt32(bytes, 8);
            if (width <= 0 || height <= 0 || frames < 0 || bytes.Length < 12 + ((long)width * height * 4 * frames))
            {
                return null;
            }

            return new MovieTexture(width, height, frames);
        }

        internal static void AdvanceAll()
        {
            foreach (MovieTexture movie in Playing.ToArray())
            {
                if (movie.frame + 1 < movie.frameCount)
                {
                    movie.frame++;
                }
                else if (movie.loop)
                {
                    movie.frame = 0;
                }
                else
                {
                    movie.isPlaying = false;
                    Playing.Remove(movie);
                }
            }
        }
    }

    public partial class AudioClip : Object
    {
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        /// <summary>No sound is made.</summary>
        public void Play()
        {
        }
    }

    public partial class AudioListener : Behaviour
    {
    }
}
