using DRATEREX.Base.Language.Services;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Base.Language
{
    /// <summary>
    /// Provides localized text based on the current locate language
    /// </summary>
    public class DPBaseLanguageManager
    {
        #region Private Members

        /// <summary>
        /// Created lazily on the first read of Instance; there is no lock, so the first access is
        /// expected from a single thread.
        /// </summary>
        private static DPBaseLanguageManager instance = null;
        private static readonly string languageManagerLogTag = "<color=magenta>" + typeof(DPBaseLanguageManager).Name + "</color>";

        private DPBaseLanguage language;
        private DPBaseLanguageFileReader languageFileReader;

        private System.Action<string> onModuleLanguageLoaded;
        /// <summary>
        /// Keyed by module key; filled from index 0 of the array handed back by the file reader.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> moduleLanguageDictionaryLookup = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Same keys as the standard lookup, filled from index 1 of the same array, so both are
        /// replaced together.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> moduleLanguageDictionaryLookupCustom = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Holds one completion callback per module key; a later request for the same module
        /// while its file is read is combined with the earlier one.
        /// </summary>
        private Dictionary<string, System.Action> languageLoadCallbackLookup = new Dictionary<string, Action>();

        private DPBaseLanguageManager()
        {
            LogMessage("Initializing");

            // The language is read once here and never changes for the lifetime of the singleton.
            language = DPBaseLanguageChecker.GetLanguage();
            languageFileReader = new DPBaseLanguageFileReader();

            LogMessage("Language is set to " + language.ToString());
        }

        #endregion

        #region Public Methods

        public event Action<string> OnModuleLanguageLoaded
        {
            add
            {
                onModuleLanguageLoaded += value;
            }
            remove
            {
                onModuleLanguageLoaded -= value;
            }
        }

        public DPBaseLanguage Language
        {
            get
            {
                return language;
            }
        }

        public static DPBaseLanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DPBaseLanguageManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns localized text for module if the language is localizable
        /// Returns the text as it is if language is set to English or localized text cannot be found in language dictionaries
        /// </summary>
        public string GetModuleLocalizedText(string moduleKey, string text, bool isCustom = false)
        {
            string localizedText = text;

            Dictionary<string, string> moduleLocalizations = null;

            // Nothing is looked up for English or for a module whose dictionaries are not stored
            // yet, so the key text itself is returned.
            if (IsLanguageLocalizable() && GetModuleLoaclizations(moduleKey, isCustom, out moduleLocalizations))
            {
                // TryGetValue sets localizedText to null on a miss, so the original text has to be
                // restored below.
                bool isLocalizedTextFound = moduleLocalizations.TryGetValue(text, out localizedText);

                if (!isLocalizedTextFound)
                {
                    localizedText = text;
                }
            }

            return localizedText;
        }

        

        /// <summary>
        /// Check if language is not set to English
        /// </summary>
        private bool IsLanguageLocalizable()
        {
            return language != DPBaseLanguage.English;
        }

        /// <summary>
        /// Returns module language dictionary based on isCustom flag
        /// </summary>
        private bool GetModuleLoaclizations(string moduleKey, bool isCustom, out Dictionary<string, string> moduleLocalizations)
        {
            bool isModuleLoaded = false;

            if (isCustom)
            {
                isModuleLoaded = moduleLanguageDictionaryLookupCustom.TryGetValue(moduleKey, out moduleLocalizations);
            }
            else
            {
                isModuleLoaded = moduleLanguageDictionaryLookup.TryGetValue(moduleKey, out moduleLocalizations);
            }

            return isModuleLoaded;
        }

        /// <summary>
        /// Checks if the language dictionary for given module is available
        /// </summary>
        public bool IsModuleLanguageLoaded(string moduleKey)
        {
            // Only the standard lookup is checked; the custom lookup is filled at the same time,
            // so it implies both.
            return moduleLanguageDictionaryLookup.ContainsKey(moduleKey);
        }

        /// <summary>
        /// Calls language file load if it is not loaded already
        /// Calls the optional callback method if loading is completed or localization is not required
        /// </summary>
        /// <returns>Returns if module language is loading is underway</returns>
        public bool LoadModuleLanguage(string moduleKey, System.Action OnComplete)
        {
            LogMessage("Loading language files for module with key " + moduleKey);

            bool isLanguageLocalizable = IsLanguageLocalizable();

            // The callback runs at once when no file load is needed, and the method still returns
            // false for English.
            if (IsModuleLanguageLoaded(moduleKey) == true || isLanguageLocalizable == false)
            {
                if (OnComplete != null)
                {
                    OnComplete.Invoke();
                }
            }
            else
            {
                // When a read is already underway, no second read starts; the earlier callback is
                // joined by the new one, so both run on completion.
                if(languageFileReader.IsReadingLanguageFile(moduleKey))
                {
                    OnComplete = languageLoadCallbackLookup[moduleKey] + OnComplete;
                    languageLoadCallbackLookup.Remove(moduleKey);
                }
                else
                {
                    languageFileReader.ReadLanguageFile(moduleKey, language, HandleOnLoadModuleLanguageComplete);
                }

                // Add would throw on a duplicate key; the Remove above covers the in-progress
                // case, but an entry left over from an earlier finished load is never removed.
                languageLoadCallbackLookup.Add(moduleKey, OnComplete);
            }

            return isLanguageLocalizable;
        }

        /// <summary>
        /// Called after language file has been loaded
        /// </summary>
        private void HandleOnLoadModuleLanguageComplete(string moduleKey, Dictionary<string, string>[] languageDictionary)
        {
            LogMessage("Language files loaded for module with key " + moduleKey);

            // Remove existing language entry if present
            moduleLanguageDictionaryLookup.Remove(moduleKey);
            // Removing first lets a reload replace both dictionaries, since Add throws on an
            // existing key.
            moduleLanguageDictionaryLookupCustom.Remove(moduleKey);

            // Store the new language entry for the module
            moduleLanguageDictionaryLookup.Add(moduleKey, languageDictionary[0]);
            // The reader's array is expected to hold at least two dictionaries, standard first and
            // custom second.
            moduleLanguageDictionaryLookupCustom.Add(moduleKey, languageDictionary[1]);

            // Per-module callback first, then the shared event for every listener.
            TriggerLanguageLoadCallback(moduleKey);

            if (onModuleLanguageLoaded != null)
            {
                // Handlers whose target compares equal to null are dropped before invoking, and
                // the event may end up empty afterwards.
                DPBaseActionCleaner.CleanAction(ref onModuleLanguageLoaded);

                if (onModuleLanguageLoaded != null)
                {
                    onModuleLanguageLoaded(moduleKey);
                }
            }
        }

        /// <summary>
        /// Calls OnComplete method callback
        /// </summary>
        private void TriggerLanguageLoadCallback(string moduleKey)
        {
            Action loadCompleteAction = null;

            if (languageLoadCallbackLookup.TryGetValue(moduleKey,out loadCompleteAction))
            {
                if (loadCompleteAction != null)
                {
                    loadCompleteAction();
                }
            }
        }
        #endregion

        #region Private Methods
        private static void LogMessage(string message)
        {
            DPLogger.Log(languageManagerLogTag, message);
        }
        #endregion
    }
}
