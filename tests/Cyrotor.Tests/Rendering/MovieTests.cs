/*
 * Checks that the Bink, AVPro and plain movie primitives play a file written by RenderScene.Movie
 * into their texture and report when it ends. RenderScene.Movie fills frame i with red 10 × (i +
 * 1), so a red of 20 means the second frame is showing. MovieEnd counts the
 * OnMoviePlaybackComplete messages sent to the movie's object, and Play drives the shared setup
 * for two of the tests.
 */
using Cyrotor.Tests.AgeGui;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Rendering
{
	public class MovieTests
	{
		[Fact]
		public void TheBinkMoviePlaysItsFileIntoItsTextureAndReportsItsEnd()
		{
			AgeRenderer renderer = RenderScene.Build();
			RenderScene.Movie("Intro.bik", 2, 2, 3);
			AgePrimitiveBinkMovie movie = RenderScene.Add<AgePrimitiveBinkMovie>(renderer, 0f, 0f, 40f, 20f);
			movie.MovieName = "Intro.bik";
			// Two loop runs leave the texture on the second frame, red 20, while the movie is not
			// yet over.
			EngineLoop.Run(2);

			Assert.Equal(2, movie.Image.width);
			Assert.Equal(20, ((Color32)movie.Image.GetPixels(1, 1, 1, 1)[0]).r);
			Assert.False(movie.BinkMoviePlaybackComplete);
			Assert.Equal(4, RenderScene.Meshes(renderer)[0].VertexList.Count);

			// Three more runs pass the third and last frame. The flag is then cleared by hand and
			// stays cleared over the next frame.
			EngineLoop.Run(3);
			Assert.True(movie.BinkMoviePlaybackComplete);
			movie.BinkMoviePlaybackComplete = false;
			EngineLoop.Run(1);
			Assert.False(movie.BinkMoviePlaybackComplete);
		}

		[Fact]
		public void TheAVProMoviePlaysItsFileIntoItsTextureAndReportsItsEnd()
		{
			MovieEnd end;
			AgePrimitiveAVProWindowsMediaMovie movie = Play<AgePrimitiveAVProWindowsMediaMovie>("Intro.wmv", out end);

			// Play has run three frames, and the texture holds the second frame's red of 20. The
			// end is reported only after three further runs.
			Assert.Equal(20, ((Color32)((Texture2D)movie.Texture).GetPixels(0, 0, 1, 1)[0]).r);
			Assert.Equal(0, end.Count);
			EngineLoop.Run(3);
			Assert.Equal(1, end.Count);
		}

		[Fact]
		public void TheMoviePlaysItsFileAndReportsItsEnd()
		{
			MovieEnd end;
			AgePrimitiveMovie movie = Play<AgePrimitiveMovie>("Intro.ogv", out end);

			Assert.True(((MovieTexture)movie.Texture).isPlaying);
			EngineLoop.Run(2);
			// The end is reported within two runs. One more run leaves the count at exactly 1,
			// since Play turned looping off.
			Assert.True(end.Count > 0);
			EngineLoop.Run(1);
			Assert.Equal(1, end.Count);
		}

		/// <summary>Plays a movie of three frames, once, for three frames of the loop; its mesh is drawn by then.</summary>
		private static T Play<T>(string file, out MovieEnd end) where T : AgePrimitiveMovie
		{
			AgeRenderer renderer = RenderScene.Build();
			RenderScene.Movie(file, 2, 2, 3);
			T movie = RenderScene.Add<T>(renderer, 0f, 0f, 40f, 20f);
			// The counter is added before the movie starts so that it sees every end message.
			end = movie.gameObject.AddComponent<MovieEnd>();
			movie.Looping = false;
			movie.MovieName = file;
			EngineLoop.Run(3);
			Assert.Equal(4, RenderScene.Meshes(renderer)[0].VertexList.Count);
			return movie;
		}
	}

	/// <summary>Counts the OnMoviePlaybackComplete messages.</summary>
	public class MovieEnd : MonoBehaviour
	{
		/// <summary>
		/// Incremented once per OnMoviePlaybackComplete message received by this object.
		/// </summary>
		public int Count;

		private void OnMoviePlaybackComplete(object movie)
		{
			Count++;
		}
	}
}
