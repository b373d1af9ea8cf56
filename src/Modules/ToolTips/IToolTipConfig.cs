/*
 * Pairs a tooltip prefab name with its trigger.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips {
    public interface IToolTipConfig {
        string PrefabName { get; }
        BaseToolTipTrigger Trigger { get; }
    }
}
