/*
 * Keeps the player's per-currency amounts as unsigned counts and applies signed change sets to
 * them. Removals floor at zero, and friend points are capped at the configured
 * "friend_points_cap". Each single-currency write publishes a CurrencyChangedMessage with the old
 * and new value, and ApplyBalanceChange adds one BalanceChanged after its whole batch. Currencies
 * never written read as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Payment
{
    public class Balance : IBalance
    {

        private Dictionary<Currency, uint> _balances = new Dictionary<Currency, uint>();
        /// <summary>
        /// Only the currencies listed here are capped, and the cap is read once, when the instance
        /// is built.
        /// </summary>
        private Dictionary<Currency, uint> _balanceCaps = new Dictionary<Currency, uint>(){
            {Currency.Friend_point, (uint)Const.Get("friend_points_cap")}
        };
        private IMessageBus _bus;

        public Balance(IMessageBus bus)
        {
            _bus = bus;
        }

        public uint GetBalance(Currency currency)
        {
            if (_balances.Keys.Contains(currency))
            {
                return _balances[currency];
            }
            return 0;
        }

        public bool IsSufficient(Currency currency, uint amount)
        {
            var bal = GetBalance(currency);
            return bal >= amount;
        }

        public bool IsSufficient(IPrice price, uint amount = 1)
        {
            // Multiplies the unit price by the count, so a price of 50 with amount 3 checks for at
            // least 150.
            return IsSufficient(price.Currency, price.Amount * amount);
        }

        public void ApplyBalanceChange(IBalanceChange changes)
        {
            foreach (var bChange in changes.BalanceChanges)
            {
                // A zero value takes the removal branch with 0, which leaves the amount unchanged
                // but still publishes a CurrencyChangedMessage.
                if (bChange.Value > 0)
                {
                    AddBalance(bChange.Key, (uint)bChange.Value);
                }
                else
                {
                    RemoveBalance(bChange.Key, (uint)Math.Abs(bChange.Value));
                }
            }
            _bus.Publish(new BalanceChanged(this));
        }

        public void AddBalance(Currency currency, uint amount)
        {
            var bal = GetBalance(currency);
            UpdateBalance(currency, bal + amount);
        }

        public void RemoveBalance(Currency currency, uint amount)
        {
            var bal = GetBalance(currency);
            // Removal floors at zero instead of failing, so a balance of 5 minus 8 becomes 0.
            UpdateBalance(currency, bal >= amount ? bal - amount : 0);
        }

        private void UpdateBalance(Currency currency, uint newAmount)
        {
            var oldBalance = GetBalance(currency);
            // Caps apply on every write. With a cap of 100, adding 20 to 90 stores 100, and the
            // message reports 90 to 100.
            newAmount = CapBalance(currency, newAmount);

            if (!_balances.Keys.Contains(currency))
            {
                _balances.Add(currency, newAmount);
            }
            else
            {
                _balances[currency] = newAmount;
            }
            _bus.Publish(new CurrencyChangedMessage(this, currency, oldBalance, newAmount));
        }

        private uint CapBalance(Currency currency, uint amount)
        {
            uint cap;
            if(_balanceCaps.TryGetValue(currency, out cap))
            {
                amount = Math.Min(amount, cap);
            }
            return amount;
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
