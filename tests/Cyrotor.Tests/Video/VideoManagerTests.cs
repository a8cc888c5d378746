/*
 * Tests VideoManager. At start it reads saved settings from the application registry, applies them
 * to the screen, quality settings and frame rate, and raises change events. Once it runs, changes
 * apply at once and are written back to the registry. Subtitles load from XML. Each test resets
 * the engine, offers three 60 Hz modes in Screen.resolutions and builds the boot scene. Registry
 * values are strings, and a resolution is written as "WIDTHxHEIGHT (RATE)".
 */
using System.IO;
using System.Xml.Serialization;

using Cyrotor.Unity.Video;

using UnityEngine;

using Xunit;

using Registry = Cyrotor.Unity.Framework.Registry;

namespace Cyrotor.Tests.Video
{
	public class VideoManagerTests
	{
		/// <summary>
		/// These are the only modes the screen offers; a resolution outside them, such as 800x600,
		/// is refused.
		/// </summary>
		private static readonly Resolution[] Resolutions = new Resolution[]
		{
			new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};

		private static Registry Registry
		{
			get { return Cyrotor.Unity.Framework.Application.Registry; }
		}

		[Fact]
		public void TheStartRestoresAndAppliesTheSavedSettings()
		{
			TestEngine.Reset();
			Screen.resolutions = Resolutions;
			VideoManager videoManager = Host.BootScene.Build().GetComponentInChildren<VideoManager>();
			int resolutionChanges = 0;
			string qualityLevel = null;
			videoManager.ResolutionChange += (sender, e) => resolutionChanges++;
			videoManager.QualityChange += (sender, e) => qualityLevel = e.QualityLevel;
			// The values are written after the scene is built but before the loop runs, so they
			// are in the registry when the manager starts.
			Registry.SetValue(VideoManager.Registers.Fullscreen, "True");
			Registry.SetValue(VideoManager.Registers.Resolution, "1280x720 (60)");
			Registry.SetValue(VideoManager.Registers.RefreshRate, "60");
			Registry.SetValue(VideoManager.Registers.VSyncCount, "0");
			Registry.SetValue(VideoManager.Registers.DisplaySubtitles, "False");
			Registry.SetValue(VideoManager.Registers.QualityLevel, "Fast");
			Registry.SetValue(VideoManager.Registers.TargetFrameRate, "30");

			EngineLoop.Run(5);

			Assert.True(Screen.fullScreen);
			Assert.Equal(1280, Screen.currentResolution.width);
			Assert.Equal(720, Screen.currentResolution.height);
			Assert.Equal(0, QualitySettings.vSyncCount);
			Assert.Equal("Fast", QualitySettings.names[QualitySettings.GetQualityLevel()]);
			Assert.Equal(30, UnityEngine.Application.targetFrameRate);
			Assert.False(videoManager.DisplaySubtitles);
			// Restoring the saved resolution raises exactly one resolution change.
			Assert.Equal(1, resolutionChanges);
			Assert.Equal("Fast", qualityLevel);
		}

		[Fact]
		public void ChangesAreAppliedAndSavedToTheRegistry()
		{
			TestEngine.Reset();
			Screen.resolutions = Resolutions;
			VideoManager videoManager = Host.BootScene.Build().GetComponentInChildren<VideoManager>();
			// Three frames let the manager start. ApplyImmediate makes each setter take effect
			// before the assertions that follow it.
			EngineLoop.Run(3);
			videoManager.ApplyImmediate = true;

			videoManager.Resolution = "1920x1080 (60)";
			videoManager.Fullscreen = true;
			videoManager.DisplaySubtitles = false;

			Assert.Equal(1920, Screen.width);
			Assert.True(Screen.fullScreen);
			Assert.Equal("1920x1080 (60)", Registry.GetValue(VideoManager.Registers.Resolution, string.Empty));
			// The refresh rate is saved as its own value, alongside the full resolution string.
			Assert.Equal("60", Registry.GetValue(VideoManager.Registers.RefreshRate, string.Empty));
			Assert.Equal("True", Registry.GetValue(VideoManager.Registers.Fullscreen, string.Empty));
			Assert.Equal("False", Registry.GetValue(VideoManager.Registers.DisplaySubtitles, string.Empty));

			// A resolution the screen doesn't offer, or one that can't be read, changes nothing.
			videoManager.Resolution = "800x600 (60)";
			videoManager.Resolution = "widexhigh";
			videoManager.QualityLevel = "Unknown";
			Assert.Equal("1920x1080 (60)", videoManager.Resolution);
			Assert.Equal("1920x1080 (60)", Registry.GetValue(VideoManager.Registers.Resolution, string.Empty));
		}

		[Fact]
		public void SubtitlesLoadFromXml()
		{
			const string Xml = "<Subtitles><Subtitle><Start>00:00:01.5</Start><End>00:00:04</End><Text>Hello</Text></Subtitle></Subtitles>";
			// Start and End are read as time spans, so 00:00:01.5 becomes 1.5 seconds.
			VideoSubtitles subtitles = (VideoSubtitles)new XmlSerializer(typeof(VideoSubtitles)).Deserialize(new StringReader(Xml));

			VideoSubtitle subtitle = Assert.Single(subtitles.Subtitles);
			Assert.Equal(1.5, subtitle.StartTime.TotalSeconds);
			Assert.Equal(4.0, subtitle.EndTime.TotalSeconds);
			Assert.Equal("Hello", subtitle.Text);
		}
	}
}
