/*
 * Bus message that carries a ParkSimulationResponse, set once by the constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.Simulation
{
    public class ParkBackendSimulationMessage : MessageBase
    {
        public ParkBackendSimulationMessage(object sender, ParkSimulationResponse response) : base(sender)
        {
            Simulation = response;
        }

        public ParkSimulationResponse Simulation { get; private set; }
    }
}
