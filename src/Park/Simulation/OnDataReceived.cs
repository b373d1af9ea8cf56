/*
 * A parameterless callback for when simulation data arrives.
 */
namespace GalsaNia.Quatatia.Park.Simulation {
    public delegate void OnDataReceived();
}
