/*
 * A set of signed int amounts per currency, updated one currency at a time and listed as key-value
 * pairs.
 */
using System.Collections; 
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment {
    public interface IBalanceChange {
        void UpdateBalanceChange(Currency currency, int newAmount);
        IEnumerable<KeyValuePair<Currency, int>> BalanceChanges { get; }
    }
}
