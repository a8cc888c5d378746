/*
 * Forwards AGE localizer calls to ILocalizationService, passing the key itself as the fallback
 * value where LocalizeStringDefaults would pass a caller default.
 */
namespace Cyrotor.Unity.Gui.Proxies
{
	using Cyrotor;
	using Cyrotor.Unity.Framework;
	using Cyrotor.Unity.Localization;
	using System;
	using UnityEngine;

	using Debug = UnityEngine.Debug;
	using Object = UnityEngine.Object;

	public class GuiLocalizationProxy : AgeLocalizer
	{
		private ILocalizationService localizationService;

		public GuiLocalizationProxy()
		{
			this.localizationService = Services.GetService<ILocalizationService>();
			Diagnostics.Assert(this.localizationService != null);
		}

		public override void LocalizeString(string key, out string text)
		{
			text = (string)this.localizationService.Localize(key, key);
		}

		public override string LocalizeString(string key)
		{
			return (string)this.localizationService.Localize (key, key);
		}

		/// <summary>
		/// Only amounts above 1 use the plural entry; 1, 0 and negatives use the single one. E.g.
		/// "Unit" with 3 looks up "UnitPlural" and falls back to that text.
		/// </summary>
		public override string LocalizeStringPluralizable(string key, int amount)
		{
			if (amount > 1)
			{
				return (string)this.localizationService.Localize(key + "Plural", key + "Plural");
			}

			return (string)this.localizationService.Localize(key + "Single", key + "Single");
		}

		public override string LocalizeStringDefaults(string key, string defaultValue)
		{
			return (string)this.localizationService.Localize(key, defaultValue);
		}
	}
}
