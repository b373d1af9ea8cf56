/*
 * Turns a Unity SystemLanguage value into a two-letter language code by looking up the enum
 * value's name in a fixed table, with "en" as the fallback; GetSystemLanguageCode applies this to
 * the device language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvario.Languages
{
    public static class LanguageHelper
    {
        /// <summary>
        /// The code returned for any language whose enum name is not a key of the table, such as
        /// SystemLanguage.Unknown.
        /// </summary>
        private const string DefaultCode = "en";

        // ISO 639-1 codes by the name of the SystemLanguage value
        private static readonly Dictionary<string, string> Codes = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "Afrikaans", "af" }, { "Arabic", "ar" }, { "Basque", "eu" }, { "Belarusian", "be" },
            { "Bulgarian", "bg" }, { "Catalan", "ca" }, { "Chinese", "zh" }, { "ChineseSimplified", "zh" },
            { "ChineseTraditional", "zh" }, { "Czech", "cs" }, { "Danish", "da" }, { "Dutch", "nl" },
            { "English", "en" }, { "Estonian", "et" }, { "Faroese", "fo" }, { "Finnish", "fi" },
            { "French", "fr" }, { "German", "de" }, { "Greek", "el" }, { "Hebrew", "he" },
            { "Hungarian", "hu" }, { "Hugarian", "hu" }, { "Icelandic", "is" }, { "Indonesian", "id" },
            { "Italian", "it" }, { "Japanese", "ja" }, { "Korean", "ko" }, { "Latvian", "lv" },
            { "Lithuanian", "lt" }, { "Norwegian", "no" }, { "Polish", "pl" }, { "Portuguese", "pt" },
            { "Romanian", "ro" }, { "Russian", "ru" }, { "SerboCroatian", "sh" }, { "Slovak", "sk" },
            { "Slovenian", "sl" }, { "Spanish", "es" }, { "Swedish", "sv" }, { "Thai", "th" },
            { "Turkish", "tr" }, { "Ukrainian", "uk" }, { "Vietnamese", "vi" }
        };

        /// <summary>
        /// The two-letter (ISO 639-1) code of the language; "en" for a language without one.
        /// </summary>
        public static string GetLanguageCode(SystemLanguage language)
        {
            // Lookup goes through the enum value's name from ToString, compared ordinally and
            // case-sensitively, so only exact enum names match; Chinese, ChineseSimplified and
            // ChineseTraditional all give "zh", so the script variant is lost.
            string code;
            return Codes.TryGetValue(language.ToString(), out code) ? code : DefaultCode;
        }

        /// <summary>
        /// The two-letter code of the language of the device.
        /// </summary>
        public static string GetSystemLanguageCode()
        {
            // Application.systemLanguage is Unity's reading of the device language, so the result
            // follows the device settings rather than any in-game choice.
            return GetLanguageCode(Application.systemLanguage);
        }
    }
}
