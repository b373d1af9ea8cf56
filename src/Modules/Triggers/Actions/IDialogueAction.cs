/*
 * Exposes the dialogue id an action refers to, as a read-only string.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    public interface IDialogueAction {
        string dialogue_id { get; }
    }
}
