/*
 * Advances its simulation from a ParkState and updates without one.
 */
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Park.EntityModules {
    public interface ISimulationListener {
        void AdvanceSimulation(ParkState state);
        void UpdateSimulation();
    }
}
