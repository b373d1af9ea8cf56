/*
 * Reacts to an entity held down at a Cell, and declares the pin position modes.
 */
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface IEntityHeldDownHandler {
        void EntityHeldDown(Cell cell);
    }

    public enum PinPosition {
        Default,
        Transform
    }
}
