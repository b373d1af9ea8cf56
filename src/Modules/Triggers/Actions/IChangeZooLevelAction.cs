/*
 * Holds a settable new zoo level; unlike IBalanceAction, it does not extend IAction.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    public interface IChangeZooLevelAction {
        int NewZooLevel { get; set; }
    }
}
