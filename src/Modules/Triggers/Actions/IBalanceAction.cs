/*
 * An action that carries a settable int amount in a given currency.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    public interface IBalanceAction : IAction {
        int Amount { get; set; }
        Currency Currency { get; set; }
    }
}
