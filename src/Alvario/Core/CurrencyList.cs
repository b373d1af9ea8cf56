/*
 * Maps ISO 4217 currency codes to display symbols through one static table, and GetSymbol falls
 * back to the trimmed, upper-cased code when the table has no entry.
 */
using System;
using System.Collections.Generic;

namespace Alvario.Core
{
    public static class CurrencyList
    {
        /// <summary>
        /// Keys are matched ignoring case, so "usd" and "USD" find the same entry; some symbols are
        /// shared (JPY and CNY give "¥"; SEK, NOK and DKK give "kr"), so a symbol does not identify
        /// its currency.
        /// </summary>
        private static readonly Dictionary<string, string> Symbols =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "EUR", "€" },
                { "USD", "$" },
                { "GBP", "£" },
                { "JPY", "¥" },
                { "CNY", "¥" },
                { "KRW", "₩" },
                { "INR", "₹" },
                { "RUB", "₽" },
                { "TRY", "₺" },
                { "PLN", "zł" },
                { "CZK", "Kč" },
                { "SEK", "kr" },
                { "NOK", "kr" },
                { "DKK", "kr" },
                { "CHF", "CHF" },
                { "BRL", "R$" },
                { "AUD", "A$" },
                { "CAD", "CA$" },
                { "NZD", "NZ$" },
                { "MXN", "MX$" },
                { "HKD", "HK$" },
                { "ILS", "₪" },
                { "THB", "฿" },
                { "VND", "₫" },
                { "UAH", "₴" },
                { "PHP", "₱" },
                { "ZAR", "R" }
            };

        /// <summary>
        /// The symbol of the currency with the given ISO 4217 code; the code itself for a currency
        /// without a symbol of its own, and an empty string for no code.
        /// </summary>
        public static string GetSymbol(string isoCurrencyCode)
        {
            if (string.IsNullOrEmpty(isoCurrencyCode))
            {
                return string.Empty;
            }

            string symbol;
            // The code is trimmed before lookup, so " usd " gives "$", while an unknown " abc"
            // gives "ABC"; a whitespace-only code trims to "" and comes back empty.
            return Symbols.TryGetValue(isoCurrencyCode.Trim(), out symbol) ? symbol : isoCurrencyCode.Trim().ToUpperInvariant();
        }
    }
}
