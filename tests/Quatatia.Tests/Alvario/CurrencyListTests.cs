/*
 * Checks currency symbol lookup, including its fallbacks.
 */
using Alvario.Core;
using Xunit;

namespace Quatatia.Tests.Alvario
{
    public class CurrencyListTests
    {
        [Fact]
        public void GetSymbolGivesTheCurrencySymbolOrElseTheCode()
        {
            Assert.Equal("€", CurrencyList.GetSymbol("EUR"));
            // A lower-case code still maps, so the lookup ignores case.
            Assert.Equal("$", CurrencyList.GetSymbol("usd"));
            Assert.Equal("XAF", CurrencyList.GetSymbol("XAF"));
            // Null gives an empty string rather than throwing.
            Assert.Equal(string.Empty, CurrencyList.GetSymbol(null));
        }
    }
}
