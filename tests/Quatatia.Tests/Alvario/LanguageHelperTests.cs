/*
 * Checks the mapping of Unity system languages to two-letter codes.
 */
using Alvario.Languages;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Alvario
{
    public class LanguageHelperTests
    {
        [Fact]
        public void GetLanguageCodeGivesTheTwoLetterCodeAndEnglishForAnUnknownLanguage()
        {
            Assert.Equal("de", LanguageHelper.GetLanguageCode(SystemLanguage.German));
            // ChineseSimplified collapses to the bare code, with no region suffix.
            Assert.Equal("zh", LanguageHelper.GetLanguageCode(SystemLanguage.ChineseSimplified));
            // Unknown falls back to English rather than failing.
            Assert.Equal("en", LanguageHelper.GetLanguageCode(SystemLanguage.Unknown));
        }
    }
}
