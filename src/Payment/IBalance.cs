/*
 * Reads uint balances per currency and checks sufficiency. Price checks default to an amount of
 * one. Applies balance changes.
 */
namespace GalsaNia.Quatatia.Payment {
    public interface IBalance {

        uint GetBalance(Currency currency);
        bool IsSufficient(Currency currency, uint amount);
        bool IsSufficient(IPrice price, uint amount = 1);
        void ApplyBalanceChange(IBalanceChange changes);
    }
}
