/*
 * Carries out a pin action for the given pin configuration.
 */
using GalsaNia.Quatatia.Modules.Pins;

namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IPinActionHandler {
        void CommitPinAction(PinConfig pinConfig);
    }
}
