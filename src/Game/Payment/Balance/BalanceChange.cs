/*
 * A mutable set of signed per-currency deltas, with at most one entry per currency; setting a
 * currency again replaces its value rather than adding to it. Every instance starts with Default
 * and Premium entries, which are 0 unless given, so new BalanceChange(0, 10) means ten premium and
 * no default currency.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Payment
{
    public class BalanceChange : IBalanceChange
    {
        public BalanceChange() : this(0, 0) { }

        public BalanceChange(int balanceDefault, int balancePremium = 0)
        {
            _balances = new Dictionary<Currency, int>();
            UpdateBalanceChange(Currency.Default, balanceDefault);
            UpdateBalanceChange(Currency.Premium, balancePremium);
        }

        private Dictionary<Currency, int> _balances;

        public void UpdateBalanceChange(Currency currency, int newAmount)
        {
            if (!_balances.Keys.Contains(currency))
            {
                _balances.Add(currency, newAmount);
            }
            else
            {
                _balances[currency] = newAmount;
            }
        }

        /// <summary>
        /// Yields the entries lazily in dictionary order without handing out the dictionary itself.
        /// </summary>
        public IEnumerable<KeyValuePair<Currency, int>> BalanceChanges
        {
            get
            {
                foreach (var change in _balances)
                {
                    yield return change;
                }
            }
        }

        public override string ToString()
        {
            string str = string.Empty;
            foreach (var curr in _balances.Keys)
            {
                str += curr + ": " + _balances[curr] + "\n";
            }
            return str;
        }
    }
}
