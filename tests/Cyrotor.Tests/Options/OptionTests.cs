/*
 * Checks how Option reads options from OptionType attributes: ordering, conversion, store and
 * restore, latent commit, constraint checks, options of services and the resolution drop list. The
 * nested Settings class has five attributed properties and one plain one and is also registered as
 * IDisplayService, whose interface declares a single option. Resolution tests set the static
 * Screen.resolutions and the drop list's minimum through Reset and put them back afterwards.
 */
using System;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Options;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Options
{
	public class OptionTests
	{
		/// <summary>
		/// Through this interface a service exposes only Fullscreen.
		/// </summary>
		public interface IDisplayService : IService
		{
			[OptionTypeToggle("Fullscreen")]
			bool Fullscreen { get; set; }
		}

		[Fact]
		public void TheOptionsOfAnObjectAreItsOptionPropertiesToGetSetStoreAndRestore()
		{
			Settings settings = new Settings { Volume = 0.5f };

			// Options come in Priority order 1 to 5 and the plain NotAnOption is left out, so
			// index 2 is Volume.
			Option[] options = Option.GetOptions((object)settings, true);

			Assert.Equal(new[] { "Fullscreen", "Quality", "Volume", "PlayerName", "Gamma" }, Array.ConvertAll(options, option => option.PropertyName));
			Option volume = options[2];
			Assert.IsType<OptionTypeSliderAttribute>(volume.OptionTypeAttribute);
			// The string "0.75" is converted to the float property; read back as int the same
			// option gives 1.
			volume.Value = "0.75";
			Assert.Equal(0.75f, settings.Volume);
			Assert.Equal(1, volume.GetValue<int>());
			// "loud" cannot be converted, so the value stays 0.75.
			volume.SetValue("loud");
			Assert.Equal(0.75f, volume.Value);

			// Restore brings back 0.5, held from before the changes; Store then saves 0.25, so the
			// next Restore returns to 0.25 instead of 1.
			volume.Restore();
			Assert.Equal(0.5f, settings.Volume);
			settings.Volume = 0.25f;
			volume.Store();
			volume.Value = 1f;
			volume.Restore();
			Assert.Equal(0.25f, settings.Volume);
		}

		[Fact]
		public void ALatentOptionIsSetOnCommit()
		{
			Settings settings = new Settings { Quality = "Low" };
			Option quality = Array.Find(Option.GetOptions((object)settings), option => option.PropertyName == "Quality");
			Assert.Equal(new[] { "Low", "High" }, ((OptionTypeDropListAttribute)quality.OptionTypeAttribute).Items);

			// A latent option keeps the new value pending: the property stays "Low" until Commit.
			quality.Value = "High";
			Assert.Equal("High", quality.Value);
			Assert.Equal("Low", settings.Quality);
			Assert.True(quality.Commit());
			Assert.Equal("High", settings.Quality);
			// Commit returns true only when it changes the property, so committing again, or after
			// setting the same value, returns false.
			Assert.False(quality.Commit());

			quality.Value = "High";
			Assert.False(quality.Commit());
		}

		[Fact]
		public void ConstraintsAreCheckedByTheCheckMethodOfTheProvider()
		{
			Settings settings = new Settings { Gamma = 3f };
			Option[] options = Option.GetOptions((object)settings);
			Option playerName = Array.Find(options, option => option.PropertyName == "PlayerName");
			Option gamma = Array.Find(options, option => option.PropertyName == "Gamma");

			Assert.True(playerName.Constrained);
			// A null player name makes CheckPlayerName return FailedUnknown.
			Assert.Equal(OptionTypeConstrainedResult.FailedUnknown, playerName.CheckConstraint());
			playerName.Value = "Ada";
			Assert.Equal(OptionTypeConstrainedResult.Ok, playerName.CheckConstraint());
			// CheckGamma returns a bool: gamma 3 is above 2 and fails, 1 passes.
			Assert.Equal(OptionTypeConstrainedResult.FailedUnknown, gamma.CheckConstraint());
			gamma.Value = 1f;
			Assert.Equal(OptionTypeConstrainedResult.Ok, gamma.CheckConstraint());
			Option volume = Array.Find(options, option => option.PropertyName == "Volume");
			// An option without OptionTypeConstrained always checks as Ok.
			Assert.False(volume.Constrained);
			Assert.Equal(OptionTypeConstrainedResult.Ok, volume.CheckConstraint());
		}

		[Fact]
		public void TheOptionsOfAServiceAreThoseOfItsInterfaces()
		{
			TestEngine.Reset();
			Settings settings = new Settings();
			Services.AddService<IDisplayService>(settings);

			Option fullscreen = Assert.Single(Option.GetOptions<IDisplayService>());
			// Given a service instance, GetOptions takes only the interface's option.
			Assert.Single(Option.GetOptions(settings));
			Assert.Equal("Fullscreen", fullscreen.PropertyName);
			fullscreen.Value = true;
			Assert.True(settings.Fullscreen);

			// Naming the Settings type gives 5 options with false and 6 without it; a type with no
			// options and a null service give none.
			Assert.Equal(5, Option.GetOptions(settings, typeof(Settings), false).Length);
			Assert.Equal(6, Option.GetOptions(settings, typeof(Settings)).Length);
			Assert.Empty(Option.GetOptions(settings, typeof(string)));
			Assert.Empty(Option.GetOptions((IService)null));
		}

		[Fact]
		public void TheResolutionsDropListListsTheScreensResolutionsAboveTheMinimum()
		{
			// Holds one duplicate, 1920x1080 at 60 twice, and one mode at another refresh rate.
			Screen.resolutions = new[]
			{
				new Resolution { width = 800, height = 600, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 144 },
			};

			OptionTypeResolutionsDroplistAttribute.Reset(1280, 720);
			// With a 1280x720 minimum 800x600 is dropped and the duplicate shows once; Reset
			// without arguments lists all three distinct modes.
			Assert.Equal(new[] { "1920x1080 (60)", "1920x1080 (144)" }, new OptionTypeResolutionsDroplistAttribute("Resolution").Items);
			OptionTypeResolutionsDroplistAttribute.Reset();
			Assert.Equal(new[] { "800x600 (60)", "1920x1080 (60)", "1920x1080 (144)" }, new OptionTypeResolutionsDroplistAttribute("Resolution").Items);
			// Cleared so later tests do not see this list.
			Screen.resolutions = null;
		}

		[Fact]
		public void AfterTheHostsStartTheResolutionsDropListListsTheScreensResolutions()
		{
			TestEngine.Reset();
			Host.Program.Main(new[] { "1" });
			OptionTypeResolutionsDroplistAttribute.Reset(1280, 720);
			// After the host starts, its screen modes are listed, and 1280x720 stays even though
			// it equals the minimum.
			Assert.Equal(new[] { "1280x720 (60)", "1920x1080 (60)" }, new OptionTypeResolutionsDroplistAttribute("Resolution").Items);
		}

		/// <summary>
		/// CheckPlayerName and CheckGamma give the results for the two constrained properties; the
		/// bool result of CheckGamma ends as Ok or FailedUnknown.
		/// </summary>
		private class Settings : IDisplayService
		{
			[OptionTypeToggle("Fullscreen", Priority = 1)]
			public bool Fullscreen { get; set; }

			[OptionTypeDropList("Quality", "Low,High", Latent = true, Priority = 2)]
			public string Quality { get; set; }

			[OptionTypeSlider("Volume", Priority = 3)]
			public float Volume { get; set; }

			[OptionTypeTextfield("Player name", Priority = 4), OptionTypeConstrained]
			public string PlayerName { get; set; }

			[OptionTypeSlider("Gamma", Priority = 5), OptionTypeConstrained]
			public float Gamma { get; set; }

			public int NotAnOption { get; set; }

			private OptionTypeConstrainedResult CheckPlayerName()
			{
				return string.IsNullOrEmpty(this.PlayerName) ? OptionTypeConstrainedResult.FailedUnknown : OptionTypeConstrainedResult.Ok;
			}

			private bool CheckGamma()
			{
				return this.Gamma <= 2f;
			}
		}
	}
}
