/*
 * Points the Default Font assets at a language-specific font with a fallback behind it, and puts
 * the original names back when the component is destroyed. Awake caches the first name of each
 * Default font and picks the Overrides entry whose Language matches the system language. SetFonts
 * then rewrites Default's fontNames arrays, and OnDestroy calls ResetFonts to restore the cached
 * names.
 */
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Fonts
{
    public class FontManager : MonoBehaviour
    {
        public Fonts Default;
        public Fonts Fallback;

        public OverrideFonts[] Overrides;

        private string _defaultPrimaryFont;
        private string _defaultSecondaryFont;

        /// <summary>
        /// The caching has to happen before SetFonts, because SetFonts overwrites the same arrays
        /// read here.
        /// </summary>
        private void Awake()
        {
            // cache the default fonts
            _defaultPrimaryFont = Default.PrimaryFont.fontNames[0];
            _defaultSecondaryFont = Default.SecondaryFont.fontNames[0];

            // try to set fonts according to the language
            Fonts current = GetFonts(Application.systemLanguage);
            SetFonts(current, Fallback);
        }
        
        private void SetFonts(Fonts current, Fonts fallback)
        {
            // Each array gets exactly two names: the chosen font first, then the fallback. Every
            // Font involved needs at least one name, or indexing [0] throws. If no override
            // matched, current is Default itself, so the first entry is Default's own first name.
            Default.PrimaryFont.fontNames = new string[] { current.PrimaryFont.fontNames[0], fallback.PrimaryFont.fontNames[0] };
            Default.SecondaryFont.fontNames = new string[] { current.SecondaryFont.fontNames[0], fallback.SecondaryFont.fontNames[0] };
        }

        private void ResetFonts()
        {
            // Any second name added by SetFonts is dropped, leaving a single-name array.
            Default.PrimaryFont.fontNames = new string[] { _defaultPrimaryFont };
            Default.SecondaryFont.fontNames = new string[] { _defaultSecondaryFont };
        }

        private Fonts GetFonts(SystemLanguage language)
        {
            // The first matching entry wins. An empty Overrides array, or no match, yields
            // Default.
            for (int i = 0; i < Overrides.Length; i++)
            {
                if (Overrides[i].Language == language)
                {
                    return Overrides[i].Fonts;
                }
            }

            return Default;
        }

        private void OnDestroy()
        {
            ResetFonts();
        }

        #region Classes

        [Serializable]
        public class Fonts
        {
            public Font PrimaryFont;
            public Font SecondaryFont;
        }

        [Serializable]
        public class OverrideFonts
        {
            public SystemLanguage Language;
            public Fonts Fonts;
        }
        #endregion
    }
}
