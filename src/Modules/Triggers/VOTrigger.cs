/*
 * Declares a callback type that takes the sending VOTrigger.
 */
namespace GalsaNia.Quatatia.Modules.Triggers {

    public delegate void TriggerConditionsFulfilled(VOTrigger sender);
}
