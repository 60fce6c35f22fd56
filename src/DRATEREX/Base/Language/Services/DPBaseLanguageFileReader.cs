/*
 * Loads a module's translations from Resources one frame after they are asked for. The modules
 * whose read is still pending are kept in a set, so callers can check whether a read is in flight
 * before starting another.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace DRATEREX.Base.Language.Services
{
    /// <summary>
    /// Reads a module's language files from Resources/DPBaseLanguages/{module}/{language}.txt and
    /// {language}_Custom.txt, one "text=translation" a line, and hands back the standard and custom
    /// dictionaries on the next frame.
    /// </summary>
    public class DPBaseLanguageFileReader
    {
        private HashSet<string> readingModules = new HashSet<string>();

        public bool IsReadingLanguageFile(string moduleKey)
        {
            return readingModules.Contains(moduleKey);
        }

        public void ReadLanguageFile(string moduleKey, DPBaseLanguage language, Action<string, Dictionary<string, string>[]> onComplete)
        {
            // The key is added at once and removed only in the next-frame callback, so
            // IsReadingLanguageFile is true from this call until onComplete runs. Two reads of the
            // same module share one entry, so the first to finish clears it for both.
            readingModules.Add(moduleKey);

            Observable.NextFrame().Subscribe(_ =>
            {
                var path = "DPBaseLanguages/" + moduleKey + "/" + language;
                // Index 0 holds the standard file and index 1 the custom file. A file that is
                // missing gives an empty dictionary rather than an error.
                var dictionaries = new[] { Read(path), Read(path + "_Custom") };

                readingModules.Remove(moduleKey);
                onComplete(moduleKey, dictionaries);
            });
        }

        private static Dictionary<string, string> Read(string path)
        {
            var dictionary = new Dictionary<string, string>();
            var file = Resources.Load<TextAsset>(path);

            if (file != null)
            {
                foreach (var line in file.text.Split('\n'))
                {
                    // The line is split at its first '=', so a translation may itself contain '='.
                    // A line that starts with '=' or has none is skipped, and a repeated key keeps
                    // its last value. For example "Play=Go=1\r" gives key "Play" and value "Go=1".
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        // TrimEnd drops the '\r' that CRLF files leave on each line once it is
                        // split at '\n'.
                        dictionary[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
                    }
                }
            }

            return dictionary;
        }
    }
}
