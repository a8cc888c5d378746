using System;
using System.Collections.Generic;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Tests.Audio;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui.Proxies;
using Cyrotor.Unity.Localization;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class LocalizationTests : IDisposable
	{
		public void Dispose()
		{
			SteamAPI.SteamRunning = true;
			SteamApps.CurrentGameLanguage = "english";
		}

		[Fact]
		public void KeysAreLocalizedInTheLanguageOfSteam()
		{
			SteamApps.CurrentGameLanguage = "french";
			ILocalizationService localization = this.Boot(true, null);

			Assert.Equal("french", localization.CurrentLanguage);
			LocalizationManager manager = (LocalizationManager)localization;
			Assert.Equal("Quitter", manager.Localize("%Quit").ToString());
			Assert.Equal("Quitter", localization.Localize("%Quit", "Quit").ToString());
			Assert.Equal(StaticString.Empty, manager.Localize("%Missing"));
			Assert.Equal("Default", localization.Localize("%Missing", "Default").ToString());
		}

		[Theory]
		[InlineData(true, "german")]
		[InlineData(false, "french")]
		public void ALanguageWithoutFilesOrNoSteamFallsBackToTheDefaultLanguage(bool steamRunning, string language)
		{
			SteamApps.CurrentGameLanguage = language;
			ILocalizationService localization = this.Boot(steamRunning, null);

			Assert.Equal("english", localization.CurrentLanguage);
			Assert.Equal("Quit", localization.Localize("%Quit", string.Empty).ToString());
		}

		[Fact]
		public void WithoutTheFilesOfTheDefaultLanguageTheServiceIsNotRegistered()
		{
			SteamApps.CurrentGameLanguage = "german";
			Assert.Null(this.Boot(true, "klingon"));

			LocalizationManager manager = UnityEngine.Object.FindObjectOfType<LocalizationManager>();
			Assert.Equal(1, manager.LastError);
			Assert.Null(manager.CurrentLanguage);
		}

		[Fact]
		public void TheLocalizationProxyForwardsTheAgeGuiCalls()
		{
			this.Boot(true, null);
			GuiLocalizationProxy localizer = new GuiLocalizationProxy();

			string text;
			localizer.LocalizeString("%Quit", out text);
			Assert.Equal("Quit", text);
			Assert.Equal("%Missing", localizer.LocalizeString("%Missing"));
			Assert.Equal("Turns", localizer.LocalizeStringPluralizable("%Turn", 2));
			Assert.Equal("One turn", localizer.LocalizeStringPluralizable("%Turn", 1));
			Assert.Equal("Default", localizer.LocalizeStringDefaults("%Missing", "Default"));
		}

		[Fact]
		public void TheAudioProxyForwardsTheAgeGuiCalls()
		{
			TestEngine.Reset();
			TestAudioService sounds = new TestAudioService();
			Services.AddService<IAudioEventService>(sounds);
			RecordingMusicService music = new RecordingMusicService();
			Services.AddService<IAudioLayeredMusicService>(music);
			GuiAudioProxy audio = new GuiAudioProxy();

			FMOD.Event click = audio.PlaySound("Click");
			Assert.Equal(new[] { "Click" }, sounds.Played.ToArray());
			Assert.Null(audio.PlaySound(StaticString.Empty));
			audio.StopSound(click, true);
			Assert.Throws<ArgumentNullException>(() => audio.StopSound(null, true));

			audio.PlayLayeredMusic("Menu", "Theme", 2);
			audio.StopLayeredMusic("Theme");
			Assert.Equal(new[] { "Play Menu Theme 2", "Stop Theme" }, music.Calls.ToArray());
			Assert.Throws<ArgumentNullException>(() => audio.PlayLayeredMusic(StaticString.Empty, "Theme", 1));
			Assert.Throws<ArgumentNullException>(() => audio.PlayLayeredMusic("Menu", StaticString.Empty, 1));
			Assert.Throws<ArgumentNullException>(() => audio.StopLayeredMusic(StaticString.Empty));
		}

		private ILocalizationService Boot(bool steamRunning, string defaultLanguage)
		{
			TestEngine.Reset();
			SteamAPI.SteamRunning = steamRunning;
			GameObject root = Host.BootScene.Build();
			LocalizationManager manager = root.GetComponentInChildren<LocalizationManager>();
			manager.DefaultLanguage = defaultLanguage ?? manager.DefaultLanguage;
			EngineLoop.Run(20);
			return Services.GetService<ILocalizationService>();
		}

		private class RecordingMusicService : IAudioLayeredMusicService
		{
			public readonly List<string> Calls = new List<string>();

			public LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
			{
				this.Calls.Add(string.Format("Play {0} {1} {2}", layeredMusicDefinitionReference, musicName, priority));
				return null;
			}

			public void StopMusic(StaticString musicName)
			{
				this.Calls.Add("Stop " + musicName);
			}
		}
	}
}
