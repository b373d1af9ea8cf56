using System.Collections.Generic;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// A property waiting for its text until the texts are loaded (Localization.GetStringLazyInit).
    /// </summary>
    public interface ITranslationPropertyReference
    {
        string getKey();
        Dictionary<string, string> getTokens();
        void translateProperty(string translation);
    }
}
