/*
 * Exposes the task template id an action refers to, as a read-only string.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    public interface ITaskAction {
        string task_template_id { get; }
    }
}
