/*
 * Picks the game language and loads every XML file in that language's localization folder into the
 * shared database, then answers key lookups from it. BindServices runs as a coroutine: it binds
 * base services, waits for the Steam service, chooses a language, falls back to DefaultLanguage
 * when the chosen folder is missing, loads the files one per frame, and registers itself as
 * ILocalizationService only after all files are loaded. The Localize overloads all check the same
 * database and differ only in the key type and in what they return on a miss.
 */
#define ENABLE_DIAGNOSTICS

namespace Cyrotor.Unity.Localization
{
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Steam;
    using Cyrotor.Xml.Serialization;
    using System.Collections;
    using System.IO;
    using System.Security.Cryptography;

    public class LocalizationManager : Manager, IService, ILocalizationService
    {
        /// <summary>
        /// Used when Steam is not running, when Steam reports no language, or when the reported
        /// language has no folder under LocalizationFolder.
        /// </summary>
        public string DefaultLanguage = "english";
        public string LocalizationFolder = @"Public/Localization";

        public LocalizationManager()
        {
        }

        public string CurrentLanguage { get; private set; }

        public IDatabase<LocalizationDatatableElement> LocalizationDatabase { get; private set; }

        protected ISteamService SteamService { get; private set; }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            this.SetLastError(0, "Waiting for service dependencies...");
            yield return this.BindService<ISteamService>(x => this.SteamService = x);

            string language = this.DefaultLanguage;
            // Without Steam the language stays DefaultLanguage.
            if (this.SteamService.IsSteamRunning)
            {
                language = this.SteamService.SteamApps.GetCurrentGameLanguage();
                Diagnostics.Log("Current game language is '{0}'.", new object[] {language});
            }
            string baseDirectory = Cyrotor.Unity.Framework.Path.GetFullPath(System.IO.Path.Combine(LocalizationFolder, language));
            // Example: Steam reports "german" with no matching folder, so the code logs a warning
            // and retries with "english"; if that folder is also missing, or the language was
            // already the default, it sets error 1 and stops without registering the service.
            if (string.IsNullOrEmpty(language) || !Directory.Exists(baseDirectory))
            {
                if (language != this.DefaultLanguage)
                {
                    Diagnostics.LogWarning("The localization database for culture '{0}' does not exist; switching to default language '{1}'...", new object[] {language, this.DefaultLanguage});
                    language = this.DefaultLanguage;
                    baseDirectory = Cyrotor.Unity.Framework.Path.GetFullPath(System.IO.Path.Combine(LocalizationFolder, language));
                    if (!Directory.Exists(baseDirectory))
                    {
                        this.SetLastError(1, "The localization database for culture '{0}' does not exist.", new object[] {language});
                        yield break;
                    }
                }
                else
                {
                    this.SetLastError(1, "The localization database for culture '{0}' does not exist.", new object[] {language});
                    yield break;
                }
            }

            // Set only once a language folder is known to exist, so it names the folder the files
            // actually come from.
            this.CurrentLanguage = language;
            string[] files = Directory.GetFiles(baseDirectory, "*.xml");
            foreach (var localizationFileName in files)
            {
                // The shared hash algorithm is cleared only for each localization file load and
                // put back afterwards, leaving the setting unchanged for other database loads.
                HashAlgorithm hash = Databases.HashAlgorithm;
                Databases.HashAlgorithm = null;

                Databases.LoadDatabase<LocalizationDatatableElement>(localizationFileName, (XmlAttributeOverride[])null, (XmlExtraType[])null);
                
                Databases.HashAlgorithm = hash;
                // Yielding after each file spreads loading over successive frames instead of
                // blocking one frame.
                yield return null;
            }

            this.LocalizationDatabase = Databases.GetDatabase<LocalizationDatatableElement>(false);

            // Reached only when loading finished, so callers resolving ILocalizationService always
            // see a filled database; the error paths above exit before this point.
            Services.AddService<ILocalizationService>(this);
        }

        /// <summary>
        /// Before BindServices completes LocalizationDatabase is null, so this and every other
        /// overload return their fallback instead of throwing; here a miss returns
        /// StaticString.Empty.
        /// </summary>
        public StaticString Localize(string name)
        {
            LocalizationDatatableElement localizationDatatableElement;
            if (this.LocalizationDatabase != null && this.LocalizationDatabase.TryGetValue(name, out localizationDatatableElement))
            {
                return localizationDatatableElement.Value;
            }
            return StaticString.Empty;
        }

        /// <summary>
        /// A miss wraps the given default text in a new StaticString instead of returning empty.
        /// </summary>
        public StaticString Localize(string name, string defaultValue)
        {
            LocalizationDatatableElement localizationDatatableElement;
            if (this.LocalizationDatabase != null && this.LocalizationDatabase.TryGetValue(name, out localizationDatatableElement))
            {
                return localizationDatatableElement.Value;
            }
            return new StaticString(defaultValue);
        }

        /// <summary>
        /// A miss returns the caller's StaticString as it is.
        /// </summary>
        public StaticString Localize(string name, StaticString defaultValue)
        {
            LocalizationDatatableElement localizationDatatableElement;
            if (this.LocalizationDatabase != null && this.LocalizationDatabase.TryGetValue(name, out localizationDatatableElement))
            {
                return localizationDatatableElement.Value;
            }
            return defaultValue;
        }

        public StaticString Localize(StaticString name)
        {
            LocalizationDatatableElement localizationDatatableElement;
            if (this.LocalizationDatabase != null && this.LocalizationDatabase.TryGetValue(name, out localizationDatatableElement))
            {
                return localizationDatatableElement.Value;
            }
            return StaticString.Empty;
        }

        public StaticString Localize(StaticString name, string defaultValue)
        {
            LocalizationDatatableElement localizationDatatableElement;
            if (this.LocalizationDatabase != null && this.LocalizationDatabase.TryGetValue(name, out localizationDatatableElement))
            {
                return localizationDatatableElement.Value;
            }
            return new StaticString(defaultValue);
        }

        public StaticString Localize(StaticString name, StaticString defaultValue)
        {
            LocalizationDatatableElement localizationDatatableElement;
            if (this.LocalizationDatabase != null && this.LocalizationDatabase.TryGetValue(name, out localizationDatatableElement))
            {
                return localizationDatatableElement.Value;
            }
            return defaultValue;
        }
    }
}
