/*
 * The contract for trigger actions, which JSON reads through IActionConverter. It has a guard that
 * returns a reason, execution with the shared global parameters, and export of the action's own
 * parameters.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    [JsonConverter(typeof(IActionConverter))]
    public interface IAction {
        void Execute(System.Collections.Generic.Dictionary<GlobalActionParam, object> globalActionParams);
        System.Collections.Generic.Dictionary<string, object> GetParams();
        bool MayExecute(out string reason);
    }
}
