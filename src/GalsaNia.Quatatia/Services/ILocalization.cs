using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// Texts by key in the user's language (Localization); a key without text gives the key itself.
    /// Parameters replace "$name" and "[name]" in the text.
    /// </summary>
    public interface ILocalization : IInitializable
    {
        int CurrentSize();
        bool HasKey(string key);
        string GetString(string key, Dictionary<string, string> tokens);
        string GetString(string key, params string[] parameterTuples);
        void GetStringLazyInit<T>(T outObj, System.Linq.Expressions.Expression<Func<T, string>> outExpr,
            string key, Dictionary<string, string> tokens = null);
    }
}
