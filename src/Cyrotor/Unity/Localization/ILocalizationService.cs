/*
 * Declares a service giving the current language and localizing names with a default.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Localization
{
	public interface ILocalizationService : IService
	{
		string CurrentLanguage { get; }

		StaticString Localize(string name, string defaultValue);
	}
}
