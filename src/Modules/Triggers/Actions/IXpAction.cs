/*
 * Holds a settable XP amount; it does not extend IAction.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    public interface IXpAction {
        int Amount { get; set;  }
    }
}
