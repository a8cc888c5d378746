/*
 * Checks that localization follows the Steam game language, falls back to the default language
 * when Steam is not running or the language has no files, and is left unregistered when even the
 * default language has none; also checks that the GUI localization and audio proxies forward their
 * calls. Every test starts through Boot, which sets the shared Steam flag, builds the boot scene,
 * optionally overrides the default language, runs the engine and returns whatever localization
 * service got registered.
 */
using System;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui.Proxies;
using Cyrotor.Unity.Localization;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Gui
{
	public class LocalizationTests : IDisposable
	{
		/// <summary>
		/// xUnit calls Dispose after each test, and the Steam flag and game language are static, so
		/// they are put back to running and "english" before the next test boots.
		/// </summary>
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
			// The one-argument manager overload gives StaticString.Empty for a missing key, while
			// the service overload with a default gives that default instead.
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
			// With "klingon" as the default language nothing can be loaded, so no service is
			// registered; the manager is then found in the scene to check it holds error 1 and no
			// current language.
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
			// Unlike manager.Localize, which gives an empty string, this overload gives back the
			// key itself when it is missing.
			Assert.Equal("%Missing", localizer.LocalizeString("%Missing"));
			// The count picks the form: 2 gives the plural "Turns", 1 gives "One turn".
			Assert.Equal("Turns", localizer.LocalizeStringPluralizable("%Turn", 2));
			Assert.Equal("One turn", localizer.LocalizeStringPluralizable("%Turn", 1));
			Assert.Equal("Default", localizer.LocalizeStringDefaults("%Missing", "Default"));
		}

		[Fact]
		public void TheAudioProxyForwardsTheAgeGuiCalls()
		{
			this.Boot(true, null);
			GuiAudioProxy audio = new GuiAudioProxy();

			FMOD.Event click = audio.PlaySound("Gui/Click");
			audio.StopSound(click, true);
			FMOD.EVENT_STATE state = FMOD.EVENT_STATE.ERROR;
			click.getState(ref state);
			Assert.Equal(FMOD.EVENT_STATE.READY, state);
			// An empty sound name returns null instead of throwing, while a null event or an empty
			// music name throws ArgumentNullException.
			Assert.Null(audio.PlaySound(StaticString.Empty));
			Assert.Throws<ArgumentNullException>(() => audio.StopSound(null, true));
			Assert.Throws<ArgumentNullException>(() => audio.PlayLayeredMusic(StaticString.Empty, "Theme", 1));
			Assert.Throws<ArgumentNullException>(() => audio.PlayLayeredMusic("Menu", StaticString.Empty, 1));
			Assert.Throws<ArgumentNullException>(() => audio.StopLayeredMusic(StaticString.Empty));
		}

		/// <summary>
		/// The default language is set after Build creates the manager and before EngineLoop.Run,
		/// so the override is in place while the frames run; a null argument keeps the manager's
		/// own default.
		/// </summary>
		private ILocalizationService Boot(bool steamRunning, string defaultLanguage)
		{
			TestEngine.Reset();
			SteamAPI.SteamRunning = steamRunning;
			GameObject root = Host.BootScene.Build();
			LocalizationManager manager = root.GetComponentInChildren<LocalizationManager>();
			manager.DefaultLanguage = defaultLanguage ?? manager.DefaultLanguage;
			EngineLoop.Run(20);
			// Returns null when nothing registered the service, which the third test relies on.
			return Services.GetService<ILocalizationService>();
		}
	}
}
